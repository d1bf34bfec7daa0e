using System;
using System.Numerics;

namespace SBBlowfish
{
	public partial class __Global
	{
		/// <summary>
		/// Blowfish's initial P-array (18 words) and S-boxes (4 x 256 words): the hexadecimal
		/// digits of the fractional part of pi, in order.
		/// </summary>
		private static readonly Lazy<uint[]> PiWords = new Lazy<uint[]>(ComputePiWords);

		private static uint[] ComputePiWords()
		{
			const int Count = 18 + 1024;
			const int Guard = 64;
			int bits = Count * 32 + Guard;
			// pi = 16 arctan(1/5) - 4 arctan(1/239) (Machin), in fixed point with 'bits' fraction bits
			BigInteger one = BigInteger.One << bits;
			BigInteger pi = 16 * ArcTanInv(5, one) - 4 * ArcTanInv(239, one);
			BigInteger frac = pi - ((pi >> bits) << bits);
			uint[] result = new uint[Count];
			for (int i = 0; i < Count; i++)
			{
				result[i] = (uint)((frac >> (bits - 32 * (i + 1))) & uint.MaxValue);
			}
			return result;
		}

		private static BigInteger ArcTanInv(int X, BigInteger One)
		{
			BigInteger sum = BigInteger.Zero;
			BigInteger power = One / X;
			BigInteger x2 = (BigInteger)X * X;
			for (int k = 0; !power.IsZero; k++)
			{
				BigInteger term = power / (2 * k + 1);
				sum = (k & 1) == 0 ? sum + term : sum - term;
				power /= x2;
			}
			return sum;
		}

		private static uint F(uint[] S, uint X)
		{
			return ((S[X >> 24] + S[256 + ((X >> 16) & 0xFF)]) ^ S[512 + ((X >> 8) & 0xFF)]) + S[768 + (X & 0xFF)];
		}

		private static void Encipher(uint[] P, uint[] S, ref uint L, ref uint R)
		{
			uint xl = L;
			uint xr = R;
			for (int i = 0; i < 16; i += 2)
			{
				xl ^= P[i];
				xr ^= F(S, xl);
				xr ^= P[i + 1];
				xl ^= F(S, xr);
			}
			xl ^= P[16];
			xr ^= P[17];
			L = xr;
			R = xl;
		}

		/// <summary>
		/// The next 4 bytes of Data from Pos as a big-endian word, wrapping to its start.
		/// </summary>
		private static uint StreamToWord(byte[] Data, ref int Pos)
		{
			uint result = 0;
			for (int i = 0; i < 4; i++)
			{
				if (Pos >= Data.Length)
				{
					Pos = 0;
				}
				result = (result << 8) | Data[Pos];
				Pos++;
			}
			return result;
		}

		/// <summary>
		/// Mixes Key into the P-array, then replaces P and S by successive encryptions of a
		/// block that, with a salt, is first XORed with the salt's next 8 bytes each time.
		/// </summary>
		private static void ExpandState(uint[] P, uint[] S, byte[] Salt, byte[] Key)
		{
			int pos = 0;
			for (int i = 0; i < 18; i++)
			{
				P[i] ^= StreamToWord(Key, ref pos);
			}
			uint l = 0;
			uint r = 0;
			pos = 0;
			for (int i = 0; i < 18 + 1024; i += 2)
			{
				if (Salt != null)
				{
					l ^= StreamToWord(Salt, ref pos);
					r ^= StreamToWord(Salt, ref pos);
				}
				Encipher(P, S, ref l, ref r);
				if (i < 18)
				{
					P[i] = l;
					P[i + 1] = r;
				}
				else
				{
					S[i - 18] = l;
					S[i - 18 + 1] = r;
				}
			}
		}

		/// <summary>
		/// The expensive key setup of bcrypt (Provos and Mazieres, "eksblowfish"): the initial
		/// state keyed with Salt and Key, then 2^Rounds times keyed with Key alone and with Salt
		/// alone.
		/// </summary>
		public static void EksInitialize(ref TSBBlowfishContext Context, int Rounds, byte[] Salt, byte[] Key)
		{
			uint[] init = PiWords.Value;
			uint[] p = new uint[18];
			uint[] s = new uint[1024];
			Array.Copy(init, 0, p, 0, 18);
			Array.Copy(init, 18, s, 0, 1024);
			ExpandState(p, s, Salt, Key);
			long count = 1L << Rounds;
			for (long i = 0; i < count; i++)
			{
				ExpandState(p, s, null, Key);
				ExpandState(p, s, null, Salt);
			}
			Context.Engine = null;
			Context.P = p;
			Context.S = s;
		}
	}
}
