/*
 * Encrypts and decrypts single 16-byte Twofish blocks held as four 32-bit words, using
 * BouncyCastle's TwofishEngine. ExpandKey stores a copy of the key bytes. EncryptBlock and
 * DecryptBlock both call Process. Process builds and initialises a fresh engine from those bytes
 * on every call, packs the words into a block, transforms it in place and unpacks the result into
 * the same words.
 */
using System;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBTwofish
{
	/// <summary>
	/// A Twofish key: the key bytes, from which BouncyCastle's TwofishEngine builds its subkeys.
	/// </summary>
	public struct TTwofishExpandedKey
	{
		internal byte[] Key;
	}

	public partial class __Global
	{
		public static void ExpandKey(byte[] Key, ref TTwofishExpandedKey ExpandedKey)
		{
			// A copy, so later changes to the caller's array do not alter the stored key.
			ExpandedKey.Key = (byte[])Key.Clone();
		}

		static void Process(TTwofishExpandedKey ExpandedKey, bool Encryption, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			TwofishEngine Engine = new TwofishEngine();
			Engine.Init(Encryption, new KeyParameter(ExpandedKey.Key));
			byte[] Block = new byte[16];
			// BitConverter follows the machine's byte order, so on little-endian hosts B0 is block
			// bytes 0 to 3, least significant first.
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

		/// <summary>
		/// Encrypts the block given as the four little-endian words of its 16 bytes.
		/// </summary>
		public static void EncryptBlock(TTwofishExpandedKey ExpandedKey, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			Process(ExpandedKey, true, ref B0, ref B1, ref B2, ref B3);
		}

		public static void DecryptBlock(TTwofishExpandedKey ExpandedKey, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			Process(ExpandedKey, false, ref B0, ref B1, ref B2, ref B3);
		}
	}
}
