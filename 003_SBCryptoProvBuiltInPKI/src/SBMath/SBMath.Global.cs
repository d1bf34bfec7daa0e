using System;
using System.Numerics;
using System.Security.Cryptography;

namespace SBMath
{
	/// <summary>
	/// Reports progress of a long computation; setting Cancel stops it.
	/// </summary>
	public delegate void TSBMathProgressFunc(long Total, long Current, object Data, ref bool Cancel);

	/// <summary>
	/// The big-integer routines over TLInt. A TLInt keeps its magnitude in Digits[0..Length-1],
	/// least significant word first, and Sign set when the value is negative. The arithmetic is
	/// done by System.Numerics.BigInteger, primality by BouncyCastle.
	/// </summary>
	public partial class __Global
	{
		const int PrimeCertainty = 100;

		internal static BigInteger ToBigInteger(TLInt A)
		{
			byte[] Bytes = new byte[A.Length * 4];
			Buffer.BlockCopy(A.Digits, 0, Bytes, 0, Bytes.Length);
			BigInteger result = new BigInteger(Bytes, true, false);
			return A.Sign ? -result : result;
		}

		internal static void FromBigInteger(BigInteger Value, TLInt Dest)
		{
			byte[] Bytes = BigInteger.Abs(Value).ToByteArray(true, false);
			int Words = Math.Max(1, (Bytes.Length + 3) / 4);
			if (Words > Dest.Digits.Length)
				throw new EElMathException("Number too long");
			int Old = Dest.Length;
			Array.Clear(Dest.Digits, 0, Math.Max(Old, Words));
			Buffer.BlockCopy(Bytes, 0, Dest.Digits, 0, Bytes.Length);
			Dest.Length = Words;
			Dest.Sign = Value.Sign < 0;
		}

		static Org.BouncyCastle.Math.BigInteger ToBouncyCastle(BigInteger Value)
		{
			return new Org.BouncyCastle.Math.BigInteger(1, BigInteger.Abs(Value).ToByteArray(true, true));
		}

		static BigInteger FromBouncyCastle(Org.BouncyCastle.Math.BigInteger Value)
		{
			return new BigInteger(Value.ToByteArrayUnsigned(), true, true);
		}

		/// <summary>
		/// Creates a number with the value 1.
		/// </summary>
		public static void LCreate(out TLInt A)
		{
			A = new TLInt();
			A.Length = 1;
			A.Digits[0] = 1;
		}

		public static void LDestroy(ref TLInt A)
		{
			A = null;
		}

		public static void LCopy(ref TLInt P, TLInt Q)
		{
			Array.Copy(Q.Digits, P.Digits, Q.Digits.Length);
			P.Length = Q.Length;
			P.Sign = Q.Sign;
		}

		public static void LSwap(ref TLInt A, ref TLInt B)
		{
			TLInt T = A;
			A = B;
			B = T;
		}

		/// <summary>
		/// Sets A from a hexadecimal string, most significant digit first.
		/// </summary>
		public static void LInit(ref TLInt A, string Num)
		{
			FromBigInteger(BigInteger.Parse("0" + Num, System.Globalization.NumberStyles.HexNumber), A);
		}

		/// <summary>
		/// Drops the leading zero words, keeping at least one.
		/// </summary>
		public static void LTrim(ref TLInt A)
		{
			while (A.Length > 1 && A.Digits[A.Length - 1] == 0)
				A.Length--;
		}

		public static bool LNull(TLInt A)
		{
			return ToBigInteger(A).IsZero;
		}

		public static bool LGreater(TLInt A, TLInt B)
		{
			return ToBigInteger(A) > ToBigInteger(B);
		}

		public static bool LEqual(TLInt A, TLInt B)
		{
			return ToBigInteger(A) == ToBigInteger(B);
		}

		public static uint LBitCount(TLInt A)
		{
			return (uint)BigInteger.Abs(ToBigInteger(A)).GetBitLength();
		}

		public static void LAdd(TLInt A, TLInt B, ref TLInt C)
		{
			FromBigInteger(ToBigInteger(A) + ToBigInteger(B), C);
		}

		public static void LAdd(TLInt A, uint B, ref TLInt C)
		{
			FromBigInteger(ToBigInteger(A) + B, C);
		}

		public static void LSub(TLInt A, TLInt B, ref TLInt C)
		{
			FromBigInteger(ToBigInteger(A) - ToBigInteger(B), C);
		}

		public static void LSub(TLInt A, uint B, ref TLInt C)
		{
			FromBigInteger(ToBigInteger(A) - B, C);
		}

		public static void LDec(ref TLInt A)
		{
			FromBigInteger(ToBigInteger(A) - 1, A);
		}

		public static void LMult(TLInt A, TLInt B, ref TLInt C)
		{
			FromBigInteger(ToBigInteger(A) * ToBigInteger(B), C);
		}

		/// <summary>
		/// C = A * B for a one-word B.
		/// </summary>
		public static void LMultSh(TLInt A, uint B, ref TLInt C)
		{
			FromBigInteger(ToBigInteger(A) * B, C);
		}

		/// <summary>
		/// C = A / B and D = A mod B.
		/// </summary>
		public static void LDiv(TLInt A, TLInt B, ref TLInt C, ref TLInt D)
		{
			BigInteger Remainder;
			BigInteger Quotient = BigInteger.DivRem(ToBigInteger(A), ToBigInteger(B), out Remainder);
			FromBigInteger(Quotient, C);
			FromBigInteger(Remainder, D);
		}

		public static void LMod(TLInt A, TLInt B, ref TLInt C)
		{
			FromBigInteger(BigInteger.Remainder(ToBigInteger(A), ToBigInteger(B)), C);
		}

		/// <summary>
		/// C = A mod B in the range 0..B-1, also for a negative A.
		/// </summary>
		public static void LModEx(TLInt A, TLInt B, ref TLInt C)
		{
			BigInteger N = ToBigInteger(B);
			BigInteger R = BigInteger.Remainder(ToBigInteger(A), N);
			if (R.Sign < 0)
				R += BigInteger.Abs(N);
			FromBigInteger(R, C);
		}

		/// <summary>
		/// Res = X ^ E mod N.
		/// </summary>
		public static void LMModPower(TLInt X, TLInt E, TLInt N, ref TLInt Res, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseExceptionOnCancel)
		{
			if (MathOperationCanceled(ProgressFunc, Data))
			{
				if (RaiseExceptionOnCancel)
					throw new EElMathException("Operation canceled");
				return;
			}
			BigInteger Mod = ToBigInteger(N);
			BigInteger Value = BigInteger.ModPow(ToBigInteger(X), ToBigInteger(E), Mod);
			if (Value.Sign < 0)
				Value += Mod;
			FromBigInteger(Value, Res);
		}

		/// <summary>
		/// C = gcd(A, B) and D = A^-1 mod B (zero when A has no inverse modulo B).
		/// </summary>
		public static void LGCD(TLInt A, TLInt B, ref TLInt C, ref TLInt D)
		{
			BigInteger a = ToBigInteger(A), b = ToBigInteger(B);
			BigInteger Gcd = BigInteger.GreatestCommonDivisor(a, b);
			FromBigInteger(Gcd, C);
			if (Gcd.IsOne)
				FromBigInteger(FromBouncyCastle(ToBouncyCastle(a).Mod(ToBouncyCastle(b)).ModInverse(ToBouncyCastle(b))), D);
			else
				FromBigInteger(BigInteger.Zero, D);
		}

		/// <summary>
		/// Dest = Src shifted left by Bits bits.
		/// </summary>
		public static void LShlNum(TLInt Src, TLInt Dest, int Bits)
		{
			FromBigInteger(ToBigInteger(Src) << Bits, Dest);
		}

		/// <summary>
		/// Shifts A left by Words 32-bit words.
		/// </summary>
		public static void LShiftLeft(ref TLInt A, uint Words)
		{
			FromBigInteger(ToBigInteger(A) << (int)(Words * 32), A);
		}

		/// <summary>
		/// Shifts A right by one bit.
		/// </summary>
		public static void LShr(ref TLInt A)
		{
			FromBigInteger(ToBigInteger(A) >> 1, A);
		}

		/// <summary>
		/// Fills A with Len random words.
		/// </summary>
		public static void LGenerate(ref TLInt A, int Len)
		{
			byte[] Bytes = RandomNumberGenerator.GetBytes(Len * 4);
			FromBigInteger(new BigInteger(Bytes, true, false), A);
		}

		public static bool MathOperationCanceled(TSBMathProgressFunc ProgressFunc, object Data)
		{
			bool Cancel = false;
			if (ProgressFunc != null)
				ProgressFunc(0, 0, Data, ref Cancel);
			return Cancel;
		}

		public static bool LIsPrime(TLInt P, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseExceptionOnCancel)
		{
			if (MathOperationCanceled(ProgressFunc, Data))
			{
				if (RaiseExceptionOnCancel)
					throw new EElMathException("Operation canceled");
				return false;
			}
			BigInteger Value = ToBigInteger(P);
			return Value.Sign > 0 && ToBouncyCastle(Value).IsProbablePrime(PrimeCertainty);
		}

		/// <summary>
		/// Generates into P a random prime of Len 32-bit words with its top bit set (top two bits
		/// for an RSA prime, so a product of two has the full length).
		/// </summary>
		public static void LGenPrime(TLInt P, int Len, bool RSAPrime, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseExceptionOnCancel)
		{
			LGenPrimeEx(P, Len * 32, RSAPrime, ProgressFunc, Data, RaiseExceptionOnCancel);
		}

		/// <summary>
		/// Generates into P a random prime of exactly Bits bits.
		/// </summary>
		public static void LGenPrimeEx(TLInt P, int Bits, bool RSAPrime, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseExceptionOnCancel)
		{
			while (true)
			{
				if (MathOperationCanceled(ProgressFunc, Data))
				{
					if (RaiseExceptionOnCancel)
						throw new EElMathException("Operation canceled");
					return;
				}
				byte[] Bytes = RandomNumberGenerator.GetBytes((Bits + 7) / 8);
				BigInteger Candidate = new BigInteger(Bytes, true, true);
				Candidate &= (BigInteger.One << Bits) - 1;
				Candidate |= BigInteger.One << (Bits - 1);
				if (RSAPrime && Bits > 1)
					Candidate |= BigInteger.One << (Bits - 2);
				Candidate |= BigInteger.One;
				if (ToBouncyCastle(Candidate).IsProbablePrime(PrimeCertainty))
				{
					FromBigInteger(Candidate, P);
					return;
				}
			}
		}

		/// <summary>
		/// Keys the RC4 generator of Context from fresh random bytes.
		/// </summary>
		public static void LRC4Init(ref TRC4RandomContext Context)
		{
			byte[] Key = RandomNumberGenerator.GetBytes(32);
			Context.S = new byte[256];
			for (int i = 0; i < 256; i++)
				Context.S[i] = (byte)i;
			int J = 0;
			for (int i = 0; i < 256; i++)
			{
				J = (J + Context.S[i] + Key[i % Key.Length]) & 0xFF;
				byte T = Context.S[i];
				Context.S[i] = Context.S[J];
				Context.S[J] = T;
			}
			Context.I = 0;
			Context.J = 0;
			Context.RandomInit = true;
		}
	}
}
