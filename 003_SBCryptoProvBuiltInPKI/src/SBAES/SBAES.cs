/*
 * Wraps BouncyCastle's AesEngine behind word-oriented entry points. ExpandKey only packs the key
 * bytes into words. GetEngine turns those words back into bytes and builds an initialised engine
 * on the first use of each array and direction, cached so the engine lives as long as the array.
 * Block calls convert four words to 16 bytes, run one block under a lock on the engine, and
 * convert the result back.
 */
using System;
using System.Runtime.CompilerServices;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBAES
{
	/// <summary>
	/// AES (FIPS-197) over expanded keys. An expanded key holds the key as words, four bytes
	/// each packed little-endian; the round keys and the block work come from BouncyCastle's
	/// AesEngine, one per expanded key and direction, so the decryption form of a key is the same
	/// array. Blocks given as four words are the block bytes read little-endian.
	/// </summary>
	public partial class __Global
	{
		/// <summary>
		/// Keyed by array identity, not contents: two arrays holding the same key get separate
		/// engines, and an entry goes away when its array is collected.
		/// </summary>
		static readonly ConditionalWeakTable<uint[], AesEngine> EncryptEngines = new ConditionalWeakTable<uint[], AesEngine>();
		static readonly ConditionalWeakTable<uint[], AesEngine> DecryptEngines = new ConditionalWeakTable<uint[], AesEngine>();

		static uint[] ExpandKey(byte[] Key, int KeyLen)
		{
			// Gives KeyLen/4 words, each built from four key bytes by BitConverter. On a
			// little-endian machine, bytes 00 01 02 03 give 0x03020100.
			uint[] W = new uint[KeyLen / 4];
			for (int i = 0; i < W.Length; i++)
				W[i] = BitConverter.ToUInt32(Key, i * 4);
			return W;
		}

		static AesEngine GetEngine(uint[] Key, bool Encryption)
		{
			ConditionalWeakTable<uint[], AesEngine> Table = Encryption ? EncryptEngines : DecryptEngines;
			// GetValue runs the factory only when the array has no entry yet; the factory undoes
			// ExpandKey to recover the raw key bytes.
			return Table.GetValue(Key, K =>
			{
				byte[] Raw = new byte[K.Length * 4];
				for (int i = 0; i < K.Length; i++)
					BitConverter.GetBytes(K[i]).CopyTo(Raw, i * 4);
				AesEngine Engine = new AesEngine();
				Engine.Init(Encryption, new KeyParameter(Raw));
				return Engine;
			});
		}

		static void ProcessWords(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key, bool Encryption)
		{
			byte[] Block = new byte[16];
			BitConverter.GetBytes(B0).CopyTo(Block, 0);
			BitConverter.GetBytes(B1).CopyTo(Block, 4);
			BitConverter.GetBytes(B2).CopyTo(Block, 8);
			BitConverter.GetBytes(B3).CopyTo(Block, 12);
			AesEngine Engine = GetEngine(Key, Encryption);
			// One engine is shared by every caller holding the same array, so block processing on
			// it is serialised.
			lock (Engine)
				Engine.ProcessBlock(Block, 0, Block, 0);
			B0 = BitConverter.ToUInt32(Block, 0);
			B1 = BitConverter.ToUInt32(Block, 4);
			B2 = BitConverter.ToUInt32(Block, 8);
			B3 = BitConverter.ToUInt32(Block, 12);
		}

		public static void ExpandKeyForEncryption128(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandedKey = ExpandKey(Key, 16);
		}

		public static void ExpandKeyForEncryption192(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandedKey = ExpandKey(Key, 24);
		}

		public static void ExpandKeyForEncryption256(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandedKey = ExpandKey(Key, 32);
		}

		/// <summary>
		/// Empty, so the output of ExpandKeyForEncryption goes to the Decrypt methods unchanged.
		/// </summary>
		public static void ExpandKeyForDecryption128(ref uint[] ExpandedKey)
		{
		}

		public static void ExpandKeyForDecryption192(ref uint[] ExpandedKey)
		{
		}

		public static void ExpandKeyForDecryption256(ref uint[] ExpandedKey)
		{
		}

		/// <summary>
		/// The 128, 192 and 256 variants run the same code; the key size comes from the length of
		/// the array.
		/// </summary>
		public static void Encrypt128(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			ProcessWords(ref B0, ref B1, ref B2, ref B3, Key, true);
		}

		public static void Encrypt192(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			ProcessWords(ref B0, ref B1, ref B2, ref B3, Key, true);
		}

		public static void Encrypt256(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			ProcessWords(ref B0, ref B1, ref B2, ref B3, Key, true);
		}

		public static void Decrypt128(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			ProcessWords(ref B0, ref B1, ref B2, ref B3, Key, false);
		}

		public static void Decrypt192(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			ProcessWords(ref B0, ref B1, ref B2, ref B3, Key, false);
		}

		public static void Decrypt256(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			ProcessWords(ref B0, ref B1, ref B2, ref B3, Key, false);
		}

		/// <summary>
		/// Encrypts the 16-byte block InBuf into a new OutBuf.
		/// </summary>
		public static void Encrypt128(byte[] InBuf, uint[] Key, out byte[] OutBuf)
		{
			OutBuf = new byte[16];
			AesEngine Engine = GetEngine(Key, true);
			lock (Engine)
				Engine.ProcessBlock(InBuf, 0, OutBuf, 0);
		}
	}
}
