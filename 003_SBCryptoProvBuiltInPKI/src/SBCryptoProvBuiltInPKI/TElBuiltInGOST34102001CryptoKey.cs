/*
 * Holds a GOST R 34.10-2001 elliptic-curve key on top of the built-in EC key and adds three OID
 * parameter sets. The curve set also drives FDomainParameters.CurveOID, while the digest and
 * encryption sets are only stored, cloned and handed back. Import and export convert between the
 * little-endian byte form and the EC point and scalar properties. Public import splits the buffer
 * into X and Y halves, and export pads each value to the field or subgroup byte length. Changing
 * the curve set through SetKeyProp discards the key and reloads domain parameters, so key material
 * only survives if it is imported after the parameter set is chosen.
 */
using System;

using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// A GOST R 34.10-2001 key of the built-in provider: an elliptic-curve key whose curve comes
	/// from its parameter set (SB_KEYPROP_GOST_R3410_PARAMSET, a curve OID the EC domain
	/// parameters know), with the digest and encryption parameter sets GOST keys carry. The EC
	/// properties are those of TElBuiltInECCryptoKey. As with the GOST R 34.10-94 key, the
	/// export forms are little-endian: the public key is X || Y, each the field size long, and
	/// the secret key is D.
	/// </summary>
	internal class TElBuiltInGOST34102001CryptoKey : TElBuiltInECCryptoKey
	{
		/// <summary>1.2.643.2.2.35.1, the CryptoPro-A parameter set, the default curve.</summary>
		internal static readonly byte[] SB_OID_GOST_R3410_2001_PARAM_CP_A = new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x01 };

		/// <summary>
		/// Curve parameter-set OID; Reset, Clone and SetKeyProp each set FDomainParameters.CurveOID
		/// from it.
		/// </summary>
		internal byte[] FParamSet;

		/// <summary>
		/// Digest parameter-set OID, which here is only stored, cloned and returned through
		/// GetKeyProp.
		/// </summary>
		internal byte[] FDigestParamSet;

		/// <summary>
		/// Encryption parameter-set OID, handled the same way as the digest set.
		/// </summary>
		internal byte[] FEncryptionParamSet;

		public TElBuiltInGOST34102001CryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		protected override int GetAlgorithm()
		{
			return SBConstants.__Global.SB_ALGORITHM_PK_GOST_R3410_2001;
		}

		/// <summary>
		/// Clears the key and loads the default parameter sets (CryptoPro-A curve, CryptoPro
		/// digest and CryptoPro-A encryption parameters).
		/// </summary>
		public override void Reset()
		{
			// The base reset runs before the defaults are loaded, so the curve OID and parameter
			// sets are set last; each default is passed through CloneBuffer rather than assigned
			// from the static array.
			base.Reset();
			FParamSet = SBUtils.__Global.CloneBuffer(SB_OID_GOST_R3410_2001_PARAM_CP_A);
			FDomainParameters.CurveOID = SBUtils.__Global.CloneBuffer(FParamSet);
			FDigestParamSet = SBUtils.__Global.CloneBuffer((byte[])SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP);
			FEncryptionParamSet = SBUtils.__Global.CloneBuffer((byte[])SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A);
		}

		int FieldSize()
		{
			// Rounds the field bit count up to whole bytes: 256 bits gives (256 + 7) >> 3 = 32,
			// and 257 bits gives 33.
			return (FDomainParameters.FieldBits + 7) >> 3;
		}

		static byte[] LittleEndian(byte[] Value, int Size)
		{
			// A null result from Trim becomes an empty buffer, so an unset value still exports as
			// Size zero bytes.
			byte[] Trimmed = BuiltInKeyEncoding.Trim(Value) ?? SBUtils.__Global.EmptyBuffer();
			// The result is at least Size bytes, and longer only when the trimmed value itself is
			// longer than Size.
			byte[] Result = new byte[Math.Max(Size, Trimmed.Length)];
			// Reversing puts the least significant byte first and leaves the zero padding at the
			// high end: trimmed {0x01, 0x02} with Size 4 gives {0x02, 0x01, 0x00, 0x00}.
			for (int i = 0; i < Trimmed.Length; i++)
				Result[i] = Trimmed[Trimmed.Length - 1 - i];
			return Result;
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			// Parameters are applied before the old point is cleared and the new one is set, so a
			// parameter set given in Params selects the curve the imported point belongs to.
			BuiltInKeyEncoding.ApplyParams(this, Params);
			ClearPublic();
			// The buffer must split into two equal halves: Size 64 gives X from bytes 0 to 31 and
			// Y from bytes 32 to 63, while Size 65 or 0 is rejected.
			if (Size <= 0 || (Size & 1) != 0)
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			int Half = Size >> 1;
			// The EC property IDs are not GOST parameter sets, so SetKeyProp passes them on to the
			// base key.
			SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, BuiltInKeyEncoding.Trim(SBUtils.__Global.ChangeByteOrder(SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Half))));
			SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, BuiltInKeyEncoding.Trim(SBUtils.__Global.ChangeByteOrder(SBUtils.__Global.CloneBuffer(Buffer, StartIndex + Half, Half))));
		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			BuiltInKeyEncoding.ApplyParams(this, Params);
			ClearSecret();
			// Any positive length is accepted for D; only an empty or negative size is rejected.
			if (Size <= 0)
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, BuiltInKeyEncoding.Trim(SBUtils.__Global.ChangeByteOrder(SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Size))));
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			// Without a public key nothing is written and Size reports 0.
			if (!FPublicKey)
			{
				Size = 0;
				return;
			}
			// Both coordinates are padded to the same field length, so on a 256-bit curve the
			// export is 64 bytes when both coordinates fit.
			int Len = FieldSize();
			BuiltInKeyEncoding.CopyOut(SBUtils.__Global.SBConcatBuffers(LittleEndian(FQX, Len), LittleEndian(FQY, Len)), ref Buffer, StartIndex, ref Size);
		}

		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (!FSecretKey)
			{
				Size = 0;
				return;
			}
			// D is padded to the byte length of the subgroup order, not of the field.
			BuiltInKeyEncoding.CopyOut(LittleEndian(FD, (FDomainParameters.SubgroupBits + 7) >> 3), ref Buffer, StartIndex, ref Size);
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			// The copy gets separate buffers for the parameter sets and for every point and scalar
			// array, plus the base key's point-format, validation and hash settings.
			TElBuiltInGOST34102001CryptoKey Result = new TElBuiltInGOST34102001CryptoKey(FCryptoProvider);
			Result.FParamSet = SBUtils.__Global.CloneBuffer(FParamSet);
			Result.FDomainParameters.CurveOID = SBUtils.__Global.CloneBuffer(FParamSet);
			Result.FDigestParamSet = SBUtils.__Global.CloneBuffer(FDigestParamSet);
			Result.FEncryptionParamSet = SBUtils.__Global.CloneBuffer(FEncryptionParamSet);
			Result.FPublicKey = FPublicKey;
			Result.FSecretKey = FSecretKey;
			Result.FQX = SBUtils.__Global.CloneArray(FQX);
			Result.FQY = SBUtils.__Global.CloneArray(FQY);
			Result.FQ = SBUtils.__Global.CloneArray(FQ);
			Result.FD = SBUtils.__Global.CloneArray(FD);
			Result.FCompressPoints = FCompressPoints;
			Result.FHybridPoints = FHybridPoints;
			Result.FStrictKeyValidation = FStrictKeyValidation;
			Result.FHashAlgorithm = FHashAlgorithm;
			return Result;
		}

		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
				return SBUtils.__Global.CloneBuffer(FParamSet);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
				return SBUtils.__Global.CloneBuffer(FDigestParamSet);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
				return SBUtils.__Global.CloneBuffer(FEncryptionParamSet);
			return base.GetKeyProp(PropID, Default);
		}

		/// <summary>
		/// A parameter set names the curve: setting it loads the curve's domain parameters and
		/// drops the key, which belonged to the old curve.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
			{
				// Setting the curve that is already selected returns early and keeps the key.
				if (SBUtils.__Global.CompareContent(Value, FParamSet))
					return;
				// From here the old key is gone; if CheckDomainParameters rejects the OID, the
				// exception leaves the new OID stored and the key cleared.
				FParamSet = SBUtils.__Global.CloneBuffer(Value);
				ClearPublic();
				ClearSecret();
				FDomainParameters.Reset();
				FDomainParameters.CurveOID = SBUtils.__Global.CloneBuffer(Value);
				if (!CheckDomainParameters())
					throw new EElCryptoKeyError("Invalid property value");
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
				FDigestParamSet = SBUtils.__Global.CloneBuffer(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
				FEncryptionParamSet = SBUtils.__Global.CloneBuffer(Value);
			else
				base.SetKeyProp(PropID, Value);
		}

		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			// Keys match only when the base comparison succeeds and the source reports the same
			// curve parameter set; the digest and encryption sets are not compared.
			return base.Equals(Source, PublicOnly, Params)
				&& SBUtils.__Global.CompareContent(Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET), FParamSet);
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInGOST34102001CryptoKey.MetaClass.fInstance;
		}

		/// <summary>
		/// Type descriptor that names this key class and creates new instances of it for a
		/// provider.
		/// </summary>
		public new class MetaClass : TElBuiltInECCryptoKey.MetaClass
		{
			internal static new readonly TElBuiltInGOST34102001CryptoKey.MetaClass fInstance = new TElBuiltInGOST34102001CryptoKey.MetaClass();

			public override Type ActualType
			{
				get { return typeof(TElBuiltInGOST34102001CryptoKey); }
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInGOST34102001CryptoKey(CryptoProvider);
			}
		}
	}
}
