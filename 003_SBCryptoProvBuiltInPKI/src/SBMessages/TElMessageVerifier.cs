/*
 * Verifies CMS/PKCS#7 messages by parsing a SignedData or AuthenticatedData structure, finding the
 * certificates the message names, and checking signatures or MACs over encapsulated or detached
 * content. Every public Verify and VerifyDetached overload turns its input into streams and ends
 * in InternalVerify. InternalVerify resets per-run state, collects certificate IDs, digests the
 * content per signer, calls VerifyAllSignatures (which calls VerifySingle for each signer) and
 * then VerifyMessageDigests. VerifySingle also checks countersignatures and RFC 3161 timestamp
 * tokens from unsigned attributes, and keeps their IDs, attributes, results and parsed tokens in
 * instance lists that the accessors expose until the next Reset. Results are integer codes where 0
 * means success, and the VerificationOptions bits choose which certificate sources and extra
 * checks are used.
 */
using System;
using System.IO;
using SBHashFunction;
using SBPKCS7;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBCustomCertStorage;
using SBPKCS7Utils;
using SBTSPClient;
using SBPublicKeyCrypto;
using SBX509;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBASN1Tree.__Global;
using static SBPKCS7.__Global;

namespace SBMessages
{
    /// <summary>
    /// Verifies signed or MACed messages.
    /// </summary>
    /// <remarks>
    /// TElMessageVerifier can verify signed or MACed PKCS#7 or CMS messages.
    /// It automatically detects whether message requires a signature verification
    /// (and is SignedData message) or a MAC verification (and is AuthenticatedData message).
    /// TElMessageVerifier verifies detached and encapsulated SignedData.
    /// </remarks>
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElMessageVerifier : TElMessageProcessor
    {
        /// <summary>
        /// Result codes returned by the verification methods: 0 means success, and any other value
        /// names the check that decided the outcome. SB_PKCS7_ERROR_SIGNER_CERT_UNKNOWN and
        /// SB_PKCS7_ERROR_DECRYPTER_CERT_UNKNOWN share a value, and so do
        /// SB_PKCS7_ERROR_INDEX_OUT_OF_BOUNDS and SB_PKCS7_ERROR_VERIFICATION_FAILED, so a caller
        /// that compares only the returned number cannot tell either pair apart.
        /// </summary>
        private const int SB_PKCS7_ERROR_SUCCESS = 0;
        private const int SB_PKCS7_ERROR_SIGNER_CERT_UNKNOWN = 8194;
        private const int SB_PKCS7_ERROR_DECRYPTER_CERT_UNKNOWN = 8194;
        private const int SB_PKCS7_ERROR_DECRYPTION_FAILED = 8195;
        private const int SB_PKCS7_ERROR_BUFFER_TOO_SMALL = 8196;
        private const int SB_PKCS7_ERROR_SIGNERS_EMPTY = 8198;
        private const int SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED = 8200;
        private const int SB_PKCS7_ERROR_NO_SIGNED_DATA = 8203;
        private const int SB_PKCS7_ERROR_SIGNATURE_INVALID = 8204;
        private const int SB_PKCS7_ERROR_DIGEST_INVALID = 8205;
        private const int SB_PKCS7_ERROR_NUMBER_OF_HASHES_MISMATCH = 8207;
        private const int SB_PKCS7_ERROR_MAC_INVALID = 8208;
        private const int SB_PKCS7_ERROR_INVALID_CSIGNATURE = 8210;
        private const int SB_PKCS7_ERROR_MSGDIGEST_MISSED = 8211;
        private const int SB_PKCS7_ERROR_HASH_ALG_UNSUPPORTED = 8212;
        private const int SB_PKCS7_ERROR_INDEX_OUT_OF_BOUNDS = 8214;
        private const int SB_PKCS7_ERROR_VERIFICATION_FAILED = 8214;
        private const int SB_PKCS7_ERROR_TIMESTAMP_INVALID = 8218;

        /// <summary>
        /// Bit flags combined in VerificationOptions. Each check tests its own bit with a mask; for
        /// example, (options &amp; 4) == 4 turns on the messageDigest comparison in
        /// VerifyMessageDigests.
        /// </summary>
        private const short VerifyOptionUseSignedDataCertificates = 1;
        private const short VerifyOptionUseCertStorage = 2;
        private const short VerifyOptionMessageDigest = 4;
        private const short VerifyOptionTimestamps = 8;
        private const short VerifyOptionNoOuterContentInfo = 16;
        private const short VerifyOptionGOSTImplicitHashFunction = 32;
        /// <summary>
        /// Default set: 15 = 1 + 2 + 4 + 8. Both certificate sources, the message digest check and
        /// the timestamp checks are on, while the bare-SignedData parsing and the GOST
        /// implicit-hash handling are off.
        /// </summary>
        private const short VerifyOptionsDefault = 15;

        /// <summary>
        /// Universal DER tag bytes for OCTET STRING, UTCTime, GeneralizedTime and constructed
        /// SEQUENCE, compared with parsed tags and with the tag returned when attribute values are
        /// unformatted.
        /// </summary>
        private const int SB_ASN1_OCTETSTRING = 0x04;
        private const int SB_ASN1_UTCTIME = 0x17;
        private const int SB_ASN1_GENERALIZEDTIME = 0x18;
        private const int SB_ASN1_SEQUENCE = 0x30;

        /// <summary>
        /// A LastValidationResult with this value, together with a failed ParseCMS, starts the
        /// unwrapping attempt in VerifyTimestamps.
        /// </summary>
        private const int TSPValidationWrappedToken = 0x14001;

        /// <summary>
        /// Algorithm identifiers compared with the results of the OID lookups and with certificate
        /// PublicKeyAlgorithm values. AlgorithmUnknown is also the value HashAlgorithm and
        /// MacAlgorithm take after Reset.
        /// </summary>
        private const int AlgorithmUnknown = 32767;
        private const int AlgorithmRSA = 0;
        private const int AlgorithmDSA = 4;
        private const int AlgorithmDSASHA1 = 5;
        private const int AlgorithmRSAPSS = 11;
        private const int AlgorithmEC = 21;
        private const int AlgorithmGOST2001 = 24;
        private const int AlgorithmGOST3411With3410_2001 = 26;

        /// <summary>
        /// Membership tables read by IsRSASignatureAlgorithm and IsECDSASignatureAlgorithm, which
        /// send a signer to the RSA digest-recovery branch or the ECDSA branch of VerifySingle.
        /// </summary>
        private static readonly int[] RSASignatureAlgorithms = { 0, 2, 3, 7, 8, 9, 10 };
        private static readonly int[] ECDSASignatureAlgorithms = { 15, 16, 17, 18, 19, 20, 21, 27, 28, 29, 30, 31, 32 };

        /// <summary>
        /// Becomes true when a signer goes through the PSS branch. Only the constructor sets it to
        /// false, and Reset leaves it as it is.
        /// </summary>
        private bool FUsePSS;
        /// <summary>
        /// External certificate store. It is searched for signers when VerifyOptionUseCertStorage
        /// is set, and it is the only store searched for AuthenticatedData recipients. The verifier
        /// holds a reference to it and does not own it, so Destroy only drops that reference.
        /// </summary>
        private TElCustomCertStorage FCertStorage;
        /// <summary>
        /// Owned store that InternalVerify fills with the certificates embedded in SignedData;
        /// Reset empties it at the start of every run.
        /// </summary>
        private TElMemoryCertStorage FCertificates;
        /// <summary>
        /// Attribute set that receives the attributes of each verified signer, or of the
        /// AuthenticatedData, and that ExtractValuesFromAttributes scans for the signing time.
        /// </summary>
        private TElPKCS7Attributes FAttributes;
        /// <summary>
        /// Backing value of HashAlgorithm. VerifySingle overwrites it several times per signer:
        /// first with the signature algorithm, then with the hash algorithm, and for PSS with the
        /// hash read from the parameters. After a run it holds whatever the last VerifySingle call
        /// stored, including calls made for countersignatures.
        /// </summary>
        private int FAlgorithm;
        private int FMacAlgorithm;
        private bool FVerifyCountersignatures;
        private bool FInputIsDigest;
        /// <summary>
        /// Independent copies of signer or recipient issuer IDs built by ExtractCertificateIDs.
        /// FCSCertIDs and FCSAttributes hold copies taken from countersignatures, and ClearCertIDs
        /// frees the entries of all three lists.
        /// </summary>
        private ArrayList FCertIDs;
        private ArrayList FCSCertIDs;
        private ArrayList FCSAttributes;
        /// <summary>
        /// Parsed TElClientTSPInfo objects, one for each timestamp-token attribute that
        /// VerifyTimestamps reads; ClearTimestamps frees them.
        /// </summary>
        private ArrayList FTimestamps;
        /// <summary>
        /// Result codes of the countersignatures of the signer verified last, in the order those
        /// countersignatures were parsed.
        /// </summary>
        private int[] FCSVerificationResults;
        private TSBMessageSignatureType FSignatureType;
        private short FVerificationOptions;
        private TSBCertIDsEvent FOnCertIDs;

        /// <summary>
        /// Signing time from the last signingTime attribute found in FAttributes. It holds the OLE
        /// Automation zero date when no such attribute was found.
        /// </summary>
        protected DateTime FSigningTime;

        /// <summary>
        /// Array.IndexOf returns -1 for a value that is absent, so any identifier not listed in the
        /// table is treated as non-RSA.
        /// </summary>
        private static bool IsRSASignatureAlgorithm(int Algorithm)
        {
            return Array.IndexOf(RSASignatureAlgorithms, Algorithm) >= 0;
        }

        private static bool IsECDSASignatureAlgorithm(int Algorithm)
        {
            return Array.IndexOf(ECDSASignatureAlgorithms, Algorithm) >= 0;
        }

        /// <summary>
        /// DSA accepts exactly two identifiers, so it needs no lookup table.
        /// </summary>
        private static bool IsDSASignatureAlgorithm(int Algorithm)
        {
            return (Algorithm == AlgorithmDSA) || (Algorithm == AlgorithmDSASHA1);
        }

        /// <summary>
        /// Goes through every attribute in FAttributes, so when several signingTime attributes
        /// carry values the last one wins. Each value is stripped of its ASN.1 header, and the tag
        /// that comes back picks the decoder; a value that is neither UTCTime nor GeneralizedTime
        /// leaves FSigningTime unchanged.
        /// </summary>
        private void ExtractValuesFromAttributes()
        {
            for (int i = 0; i <= (FAttributes.Count - 1); i++)
            {
                // Attributes without values are skipped, so get_Values(i)[0] is never read from an
                // empty list.
                if (CompareContent(FAttributes[i], SB_OID_SIGNING_TIME) == true && FAttributes.get_Values(i).Count > 0)
                {
                    byte[] unformatedValue = FAttributes.get_Values(i)[0] as byte[];
                    int cmd;
                    unformatedValue = UnformatAttributeValue(unformatedValue, out cmd);
                    if (cmd == SB_ASN1_UTCTIME)
                    {
                        FSigningTime = UTCTimeToDateTime(StringOfBytes(unformatedValue), false);
                    }
                    else if (cmd == SB_ASN1_GENERALIZEDTIME)
                    {
                        FSigningTime = GeneralizedTimeToDateTime(StringOfBytes(unformatedValue));
                    }
                }
            }
        }

        /// <summary>
        /// Verifies one SignerInfo against a reference digest. It finds the signer certificate,
        /// checks that the signature algorithm fits the key type, and works out the bytes the
        /// signature covers: the hash of the authenticated attributes when there are any, otherwise
        /// Digest itself. It then runs the RSA, PSS, DSA, ECDSA or GOST check. After a main
        /// signature passes, it checks countersignatures and timestamps; with Countersign true it
        /// returns right after the signature check.
        /// </summary>
        protected int VerifySingle(TElPKCS7Signer Signer, TElPKCS7SignedData Data, byte[] Digest,
            TElASN1DataSource DataSource, bool Countersign = false)
        {
            byte[] hashValue = null;
            byte[] digestVal = null;

            int sigAlg, hashAlg;
            int i, j;
            int saltSize = 0, mgfAlgorithm = 0, mgfHashAlgorithm = 0, trailerField = 0;
            TElPKCS7Signer r = null;

            // Searches FCertificates and/or FCertStorage according to VerificationOptions. When
            // nothing matches, the check ends before any algorithm is looked at.
            TElX509Certificate cert = FindSignerCertificate(Signer);
            if (cert == null)
                return SB_PKCS7_ERROR_SIGNER_CERT_UNKNOWN;

            int currentResult;

            // FAlgorithm holds the signature algorithm only for a moment; the hash algorithm
            // replaces it further down.
            sigAlg = GetSigAlgorithmByOID(Signer.DigestEncryptionAlgorithm);
            FAlgorithm = sigAlg;

            // Plain RSA: the certificate's public key opens the signature, and the recovered
            // digest goes into digestVal for the byte comparison later. A signature that cannot be
            // opened fails here with SIGNATURE_INVALID.
            if (IsRSASignatureAlgorithm(sigAlg) && (cert.PublicKeyAlgorithm == AlgorithmRSA))
            {
                if (!DecryptRSAForSigner(cert, Signer, ref digestVal))
                    return SB_PKCS7_ERROR_SIGNATURE_INVALID;
            }
            else
            {
                // The nested tests accept each remaining family only with a matching key type: PSS
                // with an RSA or RSA-PSS key, DSA with DSA, ECDSA with EC, and
                // GOST3411With3410_2001 with a GOST 2001 key. For example, an ECDSA signer whose
                // certificate holds a DSA key fails every test and gets SIGNER_ALG_UNSUPPORTED.
                if (!((sigAlg == AlgorithmRSAPSS) &&
                    ((cert.PublicKeyAlgorithm == AlgorithmRSA) || (cert.PublicKeyAlgorithm == AlgorithmRSAPSS))))
                {
                    if (!(IsDSASignatureAlgorithm(sigAlg) && (cert.PublicKeyAlgorithm == AlgorithmDSA)))
                    {
                        if (!(IsECDSASignatureAlgorithm(sigAlg) && (cert.PublicKeyAlgorithm == AlgorithmEC)))
                        {
                            if (!((sigAlg == AlgorithmGOST3411With3410_2001) &&
                                (cert.PublicKeyAlgorithm == AlgorithmGOST2001)))
                            {
                                return SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED;
                            }
                        }
                    }
                }
            }

            // Maps the signer's digest OID to a hash identifier. The result is AlgorithmUnknown
            // when the OID is not a plain hash OID.
            hashAlg = GetHashAlgorithmByOID(Signer.DigestAlgorithm);

            // With VerifyOptionGOSTImplicitHashFunction set, a digest OID that names a signature
            // algorithm is accepted. It is first resolved as an algorithm, then mapped to the hash
            // that algorithm uses. If either step gives AlgorithmUnknown, hashAlg stays unknown.
            if ((hashAlg == AlgorithmUnknown) &&
                (VerifyOptionGOSTImplicitHashFunction ==
                    (VerificationOptions & VerifyOptionGOSTImplicitHashFunction)))
            {
                hashAlg = GetAlgorithmByOID(Signer.DigestAlgorithm, false);

                if (hashAlg != AlgorithmUnknown)
                    hashAlg = GetHashAlgorithmBySigAlgorithm(hashAlg);
            }

            // When authenticated attributes exist, the signature covers the hash of their DER
            // encoding, not the content. The content is linked in through the messageDigest
            // attribute instead, which VerifyMessageDigests checks for main signers and the
            // countersignature loop below checks for countersigners.
            if (Signer.AuthenticatedAttributes.Count > 0)
            {
                TElHashFunction hashFunction;
                try
                {
                    // Any exception while the hash function is built, such as for an identifier
                    // the provider manager cannot supply, is reported as HASH_ALG_UNSUPPORTED.
                    hashFunction = new TElHashFunction(hashAlg, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
                }
                catch (Exception)
                {
                    return SB_PKCS7_ERROR_HASH_ALG_UNSUPPORTED;
                }

                try
                {
                    // A null plain encoding is hashed as zero bytes.
                    hashFunction.Update(Signer.AuthenticatedAttributesPlain, 0,
                        Signer.AuthenticatedAttributesPlain == null ? 0 : Signer.AuthenticatedAttributesPlain.Length);
                    hashValue = hashFunction.Finish();
                }
                finally
                {
                    // FreeAndNil takes an Object by reference, so the variable passes through a
                    // temporary and is assigned back. Every object release in this class uses the
                    // same pattern.
                    Object tmpVar = hashFunction;
                    FreeAndNil(ref tmpVar);
                    hashFunction = (TElHashFunction)tmpVar;
                }
            }
            else
                hashValue = CloneBuffer(Digest);

            // realDigest is what every branch checks. Without authenticated attributes it is the
            // caller's digest. VerifyAllSignatures2 passes an empty buffer, so under that call an
            // RSA signer without attributes fails the comparison, and a PSS signer stops at the
            // empty-value check.
            byte[] realDigest = hashValue;
            // From here on, HashAlgorithm reports the signer's hash identifier.
            FAlgorithm = hashAlg;
            // The dispatch follows the same families accepted above; the final else is reached
            // only if those tables and this chain disagree.
            if (IsDSASignatureAlgorithm(sigAlg))
            {
                if (VerifyDSA(cert, Signer, realDigest))
                {
                    currentResult = SB_PKCS7_ERROR_SUCCESS;
                }
                else
                    currentResult = SB_PKCS7_ERROR_SIGNATURE_INVALID;
            }
            else if (IsRSASignatureAlgorithm(sigAlg))
            {
                // Plain RSA verification comes down to a byte comparison between the computed hash
                // and the digest recovered by DecryptRSAForSigner.
                if (CompareContent(realDigest, digestVal))
                {
                    currentResult = SB_PKCS7_ERROR_SUCCESS;
                }
                else
                    currentResult = SB_PKCS7_ERROR_DIGEST_INVALID;
            }
            else if (sigAlg == AlgorithmRSAPSS)
            {
                // Set before the parameters are read, so UsePSS is true even when the parameters
                // turn out to be unreadable.
                FUsePSS = true;
                // Reads the RSASSA-PSS parameters. FAlgorithm receives the hash named in them,
                // which takes the place of the SignerInfo digest algorithm for the PSS check, and
                // saltSize goes to VerifyRSAPSS.
                if (!TElRSAKeyMaterial.MetaClass.Instance.ReadPSSParams(Signer.DigestEncryptionAlgorithmParams,
                    0, Signer.DigestEncryptionAlgorithmParams == null ? 0 : Signer.DigestEncryptionAlgorithmParams.Length,
                    ref FAlgorithm, ref saltSize, ref mgfAlgorithm, ref mgfHashAlgorithm, ref trailerField))
                {
                    FAlgorithm = AlgorithmUnknown;
                    return SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED;
                }

                // The value already hashed is used as it is for PSS verification. An empty
                // value is reported as an unsupported algorithm.
                realDigest = hashValue;

                if (realDigest == null || realDigest.Length == 0)
                {
                    FAlgorithm = AlgorithmUnknown;
                    return SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED;
                }

                // A PSS failure reports DIGEST_INVALID, as plain RSA does, while DSA, ECDSA and
                // GOST failures report SIGNATURE_INVALID.
                if (VerifyRSAPSS(cert, Signer, realDigest, FAlgorithm, saltSize))
                {
                    currentResult = SB_PKCS7_ERROR_SUCCESS;
                }
                else
                    currentResult = SB_PKCS7_ERROR_DIGEST_INVALID;
            }
            else if (IsECDSASignatureAlgorithm(sigAlg))
            {
                if (VerifyECDSA(cert, Signer, realDigest))
                {
                    currentResult = SB_PKCS7_ERROR_SUCCESS;
                }
                else
                    currentResult = SB_PKCS7_ERROR_SIGNATURE_INVALID;
            }
            else if (sigAlg == AlgorithmGOST3411With3410_2001)
            {
                if (VerifyGOST2001(cert, Signer, realDigest))
                {
                    currentResult = SB_PKCS7_ERROR_SUCCESS;
                }
                else
                    currentResult = SB_PKCS7_ERROR_SIGNATURE_INVALID;
            }
            else
            {
                currentResult = SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED;
            }

            // Calls made for countersignatures end here, without the countersignature scan or the
            // timestamp checks, so countersignatures of countersignatures are never examined.
            if (Countersign)
                return currentResult;

            // Countersignatures are examined only when the main signature verified and
            // VerifyCountersignatures is on. csList owns the parsed signers and frees them in the
            // finally block, which is why the IDs and attributes kept below are copies.
            if (FVerifyCountersignatures && currentResult == SB_PKCS7_ERROR_SUCCESS)
            {
                ArrayList csList = new ArrayList();
                try
                {
                    // A counterSignature attribute may carry several values, and each value is a
                    // complete DER SignerInfo.
                    for (i = 0; i <= (Signer.UnauthenticatedAttributes.Count - 1); i++)
                    {
                        if (CompareContent(Signer.UnauthenticatedAttributes[i], SB_OID_COUNTER_SIGNATURE))
                        {
                            for (j = 0; j <= (Signer.UnauthenticatedAttributes.get_Values(i).Count - 1); j++)
                            {
                                byte[] fullInfo = Signer.UnauthenticatedAttributes.get_Values(i)[j] as byte[];
                                TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
                                try
                                {
                                    // A value that fails to parse, or that is not exactly one
                                    // SEQUENCE, marks the whole signer with INVALID_CSIGNATURE.
                                    // break leaves only the value loop of this attribute, so later
                                    // attributes are still scanned. Because currentResult is no
                                    // longer success, the timestamp check at the end is skipped.
                                    if (!tag.LoadFromBuffer(fullInfo))
                                    {
                                        currentResult = SB_PKCS7_ERROR_INVALID_CSIGNATURE;
                                        break;
                                    }

                                    if (tag.Count != 1 || !tag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
                                    {
                                        currentResult = SB_PKCS7_ERROR_INVALID_CSIGNATURE;
                                        break;
                                    }

                                    // A SignerInfo that ProcessSignerInfo rejects is freed at once
                                    // and never added to csList, so it gets no entry in the
                                    // results, IDs or attribute lists.
                                    r = new TElPKCS7Signer();
                                    if (ProcessSignerInfo(tag.GetField(0), r) != 0)
                                    {
                                        currentResult = SB_PKCS7_ERROR_INVALID_CSIGNATURE;
                                        r.Free();
                                        break;
                                    }
                                }
                                finally
                                {
                                    Object tmpVar = tag;
                                    FreeAndNil(ref tmpVar);
                                    tag = (TElASN1ConstrainedTag)tmpVar;
                                }

                                // Only countersigners that parsed reach csList, in attribute
                                // order, and FCSVerificationResults follows the same order.
                                csList.Add(r);

                                // The issuer ID is copied field by field into a new object: the
                                // serial number, then the OID, value, tag and group of each name
                                // entry. The copy is needed because r is freed when this method
                                // ends.
                                TElPKCS7FakedIssuer fakedIssuer = new TElPKCS7FakedIssuer();
                                fakedIssuer.SerialNumber = r.Issuer.SerialNumber;
                                fakedIssuer.Issuer.Count = r.Issuer.Issuer.Count;

                                for (int k = 0; k <= (fakedIssuer.Issuer.Count - 1); k++)
                                {
                                    fakedIssuer.Issuer.set_OIDs(k, r.Issuer.Issuer.get_OIDs(k));
                                    fakedIssuer.Issuer[k] = r.Issuer.Issuer[k];
                                    fakedIssuer.Issuer.set_Tags(k, r.Issuer.Issuer.get_Tags(k));
                                    fakedIssuer.Issuer.set_Groups(k, r.Issuer.Issuer.get_Groups(k));
                                }
                                FCSCertIDs.Add(fakedIssuer);

                                // Authenticated and unauthenticated attributes go into one new set
                                // that outlives r.
                                TElPKCS7Attributes attrSet = new TElPKCS7Attributes();
                                r.AuthenticatedAttributes.Copy(attrSet);
                                r.UnauthenticatedAttributes.Copy(attrSet);
                                FCSAttributes.Add(attrSet);
                            }
                        }
                    }

                    // Sized to the countersignatures parsed for this signer; with more than one
                    // signer, each VerifySingle call resizes it again.
                    SetLength(ref FCSVerificationResults, csList.Count);
                    for (i = 0; i <= (csList.Count - 1); i++)
                    {
                        int csResult = SB_PKCS7_ERROR_SUCCESS;
                        r = csList[i] as TElPKCS7Signer;

                        // A countersignature signs the signer's signature value. The
                        // EncryptedDigest bytes are hashed with the countersigner's digest
                        // algorithm, and that digest is what the countersignature must cover.
                        digestVal = Signer.EncryptedDigest;
                        hashAlg = GetHashAlgorithmByOID(r.DigestAlgorithm);
                        digestVal = CalculateDigest(digestVal, 0, digestVal == null ? 0 : digestVal.Length, hashAlg,
                            null, null, false);

                        // A null or empty digest is recorded as SIGNER_ALG_UNSUPPORTED, and the
                        // countersignature is not verified.
                        if (digestVal == null || digestVal.Length == 0)
                            csResult = SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED;

                        if (csResult == SB_PKCS7_ERROR_SUCCESS)
                            csResult = VerifySingle(r, null, digestVal, null, true);

                        // A failed countersignature records its own code, but it changes the
                        // signer's result only while that result is still success, so an earlier
                        // parse-failure code is kept.
                        if (csResult != SB_PKCS7_ERROR_SUCCESS)
                        {
                            FCSVerificationResults[i] = csResult;
                            if (currentResult == SB_PKCS7_ERROR_SUCCESS)
                                currentResult = SB_PKCS7_ERROR_INVALID_CSIGNATURE;
                            continue;
                        }

                        // When the countersigner has authenticated attributes, the signature check
                        // above covered their hash, so the link to the main signature comes from
                        // the messageDigest attribute, which must equal digestVal. No such
                        // attribute leaves DIGEST_INVALID. An attribute with no values is compared
                        // as an empty buffer, which differs from any computed digest. Only the
                        // first messageDigest attribute is examined.
                        if (r.AuthenticatedAttributes.Count > 0)
                        {
                            csResult = SB_PKCS7_ERROR_DIGEST_INVALID;
                            for (j = 0; j <= (r.AuthenticatedAttributes.Count - 1); j++)
                            {
                                if (CompareContent(r.AuthenticatedAttributes[j], SB_OID_MESSAGE_DIGEST))
                                {
                                    if (r.AuthenticatedAttributes.get_Values(j).Count > 0)
                                    {
                                        int tagType;
                                        hashValue = UnformatAttributeValue(r.AuthenticatedAttributes.get_Values(j)[0] as byte[],
                                            out tagType);
                                    }
                                    else
                                    {
                                        hashValue = EmptyBuffer();
                                    }

                                    if (CompareContent(hashValue, digestVal))
                                        csResult = SB_PKCS7_ERROR_SUCCESS;
                                    break;
                                }
                            }
                        }

                        FCSVerificationResults[i] = csResult;
                        // Same rule as above: the signer's result turns into INVALID_CSIGNATURE
                        // only on the first failure.
                        if ((csResult != SB_PKCS7_ERROR_SUCCESS) && (currentResult == SB_PKCS7_ERROR_SUCCESS))
                            currentResult = SB_PKCS7_ERROR_INVALID_CSIGNATURE;
                    }
                }
                finally
                {
                    // Every parsed countersigner is freed here, whether verification succeeded or
                    // threw; the IDs and attribute sets kept above are independent copies.
                    for (i = 0; i <= (csList.Count - 1); i++)
                        (csList[i] as TElPKCS7Signer).Free();
                    Object tmpVar = csList;
                    FreeAndNil(ref tmpVar);
                    csList = (ArrayList)tmpVar;
                }
            }

            // Timestamp tokens are checked only when everything so far succeeded and
            // VerifyOptionTimestamps is set.
            if (currentResult == SB_PKCS7_ERROR_SUCCESS &&
                (VerifyOptionTimestamps == (VerificationOptions & VerifyOptionTimestamps)))
                currentResult = VerifyTimestamps(Signer);

            return currentResult;
        }

        /// <summary>
        /// Compares each signer's messageDigest attribute with the digest of Count bytes of Stream,
        /// starting at Offset. Signers without authenticated attributes are skipped, because
        /// VerifySingle already checked their signature against the content digest. The method
        /// returns at the first mismatch or missing attribute. It returns success when the option
        /// bit is off or no signer has authenticated attributes.
        /// </summary>
        protected int VerifyMessageDigests(TElPKCS7Message Msg, Stream Stream, long Offset, long Count)
        {
            TElHashFunction hashFunction;
            byte[] curDigest = null, attrDigest;
            int i, j;
            bool ok, createdStream;
            int result = SB_PKCS7_ERROR_SUCCESS;

            // The check is on by default, because VerifyOptionsDefault includes this bit.
            if ((FVerificationOptions & VerifyOptionMessageDigest) != VerifyOptionMessageDigest)
                return result;

            createdStream = false;
            // A null stream becomes an empty MemoryStream, so the content compared is zero bytes.
            // A stream created here is freed in the finally block, while a caller's stream is left
            // open.
            if (Stream == null)
            {
                Stream = new MemoryStream();
                createdStream = true;
            }
            try
            {
                // Count 0 means the rest of the stream after Offset. For example, a 1000-byte
                // stream with Offset 200 gives Count 800.
                if (Count == 0)
                    Count = Stream.Length - Offset;

                for (i = 0; i <= (Msg.SignedData.SignerCount - 1); i++)
                {
                    if (Msg.SignedData[i].AuthenticatedAttributes.Count == 0)
                        continue;

                    ok = false;
                    try
                    {
                        // Repositioned for every signer so that each hash starts at the same byte;
                        // hashing the previous signer moved the position forward.
                        Stream.Position = Offset;

                        // With InputIsDigest, the selected bytes are taken as the digest itself,
                        // unhashed, for every signer.
                        if (FInputIsDigest)
                        {
                            SetLength(ref curDigest, (int)Count);
                            Stream.Read(curDigest, 0, curDigest == null ? 0 : curDigest.Length);
                        }
                        else
                        {
                            // Resolved with GetAlgorithmByOID rather than GetHashAlgorithmByOID.
                            // An exception while the hash is built is caught below and reported as
                            // SIGNER_ALG_UNSUPPORTED.
                            int algorithm = GetAlgorithmByOID(Msg.SignedData[i].DigestAlgorithm, false);
                            hashFunction = new TElHashFunction(algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
                            try
                            {
                                hashFunction.UpdateStream(Stream, Count);
                                curDigest = CloneBuffer(hashFunction.Finish());
                            }
                            finally
                            {
                                Object tmpVar = hashFunction;
                                FreeAndNil(ref tmpVar);
                                hashFunction = (TElHashFunction)tmpVar;
                            }
                        }

                        // Every messageDigest attribute of the signer is checked, and each one
                        // must match.
                        for (j = 0; j <= (Msg.SignedData[i].AuthenticatedAttributes.Count - 1); j++)
                        {
                            if (CompareContent(Msg.SignedData[i].AuthenticatedAttributes[j], SB_OID_MESSAGE_DIGEST))
                            {
                                ok = true;
                                // The raw value still carries its DER header, so the check accepts
                                // only an OCTET STRING with a one-byte length. For a 32-byte
                                // digest the value must be 34 bytes: 0x04, then 0x20, then the 32
                                // digest bytes.
                                attrDigest = Msg.SignedData[i].AuthenticatedAttributes.get_Values(j)[0] as byte[];
                                int curLength = curDigest == null ? 0 : curDigest.Length;
                                if (((attrDigest == null ? 0 : attrDigest.Length) == curLength + 2) &&
                                    (attrDigest[0] == 0x04) &&
                                    (attrDigest[1] == curLength) &&
                                    (CompareMem(attrDigest, 2, curDigest, 0, curLength)))
                                {
                                    result = SB_PKCS7_ERROR_SUCCESS;
                                }
                                else
                                {
                                    // The first mismatching signer ends the check. An exception
                                    // for any signer also ends it, with an unsupported-algorithm
                                    // result.
                                    return SB_PKCS7_ERROR_DIGEST_INVALID;
                                }
                            }
                        }

                        // A signer with authenticated attributes but no messageDigest attribute
                        // fails with MSGDIGEST_MISSED.
                        if (!ok)
                        {
                            return SB_PKCS7_ERROR_MSGDIGEST_MISSED;
                        }
                    }
                    catch (System.Exception)
                    {
                        return SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED;
                    }
                }
            }
            finally
            {
                if (createdStream)
                {
                    Object tmpVar = Stream;
                    FreeAndNil(ref tmpVar);
                    Stream = (Stream)tmpVar;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks every RFC 3161 timestamp-token attribute in the signer's unsigned attributes.
        /// Each token is parsed into a TElClientTSPInfo, which is added to FTimestamps whatever the
        /// outcome. Its message imprint must equal the hash of the signer's EncryptedDigest under
        /// the imprint's own hash algorithm. The method returns the first non-zero result among the
        /// tokens, or success when no token fails.
        /// </summary>
        protected int VerifyTimestamps(TElPKCS7Signer Signer)
        {
            byte[] digestVal;
            TElClientTSPInfo info;
            int i;
            TElASN1ConstrainedTag topTag, innerTag;
            byte[] imprint = null;
            byte[] msgData;
            byte[] hashOID = null;
            byte[] hashParams = null;

            TElHashFunction hashFunction;
            int tmpResult = SB_PKCS7_ERROR_SUCCESS;
            for (i = 0; i <= (Signer.UnauthenticatedAttributes.Count - 1); i++)
            {
                // The attribute OID must match and the attribute must have at least one value;
                // only the first value of each matching attribute is used.
                if (CompareContent(Signer.UnauthenticatedAttributes[i], SB_OID_TIMESTAMP_TOKEN) &&
                    (Signer.UnauthenticatedAttributes.get_Values(i).Count > 0))
                {
                    digestVal = Signer.UnauthenticatedAttributes.get_Values(i)[0] as byte[];
                    info = new TElClientTSPInfo();
                    int result = info.ParseCMS(digestVal);

                    // When ParseCMS fails with TSPValidationWrappedToken, the token is looked for
                    // inside an outer SEQUENCE that holds two SEQUENCEs. The second inner SEQUENCE
                    // is re-encoded on its own and parsed again, and that second ParseCMS result
                    // replaces the first. If the shape does not match, the first failure code
                    // stands.
                    if (result != 0 && info.LastValidationResult == TSPValidationWrappedToken)
                    {
                        topTag = new TElASN1ConstrainedTag();
                        try
                        {
                            if (topTag.LoadFromBuffer(digestVal))
                            {
                                if (topTag.Count == 1 && topTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
                                {
                                    innerTag = topTag.GetField(0) as TElASN1ConstrainedTag;
                                    if (innerTag.Count == 2 && innerTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) &&
                                        innerTag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
                                    {
                                        // The first SaveToBuffer call is made with a size of 0.
                                        // The buffer is then resized to the size written back to
                                        // bs, the field is saved again, and the buffer is trimmed
                                        // to the final size.
                                        int bs = 0;
                                        innerTag.GetField(1).SaveToBuffer(ref digestVal, 0, ref bs);
                                        SetLength(ref digestVal, bs);
                                        innerTag.GetField(1).SaveToBuffer(ref digestVal, 0, ref bs);
                                        SetLength(ref digestVal, bs);
                                        result = info.ParseCMS(digestVal);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            Object tmpVar = topTag;
                            FreeAndNil(ref tmpVar);
                            topTag = (TElASN1ConstrainedTag)tmpVar;
                        }
                    }

                    // Only a token that parsed is compared; a failed parse keeps its non-zero
                    // ParseCMS code as the result.
                    if (result == 0)
                    {
                        topTag = new TElASN1ConstrainedTag();
                        try
                        {
                            // The MessageImprint must decode to one SEQUENCE holding an
                            // AlgorithmIdentifier and an OCTET STRING with the hashed message; any
                            // other shape gives TIMESTAMP_INVALID.
                            imprint = CloneArray(info.MessageImprint);
                            if (topTag.LoadFromBuffer(imprint))
                            {
                                if (topTag.Count == 1 && topTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
                                {
                                    innerTag = topTag.GetField(0) as TElASN1ConstrainedTag;
                                    if (innerTag.Count == 2 && innerTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) &&
                                        innerTag.GetField(1).CheckType(SB_ASN1_OCTETSTRING, false))
                                    {
                                        // A non-zero result from parsing the algorithm identifier
                                        // becomes this token's result, and no hash is computed.
                                        result = ProcessAlgorithmIdentifier(innerTag.GetField(0),
                                            ref hashOID, ref hashParams, false);
                                        if (result == 0)
                                        {
                                            hashFunction = new TElHashFunction(hashOID, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
                                            try
                                            {
                                                // The timestamp covers the signer's signature value,
                                                // so EncryptedDigest is hashed with the algorithm
                                                // named by the imprint OID.
                                                digestVal = CloneBuffer(Signer.EncryptedDigest);
                                                hashFunction.Update(digestVal, 0, digestVal == null ? 0 : digestVal.Length);
                                                digestVal = hashFunction.Finish();
                                            }
                                            finally
                                            {
                                                Object tmpVar = hashFunction;
                                                FreeAndNil(ref tmpVar);
                                                hashFunction = (TElHashFunction)tmpVar;
                                            }

                                            msgData = (innerTag.GetField(1) as TElASN1SimpleTag).Content;
                                            // Lengths are compared first, then contents. For
                                            // example, a 20-byte imprint against a 32-byte
                                            // computed hash fails on length alone.
                                            if (((msgData == null ? 0 : msgData.Length) == (digestVal == null ? 0 : digestVal.Length)) &&
                                                CompareContent(msgData, digestVal))
                                            {
                                                result = SB_PKCS7_ERROR_SUCCESS;
                                            }
                                            else
                                                result = SB_PKCS7_ERROR_TIMESTAMP_INVALID;
                                        }
                                    }
                                    else
                                        result = SB_PKCS7_ERROR_TIMESTAMP_INVALID;
                                }
                                else
                                    result = SB_PKCS7_ERROR_TIMESTAMP_INVALID;
                            }
                            else
                                result = SB_PKCS7_ERROR_TIMESTAMP_INVALID;
                        }
                        finally
                        {
                            Object tmpVar = topTag;
                            FreeAndNil(ref tmpVar);
                            topTag = (TElASN1ConstrainedTag)tmpVar;
                        }
                    }

                    // Only the code of the first failing token is kept; later tokens are still
                    // parsed and stored.
                    if (tmpResult == SB_PKCS7_ERROR_SUCCESS && result != SB_PKCS7_ERROR_SUCCESS)
                        tmpResult = result;

                    // The info is stored even on failure, so TimestampCount counts every timestamp
                    // attribute that has a value, and ClearTimestamps frees each stored info.
                    FTimestamps.Add(info);
                }
            }

            return tmpResult;
        }

        /// <summary>
        /// Frees every entry of the three ID and attribute lists before clearing them; clearing
        /// alone would drop the references without releasing the objects. ExtractCertificateIDs
        /// also calls this method, so extracting IDs again throws away countersignature data
        /// collected earlier.
        /// </summary>
        protected void ClearCertIDs()
        {
            int i;

            for (i = 0; i <= (FCertIDs.Count - 1); i++)
                (FCertIDs[i] as TElPKCS7Issuer).Free();
            for (i = 0; i <= (FCSCertIDs.Count - 1); i++)
                (FCSCertIDs[i] as TElPKCS7Issuer).Free();
            for (i = 0; i <= (FCSAttributes.Count - 1); i++)
                (FCSAttributes[i] as TElPKCS7Attributes).Free();

            FCertIDs.Clear();
            FCSCertIDs.Clear();
            FCSAttributes.Clear();
        }

        /// <summary>
        /// Finds a recipient whose issuer matches a certificate in FCertStorage that holds a
        /// private key, then decrypts the MAC key with that certificate. For each recipient, the
        /// first matching certificate is taken. The search stops once that certificate has a
        /// private key; otherwise later recipients may replace the match. Example: recipient 0
        /// matches a certificate without a private key and recipient 1 matches one with a key, so
        /// recipient 1 is used.
        /// </summary>
        protected int ExtractMACKey(TElPKCS7AuthenticatedData AuthData,
            ref byte[] Key)
        {
            TElX509Certificate cert = null;
            TElPKCS7Recipient recipInfo = null;
            bool found = false;
            for (int i = 0; i <= (AuthData.RecipientCount - 1); i++)
            {
                // FCertStorage must not be null here; InternalVerify returns
                // DECRYPTER_CERT_UNKNOWN before calling this method when the storage is null or
                // empty.
                for (int j = 0; j <= (FCertStorage.Count - 1); j++)
                {
                    if (__Global.CertCorrespondsToIssuer(FCertStorage[j], AuthData[i].Issuer))
                    {
                        cert = FCertStorage[j];
                        recipInfo = AuthData[i];
                        found = true;
                        break;
                    }
                }

                if (found && cert.PrivateKeyExists)
                    break;
            }

            // No match at all, or a final match without a private key, gives
            // DECRYPTER_CERT_UNKNOWN.
            if (!found || !(cert.PrivateKeyExists))
                return SB_PKCS7_ERROR_DECRYPTER_CERT_UNKNOWN;

            // A key that cannot be decrypted with the matched certificate gives DECRYPTION_FAILED.
            // Key holds a usable value only on success.
            if (!DecryptKey(cert, recipInfo, ref Key))
                return SB_PKCS7_ERROR_DECRYPTION_FAILED;

            return SB_PKCS7_ERROR_SUCCESS;
        }

        /// <summary>
        /// Frees each stored token before clearing the list, because the list owns them.
        /// </summary>
        protected void ClearTimestamps()
        {
            for (int i = 0; i <= (FTimestamps.Count - 1); i++)
                (FTimestamps[i] as TElClientTSPInfo).Free();
            FTimestamps.Clear();
        }

        protected void SetCertStorage(TElCustomCertStorage Value)
        {
            FCertStorage = Value;
        }

        protected int GetCertIDCount()
        {
            return FCertIDs.Count;
        }

        protected int GetCountersignatureCertIDCount()
        {
            return FCSCertIDs.Count;
        }

        protected TElClientTSPInfo GetTimestamp(int Index)
        {
            return FTimestamps[Index] as TElClientTSPInfo;
        }

        protected int GetTimestampCount()
        {
            return FTimestamps.Count;
        }

        /// <summary>
        /// Gets the i-th certificate ID of the message.
        /// </summary>
        /// <param name="Index">Index of the certificate ID to get.</param>
        /// <returns>The i-th certificate ID of the message, or null if the index is out of range.</returns>
        /// <remarks>
        /// All the certificate IDs are acquired by calls to ExtractCertificateIDs().
        /// Use CertIDCount to get the number of certificate IDs in the message.
        /// You usually need this ID to find a certificate in some storage or prepare lookup parameters.
        /// </remarks>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public TElPKCS7Issuer GetCertIDs(int Index)
        {
            if (Index >= 0 && Index < FCertIDs.Count)
                return FCertIDs[Index] as TElPKCS7Issuer;

            return null;
        }

        /// <summary>
        /// Gets the i-th countersignature certificate ID of the message.
        /// </summary>
        /// <param name="Index">Index of the countersignature certificate ID to get.</param>
        /// <returns>The i-th countersignature certificate ID of the message, or null if the index is out of range.</returns>
        /// <remarks>
        /// The countersignature certificate IDs are collected while countersignatures are verified.
        /// Use CountersignatureCertIDCount to get the number of countersignature certificate IDs in the message.
        /// </remarks>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public TElPKCS7Issuer GetCountersignatureCertIDs(int Index)
        {
            if (Index >= 0 && Index < FCSCertIDs.Count)
                return FCSCertIDs[Index] as TElPKCS7Issuer;

            return null;
        }

        /// <summary>
        /// Gets the verification result of the i-th countersignature.
        /// </summary>
        /// <param name="Index">Index of the countersignature verification result to get.</param>
        /// <returns>The verification result of the i-th countersignature.</returns>
        /// <remarks>
        /// All the countersignature verification results are calculated in calls to Verify(), VerifyDetached(), and VerifyAllSignatures().
        /// </remarks>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int GetCountersignatureVerificationResults(int Index)
        {
            // A null array, or an index outside it, yields SB_PKCS7_ERROR_INDEX_OUT_OF_BOUNDS
            // instead of throwing.
            if (Index >= 0 && Index < (FCSVerificationResults == null ? 0 : FCSVerificationResults.Length))
                return FCSVerificationResults[Index];

            return SB_PKCS7_ERROR_INDEX_OUT_OF_BOUNDS;
        }

        /// <summary>
        /// Gets the i-th countersignature attributes of the message.
        /// </summary>
        /// <param name="Index">Index of the countersignature attributes to get.</param>
        /// <returns>The i-th countersignature attributes of the message, or null if the index is out of range.</returns>
        /// <remarks>
        /// All the countersignature attributes are acquired by calls to Verify(), VerifyDetached(), and VerifyAllSignatures().
        /// </remarks>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public TElPKCS7Attributes GetCountersignatureAttributes(int Index)
        {
            if (Index >= 0 && Index < FCSAttributes.Count)
                return FCSAttributes[Index] as TElPKCS7Attributes;

            return null;
        }

        /// <summary>
        /// Extracts certificate IDs from the message.
        /// </summary>
        /// <param name="Msg">The message to extract certificate ID(s) from.</param>
        /// <param name="AuthData">
        /// Pass True to extract certificate IDs from the authenticated data, and False to extract certificate IDs from the signed data.
        /// </param>
        /// <remarks>
        /// The certificate IDs are accessed via CertIDCount and CertIDs properties.
        /// Certificate IDs are the seeds for certificate lookup in storages.
        /// The lookup can be done manually (via CertIDs properties), or by wiring a handler to the OnCertIDs event,
        /// which is fired with the extracted IDs. The handler may pass suitable certificates to the verifier
        /// via its Certificates property.
        /// </remarks>
        public void ExtractCertificateIDs(TElPKCS7Message Msg, bool AuthData = false)
        {
            // Clearing first keeps IDs from a previous message out of the list. It also empties
            // the countersignature IDs and attributes.
            ClearCertIDs();
            int i, j;

            if (!AuthData)
            {
                for (i = 0; i <= (Msg.SignedData.SignerCount - 1); i++)
                {
                    // Each ID is a new TElPKCS7FakedIssuer holding a field-by-field copy of the
                    // signer's serial number and issuer name entries. The list therefore stays
                    // valid after InternalVerify frees the parsed message.
                    TElPKCS7FakedIssuer fakedIssuer = new TElPKCS7FakedIssuer();
                    fakedIssuer.SerialNumber = Msg.SignedData[i].Issuer.SerialNumber;
                    fakedIssuer.Issuer.Count = Msg.SignedData[i].Issuer.Issuer.Count;

                    for (j = 0; j <= (fakedIssuer.Issuer.Count - 1); j++)
                    {
                        fakedIssuer.Issuer.set_OIDs(j, Msg.SignedData[i].Issuer.Issuer.get_OIDs(j));
                        fakedIssuer.Issuer[j] = Msg.SignedData[i].Issuer.Issuer[j];
                        fakedIssuer.Issuer.set_Tags(j, Msg.SignedData[i].Issuer.Issuer.get_Tags(j));
                        fakedIssuer.Issuer.set_Groups(j, Msg.SignedData[i].Issuer.Issuer.get_Groups(j));
                    }

                    FCertIDs.Add(fakedIssuer);
                }
            }
            else
            {
                // For AuthenticatedData the IDs come from the recipients and are copied the same
                // way.
                for (i = 0; i <= (Msg.AuthenticatedData.RecipientCount - 1); i++)
                {
                    TElPKCS7FakedIssuer fakedIssuer = new TElPKCS7FakedIssuer();
                    fakedIssuer.SerialNumber = Msg.AuthenticatedData[i].Issuer.SerialNumber;
                    fakedIssuer.Issuer.Count = Msg.AuthenticatedData[i].Issuer.Issuer.Count;

                    for (j = 0; j <= (fakedIssuer.Issuer.Count - 1); j++)
                    {
                        fakedIssuer.Issuer.set_OIDs(j, Msg.AuthenticatedData[i].Issuer.Issuer.get_OIDs(j));
                        fakedIssuer.Issuer[j] = Msg.AuthenticatedData[i].Issuer.Issuer[j];
                        fakedIssuer.Issuer.set_Tags(j, Msg.AuthenticatedData[i].Issuer.Issuer.get_Tags(j));
                        fakedIssuer.Issuer.set_Groups(j, Msg.AuthenticatedData[i].Issuer.Issuer.get_Groups(j));
                    }

                    FCertIDs.Add(fakedIssuer);
                }
            }

            // The handler receives the live FCertIDs list. InternalVerify calls this method after
            // copying the embedded certificates and before any certificate lookup, so certificates
            // the handler supplies are already there when FindSignerCertificate or ExtractMACKey
            // runs.
            if (FOnCertIDs != null)
                FOnCertIDs(this, FCertIDs);
        }

        /// <summary>
        /// Resets the verifier state.
        /// </summary>
        /// <remarks>
        /// Clears certificate IDs, collected certificates, timestamps, countersignature results and attributes.
        /// </remarks>
        public void Reset()
        {
            // Runs at the start of every InternalVerify call, so IDs, certificates, timestamps,
            // countersignature results and the signing time from the previous message are gone
            // once a new verification starts. UsePSS, SignatureType, VerificationOptions and
            // CertStorage are not touched.
            ClearCertIDs();
            FAlgorithm = AlgorithmUnknown;
            FMacAlgorithm = AlgorithmUnknown;
            FAttributes.Count = 0;
            // Certificates are removed one at a time from index 0 until the store is empty.
            while (FCertificates.Count > 0)
                FCertificates.Remove(0);
            ClearTimestamps();
            SetLength(ref FCSVerificationResults, 0);
            // The OLE Automation date 0 serves as the "no signing time" value.
            FSigningTime = DateTimeFromOADate(0d);
        }

        /// <summary>
        /// Verifies all signatures in the signer info collection.
        /// </summary>
        /// <param name="Data">Parsed signer info collection to verify signatures in.</param>
        /// <param name="Hashes">Precalculated "reference" digests to verify signatures against, one per signer.</param>
        /// <returns>The verification result.</returns>
        public int VerifyAllSignatures(TElPKCS7SignedData Data, ArrayList Hashes)
        {
            int i;
            byte[] hashValue;
            int result;

            // Hashes are paired with signers by index. Zero signers gives SIGNERS_EMPTY. A count
            // mismatch, such as three signers with two hashes, gives NUMBER_OF_HASHES_MISMATCH
            // before anything is verified.
            if (Data.SignerCount == 0)
                return SB_PKCS7_ERROR_SIGNERS_EMPTY;

            if (Hashes.Count != Data.SignerCount)
                return SB_PKCS7_ERROR_NUMBER_OF_HASHES_MISMATCH;

            result = SB_PKCS7_ERROR_SUCCESS;
            // Stops at the first failing signer and returns its code, so later signers are not
            // checked and their attributes are not copied into FAttributes.
            for (i = 0; i <= (Data.SignerCount - 1); i++)
            {
                // Each signer's attributes go into FAttributes before that signer is verified;
                // SigningTime is later read from there.
                Data[i].AuthenticatedAttributes.Copy(FAttributes);
                Data[i].UnauthenticatedAttributes.Copy(FAttributes);
                hashValue = Hashes[i] as byte[];
                result = VerifySingle(Data[i], Data, hashValue, null);
                if (result != SB_PKCS7_ERROR_SUCCESS)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Verifies all signatures in the signer info collection of a parsed message.
        /// </summary>
        /// <param name="Msg">Parsed message to verify signatures in.</param>
        /// <param name="DataSource">Optional external data source which holds the message contents.</param>
        /// <returns>The verification result.</returns>
        /// <remarks>
        /// This method doesn't perform message digest verification.
        /// </remarks>
        public int VerifyAllSignatures2(TElPKCS7Message Msg, TElASN1DataSource DataSource)
        {
            int i;
            int result;

            if (Msg.SignedData.SignerCount == 0)
                return SB_PKCS7_ERROR_SIGNERS_EMPTY;

            result = SB_PKCS7_ERROR_SUCCESS;
            for (i = 0; i <= (Msg.SignedData.SignerCount - 1); i++)
            {
                Msg.SignedData[i].AuthenticatedAttributes.Copy(FAttributes);
                Msg.SignedData[i].UnauthenticatedAttributes.Copy(FAttributes);
                // An empty reference digest is passed, so a signer can verify only through the
                // hash of its authenticated attributes; VerifySingle handles signers without them
                // as described there.
                result = VerifySingle(Msg.SignedData[i], Msg.SignedData, EmptyBuffer(), DataSource);
                if (result != SB_PKCS7_ERROR_SUCCESS)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns the certificate (if any) corresponding to a signer.
        /// </summary>
        /// <param name="Signer">Signer which the certificate is to be found for.</param>
        /// <returns>The signer certificate, or null if none was found.</returns>
        /// <remarks>
        /// Depending on VerificationOptions, the method first looks for the signer certificate among the certificates
        /// in the Certificates property of the verifier, and if no match is found, in the storage pointed to by the CertStorage property.
        /// </remarks>
        public TElX509Certificate FindSignerCertificate(TElPKCS7Signer Signer)
        {
            bool found = false;
            int j;
            TElX509Certificate cert = null;

            // The verifier's own Certificates store, which holds the embedded certificates plus
            // any supplied during OnCertIDs, is searched first. The first certificate that matches
            // Signer.Issuer wins.
            if ((FVerificationOptions & VerifyOptionUseSignedDataCertificates) == VerifyOptionUseSignedDataCertificates)
            {
                for (j = 0; j <= (FCertificates.Count - 1); j++)
                {
                    if (__Global.CertCorrespondsToIssuer(FCertificates[j], Signer.Issuer))
                    {
                        cert = FCertificates[j];
                        found = true;
                        break;
                    }
                }
            }

            // The external storage is consulted only when nothing matched in the verifier's own
            // store.
            if (!found && ((FVerificationOptions & VerifyOptionUseCertStorage) == VerifyOptionUseCertStorage))
            {
                // With the storage option set but no storage assigned, the result is null, which
                // VerifySingle reports as SIGNER_CERT_UNKNOWN.
                if (FCertStorage == null)
                    return cert;

                for (j = 0; j <= (FCertStorage.Count - 1); j++)
                {
                    if (__Global.CertCorrespondsToIssuer(FCertStorage[j], Signer.Issuer))
                    {
                        cert = FCertStorage[j];
                        break;
                    }
                }
            }

            return cert;
        }

        /// <summary>
        /// Parses and verifies a signed or authenticated message, optionally against detached content.
        /// </summary>
        public int InternalVerify(Stream Source, Stream Signature, Stream Output, long SourceCount = 0, long SigCount = 0)
        {
            // Parses the CMS message from Signature and verifies it. A non-null Source is detached
            // content to be digested. A null Source means the content is encapsulated, and Output
            // then receives a copy of it. A count of 0 means the rest of the stream.
            byte[] macKey = null;
            byte[] macValue = null;
            byte[] buffer = null;
            byte[] digest = null;
            bool macCalculated = false;
            long position, read, sourcePosition;
            int i, result;

            CheckLicenseKey();
            if (GetVersion() != 0 || GetUserName() != GetCompanyName())
                __Global.TickCounter();

            // 64 KiB transfer buffer used to copy content parts into Output or into the temporary
            // digest stream; it is released in the outer finally.
            SetLength(ref buffer, 65536);
            try
            {
                Reset();
                result = SB_PKCS7_ERROR_VERIFICATION_FAILED;
                TElPKCS7Message msg = new TElPKCS7Message();
                try
                {
                    // With VerifyOptionNoOuterContentInfo, the input is parsed as a bare
                    // SignedData without the outer ContentInfo wrapper.
                    if ((VerificationOptions & VerifyOptionNoOuterContentInfo) == VerifyOptionNoOuterContentInfo)
                    {
                        msg.NoOuterContentInfo = true;
                        msg.ContentType = TSBPKCS7ContentType.ctSignedData;
                    }

                    // Any parse failure is reported as SIGNERS_EMPTY, not as a separate parse
                    // error, and leaves the per-message state as Reset left it.
                    if (msg.LoadFromStream(Signature, (int)SigCount) != 0)
                        return SB_PKCS7_ERROR_SIGNERS_EMPTY;

                    if (msg.ContentType == TSBPKCS7ContentType.ctSignedData)
                    {
                        FSignatureType = TSBMessageSignatureType.mstPublicKey;
                        // Embedded certificates are added before ExtractCertificateIDs raises
                        // OnCertIDs, so a handler finds them in Certificates next to whatever it
                        // adds.
                        for (i = 0; i <= (msg.SignedData.Certificates.Count - 1); i++)
                            FCertificates.Add(msg.SignedData.Certificates[i], true);

                        ExtractCertificateIDs(msg, false);

                        // The starting position of detached content is saved so that
                        // VerifyMessageDigests can go back to it after digesting has moved the
                        // stream.
                        if (Source != null)
                            sourcePosition = Source.Position;
                        else
                            sourcePosition = 0;

                        try
                        {
                            ArrayList digests = new ArrayList();
                            try
                            {
                                ArrayList hashFunctions = new ArrayList();
                                try
                                {
                                    TElHashFunction hashFunction = null;
                                    // One hash function per signer, in signer order, so the
                                    // digests list lines up with the signers that
                                    // VerifyAllSignatures pairs by index.
                                    for (i = 0; i <= (msg.SignedData.SignerCount - 1); i++)
                                    {
                                        try
                                        {
                                            try
                                            {
                                                hashFunction = new TElHashFunction(msg.SignedData[i].DigestAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
                                            }
                                            catch (Exception)
                                            {
                                                // Fallback for signers whose digest OID names a
                                                // signature algorithm. It applies only with
                                                // VerifyOptionGOSTImplicitHashFunction set, and only
                                                // if the OID resolves to an algorithm that maps to a
                                                // hash; each failed step rethrows the original
                                                // exception.
                                                if ((VerificationOptions & VerifyOptionGOSTImplicitHashFunction) != VerifyOptionGOSTImplicitHashFunction)
                                                    throw;

                                                int algorithm = GetAlgorithmByOID(msg.SignedData[i].DigestAlgorithm, false);
                                                if (algorithm == AlgorithmUnknown)
                                                    throw;

                                                algorithm = GetHashAlgorithmBySigAlgorithm(algorithm);
                                                if (algorithm == AlgorithmUnknown)
                                                    throw;

                                                hashFunction = new TElHashFunction(algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
                                            }
                                            hashFunctions.Add(hashFunction);
                                        }
                                        catch (Exception)
                                        {
                                            // A signer whose hash cannot be built is left out of
                                            // hashFunctions, so the list may hold fewer entries
                                            // than there are signers. The VerifyAllSignatures call
                                            // below reassigns result.
                                            result = SB_PKCS7_ERROR_HASH_ALG_UNSUPPORTED;
                                        }
                                    }

                                    if (Source != null)
                                    {
                                        if (!InputIsDigest)
                                        {
                                            // Detached content is digested through a
                                            // TElASN1DataSource over Source, starting at the saved
                                            // position and covering SourceCount bytes.
                                            TElASN1DataSource dataSource = new TElASN1DataSource();
                                            try
                                            {
                                                dataSource.Init(Source, sourcePosition, SourceCount);
                                                // HashAlgorithm is set from the first signer here,
                                                // and VerifySingle overwrites it later.
                                                FAlgorithm = GetHashAlgorithmByOID(msg.SignedData[0].DigestAlgorithm);
                                                CalculateDigests(null, 0, 0, hashFunctions, digests, null, dataSource, true);
                                            }
                                            finally
                                            {
                                                Object tmpVar = dataSource;
                                                FreeAndNil(ref tmpVar);
                                                dataSource = (TElASN1DataSource)tmpVar;
                                            }
                                        }
                                        else
                                        {
                                            // With InputIsDigest, the detached input is the digest
                                            // itself. SourceCount 0 means the rest of the stream,
                                            // the bytes are read once and trimmed to what Read
                                            // returned, and the same array serves every signer.
                                            // For example, a 32-byte stream yields one 32-byte
                                            // digest shared by all signers.
                                            if (SourceCount == 0)
                                                SourceCount = Source.Length - Source.Position;

                                            SetLength(ref digest, (int)SourceCount);
                                            SourceCount = Source.Read(digest, 0, digest == null ? 0 : digest.Length);
                                            SetLength(ref digest, (int)SourceCount);
                                            for (i = 0; i <= (hashFunctions.Count - 1); i++)
                                                digests.Add(digest);
                                        }
                                    }
                                    else
                                        CalculateDigests(null, 0, 0, hashFunctions, digests, msg.SignedData, null, true);
                                }
                                finally
                                {
                                    Object tmpVar = hashFunctions;
                                    FreeAndNil(ref tmpVar);
                                    hashFunctions = (ArrayList)tmpVar;
                                }

                                // Only signatures are checked here; the messageDigest attribute
                                // check comes later, in VerifyMessageDigests.
                                result = VerifyAllSignatures(msg.SignedData, digests);
                            }
                            finally
                            {
                                Object tmpVar = digests;
                                FreeAndNil(ref tmpVar);
                                digests = (ArrayList)tmpVar;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception during digesting or signature checking becomes
                            // VERIFICATION_FAILED, with the exception message kept in FErrorInfo.
                            FErrorInfo = ex.Message;
                            result = SB_PKCS7_ERROR_VERIFICATION_FAILED;
                        }

                        // Encapsulated content is written to Output before the result is examined,
                        // so the caller gets the content even when a signature failed. Each part
                        // is read in buffer-sized chunks at an explicit position until its Size is
                        // reached.
                        if (Source == null && Output != null)
                        {
                            for (i = 0; i <= (msg.SignedData.ContentPartCount - 1); i++)
                            {
                                position = 0;
                                while (position < msg.SignedData.get_ContentParts(i).Size)
                                {
                                    read = msg.SignedData.get_ContentParts(i).Read(buffer, 0, buffer == null ? 0 : buffer.Length, position);
                                    Output.Write(buffer, 0, (int)read);
                                    position += read;
                                }
                            }
                        }

                        // A failed signature check returns here. This skips the message digest
                        // check and ExtractValuesFromAttributes, so SigningTime keeps its reset
                        // value.
                        if (result != SB_PKCS7_ERROR_SUCCESS)
                            return result;

                        // The content compared with the messageDigest attributes comes from Source
                        // for detached content, otherwise from Output when it was filled above,
                        // otherwise from a MemoryStream built from the content parts. Output is
                        // hashed from offset 0 through its whole length, so it is expected to hold
                        // only this message's content.
                        Stream digestStream;
                        long digestOffset, digestCount;
                        if (Source != null)
                        {
                            digestStream = Source;
                            digestOffset = sourcePosition;
                            // SourceCount may still be 0 here, which VerifyMessageDigests takes as
                            // the rest of the stream.
                            digestCount = SourceCount;
                        }
                        else if (Output != null && Output.Length > 0)
                        {
                            digestStream = Output;
                            digestOffset = 0;
                            digestCount = Output.Length;
                        }
                        else
                        {
                            digestStream = new MemoryStream();
                            for (i = 0; i <= (msg.SignedData.ContentPartCount - 1); i++)
                            {
                                position = 0;
                                while (position < msg.SignedData.get_ContentParts(i).Size)
                                {
                                    read = msg.SignedData.get_ContentParts(i).Read(buffer, 0, buffer == null ? 0 : buffer.Length, position);
                                    digestStream.Write(buffer, 0, (int)read);
                                    position += read;
                                }
                            }
                            digestOffset = 0;
                            digestCount = digestStream.Length;
                        }

                        result = VerifyMessageDigests(msg, digestStream, digestOffset, digestCount);
                    }
                    else if (msg.ContentType == TSBPKCS7ContentType.ctAuthenticatedData)
                    {
                        // AuthenticatedData needs a recipient certificate with a private key,
                        // which can only come from CertStorage, so a missing or empty storage
                        // fails at once.
                        FSignatureType = TSBMessageSignatureType.mstMAC;
                        if (FCertStorage == null || FCertStorage.Count == 0)
                            return SB_PKCS7_ERROR_DECRYPTER_CERT_UNKNOWN;

                        ExtractCertificateIDs(msg, true);
                        // IDs are extracted, and OnCertIDs raised, before the empty-recipient
                        // check, so a handler runs even for a message that then fails.
                        if (msg.AuthenticatedData.RecipientCount == 0)
                            return SB_PKCS7_ERROR_SIGNERS_EMPTY;

                        result = ExtractMACKey(msg.AuthenticatedData, ref macKey);
                        if (result != SB_PKCS7_ERROR_SUCCESS)
                            return result;

                        // The AuthenticatedData attributes fill FAttributes, so SigningTime is
                        // also available for MACed messages.
                        msg.AuthenticatedData.AuthenticatedAttributes.Copy(FAttributes);
                        msg.AuthenticatedData.UnauthenticatedAttributes.Copy(FAttributes);
                        // MacAlgorithm reports the identifier resolved from the MAC algorithm OID,
                        // and CalculateMAC uses that same value.
                        FMacAlgorithm = GetAlgorithmByOID(msg.AuthenticatedData.MacAlgorithm, false);

                        // With authenticated attributes, the MAC covers their encoding, and the
                        // content is linked in by comparing its digest with the messageDigest
                        // attribute. Without them, the MAC is computed over the content directly.
                        if (msg.AuthenticatedData.AuthenticatedAttributes.Count > 0)
                        {
                            // The attribute encoding is rebuilt before
                            // AuthenticatedAttributesPlain is read, so the MAC is computed over
                            // freshly recalculated bytes.
                            msg.AuthenticatedData.RecalculateAuthenticatedAttributes();
                            byte[] attrsPlain = msg.AuthenticatedData.AuthenticatedAttributesPlain;
                            if (!CalculateMAC(attrsPlain, 0, attrsPlain == null ? 0 : attrsPlain.Length, macKey, ref macValue,
                                FMacAlgorithm, null, null, false))
                                return SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED;

                            // A MAC mismatch skips the content digest entirely.
                            if (!CompareContent(macValue, msg.AuthenticatedData.Mac))
                            {
                                result = SB_PKCS7_ERROR_MAC_INVALID;
                            }
                            else
                            {
                                try
                                {
                                    // The content digest uses the AuthenticatedData digest
                                    // algorithm and is computed from the detached Source when one
                                    // is given, otherwise from the encapsulated content.
                                    FAlgorithm = GetHashAlgorithmByOID(msg.AuthenticatedData.DigestAlgorithm);
                                    if (Source != null)
                                    {
                                        // Source.Position is read again because this branch did
                                        // not save it earlier.
                                        sourcePosition = Source.Position;
                                        TElASN1DataSource dataSource = new TElASN1DataSource();
                                        try
                                        {
                                            dataSource.Init(Source, sourcePosition, SourceCount);
                                            digest = CalculateDigest(null, 0, 0, FAlgorithm, null, dataSource, true);
                                        }
                                        finally
                                        {
                                            Object tmpVar = dataSource;
                                            FreeAndNil(ref tmpVar);
                                            dataSource = (TElASN1DataSource)tmpVar;
                                        }
                                    }
                                    else
                                        digest = CalculateDigest(null, 0, 0, FAlgorithm, msg.AuthenticatedData, null, true);
                                }
                                catch (Exception ex)
                                {
                                    FErrorInfo = ex.Message;
                                    return SB_PKCS7_ERROR_VERIFICATION_FAILED;
                                }

                                // An empty digest is reported as SIGNER_ALG_UNSUPPORTED. Otherwise
                                // result starts as DIGEST_INVALID and becomes success only when
                                // the first messageDigest attribute, stripped of its ASN.1 header,
                                // equals the digest. Unlike VerifyMessageDigests, this check
                                // assumes no fixed header layout.
                                if ((digest == null ? 0 : digest.Length) > 0)
                                {
                                    result = SB_PKCS7_ERROR_DIGEST_INVALID;
                                    for (i = 0; i <= (msg.AuthenticatedData.AuthenticatedAttributes.Count - 1); i++)
                                    {
                                        if (CompareContent(msg.AuthenticatedData.AuthenticatedAttributes[i], SB_OID_MESSAGE_DIGEST))
                                        {
                                            if (msg.AuthenticatedData.AuthenticatedAttributes.get_Values(i).Count > 0)
                                            {
                                                int tagType;
                                                byte[] attrDigest = UnformatAttributeValue(
                                                    msg.AuthenticatedData.AuthenticatedAttributes.get_Values(i)[0] as byte[], out tagType);
                                                if (CompareContent(attrDigest, digest))
                                                    result = SB_PKCS7_ERROR_SUCCESS;
                                            }
                                            break;
                                        }
                                    }
                                }
                                else
                                    result = SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED;
                            }
                        }
                        else
                        {
                            // Without authenticated attributes, the MAC is computed over the
                            // content itself, detached or encapsulated. A false return means the
                            // MAC could not be computed with the chosen algorithm.
                            try
                            {
                                if (Source != null)
                                {
                                    sourcePosition = Source.Position;
                                    TElASN1DataSource dataSource = new TElASN1DataSource();
                                    try
                                    {
                                        dataSource.Init(Source, sourcePosition, SourceCount);
                                        macCalculated = CalculateMAC(null, 0, 0, macKey, ref macValue, FMacAlgorithm, null, dataSource, true);
                                    }
                                    finally
                                    {
                                        Object tmpVar = dataSource;
                                        FreeAndNil(ref tmpVar);
                                        dataSource = (TElASN1DataSource)tmpVar;
                                    }
                                }
                                else
                                    macCalculated = CalculateMAC(null, 0, 0, macKey, ref macValue, FMacAlgorithm, msg.AuthenticatedData, null, true);
                            }
                            catch (Exception ex)
                            {
                                FErrorInfo = ex.Message;
                                return SB_PKCS7_ERROR_VERIFICATION_FAILED;
                            }

                            if (!macCalculated)
                                return SB_PKCS7_ERROR_SIGNER_ALG_UNSUPPORTED;

                            // The MAC is accepted only when it matches the Mac field byte for
                            // byte.
                            if (CompareContent(macValue, msg.AuthenticatedData.Mac))
                                result = SB_PKCS7_ERROR_SUCCESS;
                            else
                                result = SB_PKCS7_ERROR_MAC_INVALID;
                        }

                        // Encapsulated content goes to Output after the MAC check whatever its
                        // outcome; only the early returns above skip this copy.
                        if (Source == null && Output != null)
                        {
                            for (i = 0; i <= (msg.AuthenticatedData.ContentPartCount - 1); i++)
                            {
                                position = 0;
                                while (position < msg.AuthenticatedData.get_ContentParts(i).Size)
                                {
                                    read = msg.AuthenticatedData.get_ContentParts(i).Read(buffer, 0, buffer == null ? 0 : buffer.Length, position);
                                    Output.Write(buffer, 0, (int)read);
                                    position += read;
                                }
                            }
                        }
                    }
                    else
                        result = SB_PKCS7_ERROR_NO_SIGNED_DATA;

                    // Only paths that reach this line extract the signing time; every early return
                    // above skips it. A content type other than SignedData or AuthenticatedData
                    // also arrives here, with NO_SIGNED_DATA and empty attributes.
                    ExtractValuesFromAttributes();
                }
                finally
                {
                    // The parsed message is freed on every path. The IDs and countersignature data
                    // kept on the verifier are copies, so they remain valid.
                    Object tmpVar = msg;
                    FreeAndNil(ref tmpVar);
                    msg = (TElPKCS7Message)tmpVar;
                }
            }
            finally
            {
                ReleaseArray(ref buffer);
            }

            return result;
        }

        /// <summary>
        /// Processes a CMS message.
        /// </summary>
        /// <param name="InBuffer">Buffer to process.</param>
        /// <param name="OutBuffer">Buffer to contain processed information.</param>
        /// <param name="OutSize">Actual size of OutBuffer.</param>
        /// <returns>Processing result.</returns>
        /// <remarks>
        /// In the signed data case the output buffer contains the actual data.
        /// If a message is a MAC message then the output buffer contains the authenticated content.
        /// </remarks>
        public virtual int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
        {
            // The output buffer must be at least as large as the input. For example, a 1000-byte
            // message with OutSize 500 returns BUFFER_TOO_SMALL and sets OutSize to 1000 without
            // parsing anything.
            FErrorInfo = "";
            if (OutSize < (InBuffer == null ? 0 : InBuffer.Length))
            {
                OutSize = InBuffer == null ? 0 : InBuffer.Length;
                return SB_PKCS7_ERROR_BUFFER_TOO_SMALL;
            }

            int result;
            MemoryStream inStream = new MemoryStream();
            try
            {
                MemoryStream outStream = new MemoryStream();
                try
                {
                    inStream.Write(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length);
                    inStream.Position = 0;
                    // Source is null, so the message is treated as carrying encapsulated content,
                    // and that content lands in outStream.
                    result = InternalVerify(null, inStream, outStream);
                    // Content is copied into OutBuffer only when it fits, and OutSize then becomes
                    // the number of bytes read. When it does not fit, OutSize stays as passed and
                    // the verification code is still returned. OutBuffer must already hold at
                    // least OutSize bytes.
                    if (outStream.Length <= OutSize)
                    {
                        outStream.Position = 0;
                        OutSize = outStream.Read(OutBuffer, 0, (int)outStream.Length);
                    }
                }
                finally
                {
                    Object tmpVar = outStream;
                    FreeAndNil(ref tmpVar);
                    outStream = (MemoryStream)tmpVar;
                }
            }
            finally
            {
                Object tmpVar = inStream;
                FreeAndNil(ref tmpVar);
                inStream = tmpVar as MemoryStream;
            }

            return result;
        }

        /// <summary>
        /// Processes a CMS message.
        /// </summary>
        /// <remarks>
        /// In the signed data case the output buffer contains the actual data.
        /// If a message is a MAC message then the output buffer contains the authenticated content.
        /// </remarks>
        public int Verify(byte[] InBuffer, int InStartIndex, int InSize,
            byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            // Works on copies: the input slice is cloned, the inner Verify writes into a scratch
            // buffer of OutSize bytes, and OutBuffer at OutStartIndex receives that data only
            // after a successful run. On failure OutBuffer is untouched, but the inner call may
            // still have changed OutSize.
            byte[] inData = CloneBuffer(InBuffer, InStartIndex, InSize);
            try
            {
                byte[] outData = null;
                try
                {
                    SetLength(ref outData, OutSize);
                    int result = Verify(inData, ref outData, ref OutSize);
                    if (result == SB_PKCS7_ERROR_SUCCESS)
                        Move(outData, 0, OutBuffer, OutStartIndex, OutSize);
                    return result;
                }
                finally
                {
                    // Both scratch arrays are released whether or not verification succeeded.
                    ReleaseArray(ref outData);
                }
            }
            finally
            {
                ReleaseArray(ref inData);
            }
        }

        /// <summary>
        /// Processes a CMS message.
        /// </summary>
        /// <param name="InStream">Input stream to process.</param>
        /// <param name="OutStream">Output stream to contain processed information.</param>
        /// <param name="InCount">Length of input.</param>
        /// <returns>Processing result.</returns>
        /// <remarks>
        /// In the signed data case the output stream receives the actual data.
        /// If a message is a MAC message then the output stream receives the authenticated content.
        /// </remarks>
        public int Verify(Stream InStream, Stream OutStream, long InCount = 0)
        {
            FErrorInfo = "";
            // Source is null, so the content must be encapsulated, and it is written to OutStream.
            // InCount limits how much of InStream is parsed as the message; 0 means the rest.
            int result = InternalVerify(null, InStream, OutStream, 0, InCount);

            return result;
        }

        /// <summary>
        /// Verifies a detached signature of a CMS message.
        /// </summary>
        /// <param name="Buffer">Signed data.</param>
        /// <param name="Signature">Detached signature.</param>
        /// <returns>Verification result.</returns>
        public virtual int VerifyDetached(byte[] Buffer, byte[] Signature)
        {
            // Both arrays are copied into memory streams positioned at 0 and passed with counts of
            // 0, so each whole array is used. No Output stream is passed because detached content
            // is not copied out.
            FErrorInfo = "";

            MemoryStream inStream = new MemoryStream();
            try
            {
                MemoryStream signatureStream = new MemoryStream();
                try
                {
                    inStream.Write(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
                    inStream.Position = 0;

                    signatureStream.Write(Signature, 0, Signature == null ? 0 : Signature.Length);
                    signatureStream.Position = 0;
                    return InternalVerify(inStream, signatureStream, null, 0, 0);
                }
                finally
                {
                    Object tmpVar = signatureStream;
                    FreeAndNil(ref tmpVar);
                    signatureStream = (MemoryStream)tmpVar;
                }
            }
            finally
            {
                Object tmpVar = inStream;
                FreeAndNil(ref tmpVar);
                inStream = tmpVar as MemoryStream;
            }
        }

        /// <summary>
        /// Verifies a detached signature of a CMS message.
        /// </summary>
        public int VerifyDetached(byte[] InBuffer, int InStartIndex, int InSize,
            byte[] SigBuffer, int SigStartIndex, int SigSize)
        {
            // The slices are cloned first, and both copies are released even when verification
            // throws.
            byte[] inData = CloneBuffer(InBuffer, InStartIndex, InSize);
            byte[] sigData = null;
            try
            {
                sigData = CloneBuffer(SigBuffer, SigStartIndex, SigSize);
                return VerifyDetached(inData, sigData);
            }
            finally
            {
                ReleaseArrays(ref inData, ref sigData);
            }
        }

        /// <summary>
        /// Verifies a detached signature of a CMS message.
        /// </summary>
        public int VerifyDetached(Stream InStream, Stream SigStream, long InCount = 0, long SigCount = 0)
        {
            FErrorInfo = "";
            // InCount bounds the detached content and SigCount bounds the signature; 0 for either
            // means the rest of that stream.
            int result = InternalVerify(InStream, SigStream, null, InCount, SigCount);
            return result;
        }

        /// <summary>
        /// Checks if the CMS message contains a detached signature.
        /// </summary>
        /// <param name="Signature">Buffer holding the CMS message.</param>
        /// <returns>True, if the CMS message contains a detached signature, and False otherwise.</returns>
        /// <remarks>
        /// If Signature cannot be parsed, returns False.
        /// </remarks>
        public static bool IsSignatureDetached(byte[] Signature)
        {
            // A message counts as detached when its content data source has size 0. A parse
            // failure, or a content type other than SignedData or AuthenticatedData, gives false.
            CheckLicenseKey();
            TElPKCS7Message msg = new TElPKCS7Message();
            int result;
            bool tmpResult = false;
            try
            {
                result = msg.LoadFromBuffer(Signature);

                if (result == 0)
                {
                    if (msg.ContentType == TSBPKCS7ContentType.ctSignedData)
                    {
                        tmpResult = (msg.SignedData.DataSource.Size == 0);
                    }
                    else if (msg.ContentType == TSBPKCS7ContentType.ctAuthenticatedData)
                    {
                        tmpResult = (msg.AuthenticatedData.DataSource.Size == 0);
                    }
                }
            }
            finally
            {
                Object tmpVar = msg;
                FreeAndNil(ref tmpVar);
                msg = (TElPKCS7Message)tmpVar;
            }

            return tmpResult;
        }

        /// <summary>
        /// Checks if the CMS message contains a detached signature.
        /// </summary>
        /// <param name="Signature">Buffer holding the CMS message.</param>
        /// <param name="StartIndex">Start of the message in the buffer.</param>
        /// <param name="Size">Length of the message.</param>
        /// <returns>True, if the CMS message contains a detached signature, and False otherwise.</returns>
        public static bool IsSignatureDetached(byte[] Signature, int StartIndex, int Size)
        {
            // The slice is cloned, checked, and released afterwards.
            byte[] sig = CloneBuffer(Signature, StartIndex, Size);
            try
            {
                return IsSignatureDetached(sig);
            }
            finally
            {
                ReleaseArray(ref sig);
            }
        }

        /// <summary>
        /// Checks if the CMS message contains a detached signature.
        /// </summary>
        /// <param name="Signature">Stream to read the CMS message from.</param>
        /// <param name="Count">Length of signature. If Count is 0, the whole stream (starting from the current position) will be used.</param>
        /// <returns>True, if the CMS message contains a detached signature, and False otherwise.</returns>
        public static bool IsSignatureDetached(Stream Signature, long Count = 0)
        {
            CheckLicenseKey();
            TElPKCS7Message msg = new TElPKCS7Message();
            int result;
            bool tmpResult = false;
            try
            {
                // Count is cast to int for LoadFromStream; 0 keeps its meaning of the rest of the
                // stream.
                result = msg.LoadFromStream(Signature, (int)Count);

                if (result == 0)
                {
                    if (msg.ContentType == TSBPKCS7ContentType.ctSignedData)
                    {
                        tmpResult = msg.SignedData.DataSource.Size == 0;
                    }
                    else if (msg.ContentType == TSBPKCS7ContentType.ctAuthenticatedData)
                    {
                        tmpResult = msg.AuthenticatedData.DataSource.Size == 0;
                    }
                }
            }
            finally
            {
                Object tmpVar = msg;
                FreeAndNil(ref tmpVar);
                msg = (TElPKCS7Message)tmpVar;
            }

            return tmpResult;
        }

        /// <summary>
        /// The verifier's own certificate store. Reset empties it at the start of every
        /// verification, so certificates added before a Verify call are removed; additions made in
        /// an OnCertIDs handler survive into the lookup.
        /// </summary>
        public TElMemoryCertStorage Certificates
        {
            get
            {
                return FCertificates;
            }
        }

        /// <summary>
        /// Attributes copied from the signers verified, or from the AuthenticatedData, during the
        /// last run.
        /// </summary>
        public TElPKCS7Attributes Attributes
        {
            get
            {
                return FAttributes;
            }
        }

        /// <summary>
        /// The last hash identifier stored during verification; FAlgorithm describes how it changes
        /// within a run.
        /// </summary>
        public int HashAlgorithm
        {
            get
            {
                return FAlgorithm;
            }
        }

        /// <summary>
        /// MAC algorithm of the last AuthenticatedData processed. It is AlgorithmUnknown after
        /// Reset and stays so for SignedData.
        /// </summary>
        public int MacAlgorithm
        {
            get
            {
                return FMacAlgorithm;
            }
        }

        /// <summary>
        /// The individual certificate IDs.
        /// </summary>
        /// <remarks>
        /// See ExtractCertificateIDs for the explanation.
        /// </remarks>
        [System.Runtime.CompilerServices.IndexerName("CertIDs")]
        public TElPKCS7Issuer this[int Index]
        {
            get
            {
                // An index out of range returns null instead of throwing.
                return GetCertIDs(Index);
            }
        }

        /// <summary>
        /// Returns the individual countersignature certificate IDs.
        /// </summary>
        public TElPKCS7Issuer get_CountersignatureCertIDs(int Index)
        {
            return GetCountersignatureCertIDs(Index);
        }

        /// <summary>
        /// Returns the individual countersignature verification results.
        /// </summary>
        public int get_CountersignatureVerificationResults(int Index)
        {
            // An index outside the results array returns SB_PKCS7_ERROR_INDEX_OUT_OF_BOUNDS.
            return GetCountersignatureVerificationResults(Index);
        }

        /// <summary>
        /// Returns the individual countersignature attributes.
        /// </summary>
        public TElPKCS7Attributes get_CountersignatureAttributes(int Index)
        {
            return GetCountersignatureAttributes(Index);
        }

        /// <summary>
        /// The number of certificate IDs in the message.
        /// </summary>
        /// <remarks>
        /// Use CertIDs property to access a certificate ID. See ExtractCertificateIDs for additional explanation.
        /// </remarks>
        public int CertIDCount
        {
            get
            {
                return GetCertIDCount();
            }
        }

        /// <summary>
        /// Counts the countersignature IDs collected since the last Reset or ExtractCertificateIDs
        /// call, across all signers verified.
        /// </summary>
        public int CountersignatureCertIDCount
        {
            get
            {
                return GetCountersignatureCertIDCount();
            }
        }

        /// <summary>
        /// mstPublicKey for SignedData and mstMAC for AuthenticatedData. Reset does not change it,
        /// so after a parse failure it still reports the previous message's type.
        /// </summary>
        public TSBMessageSignatureType SignatureType
        {
            get
            {
                return FSignatureType;
            }
        }

        /// <summary>
        /// Indicates whether PSS padding scheme was used by the last message processed.
        /// </summary>
        public bool UsePSS
        {
            get
            {
                return FUsePSS;
            }
        }

        /// <summary>
        /// Informs the verifier whether the input to verify is a message digest or not.
        /// </summary>
        /// <remarks>
        /// If this property is set, the signature verification methods will handle the original buffer contents as message digest.
        /// This is useful for situations when messages are accompanied by pre-computed digests.
        /// </remarks>
        public bool InputIsDigest
        {
            get
            {
                return FInputIsDigest;
            }
            set
            {
                // InternalVerify uses this flag only for detached input, while
                // VerifyMessageDigests applies it to whatever stream it receives, encapsulated
                // content included.
                FInputIsDigest = value;
            }
        }

        public TElClientTSPInfo get_Timestamps(int Index)
        {
            // Unlike the other indexed accessors, this one does not check the index; a value out
            // of range throws from the list.
            return GetTimestamp(Index);
        }

        public int TimestampCount
        {
            get
            {
                return GetTimestampCount();
            }
        }

        public DateTime SigningTime
        {
            get
            {
                // Keeps the OLE Automation zero date when no signingTime attribute was found or
                // the run ended early.
                return FSigningTime;
            }
        }

        public TElCustomCertStorage CertStorage
        {
            get { return FCertStorage; }
            // Assignment stores only the reference; the storage is not copied and Destroy does not
            // free it.
            set { SetCertStorage(value); }
        }

        /// <summary>
        /// Indicates whether to verify countersignatures or not.
        /// </summary>
        /// <remarks>
        /// Verifying countersignatures slows down the processing, but may be needed to validate
        /// the signatures that countersign the main ones.
        /// </remarks>
        public bool VerifyCountersignatures
        {
            get
            {
                return FVerifyCountersignatures;
            }
            set
            {
                // True by default, as set in the constructor.
                FVerifyCountersignatures = value;
            }
        }

        public short VerificationOptions
        {
            get
            {
                return FVerificationOptions;
            }
            set
            {
                // Holds the VerifyOption bits and defaults to VerifyOptionsDefault. Each check
                // reads it when it runs, so a change made between runs applies to the next
                // verification.
                FVerificationOptions = value;
            }
        }

        /// <summary>
        /// The event triggered when the verifier is parsing a message and is ready to supply certificate IDs for lookup.
        /// </summary>
        public event TSBCertIDsEvent OnCertIDs
        {
            add
            {
                // Add and remove use Delegate.Combine and Delegate.Remove, so several handlers can
                // be attached, and they run in the order they were attached.
                FOnCertIDs = Delegate.Combine(FOnCertIDs, value) as TSBCertIDsEvent;
            }
            remove
            {
                FOnCertIDs = Delegate.Remove(FOnCertIDs, value) as TSBCertIDsEvent;
            }
        }

        public TElMessageVerifier(SBUtils.Component AOwner) : base()
        {
            // The owned collections are created here and freed in Destroy.
            FCertificates = new TElMemoryCertStorage(null);
            FAttributes = new TElPKCS7Attributes();
            FCertIDs = new ArrayList();
            FCSCertIDs = new ArrayList();
            FCSAttributes = new ArrayList();
            FSignatureType = TSBMessageSignatureType.mstPublicKey;
            FUsePSS = false;
            // Countersignatures are verified by default, and every bit of VerifyOptionsDefault is
            // on.
            FVerifyCountersignatures = true;
            FInputIsDigest = false;
            FVerificationOptions = VerifyOptionsDefault;

            FTimestamps = new ArrayList();

            FDisposed = false;

            // Starts at the same "no signing time" value that Reset uses.
            FSigningTime = DateTimeFromOADate(0d);
            FErrorInfo = "";
        }

        public TElMessageVerifier() : this(null)
        {
        }

        public override void Destroy()
        {
            // Frees the owned objects: the list contents go through ClearCertIDs and
            // ClearTimestamps before the lists themselves are freed. CertStorage belongs to the
            // caller, so it is only set to null.
            Object tmpVar = FCertificates;
            FreeAndNil(ref tmpVar);
            FCertificates = (TElMemoryCertStorage)tmpVar;
            tmpVar = FAttributes;
            FreeAndNil(ref tmpVar);
            FAttributes = (TElPKCS7Attributes)tmpVar;
            // ClearCertIDs has to run before the lists are freed, because it walks them to free
            // their entries.
            ClearCertIDs();
            tmpVar = FCertIDs;
            FreeAndNil(ref tmpVar);
            FCertIDs = (ArrayList)tmpVar;

            tmpVar = FCSCertIDs;
            FreeAndNil(ref tmpVar);
            FCSCertIDs = (ArrayList)tmpVar;
            tmpVar = FCSAttributes;
            FreeAndNil(ref tmpVar);
            FCSAttributes = (ArrayList)tmpVar;
            ClearTimestamps();
            tmpVar = FTimestamps;
            FreeAndNil(ref tmpVar);
            FTimestamps = (ArrayList)tmpVar;

            FCertStorage = null;
            base.Destroy();
        }
    }
}
