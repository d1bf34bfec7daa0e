using System;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBDES
{
	/// <summary>
	/// DES over BouncyCastle's DesEngine. An expanded key is three words: the direction (1 to
	/// encrypt, 0 to decrypt) and the eight key bytes read little-endian, so Encrypt with a
	/// decryption key decrypts. Blocks are given as the two little-endian words of the 8 bytes.
	/// </summary>
	public partial class __Global
	{
		static uint[] ExpandKey(byte[] Key, bool Encryption)
		{
			return new uint[] { Encryption ? 1u : 0u, BitConverter.ToUInt32(Key, 0), BitConverter.ToUInt32(Key, 4) };
		}

		public static void ExpandKeyForEncryption(byte[] Key, ref uint[] ExpandedKey)
		{
			ExpandedKey = ExpandKey(Key, true);
		}

		public static void ExpandKeyForDecryption(byte[] Key, ref uint[] ExpandedKey)
		{
			ExpandedKey = ExpandKey(Key, false);
		}

		public static void Encrypt(ref uint B0, ref uint B1, uint[] ExpandedKey)
		{
			byte[] Key = new byte[8];
			BitConverter.GetBytes(ExpandedKey[1]).CopyTo(Key, 0);
			BitConverter.GetBytes(ExpandedKey[2]).CopyTo(Key, 4);
			DesEngine Engine = new DesEngine();
			Engine.Init(ExpandedKey[0] == 1, new KeyParameter(Key));
			byte[] Block = new byte[8];
			BitConverter.GetBytes(B0).CopyTo(Block, 0);
			BitConverter.GetBytes(B1).CopyTo(Block, 4);
			Engine.ProcessBlock(Block, 0, Block, 0);
			B0 = BitConverter.ToUInt32(Block, 0);
			B1 = BitConverter.ToUInt32(Block, 4);
		}

		/// <summary>
		/// Three DES passes, one under each key in turn (E-D-E when Key2 is a decryption key).
		/// </summary>
		public static void EncryptEDE(ref uint B0, ref uint B1, uint[] Key1, uint[] Key2, uint[] Key3)
		{
			Encrypt(ref B0, ref B1, Key1);
			Encrypt(ref B0, ref B1, Key2);
			Encrypt(ref B0, ref B1, Key3);
		}
	}
}
