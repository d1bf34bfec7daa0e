/*
 * Holds a symmetric key for the built-in provider: an integer algorithm code, the key bytes
 * (Value) and an optional IV. Keys come from an algorithm OID and its parameters, from random
 * bytes, or from the byte layout that ExportPublic writes and ImportPublic reads back. That layout
 * is two 16-bit big-endian length-prefixed fields after a 16-bit algorithm code, closed by a
 * SHA-256 digest of everything before it. Public and secret import and export both use this one
 * layout, so the key has no separate public part. The nested MetaClass is a singleton factory that
 * builds instances through either constructor.
 */
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

using SBUtils;
using SBRandom;

using System.Security.Cryptography.X509Certificates;
using System.Resources;
using SBSHA2;

using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBSHA2.__Global;

namespace SBCryptoProvBuiltInSym
{
#pragma warning disable

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TElBuiltInSymmetricCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
        /// <summary>
        /// Algorithm code; export keeps only its low 16 bits, so import restores it only when it
        /// fits in that range.
        /// </summary>
        internal int FAlgorithm;

        protected override int /*TSBInt32*/ GetAlgorithm()
        {
            int /*TSBInt32*/ tmpResult = FAlgorithm;
            return tmpResult;
        }

        /// <summary>
        /// Public, secret and exportable all report true, because the whole key goes out through
        /// one export layout.
        /// </summary>
        protected override bool /*TSBBoolean*/ GetIsPublic()
        {
            bool /*TSBBoolean*/ tmpResult = true;
            return tmpResult;
        }

        protected override bool /*TSBBoolean*/ GetIsSecret()
        {
            bool /*TSBBoolean*/ tmpResult = true;
            return tmpResult;
        }

        protected override bool /*TSBBoolean*/ GetIsExportable()
        {
            bool /*TSBBoolean*/ tmpResult = true;
            return tmpResult;
        }

        /// <summary>
        /// The key lives only in memory; with no key storage (null below) there is nowhere to
        /// persist it.
        /// </summary>
        protected override bool /*TSBBoolean*/ GetIsPersistent()
        {
            bool /*TSBBoolean*/ tmpResult = false;
            return tmpResult;
        }

        protected override bool /*TSBBoolean*/ GetIsValid()
        {
            bool /*TSBBoolean*/ tmpResult = true;
            return tmpResult;
        }

        protected override SBCryptoProv.TElCustomCryptoKeyStorage GetKeyStorage()
        {
            SBCryptoProv.TElCustomCryptoKeyStorage tmpResult = null;
            return tmpResult;
        }

        public TElBuiltInSymmetricCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
        {
            FAlgorithm = 0;
        }

        public TElBuiltInSymmetricCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider, byte[] AlgOID, byte[] AlgParams)
            : base(CryptoProvider)
        {
            int /*TSBInt32*/ bitLen = 0;
            byte[] iv = null;
            // The algorithm code comes from the OID alone; parameter parsing below only decides
            // whether an IV is set.
            FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
            // If the parameters cannot be parsed, the IV stays as the base class left it instead
            // of raising an error.
            if (SBCryptoProvUtils.__Global.ExtractSymmetricCipherParams(AlgOID, AlgParams, ref bitLen, ref iv))
            {
                this.IV = iv;
            }
        }

        public override void Generate(int /*TSBInt32*/ Bits, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            byte[] tmpBuf = null;
            // Key size must be whole bytes; for example 128 bits gives 128 >> 3 = 16 random bytes,
            // while 100 bits is refused.
            if ((Bits % 8) != 0)
            {
                throw new EElSymmetricCryptoError(@"Invalid input block size");
            }

            SetLength(ref tmpBuf, Bits >> 3);
            SBRndGenerate(tmpBuf, 0, Bits >> 3);

            this.Value = tmpBuf;
        }

        /// <summary>
        /// Same byte rule as Generate, but the random bytes replace the IV and leave the key value
        /// alone.
        /// </summary>
        public virtual void GenerateIV(int /*TSBInt32*/ Bits)
        {
            byte[] tmpBuf = null;
            if ((Bits % 8) != 0)
            {
                throw new EElSymmetricCryptoError(@"Invalid input block size");
            }

            SetLength(ref tmpBuf, Bits >> 3);
            SBRndGenerate(tmpBuf, 0, Bits >> 3);

            this.IV = tmpBuf;
        }

        /// <summary>
        /// Reads the layout ExportPublic writes (algorithm, key, IV, SHA-256 digest of the rest)
        /// and takes algorithm, key and IV from it; a wrong length or digest is refused.
        /// </summary>
        public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
        {
            // 38 is the fixed overhead: 2 algorithm, 2 key-length, 2 IV-length and 32 digest
            // bytes, so shorter input cannot even hold the key length.
            if (Size < 38)
                throw new EElSymmetricCryptoError(@"Invalid key material");
            int keyValueLen = (Buffer[StartIndex + 2] << 8) | Buffer[StartIndex + 3];
            // This check makes sure both IV length bytes at offsets 4+keyValueLen and
            // 5+keyValueLen lie inside Size before they are read.
            if (Size < 38 + keyValueLen)
                throw new EElSymmetricCryptoError(@"Invalid key material");
            int ivLen = (Buffer[StartIndex + 4 + keyValueLen] << 8) | Buffer[StartIndex + 5 + keyValueLen];
            // Trailing or missing bytes are refused; for a 16-byte key and 16-byte IV, Size must
            // be exactly 70.
            if (Size != 38 + keyValueLen + ivLen)
                throw new EElSymmetricCryptoError(@"Invalid key material");
            // The digest covers every byte except the last 32, which hold the stored digest to
            // compare against.
            byte[] tmpHash = DigestToByteArray256(HashSHA256(Buffer, StartIndex, Convert.ToUInt32(Size - 32)));
            if (!CompareMem(tmpHash, 0, Buffer, StartIndex + Size - 32, 32))
                throw new EElSymmetricCryptoError(@"Invalid key material");
            // Fields change only after all checks pass, so failed input leaves the key as it was.
            FAlgorithm = (Buffer[StartIndex] << 8) | Buffer[StartIndex + 1];
            this.Value = CloneBuffer(Buffer, StartIndex + 4, keyValueLen);
            this.IV = CloneBuffer(Buffer, StartIndex + 6 + keyValueLen, ivLen);
        }

        /// <summary>
        /// Secret import takes the same layout as public import.
        /// </summary>
        public override void ImportSecret(byte[] Buffer, int /*TMIn[TSBInt32]*/ StartIndex, int /*TSBInt32*/ Size, SBCryptoProv.TElCPParameters Params = null)
        {
            this.ImportPublic(Buffer, StartIndex, Size, Params);
        }

        /// <summary>
        /// Writes algorithm, key and IV into Buffer at StartIndex and sets Size to the exact byte
        /// count written.
        /// </summary>
        public override void ExportPublic(ref byte[] Buffer, int /*TMIn[TSBInt32]*/ StartIndex, ref int /*TSBInt32*/ Size, SBCryptoProv.TElCPParameters Params = null)
        {
            int /*TSBInt32*/ keyValueLen = 0, ivLen = 0;
            byte[] tmpHash = null;

            try
            {
                // Needed size is 38 plus key and IV lengths, with a null array counted as zero
                // bytes.
                if (Size < 38 + (((Value != null) ? Value.Length : ((int /*TSBInt32*/)(0))) + ((IV != null) ? IV.Length : ((int /*TSBInt32*/)(0)))))
                {
                    // Passing Size 0 is a size query: the needed length comes back and Buffer is
                    // not touched.
                    if (Size == 0)
                    {
                        Size = 38 + (((Value != null) ? Value.Length : ((int /*TSBInt32*/)(0))) + ((IV != null) ? IV.Length : ((int /*TSBInt32*/)(0))));
                        return;
                    }
                    else
                    {
                        throw new EElSymmetricCryptoError(@"Buffer too small");
                    }
                }
                // A larger Size is cut down to the exact length, so callers must read Size back
                // afterwards.
                Size = 38 + (((Value != null) ? Value.Length : ((int /*TSBInt32*/)(0))) + ((IV != null) ? IV.Length : ((int /*TSBInt32*/)(0))));

                keyValueLen = (Value != null) ? Value.Length : ((int /*TSBInt32*/)(0));
                ivLen = (IV != null) ? IV.Length : ((int /*TSBInt32*/)(0));

                // Big-endian 16-bit algorithm code; higher bits are dropped.
                Buffer[StartIndex + 0] = (byte)((FAlgorithm >> 8 & 0xFF));
                Buffer[StartIndex + 1] = (byte)((FAlgorithm & 0xFF));

                // The key length goes in as two bytes, so key and IV are each limited to 65535
                // bytes in this layout.
                Buffer[StartIndex + 2] = (byte)((keyValueLen >> 8 & 0xFF)); Buffer[StartIndex + 3] = (byte)((keyValueLen & 0xFF));
                Move(Value, 0, Buffer, StartIndex + 4, keyValueLen);

                Buffer[StartIndex + 4 + keyValueLen] = (byte)((ivLen >> 8 & 0xFF)); Buffer[StartIndex + 5 + keyValueLen] = (byte)((ivLen & 0xFF));
                Move(FIV, 0, Buffer, StartIndex + 6 + keyValueLen, ivLen);

                // For a 16-byte key and 16-byte IV, Size is 70, so the digest covers bytes 0..37
                // and is written at offset 38.
                tmpHash = DigestToByteArray256(HashSHA256(Buffer, StartIndex, Convert.ToUInt32(Size - 32)));

                Move(tmpHash, 0, Buffer, StartIndex + 6 + keyValueLen + ivLen, 32);
            }

            finally
            {
				// The temporary digest is released even if writing into Buffer throws.
				ReleaseArray(ref tmpHash);
            }

        }

        /// <summary>
        /// Secret export writes the same layout as public export, key bytes included.
        /// </summary>
        public override void ExportSecret(ref byte[] Buffer, int /*TMIn[TSBInt32]*/ StartIndex, ref int /*TSBInt32*/ Size, SBCryptoProv.TElCPParameters Params = null)
        {
            this.ExportPublic(ref Buffer, StartIndex, ref Size, Params);
        }

        public override void ChangeAlgorithm(int /*TSBInt32*/ Algorithm)
        {
            FAlgorithm = Algorithm;
        }

        /// <summary>
        /// Clears mode, IV and key bytes; the algorithm code is kept.
        /// </summary>
        public override void Reset()
        {
            FMode = 0;
            SetLength(ref FIV, 0);
            SetLength(ref FValue, 0);
        }

        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null)
        {
            SBCryptoProv.TElCustomCryptoKey result;
            // Cloning is only allowed when this key belongs to the built-in provider; any other
            // provider raises an error.
            if (!(FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(@"Unsupported crypto provider");
            }

            // The copy starts from the provider-only constructor, then takes over the mode, IV and
            // key value. The algorithm field is copied as well.
            result = new TElBuiltInSymmetricCryptoKey(FCryptoProvider);
            (result as TElBuiltInSymmetricCryptoKey).FAlgorithm = FAlgorithm;
            (result as TElBuiltInSymmetricCryptoKey).Mode = FMode;
            (result as TElBuiltInSymmetricCryptoKey).IV = FIV;
            (result as TElBuiltInSymmetricCryptoKey).Value = FValue;

            return result;
        }

        /// <summary>
        /// Gives a full copy, key bytes included, because the key has no separate public part.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null)
        {
            SBCryptoProv.TElCustomCryptoKey result = Clone(Params);
            return result;
        }

        public override void ClearPublic()
        {
        }

        public override void ClearSecret()
        {
        }

        /// <summary>
        /// No key properties are kept: every lookup returns an empty buffer, whatever the Default.
        /// </summary>
        public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
        {
            byte[] result;
            result = EmptyBuffer();
            return result;
        }

        public override void SetKeyProp(byte[] PropID, byte[] Value)
        {
        }

        /// <summary>
        /// Keys match when the algorithm, the key bytes and the IV bytes are all equal, with null
        /// and empty arrays both counting as length zero.
        /// </summary>
        public override bool /*TSBBoolean*/ Equals(SBCryptoProv.TElCustomCryptoKey Source, bool /*TSBBoolean*/ PublicOnly, SBCryptoProv.TElCPParameters Params = null)
        {
            byte[] data = null;
            bool /*TSBBoolean*/ tmpResult = false;
            SetLength(ref data, 0);
            // A different algorithm ends the check before any bytes are compared.
            if (Algorithm != Source.Algorithm)
            {
                return tmpResult;
            }

            tmpResult = true;
            data = (Source as TElBuiltInSymmetricCryptoKey).Value;
            // Lengths are compared first so CompareMem never reads past the shorter array.
            if (tmpResult && ((data != null) ? data.Length : 0) == ((FValue != null) ? FValue.Length : 0) && CompareMem(FValue, 0, data, 0, (FValue != null) ? FValue.Length : 0))
            {
            }
            else
            {
                tmpResult = false;
            }

            data = (Source as TElBuiltInSymmetricCryptoKey).IV;
            // The IV is only compared once the key bytes have matched; tmpResult carries the
            // earlier outcome.
            if (tmpResult && ((data != null) ? data.Length : 0) == ((FIV != null) ? FIV.Length : 0) && CompareMem(FIV, 0, data, 0, (FIV != null) ? FIV.Length : 0))
            {
            }
            else
            {
                tmpResult = false;
            }
            ReleaseArray(ref data);
            return tmpResult;
        }

        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        public new class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            /// <summary>
            /// Shared single instance returned by both GetMetaClass and Instance.
            /// </summary>
            internal readonly static TElBuiltInSymmetricCryptoKey.MetaClass fInstance = new TElBuiltInSymmetricCryptoKey.MetaClass();

            public MetaClass()
            {
            }

            public static new TElBuiltInSymmetricCryptoKey.MetaClass Instance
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
                    return typeof(TElBuiltInSymmetricCryptoKey);
                }

            }
            
			/// <summary>
			/// Factory matching the OID constructor, so callers holding only the metaclass can
			/// build a key from an algorithm OID and its parameters.
			/// </summary>
			public object /*TElBuiltInSymmetricCryptoKey*/ @new(SBCryptoProv.TElCustomCryptoProvider
                CryptoProvider, byte[] AlgOID, byte[] AlgParams)
            {
                return new TElBuiltInSymmetricCryptoKey(CryptoProvider, AlgOID, AlgParams);
            }

            /// <summary>
            /// Factory matching the provider-only constructor, which starts with algorithm code 0.
            /// </summary>
            public override object /*TElBuiltInSymmetricCryptoKey*/ @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElBuiltInSymmetricCryptoKey(CryptoProvider);
            }
        }
    }
#pragma warning restore
}
