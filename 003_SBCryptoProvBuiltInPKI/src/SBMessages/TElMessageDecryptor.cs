/*
 * Decrypts PKCS#7 messages of two kinds. Enveloped data has its content key recovered through a
 * certificate with a private key found in CertStorage, and encrypted data is decrypted with a key
 * the caller supplies. Each Decrypt overload resets the per-call results, parses the message and
 * checks its content type; the offset forms do this through the byte-array forms. For enveloped
 * data it also lists the recipient IDs (raising OnCertIDs), collects originator certificates, CRLs
 * and unprotected attributes, and then walks the certificate storage until one recipient's key can
 * be recovered. Every path ends in DecryptContent, which picks a cipher mode and IV from the
 * algorithm parameters and streams the encrypted parts through a symmetric provider into a buffer
 * or a stream. Results are integer codes, 0 meaning success, while Algorithm, BitsInKey and
 * UsedCertificate describe the last call.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using SBTypes;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBSymmetricCrypto;
using SBCryptoProv;
using SBPKCS7;
using SBPKCS7Utils;
using SBX509;
using SBRDN;
using SBCustomCertStorage;
using SBCRLStorage;
using SBStrUtils;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;
using static SBPKCS7.__Global;
using static SBMessages.__Global;

/*
SBMessages
TElMessageDecryptor implementation
*/

namespace SBMessages
{
    /*
    TElMessageDecryptor
    This class implements decryption of PKCS7 messages.
    */

    // ---------------------------------------------------------------------
    //
    //                          TElMessageDecryptor
    //

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)] [PopulateAsyncMethods(true)] public class TElMessageDecryptor : TElMessageProcessor
    {
        /// <summary>
        /// Storage searched for recipient certificates that have private keys; the object only
        /// keeps the reference, and Destroy sets it to null without freeing it.
        /// </summary>
        private TElCustomCertStorage FCertStorage;
        /// <summary>
        /// Algorithm index looked up from the content-encryption OID, set by DecryptContent before
        /// the cipher is created, so it changes even when decryption later fails; 0xffff until the
        /// first lookup.
        /// </summary>
        private int FAlgorithm;
        /// <summary>
        /// Key length in bits taken from the raw key bytes: a 16-byte key gives 128, and 0 when no
        /// raw key was passed because key material was imported instead.
        /// </summary>
        private int FBitsInKey;
        /// <summary>
        /// Index into FCertStorage of the certificate that decrypted the last enveloped message; -1
        /// after any failure and after the key-based overloads.
        /// </summary>
        private int FUsedCertificate;
        /// <summary>
        /// Owns the TElPKCS7Issuer objects it holds: ClearCertIDs frees each one before clearing,
        /// so entries handed out by GetCertIDs must not be freed by callers.
        /// </summary>
        private ArrayList FCertIDs;
        private TSBCertIDsEvent FOnCertIDs;
        /// <summary>
        /// Bit 0 makes enveloped-data parsing accept a message without the outer ContentInfo.
        /// </summary>
        private short FDecryptionOptions;
        /// <summary>
        /// These three collections are emptied at the start of every Decrypt call and filled by
        /// ExtractOtherInfo, so they describe only the latest message.
        /// </summary>
        private TElMemoryCertStorage FOriginatorCertificates;
        private TElMemoryCRLStorage FOriginatorCRLs;
        private TElPKCS7Attributes FUnprotectedAttributes;

        /// <summary>
        /// Lets typed fields and locals go by ref through the object-based FreeAndNil: the value is
        /// placed in an object variable, released there, and whatever remains is cast back into the
        /// original variable.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object Tmp = Obj;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            Obj = (T)Tmp;
        }

    //protected:
        protected bool DecryptContent(TElPKCS7EncryptedContent Content, byte[] Key, 
            TElSymmetricKeyMaterial KeyMaterial, ref byte[] OutBuffer, ref int OutSize, Stream OutStream = null)
        {
            long Length;
            int I;
            byte[] SecondKey = null;
            TElSymmetricCrypto CryptoProv;
            bool OldKeyMaterial;
            byte[] Chunk = null;
            byte[] PaddedChunk = null;
            int PaddedChunkSize;
            long Actual;
            long realChunkLength;
            TSBSymmetricCryptoMode mode;
            bool Result;

            // Returns false on every failure path, and any exception raised inside the try also
            // ends with false rather than propagating.
            Result = false;
            // Buffer mode only: sums the sizes of all encrypted parts and, if they exceed OutSize,
            // reports the needed size and fails. For parts of 100 and 60 bytes against an OutSize
            // of 150, OutSize becomes 160 and false is returned. Stream mode skips this check.
            if (OutStream == null)
            {
                Length = 0;
                int upperBound = Content.EncryptedContentPartCount - 1;
                I = 0;
                if (I <= upperBound)
                { 
                    upperBound += 1;
                    do
                    {
                        Length += Content[I].Size;
                        ++I;
                    } while (I != upperBound);
                }
                if (Length > OutSize)
                {
                    OutSize = (int)Length;
                    return Result;
                }
            }
            int tmp = GetAlgorithmByOID(Content.ContentEncryptionAlgorithm, false);
            FAlgorithm = tmp;
            // For a 16-byte key this gives 128; with caller key material and a null Key it gives
            // 0.
            FBitsInKey = ((Key != null) ? Key.Length : 0) * 8;
            // Records whether the caller supplied key material; if so, its key and IV are used as
            // they are and the object is not freed here.
            OldKeyMaterial = KeyMaterial != null;
            Result = false;
            try 
            {
                TElSymmetricCryptoFactory fac = new TElSymmetricCryptoFactory();
                try
                {
                    fac.CryptoProviderManager = FCryptoProviderManager;
                    // Mode choice: 28707 uses CFB8, 28673 keeps the provider's default mode, and
                    // every other algorithm uses CBC.
                    if (FAlgorithm == 28707)
                    {
                        mode = TSBSymmetricCryptoMode.cmCFB8;
                    }
                    else if (FAlgorithm != 28673)
                    {
                        mode = TSBSymmetricCryptoMode.cmCBC;
                    }
                    else
                    {
                        mode = TSBSymmetricCryptoMode.cmDefault;
                    }
                    CryptoProv = fac.CreateInstance(Content.ContentEncryptionAlgorithm, mode);
                }
                finally
                {
                    // The factory is needed only to create the provider and is released
                    // immediately, whether or not creation succeeded.
                    FreeAndNil(ref fac);
                }
                if (CryptoProv != null)
                {
                    try
                    {
                        if (KeyMaterial == null)
                        {
                            KeyMaterial = new TElSymmetricKeyMaterial(null);
                        }
                        try
                        {
                            // Only key material created here receives Key and an IV derived from
                            // the algorithm parameters.
                            if (!OldKeyMaterial)
                            {
                                KeyMaterial.Key = Key;
                                if (FAlgorithm == 28707)
                                {
                                    // For 28707 the parameters carry both the IV and a
                                    // parameter-set identifier; the identifier is given to the
                                    // provider's ParamSet, and key meshing is switched on.
                                    if (!ExtractGOSTKeyParameters(Content, ref SecondKey, ref Chunk))
                                    {
                                        return Result;
                                    }
                                    (CryptoProv as TElGOST28147SymmetricCrypto).ParamSet = SecondKey;
                                    (CryptoProv as TElGOST28147SymmetricCrypto).UseKeyMeshing = true;
                                }
                                else if (FAlgorithm != 28673 && FAlgorithm != 28676)
                                {
                                    // All other algorithms take the IV as the last BlockSize bytes
                                    // of the raw parameter buffer, and a buffer shorter than one
                                    // block fails. For a DER OCTET STRING holding a 16-byte IV (18
                                    // bytes with tag and length) and a 16-byte block, bytes 2 to
                                    // 17 are copied.
                                    if (((Content.ContentEncryptionAlgorithmParams != null) ? Content.ContentEncryptionAlgorithmParams.Length : 0) < CryptoProv.BlockSize)
                                    {
                                        return Result;
                                    }
                                    SetLength(ref Chunk, CryptoProv.BlockSize);
                                    Move(Content.ContentEncryptionAlgorithmParams, 
                                        Content.ContentEncryptionAlgorithmParams.Length - CryptoProv.BlockSize, 
                                        Chunk, 0, CryptoProv.BlockSize);
                                }
                                else
                                    if (FAlgorithm == 28676)
                                    {
                                        // 28676 requires the parameter version to match the key
                                        // size in bits before the IV is accepted.
                                        if (!ExtractRC2KeyParameters(Content, Key, ref Chunk))
                                        {
                                            return Result;
                                        }
                                    }
                                    else
                                    {
                                        // 28673 runs with an empty IV.
                                        SetLength(ref Chunk, 0);
                                    }
                                KeyMaterial.IV = Chunk;
                            }
                            CryptoProv.KeyMaterial = KeyMaterial;
                            // PKCS#5 padding is removed when decryption is finalized, so the total
                            // output can be shorter than the ciphertext.
                            CryptoProv.Padding = TSBSymmetricCipherPadding.cpPKCS5;
                            // Provider progress reaches OnProgress through DecryptProgressFunc, in
                            // addition to the DoProgress calls made below.
                            CryptoProv.OnProgress += new TSBProgressEvent(DecryptProgressFunc);
                            CryptoProv.InitializeDecryption();
                            try
                            {
                                const int DEFAULT_BUFFER_SIZE = 32768;
                                // Chunk and PaddedChunk become 32768-byte working buffers for
                                // ciphertext input and decrypted output.
                                SetLength(ref Chunk, DEFAULT_BUFFER_SIZE);
                                SetLength(ref PaddedChunk, DEFAULT_BUFFER_SIZE);
                                Actual = 0;
                                // realChunkLength is the total ciphertext size and serves only as
                                // the progress total.
                                realChunkLength = 0;
                                int upperBound = Content.EncryptedContentPartCount - 1;
                                I = 0;
                                if (I <= upperBound)
                                {
                                    upperBound += 1;
                                    do
                                    {
                                        realChunkLength += Content[I].Size;
                                        ++I;
                                    } while (I != upperBound);
                                }

                                int upperBound1 = Content.EncryptedContentPartCount - 1;
                                I = 0;
                                if (I <= upperBound1)
                                {
                                    upperBound1 += 1;
                                    do
                                    {
                                        long readCnt = 0;

                                        // Each part is read in windows of at most Chunk.Length
                                        // bytes from offset readCnt until its whole Size has been
                                        // consumed. If every read fills the buffer, a 70000-byte
                                        // part takes reads of 32768, 32768 and 4464 bytes.
                                        while (readCnt < Content[I].Size)
                                        {
                                            long readed = Content[I].Read(Chunk, 0, Chunk.Length, readCnt);
                                            readCnt += readed;

                                            PaddedChunkSize = PaddedChunk.Length;
                                            // PaddedChunkSize is reset to the buffer capacity
                                            // before each call and comes back as the number of
                                            // bytes produced; exactly that many are appended at
                                            // offset Actual.
                                            CryptoProv.DecryptUpdate(Chunk, 0, (int)readed, ref PaddedChunk, 0, ref PaddedChunkSize);
                                            if (OutStream == null)
                                            {
                                                Move(PaddedChunk, 0, OutBuffer, (int)Actual, PaddedChunkSize);
                                            }
                                            else
                                            {
                                                OutStream.Write(PaddedChunk, 0, PaddedChunkSize);
                                            }
                                            Actual += PaddedChunkSize;
                                            // A false result from DoProgress, meaning the user
                                            // cancelled, calls RaiseCancelledByUserError.
                                            if (!DoProgress(realChunkLength, Actual))
                                            {
                                                RaiseCancelledByUserError();
                                            }
                                        }
                                        ++I;
                                    } while (I != upperBound1);
                                }

                                PaddedChunkSize = PaddedChunk.Length;
                                // The final call yields the remaining plaintext; in buffer mode
                                // OutSize then becomes the full plaintext length, Actual plus
                                // these bytes.
                                CryptoProv.FinalizeDecryption(ref PaddedChunk, 0, ref PaddedChunkSize);
                                if (OutStream == null)
                                {
                                    Move(PaddedChunk, 0, OutBuffer, (int)Actual, PaddedChunkSize);
                                    OutSize = (int)(Actual + PaddedChunkSize);
                                }
                                else
                                {
                                    OutStream.Write(PaddedChunk, 0, PaddedChunkSize);
                                }
                                Result = true;
                            }
                            finally
                            {
                                // The working buffers are released whether decryption succeeded or
                                // not.
                                ReleaseArrays(ref Chunk, ref PaddedChunk);
                            }
                        }
                        finally
                        {
                            // Only key material created in this method is freed; material supplied
                            // by the caller stays with the caller.
                            if (KeyMaterial != null)
                            {
                                if (!OldKeyMaterial)
                                {
                                    FreeAndNil(ref KeyMaterial);
                                }
                            }
                        }
                    }
                    finally
                    {
                        FreeAndNil(ref CryptoProv);
                    }
                }
            }
            catch (Exception)
            {
            }
            return Result;
        }

        /// <summary>
        /// The effective key bits of each RC2 parameter version below 256 (RFC 2268, section 6).
        /// </summary>
        private static readonly uint[] RC2Identifiers2KeyLength = new uint[] {
            0x5D, 0xBE, 0x9B, 0x8B, 0x11, 0x99, 0x6E, 0x4D, 0x59, 0xF3, 0x85, 0xA6, 0x3F, 0xB7, 0x83, 0xC5,
            0xE4, 0x73, 0x6B, 0x3A, 0x68, 0x5A, 0xC0, 0x47, 0xA0, 0x64, 0x34, 0x0C, 0xF1, 0xD0, 0x52, 0xA5,
            0xB9, 0x1E, 0x96, 0x43, 0x41, 0xD8, 0xD4, 0x2C, 0xDB, 0xF8, 0x07, 0x77, 0x2A, 0xCA, 0xEB, 0xEF,
            0x10, 0x1C, 0x16, 0x0D, 0x38, 0x72, 0x2F, 0x89, 0xC1, 0xF9, 0x80, 0xC4, 0x6D, 0xAE, 0x30, 0x3D,
            0xCE, 0x20, 0x63, 0xFE, 0xE6, 0x1A, 0xC7, 0xB8, 0x50, 0xE8, 0x24, 0x17, 0xFC, 0x25, 0x6F, 0xBB,
            0x6A, 0xA3, 0x44, 0x53, 0xD9, 0xA2, 0x01, 0xAB, 0xBC, 0xB6, 0x1F, 0x98, 0xEE, 0x9A, 0xA7, 0x2D,
            0x4F, 0x9E, 0x8E, 0xAC, 0xE0, 0xC6, 0x49, 0x46, 0x29, 0xF4, 0x94, 0x8A, 0xAF, 0xE1, 0x5B, 0xC3,
            0xB3, 0x7B, 0x57, 0xD1, 0x7C, 0x9C, 0xED, 0x87, 0x40, 0x8C, 0xE2, 0xCB, 0x93, 0x14, 0xC9, 0x61,
            0x2E, 0xE5, 0xCC, 0xF6, 0x5E, 0xA8, 0x5C, 0xD6, 0x75, 0x8D, 0x62, 0x95, 0x58, 0x69, 0x76, 0xA1,
            0x4A, 0xB5, 0x55, 0x09, 0x78, 0x33, 0x82, 0xD7, 0xDD, 0x79, 0xF5, 0x1B, 0x0B, 0xDE, 0x26, 0x21,
            0x28, 0x74, 0x04, 0x97, 0x56, 0xDF, 0x3C, 0xF0, 0x37, 0x39, 0xDC, 0xFF, 0x06, 0xA4, 0xEA, 0x42,
            0x08, 0xDA, 0xB4, 0x71, 0xB0, 0xCF, 0x12, 0x7A, 0x4E, 0xFA, 0x6C, 0x1D, 0x84, 0x00, 0xC8, 0x7F,
            0x91, 0x45, 0xAA, 0x2B, 0xC2, 0xB1, 0x8F, 0xD5, 0xBA, 0xF2, 0xAD, 0x19, 0xB2, 0x67, 0x36, 0xF7,
            0x0F, 0x0A, 0x92, 0x7D, 0xE3, 0x9D, 0xE9, 0x90, 0x3E, 0x23, 0x27, 0x66, 0x13, 0xEC, 0x81, 0x15,
            0xBD, 0x22, 0xBF, 0x9F, 0x7E, 0xA9, 0x51, 0x4B, 0x4C, 0xFB, 0x02, 0xD3, 0x70, 0x86, 0x31, 0xE7,
            0x3B, 0x05, 0x03, 0x54, 0x60, 0x48, 0x65, 0x18, 0xD2, 0xCD, 0x5F, 0x32, 0x88, 0x0E, 0x35, 0xFD
        };

        /// <summary>
        /// Reads RC2-CBC parameters, SEQUENCE { INTEGER version, OCTET STRING iv }, into IV. The
        /// key length the version names must be the length of Key; any other shape or length
        /// returns false and leaves IV unchanged.
        /// </summary>
        protected bool ExtractRC2KeyParameters(TElPKCS7EncryptedContent Content, byte[] Key, ref byte[] IV)
        {
            TElASN1ConstrainedTag _ASN, _ASN2;
            bool Result = false;

            _ASN = new TElASN1ConstrainedTag();
            try
            {
                // The parameters must parse as exactly one constructed element.
                if (!_ASN.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
                {
                    return Result;
                }
                if (_ASN.Count != 1 || !_ASN.GetField(0).IsConstrained)
                {
                    return Result;
                }

                _ASN2 = _ASN.GetField(0) as TElASN1ConstrainedTag;
                // That element must hold exactly two fields: an INTEGER version followed by an
                // OCTET STRING IV.
                if (_ASN2.Count != 2 || !_ASN2.GetField(0).CheckType((int)SB_ASN1_INTEGER, false) || !_ASN2.GetField(1).CheckType((int)SB_ASN1_OCTETSTRING, false))
                {
                    return Result;
                }
                // Compares the table entry for the version with the key size in bits (Key.Length
                // << 3): a 16-byte key requires the entry to be 128.
                if (GetRC2KeyLengthByIdentifier((_ASN2.GetField(0) as TElASN1SimpleTag).Content) != (uint)(((Key != null) ? Key.Length : 0) << 3))
                {
                    return Result;
                }
                IV = (_ASN2.GetField(1) as TElASN1SimpleTag).Content;
                Result = true;
            }
            finally
            {
                // The parsed ASN.1 tree is released on every path, including the early returns.
                FreeAndNil(ref _ASN);
            }
            return Result;
        }

        /// <summary>
        /// Maps the content bytes of an RC2 version INTEGER to a table entry, using only the last
        /// byte as the index. Content {0x00, 0x3A} looks up index 58, a single byte is used as it
        /// is, and null or empty content uses index 0.
        /// </summary>
        protected uint GetRC2KeyLengthByIdentifier(byte[] Id)
        {
            if (Id != null && Id.Length > 1)
                return (RC2Identifiers2KeyLength[Id[Id.Length - 1]]);
            else if (Id != null && Id.Length == 1)
                return (RC2Identifiers2KeyLength[Id[0]]);
            else 
                return RC2Identifiers2KeyLength[0];
        }

        /// <summary>
        /// Frees every issuer the list owns and then empties it; it runs before the list is rebuilt
        /// and again in Destroy.
        /// </summary>
        protected void ClearCertIDs()
        {
            int i;

            int upperBound = FCertIDs.Count - 1;
            i = 0;
            if (i <= upperBound)
            {
                upperBound += 1;
                do
                {
                    (FCertIDs[i] as TElPKCS7Issuer).Free();
                    ++i;
                } while (i != upperBound);
            }
            FCertIDs.Clear();
        }

        /// <summary>
        /// Goes through the recipients in message order and, for each one, through the storage from
        /// CertIndex upward, looking for a certificate that has a private key and matches that
        /// recipient's issuer. The first match is returned, with Recipient and CertIndex set to
        /// that pair. Null means no match at or after CertIndex. Each recipient restarts the scan
        /// at CertIndex, so Decrypt can resume just past a certificate whose key recovery failed.
        /// </summary>
        protected TElX509Certificate FindRecipientCertificate(TElPKCS7Message Msg, ref TElPKCS7Recipient Recipient, ref int CertIndex)
        {
            int i, j;
            TElX509Certificate Result;

            Result = null;
            int upperBound = Msg.EnvelopedData.RecipientCount - 1;
            i = 0;
            if (i <= upperBound)
            {
                upperBound += 1;
                do
                {
                    int upperBound1 = FCertStorage.Count - 1;
                    j = CertIndex;
                    if (j <= upperBound1)
                    {
                        upperBound1 += 1;
                        do
                        {
                            if (FCertStorage[j].PrivateKeyExists &&			
                                CertCorrespondsToIssuer(FCertStorage[j], Msg.EnvelopedData[i].Issuer))
                            {
                                Result = FCertStorage[j];
                                Recipient = Msg.EnvelopedData[i];
                                CertIndex = j;
                                return Result;
                            }
                            ++j;
                        } while (j != upperBound1);
                    }
                    ++i;
                } while (i != upperBound);
            }
            return Result;
        }

        /// <summary>
        /// Rebuilds FCertIDs with one TElPKCS7FakedIssuer per recipient, copying the serial number
        /// and every issuer RDN entry. It then raises OnCertIDs with the complete list, including
        /// when the list is empty.
        /// </summary>
        protected void ExtractRecipientIDs(TElPKCS7Message Msg)
        {
            int i;
            int j;
            int upperBound1;
            TElPKCS7Issuer Issuer;

            ClearCertIDs();

            upperBound1 = Msg.EnvelopedData.RecipientCount - 1;
            i = 0;
            if (i <= upperBound1)
            {
                upperBound1 += 1;
                do
                {
                    Issuer = new TElPKCS7FakedIssuer();
                    Issuer.SerialNumber = Msg.EnvelopedData[i].Issuer.SerialNumber;
                    // The RDN count is set first; the loop then fills entries 0 to Count-1 by
                    // index.
                    Issuer.Issuer.Count = Msg.EnvelopedData[i].Issuer.Issuer.Count;
                    int upperBound2 = Msg.EnvelopedData[i].Issuer.Issuer.Count - 1;
                    j = 0;
                    if (j <= upperBound2)
                    {
                        upperBound2 += 1;
                        do
                        {
                            // For each entry, the OID and the value pass through CloneBuffer, and
                            // the tag and group are copied across directly.
                            Issuer.Issuer.set_OIDs(j, CloneBuffer(Msg.EnvelopedData[i].Issuer.Issuer.get_OIDs(j)));
                            Issuer.Issuer[j] = CloneBuffer(Msg.EnvelopedData[i].Issuer.Issuer[j]);
                            Issuer.Issuer.set_Tags(j, Msg.EnvelopedData[i].Issuer.Issuer.get_Tags(j));
                            Issuer.Issuer.set_Groups(j, Msg.EnvelopedData[i].Issuer.Issuer.get_Groups(j));
                            ++j;
                        } while (j != upperBound2);
                    }
                    FCertIDs.Add(Issuer);
                    ++i;
                } while (i != upperBound1);
            }
            if (FOnCertIDs != null)
            {
                FOnCertIDs(this, FCertIDs);
            }
        }

        /// <summary>
        /// Gathers the message's originator certificates, CRLs and unprotected attributes into this
        /// object's collections. Callers clear these first. Decrypt runs this before checking
        /// CertStorage, so the data is available even when no recipient certificate is found.
        /// </summary>
        protected void ExtractOtherInfo(TElPKCS7Message Msg)
        {
            int i, upperBound;

            upperBound = Msg.EnvelopedData.OriginatorCertificates.Count - 1;
            i = 0;
            if (i <= upperBound)
            {
                upperBound += 1;
                do
                {
                    FOriginatorCertificates.Add(Msg.EnvelopedData.OriginatorCertificates[i], true);
                    ++i;
                } while (i != upperBound);
            }

            upperBound = Msg.EnvelopedData.OriginatorCRLs.Count - 1;
            i = 0;
            if (i <= upperBound)
            {
                upperBound += 1;
                do
                {
                    FOriginatorCRLs.Add(Msg.EnvelopedData.OriginatorCRLs[i]);
                    ++i;
                } while (i != upperBound);
            }

            Msg.EnvelopedData.UnprotectedAttributes.Copy(FUnprotectedAttributes);
        }

        /// <summary>
        /// Cancel starts as false, so without an OnProgress handler the provider's progress never
        /// cancels decryption.
        /// </summary>
        protected void DecryptProgressFunc(object Sender, long Total, long Current, ref bool Cancel)
        {
            Cancel = false;
            if (FOnProgress != null)
            {
                FOnProgress(this, Total, Current, ref Cancel);
            }
        }

        /// <summary>
        /// Reads the parameters as a single SEQUENCE of an OCTET STRING IV followed by an OBJECT
        /// IDENTIFIER; the IV goes to IV and the raw identifier content goes to ParamSet. Any other
        /// shape returns false and leaves both outputs untouched.
        /// </summary>
        protected bool ExtractGOSTKeyParameters(TElPKCS7EncryptedContent Content, 
            ref byte[] ParamSet, ref byte[] IV)
        {                					
            TElASN1ConstrainedTag _ASN, _ASN2;
            bool Result = false;

            _ASN = new TElASN1ConstrainedTag();
            try
            {
                if (!_ASN.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
                {
                    return Result;
                }
                if (_ASN.Count != 1 || !_ASN.GetField(0).IsConstrained)
                {
                    return Result;
                }

                _ASN2 = _ASN.GetField(0) as TElASN1ConstrainedTag;
                if (_ASN2.Count != 2 || !_ASN2.GetField(0).CheckType((int)SB_ASN1_OCTETSTRING, false) || !_ASN2.GetField(1).CheckType((int)SB_ASN1_OBJECT, false))
                {
                    return Result;
                }
                IV = (_ASN2.GetField(0) as TElASN1SimpleTag).Content;
                ParamSet = (_ASN2.GetField(1) as TElASN1SimpleTag).Content;
                Result = true;
            }
            finally
            {
                FreeAndNil(ref _ASN);
            }
            return Result;
        }
        // setters and getters
        protected void SetCertStorage(TElCustomCertStorage Value)
        {
            // Only the reference is stored; the storage is neither copied nor owned.
            FCertStorage = Value;
        }

        protected int GetCertIDCount()
        {
            int Result = FCertIDs.Count;
            return Result;
        }

        protected int GetUsedCertificate()
        {
            int Result = FUsedCertificate;
            return Result;
        }

    //public:
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TElPKCS7Issuer GetCertIDs(int Index)
        {
            TElPKCS7Issuer Result;

            // Indices that are negative or past the end return null instead of throwing.
            if ((Index >= 0) && (Index < FCertIDs.Count))
            {
                Result = FCertIDs[Index] as TElPKCS7Issuer;
            }
            else
            {
                Result = null;
            }
            return Result;
        }

        /// <summary>
        /// Creates the owned collections and resets the result fields. Algorithm reports 0xffff
        /// until a content decryption reaches the algorithm lookup.
        /// </summary>
        public TElMessageDecryptor(Component AOwner)
        {
            FAlgorithm = 0xffff;
            FCertIDs = new ArrayList();
            FDisposed = false;
            FErrorInfo = "";
            FDecryptionOptions = 0;
            FOriginatorCertificates = new TElMemoryCertStorage(null);
            FOriginatorCRLs = new TElMemoryCRLStorage();
            FUnprotectedAttributes = new TElPKCS7Attributes();
        }

        public TElMessageDecryptor():this(null)
        {
        }

        /// <summary>
        /// The issuers are freed before the list that holds them, then the other owned collections;
        /// the certificate storage reference is dropped without being freed.
        /// </summary>
        public override void Destroy()
        {
            ClearCertIDs();
            FreeAndNil(ref FCertIDs);
            FreeAndNil(ref FOriginatorCertificates);
            FreeAndNil(ref FOriginatorCRLs);
            FreeAndNil(ref FUnprotectedAttributes);

            FCertStorage = null;
            base.Destroy();
        }

        /// <summary>
        /// Enveloped-data decryption into a caller buffer. It returns 0 on success, 8198 when
        /// parsing fails, 8193 for a wrong content type, 8196 when OutSize is too small (OutSize
        /// then holds the needed size), 8194 when there is no storage or no matching certificate,
        /// 8195 when no key could be recovered, and 8197 when content decryption fails.
        /// </summary>
        public int Decrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
        {
            TElPKCS7Message Msg;
            int UsedCert;
            TElX509Certificate Cert;
            TElPKCS7Recipient Recipient;
            byte[] DecryptedKey = null;
            TElSymmetricKeyMaterial KeyMaterial;
            bool KeyDecrypted;
            bool ContentDecrypted;
            int Result;

            CheckLicenseKey();
            if ((GetVersion() != 0) || (GetUserName() != GetCompanyName()))
            {
                TickCounter();
            }

            Msg = new TElPKCS7Message();
            FUsedCertificate = -1;
            UsedCert = -1;
            FErrorInfo = "";
            FOriginatorCertificates.Clear();
            FOriginatorCRLs.Clear();
            FUnprotectedAttributes.Count = 0;
            Recipient = null;
            KeyMaterial = null;
            // Bit 0 of DecryptionOptions makes the parser expect bare EnvelopedData with no outer
            // ContentInfo.
            if ((1 & DecryptionOptions) == 1)
            {
                Msg.NoOuterContentInfo = true;
                Msg.ContentType = TSBPKCS7ContentType.ctEnvelopedData;
            }

            Result = Msg.LoadFromBuffer(InBuffer);
            if (Result != 0)
            {
                FreeAndNil(ref Msg);
                Result = 8198;
                return Result;
            }

            if (Msg.ContentType != TSBPKCS7ContentType.ctEnvelopedData)
            {
                Result = 8193;
                FreeAndNil(ref Msg);
                return Result;
            }
            // First capacity check, made against the whole input before any recipient processing.
            if (OutSize < InBuffer.Length)
            {
                OutSize = InBuffer.Length;
                Result = 8196;
                FreeAndNil(ref Msg);
                return Result;
            }

            ExtractRecipientIDs(Msg);
            ExtractOtherInfo(Msg);
            if (FCertStorage == null)
            {
                Result = 8194;
                FreeAndNil(ref Msg);
                return Result;
            }
            // Key-recovery loop. Each round finds the next usable certificate from UsedCert, tries
            // DecryptKey (a raw key into DecryptedKey) and then ImportEncryptedSymmetricKey (into
            // KeyMaterial). On failure the search resumes one past the failed certificate. With
            // three stored certificates where index 0 matches but fails, the next search starts at
            // 1, and if nothing matches from there the result is 8194. A failure on the last
            // stored certificate ends the loop with 8195.
            UsedCert = 0;
            KeyDecrypted = false;
            while (true)
            {
                Cert = FindRecipientCertificate(Msg, ref Recipient, ref UsedCert);
                if (Cert == null)
                {
                    Result = 8194;
                    FreeAndNil(ref Msg);
                    return Result;
                }
                byte[] EncryptedBytes = Msg.EnvelopedData.EncryptedContent.EncryptedContent;
                int EncryptedLength = (EncryptedBytes != null) ? EncryptedBytes.Length : 0;
                // Second capacity check, this time against the length of the encrypted content.
                if (OutSize < EncryptedLength)
                {
                    OutSize = EncryptedLength;
                    Result = 8196;
                    FreeAndNil(ref Msg);
                    return Result;
                }
                if (DecryptKey(Cert, Recipient, ref DecryptedKey) ||
                    ImportEncryptedSymmetricKey(Cert, Recipient, Msg, ref KeyMaterial))
                {
                    KeyDecrypted = true;
                    break;
                }
                UsedCert++;
                if (UsedCert >= FCertStorage.Count)
                {
                    break;
                }
            }
            if (!KeyDecrypted)
            {
                Result = 8195;
                FreeAndNil(ref Msg);
                return Result;
            }
            // Whichever recovery path succeeded supplies the key: DecryptedKey or KeyMaterial. Key
            // material set by the import path is freed here after use.
            ContentDecrypted = DecryptContent(Msg.EnvelopedData.EncryptedContent, DecryptedKey,
                KeyMaterial, ref OutBuffer, ref OutSize);
            if (KeyMaterial != null)
            {
                FreeAndNil(ref KeyMaterial);
            }
            if (!ContentDecrypted)
            {
                Result = 8197;
                FreeAndNil(ref Msg);
                return Result;
            }

            FreeAndNil(ref Msg);
            // The certificate index is published only on success.
            FUsedCertificate = UsedCert;
            Result = 0;
            return Result;
        }

        /// <summary>
        /// Offset form: copies InSize bytes starting at InStartIndex, decrypts into a temporary
        /// array of OutSize bytes, and copies the result to OutBuffer at OutStartIndex only on
        /// success. On 8196 OutSize carries the needed size back to the caller.
        /// </summary>
        public int Decrypt(byte[] InBuffer, int InStartIndex, int InSize,
            byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            byte[] Input;
            byte[] Output = null;
            int Result;

            Input = CloneBuffer(InBuffer, InStartIndex, InSize);
            try
            {
                Output = new byte[OutSize];
                Result = Decrypt(Input, ref Output, ref OutSize);
                if (Result == 0)
                    Move(Output, 0, OutBuffer, OutStartIndex, OutSize);
            }
            finally
            {
                ReleaseArrays(ref Input, ref Output);
            }

            return Result;
        }

        /// <summary>
        /// Encrypted-data decryption with a caller key. Parse, type and capacity failures give the
        /// same codes as the enveloped form, a version above 2 gives 8198, and inner content other
        /// than PKCS#7 data gives 8193.
        /// </summary>
        public int Decrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
        {
            TElPKCS7Message Msg;
            int Result;
            int KeyLength;
            byte[] KeyBuffer = null;

            CheckLicenseKey();
            if ((GetVersion() != 0) || (GetUserName() != GetCompanyName()))
            {
                TickCounter();
            }

            KeyLength = (Key != null) ? Key.Length : 0;
            Msg = new TElPKCS7Message();
            FUsedCertificate = -1;
            FErrorInfo = "";
            FOriginatorCertificates.Clear();
            FOriginatorCRLs.Clear();
            FUnprotectedAttributes.Count = 0;

            Result = Msg.LoadFromBuffer(InBuffer);
            if (Result != 0)
            {
                FreeAndNil(ref Msg);
                Result = 8198;
                return Result;
            }

            if (Msg.ContentType != TSBPKCS7ContentType.ctEncryptedData)
            {
                Result = 8193;
                FreeAndNil(ref Msg);
                return Result;
            }
            if (OutSize < InBuffer.Length)
            {
                OutSize = InBuffer.Length;
                Result = 8196;
                FreeAndNil(ref Msg);
                return Result;
            }
            // Empties the recipient IDs without raising OnCertIDs; the originator collections stay
            // empty because ExtractOtherInfo is not called on this path.
            ClearCertIDs();

            if (Msg.EncryptedData.Version > 2)
            {
                Result = 8198;
                FreeAndNil(ref Msg);
                return Result;
            }
            if (!CompareContent(Msg.EncryptedData.EncryptedContent.ContentType, SBConstants.__Global.SB_OID_PKCS7_DATA))
            {
                Result = 8193;
                FreeAndNil(ref Msg);
                return Result;
            }
            // The key is copied into KeyBuffer of the same length, and DecryptContent builds new
            // key material from it because KeyMaterial is passed as null.
            SetLength(ref KeyBuffer, KeyLength);
            Move(Key, 0, KeyBuffer, 0, KeyLength);
            if (DecryptContent(Msg.EncryptedData.EncryptedContent, KeyBuffer,
                null, ref OutBuffer, ref OutSize))
            {
                Result = 0;
            }
            else
            {
                Result = 8197;
            }

            return Result;
        }

        /// <summary>
        /// Offset form of the keyed overload, following the same copy-in, decrypt and
        /// copy-out-on-success steps.
        /// </summary>
        public int Decrypt(byte[] InBuffer, int InStartIndex, int InSize,
            byte[] OutBuffer, int OutStartIndex, ref int OutSize, byte[] Key)
        {
            byte[] Input;
            byte[] Output = null;
            int Result;

            Input = CloneBuffer(InBuffer, InStartIndex, InSize);
            try
            {
                Output = new byte[OutSize];
                Result = Decrypt(Input, ref Output, ref OutSize, Key);
                if (Result == 0)
                    Move(Output, 0, OutBuffer, OutStartIndex, OutSize);
            }
            finally
            {
                ReleaseArrays(ref Input, ref Output);
            }

            return Result;
        }

        /// <summary>
        /// Stream form of enveloped decryption. InCount is passed to LoadFromStream as an int.
        /// There are no output-capacity checks because plaintext goes to OutStream, and OutBuffer
        /// and OutSize only fill DecryptContent's parameters. Result codes and the certificate loop
        /// match the buffer overload.
        /// </summary>
        public int Decrypt(Stream InStream, Stream OutStream, long InCount = 0)
        {
            TElPKCS7Message Msg;
            int UsedCert;
            TElX509Certificate Cert;
            TElPKCS7Recipient Recipient;
            byte[] DecryptedKey = null;
            TElSymmetricKeyMaterial KeyMaterial;
            byte[] OutBuffer = null;
            int OutSize = 0;
            bool KeyDecrypted;
            bool ContentDecrypted;
            int Result;

            CheckLicenseKey();
            if ((GetVersion() != 0) || (GetUserName() != GetCompanyName()))
            {
                TickCounter();
            }

            Msg = new TElPKCS7Message();
            FUsedCertificate = -1;
            UsedCert = -1;
            Recipient = null;
            KeyMaterial = null;
            FErrorInfo = "";
            FOriginatorCertificates.Clear();
            FOriginatorCRLs.Clear();
            FUnprotectedAttributes.Count = 0;

            Result = Msg.LoadFromStream(InStream, (int)InCount);
            if (Result != 0)
            {
                FreeAndNil(ref Msg);
                Result = 8198;
                return Result;
            }

            if (Msg.ContentType != TSBPKCS7ContentType.ctEnvelopedData)
            {
                Result = 8193;
                FreeAndNil(ref Msg);
                return Result;
            }
            ExtractRecipientIDs(Msg);
            ExtractOtherInfo(Msg);
            if (FCertStorage == null)
            {
                Result = 8194;
                FreeAndNil(ref Msg);
                return Result;
            }
            UsedCert = 0;
            KeyDecrypted = false;
            while (true)
            {
                Cert = FindRecipientCertificate(Msg, ref Recipient, ref UsedCert);
                if (Cert == null)
                {
                    Result = 8194;
                    FreeAndNil(ref Msg);
                    return Result;
                }
                if (DecryptKey(Cert, Recipient, ref DecryptedKey) ||
                    ImportEncryptedSymmetricKey(Cert, Recipient, Msg, ref KeyMaterial))
                {
                    KeyDecrypted = true;
                    break;
                }
                UsedCert++;
                if (UsedCert >= FCertStorage.Count)
                {
                    break;
                }
            }
            if (!KeyDecrypted)
            {
                Result = 8195;
                FreeAndNil(ref Msg);
                return Result;
            }
            ContentDecrypted = DecryptContent(Msg.EnvelopedData.EncryptedContent, DecryptedKey,
                KeyMaterial, ref OutBuffer, ref OutSize, OutStream);
            if (KeyMaterial != null)
            {
                FreeAndNil(ref KeyMaterial);
            }
            if (!ContentDecrypted)
            {
                Result = 8197;
                FreeAndNil(ref Msg);
                return Result;
            }

            FreeAndNil(ref Msg);
            FUsedCertificate = UsedCert;
            Result = 0;
            return Result;
        }

        /// <summary>
        /// Stream form of the keyed decryption: the same version and inner content-type checks,
        /// with plaintext written to OutStream and no capacity checks.
        /// </summary>
        public int Decrypt(Stream InStream, Stream OutStream, byte[] Key, long InCount = 0)
        {
            TElPKCS7Message Msg;
            int Result;
            int KeyLength;
            byte[] KeyBuffer = null;
            byte[] OutBuffer = null;
            int OutSize = 0;

            CheckLicenseKey();
            if ((GetVersion() != 0) || (GetUserName() != GetCompanyName()))
            {
                TickCounter();
            }

            KeyLength = (Key != null) ? Key.Length : 0;
            Msg = new TElPKCS7Message();
            FUsedCertificate = -1;
            FErrorInfo = "";
            FOriginatorCertificates.Clear();
            FOriginatorCRLs.Clear();
            FUnprotectedAttributes.Count = 0;

            Result = Msg.LoadFromStream(InStream, (int)InCount);
            if (Result != 0)
            {
                FreeAndNil(ref Msg);
                Result = 8198;
                return Result;
            }

            if (Msg.ContentType != TSBPKCS7ContentType.ctEncryptedData)
            {
                Result = 8193;
                FreeAndNil(ref Msg);
                return Result;
            }
            ClearCertIDs();

            if (Msg.EncryptedData.Version > 2)
            {
                Result = 8198;
                FreeAndNil(ref Msg);
                return Result;
            }
            if (!CompareContent(Msg.EncryptedData.EncryptedContent.ContentType, SBConstants.__Global.SB_OID_PKCS7_DATA))
            {
                Result = 8193;
                FreeAndNil(ref Msg);
                return Result;
            }
            SetLength(ref KeyBuffer, KeyLength);
            Move(Key, 0, KeyBuffer, 0, KeyLength);
            if (DecryptContent(Msg.EncryptedData.EncryptedContent, KeyBuffer,
                null, ref OutBuffer, ref OutSize, OutStream))
            {
                Result = 0;
            }
            else
            {
                Result = 8197;
            }
            return Result;
        }

        /// <summary>
        /// True only when the buffer parses and its content type is encrypted data; enveloped data,
        /// other types and parse errors all give false.
        /// </summary>
        public static bool IsConventionallyEncrypted(byte[] Buffer)
        {
            TElPKCS7Message Msg;
            int Result;

            CheckLicenseKey();
            Msg = new TElPKCS7Message();
            Result = Msg.LoadFromBuffer(Buffer);
            bool _Result;
            _Result = (Result == 0) && (Msg.ContentType == TSBPKCS7ContentType.ctEncryptedData);
            FreeAndNil(ref Msg);
            return _Result;
        }

        //~description(The index of the algorithm used for content encryption. Possible values of the 'Algorithm' properties are those constants, defined in the SBConstants module, whose names start with 'SB_ALGORITHM_'.)~
        public int Algorithm
        {
            get
            {
                return FAlgorithm;
            }
        }

        //~description(The length of the symmetric encryption key used to encrypt the message, in bits. You may use this value to judge about the strength of the algorithm used to protect the message.)~
        public int BitsInKey
        {
            get
            {
                return FBitsInKey;
            }
        }

        /// <summary>
        /// Exposed under the name CertIDs, and like GetCertIDs it returns null for an out-of-range
        /// index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CertIDs")]
        public TElPKCS7Issuer this[int Index]
        {
            get
            {
                TElMessageDecryptor tempVar = this;
                TElPKCS7Issuer Result = tempVar.GetCertIDs(Index);
                return Result;
            }
        }

        //~description(The total number of certificates of the message recipients.)~
        public int CertIDCount
        {
            get
            {
                TElMessageDecryptor tempVar = this;
                int Result = tempVar.GetCertIDCount();
                return Result;
            }
        }

        //~description(If multiple certificates were specified, this property contains number of the certificate (0-based) that was actually used to decrypt the message.)~
        public int UsedCertificate
        {
            // -1 unless the last enveloped Decrypt succeeded.
            get
            {
                TElMessageDecryptor tempVar = this;
                int Result = tempVar.GetUsedCertificate();
                return Result;
            }
        }

        public bool UseOAEP
        {
            get
            {
                return FUseOAEP;
            }
        }

        //~description(Contains the certificates that were extracted from the message during the most recent call to one of the Decrypt methods.)~
        public TElMemoryCertStorage OriginatorCertificates
        {
            get
            {
                return FOriginatorCertificates;
            }
        }

        //~description(Contains the CRLs that were extracted from the message during the most recent call to one of the Decrypt methods.)~
        public TElMemoryCRLStorage OriginatorCRLs
        {
            get
            {
                return FOriginatorCRLs;
            }
        }

        //~description(Contains the attributes that were extracted from the message during the most recent call to one of the Decrypt methods.)~
        public TElPKCS7Attributes UnprotectedAttributes
        {
            get
            {
                return FUnprotectedAttributes;
            }
        }

        //~category(SB Messages Properties)~
        //~description(An instance of the TElCustomCertStorage class in which the recipient certificates are looked up.)~
        public TElCustomCertStorage CertStorage
        {
            get
            {
                return FCertStorage;
            }
            set
            {
                TElMessageDecryptor tempVar = this;
                tempVar.SetCertStorage(value);
            }
        }

        //~category(SB Messages Properties)~
        //~description(Options of the message decryption - the lowest bit enables decryption of messages which aren't enclosed in the PKCS7's outer ContentInfo field.)~
        public short DecryptionOptions
        {
            get
            {
                return FDecryptionOptions;
            }
            set
            {
                FDecryptionOptions = value;
            }
        }

        //~category(SB Messages Events)~
        //~description(This event is fired when the recipient identifiers have been extracted from the message.)~
        public event TSBCertIDsEvent OnCertIDs
        {
            // Handlers are combined into one multicast delegate, which ExtractRecipientIDs invokes
            // after the recipient list is complete.
            add { FOnCertIDs = System.Delegate.Combine(FOnCertIDs, value) as TSBCertIDsEvent; }
            remove { FOnCertIDs = System.Delegate.Remove(FOnCertIDs, value) as TSBCertIDsEvent; }
        }
    }
}
