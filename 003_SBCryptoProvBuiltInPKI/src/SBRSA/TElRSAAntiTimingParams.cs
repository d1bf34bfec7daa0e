using System;
using System.Numerics;
using System.Security.Cryptography;

using SBMath;

namespace SBRSA
{
	/// <summary>
	/// RSA blinding against timing attacks: a pair (r^e mod n, r^-1 mod n) for a random r,
	/// squared after each use so no pair is handed out twice.
	/// </summary>
	public class TElRSAAntiTimingParams
	{
		BigInteger FModulus;
		BigInteger FBlind;
		BigInteger FUnblind;
		bool FInitialized;
		readonly object FLock = new object();

		/// <summary>
		/// Draws a new random r for the key with the given modulus and public exponent (both
		/// big-endian unsigned).
		/// </summary>
		public void Init(byte[] Modulus, byte[] PublicExponent)
		{
			BigInteger N = new BigInteger(Modulus, true, true);
			BigInteger E = new BigInteger(PublicExponent, true, true);
			byte[] Bytes = new byte[Modulus.Length];
			BigInteger R;
			do
			{
				RandomNumberGenerator.Fill(Bytes);
				R = new BigInteger(Bytes, true, true) % N;
			}
			while (R < 2 || !BigInteger.GreatestCommonDivisor(R, N).IsOne);
			Org.BouncyCastle.Math.BigInteger InverseR = new Org.BouncyCastle.Math.BigInteger(1, R.ToByteArray(true, true))
				.ModInverse(new Org.BouncyCastle.Math.BigInteger(1, Modulus));
			lock (FLock)
			{
				FModulus = N;
				FBlind = BigInteger.ModPow(R, E, N);
				FUnblind = new BigInteger(InverseR.ToByteArrayUnsigned(), true, true);
				FInitialized = true;
			}
		}

		public void Reset()
		{
			lock (FLock)
				FInitialized = false;
		}

		/// <summary>
		/// Gives the current pair (Blind to multiply the input by, Unblind to multiply the result
		/// by) and moves on to the next.
		/// </summary>
		public void GetNextBlindingPair(TLInt Blind, TLInt Unblind)
		{
			lock (FLock)
			{
				SBMath.__Global.FromBigInteger(FBlind, Blind);
				SBMath.__Global.FromBigInteger(FUnblind, Unblind);
				FBlind = BigInteger.ModPow(FBlind, 2, FModulus);
				FUnblind = BigInteger.ModPow(FUnblind, 2, FModulus);
			}
		}

		public bool Initialized
		{
			get { return FInitialized; }
		}
	}
}
