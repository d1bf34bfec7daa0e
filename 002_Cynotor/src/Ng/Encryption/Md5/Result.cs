using System;
using System.Linq;
using System.Text;

namespace Cynotor.Ng.Encryption.Md5
{
    /// <summary>
    /// MD5 hash result helper.
    /// </summary>
    public sealed class Result
    {
        #region Fields

        /// <summary>
        /// The number parts and the text are computed on first read and cached; null means not
        /// computed yet.
        /// </summary>
        private long? _sHash1;
        private long? _sHash2;
        private ulong? _uHash1;
        private ulong? _uHash2;
        private string _Hash;
        private byte[] _ComputedHash;

        #endregion

        #region Properties

        /// <summary>
        /// The first signed hash part of the MD5 digest value.
        /// </summary>
        public Int64 Hash1
        {
            get
            {
                if (!_sHash1.HasValue)
                {
                    // BitConverter reads in host order. On little-endian hosts the first eight
                    // bytes are reversed so they read big-endian, then reversed back so HashBytes
                    // keeps digest order. Example: 01 00 00 00 00 00 00 00 gives
                    // 0x0100000000000000.
                    if (BitConverter.IsLittleEndian == true)
                    Array.Reverse(_ComputedHash, 0, 8);

                    _sHash1 = BitConverter.ToInt64(_ComputedHash, 0);

                    if (BitConverter.IsLittleEndian == true)
                        Array.Reverse(_ComputedHash, 0, 8);
                }

                return _sHash1.Value;
            }
        }

        /// <summary>
        /// The second signed hash part of the MD5 digest value.
        /// </summary>
        public Int64 Hash2
        {
            get
            {
                if (!_sHash2.HasValue)
                {
                    // Same as Hash1, applied to bytes 8 to 15.
                    if (BitConverter.IsLittleEndian == true)
                        Array.Reverse(_ComputedHash, 8, 8);

                    _sHash2 = BitConverter.ToInt64(_ComputedHash, 8);

                    if (BitConverter.IsLittleEndian == true)
                        Array.Reverse(_ComputedHash, 8, 8);
                }

                return _sHash2.Value;
            }
        }

        /// <summary>
        /// The first unsigned hash part of the MD5 digest value.
        /// </summary>
        public UInt64 UHash1
        {
            get
            {
                if (!_uHash1.HasValue)
                {
                    // Reads the same bytes as Hash1 but unsigned. A digest whose first byte is
                    // 0x80 or above gives a negative Hash1 and a UHash1 above Int64.MaxValue.
                    if (BitConverter.IsLittleEndian == true)
                        Array.Reverse(_ComputedHash, 0, 8);

                    _uHash1 = BitConverter.ToUInt64(_ComputedHash, 0);

                    if (BitConverter.IsLittleEndian == true)
                        Array.Reverse(_ComputedHash, 0, 8);
                }

                return _uHash1.Value;
            }
        }

        /// <summary>
        /// The second unsigned hash part of the MD5 digest value.
        /// </summary>
        public UInt64 UHash2
        {
            get
            {
                if (!_uHash2.HasValue)
                {
                    if (BitConverter.IsLittleEndian == true)
                        Array.Reverse(_ComputedHash, 8, 8);

                    _uHash2 = BitConverter.ToUInt64(_ComputedHash, 8);

                    if (BitConverter.IsLittleEndian == true)
                        Array.Reverse(_ComputedHash, 8, 8);
                }

                return _uHash2.Value;
            }
        }

        /// <summary>
        /// The complete MD5 digest value in human readable form:
        /// b10a8db164e0754105b7a99be72e3fe5
        /// </summary>
        public string Hash
        {
            get
            {
                // An empty string marks the text as not yet built; the constructor sets it that
                // way.
                if (_Hash.Length == 0)
                {
                    var sb = new StringBuilder();
                    // Each byte becomes two lowercase hex digits, so a 16-byte digest gives 32
                    // characters; 0x0A becomes "0a".
                    for (int i = 0; i < _ComputedHash.Length; i++)
                        sb.Append(_ComputedHash[i].ToString("x2"));

                    _Hash = sb.ToString();
                }

                return _Hash;
            }
        }

        /// <summary>
        /// The byte array containing the raw hash value.
        /// </summary>
        public byte[] HashBytes { get { return this._ComputedHash; } }

        #endregion

        #region Constructor

        /// <summary>
        /// The array is kept, not copied, and the cached parts do not follow later changes to it.
        /// </summary>
        internal Result(byte[] computedHash)
        {
            _ComputedHash = computedHash;
            _Hash = String.Empty;
        }

        #endregion
    }
}
