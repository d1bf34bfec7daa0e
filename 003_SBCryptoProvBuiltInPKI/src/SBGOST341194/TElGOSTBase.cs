using System;
using SBUtils;

namespace SBGOSTCommon
{
	/// <summary>
	/// Common part of the GOST units: the GOST 28147-89 block transform (32 rounds over a 256-bit
	/// key and eight 4-bit substitution boxes), and the buffering that hands the data of Update
	/// calls to a block function one whole block at a time.
	/// </summary>
	public class TElGOSTBase : TSBDisposableBase
	{
		/// <summary>The substitution boxes: row K (0..7) maps the K-th 4 bits of a word.</summary>
		protected internal byte[,] fSubstBlock;
		protected internal uint[] fKey;
		/// <summary>Input kept back until a whole block is there, and how much of it.</summary>
		protected internal byte[] fTail;
		protected internal int fTailLen;

		public TElGOSTBase()
		{
			fKey = new uint[8];
			fTail = new byte[0];
		}

		/// <summary>
		/// Only keeps the boxes: Reset is left to the subclass, whose state does not exist yet.
		/// </summary>
		public TElGOSTBase(byte[,] SubstBlock) : this()
		{
			fSubstBlock = SubstBlock;
		}

		public virtual void Init(byte[,] SubstBlock)
		{
			fSubstBlock = SubstBlock;
			Reset();
		}

		public virtual void Reset()
		{
			fTailLen = 0;
		}

		/// <summary>
		/// Takes the substitution boxes, key and buffered input of Source.
		/// </summary>
		public virtual void Clone(TElGOSTBase Source)
		{
			fSubstBlock = Source.fSubstBlock;
			fKey = (uint[])Source.fKey.Clone();
			fTail = SBUtils.__Global.CloneArray(Source.fTail);
			fTailLen = Source.fTailLen;
		}

		public virtual TElGOSTBase.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		/// <summary>
		/// The key: 32 bytes read as eight little-endian 32-bit words.
		/// </summary>
		protected internal void int_SetKey(byte[] Key)
		{
			for (int I = 0; I < 8; I++)
				fKey[I] = (uint)(Key[I * 4] | (Key[I * 4 + 1] << 8) | (Key[I * 4 + 2] << 16) | (Key[I * 4 + 3] << 24));
		}

		uint Step(uint N, uint K)
		{
			uint T = unchecked(N + K);
			uint R = 0;
			for (int I = 0; I < 8; I++)
				R |= (uint)fSubstBlock[I, (T >> (4 * I)) & 15] << (4 * I);
			return (R << 11) | (R >> 21);
		}

		/// <summary>
		/// Encrypts the 8-byte block at InIdx into Out at OutIdx (the halves little-endian): key
		/// words 0..7 three times, then 7..0.
		/// </summary>
		protected internal void int_Encrypt(byte[] In, int InIdx, ref byte[] Out, int OutIdx)
		{
			Crypt(In, InIdx, Out, OutIdx, false);
		}

		/// <summary>
		/// Decrypts the 8-byte block at InIdx into Out at OutIdx: key words 0..7 once, then 7..0
		/// three times.
		/// </summary>
		protected internal void int_Decrypt(byte[] In, int InIdx, ref byte[] Out, int OutIdx)
		{
			Crypt(In, InIdx, Out, OutIdx, true);
		}

		void Crypt(byte[] In, int InIdx, byte[] Out, int OutIdx, bool Decrypt)
		{
			uint N1 = (uint)(In[InIdx] | (In[InIdx + 1] << 8) | (In[InIdx + 2] << 16) | (In[InIdx + 3] << 24));
			uint N2 = (uint)(In[InIdx + 4] | (In[InIdx + 5] << 8) | (In[InIdx + 6] << 16) | (In[InIdx + 7] << 24));
			for (int I = 0; I < 32; I++)
			{
				bool Forward = Decrypt ? I < 8 : I < 24;
				uint T = Step(N1, fKey[Forward ? (I & 7) : (7 - (I & 7))]) ^ N2;
				N2 = N1;
				N1 = T;
			}
			// The last round is not swapped: N2 comes first.
			WriteWord(N2, Out, OutIdx);
			WriteWord(N1, Out, OutIdx + 4);
		}

		/// <summary>The key as the 32 bytes it was set from.</summary>
		protected internal byte[] KeyBytes()
		{
			byte[] Result = new byte[32];
			for (int I = 0; I < 8; I++)
				WriteWord(fKey[I], Result, I * 4);
			return Result;
		}

		static void WriteWord(uint V, byte[] Out, int Idx)
		{
			Out[Idx] = (byte)V;
			Out[Idx + 1] = (byte)(V >> 8);
			Out[Idx + 2] = (byte)(V >> 16);
			Out[Idx + 3] = (byte)(V >> 24);
		}

		/// <summary>
		/// Hands Len bytes from StartIdx to BlockFunc one block (the unit's block size) at a time,
		/// first completing the kept-back tail; what does not fill a block is kept in fTail.
		/// </summary>
		protected internal void Process_Data(byte[] In_Buf, int StartIdx, int Len, Action<byte[], int> BlockFunc)
		{
			int BlockSize = (int)GetMetaClass().GetBlockSize();
			if (fTail == null || fTail.Length < BlockSize)
				GetMetaClass().SetLength_BA(ref fTail, BlockSize);
			if (fTailLen > 0)
			{
				int Fill = Math.Min(BlockSize - fTailLen, Len);
				Array.Copy(In_Buf, StartIdx, fTail, fTailLen, Fill);
				fTailLen += Fill;
				StartIdx += Fill;
				Len -= Fill;
				if (fTailLen < BlockSize)
					return;
				BlockFunc(fTail, 0);
				fTailLen = 0;
			}
			while (Len >= BlockSize)
			{
				BlockFunc(In_Buf, StartIdx);
				StartIdx += BlockSize;
				Len -= BlockSize;
			}
			if (Len > 0)
			{
				Array.Copy(In_Buf, StartIdx, fTail, 0, Len);
				fTailLen = Len;
			}
		}

		/// <summary>
		/// The class reference: the unit's sizes and the array helpers its code calls through
		/// GetMetaClass().
		/// </summary>
		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public virtual Type ActualType
			{
				get { return typeof(TElGOSTBase); }
			}

			protected internal virtual uint GetBlockSize()
			{
				return (uint)__Global.c_GOST_BlockSize;
			}

			public virtual int BlockSize()
			{
				return __Global.c_GOST_BlockSize;
			}

			public virtual int KeySize()
			{
				return __Global.c_GOST_KeySize;
			}

			/// <summary>
			/// Substitution boxes from their 128-digit hex form: 16 groups of four bytes, group J
			/// holding entry J of boxes 1..8, one hex digit each.
			/// </summary>
			public byte[,] MakeSubstBlock(string SubstBlockHex)
			{
				byte[,] Result = new byte[8, 16];
				for (int J = 0; J < 16; J++)
					for (int K = 0; K < 8; K++)
						Result[K, J] = (byte)Convert.ToInt32(SubstBlockHex.Substring(J * 8 + K, 1), 16);
				return Result;
			}

			public void SetLength_BA(ref byte[] Arr, int Len)
			{
				SBUtils.__Global.SetLength(ref Arr, Len);
			}

			public void FillArray(ref byte[] Arr, byte Value)
			{
				for (int I = 0; I < Arr.Length; I++)
					Arr[I] = Value;
			}

			public void ArrayCopy(byte[] Src, int SrcIdx, ref byte[] Dst, int DstIdx, int Count)
			{
				Array.Copy(Src, SrcIdx, Dst, DstIdx, Count);
			}
		}
	}
}
