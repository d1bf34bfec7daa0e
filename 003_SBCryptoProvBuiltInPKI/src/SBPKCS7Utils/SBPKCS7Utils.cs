/*
 * Holds a collection of signed-data attributes as three index-aligned lists: attribute OIDs, the
 * encoded attribute sequence of each, and a list of already-encoded values per attribute.
 * SaveAttributes writes them into an ASN.1 tree as a SET whose children are SEQUENCE { OID, SET OF
 * values }, and SaveToBuffer wraps that in a temporary tag and serializes it.
 * SortLexicographically first encodes any missing raw sequence, then reorders all three lists
 * together by comparing those encodings. Every operation that adds, removes or reorders entries
 * must change all three lists at once, or entry i stops matching across them.
 */
using SBStrUtils;
using SBX509Ext;
using SBPKCS7;
using SBX509;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBCryptoProv;
using SBUtils;
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SBPKCS7Utils
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class __Global
	{
		//---------------------------------------------------------------------------
		public static void SaveAttributes(SBASN1Tree.TElASN1ConstrainedTag Tag, TElPKCS7Attributes Attributes, byte TagID = 49)
		{
			SBASN1Tree.TElASN1ConstrainedTag AttrTag = null;
			SBASN1Tree.TElASN1SimpleTag SimpleTag = null;
			int i = 0;
			int AttrIndex = 0;

			// The outer tag takes TagID (49, a SET, by default). An empty collection leaves it
			// with no children.
			Tag.TagId = TagID;
			int stop = Attributes.Count - 1;
			if (i <= stop)
				do
				{
					// Each attribute becomes a SEQUENCE (48) holding its OID as an OBJECT
					// IDENTIFIER (6), then a SET (49) of values. AttrTag is reused to point at
					// that inner SET.
					AttrTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					AttrTag.TagId = 48;
					SimpleTag = AttrTag.GetField(AttrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = SBUtils.__Global.CloneBuffer(Attributes.FAttributes[i] as byte[]);
					AttrTag = AttrTag.GetField(AttrTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					AttrTag.TagId = 49;
					AttrIndex = 0;
					int stop1 = Attributes.get_Values(i).Count - 1;
					if (AttrIndex <= stop1)
						do
						{
							SimpleTag = AttrTag.GetField(AttrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
							// Values are written without a header, so each stored value must
							// already be a complete encoding with its own tag and length, as the
							// S/MIME signer builds them.
							SimpleTag.WriteHeader = false;
							SimpleTag.Content = SBUtils.__Global.CloneBuffer(Attributes.get_Values(i)[AttrIndex] as byte[]);
							AttrIndex++;
						}
						while (AttrIndex <= stop1);
					i++;
				}
				while (i <= stop);
		}

		//---------------------------------------------------------------------------
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElPKCS7Attributes : SBUtils.TSBDisposableBase
	{
		//---------------------------------------------------------------------------
		internal SBUtils.ArrayList FAttributes;
		/// <summary>
		/// Encoded SEQUENCE per attribute, used as the sort key. An empty entry means it has not
		/// been encoded yet.
		/// </summary>
		internal SBUtils.ArrayList FRawAttributeSequences;
		/// <summary>
		/// One SBUtils.ArrayList of encoded values per attribute. This object frees those lists in
		/// Remove and Destroy.
		/// </summary>
		internal SBUtils.ArrayList FValues;

		internal void QuickSort(int L, int R)
		{
			TElPKCS7Attributes Self = this;
			int I;
			do
			{
				I = L;
				int J = R;
				int P = (L + R) >> 1;
				// W holds the pivot's bytes, not its slot, so the key stays the same while slot P
				// is swapped during partitioning.
				byte[] W = Self.get_RawAttributeSequences(P);
				while (true)
				{
					// Both scans stop on keys equal to the pivot, so runs of equal keys are split
					// across both sides instead of all landing on one.
					while (!(Self.Comp(Self.get_RawAttributeSequences(I), W) >= 0))
						I++;
					while (!(Self.Comp(Self.get_RawAttributeSequences(J), W) <= 0))
						J--;
					if (I <= J)
					{
						if (I != J)
						{
							byte[] T = Self.get_RawAttributeSequences(I);
							Self.set_RawAttributeSequences(I, Self.get_RawAttributeSequences(J));
							Self.set_RawAttributeSequences(J, SBUtils.__Global.CloneBuffer(T));
							T = Self[I];
							Self[I] = Self[J];
							Self[J] = SBUtils.__Global.CloneBuffer(T);
							Object T1 = FValues[I];
							FValues[I] = FValues[J];
							FValues[J] = T1;
						}
						I++;
						J--;
					}
					if (I > J)
						break;
				}
				if (L < J)
					Self.QuickSort(L, J);
				L = I;
			}
			while (!(I >= R));
		}

		/// <summary>
		/// Shrinking cuts all three lists to Value entries. FValues is cut first because its
		/// removal length comes from FAttributes.Count, which must not have shrunk yet. Growing
		/// pads with empty buffers and new empty value lists; for example, going from Count 1 to 3
		/// adds two of each.
		/// </summary>
		internal void SetCount(int Value)
		{
			if (Value < FAttributes.Count)
			{
				FValues.RemoveRange(Value, FAttributes.Count - Value);
				FAttributes.RemoveRange(Value, FAttributes.Count - Value);
				FRawAttributeSequences.RemoveRange(Value, FRawAttributeSequences.Count - Value);
			}
			else if (Value > FAttributes.Count)
			{
				while (FAttributes.Count < Value)
					FAttributes.Add(SBUtils.__Global.BufferTypeOfString(""));
				while (FRawAttributeSequences.Count < Value)
					FRawAttributeSequences.Add(SBUtils.__Global.BufferTypeOfString(""));
				while (FValues.Count < Value)
					FValues.Add(new SBUtils.ArrayList());
			}
		}

		internal int GetCount()
		{
			int Result = FAttributes.Count;
			return Result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] GetAttribute(int Index)
		{
			byte[] Result;
			// An Index at or past Count returns an empty buffer instead of throwing.
			if (Index < FAttributes.Count)
				Result = SBUtils.__Global.CloneBuffer(FAttributes[Index] as byte[]);
			else
				Result = SBUtils.__Global.EmptyBuffer();
			return Result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttribute(int Index, byte[] Value)
		{
			// An Index at or past Count is ignored without any signal.
			if (Index < FAttributes.Count)
				FAttributes[Index] = SBUtils.__Global.CloneBuffer(Value);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SBUtils.ArrayList GetValues(int Index)
		{
			SBUtils.ArrayList Result;
			// Returns the stored list itself, not a copy, so callers such as the S/MIME signer add
			// values through it. Past the end it returns null.
			if (Index < FValues.Count)
				Result = FValues[Index] as SBUtils.ArrayList;
			else
				Result = null;
			return Result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] GetRawAttributeSequence(int Index)
		{
			byte[] Result;
			if (Index < FRawAttributeSequences.Count)
				Result = SBUtils.__Global.CloneBuffer(FRawAttributeSequences[Index] as byte[]);
			else
				Result = SBUtils.__Global.EmptyBuffer();
			return Result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetRawAttributeSequence(int Index, byte[] Value)
		{
			if (Index < FRawAttributeSequences.Count)
				FRawAttributeSequences[Index] = SBUtils.__Global.CloneBuffer(Value);
		}

		/// <summary>
		/// Attributes[i] is the OID of entry i, read and written through GetAttribute and
		/// SetAttribute with their range rules.
		/// </summary>
		[IndexerName("Attributes")]
		public byte[] this[int Index]
		{
			get
			{
				TElPKCS7Attributes Self = this;
				byte[] Result = Self.GetAttribute(Index);
				return Result;
			}

			set
			{
				TElPKCS7Attributes Self = this;
				Self.SetAttribute(Index, value);
			}
		}

		[SpecialName]
		public SBUtils.ArrayList get_Values(int Index)
		{
			TElPKCS7Attributes Self = this;
			SBUtils.ArrayList Result = Self.GetValues(Index);
			return Result;
		}

		[SpecialName]
		public byte[] get_RawAttributeSequences(int Index)
		{
			TElPKCS7Attributes Self = this;
			byte[] Result = Self.GetRawAttributeSequence(Index);
			return Result;
		}

		[SpecialName]
		public void set_RawAttributeSequences(int Index, byte[] value)
		{
			TElPKCS7Attributes Self = this;
			Self.SetRawAttributeSequence(Index, value);
		}

		/// <summary>
		/// Setting Count resizes all three lists through SetCount. Callers use this to make room
		/// before filling entries by index.
		/// </summary>
		public int Count
		{
			get
			{
				TElPKCS7Attributes Self = this;
				int Result = Self.GetCount();
				return Result;
			}

			set
			{
				TElPKCS7Attributes Self = this;
				Self.SetCount(value);
			}
		}

		public TElPKCS7Attributes()
		{
			FAttributes = new SBUtils.ArrayList();
			FRawAttributeSequences = new SBUtils.ArrayList(); ;
			FValues = new SBUtils.ArrayList();
		}

		/// <summary>
		/// Frees each value list one by one, then the outer lists, then calls the base Destroy.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.ArrayList V;
			object tempObject;
			tempObject = FAttributes;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAttributes = (SBUtils.ArrayList)tempObject;
			tempObject = FRawAttributeSequences;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FRawAttributeSequences = (SBUtils.ArrayList)tempObject;
			while (FValues.Count > 0)
			{
				V = FValues[0] as SBUtils.ArrayList;
				FValues.RemoveAt(0);
				tempObject = V;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				V = (SBUtils.ArrayList)tempObject;
			}
			tempObject = FValues;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FValues = (SBUtils.ArrayList)tempObject;
			base.Destroy();
		}

		/// <summary>
		/// Drops entry Index from all three lists and frees its value list. When Index is at or
		/// past Count it changes nothing and returns false.
		/// </summary>
		public bool Remove(int Index)
		{
			bool Result;
			SBUtils.ArrayList V;
			object tempObject;
			if (Index < FAttributes.Count)
			{
				FAttributes.RemoveAt(Index);
				FRawAttributeSequences.RemoveAt(Index);
				V = FValues[Index] as SBUtils.ArrayList;
				FValues.RemoveAt(Index);
				tempObject = V;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				V = (SBUtils.ArrayList)tempObject;
				Result = true;
			}
			else
				Result = false;
			return Result;
		}

		/// <summary>
		/// Appends to Dest instead of replacing its contents. If Dest has 2 entries and this object
		/// has 3, Dest.Count becomes 5 and slots 2 to 4 are filled. Values go into the empty lists
		/// SetCount created. A null Dest does nothing.
		/// </summary>
		public void Copy(TElPKCS7Attributes Dest)
		{
			TElPKCS7Attributes Self = this;
			if (Dest == null)
				return;
			int i = 0;
			int stop = Dest.Count;
			Dest.Count = stop + FAttributes.Count;
			i = 0;
			int stop1 = FAttributes.Count - 1;
			if (i <= stop1)
				do
				{
					Dest.FAttributes[stop + i] = SBUtils.__Global.CloneBuffer(FAttributes[i] as byte[]);
					Dest.FRawAttributeSequences[stop + i] = SBUtils.__Global.CloneBuffer(FRawAttributeSequences[i] as byte[]);
					int j = 0;
					int stop2 = Self.get_Values(i).Count - 1;
					if (j <= stop2)
						do
						{
							Dest.get_Values(stop + i).Add(SBUtils.__Global.CloneBuffer(Self.get_Values(i)[j] as byte[]));
							j++;
						}
						while (j <= stop2);
					i++;
				}
				while (i <= stop1);
		}

		/// <summary>
		/// Buffer, Size and the result come straight from the tree's SaveToBuffer. The temporary
		/// tree is freed even if encoding throws.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			bool Result;
			object tempObject;
			SBASN1Tree.TElASN1ConstrainedTag Tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				__Global.SaveAttributes(Tag, this, 49);
				Result = Tag.SaveToBuffer(ref Buffer, ref Size);
			}
			finally
			{
				tempObject = Tag;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject;
			}
			return Result;
		}

		/// <summary>
		/// Linear search by OID content. Returns the first match, or -1 when there is none,
		/// including for an empty collection.
		/// </summary>
		public int FindAttribute(byte[] Name)
		{
			int Result = 0;
			int i = 0;
			Result = -1;
			int stop = FAttributes.Count - 1;
			if (i <= stop)
				do
				{
					if (SBUtils.__Global.CompareContent(FAttributes[i] as byte[], Name))
					{
						Result = i;
						return Result;
					}
					i++;
				}
				while (i <= stop);
			return Result;
		}

		/// <summary>
		/// Makes sure every entry has a raw encoding, then sorts all entries by those bytes.
		/// Entries that already hold raw bytes keep them and are not rebuilt from their OID and
		/// values.
		/// </summary>
		public void SortLexicographically()
		{
			TElPKCS7Attributes Self = this;
			int Index = 0;
			int AttrIndex = 0;
			SBASN1Tree.TElASN1ConstrainedTag Tag = null;
			SBASN1Tree.TElASN1ConstrainedTag Tag1 = null;
			SBASN1Tree.TElASN1SimpleTag STag = null;
			byte[] TmpBuf = null;
			int TmpSize = 0;
			object tempObject;
			// Needed because QuickSort(0, -1) would compute pivot index (0 + -1) >> 1 = -1 and
			// read outside the lists.
			if (Self.Count == 0)
				return;
			try
			{
				Index = 0;
				int stop = Self.Count - 1;
				if (Index <= stop)
					do
					{
						byte[] RawSequence = Self.get_RawAttributeSequences(Index);
						if (RawSequence == null || ((System.Array)RawSequence).Length == 0)
						{
							// Builds SEQUENCE { OID, SET { values } } the same way SaveAttributes
							// does, so the sort key matches the bytes that will be written.
							Tag = new SBASN1Tree.TElASN1ConstrainedTag();
							try
							{
								Tag.TagId = 48;
								STag = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
								STag.TagId = 6;
								STag.Content = SBUtils.__Global.CloneBuffer(FAttributes[Index] as byte[]);
								Tag1 = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
								Tag1.TagId = 49;
								AttrIndex = 0;
								int stop1 = Self.get_Values(Index).Count - 1;
								if (AttrIndex <= stop1)
									do
									{
										STag = Tag1.GetField(Tag1.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
										STag.WriteHeader = false;
										STag.Content = SBUtils.__Global.CloneBuffer(Self.get_Values(Index)[AttrIndex] as byte[]);
										AttrIndex++;
									}
									while (AttrIndex <= stop1);
								// Two passes: with TmpSize 0 the first call reports the size
								// needed, the buffer is set to that length, the second call
								// writes, and the last SetLength trims to the written size.
								TmpSize = 0;
								Tag.SaveToBuffer(ref TmpBuf, ref TmpSize);
								SBUtils.__Global.SetLength(ref TmpBuf, TmpSize);
								Tag.SaveToBuffer(ref TmpBuf, ref TmpSize);
								SBUtils.__Global.SetLength(ref TmpBuf, TmpSize);
								Self.set_RawAttributeSequences(Index, SBUtils.__Global.CloneBuffer(TmpBuf));
							}
							finally
							{
								tempObject = Tag;
								SBUtils.__Global.FreeAndNil(ref tempObject);
								Tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject;
							}
						}
						Index++;
					}
					while (Index <= stop);
				// Runs only after every entry has an encoding, so Comp never compares an empty
				// placeholder against a real sequence.
				Self.QuickSort(0, Self.Count - 1);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}

		/// <summary>
		/// Repeats the encoding step of SortLexicographically without sorting. It fills only
		/// entries whose raw sequence is null or empty and leaves the others unchanged, so after
		/// changing an OID or its values, clear that raw entry with set_RawAttributeSequences
		/// first.
		/// </summary>
		public void RecalculateRawAttributeSequences()
		{
			TElPKCS7Attributes Self = this;
			var Index = 0;
			SBASN1Tree.TElASN1ConstrainedTag Tag = null;
			SBASN1Tree.TElASN1ConstrainedTag Tag1 = null;
			SBASN1Tree.TElASN1SimpleTag STag = null;
			byte[] TmpBuf = null;
			int TmpSize = 0;
			object tempObject;
			Index = 0;
			int stop = Self.Count - 1;
			if (Index <= stop)
				do
				{
					byte[] RawSequence = Self.get_RawAttributeSequences(Index);
					if (RawSequence == null || ((System.Array)RawSequence).Length == 0)
					{
						Tag = new SBASN1Tree.TElASN1ConstrainedTag();
						try
						{
							Tag.TagId = 48;
							STag = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
							STag.TagId = 6;
							STag.Content = SBUtils.__Global.CloneBuffer(FAttributes[Index] as byte[]);
							Tag1 = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
							Tag1.TagId = 49;
							int AttrIndex = 0;
							int stop1 = Self.get_Values(Index).Count - 1;
							if (AttrIndex <= stop1)
								do
								{
									STag = Tag1.GetField(Tag1.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
									STag.WriteHeader = false;
									STag.Content = SBUtils.__Global.CloneBuffer(Self.get_Values(Index)[AttrIndex] as byte[]);
									AttrIndex++;
								}
								while (AttrIndex <= stop1);
							TmpSize = 0;
							Tag.SaveToBuffer(ref TmpBuf, ref TmpSize);
							SBUtils.__Global.SetLength(ref TmpBuf, TmpSize);
							Tag.SaveToBuffer(ref TmpBuf, ref TmpSize);
							SBUtils.__Global.SetLength(ref TmpBuf, TmpSize);
							Self.set_RawAttributeSequences(Index, SBUtils.__Global.CloneBuffer(TmpBuf));
						}
						finally
						{
							tempObject = Tag;
							SBUtils.__Global.FreeAndNil(ref tempObject);
							Tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject;
						}
					}
					Index++;
				}
				while (Index <= stop);
		}

		/// <summary>
		/// Compares bytes as unsigned values after padding the shorter input with zeros to the
		/// longer length, and returns the difference at the first byte that differs. For example,
		/// {0x31, 0x02} against {0x31} pads the second to {0x31, 0x00} and returns 2, while {0x31}
		/// against {0x31, 0x00} returns 0. Null counts as empty.
		/// </summary>
		private int Comp(byte[] A, byte[] B)
		{
			int Result = 0;
			int Size1 = 0;
			int Size2 = 0;
			int Len = 0;
			int i = 0;
			byte[] Arr1 = null;
			byte[] Arr2 = null;
			try
			{
				Size1 = (A != null) ? ((System.Array)A).Length : 0;
				Size2 = (B != null) ? ((System.Array)B).Length : 0;
				Len = (int)SBUtils.__Global.Max((long)Size1, (long)Size2);
				SBUtils.__Global.SetLength(ref Arr1, Len);
				SBUtils.__Global.SetLength(ref Arr2, Len);
				SBUtils.__Global.Move(A, 0, Arr1, 0, Size1);
				SBUtils.__Global.Move(B, 0, Arr2, 0, Size2);
				SBUtils.__Global.FillChar(Arr1, (int)(Len - Size1), (byte)0, Size1);
				SBUtils.__Global.FillChar(Arr2, (int)(Len - Size2), (byte)0, Size2);
				Result = 0;
				i = 0;
				int stop = Len - 1;
				if (i <= stop)
					do
					{
						Result = Arr1[i] - Arr2[i];
						if (Result != 0)
							break;
						i++;
					}
					while (i <= stop);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Arr1);
				SBUtils.__Global.ReleaseArray(ref Arr2);
			}
			return Result;
		}
	}
}
