using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBTypes;


namespace SBCRL
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]public class TElRevocationItem : TSBDisposableBase
{
	internal byte[] FSerialNumber;
	internal System.DateTime FRevocationDate;
	internal TElCRLEntryExtensions FExtensions;
	
	internal void SetSerialNumber(byte[] V)
	{
		this.FSerialNumber = SBUtils.__Global.CloneBuffer(V);
	}

	public TElRevocationItem() 
	{
		FExtensions = new TElCRLEntryExtensions();
	}
	
	public override void  Destroy()
	{
		{
			object __tmpvar1 = FExtensions;
			SBUtils.__Global.FreeAndNil(ref __tmpvar1);
			FExtensions = (TElCRLEntryExtensions)__tmpvar1;
		}
		base.Destroy();

	}
	
	public byte[] SerialNumber
	{
		get {
			return FSerialNumber;
		}
		set {
			TElRevocationItem __self = this;
			__self.SetSerialNumber(value);
		}
	}

	public System.DateTime RevocationDate
	{
		get {
			return FRevocationDate;
		}
		set {
			this.FRevocationDate = value;
		}
	}

	public TElCRLEntryExtensions Extensions
	{
		get {
			return FExtensions;
		}
	}


}  /* TElRevocationItem */
}  // namespace SBCRL
