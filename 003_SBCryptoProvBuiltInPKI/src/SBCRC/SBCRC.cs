namespace SBCRC
{
	public partial class __Global
	{
		static readonly uint[] CRC32Table = CreateCRC32Table();

		static uint[] CreateCRC32Table()
		{
			// The reflected CRC-32 of ISO 3309 / ITU-T V.42 (polynomial 0xEDB88320).
			uint[] Table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint C = i;
				for (int k = 0; k < 8; k++)
					C = (C & 1) != 0 ? 0xEDB88320 ^ (C >> 1) : C >> 1;
				Table[i] = C;
			}
			return Table;
		}

		/// <summary>
		/// Continues the checksum Crc (the result of an earlier call, or 0 to start) over Count
		/// bytes of Buffer from StartIndex.
		/// </summary>
		public static uint CRC32(byte[] Buffer, int StartIndex, int Count, uint Crc)
		{
			uint C = ~Crc;
			for (int i = StartIndex; i < StartIndex + Count; i++)
				C = CRC32Table[(C ^ Buffer[i]) & 0xFF] ^ (C >> 8);
			return ~C;
		}

		public static uint CRC32(byte[] Buffer, int StartIndex, int Count)
		{
			return CRC32(Buffer, StartIndex, Count, 0);
		}
	}
}
