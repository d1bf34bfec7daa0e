/*
 * Reads big-endian integers, bytes, booleans, chars and fixed-length strings from a byte array.
 * Reading starts at a given offset, and a shared read position moves forward past each value.
 * Every decode call first checks that enough bytes remain before iBufLen and throws if they do
 * not, so values must be read in the same order they were written.
 */
using System;
using System.Text;

namespace Cynotor.Ng.Fcr.Private
{
    /// <summary>
    /// Decoder class used to parse parameters from the input buffer.
    /// </summary>
    class StatusMessageBaseDecoder
    {

        /// <summary>
        /// Buffer that is to be decoded.
        /// </summary>
        private byte[] buf;
        private int iPos;
        private int iBufLen;

        /// <summary>
        /// iBufLength is the end index in buffer, not a count from offset. For example, offset 4
        /// with iBufLength 10 leaves 6 bytes to read.
        /// </summary>
        public StatusMessageBaseDecoder(byte[] buffer, int offset, int iBufLength)
        {
            buf = buffer;
            iPos = offset;
            iBufLen = iBufLength;
        }

        public int Pos
        {
            get { return iPos; }
        }

        public bool Eof
        {
            // True only when the position sits exactly on the end index. Neither Skip nor any
            // decode method moves the position past it.
            get { return iPos == iBufLen ? true : false; }
        }

        public void Skip(UInt16 size)
        {
            // A skip that would go past the end is ignored without throwing, and the position
            // stays where it was.
            if (iPos + size <= iBufLen)
                iPos += size;
        }


        public bool DecodeBool()
        {
            if (iPos + 1 > iBufLen)
                throw new Exception("buffer exhausted during decode");

            return buf[iPos++] != 0;
        }


        public char DecodeChar()
        {
            if (iPos + 1 > iBufLen)
                throw new Exception("buffer exhausted during decode");

            return (char)buf[iPos++];
        }


        public byte DecodeByte()
        {
            if (iPos + 1 > iBufLen)
                throw new Exception("buffer exhausted during decode");

            return buf[iPos++];
        }


        public Int16 DecodeShort()
        {
            // The signed readers reuse the unsigned ones and reinterpret the bits, so bytes FF FE
            // give 65534 as UInt16 and -2 as Int16.
            return (Int16)DecodeUShort();
        }

        public UInt16 DecodeUShort()
        {
            if (iPos + 2 > iBufLen)
                throw new Exception("buffer exhausted during decode");

            // High byte first: bytes 01 02 decode to 0x0102, which is 258.
            return (UInt16)((buf[iPos++] << 8) +
                         (buf[iPos++]));
        }


        public Int32 DecodeInt()
        {
            return (Int32)DecodeUInt();
        }

        public UInt32 DecodeUInt()
        {
            if (iPos + 4 > iBufLen)
                throw new Exception("buffer exhausted during decode");

            return ((UInt32)(buf[iPos++] << 24) +
                    (UInt32)(buf[iPos++] << 16) +
                    (UInt32)(buf[iPos++] << 8) +
                    (UInt32)(buf[iPos++]));
        }

        public Int64 DecodeInt64()
        {
            return (Int64)DecodeUInt64();
        }

        public UInt64 DecodeUInt64()
        {
            if (iPos + 8 > iBufLen)
                throw new Exception("buffer exhausted during decode");

            return (((UInt64)buf[iPos++] << 56) +
                    ((UInt64)buf[iPos++] << 48) +
                    ((UInt64)buf[iPos++] << 40) +
                    ((UInt64)buf[iPos++] << 32) +
                    ((UInt64)buf[iPos++] << 24) +
                    ((UInt64)buf[iPos++] << 16) +
                    ((UInt64)buf[iPos++] << 8) +
                    ((UInt64)buf[iPos++]));
        }

        public string DecodeString(uint uiLength)
        {
            if (iPos + uiLength > iBufLen)
                throw new Exception("buffer exhausted during decode");

            StringBuilder output = new StringBuilder((int)uiLength);
            for (int i = 0; i < uiLength; i++)
            {
                // Reading stops at the first zero byte, but the position still moves ahead by the
                // full uiLength. For example, 61 62 00 00 with length 4 yields "ab" and consumes
                // all four bytes.
                if (buf[iPos + i] == 0)
                    break;
                output.Append((char)buf[iPos + i]);
            }

            iPos += (int)uiLength;
            return output.ToString();
        }
    }
}
