/*
 * Reads and writes the two PKCS #8 private key containers as DER through the SBASN1Tree tag
 * classes. It also turns the integer status codes returned by their load methods into exceptions.
 * To load, each container class parses a buffer into a wrapper tag whose single child must be a
 * SEQUENCE, checks that child's fields in order, and stores the algorithm identifier, its
 * parameters and the key bytes in its own fields. To save, it builds the same tree and encodes it
 * twice: first to learn the size, then into the caller's buffer. Stream methods wrap the buffer
 * methods with a temporary array, and RaisePKCS8Error converts a nonzero load result into an
 * EElPKCS8Error.
 */
namespace SBPKCS8 {
    public class __Global {
        /// <summary>
        /// Status codes returned by the load methods: 0 means success and the others lie in the
        /// range 0x2301 to 0x2309.
        /// </summary>
        public const int SB_PKCS8_ERROR_OK = 0x0;
        public const int SB_PKCS8_ERROR_INVALID_ASN_DATA = 0x2301;
        public const int SB_PKCS8_ERROR_INVALID_FORMAT = 0x2302;
        public const int SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM = 0x2303;
        public const int SB_PKCS8_ERROR_INVALID_PASSWORD = 0x2304;
        public const int SB_PKCS8_ERROR_INVALID_VERSION = 0x2305;
        public const int SB_PKCS8_ERROR_INVALID_PARAMETER = 0x2306;
        public const int SB_PKCS8_ERROR_UNKNOWN = 0x2307;
        public const int SB_PKCS8_ERROR_BUFFER_TOO_SMALL = 0x2308;
        public const int SB_PKCS8_ERROR_NO_PRIVATE_KEY = 0x2309;
        /// <summary>
        /// Messages RaisePKCS8Error uses for the matching codes; sPKCS8Error is the prefix for
        /// codes that have no message of their own.
        /// </summary>
        internal const string sInvalidASNData = "Invalid ASN.1 sequence";
        internal const string sInvalidFormat = "Invalid format";
        internal const string sInvalidVersion = "Invalid version";
        internal const string sUnsupportedAlgorithm = "Unsupported algorithm";
        internal const string sInvalidPassword = "Invalid password";
        internal const string sBufferTooSmall = "Buffer too small";
        internal const string sPKCS8Error = "PKCS8 error";
        internal const string sInvalidParameter = "Invalid internal parameters";
        internal const string sUnknown = "Unknown error";

        /// <summary>
        /// Returns for 0 and throws an EElPKCS8Error for any other code. Codes without a case, such
        /// as SB_PKCS8_ERROR_NO_PRIVATE_KEY (0x2309), fall to the default branch and produce "PKCS8
        /// error#8969", with the code written in decimal.
        /// </summary>
        public static void RaisePKCS8Error(int ErrorCode) {
            if (ErrorCode != SBPKCS8.__Global.SB_PKCS8_ERROR_OK) {
                switch (ErrorCode) {
                    case SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_ASN_DATA:
                        throw new SBPKCS8.EElPKCS8Error(SBPKCS8.__Global.sInvalidASNData);
                    case SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_VERSION:
                        throw new SBPKCS8.EElPKCS8Error(SBPKCS8.__Global.sInvalidVersion);
                    case SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_PASSWORD:
                        throw new SBPKCS8.EElPKCS8Error(SBPKCS8.__Global.sInvalidPassword);
                    case SBPKCS8.__Global.SB_PKCS8_ERROR_BUFFER_TOO_SMALL:
                        throw new SBPKCS8.EElPKCS8Error(SBPKCS8.__Global.sBufferTooSmall);
                    case SBPKCS8.__Global.SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM:
                        throw new SBPKCS8.EElPKCS8Error(SBPKCS8.__Global.sUnsupportedAlgorithm);
                    case SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT:
                        throw new SBPKCS8.EElPKCS8Error(SBPKCS8.__Global.sInvalidFormat);
                    case SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_PARAMETER:
                        throw new SBPKCS8.EElPKCS8Error(SBPKCS8.__Global.sInvalidParameter);
                    case SBPKCS8.__Global.SB_PKCS8_ERROR_UNKNOWN:
                        throw new SBPKCS8.EElPKCS8Error(SBPKCS8.__Global.sUnknown);
                    default:
                        throw new SBPKCS8.EElPKCS8Error(SBPKCS8.__Global.sPKCS8Error + "#" + ErrorCode.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Declares nothing of its own; it only inherits the constants and RaisePKCS8Error from
    /// __Global.
    /// </summary>
    public class Unit : SBPKCS8.__Global {}

    /// <summary>
    /// Holds an encrypted PKCS #8 key as raw byte arrays: the encryption algorithm identifier, its
    /// parameters and the encrypted bytes. The class itself performs no decryption.
    /// </summary>
    public class TElPKCS8EncryptedPrivateKeyInfo : SBUtils.TSBDisposableBase {
        protected internal byte[] FEncryptionAlgorithm;
        protected internal byte[] FEncryptionAlgorithmParams;
        protected internal byte[] FEncryptedData;

        /// <summary>
        /// The property setters go through CloneBuffer, while LoadFromTag assigns the parsed tag
        /// content to FEncryptedData directly.
        /// </summary>
        protected internal void SetEncryptionAlgorithm(byte[] V) {
            this.FEncryptionAlgorithm = SBUtils.__Global.CloneBuffer(V);
        }

        protected internal void SetEncryptionAlgorithmParams(byte[] V) {
            this.FEncryptionAlgorithmParams = SBUtils.__Global.CloneBuffer(V);
        }

        protected internal void SetEncryptedData(byte[] V) {
            this.FEncryptedData = SBUtils.__Global.CloneBuffer(V);
        }

        /// <summary>
        /// Releases the three arrays before the base Destroy runs.
        /// </summary>
        public override void Destroy() {
            SBUtils.__Global.ReleaseArrays(ref this.FEncryptionAlgorithm, ref this.FEncryptionAlgorithmParams, ref this.FEncryptedData);
            base.Destroy();
        }

        /// <summary>
        /// Parses Count bytes from StartIndex into a wrapper tag and requires exactly one top-level
        /// element, which must be a constrained SEQUENCE. That element goes to LoadFromTag, whose
        /// code becomes the result. Bytes that do not parse give INVALID_ASN_DATA, and any other
        /// number of top-level elements gives INVALID_FORMAT. The wrapper is freed in finally on
        /// every path, including the early returns.
        /// </summary>
        public int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count) {
            SBUtils.__Global.CheckLicenseKey();
            SBASN1Tree.TElASN1ConstrainedTag Sequence = new SBASN1Tree.TElASN1ConstrainedTag();
            try {
                SBASN1Tree.TElASN1ConstrainedTag PrivateKeyInfo;
                if (!Sequence.LoadFromBuffer(Buffer, StartIndex, Count)) {
                    return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_ASN_DATA;
                }
                if (Sequence.Count != 1) {
                    return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
                }
                if (!Sequence.GetField(0).IsConstrained || Sequence.GetField(0).TagId != SBASN1Tree.__Global.SB_ASN1_SEQUENCE) {
                    return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
                }
                PrivateKeyInfo = Sequence.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
                return this.LoadFromTag(PrivateKeyInfo);
            } finally {
                {
                    object __Self = Sequence;
                    SBUtils.__Global.FreeAndNil(ref __Self);
                    Sequence = (SBASN1Tree.TElASN1ConstrainedTag)(__Self);
                }
            }
        }

        /// <summary>
        /// Encodes the key as a DER SEQUENCE into Buffer at StartIndex. If Count is smaller than
        /// the encoded size, Count is set to the needed size and false is returned without writing
        /// to Buffer. On success, Count becomes the number of bytes written, so a call with Count 0
        /// acts as a size query.
        /// </summary>
        public bool SaveToBuffer(byte[] Buffer, int StartIndex, ref int Count) {
            SBUtils.__Global.CheckLicenseKey();
            SBASN1Tree.TElASN1ConstrainedTag Sequence = new SBASN1Tree.TElASN1ConstrainedTag();
            byte[] Tmp = null;
            try {
                int TmpSize;
                this.SaveToTag(Sequence);
                TmpSize = 0;
                // First pass, with an empty array and zero size; the size left in TmpSize is what
                // gets compared against Count.
                Sequence.SaveToBuffer(ref Tmp, ref TmpSize);
                if (TmpSize > Count) {
                    Count = TmpSize;
                    return false;
                }
                // Second pass: encodes into an array of exactly TmpSize bytes, which is then
                // copied into the caller's buffer.
                SBUtils.__Global.SetLength(ref Tmp, TmpSize);
                Sequence.SaveToBuffer(ref Tmp, ref TmpSize);
                SBUtils.__Global.Move(Tmp, 0, Buffer, StartIndex, TmpSize);
                SBUtils.__Global.ReleaseArray(ref Tmp);
                Count = TmpSize;
                return true;
            } finally {
                {
                    object __Self = Sequence;
                    SBUtils.__Global.FreeAndNil(ref __Self);
                    Sequence = (SBASN1Tree.TElASN1ConstrainedTag)(__Self);
                }
            }
        }

        /// <summary>
        /// Reads Count bytes, or Stream.Length bytes when Count is 0, into a temporary array and
        /// parses them with LoadFromBuffer. If the count is still 0, as with an empty stream, the
        /// result is INVALID_FORMAT and nothing is read.
        /// </summary>
        public int LoadFromStream(System.IO.Stream Stream, int Count = 0) {
            byte[] Temp = null;
            if (Count == 0) {
                Count = (int)Stream.Length;
            }
            SBUtils.__Global.SetLength(ref Temp, Count);
            if (Count > 0) {
                Stream.Read(Temp, 0, Count);
                int result_ = this.LoadFromBuffer(Temp, 0, Count);
                SBUtils.__Global.ReleaseArray(ref Temp);
                return result_;
            } else {
                return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
            }
        }

        /// <summary>
        /// Learns the size by calling SaveToBuffer with no buffer and length 0; that call's false
        /// result is ignored because it only serves to set TempLength. The second call encodes into
        /// an array of that length, which is then written to Stream.
        /// </summary>
        public bool SaveToStream(System.IO.Stream Stream) {
            byte[] Temp = null;
            int TempLength = 0;
            this.SaveToBuffer(Temp, 0, ref TempLength);
            SBUtils.__Global.SetLength(ref Temp, TempLength);
            if (!this.SaveToBuffer(Temp, 0, ref TempLength)) {
                return false;
            }
            Stream.Write(Temp, 0, TempLength);
            SBUtils.__Global.ReleaseArray(ref Temp);
            return true;
        }

        /// <summary>
        /// Takes the inner SEQUENCE itself. It must have exactly two fields, a constrained SEQUENCE
        /// for the algorithm identifier and a primitive OCTET STRING for the encrypted data;
        /// otherwise the result is INVALID_FORMAT. A nonzero code from ProcessAlgorithmIdentifier
        /// is returned unchanged, and FEncryptedData then keeps its earlier value.
        /// </summary>
        public int LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag) {
            int Result;
            Result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
            if ((Tag.Count != 2) || !Tag.GetField(0).IsConstrained || Tag.GetField(1).IsConstrained || (Tag.GetField(0).TagId != SBASN1Tree.__Global.SB_ASN1_SEQUENCE) || (Tag.GetField(1).TagId != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)) {
                return Result;
            }
            Result = SBPKCS7.__Global.ProcessAlgorithmIdentifier(Tag.GetField(0), ref this.FEncryptionAlgorithm, ref this.FEncryptionAlgorithmParams, false);
            if (Result != SBPKCS8.__Global.SB_PKCS8_ERROR_OK) {
                return Result;
            }
            this.FEncryptedData = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(1))).Content;
            Result = SBPKCS8.__Global.SB_PKCS8_ERROR_OK;
            return Result;
        }

        /// <summary>
        /// Sets Tag to a SEQUENCE and appends an algorithm identifier and an OCTET STRING holding
        /// FEncryptedData, the layout LoadFromTag expects. Because fields are appended, Tag must
        /// start empty for the result to load back. Returns true on every path.
        /// </summary>
        public bool SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag) {
            SBASN1Tree.TElASN1ConstrainedTag AlgorithmIdentifier;
            SBASN1Tree.TElASN1SimpleTag PrivateKey;
            bool result_ = false;
            Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
            AlgorithmIdentifier = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
            SBPKCS7.__Global.SaveAlgorithmIdentifier(AlgorithmIdentifier, this.FEncryptionAlgorithm, this.FEncryptionAlgorithmParams, 0, true);
            PrivateKey = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
            PrivateKey.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
            PrivateKey.Content = this.FEncryptedData;
            result_ = true;
            return result_;
        }

        public byte[] EncryptionAlgorithm {
            get { return FEncryptionAlgorithm; }
            set { this.SetEncryptionAlgorithm(value); }
        }

        public byte[] EncryptionAlgorithmParams {
            get { return FEncryptionAlgorithmParams; }
            set { this.SetEncryptionAlgorithmParams(value); }
        }

        public byte[] EncryptedData {
            get { return FEncryptedData; }
            set { this.SetEncryptedData(value); }
        }
    }

    /// <summary>
    /// Holds an unencrypted PKCS #8 key (algorithm identifier, its parameters and the raw private
    /// key octets), read and written with version 0.
    /// </summary>
    public class TElPKCS8PrivateKeyInfo : SBUtils.TSBDisposableBase {
        protected internal byte[] FPrivateKeyAlgorithm;
        protected internal byte[] FPrivateKeyAlgorithmParams;
        protected internal byte[] FPrivateKey;

        protected internal void SetPrivateKeyAlgorithm(byte[] V) {
            this.FPrivateKeyAlgorithm = SBUtils.__Global.CloneBuffer(V);
        }

        protected internal void SetPrivateKeyAlgorithmParams(byte[] V) {
            this.FPrivateKeyAlgorithmParams = SBUtils.__Global.CloneBuffer(V);
        }

        protected internal void SetPrivateKey(byte[] V) {
            this.FPrivateKey = SBUtils.__Global.CloneBuffer(V);
        }

        /// <summary>
        /// Empties all three arrays so values from an earlier load do not survive a failed one.
        /// Fields stored by this load before the failing check keep what it stored.
        /// </summary>
        protected internal void Clear() {
            SBUtils.__Global.SetLength(ref this.FPrivateKeyAlgorithm, 0);
            SBUtils.__Global.SetLength(ref this.FPrivateKeyAlgorithmParams, 0);
            SBUtils.__Global.SetLength(ref this.FPrivateKey, 0);
        }

        public TElPKCS8PrivateKeyInfo() {
        }

        public override void Destroy() {
            SBUtils.__Global.ReleaseArrays(ref this.FPrivateKeyAlgorithm, ref this.FPrivateKeyAlgorithmParams, ref this.FPrivateKey);
            base.Destroy();
        }

        /// <summary>
        /// Requires one top-level SEQUENCE with three or four fields: an INTEGER version, an
        /// algorithm identifier and an OCTET STRING key. A fourth field passes the count check but
        /// is never read.
        /// </summary>
        public int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count) {
            SBUtils.__Global.CheckLicenseKey();
            this.Clear();
            SBASN1Tree.TElASN1ConstrainedTag Sequence = new SBASN1Tree.TElASN1ConstrainedTag();
            try {
                SBASN1Tree.TElASN1ConstrainedTag PrivateKeyInfo;
                byte[] VersionData;
                if (!Sequence.LoadFromBuffer(Buffer, StartIndex, Count)) {
                    return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_ASN_DATA;
                }
                if ((Sequence.Count != 1) || !Sequence.GetField(0).IsConstrained || (Sequence.GetField(0).TagId != SBASN1Tree.__Global.SB_ASN1_SEQUENCE)) {
                    return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
                }
                PrivateKeyInfo = Sequence.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
                if (PrivateKeyInfo.Count < 3 || PrivateKeyInfo.Count > 4) {
                    return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
                }
                if (PrivateKeyInfo.GetField(0).IsConstrained || (PrivateKeyInfo.GetField(0).TagId != SBASN1Tree.__Global.SB_ASN1_INTEGER)) {
                    return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
                }
                // The version must be exactly one byte equal to 0. Content {0x00} passes, while
                // {0x01}, {0x00,0x00} or no content at all gives INVALID_VERSION.
                VersionData = (PrivateKeyInfo.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
                if (VersionData == null || VersionData.Length != 1 || VersionData[0] != 0) {
                    return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_VERSION;
                }
                int result_;
                // Field 1 goes to ProcessAlgorithmIdentifier, which fills the two algorithm
                // fields; any nonzero code it returns is passed back unchanged.
                result_ = SBPKCS7.__Global.ProcessAlgorithmIdentifier(PrivateKeyInfo.GetField(1), ref this.FPrivateKeyAlgorithm, ref this.FPrivateKeyAlgorithmParams, false);
                if (result_ != SBPKCS8.__Global.SB_PKCS8_ERROR_OK) {
                    return result_;
                }
                if (PrivateKeyInfo.GetField(2).IsConstrained || (PrivateKeyInfo.GetField(2).TagId != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)) {
                    return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
                }
                this.FPrivateKey = ((SBASN1Tree.TElASN1SimpleTag)(PrivateKeyInfo.GetField(2))).Content;
                // result_ is 0 here, because the nonzero case already returned above.
                return result_;
            } finally {
                {
                    object __Self = Sequence;
                    SBUtils.__Global.FreeAndNil(ref __Self);
                    Sequence = (SBASN1Tree.TElASN1ConstrainedTag)(__Self);
                }
            }
        }

        /// <summary>
        /// Builds the version, algorithm identifier and OCTET STRING key into a SEQUENCE, then
        /// sizes it in two passes as the encrypted class does. If Count is too small, it is
        /// replaced by the needed size and false is returned.
        /// </summary>
        public bool SaveToBuffer(byte[] Buffer, int StartIndex, ref int Count) {
            SBUtils.__Global.CheckLicenseKey();
            SBASN1Tree.TElASN1ConstrainedTag Sequence = new SBASN1Tree.TElASN1ConstrainedTag();
            try {
                SBASN1Tree.TElASN1SimpleTag Version;
                SBASN1Tree.TElASN1ConstrainedTag AlgorithmIdentifier;
                SBASN1Tree.TElASN1SimpleTag PrivateKey;
                byte[] Tmp = null;
                int TmpSize;
                Sequence.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
                Version = Sequence.GetField(Sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
                Version.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
                // Built from the '\0' character, matching the single zero byte LoadFromBuffer
                // accepts as the version.
                Version.Content = (byte[])(SBConstants.TBufferTypeConst)'\0';
                AlgorithmIdentifier = Sequence.GetField(Sequence.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
                SBPKCS7.__Global.SaveAlgorithmIdentifier(AlgorithmIdentifier, this.FPrivateKeyAlgorithm, this.FPrivateKeyAlgorithmParams, 0, true);
                PrivateKey = Sequence.GetField(Sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
                PrivateKey.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
                PrivateKey.Content = this.FPrivateKey;
                TmpSize = 0;
                Sequence.SaveToBuffer(ref Tmp, ref TmpSize);
                if (TmpSize > Count) {
                    Count = TmpSize;
                    return false;
                }
                SBUtils.__Global.SetLength(ref Tmp, TmpSize);
                Sequence.SaveToBuffer(ref Tmp, ref TmpSize);
                SBUtils.__Global.Move(Tmp, 0, Buffer, StartIndex, TmpSize);
                SBUtils.__Global.ReleaseArray(ref Tmp);
                Count = TmpSize;
                return true;
            } finally {
                {
                    object __Self = Sequence;
                    SBUtils.__Global.FreeAndNil(ref __Self);
                    Sequence = (SBASN1Tree.TElASN1ConstrainedTag)(__Self);
                }
            }
        }

        /// <summary>
        /// Count 0 means the stream's Length is used; a resulting count of 0 gives INVALID_FORMAT
        /// without reading.
        /// </summary>
        public int LoadFromStream(System.IO.Stream Stream, int Count = 0) {
            byte[] Temp = null;
            if (Count == 0) {
                Count = (int)Stream.Length;
            }
            SBUtils.__Global.SetLength(ref Temp, Count);
            if (Count > 0) {
                Stream.Read(Temp, 0, Count);
                int result_ = this.LoadFromBuffer(Temp, 0, Count);
                SBUtils.__Global.ReleaseArray(ref Temp);
                return result_;
            } else {
                return SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
            }
        }

        /// <summary>
        /// The first SaveToBuffer call only learns the size through TempLength; the second writes
        /// into an array of that size.
        /// </summary>
        public bool SaveToStream(System.IO.Stream Stream) {
            byte[] Temp = null;
            int TempLength = 0;
            this.SaveToBuffer(Temp, 0, ref TempLength);
            SBUtils.__Global.SetLength(ref Temp, TempLength);
            if (!this.SaveToBuffer(Temp, 0, ref TempLength)) {
                return false;
            }
            Stream.Write(Temp, 0, TempLength);
            SBUtils.__Global.ReleaseArray(ref Temp);
            return true;
        }

        /// <summary>
        /// Setters store through CloneBuffer, and getters return the stored array itself.
        /// </summary>
        public byte[] PrivateKeyAlgorithm {
            get { return FPrivateKeyAlgorithm; }
            set { this.SetPrivateKeyAlgorithm(value); }
        }

        public byte[] PrivateKeyAlgorithmParams {
            get { return FPrivateKeyAlgorithmParams; }
            set { this.SetPrivateKeyAlgorithmParams(value); }
        }

        public byte[] PrivateKey {
            get { return FPrivateKey; }
            set { this.SetPrivateKey(value); }
        }
    }
}
