/*
 * Holds a DSA key of the built-in provider as trimmed big-endian byte arrays and passes them
 * between SBDSA's routines and the key interface. Generation and secret export use SBDSA's
 * two-call pattern: a first call with null buffers yields the lengths, and a second call with
 * buffers of those lengths does the work; only the second call's result is checked. Public import
 * and export use BuiltInKeyEncoding, while secret import and export use SBDSA's blob codec.
 * Generate, the imports and ClearSecret drop FToken through ReleaseToken, so a precomputation made
 * for earlier numbers is not kept.
 */
using System;
using System.Collections.Generic;

using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvUtils;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// A DSA key of the built-in provider: domain values P, Q, G, public value Y and, for a
	/// secret key, X (big-endian, trimmed). The secret export form is SBDSA's private key blob,
	/// SEQUENCE { INTEGER 0, P, Q, G, Y, X }; the public export form is SEQUENCE { P, Q, G, Y }.
	/// FToken holds a signing precomputation of SBPKIAsync when one was made for this key;
	/// FReleaseToken tells the signer to free it after use.
	/// </summary>
	public class TElBuiltInDSACryptoKey : TElBuiltInCryptoKey
	{
		protected internal byte[] FP;
		protected internal byte[] FQ;
		protected internal byte[] FG;
		protected internal byte[] FY;
		protected internal byte[] FX;
		/// <summary>
		/// Bit size of Q for Generate: 160 or less goes to SBDSA.Generate, and anything more goes
		/// to ExternalGenerateEx. It is set through SB_KEYPROP_DSA_QBITS.
		/// </summary>
		protected internal int FQBits = 160;
		/// <summary>
		/// Handed to SBDSA.IsValidKey by GetIsValid; it is set through
		/// SB_KEYPROP_DSA_STRICT_VALIDATION.
		/// </summary>
		protected internal bool FStrictValidation;
		protected Dictionary<string, byte[]> FProps = new Dictionary<string, byte[]>();
		protected internal SBPKIAsync.TElPublicKeyComputationToken FToken;
		/// <summary>
		/// When false, ReleaseToken only drops the reference and leaves the token object alive.
		/// </summary>
		protected internal bool FReleaseToken;

		public TElBuiltInDSACryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		protected override bool GetIsPublic()
		{
			return !BuiltInKeyEncoding.IsEmpty(FP) && !BuiltInKeyEncoding.IsEmpty(FQ) && !BuiltInKeyEncoding.IsEmpty(FG) && !BuiltInKeyEncoding.IsEmpty(FY);
		}

		protected override bool GetIsSecret()
		{
			// Unlike the DH and Elgamal keys, a DSA key counts as secret only when the public
			// numbers are present as well.
			return GetIsPublic() && !BuiltInKeyEncoding.IsEmpty(FX);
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
			if (!GetIsPublic())
				return false;
			bool Secret = GetIsSecret();
			// A key without X passes an empty buffer and Secret = false, so only the public values
			// are checked.
			return SBDSA.__Global.IsValidKey(FP, FQ, FG, FY, Secret ? FX : SBUtils.__Global.EmptyBuffer(), Secret, FStrictValidation);
		}

		protected override int GetBits()
		{
			return BuiltInKeyEncoding.BitCount(FP);
		}

		protected override int GetAlgorithm()
		{
			return SBConstants.__Global.SB_ALGORITHM_PK_DSA;
		}

		protected override TElCustomCryptoKeyStorage GetKeyStorage()
		{
			return null;
		}

		public override void Destroy()
		{
			// ReleaseToken sets FToken to null, so the later call through ClearPublic and
			// ClearSecret does nothing more.
			ReleaseToken();
			ClearPublic();
			base.Destroy();
		}

		void ReleaseToken()
		{
			// The token object is freed only when FReleaseToken is set; in every case the
			// reference is cleared.
			if (FToken != null && FReleaseToken)
			{
				object Obj = FToken;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			FToken = null;
		}

		/// <summary>
		/// Makes P and Q of the given Bits and FQBits (SB_KEYPROP_DSA_QBITS), G, and a key pair.
		/// Q of 160 bits takes SBDSA's built-in generation; other sizes its external one.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError("Unsupported key size");
			BuiltInKeyEncoding.ApplyParams(this, Params);
			byte[] P = null, Q = null, G = null, Y = null, X = null;
			int PSize = 0, QSize = 0, GSize = 0, YSize = 0, XSize = 0;
			bool Ok;
			// Params were applied above, so a QBITS given in Params takes effect here; for
			// example, QBITS 256 with Bits 2048 uses the external routine.
			if (FQBits <= 160)
			{
				// This sizing call with null buffers only reports the needed lengths, and its
				// result is ignored.
				SBDSA.__Global.Generate(Bits, ref P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize);
				P = new byte[PSize]; Q = new byte[QSize]; G = new byte[GSize]; Y = new byte[YSize]; X = new byte[XSize];
				// This call fills buffers of exactly those lengths, and the sizes come back as the
				// lengths written.
				Ok = SBDSA.__Global.Generate(Bits, ref P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize);
			}
			else
			{
				// The progress function reaches only the external routine, because SBDSA.Generate
				// takes none.
				SBMath.TSBMathProgressFunc MathProgress = null;
				if (ProgressFunc != null)
					MathProgress = (long Total, long Current, object Data, ref bool Cancel) => { Cancel = !ProgressFunc(Total, Current, Data); };
				SBDSA.__Global.ExternalGenerateEx(Bits, FQBits, ref P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize, MathProgress, ProgressData);
				P = new byte[PSize]; Q = new byte[QSize]; G = new byte[GSize]; Y = new byte[YSize]; X = new byte[XSize];
				Ok = SBDSA.__Global.ExternalGenerateEx(Bits, FQBits, ref P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize, MathProgress, ProgressData);
			}
			// Nothing has been stored yet, so a failed generation keeps the old numbers and the
			// token.
			if (!Ok)
				throw new EElBuiltInCryptoProviderError("Key generation failed");
			ReleaseToken();
			// Each buffer is cut to its returned size and then trimmed of leading zeros.
			FP = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(P, 0, PSize));
			FQ = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(Q, 0, QSize));
			FG = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(G, 0, GSize));
			FY = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(Y, 0, YSize));
			FX = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(X, 0, XSize));
		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			BuiltInKeyEncoding.ApplyParams(this, Params);
			byte[] Blob = SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Size);
			// Each output buffer gets Size bytes, the length of the whole blob, which no single
			// value inside it can exceed; the sizes go in as capacities and come back as lengths.
			int PSize = Size, QSize = Size, GSize = Size, YSize = Size, XSize = Size;
			byte[] P = new byte[Size], Q = new byte[Size], G = new byte[Size], Y = new byte[Size], X = new byte[Size];
			// The throw comes before ReleaseToken, so a bad blob leaves the key and token as they
			// were, apart from the Params already applied.
			if (!SBDSA.__Global.DecodePrivateKey(Blob, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize))
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			ReleaseToken();
			FP = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(P, 0, PSize));
			FQ = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(Q, 0, QSize));
			FG = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(G, 0, GSize));
			FY = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(Y, 0, YSize));
			FX = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneBuffer(X, 0, XSize));
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			BuiltInKeyEncoding.ApplyParams(this, Params);
			List<byte[]> Values = BuiltInKeyEncoding.DecodeIntegers(Buffer, StartIndex, Size);
			// The public blob must hold exactly P, Q, G and Y; X is cleared because it belongs to
			// the replaced key.
			if (Values.Count != 4)
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			ReleaseToken();
			FP = Values[0];
			FQ = Values[1];
			FG = Values[2];
			FY = Values[3];
			FX = null;
		}

		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			// Export needs X and all public numbers; otherwise Size is 0 and Buffer is left
			// untouched.
			if (!GetIsSecret())
			{
				Size = 0;
				return;
			}
			byte[] Out = null;
			int OutSize = 0;
			// Same two-call pattern as Generate: a sizing call, then encoding into OutSize bytes.
			SBDSA.__Global.EncodePrivateKey(FP, FQ, FG, FY, FX, ref Out, ref OutSize);
			Out = new byte[OutSize];
			if (!SBDSA.__Global.EncodePrivateKey(FP, FQ, FG, FY, FX, ref Out, ref OutSize))
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			// The blob is cut to OutSize first, so CopyOut reports the exact length to the caller.
			BuiltInKeyEncoding.CopyOut(SBUtils.__Global.CloneBuffer(Out, 0, OutSize), ref Buffer, StartIndex, ref Size);
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (!GetIsPublic())
			{
				Size = 0;
				return;
			}
			// Unlike the secret blob, this form has no version INTEGER, so it must be read back
			// with ImportPublic.
			BuiltInKeyEncoding.CopyOut(BuiltInKeyEncoding.EncodeIntegers(FP, FQ, FG, FY), ref Buffer, StartIndex, ref Size);
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElBuiltInDSACryptoKey Result = (TElBuiltInDSACryptoKey)ClonePublic(Params);
			Result.FX = SBUtils.__Global.CloneArray(FX);
			return Result;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			// The copy gets the settings and FProps but no token, so it has no precomputation
			// until one is made for it.
			TElBuiltInDSACryptoKey Result = new TElBuiltInDSACryptoKey(FCryptoProvider);
			Result.FP = SBUtils.__Global.CloneArray(FP);
			Result.FQ = SBUtils.__Global.CloneArray(FQ);
			Result.FG = SBUtils.__Global.CloneArray(FG);
			Result.FY = SBUtils.__Global.CloneArray(FY);
			Result.FQBits = FQBits;
			Result.FStrictValidation = FStrictValidation;
			foreach (KeyValuePair<string, byte[]> Prop in FProps)
				Result.FProps[Prop.Key] = SBUtils.__Global.CloneArray(Prop.Value);
			return Result;
		}

		public override void ClearPublic()
		{
			FP = null;
			FQ = null;
			FG = null;
			FY = null;
			ClearSecret();
		}

		public override void ClearSecret()
		{
			// Dropping X also drops the token made for it.
			ReleaseToken();
			FX = null;
		}

		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			TElBuiltInDSACryptoKey Other = Source as TElBuiltInDSACryptoKey;
			if (Other == null)
				return false;
			// Only the numbers count; FQBits, FStrictValidation and FProps play no part in
			// equality.
			bool Result = SBUtils.__Global.CompareContent(FP, Other.FP) && SBUtils.__Global.CompareContent(FQ, Other.FQ)
				&& SBUtils.__Global.CompareContent(FG, Other.FG) && SBUtils.__Global.CompareContent(FY, Other.FY);
			if (Result && !PublicOnly)
				Result = SBUtils.__Global.CompareContent(FX, Other.FX);
			return Result;
		}

		/// <summary>
		/// P, Q, G, Y and X give the key's numbers, QBITS and STRICT_VALIDATION their settings;
		/// other properties give what was set, or Default.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
				return SBUtils.__Global.CloneArray(FP);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
				return SBUtils.__Global.CloneArray(FQ);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
				return SBUtils.__Global.CloneArray(FG);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
				return SBUtils.__Global.CloneArray(FY);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X))
				return SBUtils.__Global.CloneArray(FX);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS))
				return SBCryptoProvUtils.__Global.GetBufferFromInteger(FQBits);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FStrictValidation);
			byte[] Value;
			if (FProps.TryGetValue(BuiltInKeyEncoding.PropName(PropID), out Value))
				return SBUtils.__Global.CloneArray(Value);
			return Default;
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			// Numbers are stored trimmed. An unreadable QBITS value falls back to the 160 passed
			// to the reader, and STRICT_VALIDATION falls back to false.
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
				FP = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
				FQ = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
				FG = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
				FY = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X))
				FX = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS))
				FQBits = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 160);
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION))
				FStrictValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else
				FProps[BuiltInKeyEncoding.PropName(PropID)] = SBUtils.__Global.CloneArray(Value);
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		/// <summary>
		/// Lets the provider report this key class and create an instance of it for a given
		/// provider.
		/// </summary>
		public new class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			internal static new readonly MetaClass fInstance = new MetaClass();

			public override Type ActualType
			{
				get { return typeof(TElBuiltInDSACryptoKey); }
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInDSACryptoKey(CryptoProvider);
			}
		}
	}
}
