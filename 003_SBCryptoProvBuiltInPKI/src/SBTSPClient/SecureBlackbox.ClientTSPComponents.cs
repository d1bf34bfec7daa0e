/*
 * Implements the client side of a time-stamping exchange. TElCustomTSPClient builds a request over
 * a caller-supplied hash, either a bare RFC 3161 request or that request signed into CMS, and
 * TElFileTSPClient hands it to an OnTimestampNeeded handler as a stream and reads back the reply.
 * The reply goes through ProcessReply, which decodes Base64 when needed, reads the PKI status and
 * failure info, and passes the embedded token to the shared TElClientTSPInfo. That object verifies
 * the CMS signature with its own message verifier, parses the token fields and exposes the signer
 * certificate. MatchTSPRequirements then compares the parsed nonce and imprint with what was sent.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using SBMessages;
using SBCustomCertStorage;
using SBTSPCommon;
using SBX509Ext;
using SBASN1Tree;
using SBPKCS7;
using SBTypes;

namespace SBTSPClient
{
	/// <summary>
	/// Holds the parsed contents of one time-stamp token together with the verifier that checked
	/// it; a client owns one instance and refills it on each ParseCMS call.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[PopulateAsyncMethods(true)]
	public class TElClientTSPInfo : TElTSPInfo
    {
		/// <summary>
		/// Set by TElCustomTSPClient to itself; ParseCMS reads the owner's IncludeCertificates flag
		/// when deciding whether to tolerate one verification result.
		/// </summary>
		protected internal object FOwner;
		/// <summary>
		/// A TElMessageVerifier created in the constructor and freed in Destroy; it is typed as
		/// object, so every use casts it back.
		/// </summary>
		protected internal object FVerifier;
		/// <summary>
		/// DER of the whole MessageImprint sequence from the token, used by MatchTSPRequirements
		/// for the imprint check.
		/// </summary>
		protected internal byte[] FMessageImprint;
		protected internal byte[] FResponseNonce;
		protected internal byte[] FCMS;
		/// <summary>
		/// When false, ParseCMS stops on a failed outer signature check instead of going on to
		/// parse the token.
		/// </summary>
		protected internal bool FIgnoreBadSignature;
		/// <summary>
		/// Holds the last Verify code, 81921 while token parsing is under way or after it failed,
		/// and 0 after a full successful parse.
		/// </summary>
		protected internal int FLastValidationResult;
		/// <summary>
		/// Filled by ProcessMessageImprint from the imprint's algorithm OID and hash octets; 32767
		/// and an empty array mean they could not be read.
		/// </summary>
		protected internal int FHashAlgorithm;
		protected internal byte[] FHashedData;

		/// <summary>
		/// Reads SEQUENCE { AlgorithmIdentifier, OCTET STRING } and stores the algorithm and hash.
		/// Both results are reset first, so any early return leaves the defaults. The algorithm is
		/// stored before the hash is checked, so a valid OID followed by a non-OCTET STRING leaves
		/// a known algorithm with empty hashed data.
		/// </summary>
		protected internal void ProcessMessageImprint(TElASN1ConstrainedTag Tag)
		{
			FHashAlgorithm = 32767;
			FHashedData = SBUtils.__Global.EmptyArray();

			if (Tag.Count < 2)
				return;
			
			if (!Tag.GetField(0).CheckType(48, true))
				return;


			TElASN1ConstrainedTag algo = Tag.GetField(0) as TElASN1ConstrainedTag;
			// The AlgorithmIdentifier may hold just the OID or the OID plus one parameters
			// element; any other size is rejected.
			if ((algo.Count != 1) && (algo.Count != 2))
				return;

			if (!algo.GetField(0).CheckType(6, false))
				return;

			TElASN1SimpleTag tempTag = algo.GetField(0) as TElASN1SimpleTag;
			FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(tempTag.Content, false);
			
			if (!Tag.GetField(1).CheckType(4, false))
				return;

			tempTag = Tag.GetField(1) as TElASN1SimpleTag;
			FHashedData = SBUtils.__Global.CloneBuffer(tempTag.Content);
		}

		/// <summary>
		/// Certificates from the token's CMS are held by the verifier, so this is only filled after
		/// ParseCMS has verified a token.
		/// </summary>
		protected internal TElCustomCertStorage GetCertificates()
        {
            TElCustomCertStorage result = (FVerifier as TElMessageVerifier).Certificates;
			return result;
		}

		/// <summary>
		/// A new instance tolerates bad signatures; Reset, by contrast, sets that flag to false.
		/// </summary>
		public TElClientTSPInfo() : base()
        {
			this.FVerifier = new TElMessageVerifier(null);
			this.FIgnoreBadSignature = true;
			this.FLastValidationResult = 0;

		}
        
        /// <summary>
        /// Frees the verifier, releases the byte buffers and drops the owner reference before the
        /// base destroys the rest.
        /// </summary>
        public override void Destroy()
        {
			Object TempObject = this.FVerifier;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			this.FVerifier = (Object)TempObject;

			SBUtils.__Global.ReleaseArrays(ref this.FMessageImprint, ref this.FResponseNonce,
                ref this.FCMS, ref this.FHashedData);

			FOwner = null;
			FVerifier = null;
			base.Destroy();
		}
        
        /// <summary>
        /// Treats CMSData as a signed token and verifies it before parsing.
        /// </summary>
        public int ParseCMS(byte[] CMSData)
        {
			return this.ParseCMS(CMSData, false);
		}

		/// <summary>
		/// Returns 0 when the token is parsed, -1 when its content is not a valid token, or the
		/// verifier's code when signature checking stops the call. With NoOuterInfo the input is
		/// taken as bare token content and no signature check is made. The raw input is stored in
		/// CMS either way.
		/// </summary>
		public int ParseCMS(byte[] CMSData, bool NoOuterInfo)
		{
			Object TempObject;
			byte[] innerCms = null;
			int result;
			int inLen;
			int valLen;
			int outerVerifyResult;
			int i;
			TElASN1ConstrainedTag resp, TSAInfo, MsgImprint;
			TElASN1SimpleTag Tag;

			try
			{
				FCMS = SBUtils.__Global.CloneBuffer(CMSData);

				FLastValidationResult = 0;
				if (!NoOuterInfo)
				{
					inLen = 0;
					SBUtils.__Global.SetLength(ref innerCms, 0);
					// The first Verify call passes an empty buffer and only learns the content
					// size in inLen; 8196 is taken as the signal to allocate and verify again, and
					// any other code ends the call with that code.
					outerVerifyResult = (FVerifier as TElMessageVerifier).Verify(CMSData, ref innerCms, ref inLen);
					if (outerVerifyResult == 8196)
					{
						SBUtils.__Global.SetLength(ref innerCms, inLen);
						outerVerifyResult = (FVerifier as TElMessageVerifier).Verify(CMSData, ref innerCms, ref inLen);
						FLastValidationResult = outerVerifyResult;

						// A failed check is returned only when bad signatures are not ignored, and
						// code 8194 is also let through when there is no owner or the owner did
						// not request certificates; for example 8194 with IncludeCertificates
						// false goes on to parsing.
						if (!FIgnoreBadSignature && outerVerifyResult != 0 &&
                            !((FOwner == null || !(FOwner as TElCustomTSPClient).IncludeCertificates) && outerVerifyResult == 8194))
							return outerVerifyResult;

						// Trims the buffer to the content length reported by the second call.
						SBUtils.__Global.SetLength(ref innerCms, inLen);
                    }
					else
					{
						FLastValidationResult = outerVerifyResult;
						return outerVerifyResult;
					}
				}
				else
				{
					innerCms = SBUtils.__Global.CloneBuffer(CMSData);
				}

				// From here any parse failure or exception returns -1 and leaves
				// LastValidationResult at 81921.
				result = -1;
				FLastValidationResult = 81921;

				try
				{
					resp = new TElASN1ConstrainedTag();
					try
					{
						try
						{
							if (!resp.LoadFromBuffer(innerCms))
								return result;
						} 
						catch (Exception)
						{
							return result;
						}

						if (resp.Count == 0)
							return result;

						// The content must start with a constructed SEQUENCE of at least five
						// elements: version, policy OID, message imprint, serial number and
						// generation time.
						if (!resp.GetField(0).CheckType(48, true))
							return result;


						TSAInfo = resp.GetField(0) as TElASN1ConstrainedTag;

						if (TSAInfo.Count < 5)
							return result;

						if (!TSAInfo.GetField(0).CheckType(2, false))
							return result;

						Tag = TSAInfo.GetField(0) as TElASN1SimpleTag;
						// Only version 1 is accepted.
						if (SBASN1Tree.__Global.ASN1ReadInteger(Tag) != 1)
							return result;

						// The policy OID is checked for type but not stored.
						if (!TSAInfo.GetField(1).CheckType(6, false))
							return result;

						if (!TSAInfo.GetField(2).CheckType(48, true))
							return result;


						MsgImprint = TSAInfo.GetField(2) as TElASN1ConstrainedTag;

						// SaveToBuffer is called twice, first with length 0 to learn the encoded
						// size, then into a buffer of that size; the final SetLength trims to the
						// written length.
						valLen = 0;
						SBUtils.__Global.SetLength(ref this.FMessageImprint, valLen);
						MsgImprint.SaveToBuffer(ref this.FMessageImprint, ref valLen);
						SBUtils.__Global.SetLength(ref this.FMessageImprint, valLen);
						MsgImprint.SaveToBuffer(ref this.FMessageImprint, ref valLen);
						SBUtils.__Global.SetLength(ref this.FMessageImprint, valLen);
						
						this.ProcessMessageImprint(MsgImprint);

						if (!TSAInfo.GetField(3).CheckType(2, false))
							return result;

						Tag = TSAInfo.GetField(3) as TElASN1SimpleTag;

						// The serial number is kept as raw INTEGER content bytes, not converted to
						// a number.
						FSerialNumber = Tag.Content;
						if (!TSAInfo.GetField(4).CheckType(24, false))
							return result;

						Tag = TSAInfo.GetField(4) as TElASN1SimpleTag;

						// The GeneralizedTime content is taken byte for byte as a string and
						// converted.
						FTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(Tag.Content));

						// i walks the optional trailing elements in their fixed order (accuracy,
						// ordering flag, nonce, TSA name); each is consumed only when present, so
						// absent ones are simply skipped.
						i = 5;
						// Optional values are cleared first so a token without them does not keep
						// values from an earlier parse.
						FResponseNonce = SBUtils.__Global.EmptyBuffer();

						FAccuracySet = false;
						FAccuracySec = 0;
						FAccuracyMilli = 0;
						FAccuracyMicro = 0;

						// Accuracy holds up to three integers: seconds as a plain INTEGER, then
						// milliseconds and microseconds as context tags [0] and [1]. j moves on
						// only past a matched element, so a sequence holding only [1] with 500
						// leaves seconds and milliseconds at 0 and sets microseconds to 500.
						if ((i < TSAInfo.Count) && TSAInfo.GetField(i).CheckType(48, true))
						{
							MsgImprint = TSAInfo.GetField(i) as TElASN1ConstrainedTag;
							FAccuracySet = true;
							
							int j = 0;
							if ((j < MsgImprint.Count) && MsgImprint.GetField(j).CheckType(2, false))
							{
								Tag = MsgImprint.GetField(j) as TElASN1SimpleTag;
								FAccuracySec = SBASN1Tree.__Global.ASN1ReadInteger(Tag);
								j++;
							}

							if ((j < MsgImprint.Count) && MsgImprint.GetField(j).CheckType(128, false))
							{
								Tag = MsgImprint.GetField(j) as TElASN1SimpleTag;
								FAccuracyMilli = SBASN1Tree.__Global.ASN1ReadInteger(Tag);
								j++;
							}

							if ((j < MsgImprint.Count) && MsgImprint.GetField(j).CheckType(129, false))
							{
								Tag = MsgImprint.GetField(j) as TElASN1SimpleTag;
								FAccuracyMicro = SBASN1Tree.__Global.ASN1ReadInteger(Tag);
							}

							i++;
						}

						// The ordering BOOLEAN is skipped without being stored.
						if ((i < TSAInfo.Count) && TSAInfo.GetField(i).CheckType(1, false))
							i++;

						if ((i < TSAInfo.Count) && TSAInfo.GetField(i).CheckType(2, false))
						{
							Tag = TSAInfo.GetField(i) as TElASN1SimpleTag;
							// Nonce content bytes are kept raw for comparison with the request
							// nonce.
							FResponseNonce = Tag.Content;
							i++;
						}

						// The TSA name sits in a constructed [0] wrapper whose first child is the
						// GeneralName.
						if ((i < TSAInfo.Count) && TSAInfo.GetField(i).CheckType(160, true))
						{
							MsgImprint = TSAInfo.GetField(i) as TElASN1ConstrainedTag;

							// A name left from an earlier parse is freed before the new one is
							// created.
							if (FTSAName != null)
							{
								TempObject = FTSAName;
								SBUtils.__Global.FreeAndNil(ref TempObject);
								FTSAName = (SBX509Ext.TElGeneralName)TempObject;
							}

							this.FTSAName = new SBX509Ext.TElGeneralName();
							this.FTSAName.LoadFromTag(MsgImprint.GetField(0));
							FTSANameSet = true;
						}
					} 
					finally
					{
						// The parsed tree is freed on every path, including the early returns
						// above.
						TempObject = resp;
						SBUtils.__Global.FreeAndNil(ref TempObject);
						resp = (TElASN1ConstrainedTag)TempObject;
					}
				}
				catch (Exception)
				{
					return result;
				}

				result = 0;
				FLastValidationResult = 0;
            }
			finally
			{
				// The inner content buffer is released whether parsing succeeded or not.
				SBUtils.__Global.ReleaseArray(ref innerCms);
			}
			
			return result;
			
		}

		/// <summary>
		/// Clears the response data and validation result and sets IgnoreBadSignature to false.
		/// </summary>
		public override void Reset()
        {
            base.Reset();

            this.FMessageImprint = SBUtils.__Global.EmptyArray();
			this.FResponseNonce = SBUtils.__Global.EmptyBuffer();
			this.FCMS = SBUtils.__Global.EmptyArray();
			this.FIgnoreBadSignature = false;
			this.FLastValidationResult = 0;
		}

		/// <summary>
		/// Finds the certificate of the first signer recorded by the verifier, or returns null when
		/// there are no certificates or signer IDs. A subject key identifier is matched on its own;
		/// an issuer and serial number pair is matched only among certificates passing the
		/// valid-only and must-have-private-key options. Returns null when nothing matches.
		/// </summary>
		public SBX509.TElX509Certificate GetSignerCertificate()
        {
            SBX509.TElX509Certificate result = null;

			TElMessageVerifier verifier = FVerifier as TElMessageVerifier;
			if (((verifier.Certificates.Count == 0) || (verifier.CertIDCount == 0)))
				return result;
			
			TElPKCS7Issuer issrl = verifier[0];
			TElCertificateLookup settings = new TElCertificateLookup();
			try
			{
				settings.Criteria = 0;
				settings.Options = 0;
				
				if (((int) issrl.IssuerType == (int)TSBPKCS7IssuerType.itSubjectKeyIdentifier))
				{
					settings.SubjectKeyIdentifier = issrl.SubjectKeyIdentifier;
					settings.Criteria = TSBCertificateLookupKind.clkBySubjectKeyIdentifier;
				}
				else 
				{
					settings.IssuerRDN.Assign(issrl.Issuer);
					settings.SerialNumber = issrl.SerialNumber;
					settings.Criteria = TSBCertificateLookupKind.clkBySerialNumber | TSBCertificateLookupKind.clkByIssuer;
					settings.Options = TSBCertificateLookupOption.loValidOnly | TSBCertificateLookupOption.loMustHavePrivateKey;
				}

				int idx = verifier.Certificates.FindFirst(settings);
				if (idx != -1)
				{
					result = verifier.Certificates[idx];
				}
			}
			finally 
			{
				// Only the lookup object is freed; the returned certificate stays in the
				// verifier's storage.
				Object TempObject = settings;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				settings = (TElCertificateLookup)TempObject;
			}

			return result;
		}

		/// <summary>
		/// Returns the shared metaclass so factory code creates TElClientTSPInfo rather than the
		/// base type.
		/// </summary>
		public override TElTSPInfo.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		/// <summary>
		/// Setting goes through SetNonce; CreateRequestRFC3161 may later shorten the stored nonce
		/// to 8 bytes.
		/// </summary>
		public override byte[] Nonce
		{
			get
			{
				return FNonce;
			}

			set
			{
				SetNonce(value);
			}

		}

		public TElCustomCertStorage Certificates
		{
			get
			{
				return this.GetCertificates();
			}

		}

		public byte[] MessageImprint
		{
			get
			{
				return FMessageImprint;
			}

		}

		public byte[] ResponseNonce
		{
			get
			{
				return FResponseNonce;
			}

		}

		/// <summary>
		/// Exact bytes last passed to ParseCMS, kept even when parsing fails.
		/// </summary>
		public byte[] CMS
		{
			get
			{
				return FCMS;
			}

		}

		public bool IgnoreBadSignature
		{
			get
			{
				return FIgnoreBadSignature;
			}

			set
			{
				FIgnoreBadSignature = value;
			}

		}

		public int LastValidationResult
		{
			get
			{
				return FLastValidationResult;
			}

		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}

		}

		public byte[] HashedData
		{
			get
			{
				return FHashedData;
			}

		}

		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		new public class MetaClass : TElTSPInfo.MetaClass
        {
			internal static readonly TElClientTSPInfo.MetaClass fInstance;


            // Constructors
			public MetaClass()
            {
			}

			public static TElClientTSPInfo.MetaClass Instance
            {
				get
                {
					return fInstance;
				}

			}

			public override System.Type ActualType
            {
				get
                {
					return typeof(TElClientTSPInfo);
				}

			}

			static MetaClass()
            {
				fInstance = new TElClientTSPInfo.MetaClass();
			}


			public override Object @new()
            {
				return new TElClientTSPInfo();
			}

		}
	}

	/// <summary>
	/// Base for time-stamp clients: builds requests, decodes and checks replies, and keeps the
	/// parsed token in TSPInfo, while subclasses supply the transport in Timestamp.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[PopulateAsyncMethods(true)]
	public abstract class TElCustomTSPClient : TElTSPClass
    {
		/// <summary>
		/// Owned by this client and refilled by every reply; its owner is set to this client so its
		/// parsing can consult IncludeCertificates.
		/// </summary>
		protected TElClientTSPInfo FTSPInfo;
		protected int FHashAlgorithm;
		protected bool FIncludeCertificates;
		protected byte[] FReqPolicy;
		/// <summary>
		/// Bit 1 forces a policy element into the request, bit 2 makes the reply's signature check
		/// ignored, and bit 4 skips the nonce comparison.
		/// </summary>
		protected int FOptions;
		/// <summary>
		/// 1 sends the plain request; any other value wraps it in a CMS signature.
		/// </summary>
		protected int FRequestFormat;
		/// <summary>
		/// Certificates for signing CMS requests; only referenced, never freed here.
		/// </summary>
		protected TElCustomCertStorage FCertStorage;
		protected TSBTSPBeforeSignEvent FOnBeforeSign;
		protected TSBCertificateValidationEvent FOnCertificateValidate;
		protected TSBTSPErrorEvent FOnTSPError;

		/// <summary>
		/// Implementations send a request for HashedData, return 0 or an error code, and fill the
		/// server status, failure info and raw token.
		/// </summary>
		public abstract int Timestamp(byte[] HashedData, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS);

        protected void DoTSPError(int ResultCode)
        {
            if (this.FOnTSPError != null)
				this.FOnTSPError(this, ResultCode);
		}

		/// <summary>
		/// DoContinue starts true, so without a handler a validation failure never stops
		/// processing.
		/// </summary>
		protected virtual void DoCertificateValidate(SBX509.TElX509Certificate Certificate,
            TElCustomCertStorage AdditionalCertificates, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue)
        {
			DoContinue = true;
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, Certificate, AdditionalCertificates, ref Validity, ref Reason, ref DoContinue);
		}

		protected int CreateRequest(byte[] HashedData, ref byte[] Request)
        {
			if (this.FRequestFormat == 1)
				return this.CreateRequestRFC3161(HashedData, ref Request);
			else
				return this.CreateRequestCMS(HashedData, ref Request);
		}

		/// <summary>
		/// Builds the request SEQUENCE from version, message imprint, optional policy OID, optional
		/// nonce INTEGER and the certificate-request BOOLEAN, in that order. Always returns 0.
		/// </summary>
		protected int CreateRequestRFC3161(byte[] HashedData, ref byte[] Request)
        {
			byte[] result = null;
			
			SBUtils.ArrayList contents = new SBUtils.ArrayList();
			try
			{
				contents.Add(SBASN1.__Global.WriteInteger(1, 2));

				contents.Add(this.MessageImprint(HashedData));

				if ((FReqPolicy != null && FReqPolicy.Length > 0) || ((Options & 1) == 1))
					contents.Add(SBASN1.__Global.WriteOID(FReqPolicy));

				
				// Processing nonce value
				// Nonce should be raw, without tags etc.
				if (FTSPInfo.Nonce != null && FTSPInfo.Nonce.Length > 0)
				{
					// if too long, truncate
				if (FTSPInfo.FNonce != null && FTSPInfo.FNonce.Length > 8) SBUtils.__Global.SetLength(ref FTSPInfo.FNonce, 8);
				
					// A nonce longer than 8 bytes is cut to 8 inside TSPInfo itself, so the later
					// nonce comparison uses the shortened value; a 10-byte nonce becomes 8 bytes.
					contents.Add(SBASN1.__Global.WritePrimitive(2, FTSPInfo.FNonce));
				}

				
				// The BOOLEAN is always written, even when false.
				contents.Add(SBASN1.__Global.WriteBoolean(this.FIncludeCertificates));
				
				result = SBASN1.__Global.WriteSequence(contents);
			}
			finally
			{
				Object tempObject = contents;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				contents = (SBUtils.ArrayList)tempObject;
			}
			Request = result;
			return 0;
		}

		/// <summary>
		/// Signs the plain request as CMS content using CertStorage with certificates embedded;
		/// OnBeforeSign may adjust the signer first. Sign runs once with size 0 to learn the output
		/// length, then into a buffer of that size, and only the second call's code is returned.
		/// </summary>
		protected int CreateRequestCMS(byte[] HashedData, ref byte[] Request)
        {
			byte[] asn1Request = null;
			this.CreateRequestRFC3161(HashedData, ref asn1Request);

			TElMessageSigner signer = new TElMessageSigner();
			int size;
			int ccreturn;
			try
			{
				signer.HashAlgorithm = 28929;
				signer.CertStorage = this.FCertStorage;
				signer.IncludeCertificates = true;
				signer.UseUndefSize = false;

				if (this.FOnBeforeSign != null) this.FOnBeforeSign(this, signer);

				size = 0;
				signer.Sign(asn1Request, ref Request, ref size, false);
				SBUtils.__Global.SetLength(ref Request, size);
				ccreturn = signer.Sign(asn1Request, ref Request, ref size, false);
				SBUtils.__Global.SetLength(ref Request, size);
			}
			finally
			{
				Object tempObject = signer;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				signer = (TElMessageSigner)tempObject;
				SBUtils.__Global.ReleaseArray(ref asn1Request);
			}
			return ccreturn;

		}
        
        /// <summary>
        /// Encodes SEQUENCE { SEQUENCE { hash OID }, OCTET STRING HashedData } using the current
        /// HashAlgorithm; the algorithm identifier has no parameters element, and HashedData is
        /// used as given, not rehashed.
        /// </summary>
        protected byte[] MessageImprint(byte[] HashedData)
        {
            byte[] result;

			SBUtils.ArrayList tempArray = new SBUtils.ArrayList();
			try
			{
				tempArray.Add( SBASN1.__Global.WriteOID( SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm) ) );
				result = SBASN1.__Global.WriteSequence(tempArray);
			}
			finally
			{
				Object tempObject = tempArray;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				tempArray = (SBUtils.ArrayList)tempObject;
			}


			tempArray = new SBUtils.ArrayList();
			try
			{
				tempArray.Add(result);
				tempArray.Add(SBASN1.__Global.WriteOctetString(HashedData));
				result = SBASN1.__Global.WriteSequence(tempArray);
			}
			finally
			{
				Object tempObject = tempArray;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				tempArray = (SBUtils.ArrayList)tempObject;
			}
			return result;
		}

		/// <summary>
		/// When the reply carries a token, its ParseCMS result, possibly replaced by 8204, is
		/// returned regardless of the server status; without a token, status 0 or 1 gives 0 and any
		/// other status gives 81925.
		/// </summary>
		protected int ProcessReply(byte[] Reply, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS)
        {
			byte[] expanded = null;
			int expandedLength;
			TElASN1ConstrainedTag resp, PKIStatusInfo, PKIResp;
			TElASN1SimpleTag ProtInt;
			int ccreturn, i;
			SBX509.TSBCertificateValidity validity;
			int validationFailureReason;
			bool doContinue;

			try
			{
				// Base64 text, in Unicode or single-byte form, is decoded first; anything else is
				// passed on unchanged as DER.
				expandedLength = Reply?.Length ?? 0;

				if (SBPEM.__Global.IsBase64UnicodeSequence(Reply))
				{
					SBUtils.__Global.SetLength(ref expanded, Reply?.Length ?? 0);
					SBEncoding.__Global.Base64UnicodeDecode(Reply, ref expanded, ref expandedLength);
					SBUtils.__Global.SetLength(ref expanded, expandedLength);
				}
				else if (SBPEM.__Global.IsBase64Sequence(Reply))
				{
					SBUtils.__Global.SetLength(ref expanded, Reply?.Length ?? 0);
					SBEncoding.__Global.Base64Decode(Reply, ref expanded, ref expandedLength);
					SBUtils.__Global.SetLength(ref expanded, expandedLength);
				} 
				else // DER or some trash
					expanded = Reply;

				// 83973 is returned for any reply that does not parse as a response structure.
				ccreturn = 83973;
				ReplyCMS = SBUtils.__Global.EmptyArray();

				ServerResult = 0;
				FailureInfo = 0;

				try 
				{
					resp = new TElASN1ConstrainedTag();
					try
					{
						try
						{
							i = resp.LoadFromBufferSingle(expanded);
							if (i == -1)
								return ccreturn;
						} 
						catch (Exception)
						{
							return ccreturn;
						}

						if (resp.Count == 0)
							return ccreturn;
						
						PKIResp = resp.GetField(0) as TElASN1ConstrainedTag;
						if ((PKIResp == null) || (!PKIResp.IsConstrained))
							return ccreturn;

						if (PKIResp.Count < 1)
							return ccreturn;

						PKIStatusInfo = PKIResp.GetField(0) as TElASN1ConstrainedTag;
						if ((PKIStatusInfo == null) || (!PKIStatusInfo.IsConstrained))
							return ccreturn;

						// The status must be a primitive INTEGER (tag 2) in the first position.
						ProtInt = PKIStatusInfo.GetField(0) as TElASN1SimpleTag;
						if (ProtInt == null || ProtInt.IsConstrained || (ProtInt.TagId != 2))
							return ccreturn;
						
						ServerResult = SBASN1Tree.__Global.ASN1ReadInteger(ProtInt);

						// Failure info is a BIT STRING (tag 3) found second, or third when the
						// second element is a constructed status text, and is read as an integer.
						ProtInt = PKIStatusInfo.GetField(1) as TElASN1SimpleTag;
						if (ProtInt != null && ProtInt.IsConstrained)
							ProtInt = PKIStatusInfo.GetField(2) as TElASN1SimpleTag;

						if (ProtInt != null && !ProtInt.IsConstrained && ProtInt.TagId == 3)
							FailureInfo = SBASN1Tree.__Global.ASN1ReadInteger(ProtInt);

						// A constructed second element of the response is the token; it is copied
						// out with the same two-pass SaveToBuffer pattern used in ParseCMS.
						PKIStatusInfo = PKIResp.GetField(1) as TElASN1ConstrainedTag;
						if (PKIStatusInfo != null && PKIStatusInfo.IsConstrained)
						{
							expandedLength = 0;
							SBUtils.__Global.SetLength(ref ReplyCMS, expandedLength);
							PKIStatusInfo.SaveToBuffer(ref ReplyCMS, ref expandedLength);
							SBUtils.__Global.SetLength(ref ReplyCMS, expandedLength);
							PKIStatusInfo.SaveToBuffer(ref ReplyCMS, ref expandedLength);
							SBUtils.__Global.SetLength(ref ReplyCMS, expandedLength);

							// Options bit 2 decides whether a bad token signature stops parsing.
							FTSPInfo.IgnoreBadSignature = (Options & 2) == 2;
							i = FTSPInfo.ParseCMS(ReplyCMS);

							// The signer certificate is offered to OnCertificateValidate only when
							// the token parsed, certificates were requested and bad signatures are
							// not ignored. Validity starts as cvOk, so a handler must change both
							// validity and DoContinue to fail the reply with 8204.
							if (i == 0 && IncludeCertificates &&
								!FTSPInfo.IgnoreBadSignature)
							{
								validity = SBX509.TSBCertificateValidity.cvOk;
								validationFailureReason = 0;

								doContinue = true;
								DoCertificateValidate(FTSPInfo.GetSignerCertificate(),
									FTSPInfo.Certificates, ref validity, ref validationFailureReason, ref doContinue);

								if (validity != SBX509.TSBCertificateValidity.cvOk && !doContinue)
									i = 8204;
							}


							return i;
						}
					} 
					finally
					{
						Object tempObject = resp;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						resp = (TElASN1ConstrainedTag)tempObject;
					}
				} 
				catch (Exception)
				{
					// Any exception while reading is reported as server status 2 with failure info
					// 25, which yields 81925 below.
					ServerResult = 2;
					FailureInfo = 25;
				}

				if ((ServerResult == 0) || (ServerResult == 1) )
					ccreturn = 0;
				else
					ccreturn = 81925;
			} 
			finally
			{
				SBUtils.__Global.ReleaseArray(ref expanded);
			}

			return ccreturn;
		}

		/// <summary>
		/// Checks run in order and the first failure wins: nonce mismatch gives 83975 (skipped when
		/// Options bit 4 is set), imprint mismatch via ValidateImprint against the token's imprint
		/// gives 83974, and certificates in the token when none were requested give 83976.
		/// </summary>
		protected int MatchTSPRequirements(byte[] HashedData)
        {
            int result = 0;
			if (((Options & 4) == 0) &&
				(!(SBUtils.__Global.CompareMem(SBUtils.__Global.TrimZeros(FTSPInfo.Nonce), SBUtils.__Global.TrimZeros(FTSPInfo.ResponseNonce)))))
				result = 83975;
			else
				if (!ValidateImprint(FHashAlgorithm, HashedData, FTSPInfo.FMessageImprint))
				result = 83974;
			else
				if ((!IncludeCertificates) && (TSPInfo.Certificates.Count > 0))
				result = 83976;

			return result;
		}

		/// <summary>
		/// Only keeps the reference; the storage stays with the caller.
		/// </summary>
		protected void SetCertStorage(TElCustomCertStorage Value)
        {
            FCertStorage = Value;
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not affect requests.
		/// </summary>
		protected void SetReqPolicy(byte[] V)
        {
			FReqPolicy = SBUtils.__Global.CloneBuffer(V);
		}

		/// <summary>
		/// Defaults are certificates requested, hash algorithm 28929, empty policy, no options and
		/// the plain request format; Owner is not used here.
		/// </summary>
		public TElCustomTSPClient(SBUtils.TSBComponentBase Owner)
        {
            FTSPInfo = new TElClientTSPInfo();
			this.FTSPInfo.FOwner = this;
			
			this.IncludeCertificates = true;
			this.FHashAlgorithm = 28929;
			this.FReqPolicy  = SBUtils.__Global.EmptyBuffer();
			this.FOptions = 0;
			this.FRequestFormat = 1;
        }
        
        public TElCustomTSPClient() : this(null)
        {
        }
        
        /// <summary>
        /// Frees the owned TSPInfo and policy buffer but only drops the CertStorage reference.
        /// </summary>
        public override void Destroy()
        {
        
			Object tempObject = FTSPInfo;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FTSPInfo = (TElClientTSPInfo)tempObject;

			SBUtils.__Global.ReleaseArray(ref FReqPolicy);
			
			FCertStorage = null;
			base.Destroy();
		}

		public TElClientTSPInfo TSPInfo
		{
			get
			{
				return FTSPInfo;
			}

		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}

			set
			{
				FHashAlgorithm = value;
			}

		}

		public bool IncludeCertificates
		{
			get
			{
				return FIncludeCertificates;
			}

			set
			{
				FIncludeCertificates = value;
			}

		}

		public byte[] ReqPolicy
		{
			get
			{
				return FReqPolicy;
			}

			set
			{
				SetReqPolicy(value);
			}

		}

		public int Options
		{
			get
			{
				return FOptions;
			}

			set
			{
				FOptions = value;
			}

		}

		public int RequestFormat
		{
			get
			{
				return FRequestFormat;
			}

			set
			{
				FRequestFormat = value;
			}

		}

		public TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}

			set
			{
				SetCertStorage(value);
			}

		}

		public event TSBCertificateValidationEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate = (TSBCertificateValidationEvent)Delegate.Combine(FOnCertificateValidate, value);
			}

			remove
			{
				FOnCertificateValidate = (TSBCertificateValidationEvent)Delegate.Remove(FOnCertificateValidate, value);
			}

		}

		public event TSBTSPBeforeSignEvent OnBeforeSign
		{
			add
			{
				FOnBeforeSign = (TSBTSPBeforeSignEvent)Delegate.Combine(FOnBeforeSign, value);
			}

			remove
			{
				FOnBeforeSign = (TSBTSPBeforeSignEvent)Delegate.Remove(FOnBeforeSign, value);
			}

		}

		public event TSBTSPErrorEvent OnTSPError
		{
			add
			{
				FOnTSPError = (TSBTSPErrorEvent)Delegate.Combine(FOnTSPError, value);
			}

			remove
			{
				FOnTSPError = (TSBTSPErrorEvent)Delegate.Remove(FOnTSPError, value);
			}

		}
	}

	/// <summary>
	/// Client that leaves transport to an OnTimestampNeeded handler, which reads the request stream
	/// and writes the reply into the response stream.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[PopulateAsyncMethods(true)]
	public class TElFileTSPClient : TElCustomTSPClient
    {
		protected TSBTimestampNeededEvent FOnTimestampNeeded;
		/// <summary>
		/// When true the raw HashedData is handed to the handler instead of an encoded request.
		/// </summary>
		protected bool FHashOnlyNeeded;

        /// <summary>
        /// Returns 83971 without a handler or with hash algorithm 0, 83970 when the handler clears
        /// its flag, 83973 on an empty reply, and otherwise the ProcessReply result or, after
        /// success, the MatchTSPRequirements result. OnTSPError fires for all of these except a
        /// failed requirements match.
        /// </summary>
        public override int Timestamp(byte[] HashedData, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS)
        {
            MemoryStream request, response;
            byte[] tempBuffer = null;
			ServerResult = 0; FailureInfo = 0;
			ReplyCMS = SBUtils.__Global.EmptyArray();

			if (FOnTimestampNeeded == null)
			{
				int vresult = 83971;
				DoTSPError(vresult);
				return vresult;
			}

			if (FHashAlgorithm == 0)
			{
				int vresult = 83971;
				DoTSPError(vresult);
				return vresult;
			}

			request = new MemoryStream();
			response = new MemoryStream();
			try
			{
				if (!this.HashOnlyNeeded)
				{
					int vresult = CreateRequest(HashedData, ref tempBuffer);
					if (vresult != 0)
					{
						DoTSPError(vresult);
						return vresult;
					}
					request.Write(tempBuffer, 0, tempBuffer?.Length ?? 0);
				}
				else
				{
					request.Write(HashedData, 0, HashedData?.Length ?? 0);
				}
			  
				// The request stream is rewound so the handler reads it from the start.
				request.Position = 0;

				bool justDoIt = true;
				FOnTimestampNeeded(this, request, response, ref justDoIt);
				if (!justDoIt)
				{
					int vresult = 83970;
					DoTSPError(vresult);
					return vresult;
				}

				SBUtils.__Global.SetLength(ref tempBuffer, (int)response.Length);

				if ( (tempBuffer?.Length ?? 0) == 0)
				{
					int vresult = 83973;
					DoTSPError(vresult);
					return vresult;
				}
				// Rewound so the read starts at the first reply byte whatever position the handler
				// left.
				response.Position = 0;
				response.Read(tempBuffer, 0, tempBuffer?.Length ?? 0);
				
				// Matching runs only after a successful reply, since it relies on the nonce and
				// imprint that ProcessReply stored in TSPInfo.
				int result = ProcessReply(tempBuffer, out ServerResult, out FailureInfo, out ReplyCMS);
			
				if (result == 0) 
					result = MatchTSPRequirements(HashedData);
				else
					DoTSPError(result);

				return result;
			}
			finally
			{
				// Both streams are freed on every path, including the early error returns.
				Object tempObject = request;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				request = (MemoryStream)tempObject;

				tempObject = response;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				response = (MemoryStream)tempObject;
			}
		}

		public bool HashOnlyNeeded
        {
			get 
            {
				return FHashOnlyNeeded;
			}

			set
            {
				FHashOnlyNeeded = value;
			}

		}

		public event TSBTimestampNeededEvent OnTimestampNeeded
        {
			add
            {
				FOnTimestampNeeded = (TSBTimestampNeededEvent)Delegate.Combine(FOnTimestampNeeded, value);
			}

			remove
            {
				FOnTimestampNeeded = (TSBTimestampNeededEvent)Delegate.Remove(FOnTimestampNeeded, value);
			}

		}

		public TElFileTSPClient(SBUtils.TSBComponentBase Owner) : base(Owner)
        {
		}
        
        public TElFileTSPClient() : base   ()
        {
		}
	}
}
