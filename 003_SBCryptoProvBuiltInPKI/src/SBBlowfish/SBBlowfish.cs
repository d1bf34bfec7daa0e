using System;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBBlowfish
{
	/// <summary>
	/// A Blowfish key set up for use: BouncyCastle's BlowfishEngine holds the P-array and
	/// S-boxes; after the expensive key setup (EksInitialize) they are held in P and S instead.
	/// </summary>
	public struct TSBBlowfishContext
	{
		internal BlowfishEngine Engine;
		internal uint[] P;
		internal uint[] S;
	}

	public partial class __Global
	{
		public static void Initialize(ref TSBBlowfishContext Context, byte[] Key)
		{
			Context.Engine = new BlowfishEngine();
			Context.Engine.Init(true, new KeyParameter(Key));
		}

		/// <summary>
		/// Encrypts the block whose halves are L and R (big-endian words, as Blowfish defines).
		/// </summary>
		public static void EncryptBlock(ref TSBBlowfishContext Context, ref uint L, ref uint R)
		{
			if (Context.Engine == null)
			{
				Encipher(Context.P, Context.S, ref L, ref R);
				return;
			}
			byte[] Block = new byte[8];
			System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(Block.AsSpan(0), L);
			System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(Block.AsSpan(4), R);
			Context.Engine.ProcessBlock(Block, 0, Block, 0);
			L = System.Buffers.Binary.BinaryPrimitives.ReadUInt32BigEndian(Block.AsSpan(0));
			R = System.Buffers.Binary.BinaryPrimitives.ReadUInt32BigEndian(Block.AsSpan(4));
		}
	}
}
