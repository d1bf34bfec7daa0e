using System;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBSeed
{
	public partial class __Global
	{
		/// <summary>
		/// SEED (RFC 4269) over BouncyCastle's SeedEngine: encrypts (Direction 0) or decrypts
		/// (Direction 1) the block given as the four little-endian words of its 16 bytes.
		/// </summary>
		public static void SeedCoding(ref uint B0, ref uint B1, ref uint B2, ref uint B3, byte[] Key, int Direction)
		{
			SeedEngine Engine = new SeedEngine();
			Engine.Init(Direction == 0, new KeyParameter(Key));
			byte[] Block = new byte[16];
			BitConverter.GetBytes(B0).CopyTo(Block, 0);
			BitConverter.GetBytes(B1).CopyTo(Block, 4);
			BitConverter.GetBytes(B2).CopyTo(Block, 8);
			BitConverter.GetBytes(B3).CopyTo(Block, 12);
			Engine.ProcessBlock(Block, 0, Block, 0);
			B0 = BitConverter.ToUInt32(Block, 0);
			B1 = BitConverter.ToUInt32(Block, 4);
			B2 = BitConverter.ToUInt32(Block, 8);
			B3 = BitConverter.ToUInt32(Block, 12);
		}
	}
}
