/*
 * Provides GOST R 34.10-2001 elliptic-curve signing and verification, plus a key-transport scheme
 * that wraps or unwraps a 32-byte content key, on top of the built-in public-key base class. Each
 * operation follows an Init, Update, Final sequence. Update calls add input to the shared FSpool
 * buffer, or feed FHashFunction when FInputIsHash is false. Final reads the curve and key
 * properties from FKeyMaterial and does the work. Encryption and decryption both derive a
 * key-encryption key from the private scalar, the 8-byte UKM and the 64-byte ephemeral public key,
 * and pass it to the SBGOST2814789 CryptoPro wrap routines; the 4-byte MAC travels separately
 * through CEKMAC.
 */
using System;
using System.Runtime.InteropServices;

namespace SBCryptoProvBuiltInPKI
{
    using SBCryptoProv;
    using SBCryptoProvBuiltIn;
    using SBCryptoProvBuiltInHash;

    /// Implements GOST 34.10-2001 signing and key derivation functions.
    public class TElBuiltInGOST2001PublicKeyCrypto : TElBuiltInPublicKeyCrypto
    {
        /// <summary>
        /// Default value of FHashAlgorithm, and the hash that DeriveKEK always uses, whatever
        /// HashAlgorithm is set to.
        /// </summary>
        private const int GostR3411_1994Algorithm = 28940;
        private const int GostR3410_2001Algorithm = 29706;
        /// <summary>
        /// Return codes of VerifyFinal; a bad signature is reported through the value, not by an
        /// exception.
        /// </summary>
        private const int SigResultValid = 0;
        private const int SigResultInvalidSignature = 1;

        /// <summary>
        /// Accumulates Update input for the current operation and is emptied by every Init. For
        /// signing and verifying it holds the caller's digest when FInputIsHash is true; for
        /// encryption and decryption it holds the 32-byte key or the 32-byte wrapped key.
        /// </summary>
        private byte[] FSpool;
        /// <summary>
        /// Exists only between SignInit or VerifyInit and the matching Final, and only when the
        /// input is not a precomputed hash; Final frees it and sets it to null.
        /// </summary>
        private TElBuiltInHashFunction FHashFunction;
        /// <summary>
        /// Signature handed to VerifyInit; VerifyFinal accepts only 64 bytes, laid out as s
        /// followed by r.
        /// </summary>
        private byte[] FSignature;
        private int FHashAlgorithm;
        /// <summary>
        /// DeriveKEK requires exactly 8 bytes; EncryptFinal fills in 8 random bytes when it is null
        /// or empty.
        /// </summary>
        private byte[] FUKM;
        /// <summary>
        /// DeriveKEK requires exactly 64 bytes: the X coordinate in bytes 0..31 and Y in bytes
        /// 32..63, each in reversed byte order relative to what DeriveKey receives.
        /// </summary>
        private byte[] FEphemeralKey;
        /// <summary>
        /// The 4-byte MAC that EncryptFinal produces and DecryptFinal requires.
        /// </summary>
        private byte[] FCEKMAC;

        /// <summary>
        /// Encryption here means wrapping a 32-byte key under a derived key-encryption key, not
        /// encrypting arbitrary data.
        /// </summary>
        protected override bool GetSupportsEncryption()
        {
            return true;
        }

        protected override bool GetSupportsSigning()
        {
            return true;
        }

        /// <summary>
        /// Only GOST 34.10-2001 keys are accepted, which lets SignInit and VerifyInit cast
        /// FKeyMaterial to that type to read FDigestParamSet.
        /// </summary>
        protected override void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            if (!(Material is TElBuiltInGOST34102001CryptoKey))
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            FKeyMaterial = Material;
        }

        /// <summary>
        /// The static query helpers delegate to the MetaClass singleton, so their answers match the
        /// checks the constructors make.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
        }

        protected internal static string GetName()
        {
            return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance.GetName();
        }

        protected internal static string GetDescription()
        {
            return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance.GetDescription();
        }

        protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
        {
            base.WriteToOutput(Buffer, Index, Size);
        }

        /// <summary>
        /// After a reset, Sign and Verify input is taken as a precomputed digest and the hash is
        /// set back to the default. A caller that wants the data hashed must clear FInputIsHash
        /// after Reset and before SignInit or VerifyInit.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            FInputIsHash = true;
            FHashAlgorithm = GostR3411_1994Algorithm;
        }

        /// <summary>
        /// Computes the key-encryption key: it loads the curve and private scalar from the key
        /// material and has DeriveKey combine them with the UKM and the ephemeral point. The
        /// resulting shared point is hashed with GOST R 34.11-94 using the key's digest parameter
        /// set. Both EncryptFinal and DecryptFinal call it, so the two sides get the same KEK only
        /// with the same UKM and the same peer point.
        /// </summary>
        protected byte[] DeriveKEK()
        {
            TElBuiltInHashFunction hashFunction;
            int fieldType, sharedXSize, sharedYSize;
            byte[] curveA = null;
            byte[] curveB = null;
            byte[] primeP = null;
            byte[] orderN = null;
            byte[] baseX = null;
            byte[] baseY = null;
            byte[] privateD = null;
            byte[] kek = null;
            byte[] ukm = null;
            byte[] ephemeralX = null;
            byte[] ephemeralY = null;
            byte[] sharedX = null;
            byte[] sharedY = null;

            int ukmLength = FUKM != null ? FUKM.Length : 0;
            int ephemeralKeyLength = FEphemeralKey != null ? FEphemeralKey.Length : 0;
            // A null UKM or ephemeral key counts as length 0 and is rejected here, before any key
            // property is read.
            if ((ukmLength != 8) || (ephemeralKeyLength != 64))
            {
                throw new EElBuiltInCryptoProviderError("Invalid property value");
            }
            try
            {
                SBUtils.__Global.SetLength(ref ephemeralX, 32);
                SBUtils.__Global.SetLength(ref ephemeralY, 32);
                SBUtils.__Global.Move(FEphemeralKey, 0, ephemeralX, 0, 32);
                SBUtils.__Global.Move(FEphemeralKey, 32, ephemeralY, 0, 32);
                // Each coordinate and the UKM are byte-reversed, so the stored byte order is the
                // reverse of the order DeriveKey takes.
                ephemeralX = SBUtils.__Global.ChangeByteOrder(ephemeralX);
                ephemeralY = SBUtils.__Global.ChangeByteOrder(ephemeralY);
                ukm = SBUtils.__Global.ChangeByteOrder(FUKM);
                orderN = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
                primeP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
                privateD = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
                curveA = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
                curveB = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
                baseX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
                baseY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
                // The field type is read from an integer property stored in a buffer, starting at
                // offset 0.
                fieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
                // Both output buffers are sized to the length of the group order; for example, a
                // 32-byte order gives two 32-byte buffers. DeriveKey reports the sizes it actually
                // wrote through the ref parameters.
                sharedXSize = orderN != null ? orderN.Length : 0;
                sharedYSize = orderN != null ? orderN.Length : 0;
                SBUtils.__Global.SetLength(ref sharedX, sharedXSize);
                SBUtils.__Global.SetLength(ref sharedY, sharedYSize);
                if (!SBGOST341001.__Global.DeriveKey(ukm, privateD, ephemeralX, ephemeralY, curveA, curveB, baseX, baseY, orderN, primeP, fieldType, ref sharedX, ref sharedXSize, ref sharedY, ref sharedYSize))
                {
                    throw new EElBuiltInCryptoProviderError("KEK derivation failed");
                }
                // Trims each coordinate to the size DeriveKey reported, so the concatenation below
                // has no stray trailing bytes.
                SBUtils.__Global.SetLength(ref sharedX, sharedXSize);
                SBUtils.__Global.SetLength(ref sharedY, sharedYSize);
                // Builds one buffer holding Y then X, then reverses it as a whole. With 32-byte
                // coordinates, Y fills bytes 0..31 and X fills bytes 32..63; after the reversal
                // the buffer is reversed X followed by reversed Y, and that is what gets hashed.
                SBUtils.__Global.SetLength(ref sharedY, sharedXSize + sharedYSize);
                SBUtils.__Global.Move(sharedX, 0, sharedY, sharedYSize, sharedXSize);
                sharedY = SBUtils.__Global.ChangeByteOrder(sharedY);
                hashFunction = new TElBuiltInHashFunction(GostR3411_1994Algorithm, (TElCPParameters)null, (TElCustomCryptoKey)null);
                try
                {
                    // The hash uses the digest parameter set stored on the key, so both parties
                    // must hold keys with the same parameter set to get the same KEK.
                    hashFunction.SetHashFunctionProp(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null));
                    hashFunction.Update(sharedY, 0, sharedY != null ? sharedY.Length : 0);
                    kek = hashFunction.Finish();
                }
                finally
                {
                    // FreeAndNil takes an object by ref, so the field or local is routed through
                    // an object temporary and assigned back, leaving it null.
                    object hashObject = hashFunction;
                    SBUtils.__Global.FreeAndNil(ref hashObject);
                    hashFunction = (TElBuiltInHashFunction)hashObject;
                }
                return kek;
            }
            finally
            {
                // Every temporary is released in the finally block, whether derivation succeeded
                // or threw.
                SBUtils.__Global.ReleaseBuffer(ref curveA);
                SBUtils.__Global.ReleaseBuffer(ref curveB);
                SBUtils.__Global.ReleaseBuffer(ref primeP);
                SBUtils.__Global.ReleaseBuffer(ref orderN);
                SBUtils.__Global.ReleaseBuffer(ref baseX);
                SBUtils.__Global.ReleaseBuffer(ref baseY);
                SBUtils.__Global.ReleaseBuffer(ref privateD);
                SBUtils.__Global.ReleaseBuffer(ref kek);
                SBUtils.__Global.ReleaseArray(ref ukm);
                SBUtils.__Global.ReleaseArray(ref ephemeralX);
                SBUtils.__Global.ReleaseArray(ref ephemeralY);
                SBUtils.__Global.ReleaseArray(ref sharedX);
                SBUtils.__Global.ReleaseArray(ref sharedY);
            }
        }

        /// <summary>
        /// Used by the UKM, CEKMAC and EphemeralKey property setters.
        /// </summary>
        protected void SetUKM(byte[] V)
        {
            FUKM = SBUtils.__Global.CloneArray(V);
        }

        protected void SetCEKMAC(byte[] V)
        {
            FCEKMAC = SBUtils.__Global.CloneArray(V);
        }

        protected void SetEphemeralKey(byte[] V)
        {
            FEphemeralKey = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// Rejects any OID that the MetaClass does not support, then sets the default hash
        /// algorithm.
        /// </summary>
        public TElBuiltInGOST2001PublicKeyCrypto(byte[] OID)
        {
            if (!(GetMetaClass() as TElBuiltInGOST2001PublicKeyCrypto.MetaClass).IsAlgorithmSupported(OID))
            {
                throw new EElBuiltInCryptoProviderError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID)
                    ));
            }
            FHashAlgorithm = GostR3411_1994Algorithm;
        }

        public TElBuiltInGOST2001PublicKeyCrypto(int Alg)
        {
            if (!(GetMetaClass() as TElBuiltInGOST2001PublicKeyCrypto.MetaClass).IsAlgorithmSupported(Alg))
            {
                throw new EElBuiltInCryptoProviderError(string.Format("Unsupported algorithm ({0})", Alg));
            }
            FHashAlgorithm = GostR3411_1994Algorithm;
        }

        /// <summary>
        /// The parameterless constructor passes GostR3410_2001Algorithm, the only integer id the
        /// MetaClass accepts.
        /// </summary>
        public TElBuiltInGOST2001PublicKeyCrypto() : this(GostR3410_2001Algorithm)
        {
        }

        /// <summary>
        /// Releases the spool, the stored signature and any hash function left over from an Init
        /// without a matching Final, then lets the base class clean up.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FSpool);
            SBUtils.__Global.ReleaseArray(ref FSignature);
            if (FHashFunction != null)
            {
                object hashObject = FHashFunction;
                SBUtils.__Global.FreeAndNil(ref hashObject);
                FHashFunction = (TElBuiltInHashFunction)hashObject;
            }
            base.Destroy();
        }

        /// <summary>
        /// A secret key is required even for wrapping, because DeriveKEK uses the private scalar D.
        /// </summary>
        public override void EncryptInit()
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            if (!FKeyMaterial.IsSecret)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
        }

        /// <summary>
        /// Appends to the spool. For example, two Updates of 16 bytes each leave 32 bytes, which is
        /// the only length EncryptFinal accepts.
        /// </summary>
        public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
        {
            int spoolLength = FSpool != null ? FSpool.Length : 0;
            SBUtils.__Global.SetLength(ref FSpool, spoolLength + Size);
            SBUtils.__Global.Move(Buffer, Index, FSpool, spoolLength, Size);
        }

        public override void EncryptFinal()
        {
            byte[] kek = null;
            byte[] wrappedKey = null;
            byte[] mac = null;
            int spoolLength = FSpool != null ? FSpool.Length : 0;
            // The content key must be exactly 32 bytes; any other total from the Update calls
            // throws before a KEK is derived.
            if (spoolLength != 32)
            {
                throw new EElBuiltInCryptoProviderError("Invalid property value");
            }
            try
            {
                int ukmLength = FUKM != null ? FUKM.Length : 0;
                // An empty UKM is replaced with 8 random bytes. The caller must read UKM
                // afterwards so the receiver can derive the same KEK. A non-empty UKM of the wrong
                // length is left in place and is rejected inside DeriveKEK.
                if (ukmLength == 0)
                {
                    SBUtils.__Global.SetLength(ref FUKM, 8);
                    SBRandom.__Global.SBRndGenerate(ref FUKM, 8);
                }
                kek = DeriveKEK();
                // These sizes are the buffer capacities passed to KeyWrapCryptoPro, which reports
                // through them the sizes it actually wrote.
                int wrappedKeySize = 32;
                int macSize = 4;
                SBUtils.__Global.SetLength(ref wrappedKey, wrappedKeySize);
                SBUtils.__Global.SetLength(ref mac, macSize);
                if (!SBGOST2814789.__Global.KeyWrapCryptoPro(FUKM, FSpool, kek, ref wrappedKey, ref wrappedKeySize, ref mac
                    , ref macSize))
                {
                    throw new EElBuiltInCryptoProviderError("Encryption failed");
                }
                // The MAC is not part of the output; the caller reads it from CEKMAC and must pass
                // it to the receiver together with the wrapped key.
                FCEKMAC = mac;
                WriteToOutput(wrappedKey, 0, wrappedKeySize);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref kek);
                SBUtils.__Global.ReleaseArray(ref wrappedKey);
                SBUtils.__Global.ReleaseArray(ref mac);
            }
        }

        /// <summary>
        /// Unwrapping needs a secret key, since the KEK is derived from the private scalar.
        /// </summary>
        public override void DecryptInit()
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            if (!FKeyMaterial.IsSecret)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
        }

        public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
        {
            int spoolLength = FSpool != null ? FSpool.Length : 0;
            SBUtils.__Global.SetLength(ref FSpool, spoolLength + Size);
            SBUtils.__Global.Move(Buffer, Index, FSpool, spoolLength, Size);
        }

        public override void DecryptFinal()
        {
            byte[] kek = null;
            byte[] unwrappedKey = null;
            int macLength = FCEKMAC != null ? FCEKMAC.Length : 0;
            int spoolLength = FSpool != null ? FSpool.Length : 0;
            int unwrappedKeySize;
            // The MAC must be set to 4 bytes and exactly 32 wrapped bytes must have arrived; the
            // UKM and ephemeral key lengths are checked afterwards, inside DeriveKEK.
            if ((macLength != 4) || (spoolLength != 32))
            {
                throw new EElBuiltInCryptoProviderError("Invalid property value");
            }
            try
            {
                kek = DeriveKEK();
                SBUtils.__Global.SetLength(ref unwrappedKey, 32);
                unwrappedKeySize = 32;
                // Unwrapping checks the data against FCEKMAC; a failed check or a wrong KEK makes
                // KeyUnwrapCryptoPro return false, which is turned into an exception.
                if (!SBGOST2814789.__Global.KeyUnwrapCryptoPro(FUKM, FSpool, kek, FCEKMAC, ref unwrappedKey, ref unwrappedKeySize
                ))
                {
                    throw new EElBuiltInCryptoProviderError("Decryption failed");
                }
                WriteToOutput(unwrappedKey, 0, unwrappedKeySize);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref kek);
                SBUtils.__Global.ReleaseArray(ref unwrappedKey);
            }
        }

        /// <summary>
        /// Signing requires a secret key. FInputIsHash is read here, so it decides whether Updates
        /// are buffered as a digest or fed to a new hash function for the rest of the operation.
        /// </summary>
        public override void SignInit(bool Detached)
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            if (!FKeyMaterial.IsSecret)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
            if (!FInputIsHash)
            {
                TElCPParameters parameters = new TElCPParameters();
                try
                {
                    // The hash uses the key's digest parameter set. The parameter object is freed
                    // right after the hash function is built, so the function must take what it
                    // needs when it is constructed.
                    parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, (FKeyMaterial
                        as TElBuiltInGOST34102001CryptoKey).FDigestParamSet, 0);
                    FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, parameters, (TElCustomCryptoKey)null);
                }
                finally
                {
                    object parametersObject = parameters;
                    SBUtils.__Global.FreeAndNil(ref parametersObject);
                    parameters = (TElCPParameters)parametersObject;
                }
            }
        }

        /// <summary>
        /// FInputIsHash must not change between SignInit and the Updates; if it is cleared after
        /// Init, FHashFunction is still null here.
        /// </summary>
        public override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
            if (FInputIsHash)
            {
                int spoolLength = FSpool != null ? FSpool.Length : 0;
                SBUtils.__Global.SetLength(ref FSpool, spoolLength + Size);
                SBUtils.__Global.Move(Buffer, Index, FSpool, spoolLength, Size);
            }
            else
            {
                FHashFunction.Update(Buffer, Index, Size);
            }
        }

        /// <summary>
        /// Produces the 64-byte signature the first time it is called, then copies it out. The
        /// FFinished guard lets a caller first pass a null Buffer to learn the size and then call
        /// again with a buffer, without signing twice.
        /// </summary>
        public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            byte[] digest = null;
            int fieldType, signatureSize, rSize, sSize;
            byte[] signature = null;
            byte[] curveA = null;
            byte[] curveB = null;
            byte[] primeP = null;
            byte[] orderN = null;
            byte[] baseX = null;
            byte[] baseY = null;
            byte[] privateD = null;
            byte[] sigR = null;
            byte[] sigS = null;
            try
            {
                if (!FFinished)
                {
                    if (FInputIsHash)
                    {
                        // A precomputed digest is used exactly as spooled; its length is not
                        // checked here.
                        int spoolLength = FSpool != null ? FSpool.Length : 0;
                        SBUtils.__Global.SetLength(ref digest, spoolLength);
                        SBUtils.__Global.Move(FSpool, 0, digest, 0, digest != null ? digest.Length : 0);
                    }
                    else
                    {
                        // Finishing the hash also frees it, so FHashFunction is null once this
                        // branch has run.
                        digest = FHashFunction.Finish();
                        object hashObject = FHashFunction;
                        SBUtils.__Global.FreeAndNil(ref hashObject);
                        FHashFunction = (TElBuiltInHashFunction)hashObject;
                    }
                    // The digest is byte-reversed before signing; VerifyFinal reverses it the same
                    // way, so both sides agree.
                    digest = SBUtils.__Global.ChangeByteOrder(digest);
                    orderN = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
                    primeP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
                    privateD = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
                    curveA = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
                    curveB = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
                    baseX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
                    baseY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
                    fieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
                    // Any missing or empty curve or key property stops signing with an exception
                    // before Sign is called.
                    if ((orderN == null || orderN.Length == 0) ||
                        (privateD == null || privateD.Length == 0) ||
                        (curveA == null || curveA.Length == 0) ||
                        (curveB == null || curveB.Length == 0) ||
                        (baseX == null || baseX.Length == 0) ||
                        (baseY == null || baseY.Length == 0) ||
                        (primeP == null || primeP.Length == 0))
                    {
                        throw new EElBuiltInCryptoProviderError("Bad key material");
                    }
                    // The first Sign call passes zero sizes to learn the sizes of r and s; only
                    // those sizes are checked, not its return value. The buffers are then
                    // allocated and a second call produces the values.
                    rSize = 0;
                    sSize = 0;
                    SBGOST341001.__Global.Sign(digest, privateD, curveA, curveB, baseX, baseY, orderN, primeP, fieldType, ref sigR, ref rSize, ref sigS, ref sSize
                    );
                    if ((rSize == 0) || (sSize == 0))
                    {
                        throw new EElBuiltInCryptoProviderError("Signing failed");
                    }
                    SBUtils.__Global.SetLength(ref sigR, rSize);
                    SBUtils.__Global.SetLength(ref sigS, sSize);
                    if (!SBGOST341001.__Global.Sign(digest, privateD, curveA, curveB, baseX, baseY, orderN, primeP, fieldType, ref sigR, ref rSize, ref sigS, ref sSize
                    ))
                    {
                        throw new EElBuiltInCryptoProviderError("Signing failed");
                    }
                    if ((rSize == 0) || (sSize == 0))
                    {
                        throw new EElBuiltInCryptoProviderError("Signing failed");
                    }
                    // The signature is always 64 bytes: s right-aligned in bytes 0..31 and r
                    // right-aligned in bytes 32..63, zero-padded on the left.
                    signatureSize = 64;
                    SBUtils.__Global.SetLength(ref signature, signatureSize);
                    SBUtils.__Global.FillChar(signature, 0, 64, 0);
                    // For example, if sSize is 31, s is copied to offset 1 and byte 0 stays zero;
                    // the same holds for r in the upper half.
                    SBUtils.__Global.Move(sigS, 0, signature, 32 - sSize, sSize);
                    SBUtils.__Global.Move(sigR, 0, signature, 64 - rSize, rSize);
                    WriteToOutput(signature, 0, signatureSize);
                    FFinished = true;
                }
                // When output goes to a stream, WriteToOutput has already delivered the signature
                // and nothing is copied here.
                if (!FOutputIsStream)
                {
                    // A null Buffer is a size query: Size is set to the length of the collected
                    // output and nothing is copied.
                    if (Buffer == null)
                    {
                        Size = FOutput != null ? FOutput.Length : 0;
                    }
                    else
                    {
                        int outputLength = FOutput != null ? FOutput.Length : 0;
                        // On entry Size is the buffer's capacity from StartIndex; on success it
                        // becomes the number of bytes copied, and a smaller capacity throws.
                        if (Size >= outputLength)
                        {
                            Size = outputLength;
                            SBUtils.__Global.Move(FOutput, 0, Buffer, StartIndex, Size);
                        }
                        else
                        {
                            throw new EElBuiltInCryptoProviderError("Buffer too small");
                        }
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseBuffer(ref digest);
                SBUtils.__Global.ReleaseArray(ref signature);
                SBUtils.__Global.ReleaseBuffer(ref curveA);
                SBUtils.__Global.ReleaseBuffer(ref curveB);
                SBUtils.__Global.ReleaseBuffer(ref primeP);
                SBUtils.__Global.ReleaseBuffer(ref orderN);
                SBUtils.__Global.ReleaseBuffer(ref baseX);
                SBUtils.__Global.ReleaseBuffer(ref baseY);
                SBUtils.__Global.ReleaseBuffer(ref privateD);
                SBUtils.__Global.ReleaseArray(ref sigR);
                SBUtils.__Global.ReleaseArray(ref sigS);
            }
        }

        /// <summary>
        /// Verification needs only the public part of the key. The signature is stored now and
        /// checked in VerifyFinal, and the hashing choice is made as in SignInit.
        /// </summary>
        public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            if (!FKeyMaterial.IsPublic)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
            // The signature length is not checked here; VerifyFinal reports any length other than
            // 64 as an invalid signature.
            SBUtils.__Global.SetLength(ref FSignature, SigSize);
            SBUtils.__Global.Move(Signature, Index, FSignature, 0, SigSize);
            if (!FInputIsHash)
            {
                TElCPParameters parameters = new TElCPParameters();
                try
                {
                    parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, (FKeyMaterial
                        as TElBuiltInGOST34102001CryptoKey).FDigestParamSet, 0);
                    FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, parameters, (TElCustomCryptoKey)null);
                }
                finally
                {
                    object parametersObject = parameters;
                    SBUtils.__Global.FreeAndNil(ref parametersObject);
                    parameters = (TElCPParameters)parametersObject;
                }
            }
        }

        /// <summary>
        /// As in SignUpdate, FInputIsHash must keep the value it had at VerifyInit.
        /// </summary>
        public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
            if (FInputIsHash)
            {
                int spoolLength = FSpool != null ? FSpool.Length : 0;
                SBUtils.__Global.SetLength(ref FSpool, spoolLength + Size);
                SBUtils.__Global.Move(Buffer, Index, FSpool, spoolLength, Size);
            }
            else
            {
                FHashFunction.Update(Buffer, Index, Size);
            }
        }

        /// <summary>
        /// Returns SigResultValid or SigResultInvalidSignature. A signature of the wrong length
        /// gives the invalid result; missing key properties throw instead.
        /// </summary>
        public override int VerifyFinal()
        {
            byte[] sigR = null;
            byte[] sigS = null;
            int rSize, sSize, fieldType;
            byte[] digest = null;
            byte[] orderN = null;
            byte[] publicQX = null;
            byte[] publicQY = null;
            byte[] curveA = null;
            byte[] curveB = null;
            byte[] primeP = null;
            byte[] baseX = null;
            byte[] baseY = null;
            int result;
            try
            {
                // The hash is finished and freed before the signature length is checked, so it is
                // released even on the early return below.
                if (!FInputIsHash)
                {
                    digest = FHashFunction.Finish();
                    object hashObject = FHashFunction;
                    SBUtils.__Global.FreeAndNil(ref hashObject);
                    FHashFunction = (TElBuiltInHashFunction)hashObject;
                }
                else
                {
                    int spoolLength = FSpool != null ? FSpool.Length : 0;
                    SBUtils.__Global.SetLength(ref digest, spoolLength);
                    SBUtils.__Global.Move(FSpool, 0, digest, 0, FSpool != null ? FSpool.Length : 0);
                }
                int signatureLength = FSignature != null ? FSignature.Length : 0;
                // The early return still runs the finally block, so the temporaries are released.
                if (signatureLength != 64)
                {
                    return SigResultInvalidSignature;
                }
                digest = SBUtils.__Global.ChangeByteOrder(digest);
                rSize = 32;
                sSize = 32;
                SBUtils.__Global.SetLength(ref sigR, rSize);
                SBUtils.__Global.SetLength(ref sigS, sSize);
                // Splits the signature into s (bytes 0..31) and r (bytes 32..63), matching the
                // layout that SignFinal writes.
                SBUtils.__Global.Move(FSignature, 0, sigS, 0, 32);
                SBUtils.__Global.Move(FSignature, 32, sigR, 0, 32);
                orderN = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
                primeP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
                curveA = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
                curveB = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
                baseX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
                baseY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
                publicQX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
                publicQY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
                fieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
                // Missing public point or curve data throws rather than returning
                // SigResultInvalidSignature, so callers can tell a bad key from a bad signature.
                if ((publicQX == null || publicQX.Length == 0) ||
                    (publicQY == null || publicQY.Length == 0) ||
                    (orderN == null || orderN.Length == 0) ||
                    (curveA == null || curveA.Length == 0) ||
                    (curveB == null || curveB.Length == 0) ||
                    (baseX == null || baseX.Length == 0) ||
                    (baseY == null || baseY.Length == 0) ||
                    (primeP == null || primeP.Length == 0))
                {
                    throw new EElBuiltInCryptoProviderError("Bad key material");
                }
                if (SBGOST341001.__Global.Verify(digest, publicQX, publicQY, sigR, sigS, curveA, curveB, baseX, baseY, orderN, primeP, fieldType))
                {
                    result = SigResultValid;
                }
                else
                {
                    result = SigResultInvalidSignature;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref sigR);
                SBUtils.__Global.ReleaseArray(ref sigS);
                SBUtils.__Global.ReleaseBuffer(ref digest);
                SBUtils.__Global.ReleaseBuffer(ref orderN);
                SBUtils.__Global.ReleaseBuffer(ref publicQX);
                SBUtils.__Global.ReleaseBuffer(ref publicQY);
                SBUtils.__Global.ReleaseBuffer(ref curveA);
                SBUtils.__Global.ReleaseBuffer(ref curveB);
                SBUtils.__Global.ReleaseBuffer(ref primeP);
                SBUtils.__Global.ReleaseBuffer(ref baseX);
                SBUtils.__Global.ReleaseBuffer(ref baseY);
            }
            return result;
        }

        /// <summary>
        /// Gives fixed sizes: 0 for verify, 64 for a detached signature and 32 for wrapping or
        /// unwrapping a key. Any other operation, such as a non-detached signature, throws.
        /// </summary>
        public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
        {
            if (!(KeyMaterial is TElBuiltInGOST34102001CryptoKey))
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }
            long outputSize;
            if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify)
            {
                outputSize = 0;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.pkoSignDetached)
            {
                outputSize = 64;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt)
            {
                outputSize = 32;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt)
            {
                outputSize = 32;
            }
            else
            {
                throw new EElBuiltInCryptoProviderError("Unsupported operation");
            }
            return outputSize;
        }

        /// <summary>
        /// Read by SignInit and VerifyInit only when FInputIsHash is false; Reset sets it back to
        /// GostR3411_1994Algorithm, and DeriveKEK never uses it.
        /// </summary>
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

        /// <summary>
        /// The getter returns the stored array itself, so after EncryptFinal it exposes any random
        /// UKM that was generated.
        /// </summary>
        public byte[] UKM
        {
            get
            {
                return FUKM;
            }
            set
            {
                SetUKM(value);
            }
        }

        /// <summary>
        /// After EncryptFinal this holds the 4-byte MAC; before DecryptFinal it must be set to the
        /// sender's MAC.
        /// </summary>
        public byte[] CEKMAC
        {
            get
            {
                return FCEKMAC;
            }
            set
            {
                SetCEKMAC(value);
            }
        }

        /// <summary>
        /// Must be set to the 64-byte peer point before EncryptFinal or DecryptFinal, since
        /// DeriveKEK reads it.
        /// </summary>
        public byte[] EphemeralKey
        {
            get
            {
                return FEphemeralKey;
            }
            set
            {
                SetEphemeralKey(value);
            }
        }

        public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance;
        }

        /// <summary>
        /// Describes the class: the algorithms it supports, its name and its factory methods,
        /// through one shared instance.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
        {
            /// <summary>
            /// The single shared instance that GetMetaClass and the static helpers return.
            /// </summary>
            internal static readonly MetaClass fInstance = new MetaClass();

            public static MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public override Type ActualType
            {
                get
                {
                    return typeof(TElBuiltInGOST2001PublicKeyCrypto);
                }
            }

            /// <summary>
            /// The integer id GostR3410_2001Algorithm is the only one accepted.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(int Alg)
            {
                return Alg == GostR3410_2001Algorithm;
            }

            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                return false;
            }

            protected internal override string GetName()
            {
                return "GOST3410_2001";
            }

            protected internal override string GetDescription()
            {
                return "Implements GOST 34.10-2001 signing and key derivation functions";
            }

            /// <summary>
            /// Factory methods that forward to the matching constructors, so each runs the same
            /// algorithm check.
            /// </summary>
            public override object @new(byte[] OID)
            {
                return new TElBuiltInGOST2001PublicKeyCrypto(OID);
            }

            public override object @new(int Alg)
            {
                return new TElBuiltInGOST2001PublicKeyCrypto(Alg);
            }

            public override object @new()
            {
                return new TElBuiltInGOST2001PublicKeyCrypto();
            }
        }
    }
}
