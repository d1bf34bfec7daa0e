/*
 * Implements the RC4 stream cipher. ExpandKey builds a key-dependent permutation of 0..255,
 * Initialize copies it into a TRC4Context and zeroes the two indices, and the Encrypt and Decrypt
 * overloads XOR the input with keystream drawn from that context. The context is updated in place,
 * so consecutive calls continue one keystream and a message split into chunks gives the same
 * output as a single call. Decrypt performs exactly the same steps as Encrypt, since XOR with the
 * same keystream undoes itself.
 */
using System;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBSHA2;
using SBSHA;
using SBConstants;
using SBMath;
using SBRandom;
using SBStrUtils;
using SBTypes;
using Windows.Storage;
using SBBlowfish;
using SBDES;
using SBRSA;
using SBRC2;
using SBRC4;
using SBSymmetricCrypto;
using SBPEM;
using SBCustomCertStorage;
using  System.IO.Compression;

namespace SBRC4
{
	/// <summary>
	/// Holds the running cipher state: TK is the 256-byte permutation, and K and L are its two
	/// indices, kept as bytes so that increments wrap at 256.
	/// </summary>
	public struct TRC4Context
	{
		public byte L;
		public byte K;
		public byte[] TK;
		
		public void Initialize()
		{
			L = 0;
			K = 0;
			TK = new byte[256];
		}
		
		public void Release()
		{
			SBUtils.__Global.ReleaseArray(ref TK);
		}
	}
	
	public class __Global
	{
		public static void Initialize(ref TRC4Context Context, byte[] Key)
		{
			byte[] expandedKey;
			
			// A context whose TK is missing or of the wrong size gets a fresh 256-byte array
			// before the schedule is copied in, so a default struct can be initialized directly.
			if ((Context.TK != null ? Context.TK.Length : 0) != 256)
				Context.TK = new byte[256];
			ExpandKey(Key, out expandedKey);
			Context.L = 0;
			Context.K = 0;
			SBUtils.__Global.Move(expandedKey, 0, Context.TK, 0, 256);
		}
		
		public static bool Encrypt(ref TRC4Context Context, byte[] Buf, ref byte[] OutBuf, uint Size)
		{
			int i;
			byte k, l, t;

			// This overload sizes OutBuf itself, replacing any array whose length differs from
			// Size; Buf must hold at least Size bytes.
			if ((OutBuf != null ? OutBuf.Length : 0) != Size)
				OutBuf = new byte[Size];
			k = Context.K;
			l = Context.L;
			for (i = 0; i <= (int)Size - 1; i++)
			{
				k++;
				t = Context.TK[k];
				// Byte arithmetic wraps modulo 256, so every TK index stays in range without
				// masking; for example, l = 200 and t = 100 give l = 44.
				l += t;
				Context.TK[k] = Context.TK[l];
				Context.TK[l] = t;
				t += Context.TK[k];
				OutBuf[i] = (byte)(Buf[i] ^ Context.TK[t]);
			}
			Context.L = l;
			Context.K = k;
			return true;
		}

		public static bool Encrypt(ref TRC4Context Context, byte[] Buf, uint InSize, ref byte[] OutBuf, ref uint OutSize)
		{
			int i;
			byte k, l, t;

			// When OutSize is too small, nothing is processed and the context stays untouched.
			// OutSize is set to the required length and false is returned, so the caller can retry
			// with a larger buffer.
			if (OutSize < InSize)
			{
				OutSize = InSize;
				return false;
			}
			k = Context.K;
			l = Context.L;
			for (i = 0; i <= (int)InSize - 1; i++)
			{
				k++;
				t = Context.TK[k];
				l += t;
				Context.TK[k] = Context.TK[l];
				Context.TK[l] = t;
				t += Context.TK[k];
				OutBuf[i] = (byte)(Buf[i] ^ Context.TK[t]);
			}
			Context.L = l;
			Context.K = k;
			OutSize = InSize;
			return true;
		}

		public static bool Decrypt(ref TRC4Context Context, byte[] Buf, ref byte[] OutBuf, uint Size)
		{
			int i;
			byte k, l, t;

			if ((OutBuf != null ? OutBuf.Length : 0) != Size)
				OutBuf = new byte[Size];
			k = Context.K;
			l = Context.L;
			for (i = 0; i <= (int)Size - 1; i++)
			{
				k++;
				t = Context.TK[k];
				l += t;
				Context.TK[k] = Context.TK[l];
				Context.TK[l] = t;
				t += Context.TK[k];
				OutBuf[i] = (byte)(Buf[i] ^ Context.TK[t]);
			}
			Context.L = l;
			Context.K = k;
			return true;
		}

		public static bool Decrypt(ref TRC4Context Context, byte[] Buf, uint InSize, ref byte[] OutBuf, ref uint OutSize)
		{
			int i;
			byte k, l, t;

			if (OutSize < InSize)
			{
				OutSize = InSize;
				return false;
			}
			k = Context.K;
			l = Context.L;
			for (i = 0; i <= (int)InSize - 1; i++)
			{
				k++;
				t = Context.TK[k];
				l += t;
				Context.TK[k] = Context.TK[l];
				Context.TK[l] = t;
				t += Context.TK[k];
				OutBuf[i] = (byte)(Buf[i] ^ Context.TK[t]);
			}
			Context.L = l;
			Context.K = k;
			OutSize = InSize;
			return true;
		}

		/// <summary>
		/// Nothing is buffered between calls, so there is nothing to flush and success is reported.
		/// </summary>
		public static bool NFinalize(ref TRC4Context Context)
		{
			return true;
		}
		
		internal static void ExpandKey(byte[] Key, out byte[] ExpandedKey)
		{
			int i, j, NKeyLength;
			byte[] Temp = new byte[256];

			try
			{
				NKeyLength = Key != null ? Key.Length : 0;
				// Keys must be 1 to 32 bytes long; anything else, including null, throws
				// EElEncryptionError.
				if (NKeyLength == 0 || NKeyLength > 32)
					throw new SBUtils.EElEncryptionError("Invalid key size");
				ExpandedKey = new byte[256];
				// The loop is unrolled by eight. It fills ExpandedKey with the identity 0..255 and
				// Temp with the key repeated cyclically; for example, a 3-byte key k0 k1 k2 gives
				// Temp = k0 k1 k2 k0 k1 k2 ...
				for (i = 0; i <= 255; i += 8)
				{
					ExpandedKey[i] = (byte)i;
					Temp[i] = Key[i % NKeyLength];
					ExpandedKey[i + 1] = (byte)(i + 1);
					Temp[i + 1] = Key[(i + 1) % NKeyLength];
					ExpandedKey[i + 2] = (byte)(i + 2);
					Temp[i + 2] = Key[(i + 2) % NKeyLength];
					ExpandedKey[i + 3] = (byte)(i + 3);
					Temp[i + 3] = Key[(i + 3) % NKeyLength];
					ExpandedKey[i + 4] = (byte)(i + 4);
					Temp[i + 4] = Key[(i + 4) % NKeyLength];
					ExpandedKey[i + 5] = (byte)(i + 5);
					Temp[i + 5] = Key[(i + 5) % NKeyLength];
					ExpandedKey[i + 6] = (byte)(i + 6);
					Temp[i + 6] = Key[(i + 6) % NKeyLength];
					ExpandedKey[i + 7] = (byte)(i + 7);
					Temp[i + 7] = Key[(i + 7) % NKeyLength];
				}
			}
			catch (Exception)
			{
				throw;
			}
			j = 0;
			// In the key-scheduling pass, j accumulates permutation and key bytes modulo 256 and
			// each position is swapped with position j. For example, with Temp[0] = 5 the first
			// step gives j = 0 + 0 + 5 = 5 and swaps entries 0 and 5.
			for (i = 0; i <= 255; i += 8)
			{
				j = (byte)(j + ExpandedKey[i] + Temp[i]);
				byte SwapByte = ExpandedKey[i];
				ExpandedKey[i] = ExpandedKey[j];
				ExpandedKey[j] = SwapByte;
				j = (byte)(j + ExpandedKey[i + 1] + Temp[i + 1]);
				SwapByte = ExpandedKey[i + 1];
				ExpandedKey[i + 1] = ExpandedKey[j];
				ExpandedKey[j] = SwapByte;
				j = (byte)(j + ExpandedKey[i + 2] + Temp[i + 2]);
				SwapByte = ExpandedKey[i + 2];
				ExpandedKey[i + 2] = ExpandedKey[j];
				ExpandedKey[j] = SwapByte;
				j = (byte)(j + ExpandedKey[i + 3] + Temp[i + 3]);
				SwapByte = ExpandedKey[i + 3];
				ExpandedKey[i + 3] = ExpandedKey[j];
				ExpandedKey[j] = SwapByte;
				j = (byte)(j + ExpandedKey[i + 4] + Temp[i + 4]);
				SwapByte = ExpandedKey[i + 4];
				ExpandedKey[i + 4] = ExpandedKey[j];
				ExpandedKey[j] = SwapByte;
				j = (byte)(j + ExpandedKey[i + 5] + Temp[i + 5]);
				SwapByte = ExpandedKey[i + 5];
				ExpandedKey[i + 5] = ExpandedKey[j];
				ExpandedKey[j] = SwapByte;
				j = (byte)(j + ExpandedKey[i + 6] + Temp[i + 6]);
				SwapByte = ExpandedKey[i + 6];
				ExpandedKey[i + 6] = ExpandedKey[j];
				ExpandedKey[j] = SwapByte;
				j = (byte)(j + ExpandedKey[i + 7] + Temp[i + 7]);
				SwapByte = ExpandedKey[i + 7];
				ExpandedKey[i + 7] = ExpandedKey[j];
				ExpandedKey[j] = SwapByte;
			}
		}
	}
}
