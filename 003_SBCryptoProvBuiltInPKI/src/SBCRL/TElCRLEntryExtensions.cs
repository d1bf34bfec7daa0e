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

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]public class TElCRLEntryExtensions : TSBDisposableBase
{
	internal SBCRL.TElReasonCodeCRLExtension FReasonCode;
	internal SBCRL.TElHoldInstructionCodeCRLExtension FHoldInstructionCode;
	internal SBCRL.TElInvalidityDateCRLExtension FInvalidityDate;
	internal SBCRL.TElCertificateIssuerCRLExtension FCertificateIssuer;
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
		/* SEQUENCE */
		if (Tag.TagId != 48)
			return Result;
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
			FReasonCode.SaveToTag(Extension);
		}
		
		if ((2 & this.FIncluded) == 2)
		{
			Extension = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			FHoldInstructionCode.SaveToTag(Extension);
		}
		
		if ((4 & this.FIncluded) == 4)
		{
			Extension = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			FInvalidityDate.SaveToTag(Extension);
		}
		
		if ((8 & this.FIncluded) == 8)
		{
			Extension = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			FCertificateIssuer.SaveToTag(Extension);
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
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_REASONCODE))
		{
			__tmpvar1 = this.FReasonCode;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			this.FReasonCode = (TElReasonCodeCRLExtension)__tmpvar1;
			this.FReasonCode = new TElReasonCodeCRLExtension();
			this.FIncluded |= 1;
			Ext = this.FReasonCode;
		}
		else
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_HOLDINSTRUCTIONCODE))
		{
			__tmpvar1 = this.FHoldInstructionCode;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			this.FHoldInstructionCode = (TElHoldInstructionCodeCRLExtension)__tmpvar1;
			this.FHoldInstructionCode = new TElHoldInstructionCodeCRLExtension();
			this.FIncluded |= 2;
			Ext = this.FHoldInstructionCode;
		}
		else
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_INVALIDITYDATE))
		{
			this.FIncluded |= 4;
			Ext = this.FInvalidityDate;
		}
		else
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_CERTIFICATEISSUER))
		{
			__tmpvar1 = this.FCertificateIssuer;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			this.FCertificateIssuer = (TElCertificateIssuerCRLExtension)__tmpvar1;
			this.FCertificateIssuer = new TElCertificateIssuerCRLExtension();
			this.FIncluded |= 8;
			Ext = this.FCertificateIssuer;
		}
		else
		{
			Ext = new TElCustomExtension();
			this.FOtherExtensions.Add(Ext);
		}
		Ext.OID = SBUtils.__Global.CloneBuffer(OID);
		Ext.Critical = Critical;
		Ext.Value = SBUtils.__Global.CloneBuffer(Value);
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

	public TElCRLEntryExtensions() 
	{
		FOtherExtensions = new SBUtils.ArrayList();
		FReasonCode = new SBCRL.TElReasonCodeCRLExtension();
		FHoldInstructionCode = new SBCRL.TElHoldInstructionCodeCRLExtension();
		FInvalidityDate = new SBCRL.TElInvalidityDateCRLExtension();
		FCertificateIssuer = new SBCRL.TElCertificateIssuerCRLExtension();
	}
	
	public override void  Destroy()
	{
		{
			ClearList();
			object __tmpvar1 = FReasonCode;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FReasonCode = (SBCRL.TElReasonCodeCRLExtension)__tmpvar1;
			__tmpvar1 = FHoldInstructionCode;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FHoldInstructionCode = (SBCRL.TElHoldInstructionCodeCRLExtension)__tmpvar1;
			__tmpvar1 = FInvalidityDate;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FInvalidityDate = (SBCRL.TElInvalidityDateCRLExtension)__tmpvar1;
			__tmpvar1 = FCertificateIssuer;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FCertificateIssuer = (SBCRL.TElCertificateIssuerCRLExtension)__tmpvar1;
			__tmpvar1 = FOtherExtensions;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FOtherExtensions = (SBUtils.ArrayList)__tmpvar1;
		}
		base.Destroy();
	}
	
	public TElReasonCodeCRLExtension ReasonCode
	{
		get {
			return FReasonCode;
		}
	}

	public TElHoldInstructionCodeCRLExtension HoldInstructionCode
	{
		get {
			return FHoldInstructionCode;
		}
	}

	public TElInvalidityDateCRLExtension InvalidityDate
	{
		get {
			return FInvalidityDate;
		}
	}
	
	public TElCertificateIssuerCRLExtension CertificateIssuer
	{
		get {
			return FCertificateIssuer;
		}
	}
	

	[System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
	public TElCustomExtension this[int Index]
	{
		get { 
			TElCRLEntryExtensions __self = this;
			return(__self.GetOther(Index));
		}
	}
	
	public int OtherCount
	{
		get { 
			TElCRLEntryExtensions __self = this;
			return(__self.GetOtherCount());
		}
		set { 
			TElCRLEntryExtensions __self = this;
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

} /* TElCRLEntryExtensions */
}  // namespace SBCRL
