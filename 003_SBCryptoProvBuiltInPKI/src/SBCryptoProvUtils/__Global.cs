using System;

using Org.BouncyCastle.Asn1;

using SBCryptoProv;

namespace SBCryptoProvUtils
{
	/// <summary>
	/// Helpers of the provider layer: property values as buffers (integers big-endian, booleans
	/// one byte), the operation kinds and the parameters of a symmetric cipher's identifier.
	/// </summary>
	public class __Global
	{
		public static byte[] GetBufferFromInteger(int Value)
		{
			return new byte[] { (byte)(Value >> 24), (byte)(Value >> 16), (byte)(Value >> 8), (byte)Value };
		}

		/// <summary>
		/// Reads a big-endian integer; an empty or missing buffer gives Default.
		/// </summary>
		public static int GetIntegerPropFromBuffer(byte[] Value, int Default)
		{
			if (Value == null || Value.Length == 0)
				return Default;
			int result = 0;
			for (int i = 0; i < Value.Length; i++)
				result = (result << 8) | Value[i];
			return result;
		}

		public static byte[] GetBufferFromBool(bool Value)
		{
			return new byte[] { (byte)(Value ? 1 : 0) };
		}

		public static bool GetBoolFromBuffer(byte[] Value, bool Default)
		{
			if (Value == null || Value.Length == 0)
				return Default;
			return Value[0] != 0;
		}

		/// <summary>
		/// Operations that need no algorithm: random generation and key storage creation.
		/// </summary>
		public static bool IsAlgorithmIndependentOperation(int Operation)
		{
			return Operation == SBCryptoProv.__Global.SB_OPTYPE_RANDOM || Operation == SBCryptoProv.__Global.SB_OPTYPE_KEYSTORAGE_CREATE;
		}

		/// <summary>
		/// Operations that work with a key: encryption, decryption, signing, verification and key
		/// decryption.
		/// </summary>
		public static bool IsKeyDrivenOperation(int Operation)
		{
			switch (Operation)
			{
				case SBCryptoProv.__Global.SB_OPTYPE_ENCRYPT:
				case SBCryptoProv.__Global.SB_OPTYPE_DECRYPT:
				case SBCryptoProv.__Global.SB_OPTYPE_SIGN:
				case SBCryptoProv.__Global.SB_OPTYPE_SIGN_DETACHED:
				case SBCryptoProv.__Global.SB_OPTYPE_VERIFY:
				case SBCryptoProv.__Global.SB_OPTYPE_VERIFY_DETACHED:
				case SBCryptoProv.__Global.SB_OPTYPE_KEY_DECRYPT:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Key-driven operations that use the secret part of the key.
		/// </summary>
		public static bool IsSecretKeyOperation(int Operation)
		{
			switch (Operation)
			{
				case SBCryptoProv.__Global.SB_OPTYPE_DECRYPT:
				case SBCryptoProv.__Global.SB_OPTYPE_SIGN:
				case SBCryptoProv.__Global.SB_OPTYPE_SIGN_DETACHED:
				case SBCryptoProv.__Global.SB_OPTYPE_KEY_DECRYPT:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Reads the IV (and for RC2 the effective key length in bits) from a symmetric cipher's
		/// parameters: an OCTET STRING holding the IV, or for RC2 a SEQUENCE of the parameter
		/// version and the IV (RFC 8018). Returns false when no IV can be read.
		/// </summary>
		public static bool ExtractSymmetricCipherParams(byte[] AlgOID, byte[] AlgParams, ref int KeyLen, ref byte[] IV)
		{
			if (AlgParams == null || AlgParams.Length == 0)
				return false;
			Asn1Object Params;
			try
			{
				Params = Asn1Object.FromByteArray(AlgParams);
			}
			catch (Exception)
			{
				return false;
			}
			if (Params is Asn1OctetString Octets)
			{
				IV = Octets.GetOctets();
				return true;
			}
			if (Params is Asn1Sequence Seq && Seq.Count == 2 && Seq[0] is DerInteger Version && Seq[1] is Asn1OctetString SeqIV)
			{
				int V = Version.IntValueExact;
				switch (V)
				{
					case 160: KeyLen = 40; break;
					case 120: KeyLen = 64; break;
					case 58: KeyLen = 128; break;
					default: KeyLen = V; break;
				}
				IV = SeqIV.GetOctets();
				return true;
			}
			return false;
		}
	}
}
