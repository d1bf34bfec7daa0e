using System;

namespace SBX509
{
	public partial class TElX509Certificate
	{
		private Org.BouncyCastle.Crypto.AsymmetricKeyParameter GetBCPublicKey()
		{
			if (FSubjectPublicKeyInfo.Length == 0)
				return null;
			try
			{
				return Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(FSubjectPublicKeyInfo);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Copies each value into its buffer, or, when any buffer is too small, copies nothing,
		/// sets every size to the length needed and gives false.
		/// </summary>
		private static bool CopyParams(byte[][] Values, byte[][] Buffers, int[] Sizes)
		{
			bool fits = true;
			for (int i = 0; i < Values.Length; i++)
				if (Buffers[i] == null || Sizes[i] < Values[i].Length || Buffers[i].Length < Values[i].Length)
					fits = false;
			for (int i = 0; i < Values.Length; i++)
			{
				if (fits)
					Array.Copy(Values[i], 0, Buffers[i], 0, Values[i].Length);
				Sizes[i] = Values[i].Length;
			}
			return fits;
		}

		/// <summary>
		/// The modulus and public exponent of an RSA public key, big-endian without leading
		/// zeros. Gives false with both sizes 0 when the key is not RSA.
		/// </summary>
		public bool GetRSAParams(ref byte[] RSAModulus, ref int RSAModulusSize, ref byte[] RSAPublicKey, ref int RSAPublicKeySize)
		{
			Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters rsa = GetBCPublicKey() as Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters;
			if (rsa == null)
			{
				RSAModulusSize = 0;
				RSAPublicKeySize = 0;
				return false;
			}
			byte[][] buffers = new byte[][] { RSAModulus, RSAPublicKey };
			int[] sizes = new int[] { RSAModulusSize, RSAPublicKeySize };
			bool result = CopyParams(new byte[][] { rsa.Modulus.ToByteArrayUnsigned(), rsa.Exponent.ToByteArrayUnsigned() }, buffers, sizes);
			RSAModulusSize = sizes[0];
			RSAPublicKeySize = sizes[1];
			return result;
		}

		/// <summary>
		/// P, Q, G and the public value Y of a DSA public key, big-endian without leading zeros.
		/// Gives false with all sizes 0 when the key is not DSA or carries no parameters.
		/// </summary>
		public bool GetDSSParams(ref byte[] DSSP, ref int DSSPSize, ref byte[] DSSQ, ref int DSSQSize, ref byte[] DSSG, ref int DSSGSize, ref byte[] DSSY, ref int DSSYSize)
		{
			Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters dsa = GetBCPublicKey() as Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters;
			if (dsa == null || dsa.Parameters == null)
			{
				DSSPSize = 0;
				DSSQSize = 0;
				DSSGSize = 0;
				DSSYSize = 0;
				return false;
			}
			byte[][] buffers = new byte[][] { DSSP, DSSQ, DSSG, DSSY };
			int[] sizes = new int[] { DSSPSize, DSSQSize, DSSGSize, DSSYSize };
			bool result = CopyParams(new byte[][] { dsa.Parameters.P.ToByteArrayUnsigned(), dsa.Parameters.Q.ToByteArrayUnsigned(),
				dsa.Parameters.G.ToByteArrayUnsigned(), dsa.Y.ToByteArrayUnsigned() }, buffers, sizes);
			DSSPSize = sizes[0];
			DSSQSize = sizes[1];
			DSSGSize = sizes[2];
			DSSYSize = sizes[3];
			return result;
		}
	}
}
