using System;

using Org.BouncyCastle.Math.EC;

using SBMath;

namespace SBECMath
{
	/// <summary>
	/// Elliptic-curve point multiplication on big numbers of SBMath: over a prime field (ECPFp*)
	/// and over a binary field given by its reduction polynomial (ECPF2m*). The arithmetic is
	/// BouncyCastle's. The field id argument (a named field that has a fast reduction) does not
	/// change the result and is not needed here.
	/// </summary>
	public class __Global
	{
		static byte[] ToBytes(TLInt Value)
		{
			byte[] Result = null;
			SBUtils.__Global.LIntToPointer(Value, ref Result);
			return Result ?? SBUtils.__Global.EmptyBuffer();
		}

		static void Multiply(ECCurve Curve, TLInt X, TLInt Y, TLInt D, ref TLInt OutX, ref TLInt OutY)
		{
			if (Curve == null)
				throw new EElECError("Invalid elliptic curve domain parameters");
			ECPoint Point = Curve.CreatePoint(new Org.BouncyCastle.Math.BigInteger(1, ToBytes(X)), new Org.BouncyCastle.Math.BigInteger(1, ToBytes(Y)));
			ECPoint Result = Point.Multiply(new Org.BouncyCastle.Math.BigInteger(1, ToBytes(D))).Normalize();
			if (Result.IsInfinity)
				throw new EElECError("Point at infinity");
			byte[] RX = Result.AffineXCoord.ToBigInteger().ToByteArrayUnsigned();
			byte[] RY = Result.AffineYCoord.ToBigInteger().ToByteArrayUnsigned();
			SBUtils.__Global.PointerToLInt(ref OutX, RX, 0, RX.Length);
			SBUtils.__Global.PointerToLInt(ref OutY, RY, 0, RY.Length);
		}

		/// <summary>
		/// D * (X, Y) on y^2 = x^3 + A x + B over GF(P). B is not given (the multiplication does not
		/// need it), so the curve is the one with A through the point.
		/// </summary>
		public static void ECPFpExpJA(TLInt X, TLInt Y, TLInt P, TLInt A, TLInt D, ref TLInt OutX, ref TLInt OutY, int Field)
		{
			// The curve is taken through the point: B = Y^2 - X^3 - A X mod P.
			Org.BouncyCastle.Math.BigInteger LP = new Org.BouncyCastle.Math.BigInteger(1, ToBytes(P));
			Org.BouncyCastle.Math.BigInteger LX = new Org.BouncyCastle.Math.BigInteger(1, ToBytes(X));
			Org.BouncyCastle.Math.BigInteger LY = new Org.BouncyCastle.Math.BigInteger(1, ToBytes(Y));
			Org.BouncyCastle.Math.BigInteger LB = LY.Multiply(LY).Subtract(LX.Multiply(LX).Multiply(LX)).Subtract(new Org.BouncyCastle.Math.BigInteger(1, ToBytes(A)).Multiply(LX)).Mod(LP);
			ECCurve Curve = SBECCommon.__Global.MakeCurve(ToBytes(A), LB.ToByteArrayUnsigned(), null, 1, ToBytes(P), SBECCommon.TElECDomainParameters.SB_EC_FLD_TYPE_FP);
			Multiply(Curve, X, Y, D, ref OutX, ref OutY);
		}

		/// <summary>
		/// D * (X, Y) on y^2 + x y = x^3 + A x^2 + B over GF(2^m), P being the reduction
		/// polynomial.
		/// </summary>
		public static void ECPF2mPExpLDA(TLInt X, TLInt Y, TLInt A, TLInt B, TLInt P, TLInt D, ref TLInt OutX, ref TLInt OutY, int Field)
		{
			ECCurve Curve = SBECCommon.__Global.MakeCurve(ToBytes(A), ToBytes(B), null, 1, ToBytes(P), SBECCommon.TElECDomainParameters.SB_EC_FLD_TYPE_F2MP);
			Multiply(Curve, X, Y, D, ref OutX, ref OutY);
		}
	}
}
