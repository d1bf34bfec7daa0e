/*
 * Produces S/MIME signed messages by setting up a new inner TElMessageSigner with this signer's
 * hash algorithm, certificate storage, signing time and options, filling its authenticated
 * attributes, and letting it sign. Sign hashes the input itself. It stores content type, signing
 * time, message digest and an S/MIME capabilities list as four pre-encoded attributes, which
 * TElPKCS7Attributes writes without adding headers. __Global holds the OIDs used and two message
 * result codes.
 */
using SBStrUtils;
using SBPKCS7Utils;
using SBX509Ext;
using SBRandom;
using SBPKCS7;
using SBX509;
using SBHashFunction;
using SBMessages;
using SBPublicKeyCrypto;
using SBPEM;
using SBCustomCertStorage;
using SBHMAC;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBTypes;
using SBConstants;
using SBUtils;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SBSMIMESignatures
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		public const int SB_MESSAGE_ERROR_INVALID_MESSAGE_DIGEST = 8272;
		public const int SB_MESSAGE_WARNING_OMITTED_MESSAGE_DIGEST = 8273;
		/// <summary>
		/// OIDs are kept as the content bytes of an OBJECT IDENTIFIER, without tag or length.
		/// </summary>
		internal static SBConstants.TBufferTypeConst OID_DES_EDE3_CBC = SBConstants.__Global.SB_OID_DES_EDE3_CBC;
		internal static SBConstants.TBufferTypeConst OID_RC2_CBC = SBConstants.__Global.SB_OID_RC2_CBC;
		internal static SBConstants.TBufferTypeConst OID_CONTENT_TYPE = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x03 }; // 1.2.840.113549.1.9.3
		internal static SBConstants.TBufferTypeConst OID_SIGNING_TIME = SBConstants.__Global.SB_OID_SIGNING_TIME;
		internal static SBConstants.TBufferTypeConst OID_MESSAGE_DIGEST = SBConstants.__Global.SB_OID_MESSAGE_DIGEST;
		internal static SBConstants.TBufferTypeConst OID_SMIME_CAPABILITIES = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x0F }; // 1.2.840.113549.1.9.15
		internal static SBConstants.TBufferTypeConst OID_DES_CBC = SBConstants.__Global.SB_OID_DES_CBC;
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[PopulateAsyncMethods(true)]
	public class TElSMIMEMessageSigner : SBMessages.TElMessageSigner
	{
		//---------------------------------------------------------------------------
		public override int Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached = false)
		{
			TElSMIMEMessageSigner Self = this;
			int Result = 0;
			SBMessages.TElMessageSigner Signer;
			byte[] Hash = null;

			byte[] MessageDigestHolder = null;
			SBASN1Tree.TElASN1ConstrainedTag Tag = null;
			SBASN1Tree.TElASN1ConstrainedTag ConstrTag = null;
			SBASN1Tree.TElASN1SimpleTag SimpleTag = null;
			int Size = 0;
			byte[] EncodedCapabilitiesAttribute = null;
			byte[] SigningTimeAttributeValue = null;

			object tempObject;
			// The settings and attributes go to a separate signer, so this object's own
			// AuthenticatedAttributes are left untouched. The finally block frees that signer on
			// every path, including the early return.
			Signer = new SBMessages.TElMessageSigner((SBUtils.Component)null);
			try
			{
				Signer.HashAlgorithm = Self.HashAlgorithm;
				Signer.CertStorage = Self.CertStorage;
				Signer.SigningTime = Self.SigningTime;
				Signer.SigningOptions = Self.SigningOptions;
				SBHashFunction.TElHashFunction Hashfunction;
				Hashfunction = new TElHashFunction(Self.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
				// The digest covers all of InBuffer whether or not Detached is set. A null
				// InBuffer is hashed as zero bytes.
				Hashfunction.Update(InBuffer, 0, (InBuffer != null) ? ((System.Array)InBuffer).Length : 0);
				Hash = Hashfunction.Finish();
				if (Hash != null && ((System.Array)Hash).Length > 0)
				{
					// Wraps the digest as an OCTET STRING (4) with a one-byte length, which only
					// fits digests up to 127 bytes. A 32-byte digest gives 34 bytes: 4, 32, then
					// the digest.
					SBUtils.__Global.SetLength(ref MessageDigestHolder, ((System.Array)Hash).Length + 2);
					MessageDigestHolder[0] = 4;
					MessageDigestHolder[1] = (byte)((System.Array)Hash).Length;
					SBUtils.__Global.Move(Hash, 0, MessageDigestHolder, 2, ((System.Array)Hash).Length);
				}
				else
				{
					// An empty digest stops signing and returns 8200.
					Result = 8200;
					return Result;
				}
				// Count 4 creates four empty entries. Each then gets its OID through the indexer
				// and one value through the live list from get_Values.
				Signer.AuthenticatedAttributes.Count = 4;
				SBPKCS7Utils.TElPKCS7Attributes arr = Signer.AuthenticatedAttributes;

				arr[0] = (byte[])__Global.OID_CONTENT_TYPE;

				SBConstants.TBufferTypeConst td = (SBConstants.TBufferTypeConst)'\u0006';
				SBConstants.TBufferTypeConst tearrel = SBConstants.__Global.SB_OID_PKCS7_DATA;
				// The content-type value is a full OBJECT IDENTIFIER encoding: tag 6, a one-byte
				// length, then the PKCS#7 data OID bytes.
				arr.get_Values(0).Add((byte[])(td + (SBConstants.TBufferTypeConst)(char)(short)(tearrel).Length() + SBConstants.__Global.SB_OID_PKCS7_DATA));

				arr[1] = (byte[])__Global.OID_SIGNING_TIME;

				// Times from the start of 1950 up to, but not including, the start of 2050 use
				// UTCTime (23). Anything earlier or later uses GeneralizedTime (24).
				if (SigningTime >= new DateTime(2050, 1, 1) || SigningTime < new DateTime(1950, 1, 1))
				{
					SigningTimeAttributeValue = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(Self.SigningTime));
					SigningTimeAttributeValue = SBASN1Tree.__Global.FormatAttributeValue(24, SigningTimeAttributeValue);
				}
				else
				{
					SigningTimeAttributeValue = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToUTCTime(Self.SigningTime, false));
					SigningTimeAttributeValue = SBASN1Tree.__Global.FormatAttributeValue(23, SigningTimeAttributeValue);
				}
				arr.get_Values(1).Add(SigningTimeAttributeValue);

				arr[2] = (byte[])__Global.OID_MESSAGE_DIGEST;
				arr.get_Values(2).Add(MessageDigestHolder);

				arr[3] = (byte[])__Global.OID_SMIME_CAPABILITIES;

				// The capabilities value is a SEQUENCE of SEQUENCE { algorithm OID [, INTEGER
				// parameter] }, encoded in the order written here. RC2 appears twice, with 128 and
				// 64 as its parameter.
				Tag = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					Tag.TagId = 48;
					ConstrTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					ConstrTag.TagId = 48;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = (byte[])__Global.OID_DES_EDE3_CBC;

					ConstrTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					ConstrTag.TagId = 48;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = (byte[])__Global.OID_RC2_CBC;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 2;
					// The leading zero byte keeps 0x80 from being read as a negative INTEGER.
					SimpleTag.Content = (byte[])(SBConstants.TBufferTypeConst)"\0\u0080"; // 128 bit

					ConstrTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					ConstrTag.TagId = 48;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = (byte[])SBConstants.__Global.SB_OID_AES128_CBC;
					ConstrTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					ConstrTag.TagId = 48;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = (byte[])SBConstants.__Global.SB_OID_AES192_CBC;
					ConstrTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					ConstrTag.TagId = 48;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = (byte[])SBConstants.__Global.SB_OID_AES256_CBC;

					ConstrTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					ConstrTag.TagId = 48;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = (byte[])__Global.OID_RC2_CBC;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 2;
					SimpleTag.Content = (byte[])(SBConstants.TBufferTypeConst)'@'; // 64 bit

					ConstrTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					ConstrTag.TagId = 48;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = (byte[])__Global.OID_DES_CBC;

					ConstrTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					ConstrTag.TagId = 48;
					SimpleTag = ConstrTag.GetField(ConstrTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = (byte[])SBConstants.__Global.SB_OID_SHA1_RSA;

					// Two-pass save: the first call with Size 0 gets the needed length, the buffer
					// is sized, the second call writes, and the result is trimmed to Size.
					Size = 0;
					EncodedCapabilitiesAttribute = null;
					Tag.SaveToBuffer(ref EncodedCapabilitiesAttribute, ref Size);
					SBUtils.__Global.SetLength(ref EncodedCapabilitiesAttribute, Size);
					Tag.SaveToBuffer(ref EncodedCapabilitiesAttribute, ref Size);

					SBUtils.__Global.SetLength(ref EncodedCapabilitiesAttribute, Size);
					arr.get_Values(3).Add(EncodedCapabilitiesAttribute);
				}

				finally
				{
					tempObject = Tag;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject;
				}

				// Detached is passed through unchanged, and the inner signer's code becomes this
				// method's result.
				Result = Signer.Sign(InBuffer, ref OutBuffer, ref OutSize, Detached);
			}
			finally
			{
				tempObject = Signer;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Signer = (SBMessages.TElMessageSigner)tempObject;
				SBUtils.__Global.ReleaseArray(ref EncodedCapabilitiesAttribute);
				SBUtils.__Global.ReleaseBuffer(ref Hash);
				SBUtils.__Global.ReleaseBuffer(ref MessageDigestHolder);
				SBUtils.__Global.ReleaseBuffer(ref SigningTimeAttributeValue);
			}
			return Result;
		}

		public TElSMIMEMessageSigner(SBUtils.Component AOwner) : base(AOwner)
		{
		}

		public TElSMIMEMessageSigner() : base()
		{
		}
	}
}
