using System;
using SBUtils;
using SBX509;
using SBX509Ext;

namespace SBOCSPCommon
{
	/// <summary>Asks the handler for the certificate that signed an OCSP reply.</summary>
	public delegate void TSBOCSPCertificateNeededEvent(object Sender, ref TElX509Certificate Certificate);

	public class __Global
	{
		public static readonly byte[] SB_OCSP_OID_BASIC_RESPONSE = new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01, 0x01 }; // 1.3.6.1.5.5.7.48.1.1
		public static readonly byte[] SB_OCSP_OID_NONCE = new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01, 0x02 }; // 1.3.6.1.5.5.7.48.1.2
		public static readonly byte[] SB_OCSP_OID_OCSP_RESPONSE = new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01, 0x04 }; // 1.3.6.1.5.5.7.48.1.4

		/// <summary>The magnitude of an INTEGER's content: the leading 00 that only keeps it positive is dropped.</summary>
		public static byte[] ReadAsnInteger(byte[] Content)
		{
			int Len = Content == null ? 0 : Content.Length;
			if (Len > 1 && Content[0] == 0)
				return SBUtils.__Global.CloneBuffer(Content, 1, Len - 1);
			return SBUtils.__Global.CloneBuffer(Content);
		}

		/// <summary>The TRevocationReason flag of a CRLReason code (1 shl code; unspecified for unknown codes).</summary>
		public static int EnumToReasonFlag(int Value)
		{
			switch (Value)
			{
				case 1: return (int)TRevocationReason.rrKeyCompromise;
				case 2: return (int)TRevocationReason.rrCACompromise;
				case 3: return (int)TRevocationReason.rrAffiliationChanged;
				case 4: return (int)TRevocationReason.rrSuperseded;
				case 5: return (int)TRevocationReason.rrCessationOfOperation;
				case 6: return (int)TRevocationReason.rrCertificateHold;
				case 9: return (int)TRevocationReason.rrPrivilegeWithdrawn;
				case 10: return (int)TRevocationReason.rrAACompromise;
				default: return (int)TRevocationReason.rrUnspecified;
			}
		}
	}

	/// <summary>What OCSP clients and servers share: the requestor name, whether certificates go with a signed message, and the signing-certificate request.</summary>
	public class TElOCSPClass : TSBControlBase
	{
		protected internal TElGeneralName FRequestorName;
		protected internal bool FIncludeCertificates;
		protected internal TSBOCSPCertificateNeededEvent FOnCertificateNeeded;

		public TElOCSPClass() : base()
		{
			FRequestorName = new TElGeneralName();
		}

		public override void Destroy()
		{
			object Obj = FRequestorName;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRequestorName = (TElGeneralName)Obj;
			base.Destroy();
		}

		public bool IncludeCertificates { get { return FIncludeCertificates; } set { FIncludeCertificates = value; } }
	}
}
