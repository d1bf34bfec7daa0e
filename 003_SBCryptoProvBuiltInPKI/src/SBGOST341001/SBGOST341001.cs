using System;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBGOST341001
{
	/// <summary>
	/// GOST R 34.10-2001 signatures and the VKO key agreement (RFC 4357, 5.2) over a curve given
	/// by its parameters. Digest, keys and points are big-endian byte arrays (the callers turn the
	/// GOST byte order round); the point arithmetic is BouncyCastle's.
	/// </summary>
	public class __Global
	{
		static ECCurve Curve(byte[] A, byte[] B, byte[] N, byte[] P, int FieldType)
		{
			ECCurve C = SBECCommon.__Global.MakeCurve(A, B, N, 1, P, FieldType);
			if (C == null)
				throw new ArgumentException("Invalid curve");
			return C;
		}

		static void Write(BigInteger Value, int Len, ref byte[] Buffer, ref int Size)
		{
			byte[] Bytes = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(Len, Value);
			SBUtils.__Global.Move(Bytes, 0, Buffer, 0, Len);
			Size = Len;
		}

		/// <summary>The digest as a number modulo N, 1 in place of 0.</summary>
		static BigInteger DigestValue(byte[] Digest, BigInteger N)
		{
			BigInteger E = new BigInteger(1, Digest ?? SBUtils.__Global.EmptyBuffer()).Mod(N);
			return E.SignValue == 0 ? BigInteger.One : E;
		}

		/// <summary>
		/// Signs: R = (kG).x mod N, S = (R*D + k*E) mod N. R and S take N's byte length; too small
		/// RSize/SSize are set to it and false is returned.
		/// </summary>
		public static bool Sign(byte[] Digest, byte[] D, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			BigInteger LN = new BigInteger(1, N);
			int Len = (LN.BitLength + 7) >> 3;
			if (RSize < Len || SSize < Len)
			{
				RSize = Len;
				SSize = Len;
				return false;
			}
			try
			{
				ECCurve C = Curve(A, B, N, P, FieldType);
				ECPoint G = C.CreatePoint(new BigInteger(1, X), new BigInteger(1, Y));
				BigInteger LD = new BigInteger(1, D);
				BigInteger E = DigestValue(Digest, LN);
				SecureRandom Random = new SecureRandom();
				BigInteger LR, LS;
				do
				{
					BigInteger K;
					do
						K = new BigInteger(LN.BitLength, Random);
					while (K.SignValue == 0 || K.CompareTo(LN) >= 0);
					LR = G.Multiply(K).Normalize().AffineXCoord.ToBigInteger().Mod(LN);
					LS = LR.Multiply(LD).Add(K.Multiply(E)).Mod(LN);
				}
				while (LR.SignValue == 0 || LS.SignValue == 0);
				Write(LR, Len, ref R, ref RSize);
				Write(LS, Len, ref S, ref SSize);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Checks the signature R/S of Digest against the public point QX/QY.
		/// </summary>
		public static bool Verify(byte[] Digest, byte[] QX, byte[] QY, byte[] R, byte[] S, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType)
		{
			try
			{
				BigInteger LN = new BigInteger(1, N);
				BigInteger LR = new BigInteger(1, R);
				BigInteger LS = new BigInteger(1, S);
				if (LR.SignValue == 0 || LS.SignValue == 0 || LR.CompareTo(LN) >= 0 || LS.CompareTo(LN) >= 0)
					return false;
				ECCurve C = Curve(A, B, N, P, FieldType);
				ECPoint G = C.CreatePoint(new BigInteger(1, X), new BigInteger(1, Y));
				ECPoint Q = C.ValidatePoint(new BigInteger(1, QX), new BigInteger(1, QY));
				BigInteger V = DigestValue(Digest, LN).ModInverse(LN);
				BigInteger Z1 = LS.Multiply(V).Mod(LN);
				BigInteger Z2 = LN.Subtract(LR).Multiply(V).Mod(LN);
				ECPoint Point = ECAlgorithms.SumOfTwoMultiplies(G, Z1, Q, Z2).Normalize();
				if (Point.IsInfinity)
					return false;
				return Point.AffineXCoord.ToBigInteger().Mod(LN).Equals(LR);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// VKO GOST R 34.10-2001: the shared point (UKM * D) * (EphX, EphY). The coordinates take
		/// the field's byte length; too small sizes are set to it and false is returned.
		/// </summary>
		public static bool DeriveKey(byte[] UKM, byte[] D, byte[] EphX, byte[] EphY, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType, ref byte[] SharedX, ref int SharedXSize, ref byte[] SharedY, ref int SharedYSize)
		{
			try
			{
				ECCurve C = Curve(A, B, N, P, FieldType);
				int Len = (C.FieldSize + 7) >> 3;
				if (SharedXSize < Len || SharedYSize < Len)
				{
					SharedXSize = Len;
					SharedYSize = Len;
					return false;
				}
				BigInteger LN = new BigInteger(1, N);
				BigInteger K = new BigInteger(1, UKM).Multiply(new BigInteger(1, D)).Mod(LN);
				ECPoint Eph = C.ValidatePoint(new BigInteger(1, EphX), new BigInteger(1, EphY));
				ECPoint Shared = Eph.Multiply(K).Normalize();
				if (Shared.IsInfinity)
					return false;
				Write(Shared.AffineXCoord.ToBigInteger(), Len, ref SharedX, ref SharedXSize);
				Write(Shared.AffineYCoord.ToBigInteger(), Len, ref SharedY, ref SharedYSize);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
