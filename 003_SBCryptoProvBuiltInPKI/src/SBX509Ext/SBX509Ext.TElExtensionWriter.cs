/*
 * Encodes the extensions held in a TElCertificateExtensions object as an ASN.1 extension list.
 * WriteExtensions is the entry point: it tests each flag of the object's Included mask in a fixed
 * order, calls the matching writer, appends the object's other extensions by index, and wraps
 * everything in one SEQUENCE, optionally behind a 0xA3 tag and length. Each per-extension method
 * reads its values from the shared extensions object, builds the inner value and hands it to
 * WriteExtension, which adds the OID, the critical flag and the OCTET STRING wrapper. Several
 * methods turn an ASN.1 tree tag into bytes with a sized SaveToBuffer pass and free the tag in a
 * finally block.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;

using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBStrUtils;

namespace SBX509Ext
{
	// Holds only the source extensions and the prefix switch, so one writer can be called
	// repeatedly; each call rereads the current extension values.
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	#pragma warning disable 0219, 0414
	public class TElExtensionWriter
	{
		/// <summary>
		/// Source of every value the write methods read; the Extensions property returns this same
		/// reference.
		/// </summary>
		private TElCertificateExtensions FCertificateExtensions;

		/// <summary>
		/// When true, WriteExtensions puts the 0xA3 tag (context-specific, constructed, number 3)
		/// and a length in front of the SEQUENCE.
		/// </summary>
		private bool FUseA3Prefix;

		/// <summary>
		/// CertExtensions defaults to true, so a writer built with one argument emits the
		/// 0xA3-prefixed form; UseA3Prefix can change this later.
		/// </summary>
		public TElExtensionWriter(TElCertificateExtensions Exts, bool CertExtensions = true)
		{

			FCertificateExtensions = Exts;
			FUseA3Prefix = CertExtensions;
		}

		
		/// <summary>
		/// Output order is fixed by the tests below, not by the order in which extensions were set
		/// on the object, and other extensions always come last.
		/// </summary>
		public byte[] WriteExtensions()
		{
			byte[] result;
			// Collects each encoded extension; the finally block frees it even when a writer
			// throws.
			SBUtils.ArrayList ASeq = new SBUtils.ArrayList();
			try
			{

				// Each test requires the flag's bit to be set in Included. For example, with only
				// the key usage and basic constraints bits set, just those two writers run, basic
				// constraints first.
				if (((int)(TCertificateExtension.ceAuthorityKeyIdentifier) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceAuthorityKeyIdentifier))
					ASeq.Add(WriteExtensionAuthorityKeyIdentifier());

				// subject key identifier extension
				if (((int)(TCertificateExtension.ceSubjectKeyIdentifier) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceSubjectKeyIdentifier))
					ASeq.Add(WriteExtensionSubjectKeyIdentifier());

				// basic constraints
				if (((int)(TCertificateExtension.ceBasicConstraints) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceBasicConstraints))
					ASeq.Add(WriteExtensionBasicConstraints());

				// key usage
				if (((int)(TCertificateExtension.ceKeyUsage) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceKeyUsage))
					ASeq.Add(WriteExtensionKeyUsage());

				// private key usage period
				if (((int)(TCertificateExtension.cePrivateKeyUsagePeriod) & FCertificateExtensions.Included) == (int)(TCertificateExtension.cePrivateKeyUsagePeriod))
					ASeq.Add(WriteExtensionPrivateKeyUsagePeriod());

				// certificate policies
				if (((int)(TCertificateExtension.ceCertificatePolicies) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceCertificatePolicies))
					ASeq.Add(WriteExtensionCertificatePolicies());

				// policy mappings
				if (((int)(TCertificateExtension.cePolicyMappings) & FCertificateExtensions.Included) == (int)(TCertificateExtension.cePolicyMappings))
					ASeq.Add(WriteExtensionPolicyMappings());

				// subject alterative name
				if (((int)(TCertificateExtension.ceSubjectAltName) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceSubjectAltName))
					ASeq.Add(WriteExtensionSubjectAltName());

				// issuer alterative name
				if (((int)(TCertificateExtension.ceIssuerAltName) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceIssuerAltName))	
					ASeq.Add(WriteExtensionIssuerAltName());

				// name constraints
				if (((int)(TCertificateExtension.ceNameConstraints) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceNameConstraints))
					ASeq.Add(WriteExtensionNameConstraints());

				// policy constraints
				if (((int)(TCertificateExtension.cePolicyConstraints) & FCertificateExtensions.Included) == (int)(TCertificateExtension.cePolicyConstraints))
					ASeq.Add(WriteExtensionPolicyConstraints());

				// extended key usage
				if (((int)(TCertificateExtension.ceExtendedKeyUsage) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceExtendedKeyUsage))
					ASeq.Add(WriteExtensionExtendedKeyUsage());

				// CRL distribution points
				if (((int)(TCertificateExtension.ceCRLDistributionPoints) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceCRLDistributionPoints))
					ASeq.Add(WriteExtensionCRLDistributionPoints());

				// authority information access
				if (((int)(TCertificateExtension.ceAuthorityInformationAccess) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceAuthorityInformationAccess))	
					ASeq.Add(WriteExtensionAuthorityInformationAccess());

				// netscape cert type
				if (((int)(TCertificateExtension.ceNetscapeCertType) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceNetscapeCertType))	
					ASeq.Add(WriteExtensionNetscapeCertType());

				// netscape base URL
				if (((int)(TCertificateExtension.ceNetscapeBaseURL) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceNetscapeBaseURL))	
                    ASeq.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_BASE_URL, SBStrUtils.__Global.StrToUTF8(Extensions.NetscapeBaseURL.Content)));

				// netscape revocation URL
				if (((int)(TCertificateExtension.ceNetscapeRevocationURL) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceNetscapeRevocationURL))	
                    ASeq.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_REVOKE_URL, SBStrUtils.__Global.StrToUTF8(Extensions.NetscapeRevokeURL.Content)));

				// netscape CA revocation URL
				if (((int)(TCertificateExtension.ceNetscapeCARevocationURL) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceNetscapeCARevocationURL))	
                    ASeq.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_CA_REVOKE_URL, SBStrUtils.__Global.StrToUTF8(Extensions.NetscapeCARevokeURL.Content)));

				// netscape renewal URL
				if (((int)(TCertificateExtension.ceNetscapeRenewalURL) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceNetscapeRenewalURL))	
                    ASeq.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_RENEWAL_URL, SBStrUtils.__Global.StrToUTF8(Extensions.NetscapeRenewalURL.Content)));

				// netscape CA policy
				if (((int)(TCertificateExtension.ceNetscapeCAPolicyURL) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceNetscapeCAPolicyURL))	
                    ASeq.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_CA_POLICY, SBStrUtils.__Global.StrToUTF8(Extensions.NetscapeCAPolicy.Content)));

				// netscape server name
				if (((int)(TCertificateExtension.ceNetscapeServerName) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceNetscapeServerName))	
                    ASeq.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_SERVER_NAME, SBStrUtils.__Global.StrToUTF8(Extensions.NetscapeServerName.Content)));

				// netscape comment
				if (((int)(TCertificateExtension.ceNetscapeComment) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceNetscapeComment))	
                    ASeq.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_COMMENT, SBStrUtils.__Global.StrToUTF8(Extensions.NetscapeComment.Content)));

				// common name
				if (((int)(TCertificateExtension.ceCommonName) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceCommonName))	
                    ASeq.Add(WriteExtension(SBConstants.__Global.SB_CERT_OID_COMMON_NAME, false, SBASN1.__Global.WritePrintableString(SBStrUtils.__Global.StrToUTF8(Extensions.CommonName.Content))));

				// subject directory attributes
				if (((int)(TCertificateExtension.ceSubjectDirectoryAttributes) & FCertificateExtensions.Included) == (int)(TCertificateExtension.ceSubjectDirectoryAttributes))
				{
					// The flag alone is not enough here: an empty attribute list produces no
					// extension at all.
					if (FCertificateExtensions.SubjectDirectoryAttributes.Attributes.Count > 0)
						ASeq.Add(WriteExtensionSubjectDirectoryAttributes());
				}

				// Extensions without a dedicated writer pass through with their stored OID,
				// critical flag and raw value, in index order 0 to OtherCount - 1.
				for (int i = 0; i <= FCertificateExtensions.OtherCount - 1; i++)
				{
					ASeq.Add(WriteExtension(FCertificateExtensions[i].OID, FCertificateExtensions[i].Critical, FCertificateExtensions[i].Value));
				}

				// With no flags set and no other extensions this is an empty SEQUENCE.
				result = SBASN1.__Global.WriteSequence(ASeq);
				if (FUseA3Prefix)
				{
					// Example: a 200-byte SEQUENCE gives an array of 1 + size.Length + 200 bytes,
					// with 0xA3 first, then the length bytes from WriteSize, then the SEQUENCE
					// unchanged.
					int resultLength = (result != null) ? result.Length : 0;
					byte[] size = SBASN1.__Global.WriteSize((uint)resultLength);
					byte[] prefixed = new byte[1 + size.Length + resultLength];
					prefixed[0] = 0xA3;
					Array.Copy(size, 0, prefixed, 1, size.Length);
					if (resultLength > 0)
						Array.Copy(result, 0, prefixed, 1 + size.Length, resultLength);
					result = prefixed;
				}

			}
			finally
			{
				object list = ASeq;
				SBUtils.__Global.FreeAndNil(ref list);
			}
			return result;
		}

		
		/// <summary>
		/// Wraps one extension as SEQUENCE { OID, BOOLEAN critical, OCTET STRING value }. The
		/// BOOLEAN is written for false as well as true, and Value must already be the encoded
		/// inner structure.
		/// </summary>
		public byte[] WriteExtension(byte[] OID, bool Critical, byte[] Value)
		{
			byte[] result = null;
			byte[][] ASeq = null;
			SBUtils.__Global.SetLength(ref ASeq, 3);
            ASeq[0] = SBASN1.__Global.WriteOID(OID);
			ASeq[1] = SBASN1.__Global.WriteBoolean(Critical);
			ASeq[2] = SBASN1.__Global.WriteOctetString(Value);
			result = SBASN1.__Global.WriteSequence(ASeq);
            return result;
		}

		
		/// <summary>
		/// CA is always written; PathLenConstraint is added as an INTEGER (tag 2) only when it is
		/// zero or more, so a negative value leaves it out.
		/// </summary>
		public byte[] WriteExtensionBasicConstraints()
		{
			byte[] result = null;
			byte[][] ASeq = null;
			SBUtils.__Global.SetLength(ref ASeq, 1);
			ASeq[0] = SBASN1.__Global.WriteBoolean(FCertificateExtensions.BasicConstraints.CA);
			if (FCertificateExtensions.BasicConstraints.PathLenConstraint >= 0)
			{
				int i = (int)(FCertificateExtensions.BasicConstraints.PathLenConstraint);
				SBUtils.__Global.SetLength(ref ASeq, 2);
				ASeq[1] = SBASN1.__Global.WriteInteger(SBUtils.__Global.SwapSomeInt(i), 2);
			}
			result = WriteExtension(__Global.SB_CERT_OID_BASIC_CONSTRAINTS, FCertificateExtensions.BasicConstraints.Critical, SBASN1.__Global.WriteSequence(ASeq));
			return result;
		}

		
		/// <summary>
		/// Packs the flags into a two-byte BIT STRING, first flag in the top bit: DigitalSignature
		/// is 0x80 of the first byte, EncipherOnly 0x01, and DecipherOnly 0x80 of the second byte.
		/// Example: DigitalSignature and KeyCertSign give bytes 0x84, 0x00.
		/// </summary>
		public byte[] WriteExtensionKeyUsage()
		{
			byte[] result = null;
			byte b1;
			byte b2;
			byte[] buf = null;
			b1 = 0x0;
			b2 = 0x0;
			if (FCertificateExtensions.KeyUsage.DigitalSignature)
				b1 |= 128;
			if (FCertificateExtensions.KeyUsage.NonRepudiation)
				b1 |= 64;
			if (FCertificateExtensions.KeyUsage.KeyEncipherment)
				b1 |= 32;
			if (FCertificateExtensions.KeyUsage.DataEncipherment)
				b1 |= 16;
			if (FCertificateExtensions.KeyUsage.KeyAgreement)
				b1 |= 8;
			if (FCertificateExtensions.KeyUsage.KeyCertSign)
				b1 |= 4;
			if (FCertificateExtensions.KeyUsage.CRLSign)
				b1 |= 2;
			if (FCertificateExtensions.KeyUsage.EncipherOnly)
				b1 |= 1;
			if (FCertificateExtensions.KeyUsage.DecipherOnly)
				b2 |= 128;
			// Both bytes are always written, even when DecipherOnly is clear and the second byte
			// is zero.
			SBUtils.__Global.SetLength(ref buf, 2);
			buf[0] = b1;
			buf[1] = b2;
			result = WriteExtension(__Global.SB_CERT_OID_KEY_USAGE, FCertificateExtensions.KeyUsage.Critical, SBASN1.__Global.WriteBitString(buf));
			return result;
		}

		
		/// <summary>
		/// Both dates are always written. Each is encoded as a GeneralizedTime and its tag byte is
		/// overwritten with 0x80 or 0x81, giving implicit context tags [0] and [1] with unchanged
		/// length and content.
		/// </summary>
		public byte[] WriteExtensionPrivateKeyUsagePeriod()
		{
			byte[] result = null;
			byte[][] ASeq = null;
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref ASeq, 2);
			buf = SBASN1.__Global.WriteGeneralizedTime(FCertificateExtensions.PrivateKeyUsagePeriod.NotBefore);
			buf[0] = 0x80;
			ASeq[0] = buf;
			buf = SBASN1.__Global.WriteGeneralizedTime(FCertificateExtensions.PrivateKeyUsagePeriod.NotAfter);
			buf[0] = 0x81;
			ASeq[1] = buf;
			result = WriteExtension(__Global.SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD, FCertificateExtensions.PrivateKeyUsagePeriod.Critical, SBASN1.__Global.WriteSequence(ASeq));
			return result;
		}

		
		/// <summary>
		/// The alternative names are saved into a constructed tag and its bytes become the
		/// extension value as they are.
		/// </summary>
		public byte[] WriteExtensionSubjectAltName()
		{
			byte[] result;
			TElASN1ConstrainedTag tag;
			int AOffsetIn;
			byte[] tagbuf = null;
			tag = new TElASN1ConstrainedTag();
			try
			{
				FCertificateExtensions.SubjectAlternativeName.Content.SaveToTag(tag);
				AOffsetIn = 0;
				// The buffer is sized from the value SaveToBuffer leaves in AOffsetIn, then the
				// tag is saved again and the buffer trimmed to the final AOffsetIn. The other
				// tag-based writers repeat this two-pass pattern.
				tag.SaveToBuffer(ref tagbuf, ref AOffsetIn);
				SBUtils.__Global.SetLength(ref tagbuf, AOffsetIn);
				tag.SaveToBuffer(ref tagbuf, ref AOffsetIn);
				SBUtils.__Global.SetLength(ref tagbuf, AOffsetIn);
			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
			}
			result = WriteExtension(__Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME, FCertificateExtensions.SubjectAlternativeName.Critical, tagbuf);
			return result;
		}

		
		/// <summary>
		/// Same steps as WriteExtensionSubjectAltName, reading IssuerAlternativeName and writing
		/// the issuer alternative name OID.
		/// </summary>
		public byte[] WriteExtensionIssuerAltName()
		{
			byte[] result;
			TElASN1ConstrainedTag tag;
			int AOffsetIn;
			byte[] tagbuf = null;
			tag = new TElASN1ConstrainedTag();
			try
			{
				FCertificateExtensions.IssuerAlternativeName.Content.SaveToTag(tag);
				AOffsetIn = 0;
				tag.SaveToBuffer(ref tagbuf, ref AOffsetIn);
				SBUtils.__Global.SetLength(ref tagbuf, AOffsetIn);
				tag.SaveToBuffer(ref tagbuf, ref AOffsetIn);
				SBUtils.__Global.SetLength(ref tagbuf, AOffsetIn);
			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
			}
			result = WriteExtension(__Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME, FCertificateExtensions.IssuerAlternativeName.Critical, tagbuf);
			return result;
		}

		
		/// <summary>
		/// Standard purposes are added in fixed order (server auth, client auth, code signing,
		/// e-mail, time stamping, OCSP signing), then custom OIDs by index. With nothing set the
		/// value is an empty SEQUENCE.
		/// </summary>
		public byte[] WriteExtensionExtendedKeyUsage()
		{
			byte[] result = null;
			SBUtils.ArrayList ASeq = new SBUtils.ArrayList();
			if (FCertificateExtensions.ExtendedKeyUsage.ServerAuthentication)
                ASeq.Add(SBASN1.__Global.WriteOID(__Global.SB_CERT_EKU_SERVER_AUTH));

			if (FCertificateExtensions.ExtendedKeyUsage.ClientAuthentication)
                ASeq.Add(SBASN1.__Global.WriteOID(__Global.SB_CERT_EKU_CLIENT_AUTH));

			if (FCertificateExtensions.ExtendedKeyUsage.CodeSigning)
                ASeq.Add(SBASN1.__Global.WriteOID(__Global.SB_CERT_EKU_CODE_SIGNING));

			if (FCertificateExtensions.ExtendedKeyUsage.EmailProtection)
                ASeq.Add(SBASN1.__Global.WriteOID(__Global.SB_CERT_EKU_EMAIL_PROTECTION));

			if (FCertificateExtensions.ExtendedKeyUsage.TimeStamping)
                ASeq.Add(SBASN1.__Global.WriteOID(__Global.SB_CERT_EKU_TIME_STAMPING));

			if (FCertificateExtensions.ExtendedKeyUsage.OCSPSigning)
                ASeq.Add(SBASN1.__Global.WriteOID(__Global.SB_CERT_EKU_OCSP_SIGNING));

			for (int i = 0; i <= FCertificateExtensions.ExtendedKeyUsage.CustomUsageCount - 1; i++)
				ASeq.Add(SBASN1.__Global.WriteOID(FCertificateExtensions.ExtendedKeyUsage[i]));
			
			result = WriteExtension(__Global.SB_CERT_OID_EXTENDED_KEY_USAGE, FCertificateExtensions.ExtendedKeyUsage.Critical, SBASN1.__Global.WriteSequence(ASeq));
			return result;
		}

		
		/// <summary>
		/// Each mapping becomes SEQUENCE { issuer domain policy OID, subject domain policy OID };
		/// interseq is refilled on every pass and only its encoded SEQUENCE is kept.
		/// </summary>
		public byte[] WriteExtensionPolicyMappings()
		{
			byte[] result = null;
			byte[][] ASeq = null, interseq = null;
			SBUtils.__Global.SetLength(ref ASeq, FCertificateExtensions.PolicyMappings.Count);
			SBUtils.__Global.SetLength(ref interseq, 2);
			for (int i = 0; i <= FCertificateExtensions.PolicyMappings.Count - 1; i++)
			{
				interseq[0] = SBASN1.__Global.WriteOID(FCertificateExtensions.PolicyMappings[i].IssuerDomainPolicy);
				interseq[1] = SBASN1.__Global.WriteOID(FCertificateExtensions.PolicyMappings[i].SubjectDomainPolicy);
				ASeq[i] = SBASN1.__Global.WriteSequence(interseq);
			}
			result = WriteExtension(__Global.SB_CERT_OID_POLICY_MAPPINGS, FCertificateExtensions.PolicyMappings.Critical, SBASN1.__Global.WriteSequence(ASeq));
			return result;
		}

		
		/// <summary>
		/// Builds SEQUENCE { [0] permitted, [1] excluded }, each subtree being SEQUENCE {
		/// GeneralName, [0] minimum, [1] maximum }. Both lists and both bounds are always written,
		/// so an empty permitted list still yields an empty [0] element.
		/// </summary>
		public byte[] WriteExtensionNameConstraints()
		{
			byte[][] subtrees = null;
			byte[][] seq = null, constraints = null;
			byte[] name = null;
			SBUtils.__Global.SetLength(ref seq, 3);
			SBUtils.__Global.SetLength(ref constraints, FCertificateExtensions.NameConstraints.PermittedCount);
			SBUtils.__Global.SetLength(ref subtrees, 2);
			for (int i = 0; i <= FCertificateExtensions.NameConstraints.PermittedCount - 1; i++)
			{
				TElGeneralName nm = FCertificateExtensions.NameConstraints[i].Base;
				TElASN1SimpleTag tag = new TElASN1SimpleTag();
				try
				{
					nm.SaveToTag(tag);
					int AOffsetIn = 0;
					// The GeneralName goes through a simple tag with the same sizing pass; seq[0]
					// is overwritten for each subtree.
					tag.SaveToBuffer(ref name, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref name, AOffsetIn);
					tag.SaveToBuffer(ref name, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref name, AOffsetIn);
					seq[0] = name;
				}
				finally
				{
					object tagObj = tag;
					SBUtils.__Global.FreeAndNil(ref tagObj);
				}

				// Bounds are written as INTEGERs and retagged 0x80 and 0x81, implicit [0] and [1].
				name = SBASN1.__Global.WriteInteger(FCertificateExtensions.NameConstraints[i].Minimum, 2);
				name[0] = 0x80;
				seq[1] = name;
				name = SBASN1.__Global.WriteInteger(FCertificateExtensions.NameConstraints[i].Maximum, 2);
				name[0] = 0x81;
				seq[2] = name;
				constraints[i] = SBASN1.__Global.WriteSequence(seq);
			}

			name = SBASN1.__Global.WriteSequence(constraints);
			// Replacing the SEQUENCE tag byte with 0xA0 keeps it constructed but marks it as
			// context tag [0].
			name[0] = 0xA0;
			subtrees[0] = name;
			// The constraints array is resized to the excluded count and refilled; the permitted
			// entries are already encoded in subtrees[0].
			SBUtils.__Global.SetLength(ref constraints, FCertificateExtensions.NameConstraints.ExcludedCount);
			for (int i = 0; i <= FCertificateExtensions.NameConstraints.ExcludedCount - 1; i++)
			{
				TElGeneralName nm = FCertificateExtensions.NameConstraints.get_ExcludedSubtrees(i).Base;
				TElASN1SimpleTag tag = new TElASN1SimpleTag();
				try
				{
					nm.SaveToTag(tag);
					int AOffsetIn = 0;
					tag.SaveToBuffer(ref name, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref name, AOffsetIn);
					tag.SaveToBuffer(ref name, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref name, AOffsetIn);
					seq[0] = name;
				}
				finally
				{
					object tagObj = tag;
					SBUtils.__Global.FreeAndNil(ref tagObj);
				}

				name = SBASN1.__Global.WriteInteger(FCertificateExtensions.NameConstraints.get_ExcludedSubtrees(i).Minimum, 2);
				name[0] = 0x80;
				seq[1] = name;
				name = SBASN1.__Global.WriteInteger(FCertificateExtensions.NameConstraints.get_ExcludedSubtrees(i).Maximum, 2);
				name[0] = 0x81;
				seq[2] = name;
				constraints[i] = SBASN1.__Global.WriteSequence(seq);
			}

			name = SBASN1.__Global.WriteSequence(constraints);
			// 0xA1 marks the excluded list as context tag [1].
			name[0] = 0xA1;
			subtrees[1] = name;
			name = WriteExtension(__Global.SB_CERT_OID_NAME_CONSTRAINTS, FCertificateExtensions.NameConstraints.Critical, SBASN1.__Global.WriteSequence(subtrees));
			return name;
		}

		
		/// <summary>
		/// Both values are always written as INTEGERs and retagged 0x80 and 0x81 in place; result
		/// is only a temporary handle on each array until the final WriteExtension call.
		/// </summary>
		public byte[] WriteExtensionPolicyConstraints()
		{
			byte[] result = null;
			byte[][] seq = null;
			SBUtils.__Global.SetLength(ref seq, 2);
			seq[0] = SBASN1.__Global.WriteInteger(FCertificateExtensions.PolicyConstraints.RequireExplicitPolicy, 2);
			seq[1] = SBASN1.__Global.WriteInteger(FCertificateExtensions.PolicyConstraints.InhibitPolicyMapping, 2);
			result = seq[0];
			result[0] = 0x80;
			seq[0] = result;
			result = seq[1];
			result[0] = 0x81;
			seq[1] = result;
            result = WriteExtension(__Global.SB_CERT_OID_POLICY_CONSTRAINTS, FCertificateExtensions.PolicyConstraints.Critical, SBASN1.__Global.WriteSequence(seq));
			return result;
		}

		
		/// <summary>
		/// One PolicyInformation per entry, in list order, each built by WritePolicyInformation.
		/// </summary>
		public byte[] WriteExtensionCertificatePolicies()
		{
			byte[] result = null;
			byte[][] ASeq = null;
			byte[] e;
			SBUtils.__Global.SetLength(ref ASeq, FCertificateExtensions.CertificatePolicies.Count);
			for (int i = 0; i <= FCertificateExtensions.CertificatePolicies.Count - 1; i++)
			{
				e = WritePolicyInformation(FCertificateExtensions.CertificatePolicies[i]);
				ASeq[i] = e;
			}
			result = WriteExtension(__Global.SB_CERT_OID_CERTIFICATE_POLICIES, FCertificateExtensions.CertificatePolicies.Critical, SBASN1.__Global.WriteSequence(ASeq));
			return result;
		}

		
		/// <summary>
		/// The key identifier is always written, as an OCTET STRING retagged 0x80 ([0]). Issuer
		/// names follow as 0xA1 only when present, and the serial as primitive 0x82 only when
		/// non-null and non-empty.
		/// </summary>
		public byte[] WriteExtensionAuthorityKeyIdentifier()
		{
			byte[] result;
			SBUtils.ArrayList ASeq = new SBUtils.ArrayList();
			byte[] buf = null;
			buf = SBASN1.__Global.WriteOctetString(FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier);
			buf[0] = 0x80;
			ASeq.Add(buf);
			int AOffsetIn;
			TElASN1ConstrainedTag tag;
			if (FCertificateExtensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > 0)
			{
				tag = new TElASN1ConstrainedTag();
				try
				{
					FCertificateExtensions.AuthorityKeyIdentifier.AuthorityCertIssuer.SaveToTag(tag);
					AOffsetIn = 0;
					tag.SaveToBuffer(ref buf, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref buf, AOffsetIn);
					tag.SaveToBuffer(ref buf, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref buf, AOffsetIn);
				}
				finally
				{
					object tagObj = tag;
					SBUtils.__Global.FreeAndNil(ref tagObj);
				}
				// The constrained tag's first byte is replaced so the issuer names appear as
				// context tag [1].
				buf[0] = 0xa1;
				ASeq.Add(buf);
			}
			buf = FCertificateExtensions.AuthorityKeyIdentifier.AuthorityCertSerial;
			if (buf != null && buf.Length > 0)
				ASeq.Add(SBASN1.__Global.WritePrimitive(0x82, buf));
			result = WriteExtension(__Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER, FCertificateExtensions.AuthorityKeyIdentifier.Critical, SBASN1.__Global.WriteSequence(ASeq));
			return result;
		}

		
		/// <summary>
		/// One DistributionPoint per entry via WriteDistributionPoint, in list order.
		/// </summary>
		public byte[] WriteExtensionCRLDistributionPoints()
		{
			byte[] result = null;
			byte[][] ASeq = null;
			byte[] e;
			SBUtils.__Global.SetLength(ref ASeq, FCertificateExtensions.CRLDistributionPoints.Count);
			for (int i = 0; i <= FCertificateExtensions.CRLDistributionPoints.Count - 1; i++)
			{
				e = WriteDistributionPoint(FCertificateExtensions.CRLDistributionPoints[i]);
				ASeq[i] = e;
			}
			result = WriteExtension(__Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS, FCertificateExtensions.CRLDistributionPoints.Critical, SBASN1.__Global.WriteSequence(ASeq));
			return result;
		}

		
		/// <summary>
		/// Each access description becomes SEQUENCE { access method OID, access location
		/// GeneralName }; interseq and buffy are reused on every pass.
		/// </summary>
		public byte[] WriteExtensionAuthorityInformationAccess()
		{
			byte[] result = null;
			byte[][] ASeq = null, interseq = null;
			TElAccessDescription e;
			TElASN1SimpleTag tag;
			int AOffsetIn;
			byte[] buffy = null;
			SBUtils.__Global.SetLength(ref ASeq, FCertificateExtensions.AuthorityInformationAccess.Count);
			SBUtils.__Global.SetLength(ref interseq, 2);
			for (int i = 0; i <= FCertificateExtensions.AuthorityInformationAccess.Count - 1; i++)
			{
				e = FCertificateExtensions.AuthorityInformationAccess[i];
                interseq[0] = SBASN1.__Global.WriteOID(e.AccessMethod);
				tag = new TElASN1SimpleTag();
				try
				{
					e.AccessLocation.SaveToTag(tag);
					AOffsetIn = 0;
					tag.SaveToBuffer(ref buffy, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref buffy, AOffsetIn);
					tag.SaveToBuffer(ref buffy, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref buffy, AOffsetIn);
				}
				finally
				{
					object tagObj = tag;
					SBUtils.__Global.FreeAndNil(ref tagObj);
				}
				interseq[1] = buffy;
				ASeq[i] = SBASN1.__Global.WriteSequence(interseq);
			}
			result = WriteExtension(__Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS, FCertificateExtensions.AuthorityInformationAccess.Critical, SBASN1.__Global.WriteSequence(ASeq));
			return result;
		}

		
		/// <summary>
		/// Maps CertType bits to one BIT STRING byte: 1, 2, 4 and 8 go to 0x80, 0x40, 0x20 and
		/// 0x10, while 16, 32 and 64 go to 0x04, 0x02 and 0x01, so 0x08 is never set. Example:
		/// CertType 3 gives 0xC0, CertType 17 gives 0x84. Always non-critical.
		/// </summary>
		public byte[] WriteExtensionNetscapeCertType()
		{
			byte[] result = null;
			byte[] temp = null;
			byte b = 0;

			if ((Extensions.NetscapeCertType.CertType & 1) == 1)
				b |= 0x80;

			if ((Extensions.NetscapeCertType.CertType & 2) == 2)
				b |= 0x40;

			if ((Extensions.NetscapeCertType.CertType & 4) == 4)
				b |= 0x20;

			if ((Extensions.NetscapeCertType.CertType & 8) == 8)
				b |= 0x10;

			if ((Extensions.NetscapeCertType.CertType & 16) == 16)
				b |= 0x04;

			if ((Extensions.NetscapeCertType.CertType & 32) == 32)
				b |= 0x02;

			if ((Extensions.NetscapeCertType.CertType & 64) == 64)
				b |= 0x01;

			SBUtils.__Global.SetLength(ref temp, 1);
			temp[0] = b;
			result = WriteExtension(__Global.SB_CERT_OID_NETSCAPE_CERT_TYPE, false, SBASN1.__Global.WriteBitString(temp));
			return result;
		}

		
		/// <summary>
		/// Wraps the bytes under primitive tag 22 (0x16, IA5String) in a non-critical extension;
		/// WriteExtensions passes UTF-8 text here.
		/// </summary>
		public byte[] WriteExtensionNetscapeString(byte[] AOID, byte[] ANetStr)
		{
			byte[] result = null;
			result = WriteExtension(AOID, false, SBASN1.__Global.WritePrimitive(22, ANetStr));
			return result;
		}

		
		/// <summary>
		/// The key identifier is wrapped in an OCTET STRING here and WriteExtension wraps that
		/// again, so the value is an OCTET STRING inside the extension's OCTET STRING.
		/// </summary>
		public byte[] WriteExtensionSubjectKeyIdentifier()
		{
			byte[] result = null;
			byte[] temp = null;
			temp = SBASN1.__Global.WriteOctetString(FCertificateExtensions.SubjectKeyIdentifier.KeyIdentifier);
			result = WriteExtension(__Global.SB_CERT_OID_SUBJECT_KEY_IDENTIFIER, FCertificateExtensions.SubjectKeyIdentifier.Critical, temp);
			return result;
		}

		
		/// <summary>
		/// Returns SEQUENCE { policy OID, optional SEQUENCE of qualifiers }. A CPS qualifier is
		/// added when CPSURI is non-empty, a user notice qualifier when any notice field is
		/// non-empty, and the qualifier SEQUENCE is left out when neither applies.
		/// </summary>
		public byte[] WritePolicyInformation(TElSinglePolicyInformation P)
		{
			byte[] result = null;
			SBUtils.ArrayList upseq = new SBUtils.ArrayList();
			SBUtils.ArrayList pseq = new SBUtils.ArrayList();
			SBUtils.ArrayList useq = new SBUtils.ArrayList();
			upseq.Add(SBASN1.__Global.WriteOID(P.PolicyIdentifier));
			if (P.CPSURI != null && P.CPSURI.Length > 0)
			{
				useq.Add(SBASN1.__Global.WriteOID(__Global.SB_CERT_OID_QUALIFIER_CPS));
				// The CPS URI is written under tag 0x16 (IA5String).
				useq.Add(SBASN1.__Global.WriteStringPrimitive(0x16, P.CPSURI));
				pseq.Add(SBASN1.__Global.WriteSequence(useq));
			}

			if ((P.UserNotice.Organization != null && P.UserNotice.Organization.Length > 0) || (P.UserNotice.ExplicitText != null && P.UserNotice.ExplicitText.Length > 0) || (P.UserNotice.NoticeNumbers != null && P.UserNotice.NoticeNumbers.Length > 0))
			{
				// useq may still hold the CPS qualifier's two elements; clearing it keeps them out
				// of the user notice.
				useq.Clear();
				SBUtils.ArrayList interseq = new SBUtils.ArrayList();
				SBUtils.ArrayList dispseq = new SBUtils.ArrayList();
				SBUtils.ArrayList noticeseq = new SBUtils.ArrayList();
				useq.Add(SBASN1.__Global.WriteOID(__Global.SB_CERT_OID_QUALIFIER_UNOTICE));
				// The notice reference (organization plus numbers) is written whenever this branch
				// runs, even if only ExplicitText is set.
				dispseq.Add(SBASN1.__Global.WriteStringPrimitive(0x16, P.UserNotice.Organization));
				// Numbers are read through the indexer up to NoticeNumbersCount.
				for (int i = 0; i <= P.UserNotice.NoticeNumbersCount - 1; i++)
				{
					noticeseq.Add(SBASN1.__Global.WriteInteger(P.UserNotice[i], 2));
				}

				dispseq.Add(SBASN1.__Global.WriteSequence(noticeseq));
				interseq.Add(SBASN1.__Global.WriteSequence(dispseq));
				interseq.Add(SBASN1.__Global.WriteVisibleString(P.UserNotice.ExplicitText));
				useq.Add(SBASN1.__Global.WriteSequence(interseq));
				// The temporary lists are freed once their encoded SEQUENCE has been added to
				// useq.
				object list = interseq;
				SBUtils.__Global.FreeAndNil(ref list);
				list = dispseq;
				SBUtils.__Global.FreeAndNil(ref list);
				list = noticeseq;
				SBUtils.__Global.FreeAndNil(ref list);
				pseq.Add(SBASN1.__Global.WriteSequence(useq));
			}

			if (pseq.Count > 0)
				upseq.Add(SBASN1.__Global.WriteSequence(pseq));
			result = SBASN1.__Global.WriteSequence(upseq);
			return result;
		}

		
		/// <summary>
		/// Builds a SEQUENCE of up to three optional parts in this order: the full name as [0] {
		/// [0] names }, reasons as [1], CRL issuer as [2]. A part appears only when its TDPInclude
		/// bit is set, and for names also when the list is non-empty; with none, the result is an
		/// empty SEQUENCE.
		/// </summary>
		public byte[] WriteDistributionPoint(TElDistributionPoint P)
		{
			byte[] result = null;
			byte[][] primaryseq = null;
			byte[] buffy = null;
			SBUtils.__Global.SetLength(ref primaryseq, 0);
			if ((P.Name.Count > 0) && ((P.Included & (int)(TDPInclude.diFullName)) == (int)(TDPInclude.diFullName)))
			{
				TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
				try
				{
					P.Name.SaveToTag(tag);
					int AOffsetIn = 0;
					tag.SaveToBuffer(ref buffy, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref buffy, AOffsetIn);
					tag.SaveToBuffer(ref buffy, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref buffy, AOffsetIn);
					// The names' tag byte becomes 0xA0, and WritePrimitive below wraps the result
					// once more under 0xA0.
					buffy[0] = 0xa0;
				}
				finally
				{
					object tagObj = tag;
					SBUtils.__Global.FreeAndNil(ref tagObj);
				}
				SBUtils.__Global.SetLength(ref primaryseq, 1);
				primaryseq[0] = SBASN1.__Global.WritePrimitive(0xa0, buffy);
			}
			if ((int)((P.Included & (int)(TDPInclude.diCRLReasons))) == (int)(TDPInclude.diCRLReasons))
			{
				// Example: KeyCompromise and Superseded give 64 | 8 = 0x48, which fits in one
				// byte; adding AACompromise sets 32768 and moves to the two-byte form.
				ushort flags;
				flags = 0;
				if ((P.ReasonFlags & (uint)TRevocationReason.rrAACompromise) == (uint)TRevocationReason.rrAACompromise)
					flags = (ushort)(flags | 32768);

				if ((P.ReasonFlags & (uint)TRevocationReason.rrPrivilegeWithdrawn) == (uint)TRevocationReason.rrPrivilegeWithdrawn)
					flags = (ushort)(flags | 128);

				if ((P.ReasonFlags & (uint)TRevocationReason.rrUnspecified) == (uint)TRevocationReason.rrUnspecified)
					flags = (ushort)(flags | 0x1);

				if ((P.ReasonFlags & (uint)TRevocationReason.rrKeyCompromise) == (uint)TRevocationReason.rrKeyCompromise)
					flags = (ushort)(flags | 64);

				if ((P.ReasonFlags & (uint)TRevocationReason.rrCACompromise) == (uint)TRevocationReason.rrCACompromise)
                    flags = (ushort)(flags | 0x20);

				if ((P.ReasonFlags & (uint)TRevocationReason.rrAffiliationChanged) == (uint)TRevocationReason.rrAffiliationChanged)
					flags = (ushort)(flags | 16);

				if ((P.ReasonFlags & (uint)TRevocationReason.rrSuperseded) == (uint)TRevocationReason.rrSuperseded)
					flags = (ushort)(flags | 8);

				if ((P.ReasonFlags & (uint)TRevocationReason.rrCessationOfOperation) == (uint)TRevocationReason.rrCessationOfOperation)
					flags = (ushort)(flags | 4);

				if ((P.ReasonFlags & (uint)TRevocationReason.rrCertificateHold) == (uint)TRevocationReason.rrCertificateHold)
					flags = (ushort)(flags | 2);

				// Flags up to 0xFF use a single byte; larger values use the two bytes from
				// GetByteArrayFromWordLE.
				if (flags > 0xFFu)
					buffy = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromWordLE(flags));
				else
					buffy = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromByte((byte)(flags)));

				// The BIT STRING tag is replaced with 0x81, implicit [1].
				buffy[0] = 0x81;
				// primaryseq grows by one slot and the new part goes into the last one, keeping
				// the [0], [1], [2] order.
				SBUtils.__Global.SetLength(ref primaryseq, ((primaryseq != null) ? primaryseq.Length : 0) + 1);
				primaryseq[((primaryseq != null) ? primaryseq.Length : 0) - 1] = buffy;
			}

			if ((P.CRLIssuer.Count > 0) && ((int)((P.Included & (int)(TDPInclude.diCRLIssuer))) == (int)(TDPInclude.diCRLIssuer)))
			{
				TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
				try
				{
					P.CRLIssuer.SaveToTag(tag);
					int AOffsetIn = 0;
					tag.SaveToBuffer(ref buffy, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref buffy, AOffsetIn);
					tag.SaveToBuffer(ref buffy, ref AOffsetIn);
					SBUtils.__Global.SetLength(ref buffy, AOffsetIn);
					// 0xA2 marks the CRL issuer names as context tag [2].
					buffy[0] = 0xa2;
				}
				finally
				{
					object tagObj = tag;
					SBUtils.__Global.FreeAndNil(ref tagObj);
				}
				SBUtils.__Global.SetLength(ref primaryseq, ((primaryseq != null) ? primaryseq.Length : 0) + 1);
				primaryseq[((primaryseq != null) ? primaryseq.Length : 0) - 1] = buffy;
			}
			result = SBASN1.__Global.WriteSequence(primaryseq);
			return result;
		}

		/// <summary>
		/// Attributes are saved under tag 48 (0x30, SEQUENCE) and the extension is always
		/// non-critical. WriteExtensions calls this only when the attribute list is non-empty.
		/// </summary>
		public byte[] WriteExtensionSubjectDirectoryAttributes()
		{
			byte[] result;
			TElASN1ConstrainedTag tag;
			int AOffsetIn;
			byte[] tagbuf = null;
			tag = new TElASN1ConstrainedTag();
			try
			{
				SBPKCS7Utils.__Global.SaveAttributes(tag, FCertificateExtensions.SubjectDirectoryAttributes.Attributes, 48);
				AOffsetIn = 0;
				tag.SaveToBuffer(ref tagbuf, ref AOffsetIn);
				SBUtils.__Global.SetLength(ref tagbuf, AOffsetIn);
				tag.SaveToBuffer(ref tagbuf, ref AOffsetIn);
				SBUtils.__Global.SetLength(ref tagbuf, AOffsetIn);

			}
			finally
			{
				object tagObj = tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
			}

			result = WriteExtension(__Global.SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES, false, tagbuf);
			return result;
		}

		/// <summary>
		/// Returns the object passed to the constructor; the Netscape and common name branches in
		/// WriteExtensions read through it.
		/// </summary>
		public TElCertificateExtensions Extensions { get { return FCertificateExtensions; } }
		/// <summary>
		/// Read by WriteExtensions on each call, so a change affects only later output.
		/// </summary>
		public bool UseA3Prefix { get { return FUseA3Prefix; } set { FUseA3Prefix = value;} }

	}
#pragma warning restore 0219, 0414
}
