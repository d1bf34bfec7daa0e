/*
 * Reads X.509 certificate extensions into a shared extensions container, and supplies certificate
 * constants, PVK key helpers, serial-number helpers, and classes for the to-be-signed certificate,
 * its public key info and a certificate chain. TElExtensionReader compares each extension's OID
 * with a fixed series of known identifiers. It routes the content into the matching slot of the
 * TElCertificateExtensions it was given, sets one bit in that container's Included mask, and sends
 * unmatched OIDs to a list of generic extensions. TElTBSCertificate owns its issuer and subject
 * lists and a TElSubjectPublicKeyInfo, and frees them in Destroy. TElX509CertificateChain stores
 * its own clones of the certificates added to it, each one issued by the next. Validate walks that
 * order, checking dates and checking each signature against the following entry.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using System.ComponentModel;
using SBTypes;
using System.Runtime.CompilerServices;
using System.Resources;

namespace SBX509Ext
{
    /// <summary>
    /// Feeds extension triples into a single TElCertificateExtensions instance. The reader keeps no
    /// state besides that target and the strictness flag, so repeated ParseExtension calls
    /// accumulate into the same container.
    /// </summary>
    public class TElExtensionReader
    {
        
        /// <summary>
        /// Exts is stored as given and Extensions returns the same object. StrictMode decides
        /// whether a critical flag on certain extensions, and a failed value decode on a critical
        /// extension, end in an exception.
        /// </summary>
        public TElExtensionReader(TElCertificateExtensions  Exts, bool  StrictMode)
        {
            FCertificateExtensions = Exts;
            FStrictMode = StrictMode;
        }
        
        /// <summary>
        /// Tests the OID with CompareContent against each known identifier in turn, and the first
        /// match wins. A known OID selects an extension object already held by the container and
        /// ORs a distinct power of two into Included. For example, a certificate carrying key usage
        /// and subject alternative name leaves Included with 4 | 64 = 68. A repeated known OID
        /// reuses the same slot, while every unmatched OID appends a new TElCustomExtension to
        /// FOtherList.
        /// </summary>
        public void ParseExtension(byte[]  OID, bool  Critical, byte[]  Content)
        {
            TElCustomExtension Ext;

            // Basic constraints is accepted under two byte forms, the library constant or the
            // literal buffer, and both set bit 256.
            if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_BASIC_CONSTRAINTS) || SBUtils.__Global.CompareContent(OID, (SBConstants.TBufferTypeConst)"U\u001D\n"))
            {
                Ext = FCertificateExtensions.BasicConstraints;
                FCertificateExtensions.Included |= 256;
            }
            else
            {
                // Authority key identifier is also accepted under two byte forms. In strict mode a
                // Critical flag throws before Critical, Value and OID are stored, but after bit 1
                // has already been ORed into Included.
                if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER) || SBUtils.__Global.CompareContent(OID, (SBConstants.TBufferTypeConst)"U\u001D\u0001"))
                {
                    Ext = FCertificateExtensions.AuthorityKeyIdentifier;
                    FCertificateExtensions.Included |= 1;
                    if (FStrictMode && Critical)
                        throw new SBUtils.EElCertificateError("Non-critical extension is marked as critical");
                }
                else
                {
                    // Only one OID form is checked here. Strict mode rejects a critical flag in
                    // the same way as the branch above, again after the Included bit is set.
                    if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_SUBJECT_KEY_IDENTIFIER))
                    {
                        Ext = FCertificateExtensions.SubjectKeyIdentifier;
                        FCertificateExtensions.Included |= 2;
                        if (FStrictMode && Critical)
                            throw new SBUtils.EElCertificateError("Non-critical extension is marked as critical");
                    }
                    else
                    {
                        // Key usage gets no criticality check, so it is accepted whether or not it
                        // is marked critical.
                        if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_KEY_USAGE))
                        {
                            Ext = FCertificateExtensions.KeyUsage;
                            FCertificateExtensions.Included |= 4;
                        }
                        else
                        {
                            // Bit 8. Each branch owns one bit, and the bits do not follow the
                            // order of the tests, so a new extension needs an unused power of two.
                            if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD))
                            {
                                Ext = FCertificateExtensions.PrivateKeyUsagePeriod;
                                FCertificateExtensions.Included |= 8;
                            }
                            else
                            {
                                // Bit 16, with no criticality check.
                                if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_CERTIFICATE_POLICIES))
                                {
                                    Ext = FCertificateExtensions.CertificatePolicies;
                                    FCertificateExtensions.Included |= 16;
                                }
                                else
                                {
                                    // Policy mappings is one of the four extensions whose critical
                                    // flag is refused in strict mode.
                                    if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_POLICY_MAPPINGS))
                                    {
                                        Ext = FCertificateExtensions.PolicyMappings;
                                        FCertificateExtensions.Included |= 32;
                                        if (FStrictMode && Critical)
                                            throw new SBUtils.EElCertificateError("Non-critical extension is marked as critical");
                                    }
                                    else
                                    {
                                        // Bit 1024 comes after 32 in the test order because bits
                                        // 256 and 512 belong to basic constraints and name
                                        // constraints.
                                        if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_POLICY_CONSTRAINTS))
                                        {
                                            Ext = FCertificateExtensions.PolicyConstraints;
                                            FCertificateExtensions.Included |= 1024;
                                        }
                                        else
                                        {
                                            // Bit 2048, with no criticality check.
                                            if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_EXTENDED_KEY_USAGE))
                                            {
                                                Ext = FCertificateExtensions.ExtendedKeyUsage;
                                                FCertificateExtensions.Included |= 2048;
                                            }
                                            else
                                            {
                                                // Bit 8192. Authority information access is the last
                                                // extension in this chain that strict mode refuses
                                                // when it is critical.
                                                if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS))
                                                {
                                                    Ext = FCertificateExtensions.AuthorityInformationAccess;
                                                    FCertificateExtensions.Included |= 8192;
                                                    if (FStrictMode && Critical)
                                                        throw new SBUtils.EElCertificateError("Non-critical extension is marked as critical");
                                                }
                                                else
                                                {
                                                    // Bit 512.
                                                    if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_NAME_CONSTRAINTS))
                                                    {
                                                        Ext = FCertificateExtensions.NameConstraints;
                                                        FCertificateExtensions.Included |= 512;
                                                    }
                                                    else
                                                    {
                                                        // Bit 4096.
                                                        if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS))
                                                        {
                                                            Ext = FCertificateExtensions.CRLDistributionPoints;
                                                            FCertificateExtensions.Included |= 4096;
                                                        }
                                                        else
                                                        {
                                                            // Issuer alternative name takes bit 128 and subject
                                                            // alternative name takes bit 64, the reverse of
                                                            // their test order.
                                                            if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME))
                                                            {
                                                                Ext = FCertificateExtensions.IssuerAlternativeName;
                                                                FCertificateExtensions.Included |= 128;
                                                            }
                                                            else
                                                            {
                                                                if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME))
                                                                {
                                                                    Ext = FCertificateExtensions.SubjectAlternativeName;
                                                                    FCertificateExtensions.Included |= 64;
                                                                }
                                                                else
                                                                {
                                                                    // The Netscape-named extensions that follow take
                                                                    // consecutive doubling bits, from 16384 up to
                                                                    // 2097152.
                                                                    if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_CERT_TYPE))
                                                                    {
                                                                        Ext = FCertificateExtensions.NetscapeCertType;
                                                                        FCertificateExtensions.Included |= 16384;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_BASE_URL))
                                                                        {
                                                                            Ext = FCertificateExtensions.NetscapeBaseURL;
                                                                            FCertificateExtensions.Included |= 32768;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_REVOKE_URL))
                                                                            {
                                                                                Ext = FCertificateExtensions.NetscapeRevokeURL;
                                                                                FCertificateExtensions.Included |= 65536;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_CA_REVOKE_URL))
                                                                                {
                                                                                    Ext = FCertificateExtensions.NetscapeCARevokeURL;
                                                                                    FCertificateExtensions.Included |= 131072;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_RENEWAL_URL))
                                                                                    {
                                                                                        Ext = FCertificateExtensions.NetscapeRenewalURL;
                                                                                        FCertificateExtensions.Included |= 262144;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_CA_POLICY))
                                                                                        {
                                                                                            Ext = FCertificateExtensions.NetscapeCAPolicy;
                                                                                            FCertificateExtensions.Included |= 524288;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_SERVER_NAME))
                                                                                            {
                                                                                                Ext = FCertificateExtensions.NetscapeServerName;
                                                                                                FCertificateExtensions.Included |= 1048576;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_NETSCAPE_COMMENT))
                                                                                                {
                                                                                                    Ext = FCertificateExtensions.NetscapeComment;
                                                                                                    FCertificateExtensions.Included |= 2097152;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // This OID constant comes from SBConstants rather
                                                                                                    // than SBX509Ext, unlike every other identifier
                                                                                                    // tested in this method.
                                                                                                    if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_COMMON_NAME))
                                                                                                    {
                                                                                                        Ext = FCertificateExtensions.CommonName;
                                                                                                        FCertificateExtensions.Included |= 4194304;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // Bit 8388608 is the highest bit this method sets.
                                                                                                        if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES))
                                                                                                        {
                                                                                                            Ext = FCertificateExtensions.SubjectDirectoryAttributes;
                                                                                                            FCertificateExtensions.Included |= 8388608;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            // Unmatched OIDs get a fresh generic extension each
                                                                                                            // time. Duplicate unknown OIDs therefore produce
                                                                                                            // separate entries, and no Included bit is set for
                                                                                                            // them.
                                                                                                            Ext = new TElCustomExtension();
                                                                                                            FCertificateExtensions.FOtherList.Add(Ext);
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Ext is null here only if the container returned null for the chosen slot. In that
            // case Critical, Value and OID are not assigned, although the Included bit has already
            // been set.
            if (Ext != null)
            {
                // Critical is assigned before Value, so the flag is recorded even when decoding
                // the content fails below.
                Ext.Critical = Critical;
                try
                {
                    // Assigning Value hands the raw content to the extension object. Any exception
                    // is swallowed unless the extension is both critical and in strict mode, so in
                    // lenient mode a malformed extension does not stop parsing.
                    Ext.Value = Content;
                }
                catch (Exception)
                {
                    // we just skip the exception unless a critical extension fails in strict mode
                    if (Critical && FStrictMode)
                        throw;
                }

                // OID is assigned after Value, so it is still set when a decode failure was
                // swallowed. It is skipped only when the exception is rethrown.
                Ext.OID = OID;
            }
        }
        TElCertificateExtensions FCertificateExtensions;
        bool FStrictMode;
        
        /// <summary>
        /// Returns the container passed to the constructor, including every slot and bit filled by
        /// ParseExtension.
        /// </summary>
        public TElCertificateExtensions Extensions
        {
            get
            {
                return FCertificateExtensions;
            }
        }
        
    }
}

namespace SBX509
{
    /// <summary>
    /// Holds format codes, error codes, validation reason flags, message strings and static helpers
    /// for certificate serials and PVK key files.
    /// </summary>
    public class __Global
    {
        /// <summary>
        /// Certificate file format codes are sequential values, not bit flags.
        /// </summary>
        public const short cfUnknown = 0;
        public const short cfDER = 1;
        public const short cfPEM = 2;
        public const short cfPFX = 3;
        public const short cfSPC = 4;

        /// <summary>
        /// Key file format codes are also sequential, so only one can apply at a time.
        /// </summary>
        public const short kffUnknown = 0;
        public const short kffDER = 1;
        public const short kffPEM = 2;
        public const short kffPFX = 3;
        public const short kffPVK = 4;
        public const short kffNET = 5;
        public const short kffPKCS8 = 6;

        /// <summary>
        /// These codes are what RaiseX509Error maps to exception messages.
        /// </summary>
        public const int SB_X509_ERROR_INVALID_PVK_FILE = (int) (0x5001);
        public const int SB_X509_ERROR_INVALID_PASSWORD = (0x5002);
        public const int SB_X509_ERROR_NO_PRIVATE_KEY = (0x5003);
        public const int SB_X509_ERROR_UNSUPPORTED_ALGORITHM = (0x5004);
        public const int SB_X509_ERROR_INVALID_PRIVATE_KEY = (0x5005);
        public const int SB_X509_ERROR_INTERNAL_ERROR = (0x5006);
        public const int SB_X509_ERROR_BUFFER_TOO_SMALL = (0x5007);
        public const int SB_X509_ERROR_NO_CERTIFICATE = (0x5008);
        public const int SB_X509_ERROR_UNRECOGNIZED_FORMAT = (0x5009);

        /// <summary>
        /// Powers of two, so several of these values can be ORed together into one mask.
        /// </summary>
        public const int BT_WINDOWS = 1;
        public const int BT_PKCS11 = 2;
        public const int BT_WAB = 4;
        public const int BT_OUTLOOK = 8;
        public const int BT_FILE = 16;

        /// <summary>
        /// Validation reasons are bit flags that Validate ORs into Reason. For example, an expired
        /// certificate with a bad signature yields 8 | 16 = 24.
        /// </summary>
        public const short vrBadData = 1;
        public const short vrRevoked = 2;
        public const short vrNotYetValid = 4;
        public const short vrExpired = 8;
        public const short vrInvalidSignature = 16;
        public const short vrUnknownCA = 32;
        public const short vrCAUnauthorized = 64;
        public const short vrCRLNotVerified = 128;
        public const short vrOCSPNotVerified = 256;
        public const short vrIdentityMismatch = 512;
        public const short vrNoKeyUsage = 1024;
        public const short vrBlocked = 2048;

        /// <summary>
        /// Global switch read by SerialNumberCorresponds and GetOriginalSerialNumber for every
        /// certificate whose NegativeSerial is set. It is static and mutable, so a change applies
        /// process-wide.
        /// </summary>
        public static bool NegativeSerialWorkaround = true;


        internal const string sInvalidPVKFormat = "Invalid file format (possibly not a PVK?)";
        internal const string sIncorrectPassphrase = "Incorrect password";
        internal const string sNotEnoughBufferSpace = "Not enough buffer space";

        /// <summary>
        /// Message texts passed to exceptions, including those raised by RaiseX509Error.
        /// </summary>
        internal const string SInvalidtbsCert = "Invalid certificate data"; // Invalid X.509 certificate structure
        internal const string SPrivateKeyNotFound = "Private key not found";
        internal const string SInvalidPointer = "Invalid pointer";
        internal const string SInvalidRequestSignature = "Invalid request signature";
        internal const string SUnknownAlgorithm = "Unknown algorithm";
        internal const string SInternalError = "Internal Error. Please contact MivaZo support for details.";
        internal const string SNoCertificateFound = "No certificate found";
        internal const string SInvalidCertificate = "No X.509 certificate data found";
        internal const string SInvalidPrivateKey = "No private key found";
        internal const string SInvalidAlgorithmIdentifier = "Invalid algorithm identifier";
        internal const string SCertAlgorithmMismatch = "Certificate algorithm mismatch";
        internal const string SInvalidPublicKeyAlgorithm = "Invalid public key algorithm";
        internal const string SInvalidSignatureAlgorithm = "Invalid signature algorithm";
        internal const string SCertIsNotBeingGenerated = "Certificate is not being generated (use BeginGenerate() method)";
        internal const string SCertificateTooLong = "Certificate is too long";
        internal const string SPublicKeyTooLong = "Public key is too long"; // Длина данных открытого ключа превышает допустимое значение
        internal const string SInvalidPKCS15ASN1Data = "Invalid PKCS#15 ASN.1 data";
        internal const string SInvalidPassword = "Invalid password";
        internal const string SInvalidKeyMaterial = "Invalid key material";
        internal const string SInvalidParameter = "Invalid parameter";
        internal const string SInvalidPublicKey = "Invalid public key";
        internal const string SFailedToSetFriendlyName = "Failed to set certificate friendly name";

        /// <summary>
        /// Format strings whose {0} and {1} placeholders receive the certificate text and the inner
        /// exception text.
        /// </summary>
        internal const string SInvalidPublicKeyPar = "Invalid or unsupported public key in certificate <{0}>";
        internal const string SInvalidPublicKeyParInnEx = "Invalid or unsupported public key in certificate <{0}> (inner exception: {1})";

        /// <summary>
        /// Size limits, in bytes, for certificate data and buffers.
        /// </summary>
        internal const int SB_MAX_CERT_LENGTH = 32768;
        internal const int SB_CERT_BUFFER_SIZE = 4096;

        /// <summary>
        /// Lays out the six header fields as consecutive 32-bit little-endian words in a 24-byte
        /// array. Magic goes at offset 0, reserved at 4, keytype at 8, encrypted at 12, saltlen at
        /// 16 and keylen at bytes 20 to 23.
        /// </summary>
        public static byte[] PVKHeaderToByteArray(TPVKHeader Header)
        {
            byte[] result = null;
            SBUtils.__Global.SetLength(ref result, 24);

            SBUtils.__Global.GetByteArrayFromDWordLE(Header.magic, result, 0);
            SBUtils.__Global.GetByteArrayFromDWordLE(Header.reserved, result, 4);
            SBUtils.__Global.GetByteArrayFromDWordLE(Header.keytype, result, 8);
            SBUtils.__Global.GetByteArrayFromDWordLE(Header.encrypted, result, 12);
            SBUtils.__Global.GetByteArrayFromDWordLE(Header.saltlen, result, 16);
            SBUtils.__Global.GetByteArrayFromDWordLE(Header.keylen, result, 20);

            return result;
        }

        /// <summary>
        /// Hashes Salt followed by Password with SHA-1, giving a 20-byte digest, and builds a
        /// 16-byte key from it. With AWeakMethod, only the first 5 digest bytes are kept and the
        /// other 11 key bytes are zero. Otherwise, the first 16 digest bytes are kept.
        /// </summary>
        public static byte[] PVK_DeriveKey(byte[] Password, byte[] Salt, bool AWeakMethod)
        {
            SBTypes.TMessageDigest160 MD;
            byte[] result = null;
            // Salt comes first in the concatenation, so swapping the order would derive a
            // different key.
            MD = SBSHA.__Global.HashSHA1((byte[])((SBConstants.TBufferTypeConst)Salt + Password));
            SBUtils.__Global.SetLength(ref result, 0x10);
            if (AWeakMethod)
            {

                SBUtils.__Global.Move(SBUtils.__Global.DigestToByteArray160(MD), 0, result, 0, 5);
                // Zeroes bytes 5 through 15, so the key keeps its 16-byte length with only 5
                // meaningful bytes.
                SBUtils.__Global.ZeroMemory(result, 5, 11);
            }
            else
            {
                // Copies as many bytes as result holds (16), dropping the last 4 bytes of the
                // 20-byte digest.
                SBUtils.__Global.Move(SBUtils.__Global.DigestToByteArray160(MD), 0, result, 0, (result != null) ? ((System.Array)(result)).Length : 0);
            }
            return result;

        }

        /// <summary>
        /// Throws EElX509Error carrying the mapped message and the code. Codes without a case,
        /// including SB_X509_ERROR_NO_CERTIFICATE and SB_X509_ERROR_UNRECOGNIZED_FORMAT, fall
        /// through, and the method returns without throwing.
        /// </summary>
        public static void RaiseX509Error(int ErrorCode)
        {
            switch (ErrorCode)
            {

                case SB_X509_ERROR_INVALID_PVK_FILE:
                    throw (new EElX509Error(sInvalidPVKFormat, ErrorCode, 0));
                case SB_X509_ERROR_INVALID_PASSWORD:
                    throw (new EElX509Error(sIncorrectPassphrase, ErrorCode, 0));
                case SB_X509_ERROR_NO_PRIVATE_KEY:
                    throw (new EElX509Error(SPrivateKeyNotFound, ErrorCode, 0));
                case SB_X509_ERROR_UNSUPPORTED_ALGORITHM:
                    throw (new EElX509Error(SUnknownAlgorithm, ErrorCode, 0));
                case SB_X509_ERROR_INVALID_PRIVATE_KEY:
                    throw (new EElX509Error(SInvalidPrivateKey, ErrorCode, 0));
                case SB_X509_ERROR_INTERNAL_ERROR:
                    throw (new EElX509Error(SInternalError, ErrorCode, 0));
                case SB_X509_ERROR_BUFFER_TOO_SMALL:
                    throw (new EElX509Error(sNotEnoughBufferSpace, ErrorCode, 0));
            }
        }

        /// <summary>
        /// Compares a caller-supplied serial with the certificate's stored one. When the
        /// certificate has NegativeSerial and the workaround is on, a zero byte is prepended to
        /// Serial first. For example, Serial {0x85,0x01} then matches a stored {0x00,0x85,0x01}.
        /// Otherwise the bytes must match exactly.
        /// </summary>
        public static bool SerialNumberCorresponds(TElX509Certificate Cert, byte[] Serial)
        {
            bool result;
            if (Cert.NegativeSerial && NegativeSerialWorkaround)
                result = SBUtils.__Global.CompareContent(Cert.SerialNumber, (SBConstants.TBufferTypeConst)'\0' + Serial);
            else
                result = SBUtils.__Global.CompareContent(Cert.SerialNumber, Serial);
            return result;
        }

        /// <summary>
        /// Undoes the prefix that SerialNumberCorresponds allows for. Under the same two conditions
        /// it drops the first stored byte, so a stored {0x00,0x85,0x01} yields {0x85,0x01}. In
        /// every other case the full stored serial is returned through CloneBuffer.
        /// </summary>
        public static byte[] GetOriginalSerialNumber(TElX509Certificate Cert)
        {
            byte[] result;
            result = SBUtils.__Global.CloneBuffer(Cert.SerialNumber);
            if (Cert.NegativeSerial && NegativeSerialWorkaround)
                result = SBUtils.__Global.CloneBuffer(result, 1, ((result != null) ? ((System.Array)result).Length : 0) - 1);
            return result;
        }

        /// <summary>
        /// Initializes Context with Key and RC4-decrypts the 4 bytes of InBuffer starting at
        /// InStartIndex. It then reads them as an Int32 in the platform's byte order and compares
        /// them with the expected magic value. Only on a match are the decrypted 4 bytes written to
        /// OutBuffer at OutStartIndex. Context is passed by ref and is left past those 4 keystream
        /// bytes whether or not the check succeeds. InBuffer must hold at least 4 bytes from
        /// InStartIndex.
        /// </summary>
        internal static bool PVK_CheckKey(byte[] Key, byte[] InBuffer, int InStartIndex, ref byte[] OutBuffer, int OutStartIndex, ref SBRC4.TRC4Context Context)
        {
            byte[] EncryptedKey = default(byte[]);
            bool result;
            SBRC4.__Global.Initialize(ref Context, Key);
            SBUtils.__Global.SetLength(ref EncryptedKey, 4 /* sizeof(MAGIC) */);
            SBUtils.__Global.Move(InBuffer, InStartIndex, EncryptedKey, 0, 4);
            SBRC4.__Global.Decrypt(ref Context, EncryptedKey, ref EncryptedKey, 4);
            result = BitConverter.ToInt32(EncryptedKey, 0) == 0x32415352;
            if (result) // if MAGIC == 'RSA2'
                SBUtils.__Global.Move(EncryptedKey, 0, OutBuffer, OutStartIndex, 4);
            return result;
        }
    }
    
    /// <summary>
    /// Subclass with no members of its own, so the same static members can be reached through this
    /// type name.
    /// </summary>
    public class Unit : SBX509.__Global
    {
    }


    /// <summary>
    /// Value type holding name parts as strings. Copies of it are independent of the original.
    /// </summary>
    public struct  TName 
    {
        public string Country;
        public string StateOrProvince;
        public string Locality;
        public string Organization;
        public string OrganizationUnit;
        public string CommonName;
        public string EMailAddress;
		
		#region Methods

		/// <summary>
		/// Releases all the memory needed by the structure
		/// </summary>
        public void Release()
        {
            // Each field is passed by ref, so Release acts on this instance's fields. Calling it
            // on a copy of the struct leaves the original's strings as they were.
            SBUtils.__Global.ReleaseString(ref Country);
            SBUtils.__Global.ReleaseString(ref StateOrProvince);
            SBUtils.__Global.ReleaseString(ref Locality);
            SBUtils.__Global.ReleaseString(ref Organization);
            SBUtils.__Global.ReleaseString(ref OrganizationUnit);
            SBUtils.__Global.ReleaseString(ref CommonName);
            SBUtils.__Global.ReleaseString(ref EMailAddress);
        }
		#endregion
    }

    /// <summary>
    /// Holds a public key's algorithm identifier and its raw and full encodings. The object owns
    /// FAlgorithm and frees it in both Clear and Destroy, while Clear leaves FRawData and FFullData
    /// untouched.
    /// </summary>
    public class TElSubjectPublicKeyInfo : SBUtils.TSBDisposableBase
    {
        // TSubjectPublicKeyInfo
        internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FAlgorithm;
        internal byte[] FRawData;
        internal byte[] FFullData;

        internal SBAlgorithmIdentifier.TElAlgorithmIdentifier GetPublicKeyAlgorithmIdentifier()
        {
            SBAlgorithmIdentifier.TElAlgorithmIdentifier result;
            result = FAlgorithm;
            return result;
        }

        /// <summary>
        /// Returns the fixed value 32767 when no algorithm identifier is set, so reading
        /// PublicKeyAlgorithm before one is loaded does not fault.
        /// </summary>
        internal int GetPublicKeyAlgorithm()
        {
            int result;
            if (FAlgorithm != null)
                result = FAlgorithm.Algorithm;
            else
                result = 32767;
            return result;
        }

        internal byte[] GetRawData()
        {
            byte[] result;
            result = FRawData;
            return result;
        }


        /// <summary>
        /// Starts with no algorithm identifier, so PublicKeyAlgorithmIdentifier returns null and
        /// PublicKeyAlgorithm returns 32767 until one is set.
        /// </summary>
        public TElSubjectPublicKeyInfo()
        {
            FAlgorithm = null;
        }

        /// <summary>
        /// FreeAndNil takes an object by ref, so the field goes through a temporary and the result
        /// is written back to the field before base.Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            if (FAlgorithm != null)
            {
                object tempObject = FAlgorithm;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                FAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)tempObject;
            }
            base.Destroy();
        }
        
        /// <summary>
        /// Releases only the algorithm identifier. The raw and full data arrays keep their
        /// contents.
        /// </summary>
        public void Clear()
        {
            if (FAlgorithm != null)
            {
                object tempObject = FAlgorithm;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                FAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)tempObject;
            }
        }
        
        /// <summary>
        /// The three properties are read-only wrappers over the internal getters above.
        /// </summary>
        public SBAlgorithmIdentifier.TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier
        {
            get
            {
                TElSubjectPublicKeyInfo  _this = this;
                SBAlgorithmIdentifier.TElAlgorithmIdentifier result = _this.GetPublicKeyAlgorithmIdentifier();
                return result;
            }
        }

        public int PublicKeyAlgorithm
        {
            get
            {
                TElSubjectPublicKeyInfo  _this = this;
                int result = _this.GetPublicKeyAlgorithm();
                return result;
            }
        }

        public byte[] RawData
        {
            get
            {
                TElSubjectPublicKeyInfo  _this = this;
                byte[] result = _this.GetRawData();
                return result;
            }
        }
    }

    /// <summary>
    /// Holds the fields of the certificate body that is signed. It owns the issuer and subject
    /// lists, the public key info and, when present, the signature algorithm identifier, and
    /// Destroy frees all of these.
    /// </summary>
    public class TElTBSCertificate : SBUtils.TSBDisposableBase
    {
        // TTBSCertificate
        internal byte FVersion;
        internal byte[] FSerialNumber;
        internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FSignatureIdentifier;
        internal TValidity FValidity;
        internal SBStringList.TElStringList FIssuer;
        internal SBStringList.TElStringList FSubject;
        internal TElSubjectPublicKeyInfo FSubjectPublicKeyInfo;
        internal byte[] FIssuerUniqueID;
        internal byte[] FSubjectUniqueID;

        /// <summary>
        /// The three setters store their input through CloneBuffer rather than assigning the
        /// caller's array directly.
        /// </summary>
        internal void SetSerialNumber(byte[] V)
        {
            FSerialNumber = SBUtils.__Global.CloneBuffer(V);
        }
        
        internal void SetIssuerUniqueID(byte[] V)
        {
            FIssuerUniqueID = SBUtils.__Global.CloneBuffer(V);
        }
        
        internal void SetSubjectUniqueID(byte[] V)
        {
            FSubjectUniqueID = SBUtils.__Global.CloneBuffer(V);
        }

        /// <summary>
        /// Creates the owned lists and public key info at once, so Issuer, Subject and
        /// SubjectPublicKeyInfo are never null before Destroy. Version starts at 3 and there is no
        /// signature identifier yet.
        /// </summary>
        public TElTBSCertificate()
        {
            FIssuer = new SBStringList.TElStringList();
            FSubject = new SBStringList.TElStringList();
            FSubjectPublicKeyInfo = new TElSubjectPublicKeyInfo();
            FSignatureIdentifier = null;
            FVersion = 3;
        }
        
        /// <summary>
        /// Frees each owned object through a temporary, because FreeAndNil takes an object by ref.
        /// The signature identifier is skipped when it was never set.
        /// </summary>
        public override void Destroy()
        {
            object tempObject = FIssuer;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FIssuer = (SBStringList.TElStringList)tempObject;
            tempObject = FSubject;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FSubject = (SBStringList.TElStringList)tempObject;
            tempObject = FSubjectPublicKeyInfo;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FSubjectPublicKeyInfo = (TElSubjectPublicKeyInfo)tempObject;
            if (FSignatureIdentifier != null)
            {
                tempObject = FSignatureIdentifier;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                FSignatureIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)tempObject;
            }
            base.Destroy();
        }
        
        /// <summary>
        /// Empties the owned lists and public key info in place rather than recreating them,
        /// restores Version to 3, shrinks the byte fields to length 0 and frees any signature
        /// identifier. Validity is not reset.
        /// </summary>
        public void Clear()
        {
            FIssuer.Clear();
            FSubject.Clear();
            FVersion = 3;
            SBUtils.__Global.SetLength(ref FSerialNumber, 0);
            if (FSignatureIdentifier != null)
            {
                object tempObject = FSignatureIdentifier;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                FSignatureIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)tempObject;
            }
            FSubjectPublicKeyInfo.Clear();
            SBUtils.__Global.SetLength(ref FIssuerUniqueID, 0);
            SBUtils.__Global.SetLength(ref FSubjectUniqueID, 0);
        }

        /// <summary>
        /// Version is stored as given, with no range check.
        /// </summary>
        public byte Version
        {
            get
            {
                return FVersion;
            }
            set
            {
                FVersion = value;
            }
        }

        public byte[] SerialNumber
        {
            get
            {
                return FSerialNumber;
            }
            set
            {
               TElTBSCertificate  _this = this;
               _this.SetSerialNumber(value);
            }
        }

        /// <summary>
        /// No setter, so the signature identifier is assigned only internally through
        /// FSignatureIdentifier.
        /// </summary>
        public SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureIdentifier
        {
            get
            {
                return FSignatureIdentifier;
            }
        }
        
        public SBStringList.TElStringList Issuer
        {
            get
            {
                return FIssuer;
            }
        }

        public SBStringList.TElStringList Subject
        {
            get
            {
                return FSubject;
            }
        }
        
        public TElSubjectPublicKeyInfo SubjectPublicKeyInfo
        {
            get
            {
                return FSubjectPublicKeyInfo;
            }
        }

        public byte[] IssuerUniqueID
        {
            get
            {
                return FIssuerUniqueID;
            }
            set
            {
                TElTBSCertificate _this = this;
                _this.SetIssuerUniqueID(value);
            }
        }

        public byte[] SubjectUniqueID
        {
            get
            {
                return FSubjectUniqueID;
            }
            set
            {
                TElTBSCertificate _this = this;
                _this.SetSubjectUniqueID(value);
            }
        }
        
        /// <summary>
        /// Validity is read and written whole, without any check.
        /// </summary>
        public TValidity Validity
        {
            get
            {
                return FValidity;
            }
            set
            {
                FValidity = value;
            }
        }
    }

    /// <summary>
    /// Ordered list of certificates where each entry is expected to be issued by the next, checked
    /// by Add's RDN comparison. The chain owns clones of the added certificates and frees them in
    /// Destroy.
    /// </summary>
    [PopulateAsyncMethods(true)]
    public class TElX509CertificateChain : SBUtils.TSBControlBase
    {
        protected SBUtils.ArrayList FCertificates;
        
        /// <summary>
        /// Backs the Count property.
        /// </summary>
        protected int GetCount()
        {
            int result;
            result = FCertificates.Count;
            return result;
        }
        
        /// <summary>
        /// Clones Certificate into a new instance, marks the clone as belonging to this chain
        /// through FChain and stores it. The caller keeps and still owns its own certificate
        /// object.
        /// </summary>
        protected internal void DoAdd(TElX509Certificate Certificate)
        {
            TElX509Certificate cert;
            cert = new TElX509Certificate(null);
            Certificate.Clone(cert, true);
            cert.FChain = this;
            FCertificates.Add(cert);
        }

        /// <summary>
        /// True only when the chain is non-empty and its last entry is self-signed. For example,
        /// leaf, intermediate and self-signed root gives true, while an empty chain or one ending
        /// at the intermediate gives false.
        /// </summary>
        protected internal bool GetComplete()
        {
            TElX509CertificateChain  _this = this;
            bool result = _this.Count > 0 && _this[_this.Count - 1].SelfSigned;
            return result;
        }

        /// <summary>
        /// Index is not range-checked here, so an out-of-range value reaches the list's own
        /// indexer.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TElX509Certificate GetCertificate(int Index)
        {
            TElX509Certificate result;
            result = FCertificates[Index] as TElX509Certificate;
            return result;
        }
        
        /// <summary>
        /// Owner is not used by this constructor. The chain starts empty.
        /// </summary>
        public TElX509CertificateChain(SBUtils.TSBComponentBase Owner) 
        {
            FCertificates = new SBUtils.ArrayList();
        }
        
        public TElX509CertificateChain() : this(null)
        {
            // The constructor defers to the primary constructor.
        }
        
        /// <summary>
        /// Frees the stored clones from last to first, removing each one as it goes, then frees the
        /// list itself before base.Destroy.
        /// </summary>
        public override void Destroy()
        {
            while (FCertificates.Count > 0)
            {
                (FCertificates[FCertificates.Count - 1] as TElX509Certificate).Free();
                FCertificates.RemoveAt(FCertificates.Count - 1);
            }
            object tempObject = FCertificates;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FCertificates = (SBUtils.ArrayList)tempObject;
            base.Destroy();
        }

        /// <summary>
        /// The first certificate is always accepted, apart from null, which returns false. Each
        /// later one is added only if its SubjectRDN equals the IssuerRDN of the current last
        /// entry. For example, after adding a leaf issued by CA1, a certificate with subject CA1 is
        /// accepted and one with subject CA2 returns false without being added.
        /// </summary>
        public bool Add(TElX509Certificate Certificate)
        {
            TElX509CertificateChain _this = this;
            bool result;
            TElX509Certificate parent;
            result = false;
            if (Certificate == null)
                return result;
            if (FCertificates.Count > 0)
            {
                parent = FCertificates[FCertificates.Count - 1] as TElX509Certificate;
                result = SBRDN.__Global.CompareRDN(parent.IssuerRDN, Certificate.SubjectRDN);
                if (!result)
                    return result;
            }
            _this.DoAdd(Certificate);
            result = true;
            return result;
        }
        
        /// <summary>
        /// Passes CheckCACertDates as false, so only the first certificate's validity dates are
        /// checked.
        /// </summary>
        public TSBCertificateValidity Validate(ref int Reason, System.DateTime ValidityMoment)
        {
            TElX509CertificateChain _this = this;
            TSBCertificateValidity result = _this.Validate(ref Reason, false, ValidityMoment);
            return result;
        }

        /// <summary>
        /// Reason starts as vrUnknownCA. Each entry except the last is verified against the next
        /// one with ValidateWithCA, and a failure returns immediately with cvInvalid and
        /// vrInvalidSignature. The last entry gives cvSelfSigned if it is self-signed and nothing
        /// was found invalid earlier, and otherwise cvNotValidated with vrUnknownCA. For example,
        /// an expired leaf signed by a good self-signed root returns cvInvalid with Reason 8. An
        /// empty chain returns cvOk with Reason still vrUnknownCA.
        /// </summary>
        public TSBCertificateValidity Validate(ref int Reason, bool CheckCACertDates, System.DateTime ValidityMoment)
        {
            int i;
            TElX509Certificate Cert;
            TElX509Certificate Parent;
            double MomentAsDouble;
            TSBCertificateValidity result = TSBCertificateValidity.cvOk;
            Reason = SBX509.__Global.vrUnknownCA;
            // A moment whose OA-date value is 0 is replaced by the current UTC time, so passing
            // that value means validating as of now.
            MomentAsDouble = SBUtils.__Global.DateTimeToOADate(ValidityMoment);
            if (MomentAsDouble == 0)
                MomentAsDouble = SBUtils.__Global.DateTimeToOADate(System.DateTime.Now.ToUniversalTime());
            for (i = 0; i <= FCertificates.Count - 1; i++)
            {
                Cert = FCertificates[i] as TElX509Certificate;
                // Dates are checked only for the first entry unless CheckCACertDates is set. A
                // failed date check marks the result invalid but does not stop the loop, so
                // signature flags are still collected.
                if (CheckCACertDates || i == 0)
                {
                    if (SBUtils.__Global.DateTimeToOADate(Cert.ValidFrom) > MomentAsDouble)
                    {
                        Reason |= SBX509.__Global.vrNotYetValid;
                        result = TSBCertificateValidity.cvInvalid;
                    }
                    if (SBUtils.__Global.DateTimeToOADate(Cert.ValidTo) < MomentAsDouble)
                    {
                        Reason |= SBX509.__Global.vrExpired;
                        result = TSBCertificateValidity.cvInvalid;
                    }
                }

                if (result == TSBCertificateValidity.cvNotValidated)
                {
                    Reason &= ~SBX509.__Global.vrUnknownCA;
                    return result;
                }
                // Every entry except the last has a parent, the next entry in the list.
                if (i < FCertificates.Count - 1)
                {
                    Parent = FCertificates[i + 1] as TElX509Certificate;
                    // A good signature clears the signature and unknown-CA flags, but it does not
                    // undo a cvInvalid result already set by a date failure.
                    if (Cert.ValidateWithCA(Parent))
                    {
                        Reason &= ~SBX509.__Global.vrInvalidSignature;
                        Reason &= ~SBX509.__Global.vrUnknownCA;
                        if (result != TSBCertificateValidity.cvInvalid)
                            result = TSBCertificateValidity.cvOk;
                    }
                    else
                    {
                        Reason |= SBX509.__Global.vrInvalidSignature;
                        Reason &= ~SBX509.__Global.vrUnknownCA;
                        result = TSBCertificateValidity.cvInvalid;
                        return result;
                    }
                }
                else
                {
                    // The last entry has no parent in the list, so trust ends here.
                    if (Cert.SelfSigned)
                    {
                        // A self-signed end only upgrades the result when nothing before it set
                        // cvInvalid or cvNotValidated.
                        if (result != TSBCertificateValidity.cvNotValidated && result != TSBCertificateValidity.cvInvalid)
                        {
                            result = TSBCertificateValidity.cvSelfSigned;
                        }
                        Reason &= ~SBX509.__Global.vrUnknownCA;
                        // The self-signed certificate's own signature is verified last, and a
                        // failure overrides any earlier result with cvInvalid.
                        if (!Cert.Validate())
                        {
                            result = TSBCertificateValidity.cvInvalid;
                            Reason |= SBX509.__Global.vrInvalidSignature;
                        }
                    }
                    else
                    {
                        // A chain ending at a certificate that is not self-signed cannot be
                        // anchored, so it becomes cvNotValidated unless it is already invalid.
                        Reason |= SBX509.__Global.vrUnknownCA;
                        if (result != TSBCertificateValidity.cvInvalid)
                            result = TSBCertificateValidity.cvNotValidated;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// The IndexerName attribute gives this indexer the name Certificates when it is used from
        /// .NET languages that call indexers by name.
        /// </summary>
        [IndexerName("Certificates")]
        public TElX509Certificate this[int Index]
        {
            get
            {
                TElX509CertificateChain  _this = this;
                TElX509Certificate result = _this.GetCertificate(Index);
                return result;
            }
        }

        /// <summary>
        /// Read-only view of GetComplete.
        /// </summary>
        public bool Complete
        {
            get
            {
                TElX509CertificateChain  _this = this;
                bool result = _this.GetComplete();
                return result;
            }
        }

        /// <summary>
        /// Number of certificates currently held by the chain.
        /// </summary>
        public int Count
        {
            get
            {
                TElX509CertificateChain  _this = this;
                int result = _this.GetCount();
                return result;
            }
        }
    }
}
