using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBTypes;

using SBX509;
using SBX509Ext;

using SBASN1;
using SBASN1Tree;

namespace SBCRL
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]public class TElCRLExtensions : TSBDisposableBase
{
	internal TElAuthorityKeyIdentifierCRLExtension FAuthorityKeyIdentifier;
	internal TElAlternativeNameExtension FIssuerAlternativeName;
	internal SBCRL.TElCRLNumberCRLExtension FCRLNumber;
	internal SBCRL.TElDeltaCRLIndicatorCRLExtension FDeltaCRLIndicator;
	internal SBCRL.TElIssuingDistributionPointCRLExtension FDistributionPoint;
	internal SBUtils.ArrayList FOtherExtensions;
	internal int FIncluded;
	
	internal void ClearList()
	{
		int i;
		for (i = 0; i <= FOtherExtensions.Count - 1; i++)
			((TElCustomExtension)(FOtherExtensions[i])).Free();
		this.FOtherExtensions.Clear();
	}
	
	internal int LoadFromTag(TElASN1ConstrainedTag Tag)
	{
		int Result;
		int i;
		TElASN1ConstrainedTag Extension;
		byte[] V;
		bool CriticalFlag;
		int CriticalOffset;
		/* CRL structure invalid */
		Result = 8705;
		/* [0] context-specific, constructed */
		if (Tag.TagId != 160)
			return Result;
		
		if (Tag.Count != 1)
			return Result;
		
		Tag = Tag.GetField(0) as TElASN1ConstrainedTag;
		for (i = 0; i <= Tag.Count - 1; i++)
		{
			/* Each extension is a SEQUENCE */
			if (!Tag.GetField(i).IsConstrained || Tag.GetField(i).TagId != 48)
				return Result;
			
			Extension = Tag.GetField(i) as TElASN1ConstrainedTag;
			
			/* Extension MUST contain not less than two items in its body */
			if (Extension.Count < 2)
				return Result;
			
			/* OBJECT IDENTIFIER */
			if (Extension.GetField(0).IsConstrained || Extension.GetField(0).TagId != 6)
				return Result;
			
			V = (Extension.GetField(0) as TElASN1SimpleTag).Content;
			
			if (Extension.Count == 3)
			{
				/* BOOLEAN */
				if (Extension.GetField(1).IsConstrained || Extension.GetField(1).TagId != 1)
					return Result;
				CriticalFlag = ((Extension.GetField(1) as TElASN1SimpleTag).Content != null) && ((Extension.GetField(1) as TElASN1SimpleTag).Content).Length > 0 && ((Extension.GetField(1) as TElASN1SimpleTag).Content[0] != 0);
				CriticalOffset = 2;
			}
			else
			{
				CriticalFlag = false;
				CriticalOffset = 1;
			}
			
			/* OCTET STRING */
			if (Extension.GetField(CriticalOffset).IsConstrained || Extension.GetField(CriticalOffset).TagId != 4)
				return Result;
			
			this.AddExtension(V, CriticalFlag, (Extension.GetField(CriticalOffset) as TElASN1SimpleTag).Content);
		}
		Result = 0;
		return Result;
	}
	
	internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
	{
		int i;
		TElASN1ConstrainedTag Extension;
		/* SEQUENCE */
		Tag.TagId = 48;
		
		/* Save included standard extensions */
		if ((1 & this.FIncluded) == 1)
		{
			Extension = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			FAuthorityKeyIdentifier.SaveToTag(Extension);
		}
		
		if ((2 & this.FIncluded) == 2)
		{
			Extension = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			FIssuerAlternativeName.OID = __Global.SB_OID_EXT_ISSUERALTERNATIVENAME;
			FIssuerAlternativeName.SaveToTag(Extension);
		}
		
		if ((4 & this.FIncluded) == 4)
		{
			Extension = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			FCRLNumber.SaveToTag(Extension);
		}
		
		if ((8 & this.FIncluded) == 8)
		{
			Extension = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			FDeltaCRLIndicator.SaveToTag(Extension);
		}
		
		if ((16 & this.FIncluded) == 16)
		{
			Extension = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			FDistributionPoint.SaveToTag(Extension);
		}
		
		for (i = 0; i <= OtherCount - 1; i++)
		{
			Extension = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			this[i].SaveToTag(Extension);
		}
	}
	
	internal int  AddExtension(byte[] OID, bool Critical, byte[] Value)
	{
		int  Result;
		TElCustomExtension Ext;
		object __tmpvar1;
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_AUTHORITYKEYIDENTIFIER))
		{
			__tmpvar1 = this.FAuthorityKeyIdentifier;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			this.FAuthorityKeyIdentifier = (TElAuthorityKeyIdentifierCRLExtension)__tmpvar1;
			this.FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierCRLExtension();
			this.FIncluded |= 1;
			Ext = this.FAuthorityKeyIdentifier;
		}
		else
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_ISSUERALTERNATIVENAME))
		{
			__tmpvar1 = this.FIssuerAlternativeName;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			this.FIssuerAlternativeName = (TElAlternativeNameExtension)__tmpvar1;
			this.FIssuerAlternativeName = new TElAlternativeNameExtension(true);
			this.FIncluded |= 2;
			Ext = this.FIssuerAlternativeName;
		}
		else
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_CRLNUMBER))
		{
			__tmpvar1 = this.FCRLNumber;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			this.FCRLNumber = (TElCRLNumberCRLExtension)__tmpvar1;
			this.FCRLNumber = new TElCRLNumberCRLExtension();
			this.FIncluded |= 4;
			Ext = this.FCRLNumber;
		}
		else
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_DELTACRLINDICATOR))
		{
			__tmpvar1 = this.FDeltaCRLIndicator;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			this.FDeltaCRLIndicator = (TElDeltaCRLIndicatorCRLExtension)__tmpvar1;
			this.FDeltaCRLIndicator = new TElDeltaCRLIndicatorCRLExtension();
			this.FIncluded |= 8;
			Ext = this.FDeltaCRLIndicator;
		}
		else
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT))
		{
			__tmpvar1 = this.FDistributionPoint;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			this.FDistributionPoint = (TElIssuingDistributionPointCRLExtension)__tmpvar1;
			this.FDistributionPoint = new TElIssuingDistributionPointCRLExtension();
			this.FIncluded |= 16;
			Ext = this.FDistributionPoint;
		}
		else
		{
			Ext = new TElCustomExtension();
			this.FOtherExtensions.Add(Ext);
		}
		Ext.Critical = Critical;
		Ext.Value = SBUtils.__Global.CloneBuffer(Value);
		Ext.OID = SBUtils.__Global.CloneBuffer(OID);
		Result = 0;
		return Result;
	}
	
	internal int  GetOtherCount()
	{
		int  Result;
		Result = FOtherExtensions.Count;
		return Result;
	}
	
	internal void SetOtherCount(int Value)
	{
		while (FOtherExtensions.Count < Value)
			FOtherExtensions.Add(new TElCustomExtension());
		
		if (FOtherExtensions.Count > Value)
		{
			{
				int __stop = FOtherExtensions.Count - 1;
				for (int i = Value; i <= __stop; i++)
					((TElCustomExtension)(FOtherExtensions[i])).Free();
			}
			this.FOtherExtensions.RemoveRange(Value, FOtherExtensions.Count - Value);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public TElCustomExtension GetOther(int Index)
	{
		return FOtherExtensions[Index] as TElCustomExtension;
	}
	public TElCRLExtensions() 
	{
		FOtherExtensions = new SBUtils.ArrayList();
		FIssuerAlternativeName = new TElAlternativeNameExtension(true);
		FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierCRLExtension();
		FCRLNumber = new SBCRL.TElCRLNumberCRLExtension();
		FDeltaCRLIndicator = new SBCRL.TElDeltaCRLIndicatorCRLExtension();
		FDistributionPoint = new SBCRL.TElIssuingDistributionPointCRLExtension();
	}
	
	public override void  Destroy()
	{
		{
			ClearList();
			object __tmpvar1 = FIssuerAlternativeName;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FIssuerAlternativeName = (TElAlternativeNameExtension)__tmpvar1;
			__tmpvar1 = FAuthorityKeyIdentifier;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FAuthorityKeyIdentifier = (TElAuthorityKeyIdentifierCRLExtension)__tmpvar1;
			__tmpvar1 = FCRLNumber;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FCRLNumber = (SBCRL.TElCRLNumberCRLExtension)__tmpvar1;
			__tmpvar1 = FDistributionPoint;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FDistributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)__tmpvar1;
			__tmpvar1 = FDeltaCRLIndicator;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FDeltaCRLIndicator = (SBCRL.TElDeltaCRLIndicatorCRLExtension)__tmpvar1;
			__tmpvar1 = FOtherExtensions;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FOtherExtensions = (SBUtils.ArrayList)__tmpvar1;
		}
		base.Destroy();

	}
	
	public TElAuthorityKeyIdentifierCRLExtension AuthorityKeyIdentifier
	{
		get {
			return FAuthorityKeyIdentifier;
		}
	}
	
	
	public TElAlternativeNameExtension IssuerAlternativeName
	{
		get {
			return FIssuerAlternativeName;
		}
	}
	
	public TElCRLNumberCRLExtension CRLNumber
	{
		get {
			return FCRLNumber;
		}
	}
	public TElDeltaCRLIndicatorCRLExtension DeltaCRLIndicator
	{
		get {
			return FDeltaCRLIndicator;
		}
	}
	
	public TElIssuingDistributionPointCRLExtension IssuingDistributionPoint
	{
		get {
			return FDistributionPoint;
		}
	}

	[System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
	public TElCustomExtension this[int Index]
	{
		get { 
			TElCRLExtensions __self = this;
			return(__self.GetOther(Index));
		}
	}

	public int OtherCount
	{
		get { 
			TElCRLExtensions __self = this;
			return(__self.GetOtherCount());
		}
		set { 
			TElCRLExtensions __self = this;
			__self.SetOtherCount(value);
		}
	}

	public int Included
	{
		get {
			return FIncluded;
		}
		set { 
			this.FIncluded = 0 | value;
		}
	}

}  /* TElCRLExtensions */
}  // namespace SBCRL
