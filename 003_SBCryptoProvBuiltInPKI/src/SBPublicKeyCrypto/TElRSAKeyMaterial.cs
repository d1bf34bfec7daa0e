/*
 * Wraps an RSA or DSA key object created by a crypto provider and exposes its values and options
 * as properties. Each constructor asks the provider for a key of its algorithm. Loading, saving,
 * clearing and generation pass straight to that key. Each property reads or writes one key
 * property by its identifier, turning OIDs and integers to and from the byte buffers the key
 * stores. Assign copies the key of another object of the same class, Clone builds a new object on
 * the same provider and manager and assigns into it, and one singleton MetaClass per class creates
 * instances.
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
	/// An RSA key held by a crypto provider: its values and its PKCS#1 / PSS / OAEP options are
	/// the key's properties.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElRSAKeyMaterial : TElPublicKeyMaterial
	{
		public TElRSAKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov)
		{
			// FProvider is read after the base constructor has run, so the key comes from the
			// provider the base settled on.
			FKey = FProvider.CreateKey(SB_ALGORITHM_PK_RSA, 0, null);
		}

		public TElRSAKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov = null) : base(Manager, Prov)
		{
			FKey = FProvider.CreateKey(SB_ALGORITHM_PK_RSA, 0, null);
		}

		protected internal override void InternalGenerate(int Bits)
		{
			FKey.Generate(Bits, null, null, null);
		}

		protected override int GetBits()
		{
			// A missing key object gives 0 bits instead of an exception.
			return FKey != null ? FKey.Bits : 0;
		}

		protected override bool GetValid()
		{
			return FKey != null && FKey.IsValid;
		}

		public override void Assign(TElKeyMaterial Source)
		{
			// Only another RSA key material is accepted; any other kind throws before anything is
			// copied, leaving this key unchanged.
			if (!(Source is TElRSAKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SInvalidKeyMaterialType);
			AssignCryptoKey(Source.Key);
			// The store format is carried over along with the key.
			FStoreFormat = (Source as TElRSAKeyMaterial).FStoreFormat;
		}

		public override TElKeyMaterial Clone()
		{
			// The copy uses this object's manager and provider, so its key comes from the same
			// provider before Assign copies the values in.
			TElRSAKeyMaterial Result = new TElRSAKeyMaterial(FProviderManager, FProvider);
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

		public byte[] PublicModulus
		{
			// Read-only; an empty buffer comes back when the key holds no modulus.
			get { return FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, EmptyBuffer()); }
		}

		public TSBRSAKeyFormat KeyFormat
		{
			get
			{
				// A key with no format property reads as PKCS#1, and any stored value other than
				// the PSS scheme also reads as PKCS#1.
				byte[] Value = FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, (byte[])__Global.SB_ALGSCHEME_PKCS1);
				return CompareContent(Value, (byte[])__Global.SB_ALGSCHEME_PSS) ? TSBRSAKeyFormat.rkfPSS : TSBRSAKeyFormat.rkfPKCS1;
			}
			set
			{
				FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, value == TSBRSAKeyFormat.rkfPSS ? (byte[])__Global.SB_ALGSCHEME_PSS : (byte[])__Global.SB_ALGSCHEME_PKCS1);
			}
		}

		public int HashAlgorithm
		{
			// Stored as the hash OID; the getter maps it back to a code and reads an empty OID
			// when the property is absent.
			get { return GetHashAlgorithmByOID(FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, EmptyBuffer())); }
			set { FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, GetOIDByHashAlgorithm(value)); }
		}

		public int MGFAlgorithm
		{
			get { return GetAlgorithmByOID(FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, EmptyBuffer()), false); }
			// Stored as an OID through the general lookup rather than the hash-only one, and read
			// back the same way.
			set { FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, GetOIDByAlgorithm(value)); }
		}

		public int SaltSize
		{
			// Integers are kept as buffers made by GetBufferFromInteger; the getter passes null as
			// the default, so an absent property reaches GetIntegerPropFromBuffer as null.
			get { return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE, null), 0); }
			set { FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(value)); }
		}

		public int TrailerField
		{
			get { return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD, null), 0); }
			set { FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD, SBCryptoProvUtils.__Global.GetBufferFromInteger(value)); }
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			// Returns the shared singleton, so every RSA key material reports the same MetaClass
			// object.
			return TElRSAKeyMaterial.MetaClass.fInstance;
		}

		public new partial class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			/// <summary>
			/// Created once with the class; GetMetaClass and Instance both hand out this object.
			/// </summary>
			internal static new readonly TElRSAKeyMaterial.MetaClass fInstance = new TElRSAKeyMaterial.MetaClass();

			public static new TElRSAKeyMaterial.MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElRSAKeyMaterial); }
			}

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Prov);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Manager, Prov);
			}

			public override object @new()
			{
				return new TElRSAKeyMaterial();
			}
		}
	}

	/// <summary>
	/// A DSA key held by a crypto provider: the domain values P, Q, G and the keys Y and X are
	/// the key's properties.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElDSAKeyMaterial : TElPublicKeyMaterial
	{
		public TElDSAKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov)
		{
			FKey = FProvider.CreateKey(SB_ALGORITHM_PK_DSA, 0, null);
		}

		public TElDSAKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov = null) : base(Manager, Prov)
		{
			FKey = FProvider.CreateKey(SB_ALGORITHM_PK_DSA, 0, null);
		}

		protected internal override void InternalGenerate(int Bits)
		{
			FKey.Generate(Bits, null, null, null);
		}

		/// <summary>
		/// Generates P of Bits and Q of QBits bits, then the key.
		/// </summary>
		protected internal void InternalGenerate(int Bits, int QBits)
		{
			// QBits is stored on the key before Generate so it is in place when generation runs;
			// setting it afterwards would not reach this generation.
			FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS, SBCryptoProvUtils.__Global.GetBufferFromInteger(QBits));
			FKey.Generate(Bits, null, null, null);
		}

		protected override int GetBits()
		{
			return FKey != null ? FKey.Bits : 0;
		}

		protected override bool GetValid()
		{
			return FKey != null && FKey.IsValid;
		}

		public override void Assign(TElKeyMaterial Source)
		{
			if (!(Source is TElDSAKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SInvalidKeyMaterialType);
			// Only the key is copied; unlike the RSA class, there is no store format to carry
			// over.
			AssignCryptoKey(Source.Key);
		}

		public override TElKeyMaterial Clone()
		{
			TElDSAKeyMaterial Result = new TElDSAKeyMaterial(FProviderManager, FProvider);
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Sets the public key from its domain values P, Q, G and the value Y.
		/// </summary>
		public void ImportPublicKey(byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize, byte[] G, int GIndex, int GSize, byte[] Y, int YIndex, int YSize)
		{
			// Each value is taken from its own buffer by index and size. X is not set, so this
			// gives a public key only.
			FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, CloneBuffer(P, PIndex, PSize));
			FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, CloneBuffer(Q, QIndex, QSize));
			FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, CloneBuffer(G, GIndex, GSize));
			FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, CloneBuffer(Y, YIndex, YSize));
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

		public byte[] P
		{
			get { return FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, EmptyBuffer()); }
		}

		public byte[] Q
		{
			get { return FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, EmptyBuffer()); }
		}

		public byte[] G
		{
			get { return FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, EmptyBuffer()); }
		}

		public byte[] X
		{
			get { return FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X, EmptyBuffer()); }
		}

		public int QBits
		{
			get
			{
				// Leading zero bytes are skipped first, so a padded Q counts only its significant
				// bits.
				byte[] Value = Q;
				int I = 0;
				while (I < Value.Length && Value[I] == 0)
					I++;
				// An empty or all-zero Q has no significant bit and gives 0.
				if (I == Value.Length)
					return 0;
				int Bits = (Value.Length - I) << 3;
				// Each shift removes one leading zero bit of the first non-zero byte. Example: a Q
				// of 21 bytes starting 00 7F gives I = 1 and Bits = 20 × 8 = 160, then one shift
				// sets the top bit, so the result is 159.
				for (byte B = Value[I]; (B & 0x80) == 0; B <<= 1)
					Bits--;
				return Bits;
			}
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElDSAKeyMaterial.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			/// <summary>
			/// Unlike the RSA class, there is no public Instance property; the singleton is reached
			/// through GetMetaClass or from inside the assembly.
			/// </summary>
			internal static new readonly TElDSAKeyMaterial.MetaClass fInstance = new TElDSAKeyMaterial.MetaClass();

			public override Type ActualType
			{
				get { return typeof(TElDSAKeyMaterial); }
			}

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElDSAKeyMaterial(Prov);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElDSAKeyMaterial(Manager, Prov);
			}

			public override object @new()
			{
				return new TElDSAKeyMaterial();
			}
		}
	}
}
