/*
 * Wraps a provider-created GOST R 34.10-2001 key. Each constructor has FProvider create the key
 * object. Loading, saving, clearing, generating and the parameter-set properties all pass straight
 * through to that object. Clone builds a fresh material on the same manager and provider and
 * copies the key into it through Assign.
 */
using System;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBCustomCrypto;
using static SBUtils.__Global;
using static SBConstants.__Global;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// A GOST R 34.10-2001 key held by a crypto provider: its curve, hash and cipher parameter
	/// sets (OIDs) and its values are the key's properties.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElGOST2001KeyMaterial : TElPublicKeyMaterial
	{
		public TElGOST2001KeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov)
		{
			// Size 0 is passed; the key's curve comes from the ParamSet property, not from a bit
			// count.
			FKey = FProvider.CreateKey(SB_ALGORITHM_PK_GOST_R3410_2001, 0, null);
		}

		public TElGOST2001KeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov = null) : base(Manager, Prov)
		{
			FKey = FProvider.CreateKey(SB_ALGORITHM_PK_GOST_R3410_2001, 0, null);
		}

		protected internal override void InternalGenerate(int Bits)
		{
			FKey.Generate(Bits, null, null, null);
		}

		protected override int GetBits()
		{
			// 0 while no key object exists.
			return FKey != null ? FKey.Bits : 0;
		}

		protected override bool GetValid()
		{
			return FKey != null && FKey.IsValid;
		}

		public override void Assign(TElKeyMaterial Source)
		{
			// Only another GOST 2001 material is accepted; the key data itself is copied through
			// AssignCryptoKey.
			if (!(Source is TElGOST2001KeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SInvalidKeyMaterialType);
			AssignCryptoKey(Source.Key);
		}

		public override TElKeyMaterial Clone()
		{
			// The clone uses this material's manager and provider, so its new key comes from the
			// same provider before Assign copies into it.
			TElGOST2001KeyMaterial Result = new TElGOST2001KeyMaterial(FProviderManager, FProvider);
			Result.Assign(this);
			return Result;
		}

		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			FKey.ImportPublic(Buffer, Index, Size, null);
		}

		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			FKey.ImportSecret(Buffer, Index, Size, null);
		}

		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			FKey.ExportPublic(ref Buffer, Index, ref Size, null);
		}

		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			FKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		public override void ClearPublic()
		{
			FKey.ClearPublic();
		}

		public override void ClearSecret()
		{
			FKey.ClearSecret();
		}

		/// <summary>
		/// Generates a key on the curve of ParamSet.
		/// </summary>
		public void Generate()
		{
			Generate(0);
		}

		public byte[] ParamSet
		{
			// The empty buffer is the value returned when the key has no parameter set stored; the
			// setter writes the OID straight into the key.
			get { return FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, EmptyBuffer()); }
			set { FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, value); }
		}

		public byte[] DigestParamSet
		{
			get { return FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, EmptyBuffer()); }
			set { FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, value); }
		}

		public byte[] EncryptionParamSet
		{
			get { return FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, EmptyBuffer()); }
			set { FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, value); }
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElGOST2001KeyMaterial.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			/// <summary>
			/// new hides the base class's fInstance, so GetMetaClass of this class returns its own
			/// singleton.
			/// </summary>
			internal static new readonly TElGOST2001KeyMaterial.MetaClass fInstance = new TElGOST2001KeyMaterial.MetaClass();

			public override Type ActualType
			{
				get { return typeof(TElGOST2001KeyMaterial); }
			}

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElGOST2001KeyMaterial(Prov);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElGOST2001KeyMaterial(Manager, Prov);
			}

			public override object @new()
			{
				return new TElGOST2001KeyMaterial();
			}
		}
	}
}
