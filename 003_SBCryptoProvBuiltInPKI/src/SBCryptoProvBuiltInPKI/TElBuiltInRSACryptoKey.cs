/*
 * Keeps an RSA key for the built-in provider as the trimmed big-endian modulus and exponents,
 * together with the PKCS#1 private-key blob. The blob is what marks the key as secret and what
 * secret export writes. Generate, both imports and the clear methods set these fields and then
 * call KeyChanged, which rebuilds the anti-timing parameters from M and E whenever D is present.
 * Any other key property is kept in a dictionary keyed by the hex form of its ID and is only
 * stored, cloned and returned. The exports follow a size-query convention in which a zero Size or
 * a null buffer returns just the needed length.
 */
using System;
using System.Collections.Generic;

using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBRSA;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// An RSA key of the built-in provider: modulus M, public exponent E and, for a secret key,
	/// the private exponent D with its PKCS#1 RSAPrivateKey blob (the secret export form). The
	/// public export form is the SubjectPublicKeyInfo that SBRSA encodes. Other properties
	/// (key format, hash and MGF algorithms, salt size, trailer field, label) are kept as set.
	/// </summary>
	public class TElBuiltInRSACryptoKey : TElBuiltInCryptoKey
	{
		protected byte[] FM;
		protected byte[] FE;
		protected byte[] FD;
		/// <summary>
		/// Its presence alone makes GetIsSecret true; ImportPublic and ClearSecret set it to null.
		/// </summary>
		protected byte[] FPrivateKeyBlob;
		/// <summary>
		/// Keyed by the PropName hex string of each property ID.
		/// </summary>
		protected Dictionary<string, byte[]> FProps = new Dictionary<string, byte[]>();
		/// <summary>
		/// Kept in step with M, E and D by KeyChanged.
		/// </summary>
		protected internal TElRSAAntiTimingParams FAntiTimingParams = new TElRSAAntiTimingParams();

		public TElBuiltInRSACryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		static byte[] Trim(byte[] Value, int Size)
		{
			// Only the first Size bytes count, and leading zeros are then stripped while one byte
			// is always kept: {0x00, 0x00, 0x05} gives {0x05}, {0x00, 0x00} gives {0x00}, and Size
			// 0 gives an empty array.
			byte[] result = SBUtils.__Global.CloneBuffer(Value, 0, Size);
			int Skip = 0;
			while (Skip < result.Length - 1 && result[Skip] == 0)
				Skip++;
			return Skip == 0 ? result : SBUtils.__Global.CloneBuffer(result, Skip, result.Length - Skip);
		}

		static byte[] LIntBytes(SBMath.TLInt Value)
		{
			byte[] Result = null;
			// Converts the number to bytes, which Trim then strips of leading zeros.
			SBUtils.__Global.LIntToPointer(Value, ref Result);
			return Trim(Result, Result.Length);
		}

		void KeyChanged()
		{
			// Every change to M, E or D must pass through here so that the anti-timing state
			// matches the current key.
			if (FD != null && FM != null && FE != null)
				FAntiTimingParams.Init(FM, FE);
			else
				FAntiTimingParams.Reset();
		}

		protected override bool GetIsPublic()
		{
			return FM != null && FE != null;
		}

		protected override bool GetIsSecret()
		{
			// Depends on the blob, not on FD, so a key counts as secret only while a PKCS#1 blob
			// is held.
			return FPrivateKeyBlob != null && FPrivateKeyBlob.Length > 0;
		}

		protected override bool GetIsExportable()
		{
			return true;
		}

		protected override bool GetIsPersistent()
		{
			return false;
		}

		protected override bool GetIsValid()
		{
			return GetIsSecret() ? SBRSA.__Global.IsValidKey(FPrivateKeyBlob) : GetIsPublic();
		}

		protected override int GetBits()
		{
			if (FM == null || FM.Length == 0)
				return 0;
			// Counts the significant bits of the trimmed modulus: 128 bytes with a first byte of
			// 0x1F give 1024 - 3 = 1021 bits.
			int Bits = FM.Length * 8;
			for (int Mask = 0x80; Mask > 0 && (FM[0] & Mask) == 0; Mask >>= 1)
				Bits--;
			return Bits;
		}

		protected override int GetAlgorithm()
		{
			return SBConstants.__Global.SB_ALGORITHM_PK_RSA;
		}

		protected override TElCustomCryptoKeyStorage GetKeyStorage()
		{
			return null;
		}

		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// A provider limit of 0 or less means no limit, and without a provider no check is
			// made.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError("Unsupported key size");
			// The numbers come from SBRSA's TLInt generation (P < Q, U = P^-1 mod Q), and the
			// PKCS#1 blob is encoded from them with Q as the first prime, so the coefficient is
			// prime2^-1 mod prime1. The byte-array form of SBRSA.Generate encodes its blob from the
			// caller's whole buffers, which are longer than the numbers they receive.
			SBMath.TLInt LM, LE, LD, LP, LQ, LU, T, Exp1, Exp2;
			SBMath.__Global.LCreate(out LM); SBMath.__Global.LCreate(out LE); SBMath.__Global.LCreate(out LD);
			SBMath.__Global.LCreate(out LP); SBMath.__Global.LCreate(out LQ); SBMath.__Global.LCreate(out LU);
			SBMath.__Global.LCreate(out T); SBMath.__Global.LCreate(out Exp1); SBMath.__Global.LCreate(out Exp2);
			if (!SBRSA.__Global.Generate(Bits, LM, LE, LD, LP, LQ, LU))
				throw new EElBuiltInCryptoProviderError("Key generation failed");
			// Exp1 = D mod (Q - 1) and Exp2 = D mod (P - 1), the exponents for Q and P in the
			// order in which the blob lists the primes.
			SBMath.__Global.LSub(LQ, 1, ref T);
			SBMath.__Global.LMod(LD, T, ref Exp1);
			SBMath.__Global.LSub(LP, 1, ref T);
			SBMath.__Global.LMod(LD, T, ref Exp2);
			byte[] M = LIntBytes(LM), E = LIntBytes(LE), D = LIntBytes(LD);
			byte[] Blob = null;
			int BlobSize = 0;
			// The first call only reports the blob size into BlobSize; the second call encodes
			// into a buffer of that size.
			SBRSA.__Global.EncodePrivateKey(M, E, D, LIntBytes(LQ), LIntBytes(LP), LIntBytes(Exp1), LIntBytes(Exp2), LIntBytes(LU), ref Blob, ref BlobSize);
			Blob = new byte[BlobSize];
			if (!SBRSA.__Global.EncodePrivateKey(M, E, D, LIntBytes(LQ), LIntBytes(LP), LIntBytes(Exp1), LIntBytes(Exp2), LIntBytes(LU), ref Blob, ref BlobSize))
				throw new EElBuiltInCryptoProviderError("Key generation failed");
			// The fields change only after generation and both encodes succeed, so a failed
			// generation leaves the old key in place.
			FM = M;
			FE = E;
			FD = D;
			FPrivateKeyBlob = SBUtils.__Global.CloneBuffer(Blob, 0, BlobSize);
			KeyChanged();
		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			byte[] Blob = SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Size);
			// Each output buffer is as long as the whole blob, an upper bound for any number
			// inside it, and the decoder reports the real sizes.
			int MSize = Size, ESize = Size, DSize = Size;
			byte[] M = new byte[Size], E = new byte[Size], D = new byte[Size];
			if (!SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize))
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			FM = Trim(M, MSize);
			FE = Trim(E, ESize);
			FD = Trim(D, DSize);
			// The imported bytes are kept as the blob, so ExportSecret returns them as given
			// rather than re-encoding.
			FPrivateKeyBlob = Blob;
			KeyChanged();
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			byte[] Blob = SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Size);
			int MSize = Size, ESize = Size;
			byte[] M = new byte[Size], E = new byte[Size], AlgID = null;
			if (!SBRSA.__Global.DecodePublicKey(Blob, ref M, ref MSize, ref E, ref ESize, ref AlgID, false))
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			FM = Trim(M, MSize);
			FE = Trim(E, ESize);
			// Dropping D and the blob makes this a public-only key, so KeyChanged resets the
			// anti-timing state.
			FD = null;
			FPrivateKeyBlob = null;
			KeyChanged();
		}

		static void CopyOut(byte[] Source, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int Needed = Source != null ? Source.Length : 0;
			// Size 0 or a null Buffer only asks for the length, while a nonzero Size below it
			// throws.
			if (Size == 0 || Buffer == null)
			{
				Size = Needed;
				return;
			}
			if (Size < Needed)
				throw new EElBuiltInCryptoProviderError("Buffer too small");
			SBUtils.__Global.Move(Source, 0, Buffer, StartIndex, Needed);
			Size = Needed;
		}

		/// <summary>
		/// Writes the PKCS#1 RSAPrivateKey blob; a key without a secret part exports 0 bytes.
		/// Size 0 (or a null Buffer) only asks for the size.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			CopyOut(FPrivateKeyBlob, ref Buffer, StartIndex, ref Size);
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (!GetIsPublic())
				throw new EElBuiltInCryptoProviderError("Public key not found");
			int OutSize = 0;
			byte[] Out = null;
			byte[] AlgID = SBConstants.__Global.SB_OID_RSAENCRYPTION;
			// The first call sizes the SubjectPublicKeyInfo, and the second fills a buffer of that
			// size.
			SBRSA.__Global.EncodePublicKey(FM, FE, AlgID, ref Out, ref OutSize, false);
			Out = new byte[OutSize];
			if (!SBRSA.__Global.EncodePublicKey(FM, FE, AlgID, ref Out, ref OutSize, false))
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			CopyOut(SBUtils.__Global.CloneBuffer(Out, 0, OutSize), ref Buffer, StartIndex, ref Size);
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			// Builds on the public copy, then adds D and the blob and calls KeyChanged, which
			// ClonePublic does not call.
			TElBuiltInRSACryptoKey result = (TElBuiltInRSACryptoKey)ClonePublic(Params);
			result.FD = SBUtils.__Global.CloneArray(FD);
			result.FPrivateKeyBlob = SBUtils.__Global.CloneArray(FPrivateKeyBlob);
			result.KeyChanged();
			return result;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElBuiltInRSACryptoKey result = new TElBuiltInRSACryptoKey(FCryptoProvider);
			result.FM = SBUtils.__Global.CloneArray(FM);
			result.FE = SBUtils.__Global.CloneArray(FE);
			foreach (KeyValuePair<string, byte[]> Prop in FProps)
				result.FProps[Prop.Key] = SBUtils.__Global.CloneArray(Prop.Value);
			return result;
		}

		public override void ClearPublic()
		{
			FM = null;
			FE = null;
			// Clearing the public part clears the secret part too, and through ClearSecret it also
			// resets the anti-timing state.
			ClearSecret();
		}

		public override void ClearSecret()
		{
			FD = null;
			FPrivateKeyBlob = null;
			KeyChanged();
		}

		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			// Only another key of this class can match, and the stored properties are not
			// compared.
			TElBuiltInRSACryptoKey Other = Source as TElBuiltInRSACryptoKey;
			if (Other == null)
				return false;
			bool result = SBUtils.__Global.CompareContent(FM, Other.FM) && SBUtils.__Global.CompareContent(FE, Other.FE);
			if (result && !PublicOnly)
				result = SBUtils.__Global.CompareContent(FD, Other.FD);
			return result;
		}

		static string PropName(byte[] PropID)
		{
			// A null ID maps to the empty key, and {0x01, 0xAB} becomes "01AB".
			return Convert.ToHexString(PropID ?? Array.Empty<byte>());
		}

		/// <summary>
		/// M, E and D give the key's numbers (big-endian); other properties give what was set,
		/// or Default.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
				return SBUtils.__Global.CloneArray(FM);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
				return SBUtils.__Global.CloneArray(FE);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
				return SBUtils.__Global.CloneArray(FD);
			byte[] Value;
			if (FProps.TryGetValue(PropName(PropID), out Value))
				return SBUtils.__Global.CloneArray(Value);
			return Default;
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			// Every ID goes to the dictionary, M, E and D included, so this never changes the
			// key's numbers, and GetKeyProp still answers M, E and D from the fields.
			FProps[PropName(PropID)] = SBUtils.__Global.CloneArray(Value);
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		/// <summary>
		/// Type descriptor for this key class that creates instances bound to a provider.
		/// </summary>
		public new class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			internal static new readonly MetaClass fInstance = new MetaClass();

			public override Type ActualType
			{
				get { return typeof(TElBuiltInRSACryptoKey); }
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInRSACryptoKey(CryptoProvider);
			}
		}
	}
}
