using System;
using System.Collections.Generic;

namespace Cynotor.Ng.Fcr.Private
{
    /// <summary>
    /// Writes values big-endian into a growing list; EncodedBuffer yields the bytes once encoding
    /// is done.
    /// </summary>
    class StatusMessageBaseEncoder
    {
        /**
	     * Sorry figure - we store everything in the stream - and will create bytes at the end of encoding.
	     * The reason is that we cannot precompute encoding backwards for our triggers before we have encoded
	     * all the TLV payload. (.WithIdentifier() after .WithPayload() would yield array out of bounds or
	     * effort to shift and copy the whole thing, which partially unfeasible for better encoding/decoding.
	    */
        List<byte> _encodeBuf;

        public StatusMessageBaseEncoder()
        {
            _encodeBuf = new List<byte>();
        }

        /// <summary>
        /// Encoded buffer byte[]
        /// </summary>
        public byte[] EncodedBuffer
        {
            get
            {
                // Copies the list into a new array on every read, so later encoding does not
                // change arrays already returned.
                return _encodeBuf.ToArray();
            }
        }

        /// <summary>
        /// Size of the encoded buffer
        /// </summary>
        public int EncodedBufferSize
        {
            get
            {
                return _encodeBuf.Count;
            }
        }

        /// <summary>
        /// Clear the encoder buffer.
        /// </summary>
        public void Clear()
        {
            _encodeBuf.Clear();
        }

        /// <summary>
        /// Current position
        /// </summary>
        public int Pos
        {
            // Pos equals the number of bytes written so far. Note it before writing a placeholder,
            // so EncodeAtPos can patch that spot once the payload is encoded.
            get { return _encodeBuf.Count; }
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        public void Encode(bool Value)
        {
            _encodeBuf.Add(Value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        public void Encode(char Value)
        {
            // Only the low byte of the char is kept.
            _encodeBuf.Add((byte)Value);
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        public void Encode(byte Value)
        {
            _encodeBuf.Add(Value);
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        public void Encode(Int16 Value)
        {
            // The cast keeps the two's-complement bits: -2 is written as FF FE.
            Encode((UInt16)Value);
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        public void Encode(UInt16 Value)
        {
            // High byte first: 0x1234 is written as 12 34, the order DecodeUShort expects.
            _encodeBuf.Add((byte)((Value >> 8)));
            _encodeBuf.Add((byte)((Value) & 0xFF));
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        /// <param name="iPos">Position in the buffer</param>
        public void EncodeAtPos(UInt16 Value, int iPos)
        {
            // Writes nothing unless both bytes already exist; it never grows the buffer.
            if (iPos + 2 <= _encodeBuf.Count)
            {
                _encodeBuf[iPos] = (byte)((Value >> 8) & 0xFF);
                _encodeBuf[iPos + 1] = (byte)((Value) & 0xFF);
            }
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        public void Encode(Int32 Value)
        {
            // The cast keeps the bits: -1 is written as FF FF FF FF.
            Encode((UInt32)Value);
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        public void Encode(UInt32 Value)
        {
            // Most significant byte first: 0x01020304 gives 01 02 03 04.
            _encodeBuf.Add((byte)(((Value >> 24)) & 0xFF));
            _encodeBuf.Add((byte)(((Value >> 16)) & 0xFF));
            _encodeBuf.Add((byte)(((Value >> 8)) & 0xFF));
            _encodeBuf.Add((byte)(((Value)) & 0xFF));
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        /// <param name="iPos">Position in the buffer</param>
        public void EncodeAtPos(UInt32 Value, int iPos)
        {
            // Writes nothing unless all four bytes lie inside what has been written so far.
            if (iPos + 4 <= _encodeBuf.Count)
            {
                _encodeBuf[iPos] = (byte)(((Value >> 24)) & 0xFF);
                _encodeBuf[iPos + 1] = (byte)(((Value >> 16)) & 0xFF);
                _encodeBuf[iPos + 2] = (byte)(((Value >> 8)) & 0xFF);
                _encodeBuf[iPos + 3] = (byte)(((Value)) & 0xFF);
            }
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        public void Encode(Int64 Value)
        {
            Encode((UInt64)Value);
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        public void Encode(UInt64 Value)
        {
            // Eight bytes, most significant first, the order DecodeUInt64 reads back.
            _encodeBuf.Add((byte)(((Value >> 56)) & 0xFF));
            _encodeBuf.Add((byte)(((Value >> 48)) & 0xFF));
            _encodeBuf.Add((byte)(((Value >> 40)) & 0xFF));
            _encodeBuf.Add((byte)(((Value >> 32)) & 0xFF));
            _encodeBuf.Add((byte)(((Value >> 24)) & 0xFF));
            _encodeBuf.Add((byte)(((Value >> 16)) & 0xFF));
            _encodeBuf.Add((byte)(((Value >> 8)) & 0xFF));
            _encodeBuf.Add((byte)(((Value)) & 0xFF));
        }

        /// <summary>
        /// Encode Data...
        /// </summary>
        /// <param name="Value">Value</param>
        /// <param name="iFixedLength">Length of the output data</param>
        public void Encode(string Value, int iFixedLength)
        {
            // Up to iFixedLength chars are written as their low byte, then zeros pad up to iFixedLength: "ab" with
            // length 4 gives 61 62 00 00.
            for (int i = 0; i < Value.Length && i < iFixedLength; i++)
                _encodeBuf.Add((byte)Value[i]);

            for (int i = 0; i < (iFixedLength - Value.Length); i++)
                _encodeBuf.Add(0);
        }
    }
}
