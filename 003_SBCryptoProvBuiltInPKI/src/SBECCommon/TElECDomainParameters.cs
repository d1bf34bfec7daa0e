using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Math.EC;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBECCommon
{
	/// <summary>
	/// Domain parameters of an elliptic curve: the field (a prime P, or a binary field of degree M
	/// with reduction polynomial terms K1..K3), the coefficients A and B, the base point X/Y, its
	/// order N and the cofactor H. Setting CurveOID fills them from the named curve; a custom curve
	/// (Curve = SB_EC_CUSTOM) carries them explicitly. Values are big-endian byte arrays.
	/// </summary>
	public class TElECDomainParameters : SBUtils.TSBDisposableBase
	{
		/// <summary>Curve value of a curve given by explicit parameters.</summary>
		public const int SB_EC_CUSTOM = 25088;
		/// <summary>Field type values: prime field, binary field.</summary>
		public const int SB_EC_FLD_TYPE_FP = 24577;
		public const int SB_EC_FLD_TYPE_F2MP = 24578;
		/// <summary>Field value of a field given by explicit parameters.</summary>
		public const int SB_EC_FLD_CUSTOM = 24832;

		protected byte[] FCurveOID;

		public byte[] A;
		public byte[] B;
		public byte[] X;
		public byte[] Y;
		public byte[] N;
		public byte[] P;
		public byte[] Seed;
		public int H;
		public int Curve;
		public int FieldType;
		public int Field;
		public int M;
		public int K1;
		public int K2;
		public int K3;

		public TElECDomainParameters()
		{
			Reset();
		}

		public void Reset()
		{
			FCurveOID = SBUtils.__Global.EmptyBuffer();
			A = SBUtils.__Global.EmptyBuffer();
			B = SBUtils.__Global.EmptyBuffer();
			X = SBUtils.__Global.EmptyBuffer();
			Y = SBUtils.__Global.EmptyBuffer();
			N = SBUtils.__Global.EmptyBuffer();
			P = SBUtils.__Global.EmptyBuffer();
			Seed = SBUtils.__Global.EmptyBuffer();
			H = 1;
			Curve = SB_EC_CUSTOM;
			FieldType = SB_EC_FLD_TYPE_FP;
			Field = SB_EC_FLD_CUSTOM;
			M = 0;
			K1 = 0;
			K2 = 0;
			K3 = 0;
		}

		/// <summary>
		/// The OID of a named curve. Setting a known OID loads the curve's parameters; an empty
		/// value leaves the explicit ones.
		/// </summary>
		public byte[] CurveOID
		{
			get { return FCurveOID; }
			set
			{
				FCurveOID = value;
				if (value == null || value.Length == 0)
					return;
				X9ECParameters Named = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(SBStrUtils.__Global.OIDToStr(value)));
				if (Named == null)
					return;
				ECCurve C = Named.Curve;
				int Len = (C.FieldSize + 7) >> 3;
				A = C.A.GetEncoded();
				B = C.B.GetEncoded();
				ECPoint G = Named.G.Normalize();
				X = G.AffineXCoord.GetEncoded();
				Y = G.AffineYCoord.GetEncoded();
				N = Named.N.ToByteArrayUnsigned();
				H = Named.H.IntValue;
				Seed = Named.GetSeed() ?? SBUtils.__Global.EmptyBuffer();
				if (ECAlgorithms.IsFpCurve(C))
				{
					FieldType = SB_EC_FLD_TYPE_FP;
					P = C.Field.Characteristic.ToByteArrayUnsigned();
				}
				else
				{
					FieldType = SB_EC_FLD_TYPE_F2MP;
					int[] Exps = ((Org.BouncyCastle.Math.Field.IPolynomialExtensionField) C.Field).MinimalPolynomial.GetExponentsPresent();
					// Exponents come lowest first: 0, K1, [K2, K3,] M.
					M = Exps[Exps.Length - 1];
					K1 = Exps[1];
					K2 = Exps.Length > 3 ? Exps[2] : 0;
					K3 = Exps.Length > 3 ? Exps[3] : 0;
					BigInteger Poly = BigInteger.Zero;
					foreach (int E in Exps)
						Poly = Poly.SetBit(E);
					P = Poly.ToByteArrayUnsigned();
				}
				Field = SB_EC_FLD_CUSTOM;
			}
		}

		public int FieldBits
		{
			get { return GetFieldBits(); }
		}

		public int SubgroupBits
		{
			get { return GetSubgroupBits(); }
		}

		public int GetFieldBits()
		{
			if (FieldType == SB_EC_FLD_TYPE_F2MP)
				return M > 0 ? M : Math.Max(0, new BigInteger(1, P ?? SBUtils.__Global.EmptyBuffer()).BitLength - 1);
			return new BigInteger(1, P ?? SBUtils.__Global.EmptyBuffer()).BitLength;
		}

		public int GetSubgroupBits()
		{
			return new BigInteger(1, N ?? SBUtils.__Global.EmptyBuffer()).BitLength;
		}

		/// <summary>
		/// True when the parameters describe a curve whose base point lies on it.
		/// </summary>
		public bool Check()
		{
			try
			{
				ECCurve C = __Global.MakeCurve(A, B, N, H, P, FieldType);
				if (C == null || X == null || X.Length == 0 || Y == null || Y.Length == 0)
					return false;
				return C.ValidatePoint(new BigInteger(1, X), new BigInteger(1, Y)).IsValid();
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
