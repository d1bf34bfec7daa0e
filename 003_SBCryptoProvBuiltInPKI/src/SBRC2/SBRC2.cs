using System;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBRC2
{
	/// <summary>
	/// RC2 (RFC 2268) over BouncyCastle's RC2Engine, with an effective key length of eight bits
	/// a key byte. An expanded key holds the key bytes, one a word; blocks are given as the two
	/// little-endian words of the 8 bytes.
	/// </summary>
	public partial class __Global
	{
		public static void ExpandKey(byte[] Key, out ushort[] ExpandedKey)
		{
			ExpandedKey = new ushort[Key.Length];
			for (int i = 0; i < Key.Length; i++)
				ExpandedKey[i] = Key[i];
		}

		static void Process(ref uint B0, ref uint B1, ushort[] ExpandedKey, bool Encryption)
		{
			byte[] Key = new byte[ExpandedKey.Length];
			for (int i = 0; i < Key.Length; i++)
				Key[i] = (byte)ExpandedKey[i];
			RC2Engine Engine = new RC2Engine();
			Engine.Init(Encryption, new RC2Parameters(Key, Key.Length * 8));
			byte[] Block = new byte[8];
			BitConverter.GetBytes(B0).CopyTo(Block, 0);
			BitConverter.GetBytes(B1).CopyTo(Block, 4);
			Engine.ProcessBlock(Block, 0, Block, 0);
			B0 = BitConverter.ToUInt32(Block, 0);
			B1 = BitConverter.ToUInt32(Block, 4);
		}

		public static void Encrypt(ref uint B0, ref uint B1, ushort[] ExpandedKey)
		{
			Process(ref B0, ref B1, ExpandedKey, true);
		}

		public static void Decrypt(ref uint B0, ref uint B1, ushort[] ExpandedKey)
		{
			Process(ref B0, ref B1, ExpandedKey, false);
		}
	}
}
