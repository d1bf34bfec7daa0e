/*
 * Holds an elliptic curve key for the built-in provider: the curve's domain parameters in a
 * TElECDomainParameters object, the public point as separate X and Y buffers plus a cached encoded
 * form, and the private value. Most data enters and leaves through SetKeyProp and GetKeyProp,
 * which map property identifiers onto these fields. Generate, ImportPublic and ImportSecret first
 * pass any caller Params through SetKeyProp, so curve settings must arrive before a point is
 * decoded or a key is generated. ImportSecret and ExportSecret read and write the private key as
 * an ASN.1 SEQUENCE with a version, the private value and an optional tagged public point. Buffers
 * from the external encoders and generators are sized in two passes: a first call with empty
 * buffers reports the lengths, and a second call fills buffers of that size.
 */
using System;

using SBCryptoProv;
using SBECDSA;
using SBCryptoProvBuiltIn;
using SBUtils;
using SBConstants;
using SBCryptoProvUtils;
using SBStrUtils;
using SBECCommon;
using SBASN1Tree;

namespace SBCryptoProvBuiltInPKI
{
internal class TElBuiltInECCryptoKey : TElBuiltInCryptoKey
{
	/// <summary>
	/// True only while both FQX and FQY hold data (set by SetKeyProp, ImportSecret or Generate).
	/// Reset and ClearPublic clear it, and GetKeyProp returns Q, QX and QY only while it is set.
	/// </summary>
	internal Boolean FPublicKey;
	
	/// <summary>
	/// Set when a non-empty D is stored or after Generate. It gates GetKeyProp(EC_D), ExportSecret
	/// and the D length check in GetIsValid.
	/// </summary>
	internal Boolean FSecretKey;
	
	/// <summary>
	/// X coordinate of the public point, filled by BufferToPoint, by the generators or directly by
	/// SetKeyProp(EC_QX).
	/// </summary>
	internal Byte[] FQX;
	
	internal Byte[] FQY;
	
	/// <summary>
	/// Encoded public point: either the exact bytes given to SetKeyProp(EC_Q) or the output of the
	/// last PointToBuffer call in GetKeyProp(EC_Q).
	/// </summary>
	internal Byte[] FQ;
	
	/// <summary>
	/// Private value. ExportSecret places it in the OCTET STRING of the SEQUENCE, and ImportSecret
	/// reads it back from there.
	/// </summary>
	internal Byte[] FD;
	
	/// <summary>
	/// Owned by this key: the constructor creates it, Reset resets it and Destroy frees it.
	/// </summary>
	internal TElECDomainParameters FDomainParameters;
	
	/// <summary>
	/// Passed to PointToBuffer when the public point or base point is encoded. SetKeyProp(EC_Q)
	/// also sets it from the prefix byte of an imported point.
	/// </summary>
	internal Boolean FCompressPoints;
	
	internal Boolean FHybridPoints;
	
	/// <summary>
	/// When true, GetIsValid also runs ValidateKey over the parameters, D, QX and QY, but only
	/// after the cheaper length checks pass.
	/// </summary>
	internal Boolean FStrictKeyValidation;
	
	/// <summary>
	/// Holds the integer from GetHashAlgorithmByOID. GetKeyProp(HASH_ALGORITHM) turns it back into
	/// an OID.
	/// </summary>
	internal Int32 FHashAlgorithm;
	
	/// <summary>
	/// Wraps TElECDomainParameters.Check. GetIsPublic, GetIsSecret, GetIsValid and Generate all
	/// depend on it, so a key with bad parameters is reported as neither public nor secret.
	/// </summary>
	internal Boolean CheckDomainParameters()
	{
		Boolean Result = default(Boolean);
		Result = FDomainParameters.Check();
		return Result;
	}
	
	/// <summary>
	/// A set flag is not enough: the curve parameters must also pass Check, and the same holds for
	/// GetIsSecret.
	/// </summary>
	protected override Boolean GetIsPublic()
	{
		Boolean Result = default(Boolean);
		Result = FPublicKey && CheckDomainParameters();
		return Result;
	}
	
	protected override Boolean GetIsSecret()
	{
		Boolean Result = default(Boolean);
		Result = FSecretKey && CheckDomainParameters();
		return Result;
	}
	
	/// <summary>
	/// Always exportable and never persistent, and GetKeyStorage returns no storage. The key
	/// material exists only in this object's fields.
	/// </summary>
	protected override Boolean GetIsExportable()
	{
		Boolean Result = default(Boolean);
		Result = true;
		return Result;
	}
	
	protected override Boolean GetIsPersistent()
	{
		Boolean Result = default(Boolean);
		Result = false;
		return Result;
	}
	
	/// <summary>
	/// Example: FSecretKey set but FD empty gives false. If neither flag is set, a key whose domain
	/// parameters pass Check is still reported valid, since only the parameter check applies.
	/// </summary>
	protected override Boolean GetIsValid()
	{
		Boolean Result = default(Boolean);
		Result = CheckDomainParameters();
		if (Result)
		{
			if (FPublicKey)
			{
				Result = Result && ((FQX != null) ? FQX.Length : 0) > 0;
				Result = Result && ((FQY != null) ? FQY.Length : 0) > 0;
			}
			if (FSecretKey)
			{
				Result = Result && ((FD != null) ? FD.Length : 0) > 0;
			}
			// The strict check runs only when every earlier check passed. For a public-only key FD
			// is empty when it is passed to ValidateKey.
			if ((Result) && FStrictKeyValidation)
			{
				Result = Result && SBECCommon.__Global.ValidateKey(FDomainParameters, FD, FQX, FQY);
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Fixed algorithm identifier. Equals returns false at once for any Source whose Algorithm
	/// differs.
	/// </summary>
	protected override Int32 GetAlgorithm()
	{
		Int32 Result = 0;
		Result = 29701;
		return Result;
	}
	
	protected override TElCustomCryptoKeyStorage GetKeyStorage()
	{
		TElCustomCryptoKeyStorage Result = default(TElCustomCryptoKeyStorage);
		Result = null;
		return Result;
	}
	
	/// <summary>
	/// Key size comes from the curve's subgroup, so it depends on the domain parameters having been
	/// set.
	/// </summary>
	protected override Int32 GetBits()
	{
		Int32 Result = 0;
		Result = FDomainParameters.SubgroupBits;
		return Result;
	}

	/// <summary>
	/// FDomainParameters must exist before Reset runs, because Reset calls FDomainParameters.Reset.
	/// </summary>
	public TElBuiltInECCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
		base(CryptoProvider)
	{
		FDomainParameters = new TElECDomainParameters();
		Reset();
	}
	
	/// <summary>
	/// Frees the owned domain parameters, then releases the coordinate, cache and private buffers
	/// before the base cleanup runs.
	/// </summary>
	public override void Destroy()
	{
		object TempObj = (object)(FDomainParameters);
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FDomainParameters = (TElECDomainParameters)(TempObj);
		SBUtils.__Global.ReleaseArray(ref FQX);
		SBUtils.__Global.ReleaseArray(ref FQY);
		SBUtils.__Global.ReleaseArray(ref FQ);
		SBUtils.__Global.ReleaseArray(ref FD);
		base.Destroy();
	}
	
	/// <summary>
	/// Clears both flags, the parameters, D, QX and QY. FCompressPoints, FHybridPoints,
	/// FStrictKeyValidation and FHashAlgorithm keep their values.
	/// </summary>
	public override void Reset()
	{
		FPublicKey = false;
		FSecretKey = false;
		FDomainParameters.Reset();
		SBUtils.__Global.SetLength(ref FD, 0);
		SBUtils.__Global.SetLength(ref FQX, 0);
		SBUtils.__Global.SetLength(ref FQY, 0);
	}
	
	/// <summary>
	/// The curve comes from the domain parameters already set or supplied in Params. An invalid
	/// curve throws before any generation, and a failed second pass throws "Key generation failed".
	/// </summary>
	public override void Generate(Int32 Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	{
		Int32 I = 0;
		Int32 QXLen = 0;
		Int32 QYLen = 0;
		Int32 DLen = 0;
		// Each OID/value pair in Params goes through SetKeyProp, so curve and point-format
		// settings can be given here. An unknown OID throws "Invalid key property".
		if (Params != null)
		{
			I = 0;
			Int32 stop___0 = Params.Count - 1;
			if (I <= stop___0)
			while (true)
			{
				SetKeyProp(Params.get_OIDs(I), Params[I]);
				if (I == stop___0)
				{
					break;
				}
				I = I + 1;
			}
		}
		// Flags are cleared before the parameter check, so a throw anywhere below leaves no key
		// marked public or secret.
		FPublicKey = false;
		FSecretKey = false;
		if (!(CheckDomainParameters()))
		{
			throw new EElBuiltInCryptoProviderError("Invalid elliptic curve domain parameters");
		}
		Boolean UseExternal = default(Boolean);
		// Example: UsePlatformKeyGeneration true, ExternalGenerationSupported false and
		// RollbackToBuiltInKeyGeneration true gives false, so the built-in generator is used. With
		// rollback false, the external path is taken even when it reports no support.
		if (FCryptoProvider is TElBuiltInCryptoProvider)
		{
			UseExternal = (((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (!((!SBECDSA.__Global.ExternalGenerationSupported()) && ((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration)));
		}
		else
			UseExternal = false;
		// First pass: DLen starts at zero and the buffers are empty. The return value is ignored
		// and only the reported DLen, QXLen and QYLen are used.
		DLen = 0;
		if (UseExternal)
		{
			SBECDSA.__Global.ExternalGenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, 
				FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P, FDomainParameters.Curve, 
				FDomainParameters.CurveOID, FDomainParameters.FieldType, FDomainParameters.Field, ref FD, 
				ref DLen, ref FQX, ref QXLen, ref FQY, ref QYLen);
		}
		else
		{
			SBECDSA.__Global.GenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, 
				FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P, FDomainParameters.FieldType, 
				FDomainParameters.Field, ref FD, ref DLen, ref FQX, ref QXLen, ref FQY, ref QYLen);
		}
		SBUtils.__Global.SetLength(ref FD, DLen);
		SBUtils.__Global.SetLength(ref FQX, QXLen);
		SBUtils.__Global.SetLength(ref FQY, QYLen);
		// Second pass into buffers sized from the first pass. Only this call's result decides
		// success.
		Boolean BufferGenerationResult = default(Boolean);
		if (UseExternal)
		{
			BufferGenerationResult = SBECDSA.__Global.ExternalGenerateEx(FDomainParameters.A, 
				FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, 
				FDomainParameters.P, FDomainParameters.Curve, FDomainParameters.CurveOID, FDomainParameters.FieldType, 
				FDomainParameters.Field, ref FD, ref DLen, ref FQX, ref QXLen, ref FQY, ref QYLen);
		}
		else
		{
			BufferGenerationResult = SBECDSA.__Global.GenerateEx(FDomainParameters.A, FDomainParameters.B, 
				FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, FDomainParameters.P, 
				FDomainParameters.FieldType, FDomainParameters.Field, ref FD, ref DLen, ref FQX, ref QXLen, 
				ref FQY, ref QYLen);
		}
		if (!(BufferGenerationResult))
		{
			throw new EElBuiltInCryptoProviderError("Key generation failed");
		}
		// Trims each buffer to the length the second pass actually wrote.
		SBUtils.__Global.SetLength(ref FD, DLen);
		SBUtils.__Global.SetLength(ref FQX, QXLen);
		SBUtils.__Global.SetLength(ref FQY, QYLen);
		// Empties the encoded-point cache, so GetKeyProp(EC_Q) encodes the new point instead of
		// returning an old one.
		SBUtils.__Global.SetLength(ref FQ, 0);
		FPublicKey = true;
		FSecretKey = true;
	}
	
	/// <summary>
	/// Copies Size bytes starting at StartIndex and decodes them through SetKeyProp(EC_Q), which
	/// also sets FQ and the point-format flags.
	/// </summary>
	public override void ImportPublic(Byte[] Buffer, Int32 StartIndex, Int32 Size, TElCPParameters Params = null)
	{
		Byte[] Q = { };
		try
		{
			Int32 I = 0;
			if (Params != null)
			{
				I = 0;
				Int32 stop___1 = Params.Count - 1;
				if (I <= stop___1)
				while (true)
				{
					SetKeyProp(Params.get_OIDs(I), Params[I]);
					if (I == stop___1)
					{
						break;
					}
					I = I + 1;
				}
			}
			// Public part is cleared before decoding. If Size is zero, SetKeyProp returns early
			// and the key is left with no public point.
			ClearPublic();
			SBUtils.__Global.SetLength(ref Q, Size);
			SBUtils.__Global.Move(Buffer, StartIndex, Q, 0, Size);
			SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, Q);
		}
		finally
		{
			// The temporary copy is released whether or not decoding throws.
			SBUtils.__Global.ReleaseBuffer(ref Q);
		}
	}
	
	/// <summary>
	/// Expects a buffer that loads as a single ASN.1 element: a SEQUENCE of version 1, the private
	/// value and an optional [1] public point. Any other shape throws "Invalid secret key".
	/// </summary>
	public override void ImportSecret(Byte[] Buffer, Int32 StartIndex, Int32 Size, TElCPParameters Params = null)
	{
		Int32 I = 0;
		Byte[] Secret = { };
		Byte[] Public = { };
		if (Params != null)
		{
			I = 0;
			Int32 stop___2 = Params.Count - 1;
			if (I <= stop___2)
			while (true)
			{
				SetKeyProp(Params.get_OIDs(I), Params[I]);
				if (I == stop___2)
				{
					break;
				}
				I = I + 1;
			}
		}
		// Only the secret part is cleared first. The existing public point stays unless a [1]
		// element replaces it.
		ClearSecret();
		TElASN1ConstrainedTag PrivKey = new TElASN1ConstrainedTag();
		try
		{
			SBUtils.__Global.SetLength(ref Secret, Size);
			SBUtils.__Global.Move(Buffer, StartIndex, Secret, 0, Size);
			// The buffer must parse and give exactly one top-level element.
			if (!PrivKey.LoadFromBuffer(Secret))
			{
				throw new EElCryptoKeyError("Invalid secret key");
			}
			else
				if (PrivKey.Count != 1)
			{
				throw new EElCryptoKeyError("Invalid secret key");
			}
			TElASN1ConstrainedTag ECPrivKey = PrivKey.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
			// That element must be a constructed SEQUENCE (48) with at least two children: an
			// INTEGER (2), which must read as 1, followed by an OCTET STRING (4) holding the
			// private value.
			if ((!ECPrivKey.CheckType(48, true) || (ECPrivKey.Count < 2))
				|| !ECPrivKey.GetField(0).CheckType(2, false)
				|| !ECPrivKey.GetField(1).CheckType(4, false))
			{
				throw new EElCryptoKeyError("Invalid secret key");
			}
			else
				if (SBASN1Tree.__Global.ASN1ReadInteger(ECPrivKey.GetField(0) as SBASN1Tree.TElASN1SimpleTag) != 1)
			{
				throw new EElCryptoKeyError("Invalid secret key");
			}
			else
				Secret = SBUtils.__Global.CloneBuffer((ECPrivKey.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content);
			// SetKeyProp(EC_D) sets FSecretKey from D's length. The next line then sets it to true
			// unconditionally.
			SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, Secret);
			FSecretKey = true;
			// Children from index 2 onward are scanned for a constructed context tag [1] (161).
			// Other children are skipped, and the break means only the first match is used.
			if (ECPrivKey.Count > 2)
			{
				I = 2;
				Int32 stop___3 = ECPrivKey.Count - 1;
				if (I <= stop___3)
				while (true)
				{
					if (ECPrivKey.GetField(I).CheckType(161, true))
					{
						// ECPrivKey now points at the tagged child. This is harmless because the
						// loop ends right after this branch.
						ECPrivKey = ECPrivKey.GetField(I) as SBASN1Tree.TElASN1ConstrainedTag;
						// The tagged element must wrap exactly one BIT STRING (3).
						if ((ECPrivKey.Count != 1) || (!ECPrivKey.GetField(0).CheckType(3, false)))
						{
							throw new EElCryptoKeyError("Invalid secret key");
						}
						else
							Public = SBStrUtils.__Global.TrimLeadingZeros((ECPrivKey.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content);
						// Leading zeros are trimmed from the BIT STRING content, which removes the
						// zero byte ExportSecret writes before the point. The point is decoded
						// against the current domain parameters.
						SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, Public);
						FPublicKey = ((FQX != null) ? FQX.Length : 0) > 0 && ((FQY != null) ? FQY.Length : 0) > 0;
						break;
					}
					if (I == stop___3)
					{
						break;
					}
					I = I + 1;
				}
			}
		}
		finally
		{
			// Frees the parsed tree and the temporary buffers even when validation throws.
			object TempObj = (object)(PrivKey);
			SBUtils.__Global.FreeAndNil(ref TempObj);
			PrivKey = (TElASN1ConstrainedTag)(TempObj);
			SBUtils.__Global.ReleaseBuffer(ref Public);
			SBUtils.__Global.ReleaseBuffer(ref Secret);
		}
	}
	
	/// <summary>
	/// Size protocol: on entry Size is the room in Buffer, and on return it is the encoded length.
	/// Example: with a 65-byte point and Size 10, Size becomes 65 and nothing is copied, so the
	/// caller can retry with a larger buffer.
	/// </summary>
	public override void ExportPublic(ref Byte[] Buffer, Int32 StartIndex, ref Int32 Size, TElCPParameters Params = null)
	{
		Byte[] Q = { };
		try
		{
			// With no public part, Size is set to 0 and Buffer is left untouched.
			if (!(FPublicKey))
			{
				Size = 0;
				return;
			}
			Q = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
			if (((Q != null) ? Q.Length : 0) > Size)
			{
				Size = (Q != null) ? Q.Length : 0;
				return;
			}
			Size = (Q != null) ? Q.Length : 0;
			SBUtils.__Global.Move(Q, 0, Buffer, StartIndex, Size);
		}
		finally
		{
			SBUtils.__Global.ReleaseBuffer(ref Q);
		}
	}
	
	/// <summary>
	/// Builds the same SEQUENCE that ImportSecret accepts: INTEGER 1, OCTET STRING D, and [1]
	/// wrapping a BIT STRING of the encoded public point. Without a secret part, Size becomes 0.
	/// </summary>
	public override void ExportSecret(ref Byte[] Buffer, Int32 StartIndex, ref Int32 Size, TElCPParameters Params = null)
	{
		Byte[] D = { };
		Byte[] QBits = { };
		if (!(FSecretKey))
		{
			Size = 0;
			return;
		}
		D = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D);
		Byte[] Q = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
		// BIT STRING content begins with the count of unused bits, here 0. Example: a 65-byte Q
		// gives 66-byte QBits starting with 0.
		SBUtils.__Global.SetLength(ref QBits, ((Q != null) ? Q.Length : 0) + 1);
		QBits[0] = 0;
		SBUtils.__Global.Move(Q, 0, QBits, 1, (Q != null) ? Q.Length : 0);
		// PrivKey is only a holder. Its single child is the SEQUENCE, and only that child is
		// serialized.
		TElASN1ConstrainedTag PrivKey = new TElASN1ConstrainedTag();
		try
		{
			PrivKey.AddField((Boolean)(true));
			TElASN1ConstrainedTag ECPrivKey = PrivKey.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
			ECPrivKey.TagId = 48;
			ECPrivKey.AddField((Boolean)(false));
			SBASN1Tree.__Global.ASN1WriteInteger(ECPrivKey.GetField(0) as SBASN1Tree.TElASN1SimpleTag, 1);
			ECPrivKey.AddField((Boolean)(false));
			ECPrivKey.GetField(1).TagId = 4;
			(ECPrivKey.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content = SBUtils.__Global.CloneBuffer(D);
			ECPrivKey.AddField((Boolean)(true));
			ECPrivKey.GetField(2).TagId = 161;
			ECPrivKey = ECPrivKey.GetField(2) as SBASN1Tree.TElASN1ConstrainedTag;
			ECPrivKey.AddField((Boolean)(false));
			ECPrivKey.GetField(0).TagId = 3;
			(ECPrivKey.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content = QBits;
			// Q is reused as a scratch output buffer of the caller's Size. Buffer receives bytes
			// only when SaveToBuffer reports success.
			SBUtils.__Global.SetLength(ref Q, Size);
			if (PrivKey.GetField(0).SaveToBuffer(ref Q, ref Size))
			{
				SBUtils.__Global.Move(Q, 0, Buffer, StartIndex, Size);
			}
		}
		finally
		{
			object TempObj = (object)(PrivKey);
			SBUtils.__Global.FreeAndNil(ref TempObj);
			PrivKey = (TElASN1ConstrainedTag)(TempObj);
			SBUtils.__Global.ReleaseBuffer(ref QBits);
			SBUtils.__Global.ReleaseBuffer(ref D);
		}
	}
	
	/// <summary>
	/// The copy gets the flags, the CurveOID when one is set, the point and private buffers,
	/// FStrictKeyValidation and FHashAlgorithm.
	/// </summary>
	public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
	{
		TElCustomCryptoKey Result = default(TElCustomCryptoKey);
		TElBuiltInECCryptoKey curve = new TElBuiltInECCryptoKey(FCryptoProvider);
		curve.FPublicKey = FPublicKey;
		curve.FSecretKey = FSecretKey;
		if (((FDomainParameters.CurveOID != null) ? FDomainParameters.CurveOID.Length : 0) > 0)
		{
			curve.FDomainParameters.CurveOID = SBUtils.__Global.CloneBuffer(FDomainParameters.CurveOID);
		}
		// Explicit parameters are copied only when Curve equals 25088 and no CurveOID is set.
		// FieldType 24577, the value SetKeyProp pairs with SB_OID_FLD_TYPE_FP, copies P; any other
		// field type copies M and K1 to K3.
		if ((FDomainParameters.Curve == 25088)
			&& ((FDomainParameters.CurveOID != null) ? FDomainParameters.CurveOID.Length : 0) == 0)
		{
			curve.FDomainParameters.Field = FDomainParameters.Field;
			curve.FDomainParameters.FieldType = FDomainParameters.FieldType;
			if (FDomainParameters.FieldType == 24577)
			{
				curve.FDomainParameters.P = SBUtils.__Global.CloneArray(FDomainParameters.P);
			}
			else
			{
				curve.FDomainParameters.M = FDomainParameters.M;
				curve.FDomainParameters.K1 = FDomainParameters.K1;
				curve.FDomainParameters.K2 = FDomainParameters.K2;
				curve.FDomainParameters.K3 = FDomainParameters.K3;
			}
			curve.FDomainParameters.A = SBUtils.__Global.CloneArray(FDomainParameters.A);
			curve.FDomainParameters.B = SBUtils.__Global.CloneArray(FDomainParameters.B);
			curve.FDomainParameters.N = SBUtils.__Global.CloneArray(FDomainParameters.N);
			curve.FDomainParameters.X = SBUtils.__Global.CloneArray(FDomainParameters.X);
			curve.FDomainParameters.Y = SBUtils.__Global.CloneArray(FDomainParameters.Y);
			curve.FDomainParameters.H = FDomainParameters.H;
			curve.FDomainParameters.Seed = SBUtils.__Global.CloneArray(FDomainParameters.Seed);
		}
		// The cached encoding is copied along with the coordinates, so the clone's
		// GetKeyProp(EC_Q) returns the same bytes as the source's.
		curve.FQX = SBUtils.__Global.CloneArray(FQX);
		curve.FQY = SBUtils.__Global.CloneArray(FQY);
		curve.FQ = SBUtils.__Global.CloneArray(FQ);
		curve.FD = SBUtils.__Global.CloneArray(FD);
		curve.FStrictKeyValidation = FStrictKeyValidation;
		curve.FHashAlgorithm = FHashAlgorithm;
		Result = curve;
		return Result;
	}
	
	/// <summary>
	/// Full clone, then the private part is dropped so only the public point and parameters remain.
	/// </summary>
	public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
	{
		TElCustomCryptoKey Result = default(TElCustomCryptoKey);
		Result = Clone(Params);
		(Result as TElBuiltInECCryptoKey).FSecretKey = false;
		(Result as TElBuiltInECCryptoKey).FD = SBUtils.__Global.EmptyArray();
		return Result;
	}
	
	/// <summary>
	/// Clears only QX, QY and the public flag. The domain parameters and D are left as they are.
	/// </summary>
	public override void ClearPublic()
	{
		FPublicKey = false;
		SBUtils.__Global.SetLength(ref FQX, 0);
		SBUtils.__Global.SetLength(ref FQY, 0);
	}
	
	public override void ClearSecret()
	{
		FSecretKey = false;
		SBUtils.__Global.SetLength(ref FD, 0);
	}
	
	/// <summary>
	/// Default is returned only for a recognised PropID whose branch finds nothing to give, such as
	/// an empty P or a missing QX. An unrecognised PropID throws no matter what Default is.
	/// </summary>
	public override Byte[] GetKeyProp(Byte[] PropID, Byte[] Default = null)
	{
		Byte[] Result = { };
		Byte[] Val = { };
		Int32 Len = 0;
		if (((Default != null) ? Default.Length : 0) > 0)
		{
			Val = SBUtils.__Global.CloneBuffer(Default);
		}
		else
		{
			Val = SBUtils.__Global.EmptyBuffer();
		}
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
		{
			Val = SBUtils.__Global.CloneBuffer(FDomainParameters.CurveOID);
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.Curve);
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
		{
			// Only the custom field maps to an OID here. Any other Field value returns Default or
			// an empty buffer.
			if (FDomainParameters.Field == 24832)
			{
				Val = (Byte[])(SBConstants.__Global.SB_OID_FLD_CUSTOM);
			}
		}
		else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.Field);
		}
		else
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.GetFieldBits());
		}
		else
						if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.GetSubgroupBits());
		}
		else
							if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
		{
			// Field types 24577 and 24578 map to the FP and F2M OIDs. Any other value falls back
			// to Default.
			if (FDomainParameters.FieldType == 24577)
			{
				Val = (Byte[])(SBConstants.__Global.SB_OID_FLD_TYPE_FP);
			}
			else
				if (FDomainParameters.FieldType == 24578)
			{
				Val = (Byte[])(SBConstants.__Global.SB_OID_FLD_TYPE_F2M);
			}
		}
		else
								if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.FieldType);
		}
		else
									if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.H);
		}
		else
										if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K1);
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K2);
		}
		else
												if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K3);
		}
		else
													if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.M);
		}
		else
														if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
		{
			if (((FDomainParameters.P != null) ? FDomainParameters.P.Length : 0) > 0)
			{
				Val = SBUtils.__Global.CloneBuffer(FDomainParameters.P);
			}
		}
		else
															if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
		{
			if (((FDomainParameters.A != null) ? FDomainParameters.A.Length : 0) > 0)
			{
				Val = SBUtils.__Global.CloneBuffer(FDomainParameters.A);
			}
		}
		else
																if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
		{
			if (((FDomainParameters.B != null) ? FDomainParameters.B.Length : 0) > 0)
			{
				Val = SBUtils.__Global.CloneBuffer(FDomainParameters.B);
			}
		}
		else
																	if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
		{
			if (((FDomainParameters.N != null) ? FDomainParameters.N.Length : 0) > 0)
			{
				Val = SBUtils.__Global.CloneBuffer(FDomainParameters.N);
			}
		}
		else
																		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
		{
			if (((FDomainParameters.X != null) ? FDomainParameters.X.Length : 0) > 0)
			{
				Val = SBUtils.__Global.CloneBuffer(FDomainParameters.X);
			}
		}
		else
																			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
		{
			if (((FDomainParameters.Y != null) ? FDomainParameters.Y.Length : 0) > 0)
			{
				Val = SBUtils.__Global.CloneBuffer(FDomainParameters.Y);
			}
		}
		else
																				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
		{
			// The base point is encoded in two passes, using the same compression settings as Q.
			if (((FDomainParameters.X != null) ? FDomainParameters.X.Length : 0) > 0 && ((FDomainParameters.Y != null) ? FDomainParameters.Y.Length : 0) > 0)
			{
				Len = 0;
				SBECCommon.__Global.PointToBuffer(FDomainParameters.X, FDomainParameters.Y, FDomainParameters, ref 
					Val, ref Len, FCompressPoints, FHybridPoints);
				// A zero length from the first pass returns Val unchanged, which is Default or
				// empty.
				if (Len == 0)
				{
					return Val;
				}
				SBUtils.__Global.SetLength(ref Val, Len);
				SBECCommon.__Global.PointToBuffer(FDomainParameters.X, FDomainParameters.Y, FDomainParameters, ref 
					Val, ref Len, FCompressPoints, FHybridPoints);
				SBUtils.__Global.SetLength(ref Val, Len);
			}
		}
		else
																					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
		{
			// QX and QY are returned only while FPublicKey is set, otherwise Default is returned.
			if (FPublicKey && ((FQX != null) ? FQX.Length : 0) > 0)
			{
				Val = SBUtils.__Global.CloneBuffer(FQX);
			}
		}
		else
																					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
		{
			if (FPublicKey && ((FQY != null) ? FQY.Length : 0) > 0)
			{
				Val = SBUtils.__Global.CloneBuffer(FQY);
			}
		}
		else
																						if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
		{
			if (FPublicKey && ((FQX != null) ? FQX.Length : 0) > 0 && ((FQY != null) ? FQY.Length : 0) > 0)
			{
				// FQ is a cache of the encoded point. Whenever FQX or FQY are set directly, it
				// must be emptied or replaced. SetKeyProp(EC_QX/EC_QY) empties it.
				if (((FQ != null) ? FQ.Length : 0) > 0)
				{
					SBUtils.__Global.SetLength(ref Val, (FQ != null) ? FQ.Length : 0);
					SBUtils.__Global.Move(FQ, 0, Val, 0, (FQ != null) ? FQ.Length : 0);
					return Val;
				}
				// Cache miss: the encoding is sized in a first pass, produced in a second, and
				// then stored in FQ so the next read skips both passes.
				Len = 0;
				SBECCommon.__Global.PointToBuffer(FQX, FQY, FDomainParameters, ref Val, ref Len, FCompressPoints, 
					FHybridPoints);
				if (Len == 0)
				{
					return Val;
				}
				SBUtils.__Global.SetLength(ref Val, Len);
				SBECCommon.__Global.PointToBuffer(FQX, FQY, FDomainParameters, ref Val, ref Len, FCompressPoints, 
					FHybridPoints);
				SBUtils.__Global.SetLength(ref Val, Len);
				SBUtils.__Global.SetLength(ref FQ, Len);
				SBUtils.__Global.Move(Val, 0, FQ, 0, Len);
			}
		}
		else
																							if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
		{
			Val = SBUtils.__Global.CloneBuffer(FDomainParameters.Seed);
		}
		else
																							if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
		{
			// D is returned only while FSecretKey is set and D holds data.
			if (FSecretKey && ((FD != null) ? FD.Length : 0) > 0)
			{
				Val = SBUtils.__Global.CloneBuffer(FD);
			}
		}
		else
																							if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromBool(FCompressPoints);
		}
		else
																								if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
		{
			Val = SBCryptoProvUtils.__Global.GetBufferFromBool(FHybridPoints);
		}
		else
																									if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
		{
			// Converts the stored hash integer back into its OID.
			Val = (Byte[])(SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm));
		}
		else
		{
			// Unknown properties throw even when a Default was supplied.
			throw new EElCryptoProviderError("Invalid key property");
		}
		Result = Val;
		return Result;
	}
	
	/// <summary>
	/// Buffer properties are stored through CloneBuffer, except CurveOID, which is assigned
	/// directly from Value. Integer and boolean properties are parsed with a default of 0 or false.
	/// Unknown PropIDs throw.
	/// </summary>
	public override void SetKeyProp(Byte[] PropID, Byte[] Value)
	{
		Int32 BufLen = 0;
		Int32 BufLen2 = 0;
		Byte[] Buf1 = { };
		Byte[] Buf2 = { };
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
		{
			FDomainParameters.CurveOID = Value;
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
		{
			FDomainParameters.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		}
		else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
		{
			// Only the custom-field OID is accepted. Any other OID throws "Unknown elliptic curve
			// field".
			if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
			{
				FDomainParameters.Field = 24832;
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Unknown elliptic curve field");
			}
		}
		else
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
		{
			FDomainParameters.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		}
		else
						if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
		{
			// Only the FP and F2M OIDs are accepted, mapped to 24577 and 24578. Anything else
			// throws.
			if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
			{
				FDomainParameters.FieldType = 24577;
			}
			else
				if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
			{
				FDomainParameters.FieldType = 24578;
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Unknown elliptic curve field");
			}
		}
		else
						if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
		{
			FDomainParameters.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		}
		else
							if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
		{
			FDomainParameters.P = SBUtils.__Global.CloneBuffer(Value);
		}
		else
							if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
		{
			FDomainParameters.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		}
		else
								if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
		{
			FDomainParameters.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		}
		else
									if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
		{
			FDomainParameters.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		}
		else
										if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
		{
			FDomainParameters.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
		{
			FDomainParameters.A = SBUtils.__Global.CloneBuffer(Value);
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
		{
			FDomainParameters.B = SBUtils.__Global.CloneBuffer(Value);
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
		{
			FDomainParameters.N = SBUtils.__Global.CloneBuffer(Value);
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
		{
			FDomainParameters.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
		{
			FDomainParameters.X = SBUtils.__Global.CloneBuffer(Value);
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
		{
			FDomainParameters.Y = SBUtils.__Global.CloneBuffer(Value);
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
		{
			FDomainParameters.Seed = SBUtils.__Global.CloneBuffer(Value);
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
		{
			// The base point is decoded in two passes. A zero X or Y length from the first pass
			// throws before any parameter is changed.
			BufLen = 0;
			BufLen2 = 0;
			SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref Buf1, ref BufLen, ref Buf2, ref BufLen2);
			if ((BufLen == 0) || (BufLen2 == 0))
			{
				throw new EElBuiltInCryptoProviderError("Unsupported property value ({0})");
			}
			SBUtils.__Global.SetLength(ref Buf1, BufLen);
			SBUtils.__Global.SetLength(ref Buf2, BufLen2);
			SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref Buf1, ref BufLen, ref Buf2, ref BufLen2);
			SBUtils.__Global.SetLength(ref Buf1, BufLen);
			SBUtils.__Global.SetLength(ref Buf2, BufLen2);
			FDomainParameters.X = Buf1;
			FDomainParameters.Y = Buf2;
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
		{
			// Setting one coordinate empties FQ. FPublicKey becomes true only once both
			// coordinates are non-empty, so QX and QY can be set in either order.
			FQX = SBUtils.__Global.CloneBuffer(Value);
			SBUtils.__Global.SetLength(ref FQ, 0);
			FPublicKey = ((FQX != null) ? FQX.Length : 0) > 0 && ((FQY != null) ? FQY.Length : 0) > 0;
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
		{
			FQY = SBUtils.__Global.CloneBuffer(Value);
			SBUtils.__Global.SetLength(ref FQ, 0);
			FPublicKey = ((FQX != null) ? FQX.Length : 0) > 0 && ((FQY != null) ? FQY.Length : 0) > 0;
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
		{
			BufLen = 0;
			BufLen2 = 0;
			// An empty Value returns without touching any field.
			if (((Value != null) ? Value.Length : 0) < 1)
			{
				return;
			}
			// The prefix byte is saved first because it decides the point-format flags below.
			Byte pc = Value[0];
			// First pass reports the coordinate lengths. If either is zero, the call throws and
			// the flags are unchanged.
			SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref FQX, ref BufLen, ref FQY, ref BufLen2);
			if ((BufLen == 0) || (BufLen2 == 0))
			{
				throw new EElBuiltInCryptoProviderError("Unsupported property value ({0})");
			}
			SBUtils.__Global.SetLength(ref FQX, BufLen);
			SBUtils.__Global.SetLength(ref FQY, BufLen2);
			SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref FQX, ref BufLen, ref FQY, ref BufLen2);
			SBUtils.__Global.SetLength(ref FQX, BufLen);
			SBUtils.__Global.SetLength(ref FQY, BufLen2);
			FPublicKey = ((FQX != null) ? FQX.Length : 0) > 0 && ((FQY != null) ? FQY.Length : 0) > 0;
			// Caches the exact input bytes, so GetKeyProp(EC_Q) returns the encoding the caller
			// supplied.
			SBUtils.__Global.SetLength(ref FQ, (Value != null) ? Value.Length : 0);
			SBUtils.__Global.Move(Value, 0, FQ, 0, (Value != null) ? Value.Length : 0);
			// Example: prefix 0x04 clears both flags, and 0x06 or 0x07 sets both. Prefix 0x02 or
			// 0x03 sets compression and leaves FHybridPoints as it was.
			if (pc == 0x02 || pc == 0x03)
			{
				FCompressPoints = true;
			}
			else
				if (pc == 0x06 || pc == 0x07)
			{
				FCompressPoints = true;
				FHybridPoints = true;
			}
			else
			{
				FCompressPoints = false;
				FHybridPoints = false;
			}
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
		{
			// An empty D clears FSecretKey, and any non-empty D sets it.
			FD = SBUtils.__Global.CloneBuffer(Value);
			FSecretKey = ((FD != null) ? FD.Length : 0) > 0;
		}
		else
											if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
		{
			// Value is parsed with false as its default.
			FCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
		}
		else
												if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
		{
			FHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
		}
		else
													if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
		{
			FHashAlgorithm = (Int32)(SBConstants.__Global.GetHashAlgorithmByOID(Value));
		}
		else
		{
			throw new EElCryptoProviderError("Invalid key property");
		}
		SBUtils.__Global.ReleaseArray(ref Buf1);
		SBUtils.__Global.ReleaseArray(ref Buf2);
	}
	
	/// <summary>
	/// Nothing here runs asynchronously, so the result is always false.
	/// </summary>
	public override Boolean AsyncOperationFinished()
	{
		Boolean Result = default(Boolean);
		Result = false;
		return Result;
	}
	
	/// <summary>
	/// Returns false when the algorithms differ. Otherwise it compares the curve identifier, the P,
	/// A, B, N, X and Y parameters, D and the two public coordinates. Once Result is false, the
	/// remaining checks short-circuit.
	/// </summary>
	public override Boolean Equals(TElCustomCryptoKey Source, Boolean PublicOnly, TElCPParameters Params = null)
	{
		Boolean Result = default(Boolean);
		Byte[] C = { };
		try
		{
			Result = false;
			if (Algorithm != Source.Algorithm)
			{
				return Result;
			}
			// Every field is compared except D, which is skipped when PublicOnly is set. Source
			// values come through
			// GetKeyProp, which gives empty values for missing parts, and these compare equal to
			// our empty fields.
			Result = SBUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT));
			C = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P);
			// Lengths are compared first, so CompareMem only runs over equal-length buffers.
			// Example: a 32-byte P against a 33-byte C fails without comparing any bytes.
			Result = ((Result) && ((FDomainParameters.P != null) ? FDomainParameters.P.Length : 0) == ((C != null) ? C.Length : 0)) && SBUtils.__Global.CompareMem(FDomainParameters.P, 0, C, 0, (FDomainParameters.P != null) ? FDomainParameters.P.Length : 0);
			C = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A);
			Result = ((Result) && ((FDomainParameters.A != null) ? FDomainParameters.A.Length : 0) == ((C != null) ? C.Length : 0)) && SBUtils.__Global.CompareMem(FDomainParameters.A, 0, C, 0, (FDomainParameters.A != null) ? FDomainParameters.A.Length : 0);
			C = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B);
			Result = ((Result) && ((FDomainParameters.B != null) ? FDomainParameters.B.Length : 0) == ((C != null) ? C.Length : 0)) && SBUtils.__Global.CompareMem(FDomainParameters.B, 0, C, 0, (FDomainParameters.B != null) ? FDomainParameters.B.Length : 0);
			C = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N);
			Result = ((Result) && ((FDomainParameters.N != null) ? FDomainParameters.N.Length : 0) == ((C != null) ? C.Length : 0)) && SBUtils.__Global.CompareMem(FDomainParameters.N, 0, C, 0, (FDomainParameters.N != null) ? FDomainParameters.N.Length : 0);
			C = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X);
			Result = ((Result) && ((FDomainParameters.X != null) ? FDomainParameters.X.Length : 0) == ((C != null) ? C.Length : 0)) && SBUtils.__Global.CompareMem(FDomainParameters.X, 0, C, 0, (FDomainParameters.X != null) ? FDomainParameters.X.Length : 0);
			C = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y);
			Result = ((Result) && ((FDomainParameters.Y != null) ? FDomainParameters.Y.Length : 0) == ((C != null) ? C.Length : 0)) && SBUtils.__Global.CompareMem(FDomainParameters.Y, 0, C, 0, (FDomainParameters.Y != null) ? FDomainParameters.Y.Length : 0);
			C = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D);
			// When PublicOnly is set, D is not compared. Source.GetKeyProp(EC_D) is still called.
			Result = (Result) && (PublicOnly || (((FD != null) ? FD.Length : 0) == ((C != null) ? C.Length : 0) && SBUtils.__Global.CompareMem(FD, 0, C, 0, (FD != null) ? FD.Length : 0)));
			C = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX);
			Result = ((Result) && ((FQX != null) ? FQX.Length : 0) == ((C != null) ? C.Length : 0)) && SBUtils.__Global.CompareMem(FQX, 0, C, 0, (FQX != null) ? FQX.Length : 0);
			C = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY);
			Result = ((Result) && ((FQY != null) ? FQY.Length : 0) == ((C != null) ? C.Length : 0)) && SBUtils.__Global.CompareMem(FQY, 0, C, 0, (FQY != null) ? FQY.Length : 0);
		}
		finally
		{
			SBUtils.__Global.ReleaseBuffer(ref C);
		}
		return Result;
	}
	
	/// <summary>
	/// Returns the shared MetaClass instance, which the provider can use to create keys of this
	/// type.
	/// </summary>
	public override TElCustomCryptoKey.MetaClass GetMetaClass()
	{
		return TElBuiltInECCryptoKey.MetaClass.fInstance;
	}

	public new class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
	{
		internal static readonly TElBuiltInECCryptoKey.MetaClass  fInstance = new TElBuiltInECCryptoKey.MetaClass();

		public static new TElBuiltInECCryptoKey.MetaClass  Instance
		{
			get
			{
				return fInstance;
			}
		}
		
		public override Type ActualType
		{
			get
			{
				return typeof(TElBuiltInECCryptoKey);
			}
		}
		
		/// <summary>
		/// The new key runs the constructor, so it starts with fresh domain parameters and no key
		/// material.
		/// </summary>
		public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElBuiltInECCryptoKey(CryptoProvider);
		}
	}
}

}
