/*
 * Two public-key engines for the built-in provider: an elliptic-curve Diffie-Hellman exchange
 * (ECDH) and GOST 34.10-94 signing and verification. Each class is created and described through
 * its nested MetaClass singleton, and its static helpers forward to that singleton. Callers must
 * set key material first, then call Init, any number of Update calls, and then Final. Update calls
 * collect bytes in FSpool, and the GOST engine can instead feed them to a hash function created at
 * Init. Each Final step reads big-integer key properties from the key, runs the curve or GOST
 * math, and sends the result through WriteToOutput.
 */
using System;
using System.Runtime.InteropServices;
using SBMath;
using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBStrUtils;
using SBGOST341094;
using SBCryptoProvBuiltInHash;
using SBHMAC;
using SBECMath;
using SBCryptoProvUtils;
using SBECCommon;
using static SBUtils.__Global;
using static SBMath.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
using static SBECCommon.__Global;
using static SBECMath.__Global;
using static SBStrUtils.__Global;

namespace SBCryptoProvBuiltInPKI
{
#pragma warning disable 1591

    /// <summary>
    /// ECDH engine that supports encryption but not signing. EncryptFinal outputs the key's public
    /// point Q. DecryptFinal multiplies the spooled peer point by the private scalar and outputs
    /// the X coordinate as a big-endian value with the field's byte length.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElBuiltInECDHPublicKeyCrypto : TElBuiltInPublicKeyCrypto
    {
        /// <summary>
        /// Collects the bytes passed to EncryptUpdate and DecryptUpdate. Reset and both Init
        /// methods empty it, and Destroy releases it.
        /// </summary>
        protected internal byte[] FSpool;

        protected override bool GetSupportsEncryption()
        {
            bool result = true;
            return result;
        }

        protected override bool GetSupportsSigning()
        {
            bool result = false;
            return result;
        }

        protected override void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            // Accepts only key material whose Algorithm is 29701. Any other key throws before the
            // assignment, so the previously set key stays in place.
            if (Material.Algorithm != 29701)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            FKeyMaterial = Material;
        }


        /// <summary>
        /// These static members forward to the MetaClass singleton, so a caller can query support,
        /// name and description without an instance.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
        }


        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
        }


        protected internal static string GetName()
        {
            return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance.GetName();
        }


        protected internal static string GetDescription()
        {
            return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance.GetDescription();
        }

        /// <summary>
        /// Final results go out through this sink. It only forwards to the base implementation.
        /// </summary>
        protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
        {
            base.WriteToOutput(Buffer, Index, Size);
        }

        protected override void Reset()
        {
            base.Reset();
            // Emptying the spool after the base reset means data from an earlier operation cannot
            // reach the next Final call.
            SetLength(ref FSpool, 0);
        }


        public TElBuiltInECDHPublicKeyCrypto(byte[] OID) : base()
        {
        }


        public TElBuiltInECDHPublicKeyCrypto(int Alg) : base()
        {
        }


        public TElBuiltInECDHPublicKeyCrypto() : base()
        {
        }


        public override void Destroy()
        {
            // Releases the spool before the base teardown runs.
            ReleaseArray(ref FSpool);
            base.Destroy();
        }

        public override void EncryptInit()
        {
            // Encryption needs a key that reports IsPublic. A null key and a non-public key both
            // throw the same error.
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            if (!FKeyMaterial.IsPublic)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            SetLength(ref FSpool, 0);
        }


        public override void EncryptUpdate(System.Byte[] Buffer, int Index, int Size)
        {
            // Appends to the spool. For example, with 10 bytes already spooled and Size 5, the
            // spool grows to 15 bytes and the new bytes are copied in at offset 10.
            int len = (FSpool != null) ? FSpool.Length : 0;
            SetLength(ref FSpool, len + Size);
            Move(Buffer, Index, FSpool, len, Size);
        }


        public override void EncryptFinal()
        {
            byte[] q = null;
            try 
            {
                // Writes the stored public point Q exactly as the key holds it. A missing or empty
                // Q throws, and the temporary copy is released in the finally block.
                q = FKeyMaterial.GetKeyProp(SB_KEYPROP_EC_Q);
                if (((q != null) ? q.Length : 0) == 0)
                {
                    throw new EElBuiltInCryptoProviderError(
                        "Invalid public key");
                }

                WriteToOutput(q, 0, (q != null) ? q.Length : 0);
            }
            finally
            {
                ReleaseBuffer(ref q);
            }
        }

        public override void DecryptInit()
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            // Decryption needs the private scalar, so the key must report IsSecret.
            if (!FKeyMaterial.IsSecret)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            SetLength(ref FSpool, 0);
        }

        public override void DecryptUpdate(System.Byte[] Buffer, int Index, int Size)
        {
            int len = (FSpool != null) ? FSpool.Length : 0;
            SetLength(ref FSpool, len + Size);
            Move(Buffer, Index, FSpool, len, Size);
        }

        public override void DecryptFinal()
        {
            TLInt x = null;
            TLInt y = null;
            TLInt dBN = null;
            TLInt pBN = null;
            TLInt aBN = null;
            TLInt bBN = null;
            TLInt nBN = null;
            TLInt outX = null;
            TLInt outY = null;

            byte[] d0 = null;
            byte[] d = null;
            byte[] k = null;
            byte[] n = null;
            byte[] p = null;
            byte[] a = null;
            byte[] b = null;

            try 
            {
                // An empty spool is rejected before any point parsing.
                if (((FSpool != null) ? FSpool.Length : 0) < 1)
                {
                    throw new EElBuiltInCryptoProviderError("Invalid input block size");
                }

                int offs0 = 0;
                int offs1 = 0;
                // This is a two-pass parse. The first call leaves the required byte lengths of the
                // two coordinates in offs0 and offs1, and its return value is ignored. The buffers
                // are then sized to those lengths, and the second call fills them. A false result
                // from the second call means the spool does not hold a valid point.
                BufferToPoint(FSpool, (FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters, ref d, ref offs0, ref k, ref offs1);
                SetLength(ref d, offs0);
                SetLength(ref k, offs1);
                if (!BufferToPoint(FSpool, (FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters, ref d, ref offs0, ref k, ref offs1))
                {
                    throw new EElBuiltInCryptoProviderError(
                        "Decryption failed");
                }

                // Reads the curve parameters and the private scalar D from the key. The two
                // integer properties default to 0 when absent, and a field type of 0 then ends in
                // the EElECError branch.
                n = FKeyMaterial.GetKeyProp(SB_KEYPROP_EC_N);
                d0 = FKeyMaterial.GetKeyProp(SB_KEYPROP_EC_D);
                p = FKeyMaterial.GetKeyProp(SB_KEYPROP_EC_P);
                a = FKeyMaterial.GetKeyProp(SB_KEYPROP_EC_A);
                b = FKeyMaterial.GetKeyProp(SB_KEYPROP_EC_B);
                int FldInt = (int)GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SB_KEYPROP_EC_FIELD_INT), 0);
                int FldTyp = (int)GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SB_KEYPROP_EC_FIELD_TYPE_INT), 0);
                // All big integers are created before the inner try, so its finally block can
                // destroy every one of them.
                LCreate(out x);
                LCreate(out y);
                LCreate(out pBN);
                LCreate(out aBN);
                LCreate(out bBN);
                LCreate(out dBN);
                LCreate(out nBN);
                LCreate(out outX);
                LCreate(out outY);
                try 
                {
                    // d and k hold the peer point's two coordinates, which become x and y.
                    PointerToLInt(ref x, d, (d != null) ? d.Length : 0);
                    PointerToLInt(ref y, k, (k != null) ? k.Length : 0);
                    PointerToLInt(ref nBN, n, (n != null) ? n.Length : 0);
                    PointerToLInt(ref dBN, d0, (d0 != null) ? d0.Length : 0);
                    PointerToLInt(ref pBN, p, (p != null) ? p.Length : 0);
                    PointerToLInt(ref aBN, a, (a != null) ? a.Length : 0);
                    PointerToLInt(ref bBN, b, (b != null) ? b.Length : 0);
                    // The field type selects the scalar-multiplication routine. For 24577 it uses
                    // ECPFpExpJA with coefficient a. For 24578 it uses ECPF2mPExpLDA with both a
                    // and b. Any other value throws. Both routines multiply (x, y) by dBN and
                    // receive FldInt unchanged.
                    if (FldTyp == 24577)
                    {
                        ECPFpExpJA(x, y, pBN, aBN, dBN, ref outX, ref outY, FldInt);
                    }
                    else if (FldTyp == 24578)
                    {
                        ECPF2mPExpLDA(x, y, aBN, bBN, pBN, dBN, ref outX, ref outY, FldInt);
                    }
                    else
                    {
                        throw new EElECError("Decryption failed");
                    }

                    // The buffer is sized at four bytes per element of outX. LIntToPointer then
                    // lowers resLen to the byte count it actually wrote.
                    int resLen = outX.Length * 4;
                    SetLength(ref d, resLen);
                    LIntToPointer(outX, ref d, ref resLen);
                    // diff is the field length in whole bytes. For example, FieldBits 521 gives
                    // (521 + 7) >> 3 = 66. A shorter result is left-padded with zeros, so a
                    // 64-byte value is copied to offset 2 of a 66-byte buffer.
                    int diff = (FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters.FieldBits;
                    diff = (diff + 7) >> 3;
                    if (resLen < diff)
                    {
                        byte[] padded = new byte[diff];
                        Move(d, 0, padded, diff - resLen, resLen);
                        ReleaseBuffer(ref d);
                        d = padded;
                        resLen = diff;
                    }

                    // Only the last diff bytes of X are written. If resLen is 68 and diff is 66,
                    // output starts at index 2. The Y coordinate is not output.
                    WriteToOutput(d, resLen - diff, diff);
                }
                finally
                {
                    // Destroys every big integer whether the multiplication succeeded or threw.
                    LDestroy(ref x);
                    LDestroy(ref y);
                    LDestroy(ref aBN);
                    LDestroy(ref bBN);
                    LDestroy(ref pBN);
                    LDestroy(ref dBN);
                    LDestroy(ref nBN);
                    LDestroy(ref outX);
                    LDestroy(ref outY);
                }
            }
            finally 
            {
                // d may by now be the padded replacement buffer, and it is released like the
                // others.
                ReleaseBuffer(ref d);
                ReleaseBuffer(ref k);
                ReleaseBuffer(ref a);
                ReleaseBuffer(ref b);
                ReleaseBuffer(ref d0);
                ReleaseBuffer(ref p);
                ReleaseBuffer(ref n);
            }
        }

        /// <summary>
        /// The estimate depends only on the curve's field byte length. Sign and verify requests
        /// throw.
        /// </summary>
        public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
        {
            if (Operation == TSBBuiltInPublicKeyOperation.pkoSign || Operation == TSBBuiltInPublicKeyOperation.pkoVerify)
            {
                throw new EElBuiltInCryptoProviderError("Not a signing algorithm");
            }

            if (KeyMaterial.Algorithm != 29701)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            int diff = (FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters.FieldBits;
            diff = (diff + 7) >> 3;
            if (Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt)
            {
                // Encryption is sized as an uncompressed point: one prefix byte plus two
                // coordinates. For a 256-bit field that is 2 * 32 + 1 = 65.
                return 2 * diff + 1;
            }

            if (Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt)
            {
                return diff;
            }

            return 0;
        }

        public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance;
        }

        /// <summary>
        /// Per-class descriptor and factory. fInstance is built once in the static constructor and
        /// shared by every static helper and by GetMetaClass.
        /// </summary>
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
        {
            internal static readonly MetaClass fInstance;

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public MetaClass() : base()
            {
            }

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
                    return typeof(TElBuiltInECDHPublicKeyCrypto);
                }
            }


            protected internal override bool IsAlgorithmSupported(int Alg)
            {
                // Only algorithm code 29705 is reported as supported, which differs from the key
                // algorithm code 29701 that SetKeyMaterial checks.
                bool result = Alg == 29705;
                return result;
            }


            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                // No OID is recognized by this engine.
                bool result = false;
                return result;
            }


            protected internal override string GetName()
            {
                string result = "ECDH";
                return result;
            }


            protected internal override string GetDescription()
            {
                string result = "Implements ECDH key exchange algorithm";
                return result;
            }


            public override object @new(byte[] OID)
            {
                return new SBCryptoProvBuiltInPKI.TElBuiltInECDHPublicKeyCrypto(OID);
            }


            public override object @new(int Alg)
            {
                return new SBCryptoProvBuiltInPKI.TElBuiltInECDHPublicKeyCrypto(Alg);
            }


            public override object @new()
            {
                return new SBCryptoProvBuiltInPKI.TElBuiltInECDHPublicKeyCrypto();
            }
        }
    }

    /// <summary>
    /// GOST 34.10-94 engine for signing and verification only. By default the input is treated as a
    /// finished hash. When FInputIsHash is false, the input is hashed with FHashAlgorithm, using
    /// the digest parameter set taken from the key.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElBuiltInGOST94PublicKeyCrypto : TElBuiltInPublicKeyCrypto
    {
        /// <summary>
        /// Holds the caller's hash bytes when FInputIsHash is true.
        /// </summary>
        private byte[] FSpool;
        /// <summary>
        /// Exists from SignInit or VerifyInit until the matching Final, which frees it and sets it
        /// to null.
        /// </summary>
        private TElBuiltInHashFunction FHashFunction;
        /// <summary>
        /// Copy of the signature taken by VerifyInit and checked by VerifyFinal.
        /// </summary>
        private byte[] FSignature;
        /// <summary>
        /// Hash algorithm code used when the engine hashes the data itself. Its default of 28940 is
        /// set by the constructors and by Reset.
        /// </summary>
        private int FHashAlgorithm;

        /// <summary>
        /// Reads a key property, using an empty buffer when the property is absent, and loads it
        /// into Res as a big integer. The temporary byte copy is released afterwards.
        /// </summary>
        protected void Param_to_PLInt(byte[] PropID, ref TLInt Res)
        {
            var Self = this;
            byte[] BA = Self.KeyMaterial.GetKeyProp(PropID, EmptyBuffer());
            PointerToLInt(ref Res, BA);
            ReleaseBuffer(ref BA);
        }


        protected override bool GetSupportsEncryption()
        {
            bool result = false;
            return result;
        }

        protected override bool GetSupportsSigning()
        {
            bool result = true;
            return result;
        }

        protected override void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            // Accepts only key material whose Algorithm is 29700.
            if (Material.Algorithm != 29700)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            FKeyMaterial = Material;
        }


        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
        }


        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
        }


        protected internal static string GetName()
        {
            return TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance.GetName();
        }


        protected internal static string GetDescription()
        {
            return TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance.GetDescription();
        }

        protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
        {
            base.WriteToOutput(Buffer, Index, Size);
        }

        protected override void Reset()
        {
            base.Reset();
            // After Reset, the engine again treats input as a finished hash, and any HashAlgorithm
            // set earlier reverts to 28940.
            FInputIsHash = true;
            FHashAlgorithm = 28940;
        }


        public TElBuiltInGOST94PublicKeyCrypto(byte[] OID) : base()
        {
            // The MetaClass returned here accepts no OID, so for this class the check throws.
            if (!((GetMetaClass() as TElBuiltInGOST94PublicKeyCrypto.MetaClass)).IsAlgorithmSupported(OID))
            {
                throw new EElBuiltInCryptoProviderError(string.Format("Unsupported algorithm ({0})", OIDToStr(OID)));
            }

            FHashAlgorithm = 28940;
        }


        public TElBuiltInGOST94PublicKeyCrypto(int Alg) : base()
        {
            // Only 29700 passes this check. The parameterless constructor chains here with that
            // value.
            if (!((GetMetaClass() as TElBuiltInGOST94PublicKeyCrypto.MetaClass)).IsAlgorithmSupported(Alg))
            {
                throw new EElBuiltInCryptoProviderError(string.Format("Unsupported algorithm ({0})", Alg));
            }

            FHashAlgorithm = 28940;
        }


        public TElBuiltInGOST94PublicKeyCrypto() : this(29700)
        {
        }


        public override void Destroy()
        {
            // The hash function is freed through an object reference, and the cast writes the
            // resulting null back into the field.
            ReleaseArray(ref FSpool);
            ReleaseArray(ref FSignature);
            if (FHashFunction != null)
            {
                object o = FHashFunction;
                FreeAndNil(ref o);
                FHashFunction = (TElBuiltInHashFunction)o;
            }

            base.Destroy();
        }

        public override void SignInit(bool Detached)
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            // Signing needs the private value X, so the key must report IsSecret.
            if (!FKeyMaterial.IsSecret)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            SetLength(ref FSpool, 0);
            if (!FInputIsHash)
            {
                TElCPParameters @params = new TElCPParameters();
                try 
                {
                    // Here the key must be a TElBuiltInGOST341094CryptoKey. With any other type
                    // the as-cast yields null and the field access throws.
                    @params.Add(SB_CTXPROP_GOSTR3411_1994_PARAMSET, (FKeyMaterial as TElBuiltInGOST341094CryptoKey).FDigestParamSet);
                    FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, @params);
                }
                finally 
                {
                    // The parameter container is freed whether or not the hash function was built.
                    object o = @params;
                    FreeAndNil(ref o);
                    @params = (TElCPParameters)o;
                }
            }
        }


        /// <summary>
        /// In hash-input mode the bytes are spooled verbatim, and otherwise they are streamed into
        /// the hash function. This choice must match the one made at SignInit.
        /// </summary>
        public override void SignUpdate(System.Byte[] Buffer, int Index, int Size)
        {
            if (FInputIsHash)
            {
                int LDataLen = (FSpool != null) ? FSpool.Length : 0;
                SetLength(ref FSpool, LDataLen + Size);
                Move(Buffer, Index, FSpool, LDataLen, Size);
            }
            else
            {             
                FHashFunction.Update(Buffer, Index, Size);
            }
        }


        public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            TElBuiltInGOST94PublicKeyCrypto Self = this;
            int BuffSize;
            byte[] Hash = null;
            byte[] SigBuf = null;

            try 
            {
                SetLength(ref SigBuf, 0);
                // FFinished makes signing happen only once. A repeated call skips to copying
                // FOutput again.
                if (!FFinished)
                {
                    if (FInputIsHash)
                    {
                        SetLength(ref Hash, (FSpool != null) ? FSpool.Length : 0);
                        Move(FSpool, 0, Hash, 0, (FSpool != null) ? FSpool.Length : 0);
                    }
                    else
                    {
                        // Finishing the hash also frees the hash function and sets it to null, so
                        // the next signature needs a new SignInit.
                        Hash = FHashFunction.Finish();
                        object o = FHashFunction;
                        FreeAndNil(ref o);
                        FHashFunction = (TElBuiltInHashFunction)o;
                    }

                    // The hash passes through ChangeByteOrder before signing, and VerifyFinal
                    // applies the same step, so both sides see the same value.
                    Hash = ChangeByteOrder(Hash);
                    TLInt P = null;
                    TLInt Q = null;
                    TLInt A = null;
                    TLInt X = null;

                    LCreate(out P);
                    LCreate(out Q);
                    LCreate(out A);
                    LCreate(out X);
                    try 
                    {
                        Self.Param_to_PLInt(SB_KEYPROP_GOST_R3410_1994_P, ref P);
                        Self.Param_to_PLInt(SB_KEYPROP_GOST_R3410_1994_Q, ref Q);
                        Self.Param_to_PLInt(SB_KEYPROP_GOST_R3410_1994_A, ref A);
                        Self.Param_to_PLInt(SB_KEYPROP_GOST_R3410_1994_X, ref X);
                        // Computes the signature from the hash, the domain values P, Q and A, and
                        // the private value X, then writes it to output.
                        SigBuf = TElGOSTSigner.Sign(Hash, P, Q, A, X);
                        BuffSize = (SigBuf != null) ? SigBuf.Length : 0;
                        WriteToOutput(SigBuf, 0, BuffSize);
                    }
                    finally 
                    {
                        LDestroy(ref P);
                        LDestroy(ref Q);
                        LDestroy(ref A);
                        LDestroy(ref X);
                    }
 
                    // This is set only after the signature is written. If signing throws,
                    // FFinished stays false.
                    FFinished = true;
                }

                // When output does not go to a stream, the result is handed back through Buffer. A
                // null Buffer only reports the needed Size. A big enough buffer receives a copy,
                // and a smaller one throws. For example, with 64 bytes of output, Size 100 becomes
                // 64 after the copy, and Size 32 throws.
                if (!FOutputIsStream)
                {
                    if (Buffer == null)
                    {
                        Size = (FOutput != null) ? FOutput.Length : 0;
                    }
                    else if (Size >= ((FOutput != null) ? FOutput.Length : 0))
                    {
                        Size = (FOutput != null) ? FOutput.Length : 0;
                        Move(FOutput, 0, Buffer, StartIndex, Size);
                    }
                    else
                    {             
                        throw new EElBuiltInCryptoProviderError("Buffer too small");
                    }
                }
            }
            finally 
            {
                // The hash and signature copies are released on both success and failure.
                ReleaseArray(ref Hash);
                ReleaseArray(ref SigBuf);
            }
        }

        public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            // Verification needs the public value Y, so the key must report IsPublic.
            if (!FKeyMaterial.IsPublic)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            SetLength(ref FSpool, 0);
            // Copies SigSize bytes of the signature, starting at Index, so the caller's array can
            // change after this call.
            SetLength(ref FSignature, SigSize);
            Move(Signature, Index, FSignature, 0, SigSize);
            if (!FInputIsHash)
            {
                TElCPParameters @params = new TElCPParameters();
                try 
                {
                    @params.Add(SB_CTXPROP_GOSTR3411_1994_PARAMSET, (FKeyMaterial as TElBuiltInGOST341094CryptoKey).FDigestParamSet);
                    FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, @params);
                }
                finally 
                {
                    object o = @params;
                    FreeAndNil(ref o);
                    @params = (TElCPParameters)o;
                }
            }
        }
        

        public override void VerifyUpdate(System.Byte[] Buffer, int Index, int Size)
        {
            if (FInputIsHash)
            {
                int LDataLen = (FSpool != null) ? FSpool.Length : 0;
                SetLength(ref FSpool, LDataLen + Size);
                Move(Buffer, Index, FSpool, LDataLen, Size);
            }
            else
            {
                FHashFunction.Update(Buffer, Index, Size);
            }
        }


        /// <summary>
        /// Returns 0 when the signature matches and 1 when it does not. It uses the same hash path
        /// as SignFinal, with the public value Y in place of X.
        /// </summary>
        public override int VerifyFinal()
        {
            TElBuiltInGOST94PublicKeyCrypto Self = this;
            byte[] Hash = null;
            try 
            {
                if (!FInputIsHash)
                {
                    Hash = FHashFunction.Finish();
                    object o = FHashFunction;
                    FreeAndNil(ref o);
                    FHashFunction = (TElBuiltInHashFunction)o;
                }
                else
                {
                    SetLength(ref Hash, (FSpool != null) ? FSpool.Length : 0);
                    Move(FSpool, 0, Hash, 0, (FSpool != null) ? FSpool.Length : 0);
                }

                Hash = ChangeByteOrder(Hash);
                TLInt P = null;
                TLInt Q = null;
                TLInt A = null;
                TLInt Y = null;

                LCreate(out P);
                LCreate(out Q);
                LCreate(out A);
                LCreate(out Y);                
                try 
                {
                    Self.Param_to_PLInt(SB_KEYPROP_GOST_R3410_1994_P, ref P);
                    Self.Param_to_PLInt(SB_KEYPROP_GOST_R3410_1994_Q, ref Q);
                    Self.Param_to_PLInt(SB_KEYPROP_GOST_R3410_1994_A, ref A);
                    Self.Param_to_PLInt(SB_KEYPROP_GOST_R3410_1994_Y, ref Y);
                    if (TElGOSTSigner.Verify(Hash, FSignature, P, Q, A, Y))
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                finally 
                {
                    LDestroy(ref P);
                    LDestroy(ref Q);
                    LDestroy(ref A);
                    LDestroy(ref Y);
                }
            }
            finally 
            {
                ReleaseArray(ref Hash);
            }
        }


        public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
        {
            TElBuiltInGOST94PublicKeyCrypto Self = this;
            int Len;
            long Result = 0;

            if (Self.KeyMaterial.Algorithm != 29700)
            {
                throw new EElBuiltInCryptoProviderError("Bad key material");
            }

            // Sizes are the key length in whole bytes, rounded down. For example, 1024 bits gives
            // 128, and 1020 bits gives 127. Signing and verification get that size, and every
            // other operation gets 0.
            Len = Self.KeyMaterial.Bits >> 3;
            if (Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt)
            {
                Result = 0;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify)
            {
                Result = Len;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.pkoSign)
            {
                Result = Len;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt)
            {
                Result = 0;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.pkoKeyExchange)
            {
                Result = 0;
            }

            return Result;
        }

        /// <summary>
        /// A new value takes effect at the next SignInit or VerifyInit, and only when FInputIsHash
        /// is false. Reset sets it back to 28940.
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

        public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance;
        }

        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
        {
            internal static readonly MetaClass fInstance;

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public MetaClass() : base()
            {
            }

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
                    return typeof(TElBuiltInGOST94PublicKeyCrypto);
                }
            }


            protected internal override bool IsAlgorithmSupported(int Alg)
            {
                bool result = Alg == 29700;
                return result;
            }


            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                bool result = false;
                return result;
            }


            protected internal override string GetName()
            {
                string result = "GOST3410_94";
                return result;
            }


            protected internal override string GetDescription()
            {
                string result = "Implements GOST 34.10-94 signing functions";
                return result;
            }


            public override object @new(byte[] OID)
            {
                return new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto(OID);
            }


            public override object @new(int Alg)
            {
                return new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto(Alg);
            }


            public override object @new()
            {
                return new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto();
            }
        }
    }
#pragma warning restore 1591
}
