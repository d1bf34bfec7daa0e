/*
 * Holds an Elgamal key of the built-in provider as trimmed big-endian byte arrays and converts it
 * to and from SBElgamal's DER key blobs. Generate asks SBElgamal for a whole new group and key
 * pair. ImportPublic and ImportSecret share the Decode parser, and the secret import then works
 * out Y itself because its blob carries X but no Y. Exports use SBElgamal's two-call encoders (a
 * sizing call, then a filling call) followed by BuiltInKeyEncoding.CopyOut. Generation and the
 * imports release FToken only once the new numbers are in hand, so a failure keeps both the old
 * key and its token.
 */
using System;
using System.Collections.Generic;

using SBUtils;
using SBASN1Tree;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBMath;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// An Elgamal key of the built-in provider: P, G, Y and, for a secret key, X (big-endian,
	/// trimmed). The export forms are those of SBElgamal.EncodePublicKey (SEQUENCE { SEQUENCE {
	/// OID, SEQUENCE { P, G } }, BIT STRING { INTEGER Y } }) and SBElgamal.EncodePrivateKey (the
	/// same preceded by INTEGER 0, with X in the BIT STRING); importing a secret key works Y out
	/// as G^X mod P. FToken holds a precomputation of SBPKIAsync when one was made for this key;
	/// FReleaseToken tells the crypto to free it after use.
	/// </summary>
	public class TElBuiltInElgamalCryptoKey : TElBuiltInCryptoKey
	{
		protected internal byte[] FP;
		protected internal byte[] FG;
		protected internal byte[] FY;
		protected internal byte[] FX;
		protected Dictionary<string, byte[]> FProps = new Dictionary<string, byte[]>();
		protected internal SBPKIAsync.TElPublicKeyComputationToken FToken;
		protected internal bool FReleaseToken;

		public TElBuiltInElgamalCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		protected override bool GetIsPublic()
		{
			return !BuiltInKeyEncoding.IsEmpty(FP) && !BuiltInKeyEncoding.IsEmpty(FG) && !BuiltInKeyEncoding.IsEmpty(FY);
		}

		/// <summary>
		/// Secret needs X but not Y, which matches a private blob that holds no Y.
		/// </summary>
		protected override bool GetIsSecret()
		{
			return !BuiltInKeyEncoding.IsEmpty(FP) && !BuiltInKeyEncoding.IsEmpty(FG) && !BuiltInKeyEncoding.IsEmpty(FX);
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
			// Only the presence of the numbers is checked; no arithmetic test is made.
			return GetIsPublic() || GetIsSecret();
		}

		protected override int GetBits()
		{
			return BuiltInKeyEncoding.BitCount(FP);
		}

		protected override int GetAlgorithm()
		{
			return SBConstants.__Global.SB_ALGORITHM_PK_ELGAMAL;
		}

		protected override TElCustomCryptoKeyStorage GetKeyStorage()
		{
			// The key lives in memory only: it is not persistent and has no storage object.
			return null;
		}

		public override void Destroy()
		{
			ReleaseToken();
			ClearPublic();
			base.Destroy();
		}

		/// <summary>
		/// The token object is freed only when FReleaseToken is set; otherwise only the reference
		/// is dropped.
		/// </summary>
		void ReleaseToken()
		{
			if (FToken != null && FReleaseToken)
			{
				object Obj = FToken;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			FToken = null;
		}

		static byte[] ToBytes(TLInt Value)
		{
			byte[] Result = null;
			__Global.LIntToByteArray(Value, ref Result);
			return BuiltInKeyEncoding.Trim(Result);
		}

		/// <summary>
		/// Bits always goes to SBElgamal, so unlike the DH key, Generate never keeps a group
		/// already held.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// A MaxPublicKeySize of 0 means no limit; with 2048 set, Bits = 4096 throws before any
			// work is done.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError("Unsupported key size");
			BuiltInKeyEncoding.ApplyParams(this, Params);
			TSBMathProgressFunc MathProgress = null;
			if (ProgressFunc != null)
				MathProgress = (long Total, long Current, object Data, ref bool Cancel) => { Cancel = !ProgressFunc(Total, Current, Data); };
			TLInt P, G, X, Y;
			SBMath.__Global.LCreate(out P);
			SBMath.__Global.LCreate(out G);
			SBMath.__Global.LCreate(out X);
			SBMath.__Global.LCreate(out Y);
			try
			{
				// The throw comes before ReleaseToken and before any field changes, so a failure
				// keeps the old key.
				if (!SBElgamal.__Global.Generate(Bits, P, G, X, Y, MathProgress, ProgressData))
					throw new EElBuiltInCryptoProviderError("Key generation failed");
				ReleaseToken();
				FP = ToBytes(P);
				FG = ToBytes(G);
				FX = ToBytes(X);
				FY = ToBytes(Y);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref P);
				SBMath.__Global.LDestroy(ref G);
				SBMath.__Global.LDestroy(ref X);
				SBMath.__Global.LDestroy(ref Y);
			}
		}

		/// <summary>
		/// Reads the AlgorithmIdentifier's P and G and the INTEGER inside the BIT STRING of an
		/// SBElgamal key blob; Secret says whether the blob starts with the version INTEGER.
		/// </summary>
		static void Decode(byte[] Buffer, int StartIndex, int Size, bool Secret, out byte[] P, out byte[] G, out byte[] V)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			TElASN1SimpleTag Inner = new TElASN1SimpleTag();
			try
			{
				// The buffer must decode to exactly one SEQUENCE, with nothing before or after it.
				if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size) || Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true))
					throw new EElBuiltInCryptoProviderError("Invalid key material");
				TElASN1ConstrainedTag Seq = Tag.GetField(0) as TElASN1ConstrainedTag;
				// The secret blob starts with the version INTEGER, which is skipped by starting at
				// index 1; its value is never read.
				int First = Secret ? 1 : 0;
				// A public blob needs exactly two fields and a secret blob three; the last two
				// must be the AlgorithmIdentifier SEQUENCE and a BIT STRING.
				if (Seq.Count != First + 2 || !Seq.GetField(First).CheckType(48, true) || !Seq.GetField(First + 1).CheckType(3, false))
					throw new EElBuiltInCryptoProviderError("Invalid key material");
				TElASN1ConstrainedTag AlgID = Seq.GetField(First) as TElASN1ConstrainedTag;
				// The OID field is counted, but its value is not compared.
				if (AlgID.Count != 2 || !AlgID.GetField(1).CheckType(48, true))
					throw new EElBuiltInCryptoProviderError("Invalid key material");
				List<byte[]> Params = BuiltInKeyEncoding.ReadIntegers(AlgID.GetField(1) as TElASN1ConstrainedTag);
				if (Params.Count != 2)
					throw new EElBuiltInCryptoProviderError("Invalid key material");
				// The first content byte of the BIT STRING is the unused-bits count and is
				// skipped, and the rest must be one INTEGER; for example, 00 02 01 05 gives V =
				// 05, and content shorter than 2 bytes is rejected.
				byte[] Bits = (Seq.GetField(First + 1) as TElASN1SimpleTag).Content;
				if (Bits == null || Bits.Length < 2 || !Inner.LoadFromBuffer(SBUtils.__Global.CloneBuffer(Bits, 1, Bits.Length - 1)) || !Inner.CheckType(2, false))
					throw new EElBuiltInCryptoProviderError("Invalid key material");
				P = Params[0];
				G = Params[1];
				V = BuiltInKeyEncoding.Trim(Inner.Content);
			}
			finally
			{
				// Both tags are freed whether parsing succeeds or throws.
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = Inner;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			BuiltInKeyEncoding.ApplyParams(this, Params);
			byte[] P, G, Y;
			// Decode runs before any field changes, so a bad blob leaves the key as it was, apart
			// from the Params already applied.
			Decode(Buffer, StartIndex, Size, false, out P, out G, out Y);
			ReleaseToken();
			FP = P;
			FG = G;
			FY = Y;
			FX = null;
		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			BuiltInKeyEncoding.ApplyParams(this, Params);
			byte[] P, G, X;
			Decode(Buffer, StartIndex, Size, true, out P, out G, out X);
			TLInt LP, LG, LX, LY;
			SBMath.__Global.LCreate(out LP);
			SBMath.__Global.LCreate(out LG);
			SBMath.__Global.LCreate(out LX);
			SBMath.__Global.LCreate(out LY);
			try
			{
				SBUtils.__Global.PointerToLInt(ref LP, P, 0, P.Length);
				SBUtils.__Global.PointerToLInt(ref LG, G, 0, G.Length);
				SBUtils.__Global.PointerToLInt(ref LX, X, 0, X.Length);
				// The private blob has no Y, so it is computed as G^X mod P; for example, P = 23,
				// G = 5, X = 6 gives Y = 8.
				SBMath.__Global.LMModPower(LG, LX, LP, ref LY, null, null, false);
				ReleaseToken();
				FP = P;
				FG = G;
				FX = X;
				// Y is trimmed like the decoded values, so Equals matches it against an imported
				// public key.
				FY = ToBytes(LY);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref LP);
				SBMath.__Global.LDestroy(ref LG);
				SBMath.__Global.LDestroy(ref LX);
				SBMath.__Global.LDestroy(ref LY);
			}
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			// Size 0 tells the caller there is nothing to export; Buffer is left untouched.
			if (!GetIsPublic())
			{
				Size = 0;
				return;
			}
			byte[] Out = null;
			int OutSize = 0;
			// This sizing call only yields OutSize; the second call encodes into a buffer of that
			// length.
			SBElgamal.__Global.EncodePublicKey(FP, FG, FY, ref Out, ref OutSize);
			Out = new byte[OutSize];
			if (!SBElgamal.__Global.EncodePublicKey(FP, FG, FY, ref Out, ref OutSize))
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			BuiltInKeyEncoding.CopyOut(SBUtils.__Global.CloneBuffer(Out, 0, OutSize), ref Buffer, StartIndex, ref Size);
		}

		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (!GetIsSecret())
			{
				Size = 0;
				return;
			}
			byte[] Out = null;
			int OutSize = 0;
			// Y is not part of the private blob; importing it back computes Y again from G, X and
			// P.
			SBElgamal.__Global.EncodePrivateKey(FP, FG, FX, ref Out, ref OutSize);
			Out = new byte[OutSize];
			if (!SBElgamal.__Global.EncodePrivateKey(FP, FG, FX, ref Out, ref OutSize))
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			BuiltInKeyEncoding.CopyOut(SBUtils.__Global.CloneBuffer(Out, 0, OutSize), ref Buffer, StartIndex, ref Size);
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElBuiltInElgamalCryptoKey Result = (TElBuiltInElgamalCryptoKey)ClonePublic(Params);
			Result.FX = SBUtils.__Global.CloneArray(FX);
			return Result;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			// The copy gets no token and no X; Clone adds X afterwards.
			TElBuiltInElgamalCryptoKey Result = new TElBuiltInElgamalCryptoKey(FCryptoProvider);
			Result.FP = SBUtils.__Global.CloneArray(FP);
			Result.FG = SBUtils.__Global.CloneArray(FG);
			Result.FY = SBUtils.__Global.CloneArray(FY);
			foreach (KeyValuePair<string, byte[]> Prop in FProps)
				Result.FProps[Prop.Key] = SBUtils.__Global.CloneArray(Prop.Value);
			return Result;
		}

		public override void ClearPublic()
		{
			FP = null;
			FG = null;
			FY = null;
			ClearSecret();
		}

		public override void ClearSecret()
		{
			ReleaseToken();
			FX = null;
		}

		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			TElBuiltInElgamalCryptoKey Other = Source as TElBuiltInElgamalCryptoKey;
			if (Other == null)
				return false;
			// P, G and Y are compared, plus X unless PublicOnly; FProps play no part.
			bool Result = SBUtils.__Global.CompareContent(FP, Other.FP) && SBUtils.__Global.CompareContent(FG, Other.FG)
				&& SBUtils.__Global.CompareContent(FY, Other.FY);
			if (Result && !PublicOnly)
				Result = SBUtils.__Global.CompareContent(FX, Other.FX);
			return Result;
		}

		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			// Known IDs return copies of the numbers (null when unset); any other ID is looked up
			// in FProps by its hex name, otherwise Default is returned.
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P))
				return SBUtils.__Global.CloneArray(FP);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G))
				return SBUtils.__Global.CloneArray(FG);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y))
				return SBUtils.__Global.CloneArray(FY);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X))
				return SBUtils.__Global.CloneArray(FX);
			byte[] Value;
			if (FProps.TryGetValue(BuiltInKeyEncoding.PropName(PropID), out Value))
				return SBUtils.__Global.CloneArray(Value);
			return Default;
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			// Setting X leaves Y as it is, since only ImportSecret derives Y from X; values for
			// unknown IDs go to FProps untrimmed.
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P))
				FP = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G))
				FG = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y))
				FY = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X))
				FX = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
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
				get { return typeof(TElBuiltInElgamalCryptoKey); }
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInElgamalCryptoKey(CryptoProvider);
			}
		}
	}
}
