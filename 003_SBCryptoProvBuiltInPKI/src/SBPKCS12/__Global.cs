/*
 * Maps PKCS#12 failure codes to exceptions and provides helpers for the ASN.1 parameter block of
 * password-based encryption. IntToBuf and BufToInt convert between an int and the big-endian
 * content of an ASN.1 INTEGER. SavePBEAlgorithmParams and ProcessPBEAlgorithmParams use them to
 * write and read a SEQUENCE holding an OCTET STRING salt and an INTEGER iteration count.
 * CompareLongIntMem treats two integer encodings as equal when they differ only by one leading
 * zero byte. RaisePKCS12Error turns a nonzero code from the constant table into an EElPKCS12Error
 * with the matching message.
 */
using System;

namespace SBPKCS12 {
using SBPKCS5;
using SBASN1Tree;
using SBUtils;
using SBConstants;

public partial class __Global {
	/* const */
	public const int
		SB_PKCS12_ERROR_INVALID_ASN_DATA = 7937,
		SB_PKCS12_ERROR_NO_DATA = 7938,
		SB_PKCS12_ERROR_INVALID_DATA = 7939,
		SB_PKCS12_ERROR_INVALID_VERSION = 7940,
		SB_PKCS12_ERROR_INVALID_CONTENT = 7941,
		SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA = 7942,
		SB_PKCS12_ERROR_INVALID_MAC_DATA = 7943,
		SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS = 7944,
		SB_PKCS12_ERROR_INVALID_SAFE_BAG = 7945,
		SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG = 7946,
		SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM = 7947,
		SB_PKCS12_ERROR_INTERNAL_ERROR = 7948,
		SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS = 7949,
		SB_PKCS12_ERROR_INVALID_CERT_BAG = 7950,
		SB_PKCS12_ERROR_UNSUPPORTED_CERTIFICATE_TYPE = 7951,
		SB_PKCS12_ERROR_INVALID_PRIVATE_KEY = 7952,
		SB_PKCS12_ERROR_INVALID_MAC = 7953,
		SB_PKCS12_ERROR_NO_CERTIFICATES = 7954,
		SB_PKCS12_ERROR_INVALID_PASSWORD = 7955,
		SB_PKCS12_ERROR_BUFFER_TOO_SMALL = 7956,
		SB_PKCS12_ERROR_INVALID_CRL_BAG = 7957,
		SB_PKCS12_ERROR_UNSUPPORTED_CRL_TYPE = 7958;
	/// <summary>
	/// Message texts that RaisePKCS12Error attaches to the exception; sPKCS12Error is the prefix
	/// for codes without a case of their own.
	/// </summary>
	internal const string
		sInvalidASNData = "Invalid ASN.1 sequence",
		sNoData = "No data",
		sInvalidData = "Invalid data",
		sInvalidVersion = "Invalid version",
		sInvalidContent = "Invalid content",
		sInvalidAuthSafeData = "Invalid authenticated safe data",
		sInvalidMACData = "Invalid MAC data",
		sInvalidSafeContents = "Invalid safe contents",
		sInvalidSafeBag = "Invalid safe bag",
		sShroudedKeyBag = "Shrowded key bag",
		sInvalidPBEAlgorithm = "invalid PBE algorithm",
		sInternalError = "Internal error",
		sInvalidPBEAlgoParams = "Invalid PBE algorithm",
		sInvalidCertBag = "Invalid certificate bag",
		sUnsupportedCertType = "Unsupported certificate type",
		sInvalidPrivateKey = "Invalid private key",
		sInvalidMAC = "Invalid MAC",
		sNoCertificates = "No certificates found",
		sInvalidPassword = "Invalid password",
		sBufferTooSmall = "Buffer too small",
		sPKCS12Error = "PKCS#12 error";
	internal static TBufferTypeConst SB_OID_KEY_BAG = new TBufferTypeConst(new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x01});
	internal static TBufferTypeConst SB_OID_PKCS8_SHROUDED_KEY_BAG = new TBufferTypeConst(new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x02});
	internal static TBufferTypeConst SB_OID_CERT_BAG = new TBufferTypeConst(new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x03});
	internal static TBufferTypeConst SB_OID_CRL_BAG = new TBufferTypeConst(new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x04});
	internal static TBufferTypeConst SB_OID_SECRET_BAG = new TBufferTypeConst(new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x05});
	internal static TBufferTypeConst SB_OID_SAFE_CONTENTS_BAG = new TBufferTypeConst(new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x06});
	internal static TBufferTypeConst SB_OID_LOCAL_KEY_ID = new TBufferTypeConst(new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x14});
	internal static TBufferTypeConst SB_OID_CERT_TYPE_X509 = new TBufferTypeConst(new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x16, 0x01});
	internal static TBufferTypeConst SB_OID_CRL_TYPE_X509 = new TBufferTypeConst(new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x17, 0x01});
	internal const int
		SB_PKCS12_KEYDERIVATION_ID_KEY = 1,
		SB_PKCS12_KEYDERIVATION_ID_IV = 2,
		SB_PKCS12_KEYDERIVATION_ID_MAC = 3;

	/* methods */
	public static byte [] IntToBuf(int Number) {
		// Builds the minimal big-endian content for zero or a positive Number by filling a
		// five-byte scratch buffer from the end, one low byte per pass.
		byte [] B;
		int I;
		byte [] Result = default(byte [] );
		// Zero needs an explicit single 0x00 byte, because the loop below would write nothing for
		// it.
		if (Number == 0) {
			Result = SBUtils.__Global.GetByteArrayFromByte((byte) 0);
		} else {
			I = 5;
			B = new byte[I];
			for (; Number > 0; ) {
				I--;
				B[I] = (byte) (Number & 255);
				Number = Number >> 8;
			}
			// A leading byte with its top bit set would read as negative in ASN.1, so a 0x00 pad
			// is prepended; e.g. 200 fills B[4]=0xC8, then the pad gives {0x00, 0xC8}, while
			// 0x1234 stays {0x12, 0x34}.
			if (B[I] >= 128) {
				I--;
				B[I] = 0;
			}
			SBUtils.__Global.SetLength(ref Result, 5 - I);
			SBUtils.__Global.Move(B, I, Result, 0, Result.Length);
		}
		return Result;
	}
	
	/// <summary>
	/// Reads a big-endian INTEGER content (as IntToBuf writes it) back into a number.
	/// </summary>
	public static int BufToInt(byte [] Buffer) {
		int Result = 0;
		// Null or empty gives 0, and a leading 0x00 pad adds nothing, so {0x00, 0xC8} reads back
		// as 200. Only the last four bytes survive the shifts, and a four-byte buffer starting at
		// 0x80 or above gives a negative result.
		for (int I = 0; I < (Buffer != null ? Buffer.Length : 0); I++) {
			Result = (Result << 8) | Buffer[I];
		}
		return Result;
	}
	
	/// <summary>
	/// Returns without throwing when ErrorCode is 0; every other value throws EElPKCS12Error.
	/// </summary>
	public static void RaisePKCS12Error(int ErrorCode) {
		if (ErrorCode != 0) {
			switch (ErrorCode) {
				case SB_PKCS12_ERROR_INVALID_ASN_DATA: {
					throw new EElPKCS12Error(sInvalidASNData);
				}
				case SB_PKCS12_ERROR_NO_DATA: {
					throw new EElPKCS12Error(sNoData);
				}
				case SB_PKCS12_ERROR_INVALID_DATA: {
					throw new EElPKCS12Error(sInvalidData);
				}
				case SB_PKCS12_ERROR_INVALID_VERSION: {
					throw new EElPKCS12Error(sInvalidVersion);
				}
				case SB_PKCS12_ERROR_INVALID_CONTENT: {
					throw new EElPKCS12Error(sInvalidContent);
				}
				case SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA: {
					throw new EElPKCS12Error(sInvalidAuthSafeData);
				}
				case SB_PKCS12_ERROR_INVALID_MAC_DATA: {
					throw new EElPKCS12Error(sInvalidMACData);
				}
				case SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS: {
					throw new EElPKCS12Error(sInvalidSafeContents);
				}
				case SB_PKCS12_ERROR_INVALID_SAFE_BAG: {
					throw new EElPKCS12Error(sInvalidSafeBag);
				}
				case SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG: {
					throw new EElPKCS12Error(sShroudedKeyBag);
				}
				case SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM: {
					throw new EElPKCS12Error(sInvalidPBEAlgorithm);
				}
				case SB_PKCS12_ERROR_INTERNAL_ERROR: {
					throw new EElPKCS12Error(sInternalError);
				}
				case SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS: {
					throw new EElPKCS12Error(sInvalidPBEAlgoParams);
				}
				case SB_PKCS12_ERROR_INVALID_CERT_BAG: {
					throw new EElPKCS12Error(sInvalidCertBag);
				}
				case SB_PKCS12_ERROR_UNSUPPORTED_CERTIFICATE_TYPE: {
					throw new EElPKCS12Error(sUnsupportedCertType);
				}
				case SB_PKCS12_ERROR_INVALID_PRIVATE_KEY: {
					throw new EElPKCS12Error(sInvalidPrivateKey);
				}
				case SB_PKCS12_ERROR_INVALID_MAC: {
					throw new EElPKCS12Error(sInvalidMAC);
				}
				case SB_PKCS12_ERROR_NO_CERTIFICATES: {
					throw new EElPKCS12Error(sNoCertificates);
				}
				case SB_PKCS12_ERROR_INVALID_PASSWORD: {
					throw new EElPKCS12Error(sInvalidPassword);
				}
				case SB_PKCS12_ERROR_BUFFER_TOO_SMALL: {
					throw new EElPKCS12Error(sBufferTooSmall);
				}
				// Codes without a case, such as SB_PKCS12_ERROR_INVALID_CRL_BAG, get the generic
				// text with the number appended, e.g. "PKCS#12 error#7957".
				default: {
					throw new EElPKCS12Error(sPKCS12Error + "#" + ErrorCode.ToString());
				}
			}
		}
	}
	
	/// <summary>
	/// Accepts only exactly one top-level SEQUENCE holding, in order, a primitive OCTET STRING and
	/// a primitive INTEGER. Any mismatch returns false before Salt and Iterations are assigned, so
	/// callers must check the result.
	/// </summary>
	internal static bool ProcessPBEAlgorithmParams(byte [] Buffer, ref byte [] Salt, ref int Iterations) {
		bool Result = false;
		TElASN1ConstrainedTag Tag;
		byte [] SBufOut;
		Tag = new TElASN1ConstrainedTag();
		try {
			if (!Tag.LoadFromBuffer(Buffer)) {
				return Result;
			}
			if (Tag.Count != 1) {
				return Result;
			}
			if (!Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != SBASN1Tree.__Global.SB_ASN1_SEQUENCE) {
				return Result;
			}
			if ((Tag.GetField(0) as TElASN1ConstrainedTag).Count != 2) {
				return Result;
			}
			if ((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(0).IsConstrained || (Tag.GetField(0) as TElASN1ConstrainedTag).GetField(0).TagId != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING ||
				(Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1).IsConstrained || (Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1).TagId != SBASN1Tree.__Global.SB_ASN1_INTEGER) {
						return Result;
			}
			Salt = ((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content;
			SBufOut = ((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1SimpleTag).Content;
			// Goes through BufToInt, so an iteration count longer than four bytes keeps only its
			// last four.
			Iterations = __Global.BufToInt(SBufOut);
			Result = true;
		} finally {
			object o = Tag; 
			 SBUtils.__Global.FreeAndNil(ref o); 
			Tag = (TElASN1ConstrainedTag)o;
		}
		return Result;
	}
	
	/// <summary>
	/// Writes the layout that ProcessPBEAlgorithmParams reads. Fields are appended to whatever Tag
	/// already holds, so Tag must start empty for the result to parse back. The result is always
	/// true.
	/// </summary>
	internal static bool SavePBEAlgorithmParams(byte [] Salt, int Iterations, TElASN1ConstrainedTag Tag) {
		Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
		TElASN1SimpleTag Field = (Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag);
		Field.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
		Field.Content = SBUtils.__Global.CloneBuffer(Salt);
		Field = (Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag);
		Field.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
		Field.Content = __Global.IntToBuf(Iterations);
		bool Result = true;
		return Result;
	}
	
	/// <summary>
	/// Compares two big-endian integer contents that may differ by one leading 0x00 pad of the kind
	/// IntToBuf adds; e.g. {0xC8} and {0x00, 0xC8} match. Lengths that differ by two or more fail
	/// at once.
	/// </summary>
	internal static bool CompareLongIntMem(byte [] Buffer1, byte [] Buffer2) {
		int Len1, Len2;
		bool Result = false;
		Len1 = Buffer1 != null ? Buffer1.Length : 0;
		Len2 = Buffer2 != null ? Buffer2.Length : 0;
		if ((Len1 != Len2) && (Len1 + 1 != Len2) && (Len1 - 1 != Len2)) {
			return Result;
		}
		if ( Len1 == Len2) {
			Result = SBUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 0);
		} else if (Len1 + 1 == Len2) {
			// Buffer2 is the longer one: its first byte must be the pad, and Buffer1 is compared
			// against it from offset 1.
			Result = (Buffer2[0] == 0) && SBUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 1);
		} else if (Len1 - 1 == Len2) {
			// The same case, with Buffer1 the longer one.
			Result = (Buffer1[0] == 0) && SBUtils.__Global.CompareMem(Buffer1, 1, Buffer2, 0);
		}
		return Result;
	}
}
}
