using System;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using SBMath;

namespace SBGOST341094
{
	/// <summary>
	/// GOST R 34.10-94 signatures over (P, Q, A) (BouncyCastle's Gost3410Signer). The hash comes
	/// byte-reversed from the callers and is read as a big-endian number; the signature is
	/// s || r, each as long as Q.
	/// </summary>
	public class TElGOSTSigner
	{
		static BigInteger Num(TLInt V)
		{
			byte[] b = null;
			SBUtils.__Global.LIntToPointer(V, ref b);
			return new BigInteger(1, b);
		}

		static void ToLInt(BigInteger V, ref TLInt Res)
		{
			SBUtils.__Global.PointerToLInt(ref Res, V.ToByteArrayUnsigned());
		}

		static byte[] Reversed(byte[] B)
		{
			byte[] r = (byte[])B.Clone();
			Array.Reverse(r);
			return r;
		}

		/// <summary>Makes a key pair: X random in [1, Q-1], Y = A^X mod P.</summary>
		public static void Generate_Keys(TLInt P, TLInt Q, TLInt A, ref TLInt X, ref TLInt Y)
		{
			BigInteger q = Num(Q);
			SecureRandom rnd = new SecureRandom();
			BigInteger x;
			do
				x = new BigInteger(q.BitLength, rnd);
			while (x.SignValue == 0 || x.CompareTo(q) >= 0);
			ToLInt(x, ref X);
			ToLInt(Num(A).ModPow(x, Num(P)), ref Y);
		}

		public static byte[] Sign(byte[] Hash, TLInt P, TLInt Q, TLInt A, TLInt X)
		{
			Gost3410Parameters prm = new Gost3410Parameters(Num(P), Num(Q), Num(A));
			Gost3410Signer signer = new Gost3410Signer();
			signer.Init(true, new ParametersWithRandom(new Gost3410PrivateKeyParameters(Num(X), prm), new SecureRandom()));
			BigInteger[] rs = signer.GenerateSignature(Reversed(Hash));
			int len = (prm.Q.BitLength + 7) / 8;
			byte[] res = new byte[len * 2];
			byte[] s = rs[1].ToByteArrayUnsigned();
			byte[] r = rs[0].ToByteArrayUnsigned();
			Array.Copy(s, 0, res, len - s.Length, s.Length);
			Array.Copy(r, 0, res, 2 * len - r.Length, r.Length);
			return res;
		}

		public static bool Verify(byte[] Hash, byte[] Signature, TLInt P, TLInt Q, TLInt A, TLInt Y)
		{
			if (Signature == null || Signature.Length == 0 || (Signature.Length & 1) != 0)
				return false;
			Gost3410Parameters prm = new Gost3410Parameters(Num(P), Num(Q), Num(A));
			int len = Signature.Length / 2;
			BigInteger s = new BigInteger(1, Signature, 0, len);
			BigInteger r = new BigInteger(1, Signature, len, len);
			Gost3410Signer signer = new Gost3410Signer();
			signer.Init(false, new Gost3410PublicKeyParameters(Num(Y), prm));
			return signer.VerifySignature(Reversed(Hash), r, s);
		}
	}
}
