using System;
using System.Runtime.InteropServices;

namespace SBConstants
{
	/// <summary>
	/// A constant byte string written as text: each character of the source string stands for one
	/// byte (its low eight bits), so "\u0004" + "\u0080" is the two bytes 04 80. The library keys
	/// properties and OIDs with it and joins it with '+' into byte arrays.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public sealed class TBufferTypeConst
	{
		private readonly byte[] FData;

		public TBufferTypeConst(byte[] Data)
		{
			FData = Data == null ? new byte[0] : (byte[])Data.Clone();
		}

		public TBufferTypeConst(string S)
		{
			int Len = S == null ? 0 : S.Length;
			FData = new byte[Len];
			for (int i = 0; i < Len; i++)
				FData[i] = (byte)S[i];
		}

		public int Length()
		{
			return FData.Length;
		}

		private static byte[] BytesOf(TBufferTypeConst V)
		{
			return ReferenceEquals(V, null) ? new byte[0] : V.FData;
		}

		public static implicit operator TBufferTypeConst(string S)
		{
			return new TBufferTypeConst(S);
		}

		public static implicit operator TBufferTypeConst(char C)
		{
			return new TBufferTypeConst(new byte[] { (byte)C });
		}

		public static explicit operator TBufferTypeConst(byte B)
		{
			return new TBufferTypeConst(new byte[] { B });
		}

		public static implicit operator TBufferTypeConst(byte[] Data)
		{
			return new TBufferTypeConst(Data);
		}

		/// <summary>
		/// Every conversion hands out a fresh array, so a caller that writes into the result leaves
		/// the constant unchanged.
		/// </summary>
		public static implicit operator byte[](TBufferTypeConst V)
		{
			return (byte[])BytesOf(V).Clone();
		}

		public static TBufferTypeConst operator +(TBufferTypeConst A, TBufferTypeConst B)
		{
			byte[] a = BytesOf(A), b = BytesOf(B);
			byte[] r = new byte[a.Length + b.Length];
			Buffer.BlockCopy(a, 0, r, 0, a.Length);
			Buffer.BlockCopy(b, 0, r, a.Length, b.Length);
			return new TBufferTypeConst(r);
		}
	}
}
