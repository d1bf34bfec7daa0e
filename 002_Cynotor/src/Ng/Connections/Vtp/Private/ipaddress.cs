using System.Text;
using System;

namespace Cynotor.Ng.Connections.Vtp.Private
{
	public static class IpAddress
	{
	    public static string IntToString(uint IpAddress)
	    {
            // GetBytes returns the bytes in machine order; on a little-endian machine the lowest
            // byte comes first.
            byte[]        ip      = BitConverter.GetBytes (IpAddress);
	        StringBuilder address = new StringBuilder();

            for (int index = 0; index < 4; index++)
            {
                address.Append((int) ip[index]);

                if (index < 3)
                {
                    address.Append(".");
                }
            }

            return address.ToString();
	    }

        public static uint StringToInt (string IpAddress)
        {
            // Fewer than four parts make the index at the combine step throw, and parts beyond
            // four are ignored. Int32.Parse throws on any part that is not numeric.
            var parts = IpAddress.Split('.');
            var bytes = new int[parts.Length];

            var i = 0;
            while (i < parts.Length)
            {
                bytes[i] = Int32.Parse(parts[i]);
                i = i + 1;
            }

            uint address = (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
            return ReverseEndiannessIfNeccessary (address);
        }

        public static uint ReverseEndiannessIfNeccessary (uint i)
        {
            if (BitConverter.IsLittleEndian)
            {
                return ReverseEndianness (i);
            }
            return i;
        }

        /// <summary>
        /// Swaps all four bytes: 0x0A010203 becomes 0x0302010A.
        /// </summary>
        private static uint ReverseEndianness (uint num)
        {
            byte[] bytes = BitConverter.GetBytes (num);
            byte[] reversedBytes = new byte [bytes.Length];

            for (int index = 0; index < bytes.Length; index++)
                reversedBytes [index] = bytes [bytes.Length-1-index];
            
            return BitConverter.ToUInt32 (reversedBytes, 0);
        }

	}
}
