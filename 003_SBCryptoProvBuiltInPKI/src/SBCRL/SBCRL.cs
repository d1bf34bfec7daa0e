/*
 * Defines CRL error codes, extension flag values and extension OID buffers, plus two CRL extension
 * classes that convert between their fields and the DER bytes of the extension value. Each
 * extension class returns a fixed OID from __Global in GetOID and ignores SetOID. Its SetValue
 * passes the input to the base class before parsing it, and its GetValue builds fresh bytes from
 * the current fields. The authority key identifier extension walks an ASN.1 tag tree. The CRL
 * number extension reads and writes the INTEGER bytes by hand and converts them to and from a
 * 32-bit int.
 */
using System;
using System.Runtime.InteropServices;
using SBX509Ext;
using SBASN1Tree;

namespace SBCRL
{
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// Error codes run consecutively from 8705 to 8719, one value per kind of failure.
		/// </summary>
		public const int SB_CRL_ERROR_INVALID_FORMAT = 8705;
		public const int SB_CRL_ERROR_BAD_SIGNATURE_ALGORITHM = 8706;
		public const int SB_CRL_ERROR_INVALID_ISSUER = 8707;
		public const int SB_CRL_ERROR_INVALID_SIGNATURE = 8708;
		public const int SB_CRL_ERROR_UNSUPPORTED_VERSION = 8709;
		public const int SB_CRL_ERROR_UNSUPPORTED_ALGORITHM = 8710;
		public const int SB_CRL_ERROR_INVALID_CERTIFICATE = 8711;
		public const int SB_CRL_ERROR_ALREADY_EXISTS = 8712;
		public const int SB_CRL_ERROR_NOT_FOUND = 8713;
		public const int SB_CRL_ERROR_PRIVATE_KEY_NOT_FOUND = 8714;
		public const int SB_CRL_ERROR_UNSUPPORTED_CERTIFICATE = 8715;
		public const int SB_CRL_ERROR_INTERNAL_ERROR = 8716;
		public const int SB_CRL_ERROR_BUFFER_TOO_SMALL = 8717;
		public const int SB_CRL_ERROR_NOTHING_TO_VERIFY = 8718;
		public const int SB_CRL_ERROR_NO_SIGNED_CRL_FOUND = 8719;
		
		/// <summary>
		/// CRL-level extension flags are distinct powers of two, so several can be combined with
		/// bitwise OR into one mask.
		/// </summary>
		public const short crlAuthorityKeyIdentifier = 1;
		
		public const short crlIssuerAlternativeName = 2;
		
		public const short crlCRLNumber = 4;
		
		public const short crlDeltaCRLIndicator = 8;
		
		public const short crlIssuingDistributionPoint = 16;
		
		/// <summary>
		/// Entry-level flags restart at 1 and overlap the values above, so a flag value only has
		/// meaning within its own group.
		/// </summary>
		public const  short crlReasonCode = 1;
		
		public const  short crlHoldInstructionCode = 2;
		
		public const  short crlInvalidityDate = 4;
		
		public const short crlCertificateIssuer = 8;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_AUTHORITYKEYIDENTIFIER;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_ISSUERALTERNATIVENAME;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_CRLNUMBER;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_DELTACRLINDICATOR;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_REASONCODE;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_HOLDINSTRUCTIONCODE;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_INVALIDITYDATE;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_CERTIFICATEISSUER;
		
		internal const double YEAR2050 = 54789d;
		
		internal const string SInvalidCRL = "Invalid CRL";
		
		internal const string SNumberTooLong = "Number is too long to fit into 32 bit integer";
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_HIC_NONE;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_HIC_CALLISSUER;
		
		internal static SBConstants.TBufferTypeConst SB_OID_EXT_HIC_REJECT;
		
		/// <summary>
		/// Runs once before the class is first used and fills the OID buffers that the extensions'
		/// GetOID methods return.
		/// </summary>
		static __Global(){
			SB_OID_EXT_AUTHORITYKEYIDENTIFIER = (SBConstants.TBufferTypeConst) "U\x001D#";
			SB_OID_EXT_ISSUERALTERNATIVENAME = (SBConstants.TBufferTypeConst) "U\x001D\x0012";
			SB_OID_EXT_CRLNUMBER = (SBConstants.TBufferTypeConst) "U\x001D\x0014";
			SB_OID_EXT_DELTACRLINDICATOR = (SBConstants.TBufferTypeConst) "U\x001D\x001B";
			SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT = (SBConstants.TBufferTypeConst) "U\x001D\x001C";
			SB_OID_EXT_REASONCODE = (SBConstants.TBufferTypeConst) "U\x001D\x0015";
			SB_OID_EXT_HOLDINSTRUCTIONCODE = (SBConstants.TBufferTypeConst) "U\x001D\x0017";
			SB_OID_EXT_INVALIDITYDATE = (SBConstants.TBufferTypeConst) "U\x001D\x0018";
			SB_OID_EXT_CERTIFICATEISSUER = (SBConstants.TBufferTypeConst) "U\x001D\x001D";
			SB_OID_EXT_HIC_NONE = (SBConstants.TBufferTypeConst) "";
			SB_OID_EXT_HIC_CALLISSUER = (SBConstants.TBufferTypeConst) "";
			SB_OID_EXT_HIC_REJECT = (SBConstants.TBufferTypeConst) "";
		}
	}
	
	/// <summary>
	/// Adds no members; it exposes everything in __Global under another class name.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Holds the three optional parts of an authority key identifier: key identifier bytes, issuer
	/// general names and issuer serial bytes. IssuerSet decides whether the issuer is written out
	/// by GetValue.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TElAuthorityKeyIdentifierCRLExtension : TElCustomExtension
	{
		private byte[] FKeyIdentifier;
		private TElGeneralNames FAuthorityCertIssuer;
		private byte[] FAuthorityCertSerial;
		private bool FSaveIssuer;
		
		/// <summary>
		/// Empties both byte fields and the names list but keeps the TElGeneralNames instance
		/// itself, which only Destroy frees.
		/// </summary>
		protected internal override void Clear(){
			SBUtils.__Global.SetLength(ref FKeyIdentifier, 0);
			SBUtils.__Global.SetLength(ref FAuthorityCertSerial, 0);
			FAuthorityCertIssuer.Clear();
			IssuerSet = false;
		}
		
		protected internal override byte[] GetOID(){
			object result = (byte[]) __Global.SB_OID_EXT_AUTHORITYKEYIDENTIFIER;
			return (byte[])result;
		}
		
		/// <summary>
		/// Empty: the OID is fixed by GetOID, so assigning one has no effect.
		/// </summary>
		protected internal override void SetOID(byte[] Value){
			
		}
		
		protected internal override void SetValue(byte[] Value){
			base.SetValue(Value);
			TElASN1ConstrainedTag aki = new TElASN1ConstrainedTag();
			try
			{
				if (aki.LoadFromBuffer(Value)){
					if (aki.Count == 1 && aki.GetField(0).CheckType(48, true)){
						TElASN1ConstrainedTag seq = aki.GetField(0) as TElASN1ConstrainedTag;
						int I = 0;
						if (I < seq.Count && seq.GetField(I).CheckType(128, false)){
							FKeyIdentifier = ((seq.GetField(I) as TElASN1SimpleTag)).Content;
							I++;
						}
						if (I < seq.Count && seq.GetField(I).CheckType(161, true)){
							FAuthorityCertIssuer.LoadFromTag((seq.GetField(I) as TElASN1ConstrainedTag), true);
							I++;
						}
						if (I < seq.Count && seq.GetField(I).CheckType(130, false)){
							FAuthorityCertSerial = ((seq.GetField(I) as TElASN1SimpleTag)).Content;
						}
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
				else
				{
					// Bytes that don't load as ASN.1 are rejected the same way as a wrong outer
					// structure.
					RaiseInvalidExtensionError();
				}
			}
			finally
			{
				// FreeAndNil takes an object by ref, so the tag goes through a temporary and the
				// nulled result is copied back.
				object tmp_fin0 = aki;
				SBUtils.__Global.FreeAndNil(ref tmp_fin0);
				aki = (TElASN1ConstrainedTag) tmp_fin0;
			}
		}
		
		/// <summary>
		/// Builds the SEQUENCE from whichever parts are present. Null or empty byte fields are
		/// omitted, and the issuer is written only when IssuerSet is true.
		/// </summary>
		protected internal override byte[] GetValue(){
			TElASN1ConstrainedTag AIDValue = new TElASN1ConstrainedTag();
			AIDValue.TagId = 48;
			if (((FKeyIdentifier != null) ? FKeyIdentifier.Length : 0) > 0){
				TElASN1SimpleTag tmpID = (AIDValue.GetField(AIDValue.AddField(false)) as TElASN1SimpleTag);
				tmpID.TagId = 128;
				tmpID.Content = SBUtils.__Global.CloneBuffer(FKeyIdentifier);
			}
			
			if (FSaveIssuer){
				TElASN1ConstrainedTag tmpCA = (AIDValue.GetField(AIDValue.AddField(true)) as TElASN1ConstrainedTag);
				FAuthorityCertIssuer.SaveToTag(tmpCA);
				// Set after SaveToTag so the element ends up with the [1] context tag, whatever
				// tag SaveToTag wrote.
				tmpCA.TagId = 161;
			}
			
			if (((FAuthorityCertSerial != null) ? FAuthorityCertSerial.Length : 0) > 0){
				TElASN1SimpleTag tmpSN = (AIDValue.GetField(AIDValue.AddField(false)) as TElASN1SimpleTag);
				tmpSN.TagId = 130;
				tmpSN.Content = SBUtils.__Global.CloneBuffer(FAuthorityCertSerial);
			}
			
			// The first SaveToBuffer runs on an empty buffer and leaves a size in actualSize. The
			// buffer is resized to that size, written by the second call, and trimmed to the size
			// that call reports.
			int actualSize = 0;
			byte[] result = default(byte[]);
			SBUtils.__Global.SetLength(ref result, 0);
			AIDValue.SaveToBuffer(ref result, ref actualSize);
			SBUtils.__Global.SetLength(ref  result, actualSize);
			AIDValue.SaveToBuffer(ref result, ref actualSize);
			SBUtils.__Global.SetLength(ref  result, actualSize);
			object tmp_fin0 = AIDValue;
			SBUtils.__Global.FreeAndNil(ref tmp_fin0);
			AIDValue = (TElASN1ConstrainedTag) tmp_fin0;
			return result;
		}
		
		protected internal void SetKeyIdentifier(byte[] V){
			FKeyIdentifier = SBUtils.__Global.CloneBuffer(V);
		}
		
		protected internal void SetAuthorityCertSerial(byte[] V){
			FAuthorityCertSerial = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Creates the names list once; it lives until Destroy, while Clear only empties it.
		/// </summary>
		public TElAuthorityKeyIdentifierCRLExtension() : base(){
			FAuthorityCertIssuer = new TElGeneralNames();
			IssuerSet = false;
		}
		
		public override void Destroy() {
			object tmp_fin0 = FAuthorityCertIssuer;
			SBUtils.__Global.FreeAndNil(ref tmp_fin0);
			FAuthorityCertIssuer = (TElGeneralNames) tmp_fin0;
			base.Destroy();
		}
		
		public byte[] KeyIdentifier{
			set{
				SetKeyIdentifier(value);
			}
			get{
				return FKeyIdentifier;
			}
		}
		
		public TElGeneralNames AuthorityCertIssuer{
			get{
				return FAuthorityCertIssuer;
			}
		}
		
		public byte[] AuthorityCertSerial{
			set{
				SetAuthorityCertSerial(value);
			}
			get{
				return FAuthorityCertSerial;
			}
		}
		
		public bool IssuerSet{
			set{
				FSaveIssuer = value;
			}
			get{
				return FSaveIssuer;
			}
		}
	}
	
	/// <summary>
	/// Keeps the CRL number as the raw content bytes of a DER INTEGER, big-endian, and converts
	/// them to and from int on demand.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TElCRLNumberCRLExtension : TElCustomExtension
	{
		private byte[] FBinaryNumber;
		
		protected internal override void Clear(){
			FBinaryNumber = SBUtils.__Global.EmptyBuffer();
		}
		
		protected internal override byte[] GetOID(){
			object result = (byte[]) __Global.SB_OID_EXT_CRLNUMBER;
			return (byte[])result;
		}
		
		protected internal override void SetOID(byte[] Value){
			
		}
		
		/// <summary>
		/// Expects a complete INTEGER TLV: tag byte 2, a short-form length under 128 that fits in
		/// the remaining bytes, then the content. For example {2, 1, 5} stores {5}. Fewer than two
		/// bytes or a bad length raises the invalid-extension error, but a first byte other than 2
		/// returns without changing the stored number. Bytes beyond the declared length are
		/// ignored.
		/// </summary>
		protected internal override void SetValue(byte[] Value){
			int I;
			byte[] Buffer = null;
			base.SetValue(Value);
			if (((Value != null) ? Value.Length : 0) < 2){
				RaiseInvalidExtensionError();
				return;
			}
			
			if (Value[0] != 2){
				return;
			}
			
			I = Value[1];
			if (I >= 128 || I > Value.Length - 2){
				RaiseInvalidExtensionError();
				return;
			}
			
			SBUtils.__Global.SetLength(ref Buffer, I);
			SBUtils.__Global.Move(Value, 2, Buffer, 0, I);
			FBinaryNumber = SBUtils.__Global.CloneBuffer(Buffer);
			SBUtils.__Global.ReleaseBuffer(ref Buffer);
		}
		
		/// <summary>
		/// An empty number is written as {2, 1, 0}, the INTEGER zero. Otherwise the output is tag
		/// 2, one length byte holding the content length, then the content bytes.
		/// </summary>
		protected internal override byte[] GetValue(){
			byte[] result = default(byte[]);
			if (((FBinaryNumber != null) ? FBinaryNumber.Length : 0) == 0){
				SBUtils.__Global.SetLength(ref result, 3);
				result[0] = 2;
				result[1] = 1;
				result[2] = 0;
			}
			else
			{
				SBUtils.__Global.SetLength(ref result, 2 + ((FBinaryNumber != null) ? FBinaryNumber.Length : 0));
				result[0] = 2;
				result[1] = (byte) ((FBinaryNumber != null) ? FBinaryNumber.Length : 0);
				SBUtils.__Global.Move(FBinaryNumber, 0, result, 2, ((FBinaryNumber != null) ? FBinaryNumber.Length : 0));
			}
			
			return result;
		}
		
		/// <summary>
		/// Reads the content as a big-endian integer: the last byte gets shift 0 and each earlier
		/// byte 8 more. For {0x01, 0x00}: 0x00 &lt;&lt; 0 | 0x01 &lt;&lt; 8 = 256. Empty content
		/// gives 0, and more than four bytes throws EElCRLError because the result must fit in 32
		/// bits.
		/// </summary>
		protected internal int GetNumber(){
			int Shift;
			int result;
			int I;
			if (((FBinaryNumber != null) ? FBinaryNumber.Length : 0) == 0){
				result = 0;
			}
			else
			{
				if (((FBinaryNumber != null) ? FBinaryNumber.Length : 0) > 4){
					throw new EElCRLError(__Global.SNumberTooLong);
				}
				
				result = 0;
				Shift = 0;
				I = ((FBinaryNumber != null) ? FBinaryNumber.Length : 0);
				for (int stop = 1; I >= stop; I--){
					result = result |FBinaryNumber[I - 1] << Shift;
					Shift = Shift + 8;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Splits Value into four big-endian bytes, then drops leading zero bytes. Zero stores an
		/// empty buffer, which GetValue emits as INTEGER zero.
		/// </summary>
		protected internal void SetNumber(int Value){
			byte[] Buffer = null;
			int I;
			if (Value == 0){
				SBUtils.__Global.SetLength(ref FBinaryNumber, 0);
			}
			else
			{
				SBUtils.__Global.SetLength(ref Buffer, 4);
				
				Buffer[0] = (byte)(Value >> 24 & 255);
				
				Buffer[1] = (byte)(Value >> 16 & 255);
				
				Buffer[2] = (byte)(Value >> 8 & 255);
				
				Buffer[3] = (byte)(Value & 255);
				
				I = 0;
				while (true){
					if (!(Buffer[I] == 0 && I < 4)){
						break;
					}
					
					I++;
				}
				if (Value > 0 && (Buffer[I] & 0x80) != 0)
					I--;
				
				SBUtils.__Global.SetLength(ref FBinaryNumber, 4 - I);
				SBUtils.__Global.Move(Buffer, I, FBinaryNumber, 0, ((FBinaryNumber != null) ? FBinaryNumber.Length : 0));
				SBUtils.__Global.ReleaseArray(ref  Buffer);
			}
		}
		
		protected internal void SetBinaryNumber(byte[] V){
			FBinaryNumber = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Reading Number throws when BinaryNumber holds more than four bytes.
		/// </summary>
		public int Number{
			get{
				int result = GetNumber();
				return result;
			}
			set{
				SetNumber(value);
			}
		}
		
		public byte[] BinaryNumber{
			set{
				SetBinaryNumber(value);
			}
			get{
				return FBinaryNumber;
			}
		}
	}
}
