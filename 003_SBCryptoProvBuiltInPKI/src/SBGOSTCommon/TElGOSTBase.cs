using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBGOSTCommon
{
	/// <summary>
	/// Called by Process_Data for each full block of the input.
	/// </summary>
	public delegate void TSBGOSTProcessBlockFunc(byte[] InBuf, int StartIdx);

	/// <summary>
	/// Common base of the GOST 28147-89 cipher (TElGOST) and the GOST R 34.11-94 hash (TElGOSTMD):
	/// it holds the S-boxes and the 256-bit key, runs the 32-round block transform
	/// (BouncyCastle's Gost28147Engine) and buffers partial blocks in fTail.
	/// </summary>
	public class TElGOSTBase
	{
		/// <summary>S-boxes, 8 rows (S1..S8) of 16 entries.</summary>
		protected internal byte[,] fSubstBlock;
		protected internal byte[] fKey;
		protected internal byte[] fTail;
		protected internal int fTailLen;
		private Gost28147Engine fEncEngine;
		private Gost28147Engine fDecEngine;

		public TElGOSTBase(byte[,] SubstBlock)
		{
			Init(SubstBlock);
		}

		/// <summary>Installs new S-boxes; the key stays.</summary>
		public virtual void Init(byte[,] SubstBlock)
		{
			fSubstBlock = (byte[,])SubstBlock.Clone();
			fEncEngine = null;
			fDecEngine = null;
		}

		public virtual void Reset()
		{
			fTailLen = 0;
		}

		public virtual void Clone(TElGOSTBase Source)
		{
			fSubstBlock = (byte[,])Source.fSubstBlock.Clone();
			fKey = SBUtils.__Global.CloneArray(Source.fKey);
			fTail = SBUtils.__Global.CloneArray(Source.fTail);
			fTailLen = Source.fTailLen;
			fEncEngine = null;
			fDecEngine = null;
		}

		public virtual void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref fKey, ref fTail);
			fEncEngine = null;
			fDecEngine = null;
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		private byte[] SBoxBytes()
		{
			byte[] res = new byte[128];
			for (int i = 0; i < 8; i++)
				for (int j = 0; j < 16; j++)
					res[i * 16 + j] = fSubstBlock[i, j];
			return res;
		}

		/// <summary>Sets the 32-byte key (eight little-endian words).</summary>
		protected internal void int_SetKey(byte[] Key)
		{
			fKey = SBUtils.__Global.CloneArray(Key);
			fEncEngine = null;
			fDecEngine = null;
		}

		private Gost28147Engine Engine(bool ForEncryption)
		{
			Gost28147Engine e = ForEncryption ? fEncEngine : fDecEngine;
			if (e == null)
			{
				e = new Gost28147Engine();
				e.Init(ForEncryption, new ParametersWithSBox(new KeyParameter(fKey, 0, 32), SBoxBytes()));
				if (ForEncryption)
					fEncEngine = e;
				else
					fDecEngine = e;
			}
			return e;
		}

		/// <summary>Encrypts one 8-byte block (simple substitution) from InBuf into OutBuf.</summary>
		protected internal void int_Encrypt(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx)
		{
			Engine(true).ProcessBlock(InBuf, In_StartIdx, OutBuf, Out_StartIdx);
		}

		protected internal void int_Decrypt(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx)
		{
			Engine(false).ProcessBlock(InBuf, In_StartIdx, OutBuf, Out_StartIdx);
		}

		/// <summary>
		/// Feeds Len bytes to ProcessBlock one block (GetBlockSize() bytes) at a time; what is
		/// left over waits in fTail for the next call.
		/// </summary>
		protected internal void Process_Data(byte[] InBuf, int StartIndex, int Len, TSBGOSTProcessBlockFunc ProcessBlock)
		{
			int bs = (int)GetMetaClass().GetBlockSize();
			if (fTail == null || fTail.Length < bs)
				SBUtils.__Global.SetLength(ref fTail, bs);
			if (fTailLen > 0)
			{
				int n = Math.Min(bs - fTailLen, Len);
				Array.Copy(InBuf, StartIndex, fTail, fTailLen, n);
				fTailLen += n;
				StartIndex += n;
				Len -= n;
				if (fTailLen < bs)
					return;
				ProcessBlock(fTail, 0);
				fTailLen = 0;
			}
			while (Len >= bs)
			{
				ProcessBlock(InBuf, StartIndex);
				StartIndex += bs;
				Len -= bs;
			}
			if (Len > 0)
			{
				Array.Copy(InBuf, StartIndex, fTail, 0, Len);
				fTailLen = Len;
			}
		}

		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public static MetaClass Instance
			{
				get { return fInstance; }
			}

			public virtual Type ActualType
			{
				get { return typeof(TElGOSTBase); }
			}

			protected internal virtual uint GetBlockSize()
			{
				return 8;
			}

			/// <summary>Block size in bytes.</summary>
			public int BlockSize()
			{
				return (int)GetBlockSize();
			}

			/// <summary>Key size in bytes.</summary>
			public int KeySize()
			{
				return 32;
			}

			/// <summary>
			/// Builds the S-boxes from 128 characters, column by column: characters 8k..8k+7 are
			/// entry k of S1..S8. A character is either a hex digit or a byte holding the value.
			/// </summary>
			public byte[,] MakeSubstBlock(string Value)
			{
				byte[,] res = new byte[8, 16];
				for (int i = 0; i < 128 && i < Value.Length; i++)
				{
					char c = Value[i];
					int v;
					if (c >= '0' && c <= '9')
						v = c - '0';
					else if (c >= 'A' && c <= 'F')
						v = c - 'A' + 10;
					else if (c >= 'a' && c <= 'f')
						v = c - 'a' + 10;
					else
						v = c & 0x0F;
					res[i % 8, i / 8] = (byte)v;
				}
				return res;
			}

			public void ArrayCopy(byte[] Src, int SrcIdx, ref byte[] Dst, int DstIdx, int Count)
			{
				Array.Copy(Src, SrcIdx, Dst, DstIdx, Count);
			}

			public void SetLength_BA(ref byte[] Arr, int Len)
			{
				SBUtils.__Global.SetLength(ref Arr, Len);
			}

			public void FillArray(ref byte[] Arr, byte Value)
			{
				for (int i = 0; i < Arr.Length; i++)
					Arr[i] = Value;
			}
		}
	}
}
