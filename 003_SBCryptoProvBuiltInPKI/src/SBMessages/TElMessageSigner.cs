using System;
using SBUtils;
using SBX509;
using SBPKCS7;
using SBPKCS7Utils;
using SBCustomCertStorage;

namespace SBMessages
{
	/// <summary>
	/// Signs data into a PKCS#7 / CMS SignedData message (RFC 5652): one SignerInfo for every
	/// certificate of CertStorage that holds a private key, over the digest of the content under
	/// HashAlgorithm, or over the signed attributes when there are any. The content goes into the
	/// message unless the signature is detached.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElMessageSigner : TElMessageProcessor
	{
		private const int ErrorBufferTooSmall = 8196;
		private const int ErrorNoSigners = 8198;
		private const int ErrorUnsupportedAlgorithm = 8200;
		private const int ErrorSigningFailed = 8201;
		private const int ErrorHashUnsupported = 8212;

		private const byte ASN1_OCTETSTRING = 0x04;
		private const byte ASN1_OBJECT = 0x06;
		private const byte ASN1_UTCTIME = 0x17;
		private const byte ASN1_GENERALIZEDTIME = 0x18;

		private static readonly byte[] OID_CONTENT_TYPE = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x03 }; // 1.2.840.113549.1.9.3

		private TElCustomCertStorage FCertStorage;
		private int FHashAlgorithm;
		private DateTime FSigningTime;
		private short FSigningOptions;
		private TElPKCS7Attributes FAuthenticatedAttributes;
		private bool FIncludeCertificates;
		private bool FUseUndefSize;

		public TElMessageSigner(SBUtils.Component AOwner) : base(AOwner)
		{
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			FSigningTime = SBUtils.__Global.DateTimeFromOADate(0.0);
			FAuthenticatedAttributes = new TElPKCS7Attributes();
			FIncludeCertificates = true;
			FUseUndefSize = true;
		}

		public TElMessageSigner() : this((SBUtils.Component)null)
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.FreeAndNil(ref FAuthenticatedAttributes);
			// CertStorage belongs to the caller.
			FCertStorage = null;
			base.Destroy();
		}

		private static void AddAttribute(TElPKCS7Attributes Attributes, byte[] OID, byte[] Value)
		{
			int Index = Attributes.Count;
			Attributes.Count = Index + 1;
			Attributes[Index] = OID;
			Attributes.get_Values(Index).Add(Value);
		}

		/// <summary>
		/// The signed attributes of one signer: the ones set by the caller, a signing-time attribute
		/// when SigningTime is set and none is given, and, as soon as there is any, the content-type
		/// and message-digest attributes CMS requires with them.
		/// </summary>
		protected void FillAuthenticatedAttributes(TElPKCS7Attributes Attributes, byte[] Digest)
		{
			FAuthenticatedAttributes.Copy(Attributes);
			if (!SBUtils.__Global.IsEmptyDateTime(FSigningTime) && Attributes.FindAttribute(SBConstants.__Global.SB_OID_SIGNING_TIME) < 0)
			{
				// Dates from 1950 to 2049 are written as UTCTime, others as GeneralizedTime (RFC 5652, 11.3).
				if (FSigningTime >= new DateTime(2050, 1, 1) || FSigningTime < new DateTime(1950, 1, 1))
					AddAttribute(Attributes, SBConstants.__Global.SB_OID_SIGNING_TIME, SBASN1Tree.__Global.FormatAttributeValue(ASN1_GENERALIZEDTIME, SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(FSigningTime))));
				else
					AddAttribute(Attributes, SBConstants.__Global.SB_OID_SIGNING_TIME, SBASN1Tree.__Global.FormatAttributeValue(ASN1_UTCTIME, SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToUTCTime(FSigningTime, false))));
			}
			if (Attributes.Count == 0)
				return;
			if (Attributes.FindAttribute(OID_CONTENT_TYPE) < 0)
				AddAttribute(Attributes, OID_CONTENT_TYPE, SBASN1Tree.__Global.FormatAttributeValue(ASN1_OBJECT, SBPKCS7.__Global.SB_OID_PKCS7_DATA));
			if (Attributes.FindAttribute(SBConstants.__Global.SB_OID_MESSAGE_DIGEST) < 0)
				AddAttribute(Attributes, SBConstants.__Global.SB_OID_MESSAGE_DIGEST, SBASN1Tree.__Global.FormatAttributeValue(ASN1_OCTETSTRING, Digest));
		}

		/// <summary>
		/// Signs Digest, a hash computed beforehand, with the DSA or EC key of Certificate. Returns
		/// false on any exception.
		/// </summary>
		protected bool SignWithPublicKeyCrypto(TElX509Certificate Certificate, byte[] Digest, ref byte[] EncryptedDigest)
		{
			SBPublicKeyCrypto.TElPublicKeyCrypto Crypto = null;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory;
			int Size;
			bool Result = false;
			try
			{
				Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(FCryptoProviderManager, null);
				try
				{
					Crypto = Factory.CreateInstance(Certificate.PublicKeyAlgorithm);
				}
				finally
				{
					SBUtils.__Global.FreeAndNil(ref Factory);
				}
				if (Crypto == null)
					return Result;
				try
				{
					Crypto.KeyMaterial = Certificate.KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial;
					Crypto.HashAlgorithm = FHashAlgorithm;
					Crypto.InputIsHash = true;
					Size = 0;
					Crypto.SignDetached(Digest, 0, (Digest == null ? 0 : Digest.Length), ref EncryptedDigest, 0, ref Size);
					SBUtils.__Global.SetLength(ref EncryptedDigest, Size);
					Crypto.SignDetached(Digest, 0, (Digest == null ? 0 : Digest.Length), ref EncryptedDigest, 0, ref Size);
					SBUtils.__Global.SetLength(ref EncryptedDigest, Size);
					Result = Size > 0;
				}
				finally
				{
					SBUtils.__Global.FreeAndNil(ref Crypto);
				}
			}
			catch (Exception E)
			{
				FErrorInfo = E.Message;
			}
			return Result;
		}

		/// <summary>
		/// Fills one SignerInfo for Certificate: issuer and serial number, digest algorithm, signed
		/// attributes and the signature. Returns 0 or an error code.
		/// </summary>
		protected int FillSigner(TElPKCS7Signer Signer, TElX509Certificate Certificate, byte[] Digest)
		{
			byte[] ToSign;
			byte[] EncryptedDigest = null;
			byte[] HashOID = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			Signer.Version = 1;
			Signer.Issuer.Issuer.Assign(Certificate.IssuerRDN);
			Signer.Issuer.SerialNumber = Certificate.SerialNumber;
			Signer.DigestAlgorithm = HashOID;
			Signer.DigestAlgorithmParams = SBUtils.__Global.EmptyBuffer();
			FillAuthenticatedAttributes(Signer.AuthenticatedAttributes, Digest);
			// With signed attributes the signature covers their DER SET encoding, not the content.
			if (Signer.AuthenticatedAttributes.Count > 0)
			{
				Signer.RecalculateAuthenticatedAttributes(true);
				byte[] Plain = Signer.AuthenticatedAttributesPlain;
				ToSign = CalculateDigest(Plain, 0, (Plain == null ? 0 : Plain.Length), FHashAlgorithm);
			}
			else
				ToSign = Digest;
			if (Certificate.PublicKeyAlgorithm == SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION)
			{
				Signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAENCRYPTION;
				if (!SignRSA(Certificate, ToSign, HashOID, ref EncryptedDigest))
					return ErrorSigningFailed;
			}
			else if (Certificate.PublicKeyAlgorithm == SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA ||
				Certificate.PublicKeyAlgorithm == SBConstants.__Global.SB_CERT_ALGORITHM_EC)
			{
				Signer.DigestEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(Certificate.PublicKeyAlgorithm);
				if (!SignWithPublicKeyCrypto(Certificate, ToSign, ref EncryptedDigest))
					return ErrorSigningFailed;
			}
			else
				return ErrorUnsupportedAlgorithm;
			Signer.DigestEncryptionAlgorithmParams = SBUtils.__Global.EmptyBuffer();
			Signer.EncryptedDigest = EncryptedDigest;
			return 0;
		}

		/// <summary>
		/// Signs InBuffer. Returns 0 on success or an error code; with a too small OutBuffer the
		/// result is ErrorBufferTooSmall and OutSize holds the size needed.
		/// </summary>
		public virtual int Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached = false)
		{
			TElPKCS7Message Msg;
			TElPKCS7SignedData Data;
			TElX509Certificate Cert;
			byte[] Digest;
			int Index, Code, Signers;
			int Result;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.GetVersion() != 0 || SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName())
				__Global.TickCounter();
			FErrorInfo = "";
			if (FCertStorage == null || FCertStorage.Count == 0)
				return ErrorNoSigners;
			Digest = CalculateDigest(InBuffer, 0, (InBuffer == null ? 0 : InBuffer.Length), FHashAlgorithm);
			if (Digest == null || Digest.Length == 0)
				return ErrorHashUnsupported;
			Msg = new TElPKCS7Message();
			try
			{
				Msg.UseUndefSize = FUseUndefSize;
				Msg.ContentType = TSBPKCS7ContentType.ctSignedData;
				Data = Msg.SignedData;
				Data.Version = 1;
				Data.ContentType = SBPKCS7.__Global.SB_OID_PKCS7_DATA;
				if (!Detached)
					Data.Content = SBUtils.__Global.CloneBuffer(InBuffer);
				Signers = 0;
				Result = ErrorNoSigners;
				for (int I = 0; I < FCertStorage.Count; I++)
				{
					Cert = FCertStorage[I];
					if (FIncludeCertificates)
						Data.Certificates.Add(Cert, false);
					if (!Cert.PrivateKeyExists)
						continue;
					Index = Data.AddSigner();
					Code = FillSigner(Data[Index], Cert, Digest);
					// A certificate whose key cannot sign is dropped; the call fails only when no
					// signer is left.
					if (Code != 0)
					{
						Data.RemoveSigner(Index);
						Result = Code;
					}
					else
						Signers++;
				}
				if (Signers == 0)
					return Result;
				if (!Msg.SaveToBuffer(ref OutBuffer, ref OutSize))
					return ErrorBufferTooSmall;
				return 0;
			}
			finally
			{
				SBUtils.__Global.FreeAndNil(ref Msg);
			}
		}

		public TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		public DateTime SigningTime
		{
			get { return FSigningTime; }
			set { FSigningTime = value; }
		}

		public short SigningOptions
		{
			get { return FSigningOptions; }
			set { FSigningOptions = value; }
		}

		public TElPKCS7Attributes AuthenticatedAttributes
		{
			get { return FAuthenticatedAttributes; }
		}

		public bool IncludeCertificates
		{
			get { return FIncludeCertificates; }
			set { FIncludeCertificates = value; }
		}

		public bool UseUndefSize
		{
			get { return FUseUndefSize; }
			set { FUseUndefSize = value; }
		}
	}
}
