/*
 * Models five X.509 certificate extensions as subclasses of TElCustomExtension, plus two item
 * types for distribution points and access descriptions. In each extension GetOID returns a fixed
 * OID constant and SetOID ignores its argument. Four of them override SetValue: each passes the
 * raw bytes to the base class, then decodes them with a temporary TElASN1ConstrainedTag that is
 * freed in a finally block, and fills typed fields or lists from the elements. The CRL
 * distribution points and authority information access extensions own their list items and free
 * every item they drop in ClearList, SetCount, Remove and Destroy, so callers get references they
 * must not free.
 */
using System;
using SBUtils;
using SBPKCS7Utils;
using SBASN1;

using SBASN1Tree;

namespace SBX509Ext
{
	/* TElPolicyConstraintsExtension */
	public class TElPolicyConstraintsExtension : TElCustomExtension
	{
		/// <summary>
		/// Both counts are 0 after Clear; SetValue overwrites each one only when its context tag is
		/// present in the encoding.
		/// </summary>
		protected internal int FRequireExplicitPolicy;
		protected internal int FInhibitPolicyMapping;

		protected internal override void Clear()
		{
			this.FRequireExplicitPolicy = 0;
			this.FInhibitPolicyMapping = 0;
		}

		protected internal override byte[] GetOID()
		{
			byte[] tempOID = __Global.SB_CERT_OID_POLICY_CONSTRAINTS;
			return tempOID;
		}

		/// <summary>
		/// The OID comes from GetOID alone, so any value passed in is ignored; the same holds for
		/// every extension in this file.
		/// </summary>
		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);

			// The temporary tree is freed in the finally block, including when parsing leaves the
			// method through an exception.
			SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				if (tag.LoadFromBuffer(Value))
				{
					// The value must decode to exactly one top-level item that passes CheckType
					// for a constructed SEQUENCE (0x30); any other shape goes to
					// RaiseInvalidExtensionError.
					if ((tag.Count == 1) && tag.GetField(0).CheckType(0x30, true))
					{
						SBASN1Tree.TElASN1ConstrainedTag seq = (tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag);
						// i marks the next unread element, so the optional fields are matched in
						// order: if the sequence holds only [1], the first test fails at index 0,
						// i stays 0, and the second test reads index 0.
						int i = 0;
						// 0x80 is the primitive context tag [0]; its integer becomes
						// RequireExplicitPolicy and moves i past it.
						if ((i < seq.Count) && seq.GetField(i).CheckType(0x80, false))
						{
							this.FRequireExplicitPolicy = SBASN1Tree.__Global.ASN1ReadInteger(seq.GetField(i) as SBASN1Tree.TElASN1SimpleTag);
							i++;
						}

						// 0x81 is the primitive context tag [1]; any element after the ones
						// matched here is ignored without an error.
						if ((i < seq.Count) && seq.GetField(i).CheckType(0x81, false))
						{
							this.FInhibitPolicyMapping = SBASN1Tree.__Global.ASN1ReadInteger(seq.GetField(i) as SBASN1Tree.TElASN1SimpleTag);
						}
					}
					else
					{
						this.RaiseInvalidExtensionError();
					}
				}
				else
				{
					this.RaiseInvalidExtensionError();
				}
			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
				tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObj;
			}
		}

		public int RequireExplicitPolicy
		{
			get
			{
				return FRequireExplicitPolicy;
			}

			set
			{
				FRequireExplicitPolicy = value;
			}
		}

		public int InhibitPolicyMapping
		{
			get
			{
				return FInhibitPolicyMapping;
			}

			set
			{
				FInhibitPolicyMapping = value;
			}
		}
	}

	/* TElExtendedKeyUsageExtension */
	public class TElExtendedKeyUsageExtension : TElCustomExtension
	{
		protected internal bool FServerAuthentication;
		protected internal bool FClientAuthentication;
		protected internal bool FCodeSigning;
		protected internal bool FEmailProtection;
		protected internal bool FTimeStamping;
		protected internal bool FOCSPSigning;
		protected internal SBUtils.ArrayList FCustomUsages;
		/// <summary>
		/// Maps false to 0 and true to 1 so that GetTotalUsageCount can add the six flags as
		/// numbers.
		/// </summary>
		private static readonly int[] BoolToInt = { 0, 1 };

		protected internal override void Clear()
		{
			this.FServerAuthentication = false;
			this.FClientAuthentication = false;
			this.FCodeSigning = false;
			this.FEmailProtection = false;
			this.FTimeStamping = false;
			this.FOCSPSigning = false;
			ClearCustomUsages();
		}

		protected internal override byte[] GetOID()
		{
			byte[] tempOID = __Global.SB_CERT_OID_EXTENDED_KEY_USAGE;
			return tempOID;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);

			SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				if (tag.LoadFromBuffer(Value))
				{
					if ((tag.Count == 1) && tag.GetField(0).CheckType(0x30, true))
					{
						// Every element of the sequence must be an OBJECT IDENTIFIER (0x06); a
						// non-OID element goes to RaiseInvalidExtensionError, and OIDs earlier in
						// the loop have already been applied by then.
						for (int i = 0, stop = (tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).Count - 1; i <= stop; i++)
						{
							if ((tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i).CheckType(0x06, false))
							{
								byte[] content = 
									((tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i) as SBASN1Tree.TElASN1SimpleTag).Content;
								// A known purpose only sets its flag, so repeating that OID in the
								// encoding changes nothing. Any other OID falls through to
								// FCustomUsages, where a repeat is added a second time.
								if (SBUtils.__Global.CompareContent(content, SBConstants.__Global.SB_OID_SERVER_AUTH))
								{
									this.FServerAuthentication = true;
								}
								else if (SBUtils.__Global.CompareContent(content, SBConstants.__Global.SB_OID_CLIENT_AUTH))
								{
									this.FClientAuthentication = true;
								}
								else if (SBUtils.__Global.CompareContent(content, SBConstants.__Global.SB_OID_CODE_SIGNING))
								{
									this.FCodeSigning = true;
								}
								else if (SBUtils.__Global.CompareContent(content, SBConstants.__Global.SB_OID_EMAIL_PROT))
								{
									this.FEmailProtection = true;
								}
								else if (SBUtils.__Global.CompareContent(content, SBConstants.__Global.SB_OID_TIME_STAMPING))
								{
									this.FTimeStamping = true;
								}
								else if (SBUtils.__Global.CompareContent(content, SBConstants.__Global.SB_OID_OCSP_SIGNING))
								{
									this.FOCSPSigning = true;
								}
								else
								{
									// The parsed content bytes are added without CloneBuffer,
									// unlike in SetCustomUsage.
									this.FCustomUsages.Add(content);
								}
							}
							else
							{
								this.RaiseInvalidExtensionError();
							}
						}
					}
					else
					{
						this.RaiseInvalidExtensionError();
					}
				}
				else
				{
					this.RaiseInvalidExtensionError();
				}
			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
				tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObj;
			}
		}

		protected internal int GetTotalUsageCount()
		{
			// Counts each true flag as one and adds every custom OID: with ServerAuthentication
			// and CodeSigning set and two custom usages, 1 + 1 + 2 gives 4.
			int result = GetCustomUsageCount() +
				/*Lookup by index of Boolean expression*/BoolToInt[ServerAuthentication ? 1 : 0] +
				/*Lookup by index of Boolean expression*/BoolToInt[ClientAuthentication ? 1 : 0] +
				/*Lookup by index of Boolean expression*/BoolToInt[CodeSigning ? 1 : 0] +
				/*Lookup by index of Boolean expression*/BoolToInt[EmailProtection ? 1 : 0] +
				/*Lookup by index of Boolean expression*/BoolToInt[TimeStamping ? 1 : 0] +
				/*Lookup by index of Boolean expression*/BoolToInt[OCSPSigning ? 1 : 0];
			return result;
		}

		protected internal int GetCustomUsageCount()
		{
			int result = this.FCustomUsages.Count;
			return result;
		}

		protected internal byte[] GetCustomUsage(int Index)
		{
			byte[] tempCustomUsage;
			// Returns a CloneBuffer copy, so changing the returned array leaves the stored OID
			// intact; an index outside 0..Count-1 throws EElCertificateError.
			if ((Index >= 0) && (Index < this.FCustomUsages.Count))
			{
				tempCustomUsage = SBUtils.__Global.CloneBuffer(this.FCustomUsages[Index] as byte[]);
			}
			else
			{
				throw new EElCertificateError("List index out of bounds");
			}

			return tempCustomUsage;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected internal void SetCustomUsage(int Index, byte[] Value)
		{
			// Stores a CloneBuffer copy, so the caller may reuse Value afterwards; only existing
			// slots can be replaced, and new entries go through AddCustomUsage.
			if ((Index >= 0) && (Index < this.FCustomUsages.Count))
			{
				this.FCustomUsages[Index] = SBUtils.__Global.CloneBuffer(Value);
			}
			else
			{
				throw new EElCertificateError("List index out of bounds");
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElExtendedKeyUsageExtension() :
			base()
		{
			// The list is created here because Clear, SetValue and the custom-usage accessors all
			// use it without checking for null.
			this.FCustomUsages = new SBUtils.ArrayList();
		}

		public override void Destroy()
		{
			// The custom-usage list is released before the base teardown runs.
			object usagesObj = this.FCustomUsages;
			SBUtils.__Global.FreeAndNil(ref usagesObj);
			this.FCustomUsages = (SBUtils.ArrayList)usagesObj;
			base.Destroy();
		}

		public int AddCustomUsage(byte[] UsageOID)
		{
			// No CloneBuffer is applied here, and nothing rejects an OID that is already present;
			// the result is whatever the list's Add returns.
			int result = this.FCustomUsages.Add(UsageOID);
			return result;
		}

		public void RemoveCustomUsage(int Index)
		{
			// Uses the same bounds rule as GetCustomUsage and throws EElCertificateError outside
			// 0..Count-1.
			if ((Index >= 0) && (Index < this.FCustomUsages.Count))
			{
				this.FCustomUsages.RemoveAt(Index);
			}
			else
			{
				throw new EElCertificateError("List index out of bounds");
			}
		}

		public void ClearCustomUsages()
		{
			this.FCustomUsages.Clear();
		}

		public int TotalUsageCount
		{
			get
			{
				int result =
					this.GetTotalUsageCount();
				return result;
			}
		}

		public bool ServerAuthentication
		{
			get
			{
				return FServerAuthentication;
			}

			set
			{
				FServerAuthentication = value;
			}
		}

		public bool ClientAuthentication
		{
			get
			{
				return FClientAuthentication;
			}

			set
			{
				FClientAuthentication = value;
			}
		}

		public bool CodeSigning
		{
			get
			{
				return FCodeSigning;
			}

			set
			{
				FCodeSigning = value;
			}
		}

		public bool EmailProtection
		{
			get
			{
				return FEmailProtection;
			}

			set
			{
				FEmailProtection = value;
			}
		}

		public bool TimeStamping
		{
			get
			{
				return FTimeStamping;
			}

			set
			{
				FTimeStamping = value;
			}
		}

		public bool OCSPSigning
		{
			get
			{
				return FOCSPSigning;
			}

			set
			{
				FOCSPSigning = value;
			}
		}

		/// <summary>
		/// The indexer goes through GetCustomUsage and SetCustomUsage, so reads return copies and
		/// writes store copies.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CustomUsages")]
		public byte[] this[int Index]
		{
			get
			{
				byte[] result = this.GetCustomUsage(Index);
				return result;
			}

			set
			{
				this.SetCustomUsage(Index, value);
			}
		}

		public int CustomUsageCount
		{
			get
			{
				int result = this.GetCustomUsageCount();
				return result;
			}
		}
	}

	/* TElDistributionPoint */
	public class TElDistributionPoint : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Both name lists are created with the point and freed in Destroy; the Name and CRLIssuer
		/// properties have no setter and hand out these instances for editing in place.
		/// </summary>
		protected internal TElGeneralNames FName;
		protected internal TElGeneralNames FCRLIssuer;
		protected internal int FReasonFlags;
		protected internal short FIncluded;

		public TElDistributionPoint() :
			base()
		{
			this.FName = new TElGeneralNames();
			this.FCRLIssuer = new TElGeneralNames();
			// Each new point starts with these fixed values for ReasonFlags and Included rather
			// than zero.
			this.FReasonFlags = 0x77f;
			this.FIncluded = 7;
		}

		public override void Destroy()
		{
			object nameObj = this.FName;
			SBUtils.__Global.FreeAndNil(ref nameObj);
			this.FName = (TElGeneralNames)nameObj;
			object issuerObj = this.FCRLIssuer;
			SBUtils.__Global.FreeAndNil(ref issuerObj);
			this.FCRLIssuer = (TElGeneralNames)issuerObj;
			base.Destroy();
		}

		public TElGeneralNames Name
		{
			get
			{
				return FName;
			}
		}

		public int ReasonFlags
		{
			get
			{
				return FReasonFlags;
			}

			set
			{
				FReasonFlags = value;
			}
		}

		public TElGeneralNames CRLIssuer
		{
			get
			{
				return FCRLIssuer;
			}
		}

		public short Included
		{
			get
			{
				return FIncluded;
			}

			set
			{
				FIncluded = value;
			}
		}
	}

	/* TElCRLDistributionPointsExtension */
	public class TElCRLDistributionPointsExtension : TElCustomExtension
	{
		/// <summary>
		/// Holds TElDistributionPoint objects owned by this extension; every point dropped by
		/// ClearList, SetCount, Remove or Destroy is freed.
		/// </summary>
		protected internal SBUtils.ArrayList FPoints;

		protected internal void ClearList()
		{
			// Frees and removes points from the tail until the list is empty.
			while (FPoints.Count > 0)
			{
				(FPoints[FPoints.Count - 1] as TElDistributionPoint).Free();
				FPoints.RemoveAt(FPoints.Count - 1);
			}
		}

		protected internal override void Clear()
		{
			ClearList();
		}

		protected internal int GetCount()
		{
			int result = FPoints.Count;
			return result;
		}

		protected internal void SetCount(int Value)
		{
			// Resizes the list to exactly Value items: shrinking frees points from the end,
			// growing appends default points. Example: setting Count from 3 to 1 frees the items
			// at index 2, then 1; setting it from 3 to 5 appends two new points. A negative Value
			// empties the list.
			if (Value < FPoints.Count)
			{
				while (FPoints.Count > Value)
				{
					TElDistributionPoint tempPoint = FPoints[FPoints.Count - 1] as TElDistributionPoint;
					FPoints.RemoveAt(FPoints.Count - 1);
					object pointObj = tempPoint;
					SBUtils.__Global.FreeAndNil(ref pointObj);
					tempPoint = (TElDistributionPoint)pointObj;
				}
			}
			else
			{
				while (FPoints.Count < Value)
				{
					FPoints.Add(new TElDistributionPoint());
				}
			}
		}

		protected internal override byte[] GetOID()
		{
			byte[] tempOID = __Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS;
			return tempOID;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElDistributionPoint GetDistributionPoints(int Index)
		{
			// Has no bounds check of its own; the returned point stays owned by the extension and
			// is freed when removed or destroyed.
			TElDistributionPoint tempDistributionPoints = FPoints[Index] as TElDistributionPoint;
			return tempDistributionPoints;
		}

		public TElCRLDistributionPointsExtension() :
			base()
		{
			this.FPoints = new SBUtils.ArrayList();
		}

		public override void Destroy()
		{
			// Points are freed before the list itself, so no point outlives the extension.
			ClearList();

			object pointsObj = FPoints;
			SBUtils.__Global.FreeAndNil(ref pointsObj);
			FPoints = (SBUtils.ArrayList)pointsObj;

			base.Destroy();
		}

		public void Remove(int Index)
		{
			(FPoints[Index] as TElDistributionPoint).Free();
			// The point is freed before its slot is removed, so callers must not keep references
			// to it past this call.
			FPoints.RemoveAt(Index);
		}

		[System.Runtime.CompilerServices.IndexerName("DistributionPoints")]
		public TElDistributionPoint this[int Index]
		{
			get
			{
				TElDistributionPoint tempDistributionPoints = GetDistributionPoints(Index);
				return tempDistributionPoints;
			}
		}

		public int Count
		{
			get
			{
				int result =
					GetCount();
				return result;
			}

			set
			{
				SetCount(value);
			}
		}
	}

	/* TElAccessDescription */
	public class TElAccessDescription : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Holds the access method OID bytes; the property setter stores a CloneBuffer copy, while
		/// the authority information access parser assigns this field directly.
		/// </summary>
		protected internal byte[] FAccessMethod;
		protected internal TElGeneralName FGeneralName;

		protected internal void SetAccessMethod(byte[] V)
		{
			this.FAccessMethod = SBUtils.__Global.CloneBuffer(V);
		}

		public TElAccessDescription() :
			base()
		{
			// Only the location object is created up front; FAccessMethod stays null until it is
			// set or parsed.
			this.FGeneralName = new TElGeneralName();
		}

		public override void Destroy()
		{
			object generalNameObj = this.FGeneralName;
			SBUtils.__Global.FreeAndNil(ref generalNameObj);
			this.FGeneralName = (TElGeneralName)generalNameObj;
			base.Destroy();
		}

		public byte[] AccessMethod
		{
			get
			{
				return FAccessMethod;
			}

			set
			{
				this.SetAccessMethod(value);
			}
		}

		public TElGeneralName AccessLocation
		{
			get
			{
				// Returns the owned location for editing in place; it is freed together with the
				// description.
				return FGeneralName;
			}
		}
	}

	/* TElAuthorityInformationAccessExtension */
	public class TElAuthorityInformationAccessExtension : TElCustomExtension
	{
		/// <summary>
		/// Holds TElAccessDescription objects owned by this extension; each one dropped by
		/// ClearList, SetCount, Remove or Destroy is freed.
		/// </summary>
		protected internal SBUtils.ArrayList FList;

		protected internal void ClearList()
		{
			while (FList.Count > 0)
			{
				// Unlike the CRL point list, this one is emptied from the front, and each item is
				// taken out of the list before it is freed.
				TElAccessDescription tempAccessDesc = FList[0] as TElAccessDescription;
				FList.RemoveAt(0);

				object accessDescObj = tempAccessDesc;
				SBUtils.__Global.FreeAndNil(ref accessDescObj);
				tempAccessDesc = (TElAccessDescription)accessDescObj;
			}
		}

		protected internal override void Clear()
		{
			ClearList();
		}

		protected internal int GetCount()
		{
			int result = FList.Count;
			return result;
		}

		protected internal void SetCount(int Value)
		{
			// Follows the same sizing rule as the CRL point count: it trims and frees from the
			// end, or pads with empty descriptions whose AccessMethod is null.
			if (Value < FList.Count)
			{
				while (FList.Count > Value)
				{
					TElAccessDescription tempAccessDesc =
						FList[FList.Count - 1] as TElAccessDescription;
					FList.RemoveAt(FList.Count - 1);

					object accessDescObj = tempAccessDesc;
					SBUtils.__Global.FreeAndNil(ref accessDescObj);
					tempAccessDesc = (TElAccessDescription)accessDescObj;
				}
			}
			else
			{
				while (FList.Count < Value)
				{
					FList.Add(new TElAccessDescription());
				}
			}
		}

		protected internal override byte[] GetOID()
		{
			byte[] tempOID = __Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS;
			return tempOID;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);

			SBASN1Tree.TElASN1ConstrainedTag accessDescrs = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				if (accessDescrs.LoadFromBuffer(Value))
				{
					// The value must be one SEQUENCE, and each of its elements must itself be a
					// constructed SEQUENCE, or the extension is reported invalid.
					if ((accessDescrs.Count == 1) && accessDescrs.GetField(0).CheckType(0x30, true))
					{
						for (int i = 0, stop = (accessDescrs.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).Count - 1; i <= stop; i++)
						{
							if ((accessDescrs.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i).CheckType(0x30, true))
							{
								// A description is kept only when it has exactly two parts and the
								// first is an OID. A sequence of any other shape is skipped
								// without an error, so Count can be smaller than the number of
								// encoded elements.
								if ((((accessDescrs.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i) as SBASN1Tree.TElASN1ConstrainedTag).Count == 2) &&
									((accessDescrs.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).CheckType(
									0x06, false))
								{
									TElAccessDescription accessDescr = new TElAccessDescription();
									// The OID bytes go straight into the field, bypassing the copy
									// made by SetAccessMethod, and the second part is loaded as
									// the location through TElGeneralName.LoadFromTag.
									accessDescr.FAccessMethod = (((accessDescrs.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
									accessDescr.FGeneralName.LoadFromTag(((accessDescrs.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i) as SBASN1Tree.TElASN1ConstrainedTag).GetField(1));
									FList.Add(accessDescr);
								}
							}
							else
							{
								this.RaiseInvalidExtensionError();
							}
						}
					}
					else
					{
						this.RaiseInvalidExtensionError();
					}
				}
				else
				{
					this.RaiseInvalidExtensionError();
				}
			}
			finally
			{
				object accessDescrsObj = accessDescrs;
				SBUtils.__Global.FreeAndNil(ref accessDescrsObj);
				accessDescrs = (SBASN1Tree.TElASN1ConstrainedTag)accessDescrsObj;
			}
		}

		/// <summary>
		/// A list that specifies the access description of the extension.
		/// </summary>
		/// <param name="Index">[in] An index of the needed access description.</param>
		/// <returns>An instance of the <b>TElAccessDescription</b> object that contains the needed description.</returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElAccessDescription GetAccessDescriptions(int Index)
		{
			// Has no bounds check of its own; the returned description stays owned by this
			// extension.
			TElAccessDescription tempAccessDescriptions = FList[Index] as TElAccessDescription;
			return tempAccessDescriptions;
		}

		public TElAuthorityInformationAccessExtension() :
			base()
		{
			this.FList = new SBUtils.ArrayList();
		}

		public override void Destroy()
		{
			this.ClearList();

			object listObj = this.FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			this.FList = (SBUtils.ArrayList)listObj;

			base.Destroy();
		}

		public void Remove(int Index)
		{
			// The item is taken out of the list before it is freed, so the list never holds a
			// freed description.
			TElAccessDescription accessDesc = this.FList[Index] as TElAccessDescription;
			this.FList.RemoveAt(Index);

			object accessDescObj = accessDesc;
			SBUtils.__Global.FreeAndNil(ref accessDescObj);
			accessDesc = (TElAccessDescription)accessDescObj;
		}

		[System.Runtime.CompilerServices.IndexerName("AccessDescriptions")]
		public TElAccessDescription this[int Index]
		{
			get
			{
				TElAccessDescription result = GetAccessDescriptions(Index);
				return result;
			}
		}

		public int Count
		{
			get
			{
				int result = GetCount();
				return result;
			}

			set
			{
				SetCount(value);
			}
		}
	}

	/* TElSubjectDirectoryAttributesExtension */
	public class TElSubjectDirectoryAttributesExtension : TElCustomExtension
	{
		/// <summary>
		/// Created in the constructor and freed in Destroy; Clear and SetValue reuse it by setting
		/// Count to 0 rather than replacing it.
		/// </summary>
		private TElPKCS7Attributes FAttributes;

		protected internal override void Clear()
		{
			base.Clear();
			this.FAttributes.Count = 0;
		}

		protected internal override byte[] GetOID()
		{
			byte[] tempOID = __Global.SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES;
			return tempOID;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			// Existing attributes are dropped before parsing, so afterwards the collection
			// reflects only Value.
			this.FAttributes.Count = 0;

			SBASN1Tree.TElASN1ConstrainedTag attrs = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				// Unlike the other parsers in this file, this one never calls
				// RaiseInvalidExtensionError: undecodable input or elements of the wrong shape are
				// skipped, which leaves fewer attributes or none.
				if (attrs.LoadFromBuffer(Value))
				{
					if ((attrs.Count == 1) &&
						attrs.GetField(0).CheckType(0x30, true))
					{
						SBASN1Tree.TElASN1ConstrainedTag attrSeq = (attrs.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag);
						for (int i = 0, stop = attrSeq.Count - 1; i <= stop; i++)
						{
							if (attrSeq.GetField(i).CheckType(0x30, true))
							{
								SBASN1Tree.TElASN1ConstrainedTag attr = (attrSeq.GetField(i) as SBASN1Tree.TElASN1ConstrainedTag);
								// An attribute is kept only in the form SEQUENCE { OID, SET (0x31)
								// }; anything else is skipped.
								if ((attr.Count == 2) &&
									attr.GetField(0).CheckType(0x06, false) &&
									attr.GetField(1).CheckType(0x31, true))
								{
									// Grows the collection by one and writes the OID into the new
									// last slot; that slot's value list is filled by the loop
									// below.
									this.FAttributes.Count = this.FAttributes.Count + 1;
									this.FAttributes[this.FAttributes.Count - 1] = ((attr.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content);

									SBASN1Tree.TElASN1ConstrainedTag vals = (attr.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag);
									for (int k = 0, stop2 = vals.Count - 1; k <= stop2; k++)
									{
										int len = 0;
										byte[] buf = null;

										// SaveToBuffer runs twice: the first call starts from a
										// null buffer and zero length, SetLength then sizes buf
										// from len, and the second call writes into it. Each value
										// is stored as the bytes SaveToBuffer writes for that
										// element, not only its content.
										vals.GetField(k).SaveToBuffer(ref buf, ref len);
										SBUtils.__Global.SetLength(ref buf, len);
										vals.GetField(k).SaveToBuffer(ref buf, ref len);
										SBUtils.__Global.SetLength(ref buf, len);
										this.FAttributes.get_Values(this.FAttributes.Count - 1).Add(buf);
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				object attrsObj = attrs;
				SBUtils.__Global.FreeAndNil(ref attrsObj);
				attrs = (SBASN1Tree.TElASN1ConstrainedTag)attrsObj;
			}
		}

		public TElSubjectDirectoryAttributesExtension() :
			base()
		{
			this.FAttributes = new TElPKCS7Attributes();
		}

		public override void Destroy()
		{
			object attributesObj = this.FAttributes;
			SBUtils.__Global.FreeAndNil(ref attributesObj);
			this.FAttributes = (TElPKCS7Attributes)attributesObj;
			base.Destroy();
		}

		/// <summary>
		/// Exposes the owned collection for reading and editing in place; it is freed in Destroy.
		/// </summary>
		public TElPKCS7Attributes Attributes
		{
			get
			{
				return FAttributes;
			}
		}
	}
}
