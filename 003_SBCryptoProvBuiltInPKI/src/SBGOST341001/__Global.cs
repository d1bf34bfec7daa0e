using System;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;

namespace SBGOST341001
{
	/// <summary>
	/// GOST R 34.10-2001 over a prime-field curve y^2 = x^3 + ax + b (BouncyCastle's
	/// ECGost3410Signer). All numbers are big-endian byte strings; the digest comes already
	/// byte-reversed from the callers, so it is read as a big-endian number.
	/// </summary>
	public class __Global
	{
		static BigInteger Num(byte[] B)
		{
			return new BigInteger(1, B);
		}

		static ECDomainParameters Domain(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P)
		{
			BigInteger n = Num(N);
			FpCurve curve = new FpCurve(Num(P), Num(A), Num(B), n, BigInteger.One);
			return new ECDomainParameters(curve, curve.CreatePoint(Num(X), Num(Y)), n);
		}

		/// <summary>Writes V big-endian, left-padded to Size bytes; false (and Size = bytes needed) when Buf is too small.</summary>
		static bool PutNum(BigInteger V, int Len, ref byte[] Buf, ref int Size)
		{
			if (Buf == null || Size < Len || Buf.Length < Len)
			{
				Size = Len;
				return false;
			}
			byte[] b = V.ToByteArrayUnsigned();
			Array.Clear(Buf, 0, Len);
			Array.Copy(b, 0, Buf, Len - b.Length, b.Length);
			Size = Len;
			return true;
		}

		static byte[] Reversed(byte[] B)
		{
			byte[] r = (byte[])B.Clone();
			Array.Reverse(r);
			return r;
		}

		/// <summary>
		/// Signs Digest with the private key D. R and S get the signature halves, as long as the
		/// curve order; with too small buffers only the sizes are set and false is returned.
		/// </summary>
		public static bool Sign(byte[] Digest, byte[] D, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			int len = Num(N).BitLength / 8 + ((Num(N).BitLength % 8) != 0 ? 1 : 0);
			if (R == null || S == null || RSize < len || SSize < len)
			{
				RSize = len;
				SSize = len;
				return false;
			}
			ECDomainParameters dom = Domain(A, B, X, Y, N, P);
			ECGost3410Signer signer = new ECGost3410Signer();
			signer.Init(true, new ParametersWithRandom(new ECPrivateKeyParameters(Num(D), dom), new SecureRandom()));
			BigInteger[] rs = signer.GenerateSignature(Reversed(Digest));
			return PutNum(rs[0], len, ref R, ref RSize) && PutNum(rs[1], len, ref S, ref SSize);
		}

		public static bool Verify(byte[] Digest, byte[] QX, byte[] QY, byte[] R, byte[] S, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType)
		{
			ECDomainParameters dom = Domain(A, B, X, Y, N, P);
			ECPoint q = dom.Curve.CreatePoint(Num(QX), Num(QY));
			ECGost3410Signer signer = new ECGost3410Signer();
			signer.Init(false, new ECPublicKeyParameters(q, dom));
			return signer.VerifySignature(Reversed(Digest), Num(R), Num(S));
		}

		/// <summary>
		/// VKO GOST R 34.10-2001 (RFC 4357, 5.2): the shared point (UKM * D) * (PX, PY); its
		/// coordinates go to SharedX/SharedY, left-padded to the field size.
		/// </summary>
		public static bool DeriveKey(byte[] UKM, byte[] D, byte[] PX, byte[] PY, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType, ref byte[] SharedX, ref int SharedXSize, ref byte[] SharedY, ref int SharedYSize)
		{
			ECDomainParameters dom = Domain(A, B, X, Y, N, P);
			BigInteger k = Num(UKM).Multiply(Num(D)).Mod(dom.N);
			ECPoint pt = dom.Curve.CreatePoint(Num(PX), Num(PY)).Multiply(k).Normalize();
			if (pt.IsInfinity)
				return false;
			int len = (dom.Curve.FieldSize + 7) / 8;
			bool okX = PutNum(pt.AffineXCoord.ToBigInteger(), len, ref SharedX, ref SharedXSize);
			bool okY = PutNum(pt.AffineYCoord.ToBigInteger(), len, ref SharedY, ref SharedYSize);
			return okX && okY;
		}
	}
}
