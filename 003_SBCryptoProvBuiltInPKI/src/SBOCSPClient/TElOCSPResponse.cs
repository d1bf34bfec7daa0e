using System;
using SBUtils;
using SBASN1Tree;
using SBX509;
using SBCustomCertStorage;

namespace SBOCSPClient
{
	/// <summary>
	/// One SingleResponse of a basic OCSP response (RFC 6960): the CertID it answers for
	/// (hash algorithm, issuer name and key hashes, serial number), the certificate status and
	/// the thisUpdate / nextUpdate times. Dates that are absent hold OLE date zero.
	/// </summary>
	public class TElOCSPSingleResponse : TSBDisposableBase
	{
		protected internal int FHashAlgorithm;
		protected internal byte[] FIssuerNameHash;
		protected internal byte[] FIssuerKeyHash;
		protected internal byte[] FSerialNumber;
		protected internal TSBCertificateStatus FCertStatus;
		protected internal DateTime FRevocationTime;
		protected internal DateTime FThisUpdate;
		protected internal DateTime FNextUpdate;

		public TElOCSPSingleResponse() : base()
		{
			FCertStatus = TSBCertificateStatus.csUnknown;
			FRevocationTime = SBUtils.__Global.DateTimeFromOADate(0.0);
			FThisUpdate = SBUtils.__Global.DateTimeFromOADate(0.0);
			FNextUpdate = SBUtils.__Global.DateTimeFromOADate(0.0);
		}

		/// <summary>
		/// Reads SEQUENCE { CertID, CertStatus, thisUpdate, [0] nextUpdate OPTIONAL, [1] extensions OPTIONAL };
		/// false on any shape mismatch.
		/// </summary>
		protected internal bool LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag CertID, AlgID, Seq;
			TElASN1CustomTag Temp;
			if (Tag == null || !Tag.CheckType(0x30, true) || Tag.Count < 3)
				return false;
			CertID = Tag.GetField(0) as TElASN1ConstrainedTag;
			if (CertID == null || !CertID.CheckType(0x30, true) || CertID.Count != 4 ||
				!CertID.GetField(0).CheckType(0x30, true) || !CertID.GetField(1).CheckType(0x04, false) ||
				!CertID.GetField(2).CheckType(0x04, false) || !CertID.GetField(3).CheckType(0x02, false))
				return false;
			AlgID = CertID.GetField(0) as TElASN1ConstrainedTag;
			if (AlgID.Count < 1 || !AlgID.GetField(0).CheckType(0x06, false))
				return false;
			FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID((AlgID.GetField(0) as TElASN1SimpleTag).Content);
			FIssuerNameHash = SBUtils.__Global.CloneBuffer((CertID.GetField(1) as TElASN1SimpleTag).Content);
			FIssuerKeyHash = SBUtils.__Global.CloneBuffer((CertID.GetField(2) as TElASN1SimpleTag).Content);
			FSerialNumber = SBUtils.__Global.CloneBuffer((CertID.GetField(3) as TElASN1SimpleTag).Content);

			// certStatus: good [0] IMPLICIT NULL, revoked [1] IMPLICIT RevokedInfo, unknown [2] IMPLICIT NULL
			Temp = Tag.GetField(1);
			switch (Temp.TagId)
			{
				case 0x80:
					FCertStatus = TSBCertificateStatus.csGood;
					break;
				case 0xa1:
					FCertStatus = TSBCertificateStatus.csRevoked;
					Seq = Temp as TElASN1ConstrainedTag;
					if (Seq.Count < 1 || !Seq.GetField(0).CheckType(0x18, false))
						return false;
					FRevocationTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes((Seq.GetField(0) as TElASN1SimpleTag).Content));
					break;
				case 0x82:
					FCertStatus = TSBCertificateStatus.csUnknown;
					break;
				default:
					return false;
			}

			if (!Tag.GetField(2).CheckType(0x18, false))
				return false;
			FThisUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes((Tag.GetField(2) as TElASN1SimpleTag).Content));
			if (Tag.Count > 3 && Tag.GetField(3).CheckType(0xa0, true))
			{
				Seq = Tag.GetField(3) as TElASN1ConstrainedTag;
				if (Seq.Count != 1 || !Seq.GetField(0).CheckType(0x18, false))
					return false;
				FNextUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes((Seq.GetField(0) as TElASN1SimpleTag).Content));
			}
			return true;
		}

		/// <summary>
		/// True when this response is about Certificate issued by Issuer: the serial numbers agree and
		/// the issuer name and key hashes, computed with this response's hash algorithm, are the ones it holds.
		/// </summary>
		protected internal bool IsAbout(TElX509Certificate Certificate, TElX509Certificate Issuer)
		{
			byte[] NameHash = null, KeyHash = null;
			if (Certificate == null || !SBX509.__Global.SerialNumberCorresponds(Certificate, FSerialNumber))
				return false;
			SBOCSPClient.__Global.GetOCSPCertID(Certificate, Issuer, FHashAlgorithm, ref NameHash, ref KeyHash);
			if (!SBUtils.__Global.CompareContent(NameHash, FIssuerNameHash))
				return false;
			// Without the issuer certificate the key hash cannot be computed; the name hash decides.
			return Issuer == null || SBUtils.__Global.CompareContent(KeyHash, FIssuerKeyHash);
		}

		public TSBCertificateStatus CertStatus
		{
			get { return FCertStatus; }
		}

		public DateTime RevocationTime
		{
			get { return FRevocationTime; }
		}

		public DateTime ThisUpdate
		{
			get { return FThisUpdate; }
		}

		public DateTime NextUpdate
		{
			get { return FNextUpdate; }
		}
	}

	/// <summary>
	/// An OCSP response (RFC 6960) as a validator keeps it: Load reads the OCSPResponse DER and its
	/// BasicOCSPResponse (responder ID, producedAt, the single responses, the signature and the
	/// certificates sent with it); Validate checks the signature with the signer's key.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOCSPResponse : TSBDisposableBase
	{
		private const int SB_OCSP_ERROR_INVALID_PARAMETERS = 79873;
		private const int SB_OCSP_ERROR_INVALID_RESP_SIGNATURE = 79879;

		protected internal byte[] FData;
		protected internal byte[] FTBSResponseData;
		protected internal byte[] FSignature;
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FSignatureAlgorithm;
		protected internal SBRDN.TElRelativeDistinguishedName FResponderName;
		protected internal byte[] FResponderKeyHash;
		protected internal DateTime FProducedAt;
		protected internal SBUtils.ArrayList FResponses;
		protected internal TElMemoryCertStorage FCertificates;

		public TElOCSPResponse() : base()
		{
			FResponderName = new SBRDN.TElRelativeDistinguishedName();
			FResponses = new SBUtils.ArrayList();
			FCertificates = new TElMemoryCertStorage((SBUtils.Component)null);
			FProducedAt = SBUtils.__Global.DateTimeFromOADate(0.0);
		}

		public override void Destroy()
		{
			Clear();
			SBUtils.__Global.FreeAndNil(ref FResponses);
			SBUtils.__Global.FreeAndNil(ref FCertificates);
			SBUtils.__Global.FreeAndNil(ref FResponderName);
			base.Destroy();
		}

		protected void Clear()
		{
			for (int I = 0; I < FResponses.Count; I++)
				(FResponses[I] as TElOCSPSingleResponse).Free();
			FResponses.Clear();
			FCertificates.Clear();
			FResponderName.Clear();
			if (FSignatureAlgorithm != null)
				SBUtils.__Global.FreeAndNil(ref FSignatureAlgorithm);
			FData = SBUtils.__Global.EmptyBuffer();
			FTBSResponseData = SBUtils.__Global.EmptyBuffer();
			FSignature = SBUtils.__Global.EmptyBuffer();
			FResponderKeyHash = SBUtils.__Global.EmptyBuffer();
			FProducedAt = SBUtils.__Global.DateTimeFromOADate(0.0);
		}

		private static byte[] SaveTag(TElASN1CustomTag Tag)
		{
			byte[] Result = null;
			int Size = 0;
			Tag.SaveToBuffer(ref Result, ref Size);
			SBUtils.__Global.SetLength(ref Result, Size);
			Tag.SaveToBuffer(ref Result, ref Size);
			SBUtils.__Global.SetLength(ref Result, Size);
			return Result;
		}

		/// <summary>
		/// Reads an OCSPResponse (DER) whose responseBytes hold a basic response. Raises
		/// ESecureBlackboxError on anything else; the object is then left empty.
		/// </summary>
		public void Load(byte[] Buffer, int Offset, int Size)
		{
			TElASN1ConstrainedTag Tag, Basic;
			TElASN1ConstrainedTag Seq, Bytes;
			Clear();
			Tag = new TElASN1ConstrainedTag();
			try
			{
				// OCSPResponse ::= SEQUENCE { responseStatus ENUMERATED, responseBytes [0] EXPLICIT ResponseBytes }
				if (!Tag.LoadFromBuffer(Buffer, Offset, Size) || Tag.Count < 1 || !Tag.GetField(0).CheckType(0x30, true))
					throw new ESecureBlackboxError(SBOCSPClient.__Global.SInvalidOCSPResponse);
				Seq = Tag.GetField(0) as TElASN1ConstrainedTag;
				if (Seq.Count < 2 || !Seq.GetField(0).CheckType(0x0a, false) || !Seq.GetField(1).CheckType(0xa0, true))
					throw new ESecureBlackboxError(SBOCSPClient.__Global.SInvalidOCSPResponse);
				Bytes = Seq.GetField(1) as TElASN1ConstrainedTag;
				// ResponseBytes ::= SEQUENCE { responseType OBJECT IDENTIFIER, response OCTET STRING }
				if (Bytes.Count != 1 || !Bytes.GetField(0).CheckType(0x30, true))
					throw new ESecureBlackboxError(SBOCSPClient.__Global.SInvalidOCSPResponse);
				Bytes = Bytes.GetField(0) as TElASN1ConstrainedTag;
				if (Bytes.Count != 2 || !Bytes.GetField(0).CheckType(0x06, false) || !Bytes.GetField(1).CheckType(0x04, false) ||
					!SBUtils.__Global.CompareContent((Bytes.GetField(0) as TElASN1SimpleTag).Content, SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE))
					throw new ESecureBlackboxError(SBOCSPClient.__Global.SInvalidOCSPResponse);
				Basic = new TElASN1ConstrainedTag();
				try
				{
					if (!Basic.LoadFromBuffer((Bytes.GetField(1) as TElASN1SimpleTag).Content) || Basic.Count < 1 || !LoadBasicResponse(Basic.GetField(0) as TElASN1ConstrainedTag))
						throw new ESecureBlackboxError(SBOCSPClient.__Global.SInvalidOCSPResponse);
				}
				finally
				{
					Basic.Dispose();
				}
				FData = SBUtils.__Global.CloneBuffer(Buffer, Offset, Size);
			}
			catch (Exception)
			{
				Clear();
				throw;
			}
			finally
			{
				Tag.Dispose();
			}
		}

		/// <summary>
		/// BasicOCSPResponse ::= SEQUENCE { tbsResponseData, signatureAlgorithm, signature BIT STRING,
		/// certs [0] EXPLICIT SEQUENCE OF Certificate OPTIONAL }
		/// </summary>
		private bool LoadBasicResponse(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag TBS, Seq, Certs;
			TElASN1SimpleTag Sig;
			TElX509Certificate Cert;
			int State;
			if (Tag == null || !Tag.CheckType(0x30, true) || Tag.Count < 3 || !Tag.GetField(0).CheckType(0x30, true) ||
				!Tag.GetField(1).CheckType(0x30, true) || !Tag.GetField(2).CheckType(0x03, false))
				return false;
			TBS = Tag.GetField(0) as TElASN1ConstrainedTag;
			FTBSResponseData = SaveTag(TBS);
			try
			{
				FSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(Tag.GetField(1) as TElASN1ConstrainedTag);
			}
			catch (Exception)
			{
				throw new ESecureBlackboxError(SBOCSPClient.__Global.SUnsupportedSignatureAlgorithm);
			}
			// The BIT STRING content starts with the count of unused bits.
			Sig = Tag.GetField(2) as TElASN1SimpleTag;
			if (Sig.Content == null || Sig.Content.Length < 1)
				return false;
			FSignature = SBUtils.__Global.CloneBuffer(Sig.Content, 1, Sig.Content.Length - 1);

			if (Tag.Count > 3 && Tag.GetField(3).CheckType(0xa0, true))
			{
				Certs = Tag.GetField(3) as TElASN1ConstrainedTag;
				if (Certs.Count != 1 || !Certs.GetField(0).CheckType(0x30, true))
					return false;
				Certs = Certs.GetField(0) as TElASN1ConstrainedTag;
				for (int I = 0; I < Certs.Count; I++)
				{
					Cert = new TElX509Certificate((TSBComponentBase)null);
					try
					{
						Cert.LoadFromBuffer(SaveTag(Certs.GetField(I)));
						FCertificates.Add(Cert, false);
					}
					finally
					{
						Cert.Dispose();
					}
				}
			}

			// ResponseData ::= SEQUENCE { version [0] EXPLICIT DEFAULT v1, responderID, producedAt,
			// responses SEQUENCE OF SingleResponse, responseExtensions [1] EXPLICIT OPTIONAL }
			State = 0;
			if (TBS.Count > State && TBS.GetField(State).CheckType(0xa0, true))
				State++;
			if (TBS.Count <= State + 2)
				return false;
			// responderID: byName [1] Name, byKey [2] KeyHash
			if (TBS.GetField(State).CheckType(0xa1, true))
			{
				Seq = TBS.GetField(State) as TElASN1ConstrainedTag;
				if (Seq.Count != 1 || !Seq.GetField(0).CheckType(0x30, true) || !FResponderName.LoadFromTag(Seq.GetField(0) as TElASN1ConstrainedTag, false))
					return false;
			}
			else if (TBS.GetField(State).CheckType(0xa2, true))
			{
				Seq = TBS.GetField(State) as TElASN1ConstrainedTag;
				if (Seq.Count != 1 || !Seq.GetField(0).CheckType(0x04, false))
					return false;
				FResponderKeyHash = SBUtils.__Global.CloneBuffer((Seq.GetField(0) as TElASN1SimpleTag).Content);
			}
			else
				return false;
			State++;
			if (!TBS.GetField(State).CheckType(0x18, false))
				return false;
			FProducedAt = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes((TBS.GetField(State) as TElASN1SimpleTag).Content));
			State++;
			if (!TBS.GetField(State).CheckType(0x30, true))
				return false;
			Seq = TBS.GetField(State) as TElASN1ConstrainedTag;
			for (int I = 0; I < Seq.Count; I++)
			{
				TElOCSPSingleResponse Single = new TElOCSPSingleResponse();
				if (!Single.LoadFromTag(Seq.GetField(I) as TElASN1ConstrainedTag))
				{
					Single.Free();
					throw new ESecureBlackboxError(SBOCSPClient.__Global.SInvalidSingleResponse);
				}
				FResponses.Add(Single);
			}
			return true;
		}

		/// <summary>Makes this response a copy of Source (loaded again from its encoding).</summary>
		public void Assign(TElOCSPResponse Source)
		{
			if (Source == null || Source.FData == null || Source.FData.Length == 0)
				Clear();
			else
				Load(Source.FData, 0, Source.FData.Length);
		}

		/// <summary>True when both hold the same encoded response.</summary>
		public bool EqualsTo(TElOCSPResponse OtherResponse)
		{
			return OtherResponse != null && SBUtils.__Global.CompareContent(FData, OtherResponse.FData);
		}

		/// <summary>
		/// The index of the single response about Certificate issued by Issuer, or -1.
		/// </summary>
		public int FindResponse(TElX509Certificate Certificate, TElX509Certificate Issuer)
		{
			for (int I = 0; I < FResponses.Count; I++)
				if ((FResponses[I] as TElOCSPSingleResponse).IsAbout(Certificate, Issuer))
					return I;
			return -1;
		}

		/// <summary>
		/// True when Certificate is the one the responder ID names: by subject name, or by the SHA-1
		/// hash of its public key.
		/// </summary>
		public bool IsSignerCertificate(TElX509Certificate Certificate)
		{
			if (Certificate == null)
				return false;
			if (FResponderKeyHash != null && FResponderKeyHash.Length > 0)
				return SBUtils.__Global.CompareContent(SBOCSPClient.__Global.publicKeyHash(Certificate), FResponderKeyHash);
			return FResponderName.Count > 0 && SBRDN.__Global.CompareRDN(Certificate.SubjectRDN, FResponderName);
		}

		/// <summary>The certificate sent with the response that the responder ID names, or null.</summary>
		public TElX509Certificate GetSignerCertificate()
		{
			for (int I = 0; I < FCertificates.Count; I++)
				if (IsSignerCertificate(FCertificates[I]))
					return FCertificates[I];
			return null;
		}

		/// <summary>
		/// Verifies the response signature over tbsResponseData with Signer's public key; 0 when it
		/// holds, otherwise an OCSP error code.
		/// </summary>
		public int Validate(TElX509Certificate Signer)
		{
			SBPublicKeyCrypto.TElPublicKeyCrypto PK = null;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory;
			if (Signer == null || FSignatureAlgorithm == null)
				return SB_OCSP_ERROR_INVALID_PARAMETERS;
			try
			{
				Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					PK = Factory.CreateInstance(FSignatureAlgorithm.Algorithm);
				}
				finally
				{
					Factory.Dispose();
				}
			}
			catch (Exception)
			{
			}
			// As the OCSP client does, a signature that no crypto object can check does not hold.
			if (PK == null)
				return SB_OCSP_ERROR_INVALID_RESP_SIGNATURE;
			try
			{
				if (PK is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
					(PK as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				try
				{
					if (Signer.KeyMaterial == null)
						return SB_OCSP_ERROR_INVALID_RESP_SIGNATURE;
					PK.LoadParameters(FSignatureAlgorithm);
					PK.KeyMaterial = Signer.KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial;
				}
				catch (Exception)
				{
					return SB_OCSP_ERROR_INVALID_PARAMETERS;
				}
				if (PK.VerifyDetached(FTBSResponseData, 0, FTBSResponseData.Length, FSignature, 0, FSignature.Length) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess)
					return 0;
				return SB_OCSP_ERROR_INVALID_RESP_SIGNATURE;
			}
			finally
			{
				PK.Dispose();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Responses")]
		public TElOCSPSingleResponse this[int Index]
		{
			get { return (Index >= 0 && Index < FResponses.Count) ? FResponses[Index] as TElOCSPSingleResponse : null; }
		}

		public TElCustomCertStorage Certificates
		{
			get { return FCertificates; }
		}

		public DateTime ProducedAt
		{
			get { return FProducedAt; }
		}
	}
}
