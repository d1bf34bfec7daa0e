using System.Text;

namespace Cynotor.Ng.Dns.Private
{
    /// <summary>
    /// Reads the fields of a DNS message (https://tools.ietf.org/html/rfc1035#section-4.1) from a
    /// position that moves on with each read. Numbers are big-endian; a domain name is a row of
    /// length-prefixed labels ended by a zero byte or by a two-byte pointer (top bits 11) to an
    /// earlier name in the same message.
    /// </summary>
    class RecordReader
    {
        private readonly byte[] _Data;

        public int Position { get; set; }

        public RecordReader(byte[] data, int position)
        {
            _Data = data;
            Position = position;
        }

        public byte ReadByte()
        {
            return _Data[Position++];
        }

        public ushort ReadUInt16()
        {
            return (ushort)(ReadByte() << 8 | ReadByte());
        }

        public string ReadDomainName()
        {
            StringBuilder name = new StringBuilder();
            int length;
            while ((length = ReadByte()) != 0)
            {
                if ((length & 0xC0) == 0xC0)
                {
                    // Compression pointer: the rest of the name stands at the offset it gives.
                    RecordReader pointed = new RecordReader(_Data, (length & 0x3F) << 8 | ReadByte());
                    name.Append(pointed.ReadDomainName());
                    return name.ToString();
                }
                name.Append(Encoding.ASCII.GetString(_Data, Position, length)).Append('.');
                Position += length;
            }
            // The root alone is written as ".".
            return (name.Length == 0) ? "." : name.ToString();
        }

        /// <summary>
        /// A character-string: one length byte, then that many bytes.
        /// </summary>
        public string ReadString()
        {
            int length = ReadByte();
            string text = Encoding.ASCII.GetString(_Data, Position, length);
            Position += length;
            return text;
        }
    }
}
