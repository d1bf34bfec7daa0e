/*
 * Parses a CMS SignerInfo ASN.1 tree into a TElPKCS7Signer and builds the same structure back from
 * one. ProcessSignerInfo walks the fields in order with a running Index, because the optional
 * signed attributes at position 3 shift every later field. It clears the signer's attribute lists
 * before reading and stores the whole encoding only when every check passes. SaveSignerInfo
 * appends fields to an empty constructed tag in the same order, and writes an attribute set only
 * when its list holds items.
 */
using SBASN1Tree;
using SBPKCS7;

namespace SBPKCS7Utils
{
	public partial class __Global
	{
		/// <summary>Error code returned for a malformed SignerInfo.</summary>
		public const int SB_PKCS7_ERROR_INVALID_SIGNER_INFO = 7698;

		/// <summary>
		/// Reads SignerInfo ::= SEQUENCE { version INTEGER, sid SignerIdentifier, digestAlgorithm
		/// AlgorithmIdentifier, signedAttrs [0] IMPLICIT Attributes OPTIONAL, signatureAlgorithm
		/// AlgorithmIdentifier, signature OCTET STRING, unsignedAttrs [1] IMPLICIT Attributes OPTIONAL }
		/// into Signer. The signed attributes are also kept as encoded under the SET tag, the form
		/// the signature covers. Returns 0 on success.
		/// </summary>
		public static int ProcessSignerInfo(TElASN1CustomTag Tag, TElPKCS7Signer Signer)
		{
			// Only a constructed SEQUENCE (0x30) is accepted; anything else returns the SignerInfo
			// error code.
			if (!Tag.CheckType(0x30, true))
				return SB_PKCS7_ERROR_INVALID_SIGNER_INFO;
			TElASN1ConstrainedTag Seq = Tag as TElASN1ConstrainedTag;
			// Five fields is the least a SignerInfo can have: version, identifier, digest
			// algorithm, signature algorithm and signature.
			if (Seq.Count < 5 || !Seq.GetField(0).CheckType(2, false))
				return SB_PKCS7_ERROR_INVALID_SIGNER_INFO;
			byte[] Version = (Seq.GetField(0) as TElASN1SimpleTag).Content;
			if (Version == null || Version.Length < 1)
				return SB_PKCS7_ERROR_INVALID_SIGNER_INFO;
			// Only the last content byte is kept. Content {0x01} gives 1, and a longer INTEGER
			// keeps just its low byte.
			Signer.FVersion = Version[Version.Length - 1];
			// Field 1 is read as issuer and serial number. If that fails, its own error code is
			// returned, not the SignerInfo one.
			int Result = SBCMSUtils.__Global.ProcessIssuerAndSerialNumber(Seq.GetField(1), Signer.FIssuer);
			if (Result != 0)
				return Result;
			Result = SBAlgorithmIdentifier.__Global.ProcessAlgorithmIdentifier(Seq.GetField(2), ref Signer.FDigestAlgorithm, ref Signer.FDigestAlgorithmParams, false);
			if (Result != 0)
				return Result;
			int Index = 3;
			// Cleared before parsing so a reused Signer does not keep attributes from an earlier
			// SignerInfo. With no signed attributes the plain copy stays empty.
			Signer.FAuthenticatedAttributes.Count = 0;
			Signer.FUnauthenticatedAttributes.Count = 0;
			SBUtils.__Global.SetLength(ref Signer.FAuthenticatedAttributesPlain, 0);
			if (Seq.GetField(Index).CheckType(0xa0, true))
			{
				Result = ProcessAttributes(Seq.GetField(Index), Signer.FAuthenticatedAttributes);
				if (Result != 0)
					return Result;
				Signer.FAuthenticatedAttributesPlain = SBCMSUtils.__Global.EncodeTag(Seq.GetField(Index));
				// The [0] IMPLICIT tag byte 0xA0 is replaced by the SET OF tag 0x31, because the
				// signature is computed over the DER SET encoding of the signed attributes.
				Signer.FAuthenticatedAttributesPlain[0] = 0x31;
				Index++;
			}
			// The signature algorithm and the signature must still follow. With signed attributes
			// Index is 4, so at least 6 fields are needed.
			if (Seq.Count < Index + 2)
				return SB_PKCS7_ERROR_INVALID_SIGNER_INFO;
			Result = SBAlgorithmIdentifier.__Global.ProcessAlgorithmIdentifier(Seq.GetField(Index), ref Signer.FDigestEncryptionAlgorithm, ref Signer.FDigestEncryptionAlgorithmParams, false);
			if (Result != 0)
				return Result;
			// Records whether parameters were present, so SaveSignerInfo writes the signature
			// algorithm identifier back in the same form.
			Signer.FWriteNullInDigestEncryptionAlgID = (Signer.FDigestEncryptionAlgorithmParams == null ? 0 : Signer.FDigestEncryptionAlgorithmParams.Length) > 0;
			if (!Seq.GetField(Index + 1).CheckType(4, false))
				return SB_PKCS7_ERROR_INVALID_SIGNER_INFO;
			Signer.FEncryptedDigest = (Seq.GetField(Index + 1) as TElASN1SimpleTag).Content;
			Index += 2;
			if (Index < Seq.Count)
			{
				// Unsigned attributes, if present, must be the last field and tagged [1]. With
				// Index 6, a count of 7 passes and a count of 8 fails.
				if (Index + 1 != Seq.Count || !Seq.GetField(Index).CheckType(0xa1, true))
					return SB_PKCS7_ERROR_INVALID_SIGNER_INFO;
				Result = ProcessAttributes(Seq.GetField(Index), Signer.FUnauthenticatedAttributes);
				if (Result != 0)
					return Result;
			}
			// Stored only after every field has parsed; any early return leaves FEncodedValue as
			// it was.
			Signer.FEncodedValue = SBCMSUtils.__Global.EncodeTag(Tag);
			return 0;
		}

		/// <summary>Writes Signer into Tag as a SignerInfo, the counterpart of ProcessSignerInfo.</summary>
		public static void SaveSignerInfo(TElASN1ConstrainedTag Tag, TElPKCS7Signer Signer)
		{
			Tag.TagId = 0x30;
			// AddField(false) adds a primitive field and AddField(true) a constructed one. Fields
			// are appended in SignerInfo order, so these calls must stay in this sequence.
			TElASN1SimpleTag STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = 2;
			STag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)Signer.FVersion);
			SBCMSUtils.__Global.SaveIssuerAndSerialNumber(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, Signer.FIssuer);
			SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, Signer.FDigestAlgorithm, Signer.FDigestAlgorithmParams, 0, true);
			// Signed attributes are written from the attribute list under [0];
			// FAuthenticatedAttributesPlain is not read here.
			if (Signer.FAuthenticatedAttributes.Count > 0)
				SaveAttributes(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, Signer.FAuthenticatedAttributes, 0xa0);
			SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, Signer.FDigestEncryptionAlgorithm, Signer.FDigestEncryptionAlgorithmParams, 0, Signer.FWriteNullInDigestEncryptionAlgID);
			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = 4;
			STag.Content = SBUtils.__Global.CloneBuffer(Signer.FEncryptedDigest);
			if (Signer.FUnauthenticatedAttributes.Count > 0)
				SaveAttributes(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, Signer.FUnauthenticatedAttributes, 0xa1);
		}
	}
}
