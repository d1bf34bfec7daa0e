/*
 * Validates X.509 certificates by walking from a given certificate up its issuer chain. Each link
 * is checked for blocking, trust, validity period, CA key usage and signature, and then optionally
 * for revocation through CRLs and OCSP responses. The CRLs and OCSP responses are trusted only
 * after their signers pass the same chain validation recursively. Issuers and signers are looked
 * up in a fixed order across the caller's additional store, the checked cache, the chain store,
 * the trusted and known stores and the retrieved-CA cache, and are finally downloaded through
 * retrievers chosen per location. FValidationStack holds every certificate, CRL and response
 * currently under validation, so a recursive lookup that reaches one again stops instead of
 * looping. The public entry points clear per-run state, add S/MIME, TLS or timestamping purpose
 * checks, and report results through ref Validity/Reason values and events that can override them.
 */
using System;
using System.Runtime.InteropServices;
using SBX509;
using SBUtils;
using SBCryptoProv;
using SBX509Ext;
using SBRDN;
using SBConstants;
using SBASN1Tree;
using SBSharedResource;
using SBStrUtils;
using SBSymmetricCrypto;
using SBCustomCertStorage;
using SBTypes;
using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBCertRetriever;
using SBHashFunction;
using SBMD;
using SBSHA;
using SBRandom;
using SBPublicKeyCrypto;
using SBCertValidator;

namespace SBCertValidator
{
	/// <summary>
	/// Holds the option flags, the certificate and revocation stores, the cached retrievers and the
	/// event handlers that one validation run reads and updates. The constructor takes references
	/// on three shared managers, and Destroy must run to free the owned stores and release those
	/// references.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[PopulateAsyncMethods(true)]
	public class TElX509CertificateValidator : SBUtils.TSBControlBase
	{
		#region Constants

		/// <summary>
		/// Bit masks tested against Extensions.Included to see whether a certificate carries a
		/// given extension before its value is read.
		/// </summary>
		private const int ExtAuthorityKeyIdentifier = 1;
		private const int ExtSubjectKeyIdentifier = 2;
		private const int ExtKeyUsage = 4;
		private const int ExtSubjectAlternativeName = 64;
		private const int ExtIssuerAlternativeName = 128;
		private const int ExtExtendedKeyUsage = 2048;
		private const int ExtCRLDistributionPoints = 4096;
		private const int ExtAuthorityInformationAccess = 8192;
		/// <summary>
		/// Tested against CRL.Extensions.Included, not a certificate's extensions, so it shares a
		/// bit value with ExtAuthorityKeyIdentifier without clashing.
		/// </summary>
		private const int CRLExtAuthorityKeyIdentifier = 1;

		/// <summary>
		/// Criteria bits for TElCertificateLookup, OR-ed together in FindSignerCertificate when a
		/// key identifier narrows the name match.
		/// </summary>
		private const int LookupCriteriaSubjectRDN = 2;
		private const int LookupCriteriaSubjectKeyIdentifier = 128;

		/// <summary>
		/// Reason bits are OR-ed into the Reason out-value so that several causes can be reported
		/// at once; for example an expired certificate found revoked yields 8 | 2 = 10.
		/// </summary>
		private const int ReasonNone = 0;
		private const int ReasonRevoked = 2;
		private const int ReasonNotYetValid = 4;
		private const int ReasonExpired = 8;
		private const int ReasonInvalidSignature = 16;
		private const int ReasonNoCACertificate = 32;
		private const int ReasonCAKeyUsage = 64;
		/// <summary>
		/// The NoValidatedCRL and NoValidatedOCSPResponse bits also steer control: InternalValidate
		/// reads them to decide whether to fall back to the other revocation source and whether
		/// MandatoryRevocationCheck fails the link.
		/// </summary>
		private const int ReasonNoValidatedCRL = 128;
		private const int ReasonNoValidatedOCSPResponse = 256;
		private const int ReasonNameMismatch = 512;
		private const int ReasonKeyUsage = 1024;
		private const int ReasonBlocked = 2048;

		/// <summary>
		/// Error codes passed to OnCRLError (the 1000 series) and to OnOCSPError (the 2000 series)
		/// to say which step of the revocation check went wrong.
		/// </summary>
		private const int CRLErrorValidationFailed = 1001;
		private const int CRLErrorNoRetriever = 1002;
		private const int CRLErrorRetrieverException = 1003;
		private const int CRLErrorRetrievalFailed = 1004;
		private const int CRLErrorCertificateRevoked = 1005;
		private const int OCSPErrorValidationFailed = 2001;
		private const int OCSPErrorNoClient = 2002;
		private const int OCSPErrorRequestFailed = 2003;
		private const int OCSPErrorNoMatchingResponse = 2004;
		private const int OCSPErrorCertificateRevoked = 2005;
		/// <summary>
		/// Assigned to errorCode when PerformRequest throws, so the success test in
		/// PerformOCSPCheck, which needs errorCode 0, fails for that responder.
		/// </summary>
		private const int OCSPInternalError = 79878;

		#endregion
		
		/// <summary>
		/// Retriever and client instances obtained from the shared managers and kept for reuse by
		/// GetCRLRetriever, GetOCSPClient and GetCertificateRetriever; the Delete* methods free
		/// them.
		/// </summary>
		protected internal SBUtils.ArrayList FCRLRetrievers;
		protected internal SBUtils.ArrayList FOCSPClients;
		protected internal SBUtils.ArrayList FCertificateRetrievers;
		/// <summary>
		/// Certificates that ended a link with overall Validity cvOk. CheckIfTrusted, FindCA and
		/// FindSignerCertificate treat them like trusted ones, and they survive between runs unless
		/// ResetCertificateCache is passed.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FCheckedCertificates;
		/// <summary>
		/// Filled from the validated certificate's Chain and emptied by each public Validate call,
		/// so intermediates bundled with one certificate do not leak into the next run.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FChainCertificates;
		/// <summary>
		/// CA certificates supplied by OnCACertificateNeeded or downloaded through AIA. The public
		/// methods never clear this cache, so later runs reuse these CAs.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FCachedCACertificates;
		/// <summary>
		/// Lists of caller-supplied storages searched in the order they were added; only the list
		/// entries are owned here, not the storages inside them.
		/// </summary>
		protected internal SBUtils.ArrayList FTrustedCertificates;
		protected internal SBUtils.ArrayList FBlockedCertificates;
		protected internal SBUtils.ArrayList FKnownCertificates;
		protected internal SBUtils.ArrayList FKnownCRLs;
		/// <summary>
		/// Holds copies made by AddKnownOCSPResponses. These copies are owned and freed by
		/// ClearKnownOCSPResponses.
		/// </summary>
		protected internal SBUtils.ArrayList FKnownOCSPResponses;
		/// <summary>
		/// Records of what the last run consulted, exposed by the Used* properties. Each public
		/// validation clears them first, and the OCSP entries are copies freed in
		/// ClearUsedValidationInfo.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FUsedCertificates;
		protected internal SBCRLStorage.TElMemoryCRLStorage FUsedCRLs;
		protected internal SBUtils.ArrayList FUsedOCSPResponses;
		/// <summary>
		/// Shared manager references obtained with AddRef in the constructor and released in
		/// Destroy; used only as fallbacks when no cached retriever or client supports a location.
		/// </summary>
		protected internal SBCRLStorage.TElCRLManager FCRLManager;
		protected internal SBOCSPClient.TElOCSPClientManager FOCSPClientManager;
		protected internal SBCertRetriever.TElCertificateRetrieverManager FCertRetrieverManager;
		
		protected internal bool FCheckOCSP;
		protected internal bool FCheckCRL;
		protected internal TSBCACertificateRetrievedEvent FOnCACertificateRetrieved;
		protected internal TSBCRLRetrievedEvent FOnCRLRetrieved;
		protected internal TSBCRLNeededEvent FOnCRLNeeded;
		protected internal TSBBeforeCertificateRetrieverUseEvent FOnBeforeCertificateRetrieverUse;
		protected internal TSBBeforeCRLRetrieverUseEvent FOnBeforeCRLRetrieverUse;
		protected internal TSBBeforeOCSPClientUseEvent FOnBeforeOCSPClientUse;
		protected internal TSBBeforeCertificateValidationEvent FOnBeforeCertificateValidation;
		protected internal TSBAfterCertificateValidationEvent FOnAfterCertificateValidation;
		protected internal TSBCACertificateNeededEvent FOnCACertificateNeeded;
		protected internal TSBAfterCRLUseEvent FOnAfterCRLUse;
		protected internal TSBAfterOCSPResponseUseEvent FOnAfterOCSPResponseUse;
		protected internal TSBOCSPResponseSignerValidEvent FOnOCSPResponseSignerValid;
		protected internal TSBCertificateValidatorCRLErrorEvent FOnCRLError;
		protected internal TSBCertificateValidatorOCSPErrorEvent FOnOCSPError;
		
		
		
		/// <summary>
		/// When true, a link already found invalid (blocked, out of period, bad signature) still
		/// gets its remaining checks and the walk can continue up the chain.
		/// </summary>
		protected internal bool FValidateInvalidCertificates;
		protected internal bool FCheckValidityPeriodForTrusted;
		protected internal bool FIgnoreCAKeyUsage;
		protected internal bool FIgnoreRevocationKeyUsage;
		protected internal bool FIgnoreSSLKeyUsage;
		protected internal bool FIgnoreBadOCSPChains;
		protected internal bool FMandatoryCRLCheck;
		protected internal bool FMandatoryOCSPCheck;
		protected internal bool FMandatoryRevocationCheck;
		/// <summary>
		/// When false, the walk stops at a trusted or previously checked certificate, and at a link
		/// whose CA came from such a store, without validating further up.
		/// </summary>
		protected internal bool FForceCompleteChainValidationForTrusted;
		protected internal bool FForceRevocationCheckForRoot;
		protected internal bool FOfflineMode;
		/// <summary>
		/// Tolerance in seconds used by FindMatchingOCSP when comparing response times with the
		/// validity moment; the constructor sets it to 60.
		/// </summary>
		protected internal int FRevocationMomentGracePeriod;
		protected internal bool FImplicitlyTrustSelfSignedCertificates;
		protected internal bool FPromoteLongOCSPResponses;
		/// <summary>
		/// Certificates, CRLs and OCSP responses currently being validated; each guarded method
		/// pushes on entry and removes in a finally block, and a repeat entry makes the inner call
		/// give up.
		/// </summary>
		protected internal SBUtils.ArrayList FValidationStack;
		protected internal TSBX509RevocationCheckPreference FRevocationCheckPreference;
		/// <summary>
		/// When true, RetrieveCRLs adds an implicit distribution point named after the issuer, and
		/// PerformCRLCheck treats every certificate as having a CRL source.
		/// </summary>
		protected internal bool FLookupCRLByNameIfDPNotPresent;

		#region Event callers

		/// <summary>
		/// Each Trigger* method forwards to its handler only when one is attached; with no handler,
		/// the ref arguments keep whatever values the caller passed in.
		/// </summary>
		protected internal virtual void TriggerBeforeCertificateRetrieverUse(SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBCertRetriever.TElCustomCertificateRetriever Retriever)
		{
			if (FOnBeforeCertificateRetrieverUse != null)
			{
				FOnBeforeCertificateRetrieverUse(this, Certificate, NameType, Location, ref Retriever);
			}
		}

		protected internal virtual void TriggerBeforeCRLRetrieverUse(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBCRLStorage.TElCustomCRLRetriever Retriever)
		{
			if (FOnBeforeCRLRetrieverUse != null)
			{
				FOnBeforeCRLRetrieverUse(this, Certificate, CACertificate, NameType, Location, ref Retriever);
			}
		}


		protected internal virtual void TriggerBeforeOCSPClientUse(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, string OCSPLocation, ref SBOCSPClient.TElOCSPClient Client)
		{
			if (FOnBeforeOCSPClientUse != null)
			{
				FOnBeforeOCSPClientUse(this, Certificate, CACertificate, OCSPLocation, ref Client);
			}
		}

		protected internal virtual void TriggerBeforeValidation(SBX509.TElX509Certificate Certificate)
		{
			if (FOnBeforeCertificateValidation != null)
			{
				FOnBeforeCertificateValidation(this, Certificate);
			}
		}

		/// <summary>
		/// The handler can rewrite the link's Validity and Reason and can flip DoContinue, which
		/// InternalValidate uses to decide whether to climb to the CA and the purpose checks use as
		/// permission to proceed.
		/// </summary>
		protected internal virtual void TriggerAfterValidation(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue)
		{
			if (FOnAfterCertificateValidation != null)
			{
				FOnAfterCertificateValidation(this, Certificate, CACertificate, ref Validity, ref Reason, ref DoContinue);
			}
		}

		protected internal virtual void TriggerCACertificateNeeded(SBX509.TElX509Certificate Certificate, ref SBX509.TElX509Certificate CACertificate)
		{
			// Cleared first so that, with no handler attached, callers always see null and go on
			// to report a missing CA.
			CACertificate = null;
			if (FOnCACertificateNeeded != null)
			{
				FOnCACertificateNeeded(this, Certificate, ref CACertificate);
			}
		}

		protected internal virtual void TriggerCRLNeeded(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, ref SBCRLStorage.TElCustomCRLStorage CRLs)
		{
			if (FOnCRLNeeded != null)
			{
				FOnCRLNeeded(this, Certificate, CACertificate, ref CRLs);
			}
		}

		protected internal virtual void TriggerCACertificateRetrieved(SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, SBX509.TElX509Certificate CACertificate)
		{
			if (FOnCACertificateRetrieved != null)
			{
				FOnCACertificateRetrieved(this, Certificate, NameType, Location, CACertificate);
			}
		}

		protected internal virtual void TriggerCRLRetrieved(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location, SBCRL.TElCertificateRevocationList CRL)
		{
			if (FOnCRLRetrieved != null)
			{
				FOnCRLRetrieved(this, Certificate, CACertificate, NameType, Location, CRL);
			}
		}

		protected internal virtual void TriggerAfterCRLUse(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBCRL.TElCertificateRevocationList CRL)
		{
			if (FOnAfterCRLUse != null)
			{
				FOnAfterCRLUse(this, Certificate, CACertificate, CRL);
			}
		}

		protected internal virtual void TriggerAfterOCSPResponseUse(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBOCSPClient.TElOCSPResponse Response)
		{
			if (FOnAfterOCSPResponseUse != null)
			{
				FOnAfterOCSPResponseUse(this, Certificate, CACertificate, Response);
			}
		}

		protected internal virtual void TriggerCRLError(SBX509.TElX509Certificate Certificate, string Location, SBCRLStorage.TElCustomCRLRetriever Retriever, int ErrorCode)
		{
			if (FOnCRLError != null)
			{
				FOnCRLError(this, Certificate, Location, Retriever, ErrorCode);
			}
		}

		protected internal virtual void TriggerOCSPError(SBX509.TElX509Certificate Certificate, string Location, SBOCSPClient.TElOCSPClient Client, int ErrorCode)
		{
			if (FOnOCSPError != null)
			{
				FOnOCSPError(this, Certificate, Location, Client, ErrorCode);
			}
		}

		/// <summary>
		/// Callers pass SignerValid as false, so with no handler an OCSP signer that could not be
		/// linked to the CA is rejected.
		/// </summary>
		protected internal virtual void TriggerOCSPResponseSignerValid(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBOCSPClient.TElOCSPResponse Response, SBX509.TElX509Certificate SignerCertificate, ref bool SignerValid)
		{
			if (FOnOCSPResponseSignerValid != null)
			{
				FOnOCSPResponseSignerValid(this, Certificate, CACertificate, Response, SignerCertificate, ref SignerValid);
			}
		}

		#endregion

		#region Real methods

		/// <summary>
		/// Returns the first response in OCSPResponses whose embedded signer is acceptable for
		/// CACertificate and whose single response for the certificate is current at
		/// ValidityMoment, or null.
		/// </summary>
		protected internal SBOCSPClient.TElOCSPResponse FindMatchingOCSP(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBUtils.ArrayList OCSPResponses, System.DateTime ValidityMoment)
		{
			int i;
			SBOCSPClient.TElOCSPResponse Resp;
			SBX509.TElX509Certificate cert;
			int index;
			SBOCSPClient.TElOCSPSingleResponse SingleResp;
			System.DateTime nn;
			System.DateTime tu;
			bool signerMatches;
			bool timeMatches;
			SBOCSPClient.TElOCSPResponse Result = null;
			int tmp = OCSPResponses.Count - 1;
			if (0 <= tmp)
				for (i = 0; i <= tmp; i++)
				{
					Resp = OCSPResponses[i] as SBOCSPClient.TElOCSPResponse;
					// Responses with no embedded signer certificate cannot be matched to the CA
					// and are skipped.
					cert = Resp.GetSignerCertificate();
					if (cert == null)
						continue;
					// FindResponse returns -1 when the response holds no single response for this
					// certificate and issuer pair.
					index = Resp.FindResponse(Certificate, CACertificate);
					if (index != -1)
						SingleResp = Resp[index];
					else
						SingleResp = null;
					if (SingleResp == null)
						continue;
					nn = SingleResp.NextUpdate;
					tu = SingleResp.ThisUpdate;
					// The signer is accepted when it is the CA itself, or when it is a delegated
					// responder issued by the CA (the issuer name check can be waived by
					// IgnoreBadOCSPChains) that has an extended key usage listing OCSP signing as
					// its only purpose.
					signerMatches = CACertificate.Equals(cert) ||
						((SBRDN.__Global.CompareRDN(cert.IssuerRDN, CACertificate.SubjectRDN) || FIgnoreBadOCSPChains) &&
						((cert.Extensions.Included & ExtExtendedKeyUsage) == ExtExtendedKeyUsage) &&
						cert.Extensions.ExtendedKeyUsage.OCSPSigning &&
						cert.Extensions.ExtendedKeyUsage.TotalUsageCount == 1);
					if (!signerMatches)
						continue;
					// Any of three windows makes the response current. With grace G = 60 and
					// moment M, the first holds when thisUpdate is later than M minus 60 seconds,
					// for example thisUpdate = M - 30s. The second holds when nextUpdate is set
					// and M lies in [thisUpdate, nextUpdate]. The third applies when nextUpdate is
					// the empty OLE date and M lies in [thisUpdate, thisUpdate + 60s).
					timeMatches = (tu > ValidityMoment.AddSeconds((double)(-FRevocationMomentGracePeriod))) ||
						((nn != SBUtils.__Global.DateTimeFromOADate(0.0)) && (ValidityMoment >= tu) && (ValidityMoment <= nn)) ||
						((nn == SBUtils.__Global.DateTimeFromOADate(0.0)) && (ValidityMoment >= tu) && (ValidityMoment < tu.AddSeconds((double)FRevocationMomentGracePeriod)));
					// The search stops at the first match, so the order of responses in the list
					// decides which one is used.
					if (timeMatches)
					{
						Result = Resp;
						break;
					}
				   
				}
			return Result;
		}

		/// <summary>
		/// Turns DP into a distribution point whose names are the certificate's issuer DN followed
		/// by its issuer alternative names, so that CRLs can be matched or fetched by issuer when
		/// the certificate carries no CRL distribution point.
		/// </summary>
		protected internal void SetupImplicitDP(SBX509.TElX509Certificate Certificate, SBX509Ext.TElDistributionPoint DP)
		{
			int i;
			DP.Included = 1;
			DP.Name.Clear();
			DP.Name.Add();
			DP.Name[0].NameType = SBX509Ext.TSBGeneralName.gnDirectoryName;
			DP.Name[0].DirectoryName.Assign(Certificate.IssuerRDN);
			if ((Certificate.Extensions.Included & ExtIssuerAlternativeName) == ExtIssuerAlternativeName)
			{
				int tmp = Certificate.Extensions.IssuerAlternativeName.Content.Count - 1;
				if (0 <= tmp)
					for (i = 0; i <= tmp; i++)
					{
						DP.Name.Add();
						// Entries are written at i + 1 because slot 0 already holds the directory
						// name; two alternative names give a three-name list.
						DP.Name[i + 1].Assign(Certificate.Extensions.IssuerAlternativeName.Content[i]);
					}
			}
		}

		/// <summary>
		/// Fills Storage with one CRL per usable distribution point, taken from caches or
		/// downloaded. It returns the location of the last successful download, or an empty string
		/// when every CRL came from a cache or none was obtained. It throws
		/// EElValidationFailedInternalError when MandatoryCRLCheck is set and a distribution point
		/// yields nothing.
		/// </summary>
		protected internal string RetrieveCRLs(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
			SBCRLStorage.TElCustomCRLStorage Storage, System.DateTime ValidityMoment, ref int Reason)
		{
			int i, j, k;
			bool b;
			string RetrieveLocation = null;
			SBCRLStorage.TElCustomCRLRetriever Retriever;
			SBX509Ext.TElDistributionPoint DistributionPoint, implicitDP;
			SBX509Ext.TElGeneralNames Names;
			SBCRL.TElCertificateRevocationList CRL;
			int DPCount;
			SBX509Ext.TElGeneralName Name;
			SBCRLStorage.TElCustomCRLStorage emptyStorage;
			SBRDN.TElRDNConverter Converter;
			int offset;
			string lastLocation = "";
			
			// Passed to OnCRLNeeded as a fallback source; both this storage and the implicit point
			// are freed in the finally block.
			emptyStorage = new SBCRLStorage.TElMemoryCRLStorage();
			implicitDP = new SBX509Ext.TElDistributionPoint();
			try
			{
				Retriever = null;
				if ((Certificate.Extensions.Included & ExtCRLDistributionPoints) == ExtCRLDistributionPoints)
					DPCount = Certificate.Extensions.CRLDistributionPoints.Count;
				else
					DPCount = 0;

				// With the name lookup on, the loop runs one extra time to use the implicit point
				// after the explicit ones; for example two explicit points give i = 0, 1, 2, with
				// i = 2 using implicitDP.
				if (FLookupCRLByNameIfDPNotPresent)
				{
					SetupImplicitDP(Certificate, implicitDP);
					offset = 1;
				}
				else
					offset = 0;

				for (i = 0; i <= DPCount - 1 + offset; i++)
				{
					if (i < DPCount)
						DistributionPoint = Certificate.Extensions.CRLDistributionPoints[i];
					else
						DistributionPoint = implicitDP;

					if (DistributionPoint != null)
					{
						// A point's own names are preferred; the CRL issuer names are used only
						// when the point has no names.
						if (DistributionPoint.Name != null && DistributionPoint.Name.Count > 0)
							Names = DistributionPoint.Name;
						else if (DistributionPoint.CRLIssuer != null && DistributionPoint.CRLIssuer.Count > 0)
							Names = DistributionPoint.CRLIssuer;
						else
							Names = null;
						if (Names != null)
						{
							b = false;
							for (j = 0; j < Names.Count; j++)
							{
								Name = Names[j];
								if (Name != null)
								{
									// Expired entries are purged first so the cache lookup cannot
									// return a CRL the manager already considers stale.
									FCRLManager.PurgeExpiredCRLs();
									CRL = FindMatchingCRL(Certificate, DistributionPoint, FCRLManager.CRLCache, ValidityMoment);
									// The caller's Storage is searched only when the shared CRL
									// cache is disabled.
									if (CRL == null && !FCRLManager.CRLCache.Enabled)
										CRL = FindMatchingCRL(Certificate, DistributionPoint, Storage, ValidityMoment);
									if (CRL == null)
									{
										for (k = 0; k < (FKnownCRLs.Count - 1 + 1); k++)
										{
											CRL = FindMatchingCRL(Certificate, DistributionPoint, (FKnownCRLs[k] as SBCRLStorage.TElCustomCRLStorage), ValidityMoment);
											if (CRL != null)
												break;
										}
									}
									// A download is attempted when no cached CRL matched, or when
									// the one found expires before ValidityMoment; otherwise the
									// cached CRL is added as is.
									if (CRL == null || CRL.NextUpdate < ValidityMoment)
									{
											// Only URI and directory names produce a location;
											// directory names are rendered as comma-separated DN
											// strings, and any other name type gives an empty
											// location and is skipped.
											switch (Name.NameType)
											{
												case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier: 
													RetrieveLocation = Name.UniformResourceIdentifier;
													break;
												case SBX509Ext.TSBGeneralName.gnDirectoryName: 
													Converter = new SBRDN.TElRDNConverter();
													Converter.Separator = ",";
													Converter.InsertSeparatorPrefix = false;
													try
													{
														RetrieveLocation = Converter.SaveToDNString(Name.DirectoryName);
													}
													finally
													{
														object TempObj__ = Converter;
														SBUtils.__Global.FreeAndNil(ref TempObj__);
														Converter = (SBRDN.TElRDNConverter)TempObj__;
													}
													break;
												default: 
													RetrieveLocation = "";
													break;
												}
												if (RetrieveLocation != "")
												{
													lastLocation = RetrieveLocation;
													// The event can replace or clear the retriever
													// chosen by location; a null retriever, including
													// the one returned in OfflineMode, is reported as
													// CRLErrorNoRetriever.
													Retriever = GetCRLRetriever(Name.NameType, RetrieveLocation);
													TriggerBeforeCRLRetrieverUse(Certificate, CACertificate, Name.NameType, RetrieveLocation, ref Retriever);
													if (Retriever != null)
													{
														
														// A retriever exception is reported and marks
														// NoValidatedCRL, but the loop moves on to the
														// point's next name instead of aborting.
														try
														{
															CRL = Retriever.GetCRL(Certificate, CACertificate, Name.NameType, RetrieveLocation);
														}
														catch (System.Exception)
														{
															CRL = null;
															TriggerCRLError(Certificate, RetrieveLocation, Retriever, CRLErrorRetrieverException);
															Reason = Reason | ReasonNoValidatedCRL;
														}
													}
													else
													{
														
														CRL = null;
														TriggerCRLError(Certificate, RetrieveLocation, null, CRLErrorNoRetriever);
														Reason = Reason | ReasonNoValidatedCRL;
													}

													// A downloaded CRL goes into the shared cache and
													// into Storage; the break stops trying further names
													// of this distribution point.
													if (CRL != null)
													{
														TriggerCRLRetrieved(Certificate, CACertificate, Name.NameType, RetrieveLocation, CRL);
														FCRLManager.CRLCache.Add(CRL);
														Storage.Add(CRL);
														b = true;
														break;
													}
													else
														lastLocation = "";
												}
										  }
										else
										{
											Storage.Add(CRL);
											b = true;
											break;
										}
									   }

							}

							// The flag b covers a single distribution point, so with
							// MandatoryCRLCheck any point that produced nothing aborts the whole
							// retrieval; PerformCRLCheck catches the exception.
							if (!b && FMandatoryCRLCheck)
							{
								lastLocation = "";
								TriggerCRLError(Certificate, "", null, CRLErrorRetrievalFailed);
								throw new EElValidationFailedInternalError("CRL Retrieval failed from " + RetrieveLocation);
							}
							
						}
						   
					}
				}

				// OnCRLNeeded is asked only when nothing at all was gathered, and whatever it
				// supplies is copied into Storage.
				if (Storage.Count == 0)
				{
					TriggerCRLNeeded(Certificate, CACertificate, ref emptyStorage);
					for (i = 0; i <= emptyStorage.Count - 1; i++)
						Storage.Add(emptyStorage[i]);
				}
			}
			finally
			{
				object TempObj__ = emptyStorage;
				SBUtils.__Global.FreeAndNil(ref TempObj__);
				emptyStorage = (SBCRLStorage.TElCustomCRLStorage)TempObj__;
				object TempObj2__ = implicitDP;
				SBUtils.__Global.FreeAndNil(ref TempObj2__);
				implicitDP = (SBX509Ext.TElDistributionPoint)TempObj2__;
			}
			return lastLocation;
		}

		/// <summary>
		/// Decides whether Response may be trusted to speak for CACertificate. It locates the
		/// signer, links it to the CA, checks the signature, and then validates the signer's own
		/// chain at the response's ProducedAt time. Returns false on any failure, including
		/// re-entry for a response already being validated.
		/// </summary>
		protected internal bool ValidateOCSP(SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, SBX509.TElX509Certificate Certificate,
			SBX509.TElX509Certificate CACertificate, SBOCSPClient.TElOCSPResponse Response, System.DateTime ValidityMoment, ref int Reason)
		{
			SBX509.TElX509Certificate SignerCert;
			SBX509.TSBCertificateValidity val = default(SBX509.TSBCertificateValidity);
			SBX509.TSBCertificateValidity Internalval = val;
			bool NameMatches, KeyMatches, Found, SignerValid;
			SBX509.TElX509Certificate TempCert;
			bool KeyFound = false;
			byte[] OCSPSignerKey, CASubjectKey;
			bool Result = false;
			if (FValidationStack.IndexOf(Response) > -1)
			{
				Internalval = SBX509.TSBCertificateValidity.cvStorageError;
				return Result;
			}

			FValidationStack.Add(Response);
			try
			{
				// When the CA signed the response itself, NameMatches stays false, so the
				// delegated-responder key usage checks below are skipped.
				if (Response.IsSignerCertificate(CACertificate))
				{
					SignerCert = CACertificate;
					NameMatches = false;
				}
				else
				{
					SignerCert = Response.GetSignerCertificate();
					if (SignerCert != null)
					{
						// A delegated signer counts as linked when its issuer name equals the CA's
						// subject or the CA's issuer.
						NameMatches = ((SBRDN.__Global.CompareRDN(SignerCert.IssuerRDN, CACertificate.SubjectRDN)) ? true : (SBRDN.__Global.CompareRDN(SignerCert.IssuerRDN, CACertificate.IssuerRDN)));
						Found = false;
						KeyMatches = false;
						if (!NameMatches)
						{
							KeyMatches = false;
							// Without a name link, the signer's issuer is looked up in the
							// additional certificates and then among the response's embedded
							// certificates (only when there are more than one), and that issuer's
							// public key is compared with the CA's key.
							TempCert = FindCA(AdditionalCertificates, SignerCert, ref KeyFound);
							if (TempCert == null && Response.Certificates.Count > 1)
								TempCert = FindCA(Response.Certificates, SignerCert, ref KeyFound);
							if (TempCert != null && CACertificate != null)
							{
								TempCert.GetPublicKeyBlob(out OCSPSignerKey);
								CACertificate.GetPublicKeyBlob(out CASubjectKey);
								KeyMatches = SBUtils.__Global.CompareMem(OCSPSignerKey, CASubjectKey);
								SBUtils.__Global.ReleaseArray(ref OCSPSignerKey);
								SBUtils.__Global.ReleaseArray(ref CASubjectKey);
							}

							// As a last link, the signer's authority key identifier must equal the
							// CA's subject key identifier.
							if (!KeyMatches)
								Found = ((((SignerCert.Extensions.Included & ExtAuthorityKeyIdentifier) == ExtAuthorityKeyIdentifier) && ((CACertificate.Extensions.Included & ExtSubjectKeyIdentifier) == ExtSubjectKeyIdentifier)) && SBUtils.__Global.CompareContent(SignerCert.Extensions.AuthorityKeyIdentifier.Value, CACertificate.Extensions.SubjectKeyIdentifier.Value));
						}

						// When no link was found, the handler decides; if it rejects, SignerCert
						// becomes null and the method returns false.
						if (!(Found || KeyMatches || NameMatches))
						{
							SignerValid = false;
							TriggerOCSPResponseSignerValid(Certificate, CACertificate, Response, SignerCert, ref SignerValid);
							if (!SignerValid)
								SignerCert = null;
						}
					}

					// Set for every signer other than the CA, so all delegated responders face the
					// key usage checks below.
					NameMatches = true;
				}

				if (SignerCert != null)
				{
					// A nonzero result from Validate means the response signature did not verify
					// against this signer.
					if (Response.Validate(SignerCert) != 0)
						return Result;
				   
					// A trusted or previously checked signer is accepted outright; any other
					// signer has its chain validated at ProducedAt without full chain validation.
					// If the signer is already on the validation stack, that inner validation is
					// skipped and Internalval keeps its initial value.
					if (!CheckIfTrusted(SignerCert))
					{
						if (!CertificatePresentInStack(SignerCert))
							InternalValidate(SignerCert, AdditionalCertificates, false, false, Response.ProducedAt,
								ref Internalval, ref Reason);

						Result = Internalval == SBX509.TSBCertificateValidity.cvOk;
						if (Result)
						{
							// A delegated signer must allow digitalSignature or nonRepudiation
							// when KeyUsage is present, and must list OCSP signing when
							// ExtendedKeyUsage is present; IgnoreRevocationKeyUsage lifts both
							// requirements.
							if (NameMatches)
							{
								if ((SignerCert.Extensions.Included & ExtKeyUsage) == ExtKeyUsage)
								{
									if ((!SignerCert.Extensions.KeyUsage.DigitalSignature && !SignerCert.Extensions.KeyUsage.NonRepudiation) && !FIgnoreRevocationKeyUsage)
									{
										Internalval = TSBCertificateValidity.cvInvalid;
										Reason = Reason | ReasonKeyUsage;
										Result = false;
									}
									
								}
								if ((SignerCert.Extensions.Included & ExtExtendedKeyUsage) == ExtExtendedKeyUsage)
								{
									if (!SignerCert.Extensions.ExtendedKeyUsage.OCSPSigning && !FIgnoreRevocationKeyUsage)
									{
										Internalval = TSBCertificateValidity.cvInvalid;
										Reason = Reason | ReasonKeyUsage;
										Result = false;
									}
									
								}
							}
						}
					}
					else
						Result = true;
				}
			}
			finally
			{
				FValidationStack.Remove(Response);
			}
			return Result;
		}

		/// <summary>
		/// Decides whether a CRL is usable. It finds the issuer by name, narrowed by key identifier
		/// when available, verifies the CRL signature, and validates the issuer's chain at the
		/// CRL's ThisUpdate time unless the issuer came from a trusted or checked store.
		/// </summary>
		protected internal bool ValidateCRL(SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, SBCRL.TElCertificateRevocationList CRL,
			System.DateTime ValidityMoment, ref int Reason)
		{
			SBX509.TElX509Certificate SignerCert;
			bool Found = false;
			SBX509.TSBCertificateValidity val = default(SBX509.TSBCertificateValidity);
			SBX509.TSBCertificateValidity Internalval = val;
			bool Result = false;
			if (FValidationStack.IndexOf(CRL) > -1)
			{
				Internalval = SBX509.TSBCertificateValidity.cvStorageError;
				return Result;
			}

			FValidationStack.Add(CRL);
			try
			{
				if ((CRL.Extensions.Included & CRLExtAuthorityKeyIdentifier) == CRLExtAuthorityKeyIdentifier)
				{
					// With an authority key identifier, the lookup also requires a matching
					// subject key identifier; otherwise the empty buffer makes it match by name
					// only.
					SignerCert = FindSignerCertificate(AdditionalCertificates, CRL.Issuer, CRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier, ref Found);
				}
				else
					SignerCert = FindSignerCertificate(AdditionalCertificates, CRL.Issuer, SBUtils.__Global.EmptyBuffer(), ref Found);
					   
				if (SignerCert != null)
				{
					if (CRL.Validate(SignerCert) != 0)
						return Result;
				   
					// Found set by the lookup means the signer came from checked or trusted storage,
					// and those signers are accepted without building their chain again.
					if (!Found)
					{
						if (!CertificatePresentInStack(SignerCert))
							InternalValidate(SignerCert, AdditionalCertificates, false, false, CRL.ThisUpdate,
								ref Internalval, ref Reason);

						Result = Internalval == SBX509.TSBCertificateValidity.cvOk;
						// An issuer that passed chain validation must still permit cRLSign when it
						// has a KeyUsage extension, unless IgnoreRevocationKeyUsage is set.
						if (Result && (SignerCert.Extensions.Included & ExtKeyUsage) == ExtKeyUsage)
						{
							if (!SignerCert.Extensions.KeyUsage.CRLSign && !FIgnoreRevocationKeyUsage)
							{
								Internalval = TSBCertificateValidity.cvInvalid;
								Reason = Reason | ReasonKeyUsage;
								Result = false;
							}
							
						}
					}
					else
						Result = true;
				}
			}
			finally
			{
				FValidationStack.Remove(CRL);
			}
			return Result;
		}

		/// <summary>
		/// Walks from Certificate towards a root, checking one link per pass and folding each
		/// result into Validity and Reason. The first link sets both directly, while a failing
		/// ancestor turns Validity into cvChainUnvalidated and adds its reasons. The walk ends at a
		/// self-signed root, a missing CA, a trusted stop, a handler returning DoContinue false, or
		/// an invalid link when CompleteChainValidation is false.
		/// </summary>
		protected internal void InternalValidate(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates,
			bool CompleteChainValidation, bool ResetCertificateCache, System.DateTime ValidityMoment,
			ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			SBX509.TElX509Certificate tempCert, tempCACert;
			bool tempCertIsTrusted = false;
			// Clearing the checked cache makes every link revalidate instead of being accepted as
			// previously checked.
			if (ResetCertificateCache)
				FCheckedCertificates.Clear();

			if (Certificate == null)
			{
				Validity = SBX509.TSBCertificateValidity.cvStorageError;
				return;
			}

			// Re-entry for a certificate already under validation, for example a CRL signer whose
			// chain leads back here, ends immediately with cvStorageError.
			if (FValidationStack.IndexOf(Certificate) > -1)
			{
				Validity = SBX509.TSBCertificateValidity.cvStorageError;
				return;
			}

			FValidationStack.Add(Certificate);
			try
			{
				tempCert = Certificate;
				// Certificates bundled with the subject become issuer candidates for FindCA and
				// FindSignerCertificate during this run.
				if (Certificate.Chain != null)
					FChainCertificates.ImportFrom(Certificate.Chain, false);

				while (true)
				{
					if (tempCert == null)
						break;

					TriggerBeforeValidation(tempCert);
					AddUsedCertificate(tempCert);
					bool Skip;
					SBX509.TSBCertificateValidity localValidity = SBX509.TSBCertificateValidity.cvOk;
					int Reasons = ReasonNone;
					Skip = false;
					// A blocked certificate is marked invalid; unless ValidateInvalidCertificates
					// is set, its remaining checks are skipped.
					if (CertificateIsBlocked(tempCert))
					{
						localValidity = SBX509.TSBCertificateValidity.cvInvalid;
						Reasons |= ReasonBlocked;
						if (!FValidateInvalidCertificates)
							Skip = true;
					}

					// For a skipped blocked link, tempCertIsTrusted keeps its value from the
					// previous pass, which may come from FindCA.
					if (!Skip)
						tempCertIsTrusted = CheckIfTrusted(tempCert);

					// A trusted certificate skips the period check when
					// CheckValidityPeriodForTrusted is off, and with
					// ForceCompleteChainValidationForTrusted off it also skips all further checks.
					if (Skip || (tempCertIsTrusted && (!CheckValidityPeriodForTrusted)))
					{
						if (!(FForceCompleteChainValidationForTrusted))
							Skip = true;
					}
					else
					{
						CheckValidityPeriod(tempCert, ValidityMoment, ref localValidity, ref Reasons);
						if ((localValidity == SBX509.TSBCertificateValidity.cvOk) && (tempCertIsTrusted))
						{
							if (!(FForceCompleteChainValidationForTrusted))
								Skip = true;
						}
						
					}
					// Once a link is invalid, its signature and revocation checks run only when
					// ValidateInvalidCertificates is set.
					if ((localValidity == SBX509.TSBCertificateValidity.cvInvalid) && (!FValidateInvalidCertificates))
						Skip = true;

					if ((tempCert.SelfSigned) || (tempCertIsTrusted && (!FForceCompleteChainValidationForTrusted)))
						tempCACert = null;
					else
					{
						// FindCA overwrites tempCertIsTrusted with whether the CA came from a
						// trusted or checked store. With forced chain validation off, this ends
						// the walk at this link through the test after the event.
						tempCACert = FindCA(AdditionalCertificates, tempCert, ref tempCertIsTrusted);
						if (tempCACert == null)
						{
							// A CA supplied by the handler is cached so that later lookups in this
							// and future runs find it without asking again.
							TriggerCACertificateNeeded(tempCert, ref tempCACert);
							if (tempCACert != null)
								FCachedCACertificates.Add(tempCACert, false);
						}
						
					}

					if (!Skip)
					{
						if (tempCert.SelfSigned)
						{
							// A self-signed certificate is its own CA, so it is reported to the
							// event with itself in that role. Its signature must verify, and it
							// counts as cvOk only when it is trusted.
							tempCACert = tempCert;
							if (!tempCert.Validate())
							{
								Reasons |= ReasonInvalidSignature;
								localValidity = TSBCertificateValidity.cvInvalid;
							}
							else if (tempCertIsTrusted)
								localValidity = TSBCertificateValidity.cvOk;
							else
								localValidity = TSBCertificateValidity.cvSelfSigned;

							// ImplicitlyTrustSelfSignedCertificates upgrades a good, untrusted
							// self-signed certificate from cvSelfSigned to cvOk.
							if (((FImplicitlyTrustSelfSignedCertificates) && (localValidity == SBX509.TSBCertificateValidity.cvSelfSigned)))
								localValidity = TSBCertificateValidity.cvOk;
							
						}
						else if (tempCACert == null)
						{
							localValidity = TSBCertificateValidity.cvInvalid;
							Reasons |= ReasonNoCACertificate;
						}
						else
						{
							Reasons &= ~ReasonNoCACertificate;
							// The CA's keyCertSign bit is enforced only for version 3 or later
							// certificates that carry KeyUsage, unless IgnoreCAKeyUsage is set.
							if ((!IgnoreCAKeyUsage) && (tempCACert.Version >= 3) && ((tempCACert.Extensions.Included & ExtKeyUsage) == ExtKeyUsage) && !tempCACert.Extensions.KeyUsage.KeyCertSign)
							{
								localValidity = TSBCertificateValidity.cvInvalid;
								Reasons |= ReasonCAKeyUsage;
							}
							else if (!(tempCert.ValidateWithCA(tempCACert)))
							{
								Reasons |= ReasonInvalidSignature;
								localValidity = TSBCertificateValidity.cvInvalid;
							}
							
						}
						// Revocation is checked for every non-self-signed link, and for
						// self-signed ones only when ForceRevocationCheckForRoot is set.
						if (tempCert.SelfSigned ? FForceRevocationCheckForRoot : true)
						{
							bool crlexists = false;
							bool ocspexists = false;
							// In rcpCheckBoth mode, CRL and then OCSP both run, each only while
							// the link is not yet invalid or ValidateInvalidCertificates is set.
							if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpCheckBoth)
							{
								if (CheckCRL && (localValidity != SBX509.TSBCertificateValidity.cvInvalid || FValidateInvalidCertificates))
									PerformCRLCheck(AdditionalCertificates, tempCert, tempCACert, ValidityMoment, ref localValidity, ref Reasons, ref crlexists);
								if (CheckOCSP && (localValidity != SBX509.TSBCertificateValidity.cvInvalid || FValidateInvalidCertificates))
									PerformOCSPCheck(AdditionalCertificates, tempCert, tempCACert, ValidityMoment, ref localValidity, ref Reasons, ref ocspexists);
							}
							else if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpCheckOCSPFirst)
							{
								if (CheckOCSP && (localValidity != SBX509.TSBCertificateValidity.cvInvalid || FValidateInvalidCertificates))
									PerformOCSPCheck(AdditionalCertificates, tempCert, tempCACert, ValidityMoment, ref localValidity, ref Reasons, ref ocspexists);
								// OCSP goes first; the CRL check runs when the certificate had no
								// OCSP source at all, or when OCSP left NoValidatedOCSPResponse
								// set in this link's reasons.
								if (ocspexists ? ((Reasons & ReasonNoValidatedOCSPResponse) == ReasonNoValidatedOCSPResponse) : true)
								{
									if (CheckCRL && (localValidity != SBX509.TSBCertificateValidity.cvInvalid || FValidateInvalidCertificates))
										PerformCRLCheck(AdditionalCertificates, tempCert, tempCACert, ValidityMoment, ref localValidity, ref Reasons, ref crlexists);
								}
								
							}
							else if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpCheckCRLFirst)
							{
								if (CheckCRL && (localValidity != SBX509.TSBCertificateValidity.cvInvalid || FValidateInvalidCertificates))
									PerformCRLCheck(AdditionalCertificates, tempCert, tempCACert, ValidityMoment, ref localValidity, ref Reasons, ref crlexists);
								// Mirror of the OCSP-first case: OCSP is consulted when no CRL
								// source existed or when no validated CRL was obtained.
								if (crlexists ? ((Reasons & ReasonNoValidatedCRL) == ReasonNoValidatedCRL) : true)
								{
									if (CheckOCSP && (localValidity != SBX509.TSBCertificateValidity.cvInvalid || FValidateInvalidCertificates))
										PerformOCSPCheck(AdditionalCertificates, tempCert, tempCACert, ValidityMoment, ref localValidity, ref Reasons, ref ocspexists);
								}
								
							}
							// MandatoryRevocationCheck applies only when neither specific
							// mandatory flag is set. It fails the link when every source that
							// exists lacked a validated answer, and it does not fail a certificate
							// that has neither a CRL nor an OCSP source.
							if (((!FMandatoryCRLCheck) && (!FMandatoryOCSPCheck)) && (FMandatoryRevocationCheck))
							{
								if (((crlexists) && (!ocspexists) && ((Reasons & ReasonNoValidatedCRL) == ReasonNoValidatedCRL)) ||
									((ocspexists) && (!crlexists) && ((Reasons & ReasonNoValidatedOCSPResponse) == ReasonNoValidatedOCSPResponse)) ||
									((crlexists) && (ocspexists) && ((Reasons & ReasonNoValidatedCRL) == ReasonNoValidatedCRL) && ((Reasons & ReasonNoValidatedOCSPResponse) == ReasonNoValidatedOCSPResponse)))
								{
									localValidity = TSBCertificateValidity.cvInvalid;
								}
								
							}
						}
					}

					bool DoContinue;
					// By default the walk continues only after a cvOk link; the handler may
					// override this in either direction.
					DoContinue = (localValidity == SBX509.TSBCertificateValidity.cvOk);

					TriggerAfterValidation(tempCert, tempCACert, ref localValidity, ref Reasons, ref DoContinue);
					// Reached when tempCertIsTrusted is set and forced chain validation is off:
					// this link's result becomes the final Validity and Reason, and the walk
					// stops.
					if ((tempCertIsTrusted && (!FForceCompleteChainValidationForTrusted)))
					{
						Validity = localValidity;
						Reason = Reasons;
						break;
					}
					else if (ReferenceEquals(tempCert, Certificate))
					{
						Validity = localValidity;
						Reason = Reasons;
					}
					else
					{
						// An ancestor failure is reported as cvChainUnvalidated, and its reason
						// bits are combined into Reason by addition.
						if (localValidity != SBX509.TSBCertificateValidity.cvOk)
							Validity = TSBCertificateValidity.cvChainUnvalidated;
						if (Reasons != ReasonNone)
							Reason = Reason + Reasons;
					}
					if (!DoContinue)
						break;
					
					// Only links reached while the overall Validity is still cvOk enter the
					// checked cache; other links are removed from it so a stale success is not
					// reused.
					if ((localValidity == TSBCertificateValidity.cvInvalid) && (!CompleteChainValidation))
						break;
					else if (Validity == SBX509.TSBCertificateValidity.cvOk)
						FCheckedCertificates.Add(tempCert, true);
					else
						RemoveCertificateFromChecked(tempCert);

					// Clearing the CA for a self-signed link ends the loop on the next pass
					// instead of revisiting the same certificate.
					if (tempCert.SelfSigned)
						tempCACert = null;
					tempCert = tempCACert;
				}
			}
			finally
			{
				FValidationStack.Remove(Certificate);
			}
		}

		/// <summary>
		/// A certificate counts as trusted when it equals an entry in any trusted storage, or an
		/// entry cached as checked by an earlier successful link.
		/// </summary>
		protected internal bool CheckIfTrusted(SBX509.TElX509Certificate Certificate)
		{
			int i;
			bool Result = false;

			for (i = 0; i < FTrustedCertificates.Count; i++)
				if (FindCertificateInStorage(Certificate, (FTrustedCertificates[i] as SBCustomCertStorage.TElCustomCertStorage)) > -1)
				{
					Result = true;
					return Result;
				}

			if (FindCertificateInStorage(Certificate, FCheckedCertificates) > -1)
				Result = true;

			return Result;
		}

		/// <summary>
		/// Sets NotYetValid and/or Expired bits against ValidityMoment, treating an empty (OLE date
		/// zero) moment as the current UTC time. It never resets Validity to cvOk, so earlier
		/// failures persist.
		/// </summary>
		protected internal void CheckValidityPeriod(SBX509.TElX509Certificate Certificate, System.DateTime ValidityMoment,
			ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			double tempDate = SBUtils.__Global.DateTimeToOADate(ValidityMoment);
			if (tempDate == 0)
				tempDate = SBUtils.__Global.DateTimeToOADate(System.DateTime.Now.ToUniversalTime());

			if (SBUtils.__Global.DateTimeToOADate(Certificate.ValidFrom) > tempDate)
			{
				Reason = Reason | ReasonNotYetValid;
				Validity = TSBCertificateValidity.cvInvalid;
			}
			if (SBUtils.__Global.DateTimeToOADate(Certificate.ValidTo) < tempDate)
			{
				Reason = Reason | ReasonExpired;
				Validity = TSBCertificateValidity.cvInvalid;
			}
		}

		/// <summary>
		/// Looks up a signer by subject name and, if given, key identifier. The search order is:
		/// additional certificates (not trusted), checked (sets Trusted), chain (not trusted),
		/// trusted (sets Trusted), then known (not trusted). An empty identifier matches by name only.
		/// </summary>
		protected internal SBX509.TElX509Certificate FindSignerCertificate(SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates,
			SBRDN.TElRelativeDistinguishedName Signer, byte[] SignerKeyIdentifier, ref bool Trusted)
		{
			int i, j;
			SBCustomCertStorage.TElCertificateLookup cl;
			SBX509.TElX509Certificate Result = null;
			Trusted = false;
			// The lookup object is created per call and freed in the finally block, including on
			// the early returns below.
			cl = new SBCustomCertStorage.TElCertificateLookup((SBUtils.Component)null);
			try 
			{
				cl.SubjectRDN.Assign(Signer);
				cl.Criteria = LookupCriteriaSubjectRDN;
				cl.Options = 1;
				// A null or empty identifier leaves the lookup matching by subject name alone.
				if ((((SignerKeyIdentifier != null) ? SignerKeyIdentifier.Length : 0)) > 0)
				{
					cl.SubjectKeyIdentifier = SignerKeyIdentifier;
					cl.Criteria = cl.Criteria | LookupCriteriaSubjectKeyIdentifier;
					cl.Options = (short)(cl.Options | 2);
				}
				
				if (AdditionalCertificates != null)
				{
					i = AdditionalCertificates.FindFirst(cl);
					if (i != -1)
					{
						Result = AdditionalCertificates[i];
						return Result;
					}
					
				}
				i = FCheckedCertificates.FindFirst(cl);
				if (i != -1)
				{
					Result = FCheckedCertificates[i];
					Trusted = true;
					return Result;
				}
				
				i = FChainCertificates.FindFirst(cl);
				if (i != -1)
				{
					Result = FChainCertificates[i];
					return Result;
				}

				
				for (j = 0; j < (FTrustedCertificates.Count - 1 + 1); j++)
				{
					i = (FTrustedCertificates[j] as SBCustomCertStorage.TElCustomCertStorage).FindFirst(cl);
					if (i != -1)
					{
						Result = (FTrustedCertificates[j] as SBCustomCertStorage.TElCustomCertStorage)[i];
						Trusted = true;
						return Result;
					}
					
				}

				for (j = 0; j < (FKnownCertificates.Count - 1 + 1); j++)
				{
					i = (FKnownCertificates[j] as SBCustomCertStorage.TElCustomCertStorage).FindFirst(cl);
					if (i != -1)
					{
						Result = (FKnownCertificates[j] as SBCustomCertStorage.TElCustomCertStorage)[i];
						return Result;
					}
					
				}

			}
			finally
			{
				object TempObj__ = cl;
				SBUtils.__Global.FreeAndNil(ref TempObj__);
				cl = (SBCustomCertStorage.TElCertificateLookup)TempObj__;
			}
			return Result;
		}

		/// <summary>
		/// Finds the issuer of Certificate in the same store order as FindSignerCertificate, then
		/// in the retrieved-CA cache, and finally by downloading from the CA-issuer locations in
		/// the authority information access extension. Only the checked and trusted stores set
		/// Trusted.
		/// </summary>
		protected internal SBX509.TElX509Certificate FindCA(SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates,
			SBX509.TElX509Certificate Certificate, ref bool Trusted)
		{
			int i, j, c;
			SBX509Ext.TElAccessDescription description;
			SBX509Ext.TElGeneralName name;
			string retLocation = null;
			Trusted = false;
			SBCertRetriever.TElCustomCertificateRetriever retr;
			SBRDN.TElRDNConverter converter;
			SBX509.TElX509Certificate Result = null;
			// A hit in the caller's additional store is returned as untrusted even when the same
			// CA also sits in a trusted store searched later.
			if (AdditionalCertificates != null)
			{
				i = AdditionalCertificates.GetIssuerCertificate(Certificate);
				if (i != -1)
				{
					Result = AdditionalCertificates[i];
					return Result;
				}
				
			}

			i = FCheckedCertificates.GetIssuerCertificate(Certificate);
			if (i != -1)
			{
				Result = FCheckedCertificates[i];
				Trusted = true;
				return Result;
			}

			i = FChainCertificates.GetIssuerCertificate(Certificate);
			if (i != -1)
			{
				Result = FChainCertificates[i];
				return Result;
			}

			
			for (j = 0; j < FTrustedCertificates.Count; j++)
			{
				i = (FTrustedCertificates[j] as SBCustomCertStorage.TElCustomCertStorage).GetIssuerCertificate(Certificate);
				if (i != -1)
				{
					Result = (FTrustedCertificates[j] as SBCustomCertStorage.TElCustomCertStorage)[i];
					Trusted = true;
					return Result;
				}
				
			}

			for (j = 0; j < FKnownCertificates.Count; j++)
			{
				i = (FKnownCertificates[j] as SBCustomCertStorage.TElCustomCertStorage).GetIssuerCertificate(Certificate);
				if (i != -1)
				{
					Result = (FKnownCertificates[j] as SBCustomCertStorage.TElCustomCertStorage)[i];
					return Result;
				}
				
			}

			i = FCachedCACertificates.GetIssuerCertificate(Certificate);
			if (i != -1)
			{
				Result = FCachedCACertificates[i];
				return Result;
			}

			
			// Download is the last resort: each authority information access entry whose method is
			// CA issuer is tried in order until one yields a certificate.
			if ((Certificate.Extensions.Included & ExtAuthorityInformationAccess) == ExtAuthorityInformationAccess)
			{
				c = Certificate.Extensions.AuthorityInformationAccess.Count;
				if (c > 0)
				{
					for (i = 0; i < c; i++)
					{
						description = Certificate.Extensions.AuthorityInformationAccess[i];
						if (SBUtils.__Global.CompareContent(description.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_CAISSUER))
						{
							name = description.AccessLocation;
							if (name != null)
							{
								if (name.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
								{
									retLocation = name.UniformResourceIdentifier;
								}
								else if (name.NameType == SBX509Ext.TSBGeneralName.gnDirectoryName)
								{
									converter = new SBRDN.TElRDNConverter();
									converter.Separator = ",";
									converter.InsertSeparatorPrefix = false;
									try
									{
										retLocation = converter.SaveToDNString(name.DirectoryName);
									}
									finally
									{
										object TempObj__ = converter;
										SBUtils.__Global.FreeAndNil(ref TempObj__);
										converter = (SBRDN.TElRDNConverter)TempObj__;
									}
								}
								else
									retLocation = "";
								// An empty location, which unsupported name types produce, is
								// skipped without calling any retriever.
								if (retLocation != "")
								{
									retr = GetCertificateRetriever(name.NameType, retLocation);
									TriggerBeforeCertificateRetrieverUse(Certificate, name.NameType, retLocation, ref retr);
									if (retr != null)
									{
										// A retriever exception is ignored, and the next access
										// description is tried; a retrieved certificate is cached
										// before the event fires.
										try
										{
											Result = retr.RetrieveCertificate(Certificate, name.NameType, retLocation);
											FCachedCACertificates.Add(Result, false);
										}
										catch (Exception)
										{}
									}
									
									if (Result != null)
									{
										TriggerCACertificateRetrieved(Certificate, name.NameType, retLocation, Result);
										return Result;
									}
									
								}
								
							}
							
						}
						
					}
				}
				
			}

			return Result;
		}

		/// <summary>
		/// Linear search comparing with Equals; returns the first matching index or -1, so an empty
		/// storage always gives -1.
		/// </summary>
		protected internal int FindCertificateInStorage(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			int i;
			int Result = -1;
			
			for (i = 0; i < Storage.Count; i++)
				if (Certificate.Equals(Storage[i]))
				{
					Result = i;
					return Result;
				}
				
			return Result;
		}

		/// <summary>
		/// A certificate is blocked when it equals an entry in any registered blocked storage.
		/// </summary>
		protected internal bool CertificateIsBlocked(SBX509.TElX509Certificate Certificate)
		{
			int i;
			bool Result = false;

			for (i = 0; i < FBlockedCertificates.Count; i++)
				if (FindCertificateInStorage(Certificate, (FBlockedCertificates[i] as SBCustomCertStorage.TElCustomCertStorage)) != -1)
				{
					Result = true;
					return Result;
				}
				
			return Result;
		}

		/// <summary>
		/// Applies one OCSP response to the certificate. Found tells whether it covers the pair. If
		/// so, an unvalidated signer and a non-good status each mark the link invalid
		/// independently, so both bits can be set together.
		/// </summary>
		protected internal void CheckOCSPResponse(SBOCSPClient.TElOCSPResponse Response, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates,
			SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, System.DateTime ValidityMoment, ref bool Found,
			ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			SBOCSPClient.TElOCSPSingleResponse SingleResponse;
			int ind = Response.FindResponse(Certificate, CACertificate);
			Found = !(ind == -1);
			if (Found)
			{
				// Recorded as used before validation, so the Used list shows every response
				// consulted, including rejected ones.
				AddUsedOCSPResponse(Response);
				if (!ValidateOCSP(AdditionalCertificates, Certificate, CACertificate, Response, ValidityMoment, ref Reason))
				{
					TriggerOCSPError(Certificate, "", null, OCSPErrorValidationFailed);
					Validity = TSBCertificateValidity.cvInvalid;
					Reason = Reason | ReasonNoValidatedOCSPResponse;
				}

				SingleResponse = Response[ind];
				if (SingleResponse.CertStatus != TSBCertificateStatus.csGood)
				{
					// Any status other than good fails, except a revocation that happened after
					// ValidityMoment: revoked at M + 1h while validating at M is not flagged. With
					// an empty moment, every revocation counts.
					if ((SingleResponse.CertStatus != TSBCertificateStatus.csRevoked) ||
						SBUtils.__Global.IsEmptyDateTime(ValidityMoment) ||
						(SingleResponse.RevocationTime <= ValidityMoment))
					{
						TriggerOCSPError(Certificate, "", null, OCSPErrorCertificateRevoked);
						Validity = TSBCertificateValidity.cvInvalid;
						Reason = Reason | ReasonRevoked;
					}
				}
			}

		}

		/// <summary>
		/// Checks OCSP for one link. A matching response in the known list is used without network
		/// access; otherwise the responder at each OCSP location in the certificate's AIA is
		/// queried. OcspExistsForCert reports whether any OCSP source existed, which
		/// InternalValidate uses for fallback and mandatory decisions.
		/// </summary>
		protected internal void PerformOCSPCheck(SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, SBX509.TElX509Certificate Certificate,
			SBX509.TElX509Certificate CACertificate, System.DateTime ValidityMoment,
			ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool OcspExistsForCert)
		{
			SBOCSPClient.TElOCSPClient Client = null;
			int errorCode, i;
			SBX509Ext.TElAccessDescription description;
			string ResponderURL = null;
			SBOCSPClient.TElOCSPResponse Response;
			
			bool f;
			short res = 0;
			byte[] buff = null;
			SBCustomCertStorage.TElMemoryCertStorage certs, caCerts;
			bool Found = false;

			OcspExistsForCert = false;
			Response = FindMatchingOCSP(Certificate, CACertificate, FKnownOCSPResponses, ValidityMoment);
			if (Response != null)
			{
				// The known response stays owned by FKnownOCSPResponses and is not freed here.
				CheckOCSPResponse(Response, AdditionalCertificates, Certificate, CACertificate, ValidityMoment, ref Found, ref Validity, ref Reason);
				TriggerAfterOCSPResponseUse(Certificate, CACertificate, Response);
				OcspExistsForCert = true;
			}
			else
			{
				if (Certificate.Extensions != null && Certificate.Extensions.AuthorityInformationAccess != null && (Certificate.Extensions.Included & ExtAuthorityInformationAccess) != 0 && Certificate.Extensions.AuthorityInformationAccess.Count > 0)
				{
					// f starts true and is set false for each OCSP location attempted, becoming
					// true again only when that location returns a response that leaves the link
					// valid. After the loop it reflects the last OCSP location tried.
					f = true;
					for (i = 0; i < Certificate.Extensions.AuthorityInformationAccess.Count; i++)
					{
						description = Certificate.Extensions.AuthorityInformationAccess[i];
						if (SBUtils.__Global.CompareContent(description.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
						{
							OcspExistsForCert = true;
							f = false;
							// The OCSP access location is read as a URI without checking its name
							// type.
							ResponderURL = description.AccessLocation.UniformResourceIdentifier;
							Client = GetOCSPClient(ResponderURL);
							TriggerBeforeOCSPClientUse(Certificate, CACertificate, ResponderURL, ref Client);
							if (Client != null)
							{
								Client.URL = ResponderURL;
								// The client is given temporary storages holding just this
								// certificate and its CA, so the request names exactly that pair;
								// both storages are freed in finally blocks.
								certs = new SBCustomCertStorage.TElMemoryCertStorage();
								try
								{
									caCerts = new SBCustomCertStorage.TElMemoryCertStorage();
									try
									{
										certs.Add(Certificate, false);
										caCerts.Add(CACertificate, false);
										Client.CertStorage = certs;
										Client.IssuerCertStorage = caCerts;
										try
										{
											errorCode = Client.PerformRequest(ref res, ref buff);
										}
										catch (Exception)
										{
											TriggerOCSPError(Certificate, ResponderURL, Client, OCSPErrorRequestFailed);
											errorCode = OCSPInternalError;
										}
										// Success needs both a zero error code from the client and
										// a zero response status in res.
										if (errorCode == 0 && res == 0)
										{
											Response = new SBOCSPClient.TElOCSPResponse();
											try
											{
												// With PromoteLongOCSPResponses, the response is
												// parsed from the raw bytes in buff instead of being
												// copied from the client's parsed object.
												if (!FPromoteLongOCSPResponses)
												{
													Response.Assign(Client.Response);
												}
												else
												{
													Response.Load(buff, 0, (((buff != null) ? buff.Length : 0)));
												}

												CheckOCSPResponse(Response, AdditionalCertificates, Certificate, CACertificate, ValidityMoment, ref Found, ref Validity, ref Reason);
												if (!Found)
												{
													TriggerOCSPError(Certificate, ResponderURL, Client, OCSPErrorNoMatchingResponse);
													Validity = TSBCertificateValidity.cvInvalid;
													Reason = Reason | ReasonNoValidatedOCSPResponse;
												}

												TriggerAfterOCSPResponseUse(Certificate, CACertificate, Response);
												// An invalid outcome returns at once, skipping the
												// remaining locations and the post-loop failure
												// report; the finally block still frees the
												// response.
												if (Validity == SBX509.TSBCertificateValidity.cvInvalid)
													return;

												f = true;
											}
											finally
											{
												object TempObj__ = Response;
												SBUtils.__Global.FreeAndNil(ref TempObj__);
												Response = (SBOCSPClient.TElOCSPResponse)TempObj__;
											}
											
										}
										else
										{
											
											TriggerOCSPError(Certificate, ResponderURL, Client, OCSPErrorRequestFailed);
										}
									}
									finally
									{
										object TempObj2__ = caCerts;
										SBUtils.__Global.FreeAndNil(ref TempObj2__);
										caCerts = (SBCustomCertStorage.TElMemoryCertStorage)TempObj2__;
									}
								}
								finally
								{
									object TempObj3__ = certs;
									SBUtils.__Global.FreeAndNil(ref TempObj3__);
									certs = (SBCustomCertStorage.TElMemoryCertStorage)TempObj3__;
								}
								
							}
							else
							{
								
								TriggerOCSPError(Certificate, ResponderURL, Client, OCSPErrorNoClient);
							}
						}
						
					}
					// Reached when the last attempted OCSP location produced no acceptable
					// response. The reason bit is always set, but the link is made invalid only
					// under MandatoryOCSPCheck.
					if (!f)
					{
						TriggerOCSPError(Certificate, ResponderURL, Client, OCSPErrorNoMatchingResponse);
						Reason = Reason | ReasonNoValidatedOCSPResponse;
						if (MandatoryOCSPCheck)
							Validity = SBX509.TSBCertificateValidity.cvInvalid;
						
					}
				}
				
			}

		}

		/// <summary>
		/// Checks CRLs for one link. It gathers them with RetrieveCRLs, validates each one's
		/// issuer, and marks the link revoked if a validated CRL lists the certificate as revoked
		/// by ValidityMoment. CrlExistsForCert reports whether a CRL source exists for the fallback
		/// decisions.
		/// </summary>
		protected internal void PerformCRLCheck(SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, SBX509.TElX509Certificate Certificate,
			SBX509.TElX509Certificate CACertificate, System.DateTime ValidityMoment,
			ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool CrlExistsForCert)
		{
			
			if (FLookupCRLByNameIfDPNotPresent)
			{
				CrlExistsForCert = true;
			}
			else
			{
				CrlExistsForCert = ((Certificate.Extensions != null) && (Certificate.Extensions.CRLDistributionPoints != null) && ((Certificate.Extensions.Included & ExtCRLDistributionPoints) != 0));
			}
			
			int i;
			SBCRLStorage.TElCustomCRLStorage CrlStorage;
			string CRLLocation;
			SBCRL.TElCertificateRevocationList CRL;
			SBCRL.TElRevocationItem RevokedCertificate;
			bool f;
			CrlStorage = new SBCRLStorage.TElMemoryCRLStorage();
			try
			{
				
				try
				{
					// The exception from a mandatory retrieval failure is turned into an invalid
					// link with NoValidatedCRL instead of propagating.
					CRLLocation = RetrieveCRLs(Certificate, CACertificate, CrlStorage, ValidityMoment, ref Reason);
				}
				catch (EElValidationFailedInternalError)
				{
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
					Reason = Reason | ReasonNoValidatedCRL;
					return;
				}
				
				// When nothing was gathered, this loop sets nothing; NoValidatedCRL then comes
				// only from failures that RetrieveCRLs recorded.
				for (i = 0; i <= CrlStorage.Count - 1; i++)
				{
					CRL = CrlStorage[i];
					AddUsedCRL(CRL);
					if (ValidateCRL(AdditionalCertificates, CRL, ValidityMoment, ref Reason))
					{
						try
						{
							int j;
							j = CRL.IndexOf(Certificate);
							if (j > -1)
							{
								RevokedCertificate = CRL[j];
								f = true;
								// When the entry's extension flag 1 is set, its reason code is
								// read; an entry marked for removal from the CRL is not treated as
								// a revocation.
								if ((RevokedCertificate.Extensions.Included & 1) == 1)
								{
									f = !RevokedCertificate.Extensions.ReasonCode.RemoveFromCRL && !(RevokedCertificate.Extensions.ReasonCode.Reason == TSBRevocationReason.crRemoveFromCRL);
								}
								   

								// Revoked on or before the moment counts; an entry revoked at M +
								// 1h does not fail validation at M. An empty moment treats every
								// listed entry as revoked.
								if ((f) && (SBUtils.__Global.IsEmptyDateTime(ValidityMoment) || (RevokedCertificate.RevocationDate <= ValidityMoment)))
								{
									TriggerCRLError(Certificate, CRLLocation, null, CRLErrorCertificateRevoked);
									Validity = TSBCertificateValidity.cvInvalid;
									Reason = Reason | ReasonRevoked;
									break;
								}
								
							}

						}
						finally
						{
							// Fires for every validated CRL, including the one that ends the loop
							// on revocation, because it sits in a finally block.
							TriggerAfterCRLUse(Certificate, CACertificate, CRL);
						}
					
					}
					else
					{
						
						// An unvalidated CRL only adds a reason bit unless MandatoryCRLCheck is
						// set, in which case the link fails and the remaining CRLs are skipped.
						TriggerCRLError(Certificate, CRLLocation, null, CRLErrorValidationFailed);
						Reason = Reason | ReasonNoValidatedCRL;
						if (MandatoryCRLCheck)
						{
							Validity = TSBCertificateValidity.cvInvalid;
							break;
						}
						
					}

				}

			}
			finally
			{
				object TempObj__ = CrlStorage;
				SBUtils.__Global.FreeAndNil(ref TempObj__);
				CrlStorage = (SBCRLStorage.TElCustomCRLStorage)TempObj__;
			}
		}

		protected internal void RemoveCertificateFromChecked(SBX509.TElX509Certificate Certificate)
		{
			int i = FindCertificateInStorage(Certificate, FCheckedCertificates);
			if (i != -1)
				FCheckedCertificates.Remove(i);
			
		}

		/// <summary>
		/// Scans the validation stack for a certificate equal to Cert, skipping CRL and OCSP
		/// response entries; ValidateOCSP and ValidateCRL use it to avoid revalidating a signer
		/// that is already in progress.
		/// </summary>
		protected internal bool CertificatePresentInStack(SBX509.TElX509Certificate Cert)
		{
			int j;
			bool Result = false;
			for (j = 0; j < FValidationStack.Count; j++)
			{
				if ((FValidationStack[j] is SBX509.TElX509Certificate) && (FValidationStack[j] as SBX509.TElX509Certificate).Equals(Cert))
				{
					Result = true;
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Frees the checked, chain and cached-CA storages and the registration lists.
		/// Caller-supplied storages are only removed from their lists, while the owned known OCSP
		/// response copies are freed by ClearKnownOCSPResponses.
		/// </summary>
		protected internal void DeleteStorages()
		{
			
			object TempObj__ = FCheckedCertificates;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FCheckedCertificates = (SBCustomCertStorage.TElMemoryCertStorage)TempObj__;
			
			TempObj__ = FChainCertificates;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FChainCertificates = (SBCustomCertStorage.TElMemoryCertStorage)TempObj__;
			
			TempObj__ = FCachedCACertificates;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FCachedCACertificates = (SBCustomCertStorage.TElMemoryCertStorage)TempObj__;
			
			ClearTrustedCertificates();
			TempObj__ = FTrustedCertificates;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FTrustedCertificates = (SBUtils.ArrayList)TempObj__;
			
			ClearKnownCertificates();
			TempObj__ = FKnownCertificates;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FKnownCertificates = (SBUtils.ArrayList)TempObj__;
			
			ClearBlockedCertificates();
			TempObj__ = FBlockedCertificates;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FBlockedCertificates = (SBUtils.ArrayList)TempObj__;
			
			ClearKnownCRLs();
			TempObj__ = FKnownCRLs;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FKnownCRLs = (SBUtils.ArrayList)TempObj__;
			
			ClearKnownOCSPResponses();
			TempObj__ = FKnownOCSPResponses;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FKnownOCSPResponses = (SBUtils.ArrayList)TempObj__;
		}

		/// <summary>
		/// Frees every cached CRL retriever and then the list itself; the OCSP client and
		/// certificate retriever versions below work the same way.
		/// </summary>
		protected internal void DeleteCRLRetrievers()
		{
			{
				int TmpI__;
				int tmp = FCRLRetrievers.Count - 1;
				TmpI__ = 0;
				if (TmpI__ <= tmp)
					do
					{
						(FCRLRetrievers[TmpI__] as SBCRLStorage.TElCustomCRLRetriever).Free();
						TmpI__++;
					} while (TmpI__ != tmp + 1);
			}
			object TempObj__ = FCRLRetrievers;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FCRLRetrievers = (SBUtils.ArrayList)TempObj__;
		}

		protected internal void DeleteOCSPClients()
		{
			{
				int TmpI__;
				int tmp = FOCSPClients.Count - 1;
				TmpI__ = 0;
				if (TmpI__ <= tmp)
					do
					{
						(FOCSPClients[TmpI__] as SBOCSPClient.TElOCSPClient).Free();
						TmpI__++;
					} while (TmpI__ != tmp + 1);
			}
			object TempObj__ = FOCSPClients;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FOCSPClients = (SBUtils.ArrayList)TempObj__;
		}

		protected internal void DeleteCertificateRetrievers()
		{
			{
				int TmpI__;
				int tmp = FCertificateRetrievers.Count - 1;
				TmpI__ = 0;
				if (TmpI__ <= tmp)
					do
					{
						(FCertificateRetrievers[TmpI__] as SBCertRetriever.TElCustomCertificateRetriever).Free();
						TmpI__++;
					} while (TmpI__ != tmp + 1);
			}
			object TempObj__ = FCertificateRetrievers;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FCertificateRetrievers = (SBUtils.ArrayList)TempObj__;
		}

		/// <summary>
		/// Adds a certificate to the used list only if it is not already there, so each link
		/// appears once even when revisited.
		/// </summary>
		protected internal void AddUsedCertificate(SBX509.TElX509Certificate Cert)
		{
			if (FUsedCertificates.IndexOf(Cert) < 0)
				FUsedCertificates.Add(Cert, false);
			
		}

		protected internal void AddUsedCRL(SBCRL.TElCertificateRevocationList Crl)
		{
			if (FUsedCRLs.IndexOf(Crl) < 0)
				FUsedCRLs.Add(Crl);
			
		}

		/// <summary>
		/// Deduplicates by response content with EqualsTo and stores a copy, because callers such
		/// as PerformOCSPCheck free their own response object afterwards.
		/// </summary>
		protected internal void AddUsedOCSPResponse(SBOCSPClient.TElOCSPResponse OcspResp)
		{
			SBOCSPClient.TElOCSPResponse N;
			int i;
			bool Found = false;
			
			for (i = 0; i < FUsedOCSPResponses.Count; i++)
				if ((FUsedOCSPResponses[i] as SBOCSPClient.TElOCSPResponse).EqualsTo(OcspResp))
				{
					Found = true;
					break;
				}

			if (!Found)
			{
				N = new SBOCSPClient.TElOCSPResponse();
				N.Assign(OcspResp);
				FUsedOCSPResponses.Add(N);
			}

		}

		/// <summary>
		/// Empties all three used records, freeing the stored OCSP copies before the list is
		/// cleared.
		/// </summary>
		protected internal void ClearUsedValidationInfo()
		{
			FUsedCertificates.Clear();
			FUsedCRLs.Clear();
			{
				int TmpI__;
				int tmp = FUsedOCSPResponses.Count - 1;
				TmpI__ = 0;
				if (TmpI__ <= tmp)
					do
					{
						(FUsedOCSPResponses[TmpI__] as SBOCSPClient.TElOCSPResponse).Free();
						TmpI__++;
					} while (TmpI__ != tmp + 1);
			}
			FUsedOCSPResponses.Clear();
		}

		/// <summary>
		/// Returns null in OfflineMode. Otherwise it reuses the first cached retriever supporting
		/// the location, or asks the manager and caches its answer; the OCSP client and CRL
		/// retriever lookups below follow the same pattern.
		/// </summary>
		protected internal SBCertRetriever.TElCustomCertificateRetriever GetCertificateRetriever(SBX509Ext.TSBGeneralName NameType, string Location)
		{
			int i;
			SBCertRetriever.TElCustomCertificateRetriever Result = null;
			if (FOfflineMode)
				return Result;
			
			for (i = 0; i < FCertificateRetrievers.Count; i++)
				if ((FCertificateRetrievers[i] as SBCertRetriever.TElCustomCertificateRetriever).SupportsLocation(NameType, Location))
				{
					Result = (FCertificateRetrievers[i] as SBCertRetriever.TElCustomCertificateRetriever);
					break;
				}

			if (Result == null)
			{
				Result = FCertRetrieverManager.FindCertificateRetrieverByLocation(NameType, Location, this);
				if (Result != null)
					FCertificateRetrievers.Add(Result);
				
			}

			return Result;
		}

		protected internal SBOCSPClient.TElOCSPClient GetOCSPClient(string Location)
		{
			int i;
			SBOCSPClient.TElOCSPClient Result = null;
			if (FOfflineMode)
				return Result;
			
			for (i = 0; i < FOCSPClients.Count; i++)
				if ((FOCSPClients[i] as SBOCSPClient.TElOCSPClient).SupportsLocation(Location))
				{
					Result = (FOCSPClients[i] as SBOCSPClient.TElOCSPClient);
					break;
				}

			if (Result == null)
			{
				Result = FOCSPClientManager.FindOCSPClientByLocation(Location, this);
				if (Result != null)
					FOCSPClients.Add(Result);
				
			}

			return Result;
		}

		protected internal SBCRLStorage.TElCustomCRLRetriever GetCRLRetriever(SBX509Ext.TSBGeneralName NameType, string Location)
		{
			int i;
			SBCRLStorage.TElCustomCRLRetriever Result = null;
			if (FOfflineMode)
				return Result;
			
			for (i = 0; i < FCRLRetrievers.Count; i++)
				if ((FCRLRetrievers[i] as SBCRLStorage.TElCustomCRLRetriever).Supports(NameType, Location))
				{
					Result = (FCRLRetrievers[i] as SBCRLStorage.TElCustomCRLRetriever);
					break;
				}

			if (Result == null)
			{
				Result = FCRLManager.FindCRLRetriever(NameType, Location, this);
				if (Result != null)
					FCRLRetrievers.Add(Result);
				
			}

			return Result;
		}

		/// <summary>
		/// Picks one CRL from those the storage matches for the certificate and distribution point.
		/// The first candidate is taken without a window test. A later candidate whose
		/// ThisUpdate..NextUpdate covers ValidityMoment is returned at once. Otherwise the
		/// candidate with the latest NextUpdate wins, so for A (next M - 1d) then B (next M + 1d,
		/// this M - 1d), B is returned.
		/// </summary>
		protected internal SBCRL.TElCertificateRevocationList FindMatchingCRL(SBX509.TElX509Certificate Certificate, SBX509Ext.TElDistributionPoint DistributionPoint,
			SBCRLStorage.TElCustomCRLStorage Storage, System.DateTime ValidityMoment)
		{
			int i;
			SBUtils.ArrayList tmpResult = new SBUtils.ArrayList();
			SBCRL.TElCertificateRevocationList tmp, Result;
			try
			{
				Result = null;
				Storage.FindMatchingCRLs(Certificate, DistributionPoint, tmpResult);
				int tmp2 = tmpResult.Count - 1;
				if (0 <= tmp2)
					for (i = 0; i <= tmp2; i++)
					{
						tmp = tmpResult[i] as SBCRL.TElCertificateRevocationList;
						if (Result == null)
						{
							Result = tmp;
						}
						else
						{
							if (tmp.ThisUpdate <= ValidityMoment && tmp.NextUpdate >= ValidityMoment)
							{
								Result = tmp;
								return Result;
							}
							
							if (Result.NextUpdate < tmp.NextUpdate)
								Result = tmp;
							
						}
						
					}
			}
			finally
			{
				object TempObj__ = tmpResult;
				SBUtils.__Global.FreeAndNil(ref TempObj__);
				tmpResult = (SBUtils.ArrayList)TempObj__;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Runs a full validation: it resets Validity to cvOk and Reason to none and clears the
		/// chain store and used records. The checked cache is kept unless ResetCertificateCache is
		/// passed.
		/// </summary>
		public void Validate(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, 
			bool CompleteChainValidation, bool ResetCertificateCache, System.DateTime ValidityMoment, ref SBX509.TSBCertificateValidity Validity,
			ref int Reason)
		{
			Validity = SBX509.TSBCertificateValidity.cvOk;
			Reason = ReasonNone;
			FChainCertificates.Clear();
			ClearUsedValidationInfo();
			InternalValidate(Certificate, AdditionalCertificates, CompleteChainValidation, ResetCertificateCache, ValidityMoment,
				ref Validity, ref Reason);
		}

		/// <summary>
		/// Validates at the current UTC time, with no additional certificates, no complete-chain
		/// validation and no cache reset.
		/// </summary>
		public void Validate(SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			Validate(Certificate, null, false, false, System.DateTime.UtcNow, ref Validity, ref Reason);
		}
		
		/// <summary>
		/// Adds S/MIME checks before Validate for untrusted certificates. The e-mail address must
		/// match an RFC 822 name in the subject alternative names, and key usages must allow
		/// signing and e-mail protection. A failure ends the call unless the event handler sets its
		/// continue flag, and Validate then resets Validity and Reason, so an overridden failure is
		/// not carried into the result.
		/// </summary>
		public void ValidateForSMIME(SBX509.TElX509Certificate Certificate, string EMailAddress, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, 
			bool CompleteChainValidation, bool ResetCertificateCache, System.DateTime ValidityMoment, ref SBX509.TSBCertificateValidity Validity,
			ref int Reason)
		{
			string certAdress;
			int i;
			bool matches, Break, Cancel;
			SBX509Ext.TElAlternativeNameExtension nameExtension;
			Cancel = false;
			EMailAddress = EMailAddress.Trim().ToLower();
			if (!CheckIfTrusted(Certificate))
			{
				// Starts as a match, so an empty address, a certificate without subject
				// alternative names, or names holding no RFC 822 entries all pass the name check.
				matches = true;
				if ((EMailAddress != "") && ((Certificate.Extensions.Included & ExtSubjectAlternativeName) == ExtSubjectAlternativeName))
				{
					nameExtension = Certificate.Extensions.SubjectAlternativeName;
					if (nameExtension.Content.Count > 0)
					{
						i = 0;
						do
						{
							// FindNameByType searches from index i, and i++ after a mismatch
							// resumes past it; once any RFC 822 name is seen, one of them must
							// equal the address.
							i = nameExtension.Content.FindNameByType(TSBGeneralName.gnRFC822Name, i);
							if (i != -1)
							{
								matches = false;
								certAdress = nameExtension.Content[i].RFC822Name;
								certAdress = certAdress.Trim().ToLower();
								if (certAdress == EMailAddress)
								{
									matches = true;
									break;
								}
								else
									i++;
							}
						}
						while (!(i == -1));
					}
				}
				if (matches)
				{
					Break = false;
					// The certificate must allow digitalSignature or nonRepudiation when KeyUsage
					// is present, and must list e-mail protection when ExtendedKeyUsage is
					// present.
					if ((Certificate.Extensions.Included & ExtKeyUsage) == ExtKeyUsage)
					{
						if (!Certificate.Extensions.KeyUsage.DigitalSignature && !Certificate.Extensions.KeyUsage.NonRepudiation)
						{
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = Reason | ReasonKeyUsage;
							Cancel = false;
							TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cancel);
							if (!Cancel)
								return;
							else
								Break = true;
						}
					}
					if (!Break && (Certificate.Extensions.Included & ExtExtendedKeyUsage) == ExtExtendedKeyUsage)
					{
						if (!Certificate.Extensions.ExtendedKeyUsage.EmailProtection)
						{
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = Reason | ReasonKeyUsage;
							Cancel = false;
							TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cancel);
							if (!Cancel)
								return;
							
						}
					}
				}

				if (!matches)
				{
					Validity = TSBCertificateValidity.cvInvalid;
					Reason = Reason | ReasonNameMismatch;
					Cancel = false;
					TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cancel);
					if (!Cancel)
						return;

				}
			}

			Validate(Certificate, AdditionalCertificates, CompleteChainValidation, ResetCertificateCache, ValidityMoment, ref Validity, ref Reason);
		}

		/// <summary>
		/// Convenience overload that runs the TLS checks as a top-level validation, clearing the
		/// chain store and used records.
		/// </summary>
		public void ValidateForSSL(SBX509.TElX509Certificate Certificate, string DomainName, string IPAddress, SBTypes.TSBHostRole HostRole, 
			SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, bool ResetCertificateCache,
			System.DateTime ValidityMoment, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			ValidateForSSL(Certificate, DomainName, IPAddress, HostRole, AdditionalCertificates, CompleteChainValidation, ResetCertificateCache,
				ValidityMoment, false, ref Validity, ref Reason);
		}

		/// <summary>
		/// Adds TLS checks before InternalValidate for untrusted certificates. The domain is
		/// matched against DNS names, and the IP address against IP entries by octets, in the
		/// subject alternative names, falling back to the subject common name for both when those
		/// names did not match. Key usage must then suit HostRole. With InternalValidation set, the
		/// chain store and used records of an enclosing run are kept.
		/// </summary>
		public void ValidateForSSL(SBX509.TElX509Certificate Certificate, string DomainName, string IPAddress, SBTypes.TSBHostRole HostRole, 
			SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, bool ResetCertificateCache,
			System.DateTime ValidityMoment, bool InternalValidation, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			string certAdress;
			int i;
			bool matches, Break;
			byte[] IPAddressOctets;
			byte[] EtalonOctets;
			bool Cancel;
			SBX509Ext.TElAlternativeNameExtension nameExtension;
			DomainName = DomainName.Trim().ToLower();
			IPAddress = IPAddress.Trim().ToLower();
			
			if (!CheckIfTrusted(Certificate))
			{
				matches = false;
				if ((Certificate.Extensions.Included & ExtSubjectAlternativeName) == ExtSubjectAlternativeName)
				{
					nameExtension = Certificate.Extensions.SubjectAlternativeName;
					if (nameExtension.Content.Count > 0)
					{
						if (DomainName != "")
						{
							i = 0;
							do
							{
								i = nameExtension.Content.FindNameByType(TSBGeneralName.gnDNSName, i);
								if (i != -1)
								{
									certAdress = nameExtension.Content[i].DNSName;
									if (SBStrUtils.__Global.DomainNameMatchesCertSN(DomainName, certAdress.Trim().ToLower()))
									{
										matches = true;
										break;
									}
									else
										i++;
								}
							}
							while (!(i == -1));
						}
						// The IP address is tried only when no DNS name matched; both sides are
						// converted to octets, and a string that does not convert is skipped.
						if (!matches && !SBStrUtils.__Global.StringIsEmpty(IPAddress))
						{
							IPAddressOctets = SBX509Ext.__Global.IPAddressToOctets(IPAddress);
							if (((IPAddressOctets != null) ? IPAddressOctets.Length : 0) != 0)
							{
								i = 0;
								do
								{
									i = nameExtension.Content.FindNameByType(TSBGeneralName.gnIPAddress, i);
									// FindNameByType returns -1 once no further IP address names
									// remain, which ends the scan.
									if (i == -1)
										break;

									EtalonOctets = SBX509Ext.__Global.IPAddressToOctets(nameExtension.Content[i].IpAddress);
									if (((EtalonOctets != null) ? EtalonOctets.Length : 0) != 0)
									{
										matches = SBUtils.__Global.CompareContent(IPAddressOctets, EtalonOctets);
										SBUtils.__Global.ReleaseBuffer(ref EtalonOctets);
										if (matches)
											break;
									}
									
									i++;
								}
								while (!(i == -1));
								SBUtils.__Global.ReleaseBuffer(ref IPAddressOctets);
							}
						}
					}
				}

				// The common name serves as the fallback for both the domain and the IP
				// comparison.
				if (!matches)
				{
					certAdress = Certificate.SubjectName.CommonName;
					matches = (!SBStrUtils.__Global.StringIsEmpty(DomainName) && SBStrUtils.__Global.DomainNameMatchesCertSN(DomainName, SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(certAdress))));
					if (!matches && !SBStrUtils.__Global.StringIsEmpty(IPAddress))
					{
						IPAddressOctets = SBX509Ext.__Global.IPAddressToOctets(IPAddress);
						if (((IPAddressOctets != null) ? IPAddressOctets.Length : 0) != 0)
						{
							EtalonOctets = SBX509Ext.__Global.IPAddressToOctets(certAdress);
							if (((EtalonOctets != null) ? EtalonOctets.Length : 0) != 0)
							{
								matches = SBUtils.__Global.CompareContent(IPAddressOctets, EtalonOctets);
								SBUtils.__Global.ReleaseBuffer(ref EtalonOctets);
							}
							
							SBUtils.__Global.ReleaseBuffer(ref IPAddressOctets);
						}
						
					}

				}

				if (matches)
				{
					Break = false;
					// Unless IgnoreSSLKeyUsage is set, digitalSignature is always required, and a
					// server role (hrServer or hrBoth) additionally needs keyEncipherment or
					// keyAgreement.
					if (!FIgnoreSSLKeyUsage && (Certificate.Extensions.Included & ExtKeyUsage) == ExtKeyUsage)
					{
						if (!Certificate.Extensions.KeyUsage.DigitalSignature || (((HostRole == TSBHostRole.hrServer) || (HostRole == TSBHostRole.hrBoth)) && (!(Certificate.Extensions.KeyUsage.KeyEncipherment || Certificate.Extensions.KeyUsage.KeyAgreement))))
						{
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = Reason | ReasonKeyUsage;
							Cancel = false;
							TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cancel);
							if (!Cancel)
								return;
							else
								Break = true;
						}
						
					}
					if (!Break && !FIgnoreSSLKeyUsage && (Certificate.Extensions.Included & ExtExtendedKeyUsage) == ExtExtendedKeyUsage)
					{
						// With ExtendedKeyUsage present, a server role needs server
						// authentication, a client role needs client authentication, and hrBoth
						// needs both.
						if (((!Certificate.Extensions.ExtendedKeyUsage.ServerAuthentication) && ((HostRole == TSBHostRole.hrServer) || (HostRole == TSBHostRole.hrBoth))) || ((!Certificate.Extensions.ExtendedKeyUsage.ClientAuthentication) && ((HostRole == TSBHostRole.hrClient) || (HostRole == TSBHostRole.hrBoth))))
						{
							Validity = TSBCertificateValidity.cvInvalid;
							Reason = Reason | ReasonKeyUsage;
							Cancel = false;
							TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cancel);
							if (!Cancel)
								return;
							
						}
						
					}
				}

				if (!matches)
				{
					Validity = TSBCertificateValidity.cvInvalid;
					Reason = Reason | ReasonNameMismatch;
					Cancel = false;
					TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cancel);
					if (!Cancel)
						return;
				}
			}

			// Reset before the chain walk, so a purpose failure that the handler chose to continue
			// past is not kept in the final result.
			Validity = TSBCertificateValidity.cvOk;
			Reason = ReasonNone;
			if (!InternalValidation)
			{
				FChainCertificates.Clear();
				ClearUsedValidationInfo();
			}
			InternalValidate(Certificate, AdditionalCertificates, CompleteChainValidation, ResetCertificateCache, ValidityMoment, ref Validity, ref Reason);
		}

		/// <summary>
		/// Requires KeyUsage with digitalSignature or nonRepudiation and an ExtendedKeyUsage whose
		/// only purpose is timestamping before running Validate. A certificate lacking either
		/// extension fails, unless the event handler sets its continue flag.
		/// </summary>
		public void ValidateForTimestamping(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, 
			bool CompleteChainValidation, bool ResetCertificateCache, System.DateTime ValidityMoment, ref SBX509.TSBCertificateValidity Validity,
			ref int Reason)
		{
			bool canBeUsedForTimestamping = ((Certificate.Extensions.Included & ExtKeyUsage) == ExtKeyUsage) &&
				(Certificate.Extensions.KeyUsage.DigitalSignature || Certificate.Extensions.KeyUsage.NonRepudiation) &&
				(((Certificate.Extensions.Included & ExtExtendedKeyUsage) == ExtExtendedKeyUsage) &&
				(Certificate.Extensions.ExtendedKeyUsage.TotalUsageCount == 1) &&
				Certificate.Extensions.ExtendedKeyUsage.TimeStamping);
				
			if (!canBeUsedForTimestamping)
			{
				Validity = TSBCertificateValidity.cvInvalid;
				Reason = Reason | ReasonKeyUsage;
				bool Cancel = false;
				TriggerAfterValidation(Certificate, null, ref Validity, ref Reason, ref Cancel);
				if (!Cancel)
					return;
				
			}
			Validate(Certificate, AdditionalCertificates, CompleteChainValidation, ResetCertificateCache, ValidityMoment, ref Validity,
				ref Reason);
		}

		/// <summary>
		/// Null and already-registered storages are ignored. Registration order is search order, so
		/// earlier storages win in FindCA and FindSignerCertificate.
		/// </summary>
		public void AddTrustedCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			if (Storage != null && FTrustedCertificates.IndexOf(Storage) == -1)
				FTrustedCertificates.Add(Storage);
			
		}

		public void ClearTrustedCertificates()
		{
			FTrustedCertificates.Clear();
		}

		public void AddBlockedCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			if (Storage != null && FBlockedCertificates.IndexOf(Storage) == -1)
				FBlockedCertificates.Add(Storage);
			
		}

		public void ClearBlockedCertificates()
		{
			FBlockedCertificates.Clear();
		}

		public void AddKnownCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			if (Storage != null && FKnownCertificates.IndexOf(Storage) == -1)
				FKnownCertificates.Add(Storage);
			
		}

		public void ClearKnownCertificates()
		{
			FKnownCertificates.Clear();
		}

		public void AddKnownCRLs(SBCRLStorage.TElCustomCRLStorage Storage)
		{
			if (Storage != null && FKnownCRLs.IndexOf(Storage) == -1)
				FKnownCRLs.Add(Storage);
			
		}

		public void ClearKnownCRLs()
		{
			FKnownCRLs.Clear();
		}

		/// <summary>
		/// Stores a copy on each call without checking for duplicates, so the caller keeps
		/// ownership of the response it passed in.
		/// </summary>
		public void AddKnownOCSPResponses(SBOCSPClient.TElOCSPResponse Response)
		{
			SBOCSPClient.TElOCSPResponse NewResponse = new SBOCSPClient.TElOCSPResponse();
			NewResponse.Assign(Response);
			FKnownOCSPResponses.Add(NewResponse);
		}

		/// <summary>
		/// Frees the owned copies before emptying the list.
		/// </summary>
		public void ClearKnownOCSPResponses()
		{
			{
				int TmpI__;
				int tmp = FKnownOCSPResponses.Count - 1;
				TmpI__ = 0;
				if (TmpI__ <= tmp)
					do
					{
						(FKnownOCSPResponses[TmpI__] as SBOCSPClient.TElOCSPResponse).Free();
						TmpI__++;
					} while (TmpI__ != tmp + 1);
			}
			FKnownOCSPResponses.Clear();
		}

		/// <summary>
		/// Defaults make CRL and OCSP checks both enabled and mandatory, check both sources, force
		/// full chain validation and root revocation checks, look up CRLs by issuer name when no
		/// distribution point exists, and allow a 60-second grace period.
		/// </summary>
		public TElX509CertificateValidator() : base()
		{
			FTrustedCertificates = new SBUtils.ArrayList();
			FBlockedCertificates = new SBUtils.ArrayList();
			FKnownCertificates = new SBUtils.ArrayList();
			FKnownCRLs = new SBUtils.ArrayList();
			FKnownOCSPResponses = new SBUtils.ArrayList();
			
			FCheckedCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			FChainCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			FCachedCACertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			
			FUsedCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
			FUsedCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			FUsedOCSPResponses = new SBUtils.ArrayList();
			FCRLRetrievers = new SBUtils.ArrayList();
			FOCSPClients = new SBUtils.ArrayList();
			FCertificateRetrievers = new SBUtils.ArrayList();

			FCheckCRL = true;
			FCheckOCSP = true;
			FMandatoryCRLCheck = true;
			FMandatoryOCSPCheck = true;
			FMandatoryRevocationCheck = true;
			FCheckValidityPeriodForTrusted = true;
			FIgnoreCAKeyUsage = false;
			FIgnoreRevocationKeyUsage = false;
			FIgnoreSSLKeyUsage = false;
			FIgnoreBadOCSPChains = false;
			FValidateInvalidCertificates = false;
			
			FForceCompleteChainValidationForTrusted = true;
			FForceRevocationCheckForRoot = true;
			FOfflineMode = false;
			FRevocationCheckPreference = TSBX509RevocationCheckPreference.rcpCheckBoth;
			FLookupCRLByNameIfDPNotPresent = true;
			FDisposed = false;
			// Each AddRef here is matched by a release in Destroy.
			FCRLManager = SBCRLStorage.__Global.CRLManagerAddRef();
			FOCSPClientManager = SBOCSPClient.__Global.OCSPClientManagerAddRef();
			FCertRetrieverManager = SBCertRetriever.__Global.CertificateRetrieverManagerAddRef();
			FValidationStack = new SBUtils.ArrayList();
			FRevocationMomentGracePeriod = 60;
			FImplicitlyTrustSelfSignedCertificates = false;
			FPromoteLongOCSPResponses = false;
		}

		/// <summary>
		/// Frees the validation stack, the owned stores and the cached retrievers. Used OCSP copies
		/// are freed before their list, and the manager references are released before the base
		/// class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			
			object TempObj__ = FValidationStack;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FValidationStack = (SBUtils.ArrayList)TempObj__;
			
			DeleteStorages();
			DeleteCRLRetrievers();
			DeleteOCSPClients();
			DeleteCertificateRetrievers();
			ClearUsedValidationInfo();
			TempObj__ = FUsedCertificates;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FUsedCertificates = (SBCustomCertStorage.TElMemoryCertStorage)TempObj__;
			
			TempObj__ = FUsedCRLs;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FUsedCRLs = (SBCRLStorage.TElMemoryCRLStorage)TempObj__;
			
			TempObj__ = FUsedOCSPResponses;
			SBUtils.__Global.FreeAndNil(ref TempObj__);
			FUsedOCSPResponses = (SBUtils.ArrayList)TempObj__;
			
			SBCRLStorage.__Global.CRLManagerRelease();
			SBOCSPClient.__Global.OCSPClientManagerRelease();
			SBCertRetriever.__Global.CertificateRetrieverManagerRelease();

			base.Destroy();
		}

		#endregion
		
		/// <summary>
		/// Return references to the internal records of the last run; their contents are cleared
		/// when the next public validation starts.
		/// </summary>
		public SBCustomCertStorage.TElMemoryCertStorage UsedCertificates
		{
			get { return FUsedCertificates; }
		}
		
		public SBCRLStorage.TElMemoryCRLStorage UsedCRLs
		{
			get { return FUsedCRLs; }
		}
		
		public SBUtils.ArrayList UsedOCSPResponses
		{
			get { return FUsedOCSPResponses; }
		}
		
		public bool CheckCRL
		{
			get { return FCheckCRL; }
			set { FCheckCRL = value; }
		}
		
		public bool CheckOCSP
		{
			get { return FCheckOCSP; }
			set { FCheckOCSP = value; }
		}
		
		public bool CheckValidityPeriodForTrusted
		{
			get { return FCheckValidityPeriodForTrusted; }
			set { FCheckValidityPeriodForTrusted = value; }
		}
		
		public bool IgnoreCAKeyUsage
		{
			get { return FIgnoreCAKeyUsage; }
			set { FIgnoreCAKeyUsage = value; }
		}
		
		public bool IgnoreRevocationKeyUsage
		{
			get { return FIgnoreRevocationKeyUsage; }
			set { FIgnoreRevocationKeyUsage = value; }
		}
		
		public bool IgnoreSSLKeyUsage
		{
			get { return FIgnoreSSLKeyUsage; }
			set { FIgnoreSSLKeyUsage = value; }
		}
		
		public bool IgnoreBadOCSPChains
		{
			get { return FIgnoreBadOCSPChains; }
			set { FIgnoreBadOCSPChains = value; }
		}
		
		public bool MandatoryCRLCheck
		{
			get { return FMandatoryCRLCheck; }
			set { FMandatoryCRLCheck = value; }
		}
		
		public bool MandatoryOCSPCheck
		{
			get { return FMandatoryOCSPCheck; }
			set { FMandatoryOCSPCheck = value; }
		}
		
		public bool MandatoryRevocationCheck
		{
			get { return FMandatoryRevocationCheck; }
			set { FMandatoryRevocationCheck = value; }
		}
		
		public bool ValidateInvalidCertificates
		{
			get { return FValidateInvalidCertificates; }
			set { FValidateInvalidCertificates = value; }
		}
		
		public bool ForceCompleteChainValidationForTrusted
		{
			get { return FForceCompleteChainValidationForTrusted; }
			set { FForceCompleteChainValidationForTrusted = value; }
		}
		
		public bool ForceRevocationCheckForRoot
		{
			get { return FForceRevocationCheckForRoot; }
			set { FForceRevocationCheckForRoot = value; }
		}
		
		public bool OfflineMode
		{
			get { return FOfflineMode; }
			set { FOfflineMode = value; }
		}
		
		/// <summary>
		/// Measured in seconds and used only by FindMatchingOCSP's time windows.
		/// </summary>
		public int RevocationMomentGracePeriod
		{
			get { return FRevocationMomentGracePeriod; }
			set { FRevocationMomentGracePeriod = value; }
		}
		
		public bool ImplicitlyTrustSelfSignedCertificates
		{
			get { return FImplicitlyTrustSelfSignedCertificates; }
			set { FImplicitlyTrustSelfSignedCertificates = value; }
		}
		
		/// <summary>
		/// When true, OCSP replies are parsed from the raw bytes received instead of copied from
		/// the client's parsed response.
		/// </summary>
		public bool PromoteLongOCSPResponses
		{
			get { return FPromoteLongOCSPResponses; }
			set { FPromoteLongOCSPResponses = value; }
		}
		
		public TSBX509RevocationCheckPreference RevocationCheckPreference
		{
			get { return FRevocationCheckPreference; }
			set { FRevocationCheckPreference = value; }
		}
		
		public bool LookupCRLByNameIfDPNotPresent
		{
			get { return FLookupCRLByNameIfDPNotPresent; }
			set { FLookupCRLByNameIfDPNotPresent = value; }
		}
		
		#region Events
		
		
		/// <summary>
		/// Each event accessor adds or removes a handler on the matching field that the Trigger*
		/// methods invoke.
		/// </summary>
		public event TSBCRLNeededEvent OnCRLNeeded
		{
			add { FOnCRLNeeded += value; }
			remove { FOnCRLNeeded -= value; }
		}
		
		public event TSBCRLRetrievedEvent OnCRLRetrieved
		{
			add { FOnCRLRetrieved += value; }
			remove { FOnCRLRetrieved -= value; }
		}
		
		public event TSBBeforeCRLRetrieverUseEvent OnBeforeCRLRetrieverUse
		{
			add { FOnBeforeCRLRetrieverUse += value; }
			remove { FOnBeforeCRLRetrieverUse -= value; }
		}
		
		public event TSBBeforeCertificateRetrieverUseEvent OnBeforeCertificateRetrieverUse
		{
			add { FOnBeforeCertificateRetrieverUse += value; }
			remove { FOnBeforeCertificateRetrieverUse -= value; }
		}
		
		public event TSBCACertificateRetrievedEvent OnCACertificateRetrieved
		{
			add { FOnCACertificateRetrieved += value; }
			remove { FOnCACertificateRetrieved -= value; }
		}
		
		public event TSBBeforeOCSPClientUseEvent OnBeforeOCSPClientUse
		{
			add { FOnBeforeOCSPClientUse += value; }
			remove { FOnBeforeOCSPClientUse -= value; }
		}
		
		public event TSBBeforeCertificateValidationEvent OnBeforeCertificateValidation
		{
			add { FOnBeforeCertificateValidation += value; }
			remove { FOnBeforeCertificateValidation -= value; }
		}
		
		/// <summary>
		/// Raised for every chain link with its CA, and by the purpose checks with a null CA; its
		/// continue flag controls whether the chain walk or the validation goes on.
		/// </summary>
		public event TSBAfterCertificateValidationEvent OnAfterCertificateValidation
		{
			add { FOnAfterCertificateValidation += value; }
			remove { FOnAfterCertificateValidation -= value; }
		}
		
		public event TSBCACertificateNeededEvent OnCACertificateNeeded
		{
			add { FOnCACertificateNeeded += value; }
			remove { FOnCACertificateNeeded -= value; }
		}
		
		public event TSBAfterCRLUseEvent OnAfterCRLUse
		{
			add { FOnAfterCRLUse += value; }
			remove { FOnAfterCRLUse -= value; }
		}
		
		public event TSBAfterOCSPResponseUseEvent OnAfterOCSPResponseUse
		{
			add { FOnAfterOCSPResponseUse += value; }
			remove { FOnAfterOCSPResponseUse -= value; }
		}
		
		public event TSBOCSPResponseSignerValidEvent OnOCSPResponseSignerValid
		{
			add { FOnOCSPResponseSignerValid += value; }
			remove { FOnOCSPResponseSignerValid -= value; }
		}
		
		public event TSBCertificateValidatorCRLErrorEvent OnCRLError
		{
			add { FOnCRLError += value; }
			remove { FOnCRLError -= value; }
		}
		
		public event TSBCertificateValidatorOCSPErrorEvent OnOCSPError
		{
			add { FOnOCSPError += value; }
			remove { FOnOCSPError -= value; }
		}
		
		#endregion
	}
}
