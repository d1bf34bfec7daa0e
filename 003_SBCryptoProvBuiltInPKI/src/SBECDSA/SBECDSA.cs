using System;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBECDSA
{
	/// <summary>
	/// ECDSA (X9.62 / BSI TR-03111) over curves given by their parameters: key generation,
	/// signing and verification. All values are big-endian byte arrays; the curve arithmetic is
	/// BouncyCastle's, generation on the platform is .NET's.
	/// </summary>
	public class __Global
	{
		/// <summary>Alg value asking for the plain (BSI) form: R and S of the full order length.</summary>
		public const int SB_ECDSA_PLAIN = 1;

		private static ECDomainParameters MakeDomain(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType)
		{
			ECCurve C = SBECCommon.__Global.MakeCurve(A, B, N, 1, P, FieldType);
			if (C == null)
				return null;
			ECPoint G = C.ValidatePoint(new BigInteger(1, X), new BigInteger(1, Y));
			return new ECDomainParameters(C, G, new BigInteger(1, N));
		}

		/// <summary>
		/// Writes Value into Buffer with Size as capacity, left-padded with zeros to Len bytes
		/// (Pad) or in its shortest form.
		/// </summary>
		private static void WriteValue(BigInteger Value, int Len, bool Pad, ref byte[] Buffer, ref int Size)
		{
			byte[] Bytes = Pad ? Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(Len, Value) : Value.ToByteArrayUnsigned();
			if (Bytes.Length == 0)
				Bytes = new byte[1];
			SBUtils.__Global.Move(Bytes, 0, Buffer, 0, Bytes.Length);
			Size = Bytes.Length;
		}

		/// <summary>
		/// Stores a generated key. With any buffer too small, the sizes needed (order length for
		/// D, field length for QX and QY) are reported and false is returned.
		/// </summary>
		private static bool StoreKey(BigInteger LD, ECPoint Q, int DLenNeeded, int FLenNeeded, ref byte[] D, ref int DSize, ref byte[] QX, ref int QXSize, ref byte[] QY, ref int QYSize)
		{
			if (DSize < DLenNeeded || QXSize < FLenNeeded || QYSize < FLenNeeded)
			{
				DSize = DLenNeeded;
				QXSize = FLenNeeded;
				QYSize = FLenNeeded;
				return false;
			}
			Q = Q.Normalize();
			WriteValue(LD, DLenNeeded, true, ref D, ref DSize);
			WriteValue(Q.AffineXCoord.ToBigInteger(), FLenNeeded, true, ref QX, ref QXSize);
			WriteValue(Q.AffineYCoord.ToBigInteger(), FLenNeeded, true, ref QY, ref QYSize);
			return true;
		}

		public static bool GenerateEx(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType, int Field, ref byte[] D, ref int DSize, ref byte[] QX, ref int QXSize, ref byte[] QY, ref int QYSize)
		{
			ECDomainParameters Domain = MakeDomain(A, B, X, Y, N, P, FieldType);
			if (Domain == null)
				return false;
			int DLen = (Domain.N.BitLength + 7) >> 3;
			int FLen = (Domain.Curve.FieldSize + 7) >> 3;
			if (DSize < DLen || QXSize < FLen || QYSize < FLen)
			{
				DSize = DLen;
				QXSize = FLen;
				QYSize = FLen;
				return false;
			}
			ECKeyPairGenerator Gen = new ECKeyPairGenerator();
			Gen.Init(new ECKeyGenerationParameters(Domain, new SecureRandom()));
			Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair Pair = Gen.GenerateKeyPair();
			return StoreKey(((ECPrivateKeyParameters)Pair.Private).D, ((ECPublicKeyParameters)Pair.Public).Q, DLen, FLen, ref D, ref DSize, ref QX, ref QXSize, ref QY, ref QYSize);
		}

		public static bool ExternalGenerationSupported()
		{
			return true;
		}

		/// <summary>
		/// Generates the key with the platform's ECDsa: a named curve when CurveOID is given,
		/// otherwise the explicit prime curve. Binary curves without OID are not supported.
		/// </summary>
		public static bool ExternalGenerateEx(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Curve, byte[] CurveOID, int FieldType, int Field, ref byte[] D, ref int DSize, ref byte[] QX, ref int QXSize, ref byte[] QY, ref int QYSize)
		{
			ECDomainParameters Domain = MakeDomain(A, B, X, Y, N, P, FieldType);
			if (Domain == null)
				return false;
			int DLen = (Domain.N.BitLength + 7) >> 3;
			int FLen = (Domain.Curve.FieldSize + 7) >> 3;
			if (DSize < DLen || QXSize < FLen || QYSize < FLen)
			{
				DSize = DLen;
				QXSize = FLen;
				QYSize = FLen;
				return false;
			}
			System.Security.Cryptography.ECCurve PlatformCurve;
			if (CurveOID != null && CurveOID.Length > 0)
			{
				PlatformCurve = System.Security.Cryptography.ECCurve.CreateFromValue(SBStrUtils.__Global.OIDToStr(CurveOID));
			}
			else
			{
				if (FieldType == SBECCommon.TElECDomainParameters.SB_EC_FLD_TYPE_F2MP)
					return false;
				PlatformCurve = new System.Security.Cryptography.ECCurve();
				PlatformCurve.CurveType = System.Security.Cryptography.ECCurve.ECCurveType.PrimeShortWeierstrass;
				PlatformCurve.Prime = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(FLen, new BigInteger(1, P));
				PlatformCurve.A = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(FLen, new BigInteger(1, A));
				PlatformCurve.B = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(FLen, new BigInteger(1, B));
				PlatformCurve.G = new System.Security.Cryptography.ECPoint
				{
					X = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(FLen, new BigInteger(1, X)),
					Y = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(FLen, new BigInteger(1, Y))
				};
				PlatformCurve.Order = Domain.N.ToByteArrayUnsigned();
				PlatformCurve.Cofactor = new byte[] { 1 };
			}
			try
			{
				using (System.Security.Cryptography.ECDsa Key = System.Security.Cryptography.ECDsa.Create(PlatformCurve))
				{
					System.Security.Cryptography.ECParameters Params = Key.ExportParameters(true);
					ECPoint Q = Domain.Curve.CreatePoint(new BigInteger(1, Params.Q.X), new BigInteger(1, Params.Q.Y));
					return StoreKey(new BigInteger(1, Params.D), Q, DLen, FLen, ref D, ref DSize, ref QX, ref QXSize, ref QY, ref QYSize);
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Signs Hash with the secret D. R and S take the order's byte length; Alg
		/// SB_ECDSA_PLAIN pads them to it, otherwise they are written in shortest form. Too small
		/// RSize/SSize are set to that length and false is returned.
		/// </summary>
		public static bool SignEx(byte[] Hash, byte[] D, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType, int Field, int Alg, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			ECDomainParameters Domain;
			try
			{
				Domain = MakeDomain(A, B, X, Y, N, P, FieldType);
			}
			catch (Exception)
			{
				return false;
			}
			if (Domain == null)
				return false;
			int Len = (Domain.N.BitLength + 7) >> 3;
			if (RSize < Len || SSize < Len)
			{
				RSize = Len;
				SSize = Len;
				return false;
			}
			ECDsaSigner Signer = new ECDsaSigner();
			Signer.Init(true, new ParametersWithRandom(new ECPrivateKeyParameters(new BigInteger(1, D), Domain), new SecureRandom()));
			BigInteger[] RS = Signer.GenerateSignature(Hash ?? SBUtils.__Global.EmptyBuffer());
			WriteValue(RS[0], Len, Alg == SB_ECDSA_PLAIN, ref R, ref RSize);
			WriteValue(RS[1], Len, Alg == SB_ECDSA_PLAIN, ref S, ref SSize);
			return true;
		}

		/// <summary>
		/// Checks the signature R/S of Hash against the public point QX/QY.
		/// </summary>
		public static bool VerifyEx(byte[] Hash, byte[] QX, byte[] QY, byte[] R, byte[] S, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FieldType, int Field, int Alg)
		{
			try
			{
				ECDomainParameters Domain = MakeDomain(A, B, X, Y, N, P, FieldType);
				if (Domain == null)
					return false;
				ECPoint Q = Domain.Curve.ValidatePoint(new BigInteger(1, QX), new BigInteger(1, QY));
				ECDsaSigner Signer = new ECDsaSigner();
				Signer.Init(false, new ECPublicKeyParameters(Q, Domain));
				return Signer.VerifySignature(Hash ?? SBUtils.__Global.EmptyBuffer(), new BigInteger(1, R), new BigInteger(1, S));
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
