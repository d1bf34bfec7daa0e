/*
 * Tests the PKCS and keystore code against fixed vectors and against independent encoders and
 * decoders. PBES2 parameters are built or parsed and checked with System.Formats.Asn1. Signed and
 * enveloped PKCS#7 messages are saved by the library and parsed back with BouncyCastle. JKS stores
 * are written by one side and read by the other. One JKS test reaches a private method and field
 * through reflection to check how a certificate record is hashed.
 */
using System;
using System.Formats.Asn1;
using System.IO;
using System.Text;
using Org.BouncyCastle.Cms;
using SBPKCS5;
using SBPKCS7;
using SBUtils;
using Xunit;

namespace Security.Tests.Crypto003Pkcs
{
	public class PkcsTests
	{
		[Fact]
		public void PBES2_Parameters_DeriveTheRfc6070Key()
		{
			// PBES2-params: PBKDF2 (salt, 4096 iterations, HMAC-SHA1 by default), AES-128-CBC with an IV.
			AsnWriter W = new AsnWriter(AsnEncodingRules.DER);
			// PBES2-params is SEQUENCE { keyDerivationFunc, encryptionScheme }, each an
			// AlgorithmIdentifier.
			using (W.PushSequence())
			{
				using (W.PushSequence())
				{
					W.WriteObjectIdentifier("1.2.840.113549.1.5.12");
					// PBKDF2-params is written with no key length and no PRF, so the decoder has
					// to apply the defaults itself.
					using (W.PushSequence())
					{
						W.WriteOctetString(Encoding.ASCII.GetBytes("saltSALTsaltSALTsaltSALTsaltSALTsalt"));
						// The 4096 written here is what IterationCount must report after parsing.
						W.WriteInteger(4096);
					}
				}
				// The IV is sixteen zero bytes; it takes no part in DeriveKey, so its value does
				// not affect the expected key.
				using (W.PushSequence())
				{
					W.WriteObjectIdentifier("2.16.840.1.101.3.4.1.2");
					W.WriteOctetString(new byte[16]);
				}
			}
			byte[] Pbes2 = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0D };
			// Only the scheme OID's content bytes and the DER parameters are passed, so the
			// constructor has to find the PBKDF2 salt and count inside them.
			TElPKCS5PBE Pbe = new TElPKCS5PBE(Pbes2, W.Encode());
			Assert.Equal(4096, Pbe.IterationCount);
			// RFC 6070: 25 bytes, so two HMAC-SHA1 blocks
			byte[] Key = Pbe.DeriveKey("passwordPASSWORDpassword", 200);
			// Fifty hex digits are 25 bytes, so 200 is read as a length in bits; reading it as
			// bytes would give a longer key and fail here.
			Assert.Equal("3d2eec4fe41c849b80c8d83662c0e44a8b291a964cf2f07038", Convert.ToHexString(Key).ToLowerInvariant());
		}
		[Fact]
		public void PBES2_NewAes128Parameters_CarryA16ByteIV()
		{
			// AES-CBC takes a 16-byte IV, so PBES2 parameters made for AES-128 must carry one.
			Security.Tests.Crypto003PublicKey.SeededRandom.Ensure();
			// Built from algorithm constants rather than encoded parameters, the object generates
			// its own salt and IV, so the seeded random generator must exist first.
			TElPKCS5PBE Pbe = new TElPKCS5PBE(SBConstants.__Global.SB_ALGORITHM_CNT_AES128, SBConstants.__Global.SB_ALGORITHM_DGST_SHA1);
			// ReadSequence unwraps the outer PBES2-params; the next sequence is the key derivation
			// function and is skipped.
			AsnReader Params = new AsnReader(Pbe.EncryptionAlgorithmParams, AsnEncodingRules.DER).ReadSequence();
			Params.ReadSequence();
			AsnReader Scheme = Params.ReadSequence();
			Assert.Equal("2.16.840.1.101.3.4.1.2", Scheme.ReadObjectIdentifier());
			// AES-CBC uses a 16-byte block, so any other IV length here would make the parameters
			// unusable for AES-128.
			Assert.Equal(16, Scheme.ReadOctetString().Length);
		}
		[Fact]
		public void TimestampedData_TimestampAndCRL_WritesTheCRLAsOneElement()
		{
			// TimeStampAndCRL is SEQUENCE { timestamp, crl }: the CRL follows the timestamp as it is.
			byte[] Timestamp = { 0x30, 0x03, 0x02, 0x01, 0x01 };
			byte[] Crl = { 0x30, 0x03, 0x02, 0x01, 0x02 };
			TElPKCS7TimestampedData Data = new TElPKCS7TimestampedData();
			// AddTimestamp returns the index of the new entry, which the indexer turns into the
			// entry itself.
			TElPKCS7TimestampAndCRL Ts = Data[Data.AddTimestamp()];
			Ts.EncodedTimestamp = Timestamp;
			Ts.EncodedCRL = Crl;
			AsnReader Entry = new AsnReader(Data.WriteTimestampAndCRL(Ts), AsnEncodingRules.DER).ReadSequence();
			// The first element is the timestamp; it is skipped so the next read is the CRL.
			Entry.ReadEncodedValue();
			// The CRL must come back byte for byte as one encoded value, neither wrapped in
			// another tag nor split into its parts.
			Assert.Equal(Crl, Entry.ReadEncodedValue().ToArray());
			Assert.False(Entry.HasData);
		}
		[Fact]
		public void PKCS7_Load_IsRefusedWithoutLicence()
		{
			// (TElPKCS12Message's constructor seeds from the Windows Runtime, so PKCS#12 can't be built here.)
			TElPKCS7Message Message = new TElPKCS7Message();
			// An empty SEQUENCE is enough input, because the licence error is expected before any
			// parsing.
			Assert.Throws<EElLicenseError>(() => Message.LoadFromBuffer(new byte[] { 0x30, 0x00 }));
		}

		[Fact]
		public void SignedData_SavedMessage_ReadsBackInBouncyCastle()
		{
			byte[] Sha256 = { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01 };
			byte[] RsaEncryption = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };
			byte[] CommonName = { 0x55, 0x04, 0x03 };
			byte[] ContentTypeAttr = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x03 };
			// Unlike the other arrays this one carries its own tag and length, since it is added
			// as a complete attribute value.
			byte[] DataOidValue = { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01 };
			TElPKCS7Message Message = new TElPKCS7Message();
			Message.ContentType = TSBPKCS7ContentType.ctSignedData;
			Message.SignedData.Version = 1;
			Message.SignedData.Content = Encoding.ASCII.GetBytes("signed content");
			TElPKCS7Signer Signer = Message.SignedData[Message.SignedData.AddSigner()];
			Signer.Version = 1;
			// 0x0C is the ASN.1 tag for UTF8String, the string type the name value is written
			// with.
			Signer.Issuer.Issuer.Add(CommonName, Encoding.ASCII.GetBytes("Test CA"), 0x0C);
			// Bytes 0x01 0x23 make the serial 0x123, which BouncyCastle must read back as that
			// integer.
			Signer.Issuer.SerialNumber = new byte[] { 0x01, 0x23 };
			Signer.DigestAlgorithm = Sha256;
			Signer.DigestEncryptionAlgorithm = RsaEncryption;
			// A placeholder signature: BouncyCastle only parses it here and never verifies it.
			Signer.EncryptedDigest = new byte[] { 1, 2, 3, 4 };
			// The attribute count is set first so that index 0 exists before its type and value
			// are assigned.
			Signer.AuthenticatedAttributes.Count = 1;
			Signer.AuthenticatedAttributes[0] = ContentTypeAttr;
			Signer.AuthenticatedAttributes.get_Values(0).Add(DataOidValue);
			byte[] Buffer = null;
			int Size = 0;
			// The first call, with a null buffer, only reports the needed size in Size.
			Message.SaveToBuffer(ref Buffer, ref Size);
			Buffer = new byte[Size];
			Assert.True(Message.SaveToBuffer(ref Buffer, ref Size));

			// Size can be smaller than the buffer, so only the written prefix is parsed.
			CmsSignedData Cms = new CmsSignedData(Buffer[..Size]);
			MemoryStream Content = new MemoryStream();
			Cms.SignedContent.Write(Content);
			Assert.Equal("signed content", Encoding.ASCII.GetString(Content.ToArray()));
			SignerInformation Info = Assert.Single(Cms.GetSignerInfos().GetSigners());
			Assert.Equal("CN=Test CA", Info.SignerID.Issuer.ToString());
			Assert.Equal(0x123, Info.SignerID.SerialNumber.IntValue);
			Assert.Equal("2.16.840.1.101.3.4.2.1", Info.DigestAlgOid);
			Assert.Equal("1.2.840.113549.1.1.1", Info.EncryptionAlgOid);
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, Info.GetSignature());
			Assert.Equal("1.2.840.113549.1.7.1", Info.SignedAttributes[Org.BouncyCastle.Asn1.Cms.CmsAttributes.ContentType].AttrValues[0].ToString());
			// Recalculate writes the signer and reads it back: its encoding is the SignerInfo above.
			Signer.Recalculate();
			// BouncyCastle's DER re-encoding of the parsed signer must equal the library's own
			// signer encoding.
			Assert.Equal(Info.ToSignerInfo().GetEncoded("DER"), Signer.EncodedValue);
		}
		/// <summary>
		/// Writes a keystore holding a single trusted-certificate entry under the alias the tests
		/// expect.
		/// </summary>
		private static byte[] JksFromBouncyCastle(byte[] Certificate, string Password)
		{
			Org.BouncyCastle.Security.JksStore Store = new Org.BouncyCastle.Security.JksStore();
			Store.SetCertificateEntry("trusted ca", new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(Certificate));
			MemoryStream Out = new MemoryStream();
			Store.Save(Out, Password.ToCharArray());
			return Out.ToArray();
		}

		/// <summary>
		/// A new P-256 key is made on each call, and the certificate is valid from one day back to
		/// one day ahead so it is current while the tests run.
		/// </summary>
		private static byte[] SelfSignedCertificate()
		{
			using (System.Security.Cryptography.ECDsa Key = System.Security.Cryptography.ECDsa.Create(System.Security.Cryptography.ECCurve.NamedCurves.nistP256))
				return new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=Trusted CA", Key, System.Security.Cryptography.HashAlgorithmName.SHA256)
					.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)).RawData;
		}

		[Fact]
		public void JKS_Load_ReadsAKeyStoreWrittenByBouncyCastle()
		{
			byte[] Certificate = SelfSignedCertificate();
			byte[] Store = JksFromBouncyCastle(Certificate, "changeit");

			SBJKS.TElJKS Jks = new SBJKS.TElJKS();
			// With this set to false a checksum mismatch is returned as an error rather than
			// passed over.
			Jks.IgnoreBadStorageSignature = false;
			int Pos = 0;
			Assert.Equal(0, Jks.LoadFromBuffer(Store, Store.Length, ref Pos, "changeit"));
			// Pos must stop at the end, showing that the whole store, trailing checksum included,
			// was consumed.
			Assert.Equal(Store.Length, Pos);
			Assert.Equal(1, Jks.Entries_Count);
			Assert.Equal("trusted ca", Jks.GetAlias(0));
			Assert.False(Jks.get_IsPrivateKey(0));
			Assert.Equal(Certificate, Jks.GetTrustedCertificate(0).CertificateBinary);

			// The checksum covers the password: with another one the store is refused.
			Pos = 0;
			// The same bytes with another password must fail the checksum and return
			// E_JKS_SIGNATURE instead of loading.
			Assert.Equal(SBJKS.__Global.E_JKS_SIGNATURE, Jks.LoadFromBuffer(Store, Store.Length, ref Pos, "wrong"));
		}
		[Fact]
		public void JKS_Save_WritesAKeyStoreBouncyCastleReads()
		{
			byte[] Certificate = SelfSignedCertificate();
			SBX509.TElX509Certificate Cert = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)null);
			Cert.LoadFromBuffer(Certificate, 0, Certificate.Length);
			SBJKS.TElJKS Jks = new SBJKS.TElJKS();
			// The return value minus one is used as the index of the entry just added.
			Jks.SetAlias(Jks.AddTrustedCertificate(Cert) - 1, "trusted ca");
			int Size = Jks.GetSaveBufferSize();
			byte[] Store = new byte[Size];
			int Pos = 0;
			// Pos ends at the number of bytes written, which can be less than the size asked for,
			// so only Pos bytes are handed to BouncyCastle.
			Assert.Equal(0, Jks.SaveToBuffer(ref Store, Size, ref Pos, "changeit"));

			Org.BouncyCastle.Security.JksStore Read = new Org.BouncyCastle.Security.JksStore();
			Read.Load(new MemoryStream(Store, 0, Pos), "changeit".ToCharArray());
			Assert.True(Read.IsCertificateEntry("trusted ca"));
			Assert.Equal(Certificate, Read.GetCertificate("trusted ca").GetEncoded());
		}
		[Fact]
		public void JKS_CertificateReadFromStream_IsHashedOnce()
		{
			// A certificate record as the store holds it: type "X.509", length, DER bytes.
			byte[] Certificate = SelfSignedCertificate();
			// The 11 header bytes are a two-byte big-endian type-name length, the five characters
			// of the type name, and a four-byte big-endian certificate length.
			byte[] Record = new byte[11 + Certificate.Length];
			Record[1] = 5;
			Encoding.ASCII.GetBytes("X.509").CopyTo(Record, 2);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(Record.AsSpan(7), Certificate.Length);
			Certificate.CopyTo(Record, 11);
			SBJKS.TElJKS Jks = new SBJKS.TElJKS();
			// FSha is the running SHA-1 the store keeps over what it reads; it is reset to a fresh
			// context so the digest covers only this record.
			System.Reflection.FieldInfo Sha = typeof(SBJKS.TElJKS).GetField("FSha", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			SBSHA.__Global.InitializeSHA1(out SBSHA.TSHA1Context Context);
			Sha.SetValue(Jks, Context);
			object[] Args = { new MemoryStream(Record), new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)null) };
			// LoadCertFromStream is private, so it is called through reflection; a result of 0
			// means the certificate loaded.
			Assert.Equal(0, typeof(SBJKS.TElJKS).GetMethod("LoadCertFromStream", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Jks, Args));
			Assert.Equal(Certificate, ((SBX509.TElX509Certificate)Args[1]).CertificateBinary);
			Context = (SBSHA.TSHA1Context)Sha.GetValue(Jks);
			// The digest equals SHA-1 over the record exactly once, so feeding any byte to FSha
			// twice, or skipping one, makes this fail.
			Assert.Equal(System.Security.Cryptography.SHA1.HashData(Record), SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.FinalizeSHA1(ref Context)));
		}
		[Fact]
		public void EnvelopedData_SavedMessage_ReadsBackInBouncyCastle()
		{
			byte[] RsaEncryption = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };
			byte[] Aes128Cbc = { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x02 };
			byte[] Data = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01 };
			// A DER OCTET STRING of 16 zero bytes: tag 0x04, length 16, then the content, passed
			// as the algorithm parameters.
			byte[] IvParams = new byte[18];
			IvParams[0] = 0x04;
			IvParams[1] = 16;
			TElPKCS7Message Message = new TElPKCS7Message();
			Message.ContentType = TSBPKCS7ContentType.ctEnvelopedData;
			Message.EnvelopedData.Version = 0;
			TElPKCS7Recipient Recipient = Message.EnvelopedData[Message.EnvelopedData.AddRecipient()];
			Recipient.Version = 0;
			Recipient.Issuer.Issuer.Add(new byte[] { 0x55, 0x04, 0x03 }, Encoding.ASCII.GetBytes("Test CA"), 0x0C);
			Recipient.Issuer.SerialNumber = new byte[] { 0x05 };
			Recipient.KeyEncryptionAlgorithm = RsaEncryption;
			Recipient.EncryptedKey = new byte[] { 9, 8, 7 };
			Message.EnvelopedData.EncryptedContent.ContentType = Data;
			Message.EnvelopedData.EncryptedContent.ContentEncryptionAlgorithm = Aes128Cbc;
			Message.EnvelopedData.EncryptedContent.ContentEncryptionAlgorithmParams = IvParams;
			// One 16-byte block of placeholder ciphertext: BouncyCastle only parses it and never
			// decrypts.
			Message.EnvelopedData.EncryptedContent.EncryptedContent = new byte[16];
			byte[] Buffer = null;
			int Size = 0;
			Message.SaveToBuffer(ref Buffer, ref Size);
			Buffer = new byte[Size];
			Assert.True(Message.SaveToBuffer(ref Buffer, ref Size));

			CmsEnvelopedData Cms = new CmsEnvelopedData(Buffer[..Size]);
			// The content algorithm read back must be the one set on EncryptedContent, not the key
			// transport algorithm.
			Assert.Equal("2.16.840.1.101.3.4.1.2", Cms.EncryptionAlgOid);
			RecipientInformation Info = Assert.Single(Cms.GetRecipientInfos().GetRecipients());
			Assert.Equal("CN=Test CA", Info.RecipientID.Issuer.ToString());
			Assert.Equal(5, Info.RecipientID.SerialNumber.IntValue);
			Assert.Equal("1.2.840.113549.1.1.1", Info.KeyEncryptionAlgOid);
		}
		[Fact]
		public void TSP_ValidateImprint_MatchesAlgorithmAndHash()
		{
			byte[] Hash = System.Security.Cryptography.SHA256.HashData(Encoding.ASCII.GetBytes("timestamped"));
			AsnWriter W = new AsnWriter(AsnEncodingRules.DER);
			// A MessageImprint is SEQUENCE { AlgorithmIdentifier, hashedMessage }.
			using (W.PushSequence())
			{
				using (W.PushSequence())
				{
					W.WriteObjectIdentifier("2.16.840.1.101.3.4.2.1");
					W.WriteNull();
				}
				W.WriteOctetString(Hash);
			}
			byte[] Imprint = W.Encode();
			SBTSPCommon.TElTSPClass Tsp = new SBTSPCommon.TElTSPClass();
			Assert.True(Tsp.ValidateImprint(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, Hash, Imprint));
			// Same hash but a different algorithm must be refused, so the algorithm is compared
			// and not only the bytes.
			Assert.False(Tsp.ValidateImprint(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, Hash, Imprint));
			// Flipping one bit of the hash must also be refused with the matching algorithm.
			Hash[0] ^= 1;
			Assert.False(Tsp.ValidateImprint(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, Hash, Imprint));
		}
	}
}
