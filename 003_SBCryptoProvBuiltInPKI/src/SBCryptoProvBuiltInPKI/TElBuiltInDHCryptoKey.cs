/*
 * Holds a Diffie-Hellman key of the built-in provider as trimmed big-endian byte arrays and
 * converts them to and from the SEQUENCE-of-INTEGER form of BuiltInKeyEncoding. Generate either
 * keeps a group already held and draws a new secret, or asks SBElgamal for a whole new group and
 * key pair. Imports replace the numbers together, and exports follow the size protocol of
 * BuiltInKeyEncoding.CopyOut. Known property IDs map to the numeric fields, and any other ID goes
 * to FProps; both directions go through SBUtils.CloneArray.
 */
using System;
using System.Collections.Generic;

using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBMath;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// A Diffie-Hellman key of the built-in provider: group P and G, own public value Y, own
	/// secret X and the peer's public value PEER_Y (big-endian, trimmed). The public export form
	/// is SEQUENCE { P, G, Y }, the secret one SEQUENCE { P, G, Y, X }. Generate keeps a group
	/// already set and picks a new X; with no group set it makes one (a prime P and a generator
	/// G, the same group construction SBElgamal uses).
	/// </summary>
	public class TElBuiltInDHCryptoKey : TElBuiltInCryptoKey
	{
		protected internal byte[] FP;
		protected internal byte[] FG;
		protected internal byte[] FY;
		protected internal byte[] FX;
		protected internal byte[] FPeerY;
		/// <summary>
		/// Properties the key has no field for, keyed by the hex string of their ID; ClonePublic
		/// copies them and Equals ignores them.
		/// </summary>
		protected Dictionary<string, byte[]> FProps = new Dictionary<string, byte[]>();

		public TElBuiltInDHCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		protected override bool GetIsPublic()
		{
			// IsPublic needs Y and IsSecret needs X but not Y, so a key holding only P, G and X
			// counts as secret but not as public.
			return !BuiltInKeyEncoding.IsEmpty(FP) && !BuiltInKeyEncoding.IsEmpty(FG) && !BuiltInKeyEncoding.IsEmpty(FY);
		}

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
			// Valid means only that one of the two sets of numbers is present; the numbers are not
			// checked arithmetically.
			return GetIsPublic() || GetIsSecret();
		}

		protected override int GetBits()
		{
			// Bits is the bit length of the trimmed P; for example, a 256-byte P whose first byte
			// is 0x7F gives 2048 - 1 = 2047.
			return BuiltInKeyEncoding.BitCount(FP);
		}

		protected override int GetAlgorithm()
		{
			return SBConstants.__Global.SB_ALGORITHM_PK_DH;
		}

		protected override TElCustomCryptoKeyStorage GetKeyStorage()
		{
			// The key lives in memory only: it is not persistent and has no storage object.
			return null;
		}

		public override void Destroy()
		{
			// ClearPublic also drops X through ClearSecret, so every number is gone before the
			// base teardown.
			ClearPublic();
			base.Destroy();
		}

		/// <summary>
		/// Converts a big integer to bytes and strips leading zeros, the same form Trim gives
		/// imported values, so Equals compares generated and imported keys alike.
		/// </summary>
		static byte[] ToBytes(TLInt Value)
		{
			byte[] Result = null;
			__Global.LIntToByteArray(Value, ref Result);
			return BuiltInKeyEncoding.Trim(Result);
		}

		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// A MaxPublicKeySize of 0 means no limit; with 2048 set, Bits = 3072 throws before any
			// work is done.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError("Unsupported key size");
			// Params apply first, so a DH_P and DH_G passed in Params decide below whether an
			// existing group is kept.
			BuiltInKeyEncoding.ApplyParams(this, Params);
			TSBMathProgressFunc MathProgress = null;
			// The caller's function returns true to go on, while the math routine sets a Cancel
			// flag, hence the negation.
			if (ProgressFunc != null)
				MathProgress = (long Total, long Current, object Data, ref bool Cancel) => { Cancel = !ProgressFunc(Total, Current, Data); };
			TLInt P, G, X, Y, PMinus1;
			SBMath.__Global.LCreate(out P);
			SBMath.__Global.LCreate(out G);
			SBMath.__Global.LCreate(out X);
			SBMath.__Global.LCreate(out Y);
			SBMath.__Global.LCreate(out PMinus1);
			try
			{
				// If P or G is missing, a whole new group of Bits bits is made; with both present,
				// Bits plays no part and the group stays.
				if (BuiltInKeyEncoding.IsEmpty(FP) || BuiltInKeyEncoding.IsEmpty(FG))
				{
					// SBElgamal.Generate fills P, G, X and Y together, so its X and Y are stored
					// below as they are.
					if (!SBElgamal.__Global.Generate(Bits, P, G, X, Y, MathProgress, ProgressData))
						throw new EElBuiltInCryptoProviderError("Key generation failed");
					FP = ToBytes(P);
					FG = ToBytes(G);
				}
				else
				{
					SBUtils.__Global.PointerToLInt(ref P, FP, 0, FP.Length);
					SBUtils.__Global.PointerToLInt(ref G, FG, 0, FG.Length);
					// X is a random number below P - 1, Y = G^X mod P.
					SBMath.__Global.LSub(P, 1, ref PMinus1);
					TLInt R;
					SBMath.__Global.LCreate(out R);
					try
					{
						// R is drawn somewhat longer than P (argument (FP.Length + 3) / 4 + 1, for
						// example 129 for a 512-byte P) and reduced mod P - 1, so X lies in 0 .. P
						// - 2.
						SBMath.__Global.LGenerate(ref R, (FP.Length + 3) / 4 + 1);
						SBMath.__Global.LMod(R, PMinus1, ref X);
					}
					finally
					{
						SBMath.__Global.LDestroy(ref R);
					}
					SBMath.__Global.LMModPower(G, X, P, ref Y, MathProgress, ProgressData, true);
				}
				// X and Y are written only after either path succeeds; a throw leaves the old X
				// and Y in place, although Params are already applied.
				FX = ToBytes(X);
				FY = ToBytes(Y);
			}
			finally
			{
				// Runs on success and on a throw, so no big integer is left allocated.
				SBMath.__Global.LDestroy(ref P);
				SBMath.__Global.LDestroy(ref G);
				SBMath.__Global.LDestroy(ref X);
				SBMath.__Global.LDestroy(ref Y);
				SBMath.__Global.LDestroy(ref PMinus1);
			}
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			BuiltInKeyEncoding.ApplyParams(this, Params);
			List<byte[]> Values = BuiltInKeyEncoding.DecodeIntegers(Buffer, StartIndex, Size);
			// The public blob must hold exactly P, G and Y; X is cleared so that an old secret is
			// not paired with a new group.
			if (Values.Count != 3)
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			FP = Values[0];
			FG = Values[1];
			FY = Values[2];
			FX = null;
		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			BuiltInKeyEncoding.ApplyParams(this, Params);
			List<byte[]> Values = BuiltInKeyEncoding.DecodeIntegers(Buffer, StartIndex, Size);
			// The secret blob holds P, G, Y and X in that order; FPeerY keeps its old value.
			if (Values.Count != 4)
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			FP = Values[0];
			FG = Values[1];
			FY = Values[2];
			FX = Values[3];
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (!GetIsPublic())
			{
				// Size 0 tells the caller there is nothing to export; Buffer is left untouched.
				Size = 0;
				return;
			}
			// Following CopyOut, call once with a null Buffer to learn the length, then again with
			// a buffer at least that large.
			BuiltInKeyEncoding.CopyOut(BuiltInKeyEncoding.EncodeIntegers(FP, FG, FY), ref Buffer, StartIndex, ref Size);
		}

		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			// The secret blob also carries Y, so a key with X but no Y, which GetIsSecret accepts,
			// exports nothing.
			if (!GetIsSecret() || !GetIsPublic())
			{
				Size = 0;
				return;
			}
			BuiltInKeyEncoding.CopyOut(BuiltInKeyEncoding.EncodeIntegers(FP, FG, FY, FX), ref Buffer, StartIndex, ref Size);
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			// Clone builds on ClonePublic and only adds X, so both copy the same set of other
			// fields.
			TElBuiltInDHCryptoKey Result = (TElBuiltInDHCryptoKey)ClonePublic(Params);
			Result.FX = SBUtils.__Global.CloneArray(FX);
			return Result;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElBuiltInDHCryptoKey Result = new TElBuiltInDHCryptoKey(FCryptoProvider);
			Result.FP = SBUtils.__Global.CloneArray(FP);
			Result.FG = SBUtils.__Global.CloneArray(FG);
			Result.FY = SBUtils.__Global.CloneArray(FY);
			// The peer's Y and the FProps entries are copied too, although Equals compares neither
			// of them.
			Result.FPeerY = SBUtils.__Global.CloneArray(FPeerY);
			foreach (KeyValuePair<string, byte[]> Prop in FProps)
				Result.FProps[Prop.Key] = SBUtils.__Global.CloneArray(Prop.Value);
			return Result;
		}

		public override void ClearPublic()
		{
			FP = null;
			FG = null;
			FY = null;
			FPeerY = null;
			ClearSecret();
		}

		public override void ClearSecret()
		{
			FX = null;
		}

		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			TElBuiltInDHCryptoKey Other = Source as TElBuiltInDHCryptoKey;
			if (Other == null)
				return false;
			// P, G and Y are compared, plus X unless PublicOnly; a key of any other class is never
			// equal.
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
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P))
				return SBUtils.__Global.CloneArray(FP);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_G))
				return SBUtils.__Global.CloneArray(FG);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_Y))
				return SBUtils.__Global.CloneArray(FY);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_X))
				return SBUtils.__Global.CloneArray(FX);
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y))
				return SBUtils.__Global.CloneArray(FPeerY);
			byte[] Value;
			if (FProps.TryGetValue(BuiltInKeyEncoding.PropName(PropID), out Value))
				return SBUtils.__Global.CloneArray(Value);
			return Default;
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			// Numbers are stored trimmed, so 00 00 01 23 becomes 01 23; values for other IDs go to
			// FProps as given, untrimmed.
			if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P))
				FP = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_G))
				FG = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_Y))
				FY = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_X))
				FX = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
			else if (SBUtils.__Global.CompareContent(PropID, (byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y))
				FPeerY = BuiltInKeyEncoding.Trim(SBUtils.__Global.CloneArray(Value));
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
				get { return typeof(TElBuiltInDHCryptoKey); }
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInDHCryptoKey(CryptoProvider);
			}
		}
	}
}
