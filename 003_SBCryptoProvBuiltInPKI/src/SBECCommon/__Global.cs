using System;
using Org.BouncyCastle.Math.EC;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBECCommon
{
	/// <summary>
	/// Point encoding and key checks of elliptic curves (SEC 1, 2.3.3 and 2.3.4); the curve
	/// arithmetic is BouncyCastle's.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Builds the curve of the given parameters: a prime curve over P, or a binary curve whose
		/// reduction polynomial P has its bits set at M, K1[, K2, K3] and 0.
		/// </summary>
		internal static ECCurve MakeCurve(byte[] A, byte[] B, byte[] N, int H, byte[] P, int FieldType)
		{
			BigInteger LA = new BigInteger(1, A ?? SBUtils.__Global.EmptyBuffer());
			BigInteger LB = new BigInteger(1, B ?? SBUtils.__Global.EmptyBuffer());
			BigInteger LN = (N == null || N.Length == 0) ? null : new BigInteger(1, N);
			BigInteger LH = BigInteger.ValueOf(H <= 0 ? 1 : H);
			BigInteger LP = new BigInteger(1, P ?? SBUtils.__Global.EmptyBuffer());
			if (LP.SignValue == 0)
				return null;
			if (FieldType == TElECDomainParameters.SB_EC_FLD_TYPE_F2MP)
			{
				int[] Ks = new int[3];
				int Count = 0;
				int Deg = LP.BitLength - 1;
				for (int I = Deg - 1; I > 0; I--)
				{
					if (LP.TestBit(I))
					{
						if (Count == 3)
							return null;
						Ks[Count++] = I;
					}
				}
				if (Count == 1)
					return new F2mCurve(Deg, Ks[0], LA, LB, LN, LH);
				if (Count == 3)
					return new F2mCurve(Deg, Ks[2], Ks[1], Ks[0], LA, LB, LN, LH);
				return null;
			}
			return new FpCurve(LP, LA, LB, LN, LH);
		}

		internal static ECCurve MakeCurve(TElECDomainParameters DomainParams)
		{
			return MakeCurve(DomainParams.A, DomainParams.B, DomainParams.N, DomainParams.H, DomainParams.P, DomainParams.FieldType);
		}

		/// <summary>
		/// Encodes the point X/Y: 04|X|Y, or 02/03|X when Compress, or 06/07|X|Y when Hybrid. If
		/// Size is too small for the result it is set to the size needed and false is returned.
		/// </summary>
		public static bool PointToBuffer(byte[] X, byte[] Y, TElECDomainParameters DomainParams, ref byte[] Buffer, ref int Size, bool Compress, bool Hybrid)
		{
			int Len = (DomainParams.GetFieldBits() + 7) >> 3;
			int Needed = Compress ? Len + 1 : (Len << 1) + 1;
			if (Size < Needed)
			{
				Size = Needed;
				return false;
			}
			ECCurve C = MakeCurve(DomainParams);
			if (C == null)
			{
				Size = 0;
				return false;
			}
			ECPoint Pt = C.CreatePoint(new BigInteger(1, X), new BigInteger(1, Y));
			byte[] Encoded = Pt.GetEncoded(Compress);
			if (Hybrid && !Compress)
			{
				// The hybrid form is the uncompressed one with the parity of Y's compressed
				// marker folded into the first byte.
				Encoded[0] = (byte)(Pt.GetEncoded(true)[0] + 4);
			}
			SBUtils.__Global.Move(Encoded, 0, Buffer, 0, Encoded.Length);
			Size = Encoded.Length;
			return true;
		}

		/// <summary>
		/// Decodes an encoded point into X and Y, each of the field's byte length. If XSize or
		/// YSize is too small they are set to the sizes needed and false is returned; a buffer
		/// that is no point of the curve sets both to 0.
		/// </summary>
		public static bool BufferToPoint(byte[] Buffer, TElECDomainParameters DomainParams, ref byte[] X, ref int XSize, ref byte[] Y, ref int YSize)
		{
			int Len = (DomainParams.GetFieldBits() + 7) >> 3;
			ECPoint Pt;
			try
			{
				ECCurve C = MakeCurve(DomainParams);
				byte[] Data = SBUtils.__Global.CloneBuffer(Buffer);
				// Hybrid encodings (06/07) carry both coordinates like the uncompressed form.
				if (Data.Length > 0 && (Data[0] == 6 || Data[0] == 7))
					Data[0] = 4;
				Pt = C.DecodePoint(Data).Normalize();
			}
			catch (Exception)
			{
				XSize = 0;
				YSize = 0;
				return false;
			}
			if (XSize < Len || YSize < Len)
			{
				XSize = Len;
				YSize = Len;
				return false;
			}
			byte[] LX = Pt.AffineXCoord.GetEncoded();
			byte[] LY = Pt.AffineYCoord.GetEncoded();
			SBUtils.__Global.Move(LX, 0, X, 0, LX.Length);
			SBUtils.__Global.Move(LY, 0, Y, 0, LY.Length);
			XSize = LX.Length;
			YSize = LY.Length;
			return true;
		}

		/// <summary>
		/// Checks a key: Q must be a point of the curve other than infinity, N*Q must be infinity,
		/// and when the secret D is given, Q must equal D*G.
		/// </summary>
		public static bool ValidateKey(TElECDomainParameters DomainParams, byte[] D, byte[] QX, byte[] QY)
		{
			try
			{
				ECCurve C = MakeCurve(DomainParams);
				ECPoint Q = C.ValidatePoint(new BigInteger(1, QX), new BigInteger(1, QY));
				BigInteger LN = new BigInteger(1, DomainParams.N);
				if (Q.IsInfinity || !Q.Multiply(LN).IsInfinity)
					return false;
				if (D == null || D.Length == 0)
					return true;
				BigInteger LD = new BigInteger(1, D);
				if (LD.SignValue <= 0 || LD.CompareTo(LN) >= 0)
					return false;
				ECPoint G = C.CreatePoint(new BigInteger(1, DomainParams.X), new BigInteger(1, DomainParams.Y));
				return G.Multiply(LD).Normalize().Equals(Q.Normalize());
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
