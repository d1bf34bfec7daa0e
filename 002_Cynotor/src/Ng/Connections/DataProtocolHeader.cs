/*
 * Frames messages on a byte stream by mapping each DataProtocol to a header: how many bytes it
 * takes, how to write a big-endian length header for outgoing data, and how to read the message
 * type and length back from a received header. StreamDecoder calls Size once per stream, then
 * MessageType and MessageSize on every complete header it collects. Message is the sending
 * counterpart. Only Cynotor headers carry a type byte, so only they can signal the watchdog
 * messages. The other length-prefixed protocols report Data, and unknown protocols throw.
 */
using System;

namespace Cynotor.Ng.Connections
{
    internal static class DataProtocolHeader
    {
        /// <summary>
        /// Values are the fifth byte of a Cynotor header, and MessageType casts that byte straight
        /// to this enum.
        /// </summary>
        public enum EMessageType
        {
            WatchdogRequest = 1,
            WatchdogResponse = 2,
            Data = 3,
            WatchdogDisable = 4
        }

        /// <summary>
        /// Ready-made Cynotor headers with a zero length in bytes 0 to 3 and the message type in
        /// byte 4, the same layout Message writes for Data.
        /// </summary>
        public static byte[] WatchdogRequest = new byte[] { 0, 0, 0, 0, 1 };
        public static byte[] WatchdogResponse = new byte[] { 0, 0, 0, 0, 2 };
        public static byte[] WatchdogDisable = new byte[] { 0, 0, 0, 0, 4 };

        /// <summary>
        /// Scratch buffers that Message fills and returns, one per protocol and shared by all
        /// callers. A header returned by Message is overwritten by the next Message call for the
        /// same protocol, so it must be sent before that call.
        /// </summary>
        static byte[] _CynotorMessageHeader = new byte[5];
        static byte[] _TpktMessageHeader = new byte[4];
        static byte[] _TwoByteMessageHeader = new byte[2];
        static byte[] _ThreeByteMessageHeader = new byte[3];

        /// <summary>
        /// Raw has no header, so its size is 0. Any protocol not listed throws.
        /// </summary>
        public static int Size(DataProtocol type)
        {
            switch (type)
            {
                case DataProtocol.Tpkt:
                    {
                        return 4;
                    }
                case DataProtocol.Cynotor:
                    {
                        return 5;
                    }
                case DataProtocol.Raw:
                    {
                        return 0;
                    }
                case DataProtocol.TwoByteLength:
                    {
                        return 2;
                    }
                case DataProtocol.ThreeByteLength:
                    {
                        return 3;
                    }
                default:
                    {
                        throw new Exception("Unknown header type");
                    }
            }
        }
        /// <summary>
        /// Writes MessageSize most significant byte first. For example, 300 (0x12C) gives
        /// {0,0,1,44} for Tpkt, {0,0,1,44,3} for Cynotor, {1,44} for TwoByteLength and {0,1,44} for
        /// ThreeByteLength. The byte casts drop anything above the header width, so only sizes up
        /// to 65535 or 16777215 survive in the two- and three-byte forms.
        /// </summary>
        public static byte[] Message(DataProtocol type, int MessageSize)
        {
            switch (type)
            {
                case DataProtocol.Tpkt:
                    {
                        _TpktMessageHeader[0] = (byte)(MessageSize >> 24);
                        _TpktMessageHeader[1] = (byte)(MessageSize >> 16);
                        _TpktMessageHeader[2] = (byte)(MessageSize >> 8);
                        _TpktMessageHeader[3] = (byte)(MessageSize & 0x000000FF);
                        return _TpktMessageHeader;
                    }
                case DataProtocol.Cynotor:
                    {
                        _CynotorMessageHeader[0] = (byte)(MessageSize >> 24);
                        _CynotorMessageHeader[1] = (byte)(MessageSize >> 16);
                        _CynotorMessageHeader[2] = (byte)(MessageSize >> 8);
                        _CynotorMessageHeader[3] = (byte)(MessageSize & 0x000000FF);
                        _CynotorMessageHeader[4] = (byte)EMessageType.Data;
                        return _CynotorMessageHeader;
                    }
                case DataProtocol.TwoByteLength:
                    {
                        _TwoByteMessageHeader[0] = (byte)(MessageSize >> 8);
                        _TwoByteMessageHeader[1] = (byte)(MessageSize & 0x00FF);
                        return _TwoByteMessageHeader;
                    }
                case DataProtocol.ThreeByteLength:
                    {
                        _ThreeByteMessageHeader[0] = (byte)(MessageSize >> 16);
                        _ThreeByteMessageHeader[1] = (byte)(MessageSize >> 8);
                        _ThreeByteMessageHeader[2] = (byte)(MessageSize & 0x00FF);
                        return _ThreeByteMessageHeader;
                    }

                default:
                    {
                        throw new Exception("Unknown header type");
                    }
            }
        }
        /// <summary>
        /// Only Cynotor reads a type, from Offset+4. The cast accepts any byte, so StreamDecoder's
        /// default branch deals with values outside EMessageType.
        /// </summary>
        public static EMessageType MessageType(DataProtocol type, byte[] data, int Offset)
        {
            switch (type)
            {
                case DataProtocol.Tpkt:
                    {
                        return EMessageType.Data;
                    }
                case DataProtocol.Cynotor:
                    {
                        return (EMessageType)data[Offset + 4];
                    }
                case DataProtocol.TwoByteLength:
                    {
                        return EMessageType.Data;
                    }
                case DataProtocol.ThreeByteLength:
                    {
                        return EMessageType.Data;
                    }
                default:
                    {
                        throw new Exception("Unknown header type");
                    }
            }
        }
        /// <summary>
        /// Decodes the big-endian length at offset. On little-endian hosts the two or four length
        /// bytes are reversed in place inside data before BitConverter reads them, so those bytes
        /// of the caller's buffer stay reversed afterwards. For example, {1,44} becomes {44,1},
        /// which ToUInt16 reads as 300.
        /// </summary>
        public static int MessageSize(DataProtocol type, byte[] data, int offset)
        {
            if (type == DataProtocol.TwoByteLength)
            {
                //For DataProtocol.Twobyte we take the host byte order into account, the length is sent MSB first
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(data, offset, 2);
                }

                return Convert.ToInt32((UInt16)BitConverter.ToUInt16(data, offset));
            }
            else if (type == DataProtocol.ThreeByteLength)
            {
                // Built with shifts, so the result does not depend on host byte order and data is
                // left unchanged. For example, {0,1,44} gives (0<<16)|(1<<8)|44 = 300.
                return (data[offset] << 16) | (data[offset + 1] << 8) | data[offset + 2];
            }
            else
            {
                // Otherwise we assume that Tpkt packets are MSB first
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(data, offset, 4);
                }
                // Tpkt and Cynotor land here. The four bytes are read as a signed Int32, so a
                // first byte of 0x80 or more yields a negative size, which StreamDecoder rejects.
                return BitConverter.ToInt32(data, offset);
            }
        }
    }
}
