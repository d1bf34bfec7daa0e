/*
 * Encrypts and decrypts single Serpent blocks through BouncyCastle. ExpandKey only copies the key
 * bytes into row 0 of a uint array. Each block call turns that row back into bytes and initializes
 * a fresh engine with them, so the key schedule runs again for every block.
 */
using System;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBSerpent
{
	/// <summary>
	/// Serpent over BouncyCastle's SerpentEngine. An expanded key is one row holding the key
	/// bytes, one a word; blocks are the four little-endian words of the 16 bytes.
	/// </summary>
	public partial class __Global
	{
		public static void ExpandKey(byte[] Key, ref uint[,] ExpandedKey)
		{
			ExpandedKey = new uint[1, Key.Length];
			for (int i = 0; i < Key.Length; i++)
				ExpandedKey[0, i] = Key[i];
		}

		static void Process(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[,] ExpandedKey, bool Encryption)
		{
			// Each entry is cast back to a byte; ExpandKey stores only byte values, so nothing is
			// lost.
			byte[] Key = new byte[ExpandedKey.GetLength(1)];
			for (int i = 0; i < Key.Length; i++)
				Key[i] = (byte)ExpandedKey[0, i];
			SerpentEngine Engine = new SerpentEngine();
			Engine.Init(Encryption, new KeyParameter(Key));
			byte[] Block = new byte[16];
			// The words are packed in BitConverter's machine byte order, and unpacked the same way
			// after the engine works on the block in place.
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

		public static void EncryptBlock(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[,] ExpandedKey)
		{
			Process(ref B0, ref B1, ref B2, ref B3, ExpandedKey, true);
		}

		public static void DecryptBlock(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[,] ExpandedKey)
		{
			Process(ref B0, ref B1, ref B2, ref B3, ExpandedKey, false);
		}
	}
}
