/*
 * Builds OCSP requests for the certificates in CertStorage and parses OCSP replies into
 * per-certificate status arrays. CreateRequest assembles the request from WriteRequestList,
 * WriteRequestorName and WriteExtensions, and signs it through DoSignRequest, GetSigningAlgorithm
 * and CalculateSignature when IncludeSignature is set. ProcessReply unwraps Base64 if needed,
 * parses the outer response and the basic response, then calls ParseResponseData to fill the
 * result arrays and ValidateResponseSignature to check the responder's signature. The result
 * arrays are indexed in the order of CertStorage and are reallocated on each ProcessReply, so
 * CertStorage should not be changed between ProcessReply and the indexed getters. The base
 * PerformRequest sends nothing, so subclasses override it and SupportsLocation to carry the
 * request.
 */
using System;
using SBConstants;
using static SBConstants.__Global;
using SBCustomCertStorage;
using SBX509;
using SBUtils;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBASN1Tree;
using SBASN1;
using SBPKCS7;
using SBRDN;
using SBStrUtils;
using SBSharedResource;
using SBTypes;
using SBEncoding;
using SBPEM;

namespace SBOCSPClient
{
	/// <summary>
	/// Subclasses provide SupportsLocation and override PerformRequest; this class holds the
	/// request encoding, the reply parsing and the per-certificate results.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	[PopulateAsyncMethods(true)]
	public abstract class TElOCSPClient : SBOCSPCommon.TElOCSPClass
	{
		#region Block 1: protected ...
		/// <summary>
		/// Certificates whose status is asked for; their order fixes the index used by every result
		/// array and getter.
		/// </summary>
		protected internal TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Searched by subject for each certificate's issuer when writing the request, and as a
		/// second place to find the responder certificate when parsing the reply.
		/// </summary>
		protected internal TElCustomCertStorage FIssuerCertStorage;
		/// <summary>
		/// Certificates used to sign the request; only the first one with a private key signs.
		/// </summary>
		protected internal TElCustomCertStorage FSigningCertStorage;
		/// <summary>
		/// Owned by this object: created in the constructor, freed in Destroy, and cleared then
		/// refilled with the reply's embedded certificates by ProcessReply.
		/// </summary>
		protected internal TElCustomCertStorage FReplyCertificates;
		protected internal DateTime FReplyProducedAt;
		/// <summary>
		/// Parallel result arrays sized to CertStorage.Count by ProcessReply; a DateTime with zero
		/// ticks marks a time the reply did not give.
		/// </summary>
		protected internal DateTime[] FThisUpdate;
		protected internal DateTime[] FNextUpdate;
		protected internal DateTime[] FRevocationTime;
		protected internal int[] FRevocationReason;
		protected internal short[] FCertStatus;
		/// <summary>
		/// Sent as the nonce extension when non-empty; FReplyNonce receives the nonce extension
		/// value found in the reply.
		/// </summary>
		protected internal byte[] FNonce;
		protected internal byte[] FReplyNonce;
		/// <summary>
		/// Set when the responder identifies itself by name; FServerCertKeyHash is set when it
		/// identifies itself by key hash and emptied in the name case.
		/// </summary>
		protected internal TElRelativeDistinguishedName FServerName;
		protected internal byte[] FServerCertKeyHash;
		protected internal string? FURL;
		protected internal int FNesting;
		protected internal int FParseState;
		protected internal int FParseState2;
		protected internal int FParseCert;
		/// <summary>
		/// First byte of the reply's responseStatus; preset to the internal-error value before each
		/// parse.
		/// </summary>
		protected internal short FRespStatus;
		protected internal bool FIncludeSignature;
		protected internal TElOCSPResponse FResponse;
		/// <summary>
		/// Bit flags tested against SB_OCSP_OPT_USEVERSION and SB_OCSP_OPT_REQUEST_BASICRESPONSE.
		/// </summary>
		protected internal int FOptions;
		/// <summary>
		/// When not SB_ALGORITHM_UNKNOWN this value is used as-is by GetSigningAlgorithm instead of
		/// deriving one from the key type.
		/// </summary>
		protected internal int FSignatureAlgorithm;

		public abstract bool SupportsLocation(string? URI);

		/// <summary>
		/// Parses the DER tbsResponseData of a basic response and fills the result arrays; returns
		/// false on the first structural problem. SignCert receives the responder certificate,
		/// found first in Certificates and then in IssuerCertStorage, and keeps its incoming value
		/// when neither holds a match.
		/// </summary>
		protected bool ParseResponseData(byte[]? Data, TElCustomCertStorage Certificates, ref TElX509Certificate? SignCert)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			TElASN1ConstrainedTag Tag1;
			TElASN1ConstrainedTag Tag2;
			TElASN1ConstrainedTag Tag3;
			TElASN1ConstrainedTag CertID;
			TElASN1ConstrainedTag Seq;
			TElASN1SimpleTag SimpleTag;
			TElASN1CustomTag Temp;
			int I;
			int J;
			TElCertificateLookup Lookup;
			int State;
			int M;
			int ULCLCount;
			byte[]? Text1 = null, ExtValue = null, Text = null;
			bool Result = false;
			try
			{
				try
				{
					// Both a false return and an exception from the ASN.1 loader count as a
					// malformed buffer.
					if (!Tag.LoadFromBuffer(Data))
						return Result;
				}
				catch (Exception)
				{
					return Result;
				}

				if (Tag.Count == 0)
					return Result;
				Tag1 = Tag.GetField(0) as TElASN1ConstrainedTag;
				if (Tag1.Count < 1)
					return Result;
				// State is the index of the next expected field; it starts at 0 and advances only
				// past the version when that optional field is present.
				State = 0;
				// version
				if (Tag1.GetField(State).CheckType(0xa0, true))
				{
					// The explicit [0] version must hold exactly one INTEGER equal to 0, otherwise
					// the response is rejected.
					Tag2 = Tag1.GetField(State) as TElASN1ConstrainedTag;
					if (Tag2.Count != 1 || !Tag2.GetField(0).CheckType(SB_ASN1_INTEGER, false) || SBASN1Tree.__Global.ASN1ReadInteger(Tag2.GetField(0) as TElASN1SimpleTag) != 0)
						return Result;
					State++;
				}
                if (Tag1.Count <= State)
                    return Result;

                // responderID
                Tag2 = Tag1.GetField(State) as TElASN1ConstrainedTag;
                if (Tag2.Count < 1)
                    return Result;
                // Tag2 is the responderID wrapper: a constructed inner element is read as the
                // responder's Name, a primitive one as its key hash.
                Temp = Tag2.GetField(0);
                if (Temp.IsConstrained)
                {
                    // The key hash is emptied so only the name identifier describes this
                    // responder.
                    FServerCertKeyHash = SBUtils.__Global.EmptyBuffer();
					Tag3 = Temp as TElASN1ConstrainedTag;
					if (Tag3 == null || !Tag3.IsConstrained)
						return Result;
					FServerName.LoadFromTag(Tag3, false);
					Lookup = new TElCertificateLookup((SBUtils.Component)null);
					try
					{
						Lookup.SubjectRDN.Assign(FServerName);
						Lookup.Criteria = SB_LOOKUP_CRITERIA_SUBJECT;
						Lookup.Options = SB_LOOKUP_OPTIONS;
						// Certificates embedded in the reply are searched before
						// IssuerCertStorage, and the first match wins.
						I = Certificates.FindFirst(Lookup);
						if (I != -1)
							SignCert = Certificates[I];
						else
						{
							I = IssuerCertStorage.FindFirst(Lookup);
							if (I != -1)
								SignCert = IssuerCertStorage[I];
						}
					}
					finally
					{
						Lookup.Dispose();
					}
				}
				else
				{
					SimpleTag = Temp as TElASN1SimpleTag;
					// The primitive content is the key hash itself, matched below as a SHA-1
					// public key hash.
					FServerCertKeyHash = SBUtils.__Global.CloneBuffer(SimpleTag.Content);
					Lookup = new TElCertificateLookup((SBUtils.Component)null);
					try
					{
						Lookup.PublicKeyHash = FServerCertKeyHash;
						Lookup.PublicKeyHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
						Lookup.Criteria = SB_LOOKUP_CRITERIA_PUBLIC_KEY_HASH;
						Lookup.Options = SB_LOOKUP_OPTIONS;
						I = Certificates.FindFirst(Lookup);
						if (I != -1)
							SignCert = Certificates[I];
						else
						{
							I = IssuerCertStorage.FindFirst(Lookup);
							if (I != -1)
								SignCert = IssuerCertStorage[I];
						}
					}
					finally
					{
						Lookup.Dispose();
					}
				}
				State++;

				// producedAt
				if (Tag1.Count <= State || !Tag1.GetField(State).CheckType(0x18, false))
					return Result;
				SimpleTag = Tag1.GetField(State) as TElASN1SimpleTag;
				FReplyProducedAt = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(SimpleTag.Content));
				State++;

				// responses
				if (Tag1.Count <= State || !Tag1.GetField(State).CheckType(0x30, true))
					return Result;
				Tag2 = Tag1.GetField(State) as TElASN1ConstrainedTag;
				// Every requested certificate starts as unknown, so one that the reply never
				// mentions reports unknown.
				for (M = 0; M < FCertStorage.Count; M++)
					FCertStatus[M] = SB_OCSP_CERT_STATUS_UNKNOWN;
				// Each entry is a SingleResponse: CertID, certStatus, thisUpdate and optionally
				// nextUpdate.
				for (I = 0; I < Tag2.Count; I++)
				{
					Tag3 = Tag2.GetField(I) as TElASN1ConstrainedTag;
					if (Tag3 == null || !Tag3.IsConstrained)
						return Result;
					if (Tag3.Count < 3)
						return Result;
					CertID = Tag3.GetField(0) as TElASN1ConstrainedTag;
					// CertID needs four fields: hash algorithm, issuer name hash, issuer key hash
					// and serial number.
					if (CertID == null || !CertID.IsConstrained || CertID.Count < 4)
						return Result;
					Seq = CertID.GetField(0) as TElASN1ConstrainedTag;
					if (Seq == null || !Seq.IsConstrained || Seq.Count < 1)
						return Result;
					SimpleTag = Seq.GetField(0) as TElASN1SimpleTag;
					// Text holds the hash algorithm OID so the issuer name hash is recomputed with
					// the same algorithm the responder used.
					Text = SimpleTag.Content;
					J = -1;
					// A match needs the serial number (field 3) and then the issuer name hash
					// (field 1); the first matching CertStorage index is taken.
					for (M = 0; M < FCertStorage.Count; M++)
					{
						SimpleTag = CertID.GetField(3) as TElASN1SimpleTag;
						if (SBX509.__Global.SerialNumberCorresponds(FCertStorage[M], SimpleTag.Content))
						{
							SimpleTag = CertID.GetField(1) as TElASN1SimpleTag;
							if (SBUtils.__Global.CompareMem(SimpleTag.Content, __Global.issuerNameHash(FCertStorage[M], Text)))
							{
								J = M;
								break;
							}
						}
					}
					// Responses for certificates not in CertStorage are skipped rather than
					// rejected.
					if (J == -1)
						continue;
					// All fields are reset before filling, so a later SingleResponse for the same
					// certificate replaces an earlier one.
					FThisUpdate[J] = new DateTime(0L);
					FNextUpdate[J] = new DateTime(0L);
					FRevocationTime[J] = new DateTime(0L);
					FRevocationReason[J] = 0;
					FCertStatus[J] = SB_OCSP_CERT_STATUS_GOOD;
					Temp = Tag3.GetField(1);
					// Context tags 0x80 good, 0x81 or 0xa1 revoked, 0x82 or 0xa2 unknown; any
					// other tag leaves the status good as preset above.
					switch (Temp.TagId)
					{
						case 0x80:
							FCertStatus[J] = SB_OCSP_CERT_STATUS_GOOD;
							break;
						case 0x81:
						case 0xa1:
							FCertStatus[J] = SB_OCSP_CERT_STATUS_REVOKED;
							// Revocation time and reason are read only from the constructed form;
							// a primitive revoked tag keeps zero time and reason 0.
							if (Temp.IsConstrained)
							{
								Seq = Temp as TElASN1ConstrainedTag;
								SimpleTag = Seq.GetField(0) as TElASN1SimpleTag;
								if (SimpleTag != null && SimpleTag.TagId == SB_ASN1_GENERALIZEDTIME)
									FRevocationTime[J] = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(SimpleTag.Content));
								// revocation reason
								if (Seq.Count >= 2)
								{
									// The reason must be an explicit [0] wrapping a single
									// ENUMERATED; its value is converted by EnumToReasonFlag.
									if (Seq.GetField(1).CheckType(0xa0, true) && (Seq.GetField(1) as TElASN1ConstrainedTag).Count == 1 && (Seq.GetField(1) as TElASN1ConstrainedTag).GetField(0).CheckType(SB_ASN1_ENUMERATED, false))
									{
										SimpleTag = (Seq.GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag;
										if (SimpleTag != null && SimpleTag.Content != null && SimpleTag.Content.Length > 0)
											FRevocationReason[J] = SBOCSPCommon.__Global.EnumToReasonFlag(SBASN1Tree.__Global.ASN1ReadInteger(SimpleTag));
									}
								}
							}
							break;
						case 0x82:
						case 0xa2:
							FCertStatus[J] = SB_OCSP_CERT_STATUS_UNKNOWN;
							break;
					}
					// thisUpdate
					SimpleTag = Tag3.GetField(2) as TElASN1SimpleTag;
					if (SimpleTag == null || SimpleTag.TagId != SB_ASN1_GENERALIZEDTIME)
						return Result;
					FThisUpdate[J] = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(SimpleTag.Content));
					// [nextUpdate]
					if (Tag3.Count > 3)
					{
						Temp = Tag3.GetField(3);
						if (Temp.CheckType(0xa0, true) && (Temp as TElASN1ConstrainedTag).Count == 1)
						{
							Temp = (Temp as TElASN1ConstrainedTag).GetField(0);
							if (Temp.CheckType(SB_ASN1_GENERALIZEDTIME, false))
							{
								SimpleTag = Temp as TElASN1SimpleTag;
								FNextUpdate[J] = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(SimpleTag.Content));
							}
						}
					}
				}
				State++;

				// responseExtensions
				if (Tag1.Count > State && Tag1.GetField(State).CheckType(0xa1, true))
				{
					Tag2 = Tag1.GetField(State) as TElASN1ConstrainedTag;
					if (Tag2.Count != 1 || !Tag2.GetField(0).CheckType(0x30, true))
						return Result;
					Tag2 = Tag2.GetField(0) as TElASN1ConstrainedTag;
					for (M = 0; M < Tag2.Count; M++)
					{
						if (Tag2.GetField(M).CheckType(0x30, true))
						{
							Seq = Tag2.GetField(M) as TElASN1ConstrainedTag;
							// ULCLCount steps over extnID, the optional critical BOOLEAN and
							// extnValue in that order.
							ULCLCount = 0;
							if (Seq.Count > ULCLCount && Seq.GetField(ULCLCount).CheckType(SB_ASN1_OBJECT, false))
							{
								Text1 = (Seq.GetField(ULCLCount) as TElASN1SimpleTag).Content;
								ULCLCount++;
							}
							if (Seq.Count > ULCLCount && Seq.GetField(ULCLCount).CheckType(SB_ASN1_BOOLEAN, false))
							{
								ULCLCount++;
							}
							if (Seq.Count > ULCLCount && Seq.GetField(ULCLCount).CheckType(SB_ASN1_OCTETSTRING, false))
							{
								ExtValue = (Seq.GetField(ULCLCount) as TElASN1SimpleTag).Content;
							}
							// Only the nonce extension is used; its raw OCTET STRING content
							// becomes FReplyNonce.
							if (SBUtils.__Global.CompareContent(Text1, SBOCSPCommon.__Global.SB_OCSP_OID_NONCE))
							{
								FReplyNonce = SBUtils.__Global.CloneBuffer(ExtValue);
							}
						}
					}
				}
			}
			finally
			{
				// Runs on every exit, including the early returns above.
				Tag.Dispose();
			}
			// Reached only when no check returned early.
			Result = true;
			return Result;
		}

		/// <summary>
		/// Verifies SignatureBody over ReplyBuf, the DER tbsResponseData, with the public key of
		/// SignCertificate; returns true only for pkvrSuccess. SignatureAlg is the algorithm OID
		/// and SignatureParam the DER algorithm parameters.
		/// </summary>
		protected bool ValidateResponseSignature(byte[] ReplyBuf, byte[] SignatureAlg, byte[] SignatureParam, byte[] SignatureBody, TElX509Certificate? SignCertificate)
		{
			TElPublicKeyCrypto? CertEthalon = null;
			TElPublicKeyCryptoFactory Factory;
			TElASN1ConstrainedTag Tag;
			int DgAlg = 0, MGF = 0, SaltSize = 0, BC = 0, TF = 0, IntCount;
			byte[]? P = null, Q = null, G = null, X = null;
			int Alg;
			bool Result = false;
			// With no responder certificate found, the OnCertificateNeeded handler gets a chance
			// to supply one; still none means false.
			if (SignCertificate == null && FOnCertificateNeeded != null)
				FOnCertificateNeeded(this, ref SignCertificate);
			if (SignCertificate == null)
				return Result;
			Factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider)null);
			try
			{
				// The crypto object is chosen by the signature OID; an OID the factory does not
				// know gives null and the check fails.
				CertEthalon = Factory.CreateInstance(SignatureAlg);
			}
			finally
			{
				Factory.Dispose();
			}
			if (CertEthalon == null)
				return Result;
			try
			{
				// The crypto object hashes ReplyBuf itself, so the hash algorithm must be set
				// before verifying.
				CertEthalon.InputIsHash = false;
				CertEthalon.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(SignatureAlg);
				Alg = SBConstants.__Global.GetAlgorithmByOID(SignatureAlg, false);
				// When the OID names no hash on its own, the hash is derived from the signature
				// algorithm.
				if (CertEthalon.HashAlgorithm == SB_ALGORITHM_UNKNOWN)
					CertEthalon.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Alg);
				Alg = SBConstants.__Global.GetAlgorithmByOID(SignatureAlg, false);
				if (CertEthalon is TElRSAPublicKeyCrypto)
				{
					(CertEthalon as TElRSAPublicKeyCrypto).KeyMaterial = SignCertificate.KeyMaterial as TElRSAKeyMaterial;
					(CertEthalon as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
					if (Alg == SB_CERT_ALGORITHM_RSA_SSAPSS)
					{
						// For RSA-PSS the parameters come from SignatureParam; unreadable
						// parameters fail the check, and read ones are set on the key material
						// assigned just above.
						if (!TElRSAKeyMaterial.MetaClass.Instance.ReadPSSParams(SignatureParam, 0, (SignatureParam == null) ? 0 : (SignatureParam as byte[]).Length, ref DgAlg, ref SaltSize, ref BC, ref MGF, ref TF))
							return Result;
						((CertEthalon as TElRSAPublicKeyCrypto).KeyMaterial as TElRSAKeyMaterial).SaltSize = SaltSize;
						((CertEthalon as TElRSAPublicKeyCrypto).KeyMaterial as TElRSAKeyMaterial).HashAlgorithm = DgAlg;
						((CertEthalon as TElRSAPublicKeyCrypto).KeyMaterial as TElRSAKeyMaterial).TrailerField = TF;
						((CertEthalon as TElRSAPublicKeyCrypto).KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = MGF;
					}
				}
				else if (CertEthalon is TElDSAPublicKeyCrypto)
				{
					(CertEthalon as TElDSAPublicKeyCrypto).KeyMaterial = SignCertificate.KeyMaterial as TElDSAKeyMaterial;
					// For DSA, P, Q and G come from SignatureParam, which must be a SEQUENCE of
					// three INTEGERs, and the public value X comes from the certificate key.
					Tag = new TElASN1ConstrainedTag();
					try
					{
						if (!Tag.LoadFromBuffer(SignatureParam) || !Tag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) || (Tag.GetField(0) as TElASN1ConstrainedTag).Count != 3 || !(Tag.GetField(0) as TElASN1ConstrainedTag).GetField(0).CheckType(SB_ASN1_INTEGER, false) || !(Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1).CheckType(SB_ASN1_INTEGER, false) || !(Tag.GetField(0) as TElASN1ConstrainedTag).GetField(2).CheckType(SB_ASN1_INTEGER, false))
							return Result;
						P = SBOCSPCommon.__Global.ReadAsnInteger(((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content);
						Q = SBOCSPCommon.__Global.ReadAsnInteger(((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1SimpleTag).Content);
						G = SBOCSPCommon.__Global.ReadAsnInteger(((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(2) as TElASN1SimpleTag).Content);
						IntCount = 0;
						// The first call, made with a zero count, learns the size; the second
						// fills the resized buffer.
						SignCertificate.KeyMaterial.SavePublic(ref X, 0, ref IntCount);
						SBUtils.__Global.SetLength(ref X, IntCount);
						SignCertificate.KeyMaterial.SavePublic(ref X, 0, ref IntCount);
						// The tag is reused to parse X, so it is cleared first.
						Tag.Clear();
						// SavePublic output must start with an INTEGER, whose content is X.
						if (!Tag.LoadFromBuffer(X) || !Tag.GetField(0).CheckType(SB_ASN1_INTEGER, false))
							return Result;
						X = SBOCSPCommon.__Global.ReadAsnInteger((Tag.GetField(0) as TElASN1SimpleTag).Content);
						try
						{
							((CertEthalon as TElDSAPublicKeyCrypto).KeyMaterial as TElDSAKeyMaterial).ImportPublicKey(P, 0, (P == null) ? 0 : (P as byte[]).Length, Q, 0, (Q == null) ? 0 : (Q as byte[]).Length, G, 0, (G == null) ? 0 : (G as byte[]).Length, X, 0, (X == null) ? 0 : (X as byte[]).Length);
						}
						catch (Exception)
						{
							// An import exception is treated as a failed verification rather than
							// passed to the caller.
							return Result;
						}
					}
					finally
					{
						// The DSA buffers are released on every path, including the early returns.
						SBUtils.__Global.ReleaseBuffer(ref P);
						SBUtils.__Global.ReleaseBuffer(ref Q);
						SBUtils.__Global.ReleaseBuffer(ref G);
						SBUtils.__Global.ReleaseBuffer(ref X);
						Tag.Dispose();
					}
				}
				else if (CertEthalon is TElDHPublicKeyCrypto)
					(CertEthalon as TElDHPublicKeyCrypto).KeyMaterial = SignCertificate.KeyMaterial as TElDHKeyMaterial;
				else if (CertEthalon is TElECDSAPublicKeyCrypto)
					(CertEthalon as TElECDSAPublicKeyCrypto).KeyMaterial = SignCertificate.KeyMaterial as TElECKeyMaterial;
				else if (CertEthalon is TElSRPPublicKeyCrypto)
					(CertEthalon as TElSRPPublicKeyCrypto).KeyMaterial = SignCertificate.KeyMaterial as TElSRPKeyMaterial;
				else if (CertEthalon is TElElGamalPublicKeyCrypto)
					(CertEthalon as TElElGamalPublicKeyCrypto).KeyMaterial = SignCertificate.KeyMaterial as TElElGamalKeyMaterial;
				else
					CertEthalon.KeyMaterial = SignCertificate.KeyMaterial;
				// Only pkvrSuccess counts; every other verification result gives false.
				Result = CertEthalon.VerifyDetached(ReplyBuf, 0, (ReplyBuf == null) ? 0 : (ReplyBuf as byte[]).Length, SignatureBody, 0, (SignatureBody == null) ? 0 : (SignatureBody as byte[]).Length) == TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
				CertEthalon.Dispose();
			}
			return Result;
		}

		/// <summary>
		/// Builds the requestList: one Request per CertStorage entry, each wrapping a CertID with
		/// SHA-1, issuer name hash, issuer key hash and serial number. Returns 0, or
		/// SB_OCSP_ERROR_NO_ISSUER_CERTIFICATE when an issuer is missing, in which case List is not
		/// assigned.
		/// </summary>
		protected int WriteRequestList(ref byte[] List)
		{
			byte[][]? Vals = null, Hash = null;
			int I, InIndex;
			byte[] CheckBuf;
			TElX509Certificate InCert;
			TElCertificateLookup Lookup;
			byte[] SaveSig = new byte[0];
			int Result = 0;

			SBUtils.__Global.SetLength(ref Vals, FCertStorage.Count);
			Lookup = new TElCertificateLookup((SBUtils.Component)null);
			try
			{
				Lookup.Criteria = SB_LOOKUP_CRITERIA_SUBJECT;
				Lookup.Options = SB_LOOKUP_OPTIONS;
				for (I = 0; I < FCertStorage.Count; I++)
				{
					CheckBuf = (byte[])SBConstants.__Global.SB_OID_SHA1;
					// Hash is resized to 4 on each pass because it is shrunk to 1 below to wrap
					// the CertID.
					SBUtils.__Global.SetLength(ref Hash, 4);
					Hash[0] = __Global.WriteHashAlgorithm(CheckBuf);
					Hash[1] = SBASN1.__Global.WriteOctetString(__Global.issuerNameHash(FCertStorage[I], CheckBuf));
					Lookup.SubjectRDN.Assign(FCertStorage[I].IssuerRDN);
					// The issuer is the first IssuerCertStorage certificate whose subject equals
					// this certificate's issuer RDN.
					InIndex = FIssuerCertStorage.FindFirst(Lookup);
					if (InIndex == -1)
					{
						Result = SB_OCSP_ERROR_NO_ISSUER_CERTIFICATE;
						return Result;
					}
					InCert = FIssuerCertStorage[InIndex];
					// The issuer key hash comes from the issuer certificate, while the name hash
					// comes from the subject certificate's issuer name.
					Hash[2] = SBASN1.__Global.WriteOctetString(__Global.publicKeyHash(InCert));
					// The serial number is written only when the certificate has a non-empty one.
					if (FCertStorage[I].SerialNumber != null && FCertStorage[I].SerialNumber.Length > 0)
						Hash[3] = FCertStorage[I].WriteSerialNumber();
					SaveSig = SBASN1.__Global.WriteSequence(Hash);
					// Hash is reused as a one-element array so the CertID sits inside its own
					// Request SEQUENCE.
					SBUtils.__Global.SetLength(ref Hash, 1);
					Hash[0] = SaveSig;
					Vals[I] = SBASN1.__Global.WriteSequence(Hash);
				}
			}
			finally
			{
				Lookup.Dispose();
			}
			// Entries follow CertStorage order; two certificates give SEQUENCE { SEQUENCE {
			// CertID1 }, SEQUENCE { CertID2 } }.
			List = SBASN1.__Global.WriteSequence(Vals);
			return Result;
		}

		/// <summary>
		/// Serializes FRequestorName and wraps it under tag 0xA1 for the tbsRequest requestorName
		/// field.
		/// </summary>
		protected byte[] WriteRequestorName()
		{
			TElASN1SimpleTag Tag = new TElASN1SimpleTag();
			int Count;
			byte[] Result = null;
			try
			{
				FRequestorName.SaveToTag(Tag);
				Count = 0;
				// First SaveToBuffer with a zero count learns the size; the second fills the
				// resized buffer.
				SBUtils.__Global.SetLength(ref Result, Count);
				Tag.SaveToBuffer(ref Result, ref Count);
				SBUtils.__Global.SetLength(ref Result, Count);
				Tag.SaveToBuffer(ref Result, ref Count);
				// The buffer is trimmed in case the filled length differs from the allocated one.
				if (((Result == null) ? 0 : Result.Length) != Count)
					SBUtils.__Global.SetLength(ref Result, Count);
			}
			finally
			{
				Tag.Dispose();
			}
			Result = SBASN1.__Global.WritePrimitive(SB_ASN1_A1, Result);
			return Result;
		}

		/// <summary>
		/// Returns a SEQUENCE of up to two extensions, the nonce first and then the
		/// acceptable-response-types request; returns an empty buffer when neither applies, and
		/// CreateRequest then leaves out the [2] field.
		/// </summary>
		protected byte[] WriteExtensions()
		{
			byte[][]? Vals = null;
			SBUtils.__Global.SetLength(ref Vals, 0);
			try
			{
				byte[] ResultExtension;
				int Count;
				// The nonce extension is written only for a non-empty FNonce.
				if (((FNonce == null) ? 0 : (FNonce as byte[]).Length) > 0)
				{
					ResultExtension = __Global.WriteExtension((byte[])SBOCSPCommon.__Global.SB_OCSP_OID_NONCE, FNonce, SB_ASN1_OCTETSTRING);
					SBUtils.__Global.SetLength(ref Vals, 1);
					Vals[0] = ResultExtension;
				}
				if ((FOptions & SB_OCSP_OPT_REQUEST_BASICRESPONSE) == SB_OCSP_OPT_REQUEST_BASICRESPONSE)
				{
					// The extension value is a SEQUENCE holding the basic-response OID.
					byte[] S = SBASN1.__Global.WritePrimitive(SB_ASN1_SEQUENCE, SBASN1.__Global.WriteOID((byte[])SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE));
					ResultExtension = __Global.WriteExtension((byte[])SBOCSPCommon.__Global.SB_OCSP_OID_OCSP_RESPONSE, S, 0);
					Count = (Vals == null) ? 0 : Vals.Length;
					SBUtils.__Global.SetLength(ref Vals, Count + 1);
					Vals[Count] = ResultExtension;
				}
				if (((Vals == null) ? 0 : Vals.Length) > 0)
					return SBASN1.__Global.WriteSequence(Vals);
				else
					return SBUtils.__Global.EmptyBuffer();
			}
			finally
			{
				Vals = null;
			}
		}

		/// <summary>
		/// Signs r with the key material of Cert through the crypto object created for SigAlg;
		/// returns an empty buffer when the factory has no object for SigAlg.
		/// </summary>
		protected byte[] CalculateSignature(byte[] r, int SigAlg, TElX509Certificate Cert)
		{
			TElPublicKeyCrypto? Key = null;
			TElPublicKeyCryptoFactory Alg;
			int BufSize;
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 0);
			Alg = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider)null);
			try
			{
				Key = Alg.CreateInstance(SigAlg);
			}
			finally
			{
				Alg.Dispose();
			}
			if (Key == null)
				return Result;
			try
			{
				// The crypto object hashes r itself.
				Key.InputIsHash = false;
				// sign the TBSRequest data
				BufSize = 0;
				if (Key is TElRSAPublicKeyCrypto)
				{
					(Key as TElRSAPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as TElRSAKeyMaterial;
					(Key as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				else if (Key is TElDSAPublicKeyCrypto)
					(Key as TElDSAPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as TElDSAKeyMaterial;
				else if (Key is TElDHPublicKeyCrypto)
					(Key as TElDHPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as TElDHKeyMaterial;
				else if (Key is TElECDSAPublicKeyCrypto)
					(Key as TElECDSAPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as TElECKeyMaterial;
				else if (Key is TElSRPPublicKeyCrypto)
					(Key as TElSRPPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as TElSRPKeyMaterial;
				else if (Key is TElElGamalPublicKeyCrypto)
					(Key as TElElGamalPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as TElElGamalKeyMaterial;
				else
					Key.KeyMaterial = Cert.KeyMaterial;
				// The first SignDetached call, with BufSize 0, reports the size; the second fills
				// the resized buffer.
				Key.SignDetached(r, 0, (r == null) ? 0 : (r as byte[]).Length, ref Result, 0, ref BufSize);
				SBUtils.__Global.SetLength(ref Result, BufSize);
				Key.SignDetached(r, 0, (r == null) ? 0 : (r as byte[]).Length, ref Result, 0, ref BufSize);
				SBUtils.__Global.SetLength(ref Result, BufSize);
			}
			finally
			{
				Key.Dispose();
			}
			return Result;
		}

		/// <summary>
		/// Builds the explicit [0] Signature of an OCSPRequest: algorithm identifier, BIT STRING
		/// signature over TBS and, with IncludeCertificates, the certificates. Returns an empty
		/// buffer when no certificate in SigningCertStorage has a private key.
		/// </summary>
		protected byte[] DoSignRequest(byte[] TBS)
		{
			TElASN1ConstrainedTag Seq, TBSSignedRequest, CertsTag;
			TElASN1SimpleTag SimpleTag, CertTag;
			int I, J, SigAlg;
			TElX509Certificate? Cert = null;
			byte[] Tmp;
			byte[]? CertBODY = null;
			byte[][]? DataSeq = null;
			byte[] Result = null;
			// using the first certificate that has a private key
			Cert = null;
			// The first certificate with a private key signs.
			for (I = 0; I < SigningCertStorage.Count; I++)
			{
				if (SigningCertStorage[I].PrivateKeyExists)
				{
					Cert = SigningCertStorage[I];
					break;
				}
			}
			if (Cert == null)
			{
				Result = SBUtils.__Global.EmptyBuffer();
				return Result;
			}
			Seq = new TElASN1ConstrainedTag();
			try
			{
				Seq.TagId = 0xa0;
				TBSSignedRequest = Seq.GetField(Seq.AddField(true)) as TElASN1ConstrainedTag;
				TBSSignedRequest.TagId = SB_ASN1_SEQUENCE;
				// This first field becomes the AlgorithmIdentifier; the name CertsTag is reused
				// later for the certificate container.
				CertsTag = TBSSignedRequest.GetField(TBSSignedRequest.AddField(true)) as TElASN1ConstrainedTag;
				SigAlg = GetSigningAlgorithm(Cert);
				// DSA keys get P, Q, G as algorithm parameters, RSA-PSS gets its PSS parameters,
				// and other algorithms get empty parameters.
				if (Cert.KeyMaterial is TElDSAKeyMaterial)
				{
					SBUtils.__Global.SetLength(ref DataSeq, 3);
					DataSeq[0] = SBASN1.__Global.WriteInteger((Cert.KeyMaterial as TElDSAKeyMaterial).P, SB_ASN1_INTEGER);
					DataSeq[1] = SBASN1.__Global.WriteInteger((Cert.KeyMaterial as TElDSAKeyMaterial).Q, SB_ASN1_INTEGER);
					DataSeq[2] = SBASN1.__Global.WriteInteger((Cert.KeyMaterial as TElDSAKeyMaterial).G, SB_ASN1_INTEGER);
					Tmp = SBASN1.__Global.WriteSequence(DataSeq);
				}
				else if (SigAlg == SB_CERT_ALGORITHM_RSA_SSAPSS)
				{
					Tmp = TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams((Cert.KeyMaterial as TElRSAKeyMaterial).HashAlgorithm, (Cert.KeyMaterial as TElRSAKeyMaterial).SaltSize, (Cert.KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm, (Cert.KeyMaterial as TElRSAKeyMaterial).TrailerField);
				}
				else
					Tmp = SBUtils.__Global.EmptyBuffer();
				SBPKCS7.__Global.SaveAlgorithmIdentifier(CertsTag, SBConstants.__Global.GetOIDByAlgorithm(SigAlg), Tmp, 0, true);
				// TBS is replaced by the signature bytes, so the original data is no longer used
				// after this call.
				TBS = CalculateSignature(TBS, SigAlg, Cert);
				// The leading zero byte is the BIT STRING unused-bits count.
				TBS = (byte[])((SBConstants.TBufferTypeConst)'\0' + TBS);
				SimpleTag = TBSSignedRequest.GetField(TBSSignedRequest.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_BITSTRING;
				SimpleTag.Content = TBS;
				// Every certificate in SigningCertStorage is embedded, not only the signer.
				if (IncludeCertificates)
				{
					CertsTag = TBSSignedRequest.GetField(TBSSignedRequest.AddField(true)) as TElASN1ConstrainedTag;
					CertsTag.TagId = 0xa0;
					CertsTag = CertsTag.GetField(CertsTag.AddField(true)) as TElASN1ConstrainedTag;
					CertsTag.TagId = SB_ASN1_SEQUENCE;
					for (I = 0; I < SigningCertStorage.Count; I++)
					{
						Cert = SigningCertStorage[I];
						CertTag = CertsTag.GetField(CertsTag.AddField(false)) as TElASN1SimpleTag;
						// saving the certificate
						CertTag.WriteHeader = false;
						J = 0;
						Cert.SaveToBuffer(ref CertBODY, ref J);
						SBUtils.__Global.SetLength(ref CertBODY, J);
						Cert.SaveToBuffer(ref CertBODY, ref J);
						SBUtils.__Global.SetLength(ref CertBODY, J);
						CertTag.Content = SBUtils.__Global.CloneBuffer(CertBODY);
					}
				}
				J = 0;
				// The first SaveToBuffer with a zero count learns the size; the second fills the
				// resized buffer.
				Seq.SaveToBuffer(ref Result, ref J);
				SBUtils.__Global.SetLength(ref Result, J);
				Seq.SaveToBuffer(ref Result, ref J);
				SBUtils.__Global.SetLength(ref Result, J);
			}
			finally
			{
				Seq.Dispose();
			}
			return Result;
		}

		protected void SetCertStorage(TElCustomCertStorage Value)
		{
			FCertStorage = Value;
		}

		protected void SetIssuerCertStorage(TElCustomCertStorage Value)
		{
			FIssuerCertStorage = Value;
		}

		protected void SetReplyNonce(byte[]? V)
		{
			FReplyNonce = SBUtils.__Global.CloneBuffer(V);
		}

		protected void SetServerCertKeyHash(byte[]? V)
		{
			FServerCertKeyHash = SBUtils.__Global.CloneBuffer(V);
		}
		#endregion

		#region Block 2: public ...
		/// <summary>
		/// Returns unknown for an index out of range, including before any ProcessReply, rather
		/// than throwing.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public short GetCertStatus(int Index)
		{
			short Result;
			if (Index < 0 || Index >= ((FCertStatus == null) ? 0 : (FCertStatus as Array).Length))
				Result = SB_OCSP_CERT_STATUS_UNKNOWN;
			else
				Result = FCertStatus[Index];
			return Result;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public DateTime GetThisUpdate(int Index)
		{
			DateTime Result;
			// An out-of-range index gives a DateTime of zero ticks, the same value used for a
			// missing time.
			if (Index < 0 || Index >= ((FThisUpdate == null) ? 0 : (FThisUpdate as Array).Length))
				Result = new DateTime(0L);
			else
				Result = FThisUpdate[Index];
			return Result;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public DateTime GetNextUpdate(int Index)
		{
			DateTime Result;
			if (Index < 0 || Index >= ((FNextUpdate == null) ? 0 : (FNextUpdate as Array).Length))
				Result = new DateTime(0L);
			else
				Result = FNextUpdate[Index];
			return Result;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public DateTime GetRevocationTime(int Index)
		{
			DateTime Result;
			if (Index < 0 || Index >= ((FRevocationTime == null) ? 0 : (FRevocationTime as Array).Length))
				Result = new DateTime(0L);
			else
				Result = FRevocationTime[Index];
			return Result;
		}

		/// <summary>
		/// The reason is read only for a revoked certificate; any other status, or an out-of-range
		/// index, returns 1. The status check also keeps the FRevocationReason index in range.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int GetRevocationReason(int Index)
		{
			int Result;
			if (GetCertStatus(Index) == SB_OCSP_CERT_STATUS_REVOKED)
				Result = FRevocationReason[Index];
			else
				Result = 1;
			return Result;
		}

		/// <summary>
		/// Creates the owned name, reply storage and response objects; signing is off and
		/// certificate inclusion is on by default.
		/// </summary>
		public TElOCSPClient(TSBComponentBase? Owner)
		{
			FServerName = new TElRelativeDistinguishedName();
			FReplyCertificates = new TElMemoryCertStorage((SBUtils.Component)null);
			FIncludeSignature = false;
			FIncludeCertificates = true;
			FResponse = new TElOCSPResponse();
			FOptions = 0;
			FSignatureAlgorithm = SB_ALGORITHM_UNKNOWN;
		}

		public TElOCSPClient() : this((TSBComponentBase)null)
		{
		}

		/// <summary>
		/// Frees only the objects the constructor created; the user-assigned storages are only
		/// dereferenced.
		/// </summary>
		public override void Destroy()
		{
			object Obj = FReplyCertificates;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FReplyCertificates = (TElCustomCertStorage)Obj;
			Obj = FServerName;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FServerName = (TElRelativeDistinguishedName)Obj;
			Obj = FResponse;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FResponse = (TElOCSPResponse)Obj;
			FCertStorage = null;
			FIssuerCertStorage = null;
			FSigningCertStorage = null;
			SBUtils.__Global.ReleaseArrays(ref FNonce, ref FReplyNonce, ref FServerCertKeyHash);
			base.Destroy();
		}

		/// <summary>
		/// Builds a DER OCSPRequest into Request and returns 0, or an error code from the checks
		/// below or from WriteRequestList.
		/// </summary>
		public int CreateRequest(ref byte[] Request)
		{
			byte[][]? TmpGlob = null;
			byte[]? TmpData = null;
			int ListSize, ExtSize;
			byte[] Ln;
			int Result;
			// Needs non-empty CertStorage and IssuerCertStorage, and a non-empty
			// SigningCertStorage when signing is on.
			if ((CertStorage == null || CertStorage.Count == 0) || (IssuerCertStorage == null || IssuerCertStorage.Count == 0) || (IncludeSignature && (SigningCertStorage == null || SigningCertStorage.Count == 0)))
			{
				Request = new byte[0];
				Result = SB_OCSP_ERROR_INVALID_PARAMETERS;
				return Result;
			}
			// Two tbsRequest slots, for the optional leading field and the requestList, plus one
			// more when any extension will be written.
			ListSize = 2;
			if (((FNonce == null) ? 0 : (FNonce as byte[]).Length) > 0 || (FOptions & SB_OCSP_OPT_REQUEST_BASICRESPONSE) == SB_OCSP_OPT_REQUEST_BASICRESPONSE)
				ListSize++;
			SBUtils.__Global.SetLength(ref TmpGlob, ListSize);
			if ((FOptions & SB_OCSP_OPT_USEVERSION) == SB_OCSP_OPT_USEVERSION)
				TmpGlob[0] = SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteInteger(0, SB_ASN1_INTEGER));
			if (!FRequestorName.IsEmpty)
				TmpGlob[0] = WriteRequestorName();
			// A non-zero return is an error code and is passed straight back to the caller.
			ListSize = WriteRequestList(ref TmpData);
			if (ListSize == 0)
				TmpGlob[1] = TmpData;
			else
			{
				Result = ListSize;
				return Result;
			}
			Ln = WriteExtensions();
			// Extensions go under tag 0xA2 only when WriteExtensions produced bytes.
			if (((Ln == null) ? 0 : (Ln as byte[]).Length) > 0)
				TmpGlob[2] = SBASN1.__Global.WritePrimitive(SB_ASN1_A2, Ln);
			TmpData = SBASN1.__Global.WriteSequence(TmpGlob);
			// The outer OCSPRequest holds tbsRequest and, when signing, the optional signature.
			ExtSize = 1;
			if (IncludeSignature && SigningCertStorage != null)
				ExtSize++;
			SBUtils.__Global.SetLength(ref TmpGlob, ExtSize);
			TmpGlob[0] = TmpData;
			if (IncludeSignature && SigningCertStorage != null)
			{
				TmpData = DoSignRequest(TmpData);
				// An empty result from DoSignRequest leaves the signature slot unfilled.
				if (((TmpData == null) ? 0 : (TmpData as byte[]).Length) > 0)
					TmpGlob[1] = TmpData;
			}
			Request = SBASN1.__Global.WriteSequence(TmpGlob);
			Result = 0;
			return Result;
		}

		/// <summary>
		/// Parses given response data
		/// </summary>
		/// <param name="Reply">Response as buffer (DER or Base64)</param>
		/// <param name="ServerResult">Response status reported by the server</param>
		/// <returns>0 if the response was parsed and its signature is valid, otherwise an error code</returns>
		public int ProcessReply(byte[] Reply, ref short ServerResult)
		{
			// ReplyBufSize first serves as the decode capacity and then receives the decoded
			// length.
			int ReplyBufSize;
			int Result;
			int Count;
			TElASN1ConstrainedTag Tag, Seq1, Seq2, SeqParams, SeqCert;
			TElASN1SimpleTag SimpleTag;
			TElASN1CustomTag CertTag;
			int I;
			byte[]? Data = null, Sign = null, SignAlg = null, SignParams = null;
			TElMemoryCertStorage Certificates;
			TElX509Certificate? SignCert;
			byte[]? AuxBuf = null;
			int AuxBufSize;
			byte[]? Ln = null;
			// if it is base64 string - decode it
			ReplyBufSize = (Reply == null) ? 0 : (Reply as byte[]).Length;
			// Unicode Base64 is tested before plain Base64; input that is neither is parsed as raw
			// DER.
			if (SBPEM.__Global.IsBase64UnicodeSequence(Reply))
			{
				SBUtils.__Global.SetLength(ref Ln, (Reply == null) ? 0 : (Reply as byte[]).Length);
				SBEncoding.__Global.Base64UnicodeDecode(Reply, ref Ln, ref ReplyBufSize);
				SBUtils.__Global.SetLength(ref Ln, ReplyBufSize);
			}
			else if (SBPEM.__Global.IsBase64Sequence(Reply))
			{
				SBUtils.__Global.SetLength(ref Ln, (Reply == null) ? 0 : (Reply as byte[]).Length);
				SBEncoding.__Global.Base64Decode(Reply, ref Ln, ref ReplyBufSize);
				SBUtils.__Global.SetLength(ref Ln, ReplyBufSize);
			}
			else
				Ln = Reply;
			// Failures in the outer response structure report SB_OCSP_ERROR_INVALID_RESP.
			Result = SB_OCSP_ERROR_INVALID_RESP;
			if (((Ln == null) ? 0 : Ln.Length) == 0)
				return Result;
			// Without CertStorage the result arrays are allocated empty and early exits report
			// SB_OCSP_ERROR_INVALID_PARAMETERS.
			if (CertStorage == null || CertStorage.Count == 0)
			{
				Result = SB_OCSP_ERROR_INVALID_PARAMETERS;
				Count = 0;
			}
			else
				Count = CertStorage.Count;
			// Previous results are discarded before parsing, so a failed reply leaves no stale
			// statuses.
			FReplyCertificates.Clear();
			FThisUpdate = new DateTime[Count];
			FNextUpdate = new DateTime[Count];
			FRevocationTime = new DateTime[Count];
			FRevocationReason = new int[Count];
			FCertStatus = new short[Count];
			FRespStatus = SB_OCSP_RESP_EINTERNAL;
			Tag = new TElASN1ConstrainedTag();
			try
			{
				try
				{
					// LoadFromBufferSingle returns -1 when the buffer does not hold a valid
					// element.
					ReplyBufSize = Tag.LoadFromBufferSingle(Ln);
					if (ReplyBufSize == -1)
						return Result;
				}
				catch (Exception)
				{
					return Result;
				}
				if (Tag.Count == 0)
					return Result;
				Seq1 = Tag.GetField(0) as TElASN1ConstrainedTag;
				if (Seq1 == null || Seq1.Count < 1)
					return Result;
				SimpleTag = Seq1.GetField(0) as TElASN1SimpleTag;
				if (SimpleTag == null || (SimpleTag.Content == null || SimpleTag.Content.Length == 0))
					return Result;
				// The first content byte of responseStatus is kept as the server status.
				FRespStatus = SimpleTag.Content[0];
				// Without responseBytes, a non-successful status is a valid reply: 0 is returned
				// and ServerResult carries the status, while a successful status without
				// responseBytes is invalid.
				Seq1 = Seq1.GetField(1) as TElASN1ConstrainedTag;
				if (Seq1 == null || Seq1.Count < 1)
				{
					if (FRespStatus != SB_OCSP_RESP_SUCCESFUL)
					{
						Result = 0;
						ServerResult = FRespStatus;
					}
					return Result;
				}
				Seq1 = Seq1.GetField(0) as TElASN1ConstrainedTag;
				if (Seq1 == null || Seq1.Count < 1)
					return Result;
				SimpleTag = Seq1.GetField(0) as TElASN1SimpleTag;
				if (SimpleTag == null || (SimpleTag.Content == null || SimpleTag.Content.Length == 0))
					return Result;
				// Only the basic response type is accepted.
				if (!SBUtils.__Global.CompareMem(SimpleTag.Content, (byte[])SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE))
					return Result;
				SimpleTag = Seq1.GetField(1) as TElASN1SimpleTag;
				if (SimpleTag == null || (SimpleTag.Content == null || SimpleTag.Content.Length == 0))
					return Result;
				// Data becomes the OCTET STRING content, the DER of the BasicOCSPResponse.
				SBUtils.__Global.SetLength(ref Data, (SimpleTag.Content == null) ? 0 : (SimpleTag.Content as byte[]).Length);
				SBUtils.__Global.Move(SimpleTag.Content, 0, Data, 0, (SimpleTag.Content == null) ? 0 : (SimpleTag.Content as byte[]).Length);
			}
			finally
			{
				Tag.Dispose();
			}
			// basic response
			Certificates = new TElMemoryCertStorage((SBUtils.Component)null);
			try
			{
				Tag = new TElASN1ConstrainedTag();
				try
				{
					try
					{
						if (!Tag.LoadFromBuffer(Data))
							return Result;
					}
					catch (Exception)
					{
						return Result;
					}
					// The whole reply is also loaded into Response for the caller.
					Response.Load(Ln, 0, (Ln == null) ? 0 : Ln.Length);
					if (Tag.Count == 0)
						return Result;
					// From here on, failures inside the basic response report
					// SB_OCSP_ERROR_INVALID_RESP_DATA.
					Result = SB_OCSP_ERROR_INVALID_RESP_DATA;
					Seq1 = Tag.GetField(0) as TElASN1ConstrainedTag;
					if (Seq1 == null || Seq1.Count < 1)
						return Result;
					if (!Seq1.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
						return Result;
					Seq2 = Seq1.GetField(0) as TElASN1ConstrainedTag;
					if (Seq2 == null)
						return Result;
					// Data is replaced by the re-encoded tbsResponseData, which is both parsed by
					// ParseResponseData and checked against the signature.
					AuxBufSize = 0;
					SBUtils.__Global.SetLength(ref Data, AuxBufSize);
					Seq2.SaveToBuffer(ref Data, ref AuxBufSize);
					SBUtils.__Global.SetLength(ref Data, AuxBufSize);
					Seq2.SaveToBuffer(ref Data, ref AuxBufSize);
					SBUtils.__Global.SetLength(ref Data, AuxBufSize);
					// signature algorithm
					if (!Seq1.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
						return Result;
					Seq2 = Seq1.GetField(1) as TElASN1ConstrainedTag;
					if (Seq2 == null || Seq2.Count < 1)
						return Result;
					// The algorithm OID must be primitive.
					if (Seq2.GetField(0).IsConstrained)
						return Result;
					SimpleTag = Seq2.GetField(0) as TElASN1SimpleTag;
					if (SimpleTag == null || (SimpleTag.Content == null || SimpleTag.Content.Length == 0))
						return Result;
					SBUtils.__Global.SetLength(ref SignAlg, (SimpleTag.Content == null) ? 0 : (SimpleTag.Content as byte[]).Length);
					SBUtils.__Global.Move(SimpleTag.Content, 0, SignAlg, 0, (SimpleTag.Content == null) ? 0 : (SimpleTag.Content as byte[]).Length);
					SBUtils.__Global.SetLength(ref SignParams, 0);
					// Parameters are kept as full DER when constructed or as raw content when
					// primitive; empty content, such as a NULL, leaves SignParams empty.
					if (Seq2.Count > 1)
					{
						if (Seq2.GetField(1).IsConstrained)
						{
							SeqParams = Seq2.GetField(1) as TElASN1ConstrainedTag;
							if (SeqParams != null && SeqParams.Count != 0)
							{
								AuxBufSize = 0;
								SeqParams.SaveToBuffer(ref SignParams, ref AuxBufSize);
								SBUtils.__Global.SetLength(ref SignParams, AuxBufSize);
								SeqParams.SaveToBuffer(ref SignParams, ref AuxBufSize);
							}
						}
						else
						{
							SimpleTag = Seq2.GetField(1) as TElASN1SimpleTag;
							if (SimpleTag != null && (SimpleTag.Content != null && SimpleTag.Content.Length > 0))
							{
								SBUtils.__Global.SetLength(ref SignParams, (SimpleTag.Content == null) ? 0 : (SimpleTag.Content as byte[]).Length);
								SBUtils.__Global.Move(SimpleTag.Content, 0, SignParams, 0, (SimpleTag.Content == null) ? 0 : (SimpleTag.Content as byte[]).Length);
							}
						}
					}
					// signature
					if (!Seq1.GetField(2).CheckType(SB_ASN1_BITSTRING, false))
						return Result;
					SimpleTag = Seq1.GetField(2) as TElASN1SimpleTag;
					if (SimpleTag == null || (SimpleTag.Content == null || SimpleTag.Content.Length == 0))
						return Result;
					// The first BIT STRING byte is the unused-bits count and is dropped, so 257
					// content bytes give a 256-byte signature.
					SBUtils.__Global.SetLength(ref Sign, (SimpleTag.Content == null) ? 0 : (SimpleTag.Content as byte[]).Length - 1);
					SBUtils.__Global.Move(SimpleTag.Content, 1, Sign, 0, (SimpleTag.Content == null) ? 0 : (SimpleTag.Content as byte[]).Length - 1);
					// certificates
					if (Seq1.Count > 3)
					{
						if (!Seq1.GetField(3).IsConstrained)
							return Result;
						Seq2 = Seq1.GetField(3) as TElASN1ConstrainedTag;
						if (Seq2 == null || Seq2.Count < 1)
							return Result;
						if (!Seq2.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
							return Result;
						SeqCert = Seq2.GetField(0) as TElASN1ConstrainedTag;
						if (SeqCert == null || SeqCert.Count < 1)
							return Result;
						// One certificate object is loaded for each entry and passed to
						// Certificates.Add, then disposed after the loop.
						SignCert = new TElX509Certificate((TSBComponentBase)null);
						try
						{
							for (I = 0; I < SeqCert.Count; I++)
							{
								CertTag = SeqCert.GetField(I);
								AuxBufSize = 0;
								SBUtils.__Global.SetLength(ref AuxBuf, AuxBufSize);
								CertTag.SaveToBuffer(ref AuxBuf, ref AuxBufSize);
								SBUtils.__Global.SetLength(ref AuxBuf, AuxBufSize);
								CertTag.SaveToBuffer(ref AuxBuf, ref AuxBufSize);
								SignCert.LoadFromBuffer(AuxBuf, 0, AuxBufSize);
								Certificates.Add(SignCert, true);
							}
						}
						finally
						{
							SignCert.Dispose();
						}
					}
				}
				finally
				{
					Tag.Dispose();
				}
				// Reset so ParseResponseData picks the responder certificate; it stays null when
				// none is found.
				SignCert = null;
				if (!ParseResponseData(Data, Certificates, ref SignCert))
					return Result;
				// Embedded certificates reach ReplyCertificates only after the response data
				// parsed.
				Certificates.ExportTo(FReplyCertificates);
				// ServerResult is set before the signature check, so the caller gets the status
				// even when the signature fails.
				ServerResult = FRespStatus;
				if (!ValidateResponseSignature(Data, SignAlg, SignParams, Sign, SignCert))
					Result = SB_OCSP_ERROR_INVALID_RESP_SIGNATURE;
				else
					Result = 0;
			}
			finally
			{
				Certificates.Dispose();
			}
			return Result;
		}

		/// <summary>
		/// The base version sends nothing: it empties Reply, leaves ServerResult unchanged and
		/// returns 0.
		/// </summary>
		public virtual int PerformRequest(ref short ServerResult, ref byte[] Reply)
		{
			SBUtils.__Global.SetLength(ref Reply, 0);
			int Result = 0;
			return Result;
		}

		public DateTime ReplyProducedAt
		{
			get => FReplyProducedAt; /* SB; readonly */
		}

		public byte[] ReplyNonce
		{
			get => FReplyNonce; /* SB; readonly */
		}

		public TElCustomCertStorage ReplyCertificates
		{
			get => FReplyCertificates; /* SB; readonly */
		}

		public TElRelativeDistinguishedName ServerName
		{
			get => FServerName; /* SB; readonly */
		}

		public byte[]? ServerCertKeyHash
		{
			get => FServerCertKeyHash;
			set => SetServerCertKeyHash(value);
		}

		/// <summary>
		/// Indexed by CertStorage position and exposed under the name CertStatus.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertStatus")]
		public short this[int Index]
        {
            get => GetCertStatus(Index); /* SB; readonly */
        }

		/// <summary>
		/// These special-name accessors expose the per-certificate getters in the form of indexed
		/// properties.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public DateTime get_RevocationTime(int Index) => GetRevocationTime(Index); /* SB; readonly */

		[System.Runtime.CompilerServices.SpecialName]
		public int get_RevocationReason(int Index) => GetRevocationReason(Index); /* SB; readonly */

		[System.Runtime.CompilerServices.SpecialName]
		public DateTime get_ThisUpdate(int Index) => GetThisUpdate(Index); /* SB; readonly */

		[System.Runtime.CompilerServices.SpecialName]
		public DateTime get_NextUpdate(int Index) => GetNextUpdate(Index); /* SB; readonly */

		public TElOCSPResponse Response
		{
			get => FResponse; /* SB; readonly */
		}

		public TElCustomCertStorage? CertStorage
		{
			get => FCertStorage;
			set => SetCertStorage(value);
		}

		public TElCustomCertStorage? IssuerCertStorage
		{
			get => FIssuerCertStorage;
			set => SetIssuerCertStorage(value);
		}

		/// <summary>The certificates a signed request is signed with (the first one with a private key) and, with IncludeCertificates, sent along.</summary>
		public TElCustomCertStorage? SigningCertStorage
		{
			get => FSigningCertStorage;
			set => FSigningCertStorage = value;
		}

		public byte[]? Nonce
		{
			get => FNonce;
			set => FNonce = value;
		}

		public bool IncludeSignature
		{
			get => FIncludeSignature;
			set => FIncludeSignature = value;
		}

		public int SignatureAlgorithm
		{
			get => FSignatureAlgorithm;
			set => FSignatureAlgorithm = value;
		}

		public int Options
		{
			get => FOptions;
			set => FOptions = value;
		}

		public string? URL
		{
			get => FURL;
			set => FURL = value;
		}
		#endregion

		#region Block 3: private ...
		/// <summary>
		/// ASN.1 tag bytes: universal tag numbers and the constructed context tags [1] and [2].
		/// </summary>
		private const byte SB_ASN1_BOOLEAN = 1;
		private const byte SB_ASN1_INTEGER = 2;
		private const byte SB_ASN1_BITSTRING = 3;
		private const byte SB_ASN1_OCTETSTRING = 4;
		private const byte SB_ASN1_OBJECT = 6;
		private const byte SB_ASN1_ENUMERATED = 10;
		private const byte SB_ASN1_GENERALIZEDTIME = 24;
		private const byte SB_ASN1_SEQUENCE = 48;
		private const byte SB_ASN1_A1 = 161;
		private const byte SB_ASN1_A2 = 162;

		/// <summary>
		/// Values stored in FCertStatus and returned by GetCertStatus.
		/// </summary>
		private const short SB_OCSP_CERT_STATUS_GOOD = 0;
		private const short SB_OCSP_CERT_STATUS_REVOKED = 1;
		private const short SB_OCSP_CERT_STATUS_UNKNOWN = 2;

		private const short SB_OCSP_RESP_SUCCESFUL = 0;
		private const short SB_OCSP_RESP_EINTERNAL = 2;

		/// <summary>
		/// Error codes returned by CreateRequest and ProcessReply; 0 means success.
		/// </summary>
		private const int SB_OCSP_ERROR_INVALID_PARAMETERS = 79873;
		private const int SB_OCSP_ERROR_NO_ISSUER_CERTIFICATE = 79874;
		private const int SB_OCSP_ERROR_INVALID_RESP = 79875;
		private const int SB_OCSP_ERROR_INVALID_RESP_SIGNATURE = 79879;
		private const int SB_OCSP_ERROR_INVALID_RESP_DATA = 79881;

		/// <summary>
		/// Bit flags for FOptions: the first writes an explicit version 0, the second requests the
		/// basic response type.
		/// </summary>
		private const int SB_OCSP_OPT_USEVERSION = 1;
		private const int SB_OCSP_OPT_REQUEST_BASICRESPONSE = 2;

		/// <summary>
		/// Certificate lookup criteria and options used by the storage searches.
		/// </summary>
		private const int SB_LOOKUP_CRITERIA_SUBJECT = 2;
		private const int SB_LOOKUP_CRITERIA_PUBLIC_KEY_HASH = 2048;
		private const int SB_LOOKUP_OPTIONS = 3;

		/// <summary>
		/// An explicit SignatureAlgorithm wins; otherwise the key decides: PSS-format RSA gives
		/// RSA-PSS, other RSA keys give RSA with SHA-1, DSA gives DSA with SHA-1, ElGamal gives
		/// ElGamal with SHA-1, EC gives ECDSA, and anything else gives unknown.
		/// </summary>
		private int GetSigningAlgorithm(TElX509Certificate Cert)
		{
			if (FSignatureAlgorithm != SB_ALGORITHM_UNKNOWN)
				return FSignatureAlgorithm;
			else if (Cert.KeyMaterial is TElRSAKeyMaterial)
			{
				if ((int)(Cert.KeyMaterial as TElRSAKeyMaterial).KeyFormat == (int)TSBRSAKeyFormat.rkfPSS)
					return SB_CERT_ALGORITHM_RSA_SSAPSS;
				else
					return SB_CERT_ALGORITHM_RSA_SIGN_SHA1;
			}
			else if (Cert.KeyMaterial is TElDSAKeyMaterial)
				return SB_CERT_ALGORITHM_DSA_SIGN_SHA1;
			else if (Cert.KeyMaterial is TElElGamalKeyMaterial)
				return SB_CERT_ALGORITHM_ELGAMAL_SIGN_SHA1;
			else if (Cert.KeyMaterial is TElECKeyMaterial)
				return SB_ALGORITHM_SIGN_ECDSA;
			else
				return SB_ALGORITHM_UNKNOWN;
		}
		#endregion
	}
}
