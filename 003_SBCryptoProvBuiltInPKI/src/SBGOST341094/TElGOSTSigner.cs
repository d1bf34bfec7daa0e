using System;
using SBMath;

namespace SBGOST341094
{
	/// <summary>
	/// GOST R 34.10-94 signatures over the domain values P, Q, A: key generation, signing and
	/// verification. The hash is a big-endian number (the callers turn the GOST byte order
	/// round); a signature is s then r, each as long as Q, big-endian (RFC 4491).
	/// </summary>
	public class TElGOSTSigner
	{
		/// <summary>A random value in 1..Q-1.</summary>
		static void RandomBelow(TLInt Q, ref TLInt Value)
		{
			TLInt Tmp;
			SBMath.__Global.LCreate(out Tmp);
			try
			{
				do
				{
					// Two extra words make the reduction mod Q close to uniform.
					SBMath.__Global.LGenerate(ref Tmp, Q.Length + 2);
					SBMath.__Global.LMod(Tmp, Q, ref Value);
				}
				while (SBMath.__Global.LNull(Value));
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Tmp);
			}
		}

		/// <summary>The hash modulo Q, 1 in place of 0.</summary>
		static void HashValue(byte[] Hash, TLInt Q, ref TLInt E)
		{
			TLInt Tmp;
			SBMath.__Global.LCreate(out Tmp);
			try
			{
				SBUtils.__Global.PointerToLInt(ref Tmp, Hash, Hash == null ? 0 : Hash.Length);
				SBMath.__Global.LMod(Tmp, Q, ref E);
				if (SBMath.__Global.LNull(E))
					SBMath.__Global.LInit(ref E, "1");
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Tmp);
			}
		}

		static int ByteLength(TLInt Q)
		{
			return (int)((SBMath.__Global.LBitCount(Q) + 7) >> 3);
		}

		/// <summary>
		/// The secret X in 1..Q-1 and the public Y = A^X mod P.
		/// </summary>
		public static void Generate_Keys(TLInt P, TLInt Q, TLInt A, ref TLInt X, ref TLInt Y)
		{
			RandomBelow(Q, ref X);
			SBMath.__Global.LMModPower(A, X, P, ref Y, null, null, false);
		}

		/// <summary>
		/// r = (A^k mod P) mod Q, s = (X*r + k*e) mod Q for a random k, e the hash mod Q.
		/// </summary>
		public static byte[] Sign(byte[] Hash, TLInt P, TLInt Q, TLInt A, TLInt X)
		{
			TLInt E, K, R, S, Tmp, Tmp2;
			SBMath.__Global.LCreate(out E);
			SBMath.__Global.LCreate(out K);
			SBMath.__Global.LCreate(out R);
			SBMath.__Global.LCreate(out S);
			SBMath.__Global.LCreate(out Tmp);
			SBMath.__Global.LCreate(out Tmp2);
			try
			{
				HashValue(Hash, Q, ref E);
				do
				{
					RandomBelow(Q, ref K);
					SBMath.__Global.LMModPower(A, K, P, ref Tmp, null, null, false);
					SBMath.__Global.LMod(Tmp, Q, ref R);
					SBMath.__Global.LMult(X, R, ref Tmp);
					SBMath.__Global.LMult(K, E, ref Tmp2);
					SBMath.__Global.LAdd(Tmp, Tmp2, ref K);
					SBMath.__Global.LMod(K, Q, ref S);
				}
				while (SBMath.__Global.LNull(R) || SBMath.__Global.LNull(S));
				int Len = ByteLength(Q);
				byte[] Result = new byte[Len * 2];
				WriteRight(S, Result, 0, Len);
				WriteRight(R, Result, Len, Len);
				return Result;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref E);
				SBMath.__Global.LDestroy(ref K);
				SBMath.__Global.LDestroy(ref R);
				SBMath.__Global.LDestroy(ref S);
				SBMath.__Global.LDestroy(ref Tmp);
				SBMath.__Global.LDestroy(ref Tmp2);
			}
		}

		/// <summary>Value big-endian, right-aligned in Len bytes at Index.</summary>
		static void WriteRight(TLInt Value, byte[] Buffer, int Index, int Len)
		{
			byte[] Bytes = null;
			SBUtils.__Global.LIntToPointer(Value, ref Bytes);
			int Size = Bytes.Length;
			int Start = 0;
			while (Size - Start > Len && Bytes[Start] == 0)
				Start++;
			Array.Copy(Bytes, Start, Buffer, Index + Len - (Size - Start), Size - Start);
		}

		/// <summary>
		/// With v = e^-1 mod Q: ((A^(s*v) * Y^((Q-r)*v)) mod P) mod Q must be r.
		/// </summary>
		public static bool Verify(byte[] Hash, byte[] Signature, TLInt P, TLInt Q, TLInt A, TLInt Y)
		{
			int Len = ByteLength(Q);
			if ((Signature == null ? 0 : Signature.Length) != Len * 2)
				return false;
			TLInt E, R, S, V, Z1, Z2, Tmp, Tmp2;
			SBMath.__Global.LCreate(out E);
			SBMath.__Global.LCreate(out R);
			SBMath.__Global.LCreate(out S);
			SBMath.__Global.LCreate(out V);
			SBMath.__Global.LCreate(out Z1);
			SBMath.__Global.LCreate(out Z2);
			SBMath.__Global.LCreate(out Tmp);
			SBMath.__Global.LCreate(out Tmp2);
			try
			{
				SBUtils.__Global.PointerToLInt(ref S, Signature, 0, Len);
				SBUtils.__Global.PointerToLInt(ref R, Signature, Len, Len);
				if (SBMath.__Global.LNull(R) || SBMath.__Global.LNull(S) || !SBMath.__Global.LGreater(Q, R) || !SBMath.__Global.LGreater(Q, S))
					return false;
				HashValue(Hash, Q, ref E);
				SBMath.__Global.LGCD(E, Q, ref Tmp, ref V);
				SBMath.__Global.LMult(S, V, ref Tmp);
				SBMath.__Global.LMod(Tmp, Q, ref Z1);
				SBMath.__Global.LSub(Q, R, ref Tmp2);
				SBMath.__Global.LMult(Tmp2, V, ref Tmp);
				SBMath.__Global.LMod(Tmp, Q, ref Z2);
				SBMath.__Global.LMModPower(A, Z1, P, ref Tmp, null, null, false);
				SBMath.__Global.LMModPower(Y, Z2, P, ref Tmp2, null, null, false);
				SBMath.__Global.LMult(Tmp, Tmp2, ref V);
				SBMath.__Global.LMod(V, P, ref Tmp);
				SBMath.__Global.LMod(Tmp, Q, ref Tmp2);
				return SBMath.__Global.LEqual(Tmp2, R);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref E);
				SBMath.__Global.LDestroy(ref R);
				SBMath.__Global.LDestroy(ref S);
				SBMath.__Global.LDestroy(ref V);
				SBMath.__Global.LDestroy(ref Z1);
				SBMath.__Global.LDestroy(ref Z2);
				SBMath.__Global.LDestroy(ref Tmp);
				SBMath.__Global.LDestroy(ref Tmp2);
			}
		}
	}
}
