using System;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBCamellia
{
	/// <summary>
	/// A Camellia key set up for one direction; BouncyCastle's CamelliaEngine holds the subkeys.
	/// </summary>
	public struct TSBCamelliaExpandedKey
	{
		internal CamelliaEngine Engine;
	}

	public partial class __Global
	{
		static TSBCamelliaExpandedKey ExpandKey(byte[] Key, bool Encryption)
		{
			TSBCamelliaExpandedKey result = new TSBCamelliaExpandedKey();
			result.Engine = new CamelliaEngine();
			result.Engine.Init(Encryption, new KeyParameter(Key));
			return result;
		}

		public static void ExpandKeyForEncryption(byte[] Key, out TSBCamelliaExpandedKey ExpandedKey)
		{
			ExpandedKey = ExpandKey(Key, true);
		}

		public static void ExpandKeyForDecryption(byte[] Key, out TSBCamelliaExpandedKey ExpandedKey)
		{
			ExpandedKey = ExpandKey(Key, false);
		}

		/// <summary>
		/// Runs the block (the four little-endian words of its 16 bytes) through the key's
		/// direction; the engine knows the key length, so LongKey needs no handling here.
		/// </summary>
		public static void EncryptBlock(ref uint B0, ref uint B1, ref uint B2, ref uint B3, TSBCamelliaExpandedKey ExpandedKey, bool LongKey)
		{
			byte[] Block = new byte[16];
			BitConverter.GetBytes(B0).CopyTo(Block, 0);
			BitConverter.GetBytes(B1).CopyTo(Block, 4);
			BitConverter.GetBytes(B2).CopyTo(Block, 8);
			BitConverter.GetBytes(B3).CopyTo(Block, 12);
			lock (ExpandedKey.Engine)
				ExpandedKey.Engine.ProcessBlock(Block, 0, Block, 0);
			B0 = BitConverter.ToUInt32(Block, 0);
			B1 = BitConverter.ToUInt32(Block, 4);
			B2 = BitConverter.ToUInt32(Block, 8);
			B3 = BitConverter.ToUInt32(Block, 12);
		}
	}
}
