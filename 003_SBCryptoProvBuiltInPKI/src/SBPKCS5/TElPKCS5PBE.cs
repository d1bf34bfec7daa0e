/*
 * Implements PKCS #5 password-based encryption. One constructor parses an algorithm OID and its
 * DER parameters into a salt, an iteration count, key-derivation settings and cipher settings. The
 * other builds those settings from cipher IDs, with a random salt (and, for PBES2, a random IV),
 * and encodes the parameters. Encrypt and Decrypt derive a key from the password and run a block
 * cipher from TElSymmetricCryptoFactory over the buffer. PBES1 derives it by iterated hashing;
 * PBES2 uses PBKDF2 with HMAC-SHA1. All state lives in private fields set by the constructor. Salt
 * and IterationCount can be changed later, but the encoded parameters stay as built.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBSymmetricCrypto;
using SBASN1Tree;
using SBHashFunction;
using SBPKCS7;
using SBConstants;
using SBRC2;
using SBRandom;
using SBRSA;
using SBStrUtils;
using SBCryptoProv;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBStrUtils.__Global;
using static SBASN1Tree.__Global;
using static SBPKCS7.__Global;
using static SBRC2.__Global;
using static SBRandom.__Global;
using static SBPKCS5.__Global;


namespace SBPKCS5
{
    /// <summary>
    /// One instance holds the settings for a single scheme. The row in the SB_PKCS5_* tables chosen
    /// by FIndex decides whether Encrypt and Decrypt take the PBES1 or the PBES2 path.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElPKCS5PBE : TSBDisposableBase
    {
        /// <summary>
        /// Cipher ID passed to TElSymmetricCryptoFactory.CreateInstance. In the PBES2 paths it also
        /// decides how the cipher parameters are written and read: the RC2 ID 28676 gets its own
        /// ASN.1 form.
        /// </summary>
        private int FAlgorithm;
        /// <summary>
        /// Cipher key length in bytes for PBES2 (for example 16 for AES-128). It is multiplied by 8
        /// when the RC2 parameters are written.
        /// </summary>
        private int FKeyLength;
        private int FIterationCount;
        /// <summary>
        /// PBES1 derivation rejects any salt that is not exactly 8 bytes. PBKDF2 takes whatever
        /// length was parsed or set.
        /// </summary>
        private byte[] FSalt;
        /// <summary>
        /// Key derivation scheme. 29266 (PBKDF2) is the only value that DecryptPBES2, EncryptPBES2,
        /// WriteES2Params and the KDF2 branch of DeriveKey accept.
        /// </summary>
        private int FKeyDerivationFunction;
        private int FPseudoRandomFunction;
        /// <summary>
        /// Output length in bytes of the PRF. DeriveKeyKDF2 divides by it, and it is set to 20
        /// wherever FKeyDerivationFunction becomes 29266.
        /// </summary>
        private int FPseudoRandomFunctionSize;
        /// <summary>
        /// Hash used by DeriveKeyKDF1. Its digest must be at least as long as the requested key.
        /// </summary>
        private int FHashFunction;
        /// <summary>
        /// Row into SB_PKCS5_SUPPORTED_OIDs, SB_PKCS5_PBES_FUNCTIONS, SB_PKCS5_HASH_FUNCTIONS and
        /// SB_PKCS5_BLOCK_FUNCTIONS. The lookups cover rows 0 to 6.
        /// </summary>
        private int FIndex;
        /// <summary>
        /// IV used by the PBES2 paths. PBES1 does not use it and instead takes its IV from the
        /// second half of the derived key.
        /// </summary>
        private byte[] FIV;
        /// <summary>
        /// OID of the whole PBE scheme, as returned by EncryptionAlgorithmOID.
        /// </summary>
        private byte[] FEncryptionAlgorithm;
        private byte[] FEncryptionAlgorithmParams;
        /// <summary>
        /// OID of the inner cipher for PBES2, written into the encryption-scheme
        /// AlgorithmIdentifier.
        /// </summary>
        private byte[] FSymmetricAlgorithm;
        private TSBPKCS5Version FVersion;

        /// <summary>
        /// Lets typed references go through the untyped SBUtils FreeAndNil. The value is boxed to
        /// object, passed by ref, and cast back, so the caller's variable receives whatever the
        /// library left in it.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object O = Obj;
            SBUtils.__Global.FreeAndNil(ref O);
            Obj = (T)O;
        }

        /// <summary>
        /// PBES1 key derivation. It hashes Password followed by the salt, re-hashes the digest
        /// FIterationCount times in total, and truncates the final digest to Size bytes. For
        /// example, SHA-1 gives 20 bytes, which are cut to the 16 bytes PBES1 needs.
        /// </summary>
        private void DeriveKeyKDF1(byte[] Password, int Size, ref byte[] Key)
        {
            int HashLength;
            TElHashFunction HashFunction;
            byte[] T = null;
            int i;
            EElHashFunctionUnsupportedError UnsupportedException;
            try
            {
                // GetDigestSizeBits returns bits, which is why the check below shifts by 3 to
                // compare in bytes.
                HashLength = TElHashFunction.GetDigestSizeBits(FHashFunction);
            }
            catch (EElHashFunctionUnsupportedError UnsupportedException_)
            {
                UnsupportedException = UnsupportedException_;
                throw new EElPKCS5UnsupportedError(UnsupportedException.Message);
            }

            // The result can only be truncated, never extended. So a 160-bit digest (20 bytes)
            // serves Size 16 but fails for Size 24.
            if ((HashLength >> 3) < Size)
            {
                throw new EElPKCS5InternalError("Digest too short");
            }

            // Runs before any hashing, so a salt changed through the Salt property to a length
            // other than 8, or a zero or negative IterationCount, fails here.
            if ((FSalt == null ? 0 : FSalt.Length) != 8 || FIterationCount <= 0)
            {
                throw new EElPKCS5InvalidParameterError("Invalid salt or iteration count");
            }

            try
            {
                HashFunction = new TElHashFunction(FHashFunction);
            }
            catch (EElHashFunctionUnsupportedError UnsupportedException_)
            {
                UnsupportedException = UnsupportedException_;
                throw new EElPKCS5UnsupportedError(UnsupportedException.Message);
            }

            try
            {
                try
                {
                    T = (byte[])((TBufferTypeConst)Password + FSalt);
                    // Each round feeds the previous digest back in. The first round hashes
                    // Password concatenated with the salt.
                    for (i = 0; i <= FIterationCount - 1; i++)
                    {
                        HashFunction.Reset();
                        HashFunction.Update(T, 0, T == null ? 0 : T.Length);
                        T = HashFunction.Finish();
                    }
                }
                finally
                {
                    // Frees the hash object whether or not hashing succeeded.
                    FreeAndNil(ref HashFunction);
                }
            }
            catch (Exception E)
            {
                // Any failure inside the hashing loop, including from HashFunction, surfaces as
                // this one generic error.
                throw new EElPKCS5InternalError("Internal error");
            }

            // Keeps the first Size bytes of the last digest.
            SetLength(ref T, Size);
            Key = T;
        }

        /// <summary>
        /// PBKDF2 with the PRF chosen by FPseudoRandomFunction. Each output block i is the XOR of
        /// FIterationCount PRF outputs; the blocks are concatenated and cut to Size bytes.
        /// </summary>
        private void DeriveKeyKDF2(byte[] Password, int Size, ref byte[] Key)
        {
            int HashLength;
            int BlockCount;
            int i, j, k;
            byte[] U = null;
            byte[] F = null;
            try
            {
                try
                {
                    HashLength = FPseudoRandomFunctionSize;
                    // Ceiling division. Size 24 with a 20-byte PRF gives (23 / 20) + 1 = 2 blocks,
                    // or 40 bytes, later cut to 24; Size 20 gives exactly 1 block.
                    BlockCount = (Size - 1) / HashLength + 1;
                }
                catch (EElHashFunctionUnsupportedError UnsupportedException)
                {
                    throw new EElPKCS5UnsupportedError(UnsupportedException.Message);
                }

                // Starts Key empty, so blocks appended below are not added after a value the
                // caller passed in.
                SetLength(ref Key, 0);
                for (i = 1; i <= BlockCount; i++)
                {
                    // F must be zeroed for every block, because it accumulates XORs from the first
                    // iteration onward.
                    SetLength(ref F, HashLength);
                    FillChar(F, HashLength, 0);
                    // U1 input is the salt followed by the block number as a 4-byte big-endian
                    // integer. Blocks are numbered from 1, so block 1 appends 00 00 00 01.
                    U = (byte[])((TBufferTypeConst)FSalt + li(i));
                    for (j = 0; j <= FIterationCount - 1; j++)
                    {
                        // Each iteration keys the PRF with the password and uses the previous
                        // output as the message. The password is turned into a string here and
                        // back into bytes inside PRFHMACSHA1.
                        U = PRF(StringOfBytes(Password), U);
                        for (k = 0; k <= (U == null ? 0 : U.Length) - 1; k++)
                        {
                            // Folds every iteration's output into the block. The loop runs over
                            // U's length, which is the 20-byte PRF output that F was sized to.
                            F[k] = (byte)(F[k] ^ U[k]);
                        }
                    }

                    Key = (byte[])((TBufferTypeConst)Key + F);
                }

                // Drops the surplus bytes of the last block.
                SetLength(ref Key, Size);
            }
            finally
            {
                // Releases the intermediate buffers even when the PRF throws.
                ReleaseArrays(ref U, ref F);
            }
        }

        /// <summary>
        /// Linear search over the seven supported scheme OIDs. Returns the table row, or -1 if the
        /// OID is absent; the OID constructor treats -1 as unsupported.
        /// </summary>
        private int FindAlgIndexByOID(byte[] OID)
        {
            int i;
            int Result = -1;
            for (i = 0; i <= 6; i++)
            {
                if (CompareContent(SB_PKCS5_SUPPORTED_OIDs[i], OID))
                {
                    Result = i;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Reads PBES1 parameters. They must be exactly one SEQUENCE (tag 48) holding an OCTET
        /// STRING salt (tag 4) and an INTEGER iteration count (tag 2).
        /// </summary>
        private void ProcessPBES1Params(byte[] Params)
        {
            TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
            try
            {
                if (!Tag.LoadFromBuffer(Params, 0, Params == null ? 0 : Params.Length))
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                // Any other shape, including extra fields or a missing count, is rejected before
                // any content is read.
                if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(48, true)) || (Tag.GetField(0) as TElASN1ConstrainedTag).Count != 2 || !(Tag.GetField(0) as TElASN1ConstrainedTag).GetField(0).CheckType(4, false) || !(Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1).CheckType(2, false))
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                FSalt = ((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content;
                FIterationCount = ASN1ReadInteger((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1SimpleTag);
                // The same limits as DeriveKeyKDF1: the salt must be exactly 8 bytes and the count
                // must be positive.
                if ((FSalt == null ? 0 : FSalt.Length) != 8 || FIterationCount <= 0)
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                // In PBES1 the scheme OID alone fixes the hash and the cipher, so both come from
                // the table row found in the constructor.
                FHashFunction = SB_PKCS5_HASH_FUNCTIONS[FIndex];
                FAlgorithm = SB_PKCS5_BLOCK_FUNCTIONS[FIndex];
            }
            finally
            {
                FreeAndNil(ref Tag);
            }
        }

        /// <summary>
        /// Reads PBES2 parameters. They must be a SEQUENCE of two AlgorithmIdentifier SEQUENCEs:
        /// first the key-derivation function, then the encryption scheme. Each pair is split into
        /// OID and parameters and handed to its own parser.
        /// </summary>
        private void ProcessPBES2Params(byte[] Params)
        {
            TElASN1ConstrainedTag Tag = null, SubTag = null;
            byte[] KDF_OID = null, KDF_Params = null, ES_OID = null, ES_Params = null;
            Tag = new TElASN1ConstrainedTag();
            try
            {
                if (!Tag.LoadFromBuffer(Params, 0, Params == null ? 0 : Params.Length))
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(48, true)) || (Tag.GetField(0) as TElASN1ConstrainedTag).Count != 2 || !(Tag.GetField(0) as TElASN1ConstrainedTag).GetField(0).CheckType(48, true) || !(Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1).CheckType(48, true))
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                SubTag = (Tag.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag;
                // A nonzero result from ProcessAlgorithmIdentifier means the identifier could not
                // be split. It is reported as invalid parameters.
                if (ProcessAlgorithmIdentifier(SubTag, ref KDF_OID, ref KDF_Params) != 0)
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                SubTag = (Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag;
                if (ProcessAlgorithmIdentifier(SubTag, ref ES_OID, ref ES_Params) != 0)
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                // Runs before ProcessESParams. If the PBKDF2 parameters carried a key length, the
                // later call replaces FKeyLength with the value taken from the cipher.
                ProcessKDFParams(KDF_OID, KDF_Params);
                ProcessESParams(ES_OID, ES_Params);
            }
            finally
            {
                FreeAndNil(ref Tag);
                ReleaseArrays(ref KDF_OID, ref KDF_Params, ref ES_OID, ref ES_Params);
            }
        }

        /// <summary>
        /// PBES1 decryption. A 16-byte value is derived from the password; bytes 0–7 become the
        /// cipher key and bytes 8–15 the IV.
        /// </summary>
        private void DecryptPBES1(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
        {
            byte[] DK = null, Key = null, IV = null;
            DeriveKeyKDF1(BytesOfString(Password), 16, ref DK);
            TElSymmetricCryptoFactory SCFactory = new TElSymmetricCryptoFactory();
            TElSymmetricKeyMaterial KM = new TElSymmetricKeyMaterial();
            try
            {
                SetLength(ref Key, 8);
                SetLength(ref IV, 8);
                Move(DK, 0, Key, 0, 8);
                Move(DK, 8, IV, 0, 8);
                // A null result means the factory has no implementation for FAlgorithm; this is
                // reported with the table's block-function ID.
                TElSymmetricCrypto SCrypto = SCFactory.CreateInstance(FAlgorithm);
                if (SCrypto == null)
                {
                    throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(SB_PKCS5_BLOCK_FUNCTIONS[FIndex])}");
                }

                KM.Key = Key;
                KM.IV = IV;
                try
                {
                    SCrypto.KeyMaterial = KM;
                    // OutBuffer is passed by ref to the cipher, but this method takes it by value,
                    // so the caller sees only what is written into the array it supplied.
                    SCrypto.Decrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
                }
                finally
                {
                    FreeAndNil(ref SCrypto);
                }
            }
            finally
            {
                FreeAndNil(ref SCFactory);
                FreeAndNil(ref KM);
                ReleaseArrays(ref DK, ref Key, ref IV);
            }
        }

        /// <summary>
        /// PBES2 decryption. PBKDF2 produces exactly FKeyLength key bytes, and the IV comes from
        /// the parsed or generated FIV rather than from the derived key.
        /// </summary>
        private void DecryptPBES2(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
        {
            byte[] DK = null;
            try
            {
                // 29266 is PBKDF2, the only derivation this path supports.
                if (FKeyDerivationFunction == 29266)
                {
                    DeriveKeyKDF2(BytesOfString(Password), FKeyLength, ref DK);
                }
                else
                {
                    throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(FKeyDerivationFunction)}");
                }

                TElSymmetricCryptoFactory SCFactory = new TElSymmetricCryptoFactory();
                TElSymmetricKeyMaterial KM = new TElSymmetricKeyMaterial();
                try
                {
                    TElSymmetricCrypto SCrypto = SCFactory.CreateInstance(FAlgorithm);
                    if (SCrypto == null)
                    {
                        throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(SB_PKCS5_BLOCK_FUNCTIONS[FIndex])}");
                    }

                    // DK is released in the outer finally once the cipher is done with it.
                    KM.Key = DK;
                    KM.IV = FIV;
                    SCrypto.KeyMaterial = KM;
                    try
                    {
                        SCrypto.Decrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
                    }
                    finally
                    {
                        FreeAndNil(ref SCrypto);
                    }
                }
                finally
                {
                    FreeAndNil(ref KM);
                    FreeAndNil(ref SCFactory);
                }
            }
            finally
            {
                ReleaseArray(ref DK);
            }
        }

        /// <summary>
        /// Mirror of DecryptPBES1 for encryption: the same 8-byte key and 8-byte IV split of a
        /// 16-byte PBES1-derived value.
        /// </summary>
        private void EncryptPBES1(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
        {
            byte[] DK = null, Key = null, IV = null;
            try
            {
                DeriveKeyKDF1(BytesOfString(Password), 16, ref DK);
                TElSymmetricCryptoFactory SCFactory = new TElSymmetricCryptoFactory();
                TElSymmetricKeyMaterial KM = new TElSymmetricKeyMaterial();
                try
                {
                    SetLength(ref Key, 8);
                    SetLength(ref IV, 8);
                    Move(DK, 0, Key, 0, 8);
                    Move(DK, 8, IV, 0, 8);
                    TElSymmetricCrypto SCrypto = SCFactory.CreateInstance(FAlgorithm);
                    if (SCrypto == null)
                    {
                        throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(SB_PKCS5_BLOCK_FUNCTIONS[FIndex])}");
                    }

                    KM.Key = Key;
                    KM.IV = IV;
                    try
                    {
                        SCrypto.KeyMaterial = KM;
                        SCrypto.Encrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
                    }
                    finally
                    {
                        FreeAndNil(ref SCrypto);
                    }
                }
                finally
                {
                    FreeAndNil(ref KM);
                    FreeAndNil(ref SCFactory);
                }
            }
            finally
            {
                ReleaseArray(ref DK);
            }
        }

        /// <summary>
        /// Mirror of DecryptPBES2 for encryption: a PBKDF2 key of FKeyLength bytes and the stored
        /// FIV.
        /// </summary>
        private void EncryptPBES2(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, string Password)
        {
            byte[] DK = null;
            try
            {
                if (FKeyDerivationFunction == 29266)
                {
                    DeriveKeyKDF2(BytesOfString(Password), FKeyLength, ref DK);
                }
                else
                {
                    throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(FKeyDerivationFunction)}");
                }

                TElSymmetricCryptoFactory SCFactory = new TElSymmetricCryptoFactory();
                TElSymmetricKeyMaterial KM = new TElSymmetricKeyMaterial();
                try
                {
                    TElSymmetricCrypto SCrypto = SCFactory.CreateInstance(FAlgorithm);
                    if (SCrypto == null)
                    {
                        throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(SB_PKCS5_BLOCK_FUNCTIONS[FIndex])}");
                    }

                    KM.Key = DK;
                    KM.IV = FIV;
                    SCrypto.KeyMaterial = KM;
                    try
                    {
                        SCrypto.Encrypt(InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
                    }
                    finally
                    {
                        FreeAndNil(ref SCrypto);
                    }
                }
                finally
                {
                    FreeAndNil(ref KM);
                    FreeAndNil(ref SCFactory);
                }
            }
            finally
            {
                ReleaseArray(ref DK);
            }
        }

        /// <summary>
        /// Only the PBKDF2 OID is accepted as the PBES2 key-derivation function. Any other OID is
        /// reported by its dotted text.
        /// </summary>
        private void ProcessKDFParams(byte[] OID, byte[] Params)
        {
            if (CompareContent(SB_OID_PBKDF2, OID))
            {
                ProcessPBKDF2Params(Params);
            }
            else
            {
                throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {OIDToStr(OID)}");
            }
        }

        /// <summary>
        /// Reads PBKDF2 parameters: an OCTET STRING salt, an INTEGER count, then an optional
        /// INTEGER key length and an optional PRF AlgorithmIdentifier. Fields are consumed in order
        /// through the index i.
        /// </summary>
        private void ProcessPBKDF2Params(byte[] Params)
        {
            TElASN1ConstrainedTag Tag = null, SubTag = null;
            int i;
            byte[] Alg = null, AlgParams = null;
            Tag = new TElASN1ConstrainedTag();
            try
            {
                if (!Tag.LoadFromBuffer(Params, 0, Params == null ? 0 : Params.Length))
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(48, true)))
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                SubTag = Tag.GetField(0) as TElASN1ConstrainedTag;
                i = 0;
                // The salt is mandatory and must be the first field.
                if (i >= SubTag.Count || !(SubTag.GetField(i).CheckType(4, false)))
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                FSalt = (SubTag.GetField(i) as TElASN1SimpleTag).Content;
                i++;
                if (i >= SubTag.Count || !(SubTag.GetField(i).CheckType(2, false)))
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }

                FIterationCount = ASN1ReadInteger((SubTag.GetField(i) as TElASN1SimpleTag));
                i++;
                // A key length is read only if the next field is an INTEGER. Otherwise i stays
                // put, so the PRF check below looks at the same field.
                if (i < SubTag.Count && (SubTag.GetField(i).CheckType(2, false)))
                {
                    FKeyLength = ASN1ReadInteger((SubTag.GetField(i) as TElASN1SimpleTag));
                    i++;
                }

                // When a PRF identifier is present, its OID must be HMAC-SHA1. If no fields
                // remain, HMAC-SHA1 is assumed.
                if (i < SubTag.Count && (SubTag.GetField(i).CheckType(48, true)))
                {
                    if (ProcessAlgorithmIdentifier(SubTag.GetField(i), ref Alg, ref AlgParams) != 0)
                    {
                        throw new EElPKCS5InvalidParameterError("Invalid parameters");
                    }

                    if (!CompareContent(Alg, SB_OID_RSA_HMACSHA1))
                    {
                        throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {OIDToStr(Alg)}");
                    }

                    i++;
                }
                else if (i >= SubTag.Count)
                {
                    Alg = (byte[])SB_OID_RSA_HMACSHA1;
                    AlgParams = (byte[])(TBufferTypeConst)"\x05\x00";
                }

                // Whichever branch ran, the PRF is fixed to HMAC-SHA1 with 20-byte output,
                // matching what the checks above allow.
                FPseudoRandomFunction = 29441;
                FPseudoRandomFunctionSize = 20;
                // Any field left unconsumed, for example a non-SEQUENCE after the count, makes the
                // whole structure invalid.
                if (i < SubTag.Count)
                {
                    throw new EElPKCS5InvalidParameterError("Invalid parameters");
                }
            }
            finally
            {
                FreeAndNil(ref Tag);
                ReleaseArrays(ref Alg, ref AlgParams);
            }

            // Set only after parsing completes without an exception, so failed input leaves the
            // previous derivation setting in place.
            FKeyDerivationFunction = 29266;
        }

        /// <summary>
        /// Maps the PBES2 cipher OID to a cipher ID and reads its parameters into the IV and the
        /// key length in bytes.
        /// </summary>
        private void ProcessESParams(byte[] OID, byte[] Params)
        {
            byte[] IV = null;
            int KeyBytes = 0;
            int AlgID = SBConstants.__Global.GetAlgorithmByOID(OID, false);
            // 32767 is the value the OID lookup yields for an OID it does not know, so the cipher
            // is rejected.
            if (AlgID == 32767)
            {
                throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {OIDToStr(OID)}");
            }

            // RC2 parameters carry an effective key size in bits along with the IV. The shift by 3
            // turns them into bytes, so 128 bits become 16.
            if (AlgID == 28676)
            {
                if (!ParseASN1Params(Params, ref IV, ref KeyBytes))
                {
                    // If ParseASN1Params returns false, the method returns here without updating
                    // FKeyLength, FIV, FSymmetricAlgorithm or FAlgorithm.
                    return;
                }

                KeyBytes >>= 3;
            }
            else
            {
                // Every other cipher must have exactly one OCTET STRING holding the IV.
                TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
                try
                {
                    if (!Tag.LoadFromBuffer(Params, 0, Params == null ? 0 : Params.Length))
                    {
                        throw new EElPKCS5UnsupportedError("Invalid parameters");
                    }

                    if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(4, false)))
                    {
                        throw new EElPKCS5UnsupportedError("Invalid parameters");
                    }

                    // The IV is copied so that it stays valid after the tag tree that owns the
                    // content is freed.
                    IV = CloneBuffer((Tag.GetField(0) as TElASN1SimpleTag).Content);
                }
                finally
                {
                    FreeAndNil(ref Tag);
                }

                // Key lengths for the supported non-RC2 ciphers, matching the values the ID
                // constructor assigns: DES 8, 3DES 24, AES 16, 24 or 32.
                if (AlgID == 28674)
                {
                    KeyBytes = 8;
                }
                else if (AlgID == 28675)
                {
                    KeyBytes = 24;
                }
                else if (AlgID == 28677)
                {
                    KeyBytes = 16;
                }
                else if (AlgID == 28678)
                {
                    KeyBytes = 24;
                }
                else if (AlgID == 28679)
                {
                    KeyBytes = 32;
                }
                else
                {
                    throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {OIDToStr(OID)}");
                }
            }

            // The four fields are written only after all checks have passed.
            FKeyLength = KeyBytes;
            FIV = IV;
            FSymmetricAlgorithm = OID;
            FAlgorithm = AlgID;
        }

        /// <summary>
        /// Encodes the parameters for the version chosen by the constructor. It is called once, at
        /// the end of the ID-based constructor.
        /// </summary>
        private byte[] WriteESParams()
        {
            if (FVersion == TSBPKCS5Version.sbP5v1)
            {
                return WriteES1Params();
            }
            else
            {
                return WriteES2Params();
            }
        }

        /// <summary>
        /// Writes the PBES1 parameter SEQUENCE of the salt and the iteration count, the same layout
        /// that ProcessPBES1Params reads.
        /// </summary>
        private byte[] WriteES1Params()
        {
            TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
            TElASN1SimpleTag SubTag;
            int i;
            byte[] Buf = default;
            try
            {
                Tag.TagId = 48;
                SubTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
                SubTag.TagId = 4;
                SubTag.Content = FSalt;
                SubTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
                SubTag.TagId = 2;
                ASN1WriteInteger(SubTag, FIterationCount);
                i = 0;
                // The first SaveToBuffer call with an empty buffer reports the needed size in i;
                // the buffer is then sized and the call repeated to fill it.
                Tag.SaveToBuffer(ref Buf, ref i);
                SetLength(ref Buf, i);
                Tag.SaveToBuffer(ref Buf, ref i);
                SetLength(ref Buf, i);
            }
            finally
            {
                FreeAndNil(ref Tag);
            }

            return Buf;
        }

        /// <summary>
        /// Writes the PBES2 parameters: a PBKDF2 AlgorithmIdentifier whose parameters hold the
        /// salt, the count and an HMAC-SHA1 identifier, then the cipher AlgorithmIdentifier. No key
        /// length is written, so a reader takes it from the cipher.
        /// </summary>
        private byte[] WriteES2Params()
        {
            TElASN1ConstrainedTag Tag, SubTag, AlgTag;
            TElASN1SimpleTag SSubTag;
            byte[] ParamBlob = null;
            int i;
            byte[] PBEBlob = null;
            byte[] Result = default;
            Tag = new TElASN1ConstrainedTag();
            try
            {
                Tag.TagId = 48;
                // Only PBKDF2 can be encoded; any other derivation setting raises an unsupported
                // error.
                if (FKeyDerivationFunction == 29266)
                {
                    SubTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                    TElASN1ConstrainedTag PBKDFTag = new TElASN1ConstrainedTag();
                    try
                    {
                        PBKDFTag.TagId = 48;
                        SSubTag = PBKDFTag.GetField(PBKDFTag.AddField(false)) as TElASN1SimpleTag;
                        SSubTag.TagId = 4;
                        SSubTag.Content = FSalt;
                        SSubTag = PBKDFTag.GetField(PBKDFTag.AddField(false)) as TElASN1SimpleTag;
                        SSubTag.TagId = 2;       /* INTEGER */
                        ASN1WriteInteger(SSubTag, FIterationCount);
                        AlgTag = PBKDFTag.GetField(PBKDFTag.AddField(true)) as TElASN1ConstrainedTag;
                        SaveAlgorithmIdentifier(AlgTag, (byte[])SB_OID_RSA_HMACSHA1, (byte[])(TBufferTypeConst)"", 0, true);
                        i = 0;
                        PBKDFTag.SaveToBuffer(ref PBEBlob, ref i);
                        SetLength(ref PBEBlob, i);
                        PBKDFTag.SaveToBuffer(ref PBEBlob, ref i);
                        SetLength(ref PBEBlob, i);
                    }
                    finally
                    {
                        FreeAndNil(ref PBKDFTag);
                    }

                    SaveAlgorithmIdentifier(SubTag, (byte[])SB_OID_PBKDF2, PBEBlob, 0, true);
                }
                else
                {
                    throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(FKeyDerivationFunction)}");
                }

                SubTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                // RC2 stores the key size in bits, so FKeyLength 16 is written as 128.
                // ProcessESParams divides it back by 8.
                if (FAlgorithm == 28676)
                { // RC2
                    WriteASN1Params(FIV, FKeyLength * 8, ref ParamBlob);
                }
                else
                {
                    // Builds an OCTET STRING by hand: tag byte 4, a one-byte length and the IV.
                    // This form covers the 8- and 16-byte IVs this class generates.
                    ParamBlob = (byte[])((TBufferTypeConst)'\x04' + (char)(short)(FIV == null ? 0 : FIV.Length) + FIV);
                }

                SaveAlgorithmIdentifier(SubTag, FSymmetricAlgorithm, ParamBlob, 0, true);
                i = 0;
                Tag.SaveToBuffer(ref Result, ref i);
                SetLength(ref Result, i);
                Tag.SaveToBuffer(ref Result, ref i);
                SetLength(ref Result, i);
            }
            finally
            {
                FreeAndNil(ref Tag);
                ReleaseArray(ref PBEBlob);
            }

            return Result;
        }

        /// <summary>
        /// Dispatches on FPseudoRandomFunction. Only 29441 (HMAC-SHA1) is implemented.
        /// </summary>
        private byte[] PRF(string Password, byte[] Salt)
        {
            if (FPseudoRandomFunction == 29441)
            {
                return PRFHMACSHA1(Password, Salt);
            }
            else
            {
                throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(FPseudoRandomFunction)}");
            }
        }

        /// <summary>
        /// Computes HMAC-SHA1 with the password bytes as the key and Salt as the message. A new
        /// hash object is built for every call, so PBKDF2 creates one per iteration per block.
        /// </summary>
        private byte[] PRFHMACSHA1(string Password, byte[] Salt)
        {
            TElHashFunction HMACSHA1;
            TElHMACKeyMaterial HMACKeyMaterial1 = new TElHMACKeyMaterial();
            HMACKeyMaterial1.Key = BytesOfString(Password);
            HMACSHA1 = new TElHashFunction(29441, HMACKeyMaterial1);
            HMACSHA1.Update(Salt, 0, Salt == null ? 0 : Salt.Length);
            byte[] Result = HMACSHA1.Finish();
            FreeAndNil(ref HMACSHA1);
            FreeAndNil(ref HMACKeyMaterial1);
            return Result;
        }

        /// <summary>
        /// Stores a copy, so later changes to the caller's array do not affect the salt.
        /// </summary>
        private void SetSalt(byte[] V)
        {
            FSalt = CloneBuffer(V);
        }

        /* constructor */
        public TElPKCS5PBE(byte[] OID, byte[] Params)
        {
            // The OID must be one of the seven supported scheme OIDs; its row drives everything
            // that follows.
            FIndex = FindAlgIndexByOID(OID);
            if (FIndex < 0)
            {
                throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {OIDToStr(OID)}");
            }

            FEncryptionAlgorithm = OID;
            FEncryptionAlgorithmParams = Params;
            /* Determine crypto serice */
            if (SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29249)
            { /* PBES1 */
                ProcessPBES1Params(Params);
                FVersion = TSBPKCS5Version.sbP5v1;
            }
            else if (SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29250)
            {
                ProcessPBES2Params(Params);
                FVersion = TSBPKCS5Version.sbP5v2;
            }
            else
            {
                throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(SB_PKCS5_PBES_FUNCTIONS[FIndex])}");
            }
        }

        /* constructor using algorithm IDs */
        public TElPKCS5PBE(int StreamAlg, int HashAlg, bool UseNewVersion = true)
        {
            // Builds a scheme from scratch. The salt, IV and count are generated here, and the
            // parameters are encoded at the end, so the instance is ready for Encrypt and for
            // writing its AlgorithmIdentifier.
            TElASN1ConstrainedTag Tag;
            if (UseNewVersion)
            { /* PBES2 */
                switch (StreamAlg)
                {
                    case 28674: /* DES */
                        {
                            FKeyLength = 8;
                            FSymmetricAlgorithm = (byte[])SB_OID_DES_CBC;
                            FAlgorithm = 28674; /* DES */
                            break;
                        }

                    case 28675: /* 3DES */
                        {
                            FKeyLength = 24;
                            FSymmetricAlgorithm = (byte[])SB_OID_DES_EDE3_CBC;
                            FAlgorithm = 28675; /* 3DES */
                            break;
                        }

                    case 28676: /* RC2 */
                        {
                            FKeyLength = 16;
                            FSymmetricAlgorithm = (byte[])SB_OID_RC2_CBC;
                            FAlgorithm = 28676; /* RC2 */
                            break;
                        }

                    case 28677: /* AES */
                        {
                            FKeyLength = 16;
                            FSymmetricAlgorithm = (byte[])SB_OID_AES128_CBC;
                            FAlgorithm = 28677; /* AES */
                            break;
                        }

                    case 28678: /* AES */
                        {
                            FKeyLength = 24;
                            FSymmetricAlgorithm = (byte[])SB_OID_AES192_CBC;
                            FAlgorithm = 28678; /* AES */
                            break;
                        }

                    case 28679: /* AES */
                        {
                            FKeyLength = 32;
                            FSymmetricAlgorithm = (byte[])SB_OID_AES256_CBC;
                            FAlgorithm = 28679; /* AES */
                            break;
                        }

                    default:
                        {
                            throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(StreamAlg)}");
                        }
                }

                // Every PBES2 cipher shares table row 6, and the concrete cipher is identified by
                // FSymmetricAlgorithm.
                FIndex = 6;
                FKeyDerivationFunction = 29266; /* PBKDF2 */
                FPseudoRandomFunction = 29441;
                FPseudoRandomFunctionSize = 20;
                FHashFunction = 28929; /* SHA-1 */
                // AES ciphers get a 16-byte IV and DES, 3DES and RC2 get 8 bytes, each filled from
                // the random generator.
                int IVLen = (FAlgorithm == 28677 || FAlgorithm == 28678 || FAlgorithm == 28679) ? 16 : 8;
                SetLength(ref FIV, IVLen);
                SBRndGenerate(FIV, 0, IVLen);
                FVersion = TSBPKCS5Version.sbP5v2;
                Tag = new TElASN1ConstrainedTag();
                try
                {
                    Tag.TagId = 48;
                }
                finally
                {
                    FreeAndNil(ref Tag);
                }
            }
            else
            { /* PBES1 */
                // PBES1 accepts only DES (row 2) and RC2 (row 5); any other cipher ID is rejected.
                switch (StreamAlg)
                {
                    case 28674: /* DES */
                        {
                            FKeyLength = 8;
                            FSymmetricAlgorithm = (byte[])SB_OID_DES_CBC;
                            FAlgorithm = 28674; /* DES */
                            FIndex = 2;
                            break;
                        }

                    case 28676: /* RC2 */
                        {
                            FKeyLength = 16;
                            FSymmetricAlgorithm = (byte[])SB_OID_RC2_CBC;
                            FAlgorithm = 28676; /* RC2 */
                            FIndex = 5;
                            break;
                        }

                    default:
                        {
                            throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(StreamAlg)}");
                        }
                }

                FKeyDerivationFunction = 29265; /* PBKDF1 */
                FHashFunction = 28929; /* SHA-1 */
                FVersion = TSBPKCS5Version.sbP5v1;
            }

            // Runs for both versions, after the branch has chosen FIndex.
            FEncryptionAlgorithm = (byte[])SB_PKCS5_SUPPORTED_OIDs[FIndex];
            // New schemes use 2048 iterations and a fresh random 8-byte salt. 8 bytes is the
            // length PBES1 derivation requires.
            FIterationCount = 2048;
            SetLength(ref FSalt, 8);
            SBRndGenerate(FSalt, 0, 8);
            // The encoding uses the salt, count and IV chosen above, so it must come last.
            FEncryptionAlgorithmParams = WriteESParams();
        }

        /* destructor */
        public override void Destroy()
        {
            // Releases the buffers this instance holds before the base class is destroyed.
            ReleaseArrays(ref FSalt, ref FIV, ref FEncryptionAlgorithm, ref FEncryptionAlgorithmParams, ref FSymmetricAlgorithm);
            base.Destroy();
        }

        /* methods */
        public void Decrypt(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex,
                            ref int OutCount, string Password)
        {
            // The license check runs before both the size query and the decryption.
            CheckLicenseKey();

            // Calling with OutCount 0 is a size query: it reports InCount as the space needed and
            // decrypts nothing.
            if (OutCount == 0)
            {
                OutCount = InCount;
            }
            else if (SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29249)
            { /* PBES1 */
                DecryptPBES1(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
            }
            else if (SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29250)
            { /* PBES2 */
                DecryptPBES2(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
            }
            else
            {
                throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(SB_PKCS5_PBES_FUNCTIONS[FIndex])}");
            }
        }

        /// <summary>
        /// Same protocol as Decrypt: OutCount 0 only asks for the needed output size; any other
        /// value encrypts with the scheme's PBES version.
        /// </summary>
        public void Encrypt(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex,
                            ref int OutCount, string Password)
        {
            CheckLicenseKey();

            if (OutCount == 0)
            {
                // The estimate leaves 32 bytes of room above the input, so a 100-byte input asks
                // for 132 bytes.
                OutCount = InCount + 32;
            }
            else if (SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29249)
            { /* PBES1 */
                EncryptPBES1(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
            }
            else if (SB_PKCS5_PBES_FUNCTIONS[FIndex] == 29250)
            { /* PBES2 */
                EncryptPBES2(InBuffer, InStartIndex, InCount, OutBuffer, OutStartIndex, ref OutCount, Password);
            }
            else
            {
                throw new EElPKCS5UnsupportedError($"Unsupported algorithm: {IntToStr(SB_PKCS5_PBES_FUNCTIONS[FIndex])}");
            }
        }

        /// <summary>
        /// Derives a key of the requested bit length with this instance's settings. The password is
        /// encoded as UTF-8 here, while Encrypt and Decrypt use BytesOfString, so results agree
        /// only where the two encodings match.
        /// </summary>
        public byte[] DeriveKey(string Password, int Bits)
        {
            // Rounds bits up to whole bytes. 128 bits give 16 bytes and 129 bits give 17; 0 bits
            // give 0, since -1 >> 3 is -1.
            int ByteLength = (Bits - 1 >> 3) + 1;
            byte[] Result = default;
            if (FKeyDerivationFunction == 29266)
            {
                DeriveKeyKDF2(StrToUTF8(Password), ByteLength, ref Result);
            }
            else
            {
                // Every derivation setting other than PBKDF2 goes to PBES1 derivation, which needs
                // an 8-byte salt and a digest at least ByteLength bytes long.
                DeriveKeyKDF1(StrToUTF8(Password), ByteLength, ref Result);
            }

            return Result;
        }

        /// <summary>
        /// Checks a scheme ID against the same seven-entry table used for OIDs.
        /// </summary>
        public static bool IsAlgorithmSupported(int Alg)
        {
            int i;
            bool Result = false;
            for (i = 0; i <= 6; i++)
            {
                if (Alg == SB_PKCS5_SUPPORTED_ALGs[i])
                {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// True when the OID matches any of the seven supported scheme OIDs.
        /// </summary>
        public static bool IsAlgorithmSupported(byte[] OID)
        {
            int i;
            bool Result = false;
            for (i = 0; i <= 6; i++)
            {
                if (CompareContent(OID, SB_PKCS5_SUPPORTED_OIDs[i]))
                {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Returns the scheme ID in the same table row as the OID, or 32767 when no row matches.
        /// </summary>
        public static int GetAlgorithmByOID(byte[] OID)
        {
            int i;
            int Result = 32767;
            for (i = 0; i <= 6; i++)
            {
                if (CompareContent(OID, SB_PKCS5_SUPPORTED_OIDs[i]))
                {
                    Result = SB_PKCS5_SUPPORTED_ALGs[i];
                    break;
                }
            }

            return Result;
        }

        /* properties */

        public int Algorithm
        {
            get
            {
                return FAlgorithm;
            }
        }

        public TSBPKCS5Version Version
        {
            get
            {
                return FVersion;
            }
        }

        /// <summary>
        /// The whole scheme's OID, either parsed or taken from the table row.
        /// </summary>
        public byte[] EncryptionAlgorithmOID
        {
            get
            {
                return FEncryptionAlgorithm;
            }
        }

        /// <summary>
        /// The DER parameters, either as passed to the OID constructor or as encoded by the ID
        /// constructor. Setting Salt or IterationCount afterwards does not rebuild them.
        /// </summary>
        public byte[] EncryptionAlgorithmParams
        {
            get
            {
                return FEncryptionAlgorithmParams;
            }
        }

        /// <summary>
        /// The setter copies the value through SetSalt. Its length is checked only when PBES1
        /// derivation runs.
        /// </summary>
        public byte[] Salt
        {
            get
            {
                return FSalt;
            }

            set
            {
                SetSalt(value);
            }
        }

        /// <summary>
        /// No check is made here. PBES1 derivation rejects counts of zero or below; in PBKDF2 such
        /// a count leaves each block all zero.
        /// </summary>
        public int IterationCount
        {
            get
            {
                return FIterationCount;
            }

            set
            {
                FIterationCount = value;
            }
        }

        /* auxiliary */

        private byte[] li(int Value)
        {
            // Encodes Value as a 4-byte big-endian integer, as PBKDF2 needs for the block index. 1
            // becomes 00 00 00 01 and 258 becomes 00 00 01 02.
            byte[] Result = default;

            SetLength(ref Result, 4);
            Result[0] = (byte)(Value >> 24);
            Result[1] = (byte)(Value >> 16 & 0xff);
            Result[2] = (byte)(Value >> 8 & 0xff);
            Result[3] = (byte)(Value & 0xff);
            return Result;
        }
    }
}
