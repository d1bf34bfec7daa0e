using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBCustomCertStorage;
using SBPKCS7;
using SBASN1Tree;
using SBRSA;
using SBPublicKeyCrypto;
using SBRDN;
using SBX509;
using SBRC2;
using SBStrUtils;
using SBStringList;
using SBSymmetricCrypto;
namespace SBRDN
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// When true, every comparison below that checks tags accepts items whose OID and value
		/// match even if their tags differ.
		/// </summary>
		public static bool IgnoreTagsWhenComparingRDNs = false;
		
		/// <summary>
		/// Returns value of RDN item as string.
		/// </summary>
		public static string GetRDNStringValue(TElRelativeDistinguishedName RDN, int Index) {
			// The value is decoded according to the item's stored tag, so the same bytes can give
			// different text under different tags.
			String result = SBASN1Tree.__Global.ASN1ReadString(RDN[Index], RDN.get_Tags(Index));
			return result;
		}

		/// <summary>
		/// Compares two relative distinguished names.
		/// </summary>
		public static bool CompareRDN(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2) {
			bool result = false;
			// A count mismatch fails at once; with equal counts, each item of Name1 must find an
			// equal item somewhere in Name2, in any order.
			if (Name1.Count != Name2.Count) {
				return result;
			}
			for (int i = 0, stop = Name1.Count - 1; i <= stop; i++) {
				Byte[] Name1OID = Name1.get_OIDs(i);
				Byte[] Name1Value = Name1[i];
				Byte Name1Tag = Name1.get_Tags(i);
				bool j = false;
				for (int i1 = 0, stop1 = Name2.Count - 1; i1 <= stop1; i1++) {
					// The OID, the raw value bytes and the tag must all match, unless
					// IgnoreTagsWhenComparingRDNs is set. Duplicates in Name2 can each match more
					// than one Name1 item.
					if ((SBUtils.__Global.CompareMem(Name2.get_OIDs(i1), Name1OID) && SBUtils.__Global.CompareMem(Name2[i1], Name1Value) && (Name2.get_Tags(i1) == Name1Tag || IgnoreTagsWhenComparingRDNs))) {
						j = true;
						break;
					}
				}
				if (!j) {
					return result;
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Compares two relative distinguished names.
		/// </summary>
		public static bool CompareRDNAsStrings(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2) {
			// Same as CompareRDN, but values are compared as decoded strings. Tags affect only
			// decoding, so the same text stored under different tags can compare equal.
			bool result = false;
			if (Name1.Count != Name2.Count) {
				return result;
			}
			for (int i = 0, stop = Name1.Count - 1; i <= stop; i++) {
				Byte[] Name1OID = Name1.get_OIDs(i);
				String Name1Value = GetRDNStringValue(Name1, i);
				bool j = false;
				for (int i1 = 0, stop1 = Name2.Count - 1; i1 <= stop1; i1++) {
					if (SBUtils.__Global.CompareMem(Name2.get_OIDs(i1), Name1OID) && GetRDNStringValue(Name2, i1) == Name1Value) {
						j = true;
						break;
					}
				}
				if (!j) {
					return result;
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Compares two RDNs assuming that InnerRDN is a subset of OuterRDN.
		/// </summary>
		public static bool NonstrictCompareRDN(TElRelativeDistinguishedName InnerRDN, TElRelativeDistinguishedName OuterRDN) {
			// There is no count check, so an empty InnerRDN always returns true. Every Inner item
			// must appear in OuterRDN.
			bool result = false;
			for (int i = 0, stop = InnerRDN.Count - 1; i <= stop; i++) {
				Byte[] InnerOID = InnerRDN.get_OIDs(i);
				Byte[] InnerValue = InnerRDN[i];
				Byte InnerTag = InnerRDN.get_Tags(i);
				bool j = false;
				for (int i1 = 0, stop1 = OuterRDN.Count - 1; i1 <= stop1; i1++) {
					if ((SBUtils.__Global.CompareMem(OuterRDN.get_OIDs(i1), InnerOID) && SBUtils.__Global.CompareMem(OuterRDN[i1], InnerValue) && (OuterRDN.get_Tags(i1) == InnerTag || IgnoreTagsWhenComparingRDNs))) {
						j = true;
						break;
					}
				}
				if (!j) {
					return result;
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Compares two RDNs assuming that InnerRDN is a subset of OuterRDN.
		/// </summary>
		public static bool NonstrictCompareRDNAsStrings(TElRelativeDistinguishedName InnerRDN, TElRelativeDistinguishedName OuterRDN) {
			// This is the subset test of NonstrictCompareRDN, comparing decoded strings instead of
			// raw bytes.
			bool result = false;
			for (int i = 0, stop = InnerRDN.Count - 1; i <= stop; i++) {
				Byte[] InnerOID = InnerRDN.get_OIDs(i);
				String InnerValue = GetRDNStringValue(InnerRDN, i);
				bool j = false;
				for (int i1 = 0, stop1 = OuterRDN.Count - 1; i1 <= stop1; i1++) {
					if (SBUtils.__Global.CompareMem(OuterRDN.get_OIDs(i1), InnerOID) && GetRDNStringValue(OuterRDN, i1) == InnerValue) {
						j = true;
						break;
					}
				}
				if (!j) {
					return result;
				}
			}
			result = true;
			return result;
		}
	}
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{}
	/// <summary>
	/// Represents relative distinguished name (RDN) structure.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElRelativeDistinguishedName : TSBDisposableBase
	{
		
		// Stores types of items in a RDN
		private ArrayList /* of Byte[] */ FTypes;
		
		// Stores values in RDN
		private ArrayList /* of Byte[] */ FValues;
		
		// Stores tags used for all values of the RDN
		private Byte[] FTags;
		
		// Stores groups for all values of the RDN,
		// such values that have the same group number are used with AND operator, and with OR otherwise
		private ArrayList /* of int */ FGroups;
		
		/// <summary>
		/// Returns number of items in the RDN.
		/// </summary>
		private int GetCount() {
			int result = FTypes.Count;
			return result;
		}
		/// <summary>
		/// The four per-item stores (FTypes, FValues, FTags and FGroups) must always have the same
		/// length. Growing adds null type and value, a zero tag and a group one above the last
		/// item's.
		/// </summary>
		private void SetCount(int Value) {
			TElRelativeDistinguishedName __r = this;
			while (Value > FTypes.Count) {
				int v;
				if (FTypes.Count == 0) {
					v = 0;
				}
				else {
					// The new item starts its own group: for example, if the last group is 3, the
					// new item gets group 4.
					v = __r.get_Groups(FTypes.Count - 1) + 1;
				}
				
				FTypes.Add(null);
				FValues.Add(null);
				SBUtils.__Global.SetLength(ref FTags, ((FTags != null)?FTags.Length:0) + 1);
				FGroups.Add(v);
			}
			// Shrinking drops items from the end, keeping the four stores aligned.
			while (Value < FTypes.Count) {
				FTypes.RemoveAt(FTypes.Count - 1);
				FValues.RemoveAt(FValues.Count - 1);
				FGroups.RemoveAt(FGroups.Count - 1);
				SBUtils.__Global.SetLength(ref FTags, ((FTags != null)?FTags.Length:0) - 1);
			}
		}

		/// <summary>
		/// Returns value of an item with specified index.
		/// <memo>Hidden from the user intentionally due to technical issues.</memo>
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public byte[] GetValues(int Index) {
			byte[] result = FValues[Index] as byte[];
			return result;
		}

		/// <summary>
		/// Stores value of an item with specified index.
		/// <memo>Hidden from the user intentionally due to technical issues.</memo>
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetValues(int Index, byte[] Value) {
			FValues[Index] = Value;
		}

		/// <summary>
		/// Returns identifier of item with specified index.
		/// <memo>Hidden from the user intentionally due to technical issues.</memo>
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public byte[] GetOIDs(int Index) {
			byte[] result = FTypes[Index] as byte[];
			return result;
		}

		/// <summary>
		/// Stores identifier of item with specified index.
		/// <memo>Hidden from the user intentionally due to technical issues.</memo>
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetOIDs(int Index, byte[] Value) {
			FTypes[Index] = Value;
		}

		/// <summary>
		/// Returns tag of item with specified index.
		/// <memo>Hidden from the user intentionally due to technical issues.</memo>
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public byte GetTags(int Index) {
			byte result = FTags[Index];
			return result;
		}

		/// <summary>
		/// Stores tag of item with specified index.
		/// <memo>Hidden from the user intentionally due to technical issues.</memo>
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetTags(int Index, byte Value) {
			FTags[Index] = Value;
		}

		/// <summary>
		/// Returns group of item with specified index.
		/// <memo>Hidden from the user intentionally due to technical issues.</memo>
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public int GetGroup(int Index) {
			int result = (int)FGroups[Index];
			return result;
		}

		/// <summary>
		/// Stores group of item with specified index.
		/// <memo>Hidden from the user intentionally due to technical issues.</memo>
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetGroup(int Index, int Value) {
			FGroups[Index] = Value;
		}
		
		/// <summary>
		/// Creates an empty relative distinguished name.
		/// </summary>
		public TElRelativeDistinguishedName() {
			FTypes = new ArrayList();
			FValues = new ArrayList();
			FGroups = new ArrayList();
		}
		
		/// <summary>
		/// Destroys the RDN.
		/// </summary>
		public override void Destroy() {
			Object temp_0 = FTypes;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FTypes = (ArrayList)(temp_0);
			temp_0 = FValues;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FValues = (ArrayList)(temp_0);
			temp_0 = FGroups;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FGroups = (ArrayList)(temp_0);
			SBUtils.__Global.ReleaseArray(ref FTags);
			base.Destroy();
		}

		/// <summary>
		/// Copies properties of the source RDN into current one.
		/// </summary>
		public void Assign(TElRelativeDistinguishedName Source) {
			FTypes.Clear();
			FValues.Clear();
			FGroups.Clear();
			SBUtils.__Global.SetLength(ref FTags, 0);
			// The lists are shallow copies, so the byte arrays inside them are shared with Source
			// rather than duplicated.
			FTypes = Source.FTypes.Clone() as ArrayList;
			FValues = Source.FValues.Clone() as ArrayList;
			FGroups = Source.FGroups.Clone() as ArrayList;
			SBUtils.__Global.SetLength(ref FTags, ((Source.FTags != null)?Source.FTags.Length:0));
			for (int i = 0, stop = ((FTags != null)?FTags.Length:0) - 1; i <= stop; i++) {
				FTags[i] = Source.FTags[i];
			}
		}
		
		/// <summary>
		/// Loads RDN from ASN.1 tag.
		/// </summary>
		public bool LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag, bool IgnoreTopSequence = false) {
			bool result = false;
			// The outer element must be a SEQUENCE (48) unless the caller has already removed it.
			if (!IgnoreTopSequence && !(Tag.TagId == 48)) {
				return result;
			}
			TElRelativeDistinguishedName __r = this;
			// Items are cleared first. A false return part way through leaves the items loaded up
			// to that point.
			__r.SetCount(0);
			SBASN1Tree.TElASN1ConstrainedTag decTag = new SBASN1Tree.TElASN1ConstrainedTag();
			try {
				SBASN1Tree.TElASN1ConstrainedTag setTag;
				SBASN1Tree.TElASN1ConstrainedTag tempTag;
				byte[] typeValue = null;
				byte tag;
				int size1;
				for (int i1 = 0, stop = Tag.Count - 1; i1 <= stop; i1++) {
					// Each child must be a SET (49). Its index i1 becomes the group of every item
					// inside it, so one multi-valued SET yields items sharing one group.
					if ((Tag.GetField(i1).IsConstrained) && (Tag.GetField(i1).TagId == 49)) {
						setTag = Tag.GetField(i1) as SBASN1Tree.TElASN1ConstrainedTag;
						for (int i2 = 0, stop1 = setTag.Count - 1; i2 <= stop1; i2++) {
							if ((setTag.GetField(i2).IsConstrained) && (setTag.GetField(i2).TagId == 48)) {
								tempTag = setTag.GetField(i2) as SBASN1Tree.TElASN1ConstrainedTag;
								// Each attribute must be a SEQUENCE of exactly an OBJECT
								// IDENTIFIER (6) and one value.
								if ((tempTag.Count != 2) || (tempTag.GetField(0).IsConstrained) || !(tempTag.GetField(0).TagId == 6)) {
									return result;
								}
								byte[] oid = (tempTag.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
								size1 = 0;
								// SaveToBuffer is called first with an empty buffer to learn the
								// needed size, then again to fill the buffer, and the length is
								// trimmed to what was written.
								SBUtils.__Global.SetLength(ref typeValue, size1);
								tempTag.GetField(1).SaveToBuffer(ref typeValue, ref size1);
								SBUtils.__Global.SetLength(ref typeValue, size1);
								tempTag.GetField(1).SaveToBuffer(ref typeValue, ref size1);
								SBUtils.__Global.SetLength(ref typeValue, size1);
								tag = tempTag.GetField(1).TagId;
								decTag.Clear();
								//Try to parse
								if ((decTag.LoadFromBuffer(typeValue)) && (decTag.Count > 0)) {
									tag = typeValue[0];
									size1 = 0;
									SBUtils.__Global.SetLength(ref typeValue, size1);
									decTag.GetField(0).SaveToBuffer(ref typeValue, ref size1);
									SBUtils.__Global.SetLength(ref typeValue, size1);
									decTag.GetField(0).WriteHeader = false;
									decTag.GetField(0).SaveToBuffer(ref typeValue, ref size1);
									SBUtils.__Global.SetLength(ref typeValue, size1);
								}
								FValues.Add(typeValue);
								FTypes.Add(oid);
								// Adding to all four stores keeps them aligned by index.
								FGroups.Add(i1);
								SBUtils.__Global.SetLength(ref FTags, ((FTags != null)?FTags.Length:0) + 1);
								FTags[((FTags != null)?FTags.Length:0) - 1] = tag;
							}
							else {
								return result;
							}
						}
					}
					else {
						return result;
					}
				}
			}
			finally {
				Object temp_2 = decTag;
				SBUtils.__Global.FreeAndNil(ref temp_2);
				decTag = (TElASN1ConstrainedTag)(temp_2);
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Loads RDN from DN string.
		/// </summary>
		public bool LoadFromDNString(String S, bool LiberalMode) {
			// Any exception during parsing is turned into a false result. Items added before the
			// failure stay in this RDN.
			bool result = true;
			try {
				TElRDNConverter isc = new TElRDNConverter();
				try {
					// The converter's separator is set explicitly here, so text loaded through
					// this method is always split on "/".
					isc.FSeparator = "/";
					isc.LoadFromDNString(this, S, LiberalMode);
				}
				finally {
					Object temp_3 = isc;
					SBUtils.__Global.FreeAndNil(ref temp_3);
					isc = (TElRDNConverter)(temp_3);
				}
			}
			catch (System.Exception) {
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Creates ASN.1 tag for the RDN.
		/// </summary>
		public bool SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag) {
			TElRelativeDistinguishedName __r = this;
			Tag.TagId = 48;
			SBASN1Tree.TElASN1ConstrainedTag setTag = null;
			SBASN1Tree.TElASN1ConstrainedTag tempTag;
			SBASN1Tree.TElASN1SimpleTag acfpTag;
			int prevgroup = -1;
			for (int i1 = 0, stop = FTypes.Count - 1; i1 <= stop; i1++) {
				// A new SET is started whenever the group changes. Consecutive items with equal
				// groups share one SET, which mirrors how LoadFromTag assigns groups.
				if ((__r.get_Groups(i1) != prevgroup) || (setTag == null)) {
					setTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					setTag.TagId = 49;
					prevgroup = __r.get_Groups(i1);
				}
				tempTag = setTag.GetField(setTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				tempTag.TagId = 48;
				//save type OID
				acfpTag = tempTag.GetField(tempTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				acfpTag.TagId = 6;
				acfpTag.Content = FTypes[i1] as byte[];
				//save value
				acfpTag = tempTag.GetField(tempTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				// The stored tag and content are written back as they are; values loaded with
				// WriteHeader off are wrapped again in their tag here.
				acfpTag.TagId = FTags[i1];
				acfpTag.Content = FValues[i1] as byte[];
			}
			bool result = true;
			return result;
		}

		/// <summary>
		/// Generates DN string presentation of the RDN.
		/// </summary>
		public String SaveToDNString() {
			TElRDNConverter isc = new TElRDNConverter();
			try {
				String result = isc.SaveToDNString(this);
				return result;
			}
			finally {
				Object temp_4 = isc;
				SBUtils.__Global.FreeAndNil(ref temp_4);
				isc = (TElRDNConverter)(temp_4);
			}
		}

		/// <summary>
		/// Adds new RDN item.
		/// </summary>
		public int Add(byte[] OID, byte[] Value, byte Tag = 0) {
			// The new index is the old count. The OID and value are cloned, so later changes to
			// the caller's arrays do not affect this RDN.
			int result = 0;
			TElRelativeDistinguishedName __r = this;
			result = __r.Count;
			__r.Count = __r.Count + 1;
			__r.set_OIDs(result, SBUtils.__Global.CloneBuffer(OID));
			__r[result] = SBUtils.__Global.CloneBuffer(Value);
			int v;
			if (result == 0) {
				v = 0;
			}
			else {
				// Each added item gets its own group, one above the previous item, so by default
				// every item is written as a separate SET.
				v = __r.get_Groups(result-1) + 1;
			}
			
			__r.set_Groups(result, v);
			// A tag of 0 means no tag was given and is replaced by 4.
			if (Tag != 0) {
				__r.set_Tags(result, Tag);
			}
			else {
				__r.set_Tags(result, 4);
			}
			return result;
		}

		/// <summary>
		/// Removes an item from the RDN.
		/// </summary>
		public void Remove(int Index) {
			// An out-of-range index is ignored without error.
			if (((Index >= 0)) && (Index < FTypes.Count)) {
				FTypes.RemoveAt(Index);
				FValues.RemoveAt(Index);
				FGroups.RemoveAt(Index);
				// Copy tags
				for (int i = Index, stop = ((FTags != null)?FTags.Length:0) - 2; i <= stop; i++) {
					FTags[i] = FTags[i + 1];
				}
				SBUtils.__Global.SetLength(ref FTags, ((FTags != null)?FTags.Length:0) - 1);
			}
		}

		/// <summary>
		/// Retrieves RDN item value(s) by OID.
		/// </summary>
		public void GetValuesByOID(byte[] OID, ArrayList Values) {
			// A null list is ignored. Otherwise the caller's list is cleared and filled with the
			// stored arrays themselves, not copies.
			if (Values == null) {
				return;
			}
			Values.Clear();
			for (int i = 0, stop = FTypes.Count - 1; i <= stop; i++) {
				if (SBUtils.__Global.CompareMem(FTypes[i] as byte[], OID)) {
					Values.Add(FValues[i]);
				}
			}
		}

		/// <summary>
		/// Returns first value for a given RDN OID.
		/// </summary>
		public byte[] GetFirstValueByOID(byte[] OID) {
			TElRelativeDistinguishedName __r = this;
			ArrayList Values = new ArrayList();
			try {
				__r.GetValuesByOID(OID, Values);
				if (Values.Count > 0) {
					return Values[0] as byte[];
				}
				else {
					// When the OID is absent, an empty buffer is returned rather than null.
					return SBUtils.__Global.EmptyBuffer();
				}
			}
			finally {
				Object temp_5 = Values;
				SBUtils.__Global.FreeAndNil(ref temp_5);
				Values = (ArrayList)(temp_5);
			}
		}

		/// <summary>
		/// Retrieves index of RDN item by its OID.
		/// </summary>
		public int IndexOf(byte[] OID) {
			int result = 0;
			result = -1;
			for (int i = 0, stop = FTypes.Count - 1; i <= stop; i++) {
				// Returns the first match, or -1 when there is none.
				if (SBUtils.__Global.CompareContent(FTypes[i] as byte[], OID)) {
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Removes all items from the RDN.
		/// </summary>
		public void Clear() {
			FTypes.Clear();
			FValues.Clear();
			FGroups.Clear();
			SBUtils.__Global.SetLength(ref FTags, 0);
		}

		/// <summary>
		/// Checks if current RDN contains another RDN's items.
		/// </summary>
		public bool Contains(TElRelativeDistinguishedName RDN, bool IgnoreTags) {
			// Items of RDN may appear in any order here. An empty RDN is always contained.
			TElRelativeDistinguishedName __r = this;
			int tag;
			bool found;
			
			bool result = true;
			for (int i1 = 0, stop = RDN.Count - 1; i1 <= stop; i1++) {
				byte[] oid = RDN.get_OIDs(i1);
				byte[] val = RDN[i1];
				tag = RDN.get_Tags(i1);
				
				found = false;
				for (int i2 = 0, stop1 = __r.Count - 1; i2 <= stop1; i2++) {
					if ((SBUtils.__Global.CompareContent(__r.get_OIDs(i2), oid) && SBUtils.__Global.CompareContent(__r[i2], val) && (IgnoreTags || (__r.get_Tags(i2) == tag)))) {
						found = true;
						break;
					}
				}
				if (!found) {
					result = false;
					break;
				}
			}
			return result;
		}



		
		
		[System.Runtime.CompilerServices.IndexerName("Values")]
		public byte[] this[int Index] {
			get {
				TElRelativeDistinguishedName __r = this;
				byte[] result = __r.GetValues(Index);
				return result;
			}
			set {
				TElRelativeDistinguishedName __r = this;
				__r.SetValues(Index, value);
			}
		}




		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_OIDs(int Index) {
			TElRelativeDistinguishedName __r = this;
			byte[] result = __r.GetOIDs(Index);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void set_OIDs(int Index, byte[] value) {
			TElRelativeDistinguishedName __r = this;
			__r.SetOIDs(Index, value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public byte get_Tags(int Index) {
			TElRelativeDistinguishedName __r = this;
			byte result = __r.GetTags(Index);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void set_Tags(int Index, byte value) {
			TElRelativeDistinguishedName __r = this;
			__r.SetTags(Index, value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int get_Groups(int Index) {
			TElRelativeDistinguishedName __r = this;
			int result = __r.GetGroup(Index);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void set_Groups(int Index, int value) {
			TElRelativeDistinguishedName __r = this;
			__r.SetGroup(Index, value);
		}

		public int Count {
			get {
				TElRelativeDistinguishedName __r = this;
				int result = __r.GetCount();
				return result;
			}
			set {
				TElRelativeDistinguishedName __r = this;
				__r.SetCount(value);
			}
		}
	}
	
	/// <summary>
	/// Converts RDNs to and from DN strings.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElRDNConverter : TSBDisposableBase
	{
		
		// List of known prefixes.
		protected internal TElStringList FPrefixes;
		
		// List of OIDs corresponding to known prefixes.
		protected internal ArrayList /* of Byte[] */ FOIDs;
		
		// Used as a separator between RDN items.
		protected internal String FSeparator;
		
		// If True, items' separator is inserted at the beginning of DN string.
		protected internal bool FInsertSeparatorPrefix;
		protected internal void AddPair(String Prefix, byte[] OID)  {
			FPrefixes.Add(Prefix);
			FOIDs.Add(OID);
		}

		protected internal void SetupKnownOIDs()  {
			TElRDNConverter __r = this;
			__r.AddKnownPrefix("C", (byte[])(SBConstants.__Global.SB_CERT_OID_COUNTRY));
			__r.AddKnownPrefix("ST", (byte[])(SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE));
			__r.AddKnownPrefix("L", (byte[])(SBConstants.__Global.SB_CERT_OID_LOCALITY));
			__r.AddKnownPrefix("O", (byte[])(SBConstants.__Global.SB_CERT_OID_ORGANIZATION));
			__r.AddKnownPrefix("OU", (byte[])(SBConstants.__Global.SB_CERT_OID_ORGANIZATION_UNIT));
			__r.AddKnownPrefix("CN", (byte[])(SBConstants.__Global.SB_CERT_OID_COMMON_NAME));
			__r.AddKnownPrefix("N", (byte[])(SBConstants.__Global.SB_CERT_OID_NAME));
			__r.AddKnownPrefix("G", (byte[])(SBConstants.__Global.SB_CERT_OID_GIVEN_NAME));
			__r.AddKnownPrefix("S", (byte[])(SBConstants.__Global.SB_CERT_OID_SURNAME));
			__r.AddKnownPrefix("I", (byte[])(SBConstants.__Global.SB_CERT_OID_INITIALS));
			__r.AddKnownPrefix("T", (byte[])(SBConstants.__Global.SB_CERT_OID_TITLE));
			__r.AddKnownPrefix("E", (byte[])(SBConstants.__Global.SB_CERT_OID_EMAIL));
			__r.AddKnownPrefix("Email", (byte[])(SBConstants.__Global.SB_CERT_OID_EMAIL));
			__r.AddKnownPrefix("emailAddress", (byte[])(SBConstants.__Global.SB_CERT_OID_EMAIL));
			__r.AddKnownPrefix("SN", (byte[])(SBConstants.__Global.SB_CERT_OID_SERIAL_NUMBER));
			__r.AddKnownPrefix("serialNumber", (byte[])(SBConstants.__Global.SB_CERT_OID_SERIAL_NUMBER));
		}
		
		/// <summary>
		/// Creates an instance of the object.
		/// </summary>
		public TElRDNConverter() {
			TElRDNConverter __r = this;
			FPrefixes = new TElStringList();
			FOIDs = new ArrayList();
			FSeparator = "/";
			FInsertSeparatorPrefix = true;
			__r.SetupKnownOIDs();
		}
		
		/// <summary>
		/// Destroys the converter.
		/// </summary>
		public override void Destroy() {
			Object temp_0 = FPrefixes;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FPrefixes = (TElStringList)(temp_0);
			temp_0 = FOIDs;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FOIDs = (ArrayList)(temp_0);
			base.Destroy();
		}

		/// <summary>
		/// Saves RDN to DN string.
		/// </summary>
		public String SaveToDNString(TElRelativeDistinguishedName RDN) {
			int i;
			String prefix;
			String result = "";
			String str;
			String Value;
			byte[] bytes;
			String TempSeparator;
			// With InsertSeparatorPrefix, the output starts with a separator, for example
			// "/C=US/CN=x". Without it the result is "C=US/CN=x".
			if (FInsertSeparatorPrefix) {
				TempSeparator = FSeparator;
			}
			else {
				TempSeparator = "";
			}
			for (int i1 = 0, stop = RDN.Count - 1; i1 <= stop; i1++) {
				i = -1;
				for (int k = 0, stopk = FOIDs.Count - 1; k <= stopk; k++) {
					if (SBUtils.__Global.CompareContent(FOIDs[k] as byte[], RDN.get_OIDs(i1))) {
						i = k;
						break;
					}
				}
				if (i >= 0) {
					prefix = FPrefixes[i];
				}
				else {
					// OIDs with no known prefix are written in their text form as the type.
					prefix = SBStrUtils.__Global.OIDToStr(RDN.get_OIDs(i1));
				}
				bytes = RDN[i1];
				// PrintableString (19) and IA5String (22) are read byte for byte, UniversalString
				// (28) and BMPString (30) as wide text, and UTF8String (12) as UTF-8. Any other
				// tag falls back to byte for byte.
				switch (RDN.get_Tags(i1)) {
					case 19 :
					case 22 :
						Value = SBUtils.__Global.StringOfBytes(bytes);
						break;
					case 28 :
					case 30 :
						Value = SBStrUtils.__Global.WideStrToStr(bytes);
						break;
					case 12 :
						Value = SBStrUtils.__Global.UTF8ToStr(bytes);
						break;
					
					default:
						Value = SBUtils.__Global.StringOfBytes(bytes);
						break;
				}
				
				str = prefix + "=" + Value;
				SBUtils.__Global.ReleaseString(ref Value);
				// A separator is placed only between items, never after the last.
				if (i1 != RDN.Count - 1) {
					str = str + FSeparator;
				}
				TempSeparator = TempSeparator + str;
			}
			result = TempSeparator;
			return result;
		}

		/// <summary>
		/// Loads RDN from a string containing its DN.
		/// </summary>
		public void LoadFromDNString(TElRelativeDistinguishedName RDN, String S, bool LiberalMode) {
			// Splitting is by FSeparator, with text before the first "=" used as the type. Empty
			// pieces and pieces without "=" are skipped, so "/C=US" and "C=US" load the same.
			RDN.Clear();
			String CurrentStr = S;
			String str = "";
			String typestr, valstr;
			byte[] typebuf = null;
			int i;
			do {
				i = CurrentStr.IndexOf(FSeparator);
				if (i >= 0) {
					str = CurrentStr.Substring(0, i);
					// This skips one character, so it assumes a separator of length one.
					CurrentStr = CurrentStr.Substring(i + 1);
				}
				else {
					str = CurrentStr;
					CurrentStr = "";
				}
				str = SBStrUtils.__Global.Trim(str);
				if ((((str != null)?str.Length:0)) > 0) {
					int pos = (str.IndexOf(new String('=', 1)));
					if (pos >= 0) {
						typestr = str.Substring(0, pos);
						valstr = str.Substring(pos + 1);
						pos = FPrefixes.IndexOf(typestr);
						if (pos >= 0) {
							// Values are stored as raw bytes of the text and Add assigns tag 4,
							// whatever the type.
							RDN.Add(FOIDs[pos] as byte[], SBUtils.__Global.BytesOfString(valstr), 0);
						}
						else {
							try {
								typebuf = SBStrUtils.__Global.StrToOID(typestr);
								RDN.Add(typebuf, SBUtils.__Global.BytesOfString(valstr), 0);
							}
							catch (System.Exception) {
								// In liberal mode, a type that is neither a known prefix nor a
								// parsable OID is dropped. Otherwise the error reaches the caller.
								if (!LiberalMode) {
									throw;
								}
							}
						}
					}
				}
			} while (!(i < 0));
		}

		/// <summary>
		/// String used to separate RDN items in a DN string.
		/// </summary>
		public String Separator {
			get {
				String result = FSeparator;
				return result;
			}
			set {
				FSeparator = value;
			}
		}

		/// <summary>
		/// If True, RDN item separator is inserted at the beginning of DN string as well.
		/// </summary>
		public bool InsertSeparatorPrefix {
			get {
				bool result = FInsertSeparatorPrefix;
				return result;
			}
			set {
				FInsertSeparatorPrefix = value;
			}
		}
		private void AddKnownPrefix(String Prefix, byte[] OID) {
			FPrefixes.Add(Prefix);
			FOIDs.Add(OID);
		}
	}
}
