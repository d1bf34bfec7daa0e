/*
 * Wraps a Diffie-Hellman key object that the crypto provider creates during construction.
 * Generation, import, export, clearing, size and validity each forward to that FKey. The nested
 * MetaClass gives factory code one shared instance, which reports the type and builds new
 * materials with or without a provider manager.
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
	/// A Diffie-Hellman key held by a crypto provider: P, G, Y and X are the key's properties.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElDHKeyMaterial : TElPublicKeyMaterial
	{
		public TElDHKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov)
		{
			// FProvider is set by the base constructor before this line runs, so the key comes
			// from whichever provider the base settled on.
			FKey = FProvider.CreateKey(SB_ALGORITHM_PK_DH, 0, null);
		}

		public TElDHKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov = null) : base(Manager, Prov)
		{
			FKey = FProvider.CreateKey(SB_ALGORITHM_PK_DH, 0, null);
		}

		protected internal override void InternalGenerate(int Bits)
		{
			// Only the bit size is passed; the other arguments are left null.
			FKey.Generate(Bits, null, null, null);
		}

		protected override int GetBits()
		{
			// Reports 0 bits instead of throwing when no key object exists.
			return FKey != null ? FKey.Bits : 0;
		}

		protected override bool GetValid()
		{
			return FKey != null && FKey.IsValid;
		}

		public override void Assign(TElKeyMaterial Source)
		{
			// Only another DH material is accepted, so a key of a different algorithm cannot be
			// assigned here.
			if (!(Source is TElDHKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SInvalidKeyMaterialType);
			AssignCryptoKey(Source.Key);
		}

		public override TElKeyMaterial Clone()
		{
			// The copy is built on the same manager and provider, then filled through Assign.
			TElDHKeyMaterial Result = new TElDHKeyMaterial(FProviderManager, FProvider);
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

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElDHKeyMaterial.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			/// <summary>
			/// One shared instance, hiding the base class field of the same name; GetMetaClass
			/// returns it.
			/// </summary>
			internal static new readonly TElDHKeyMaterial.MetaClass fInstance = new TElDHKeyMaterial.MetaClass();

			public override Type ActualType
			{
				get { return typeof(TElDHKeyMaterial); }
			}

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElDHKeyMaterial(Prov);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElDHKeyMaterial(Manager, Prov);
			}

			public override object @new()
			{
				return new TElDHKeyMaterial();
			}
		}
	}
}
