using System;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBCAST128
{
	/// <summary>
	/// CAST-128 (RFC 2144, 16 rounds) over BouncyCastle's Cast5Engine. An expanded key holds the
	/// 16 key bytes as four little-endian words; blocks are the two little-endian words of the
	/// 8 bytes.
	/// </summary>
	public partial class __Global
	{
		public static void ExpandKey(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandedKey = new uint[4];
			Buffer.BlockCopy(Key, 0, ExpandedKey, 0, Math.Min(Key.Length, 16));
		}

		static void Process(ref uint B0, ref uint B1, uint[] ExpandedKey, bool Encryption)
		{
			byte[] Key = new byte[16];
			Buffer.BlockCopy(ExpandedKey, 0, Key, 0, 16);
			Cast5Engine Engine = new Cast5Engine();
			Engine.Init(Encryption, new KeyParameter(Key));
			byte[] Block = new byte[8];
			BitConverter.GetBytes(B0).CopyTo(Block, 0);
			BitConverter.GetBytes(B1).CopyTo(Block, 4);
			Engine.ProcessBlock(Block, 0, Block, 0);
			B0 = BitConverter.ToUInt32(Block, 0);
			B1 = BitConverter.ToUInt32(Block, 4);
		}

		public static void Encrypt16(ref uint B0, ref uint B1, ref uint[] ExpandedKey)
		{
			Process(ref B0, ref B1, ExpandedKey, true);
		}

		public static void Decrypt16(ref uint B0, ref uint B1, ref uint[] ExpandedKey)
		{
			Process(ref B0, ref B1, ExpandedKey, false);
		}
	}
}
