using System;
using System.Runtime.InteropServices;

using SBUtils;
using SBAsn1Tree;
using SBMath;
using SBRandom;
using SBRSA;
using SBRSAKeyStorage;
using SBDSA;
using SBDSAKeyStorage;
using SBECDSA;
using SBECDSAKeyStorage;
using SBEdDSA;
using SBEdDSAKeyStorage;
using SBSymmetricCrypto;
using SBPKCS12;
using SBPKCS12KeyStorage;
using SBASN1;
using SBPEM;
using SBPEMKeyStorage;
using SBDH;
using SBBlowfish;
using SBSDD;
using SBRC4;
using SBRC2;
using SBSkipjack;
using SBCAST;
using SBSEED;
using SBLEA;
using SBCryptoProvBuiltInHash;
using SBSHA;
using SBCryptoProvBuiltInSym;
using SBAES;
using SBConstants;
using SBCryptoProv;
using SBBlowfishKeyStorage;
using SBSDDKeyStorage;
using SBCASTKeyStorage;
using SBSEEDKeyStorage;
using SBLEAKeyStorage;
using SBSkipjackKeyStorage;
using SBRC4KeyStorage;
using SBRC2KeyStorage;
using SBAESKeyStorage;
using SBTripleDES;
using SBTripleDESKeyStorage;
using SBDESKeyStorage;
using SBDES;
using SBX25519;
using SBX448;
using SBHMAC;
using SBGOST34112012;
using SBGOST28147;
using SBGOST28147KeyStorage;
using SBGOST3411;
using SBGOST3411_2012;
using SBGOST34102012Signature;
using SBGOST34102012SignatureKeyStorage;
using SBGOST34102012KeyPairKeyStorage;
using SBStrUtils;
using SBSharedResource;
using static SBUtils.__Global;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// The helper functions class.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		
		

		
		/// <summary>
		/// Holds the shared provider created on first request by BuiltInCryptoProvider.
		/// </summary>
		internal static TElCustomCryptoProvider BuiltInCryptoProv;

		internal static readonly TBufferTypeConst SB_ALGSCHEME_PKCS1 = (TBufferTypeConst)("pkcs#1");
		internal static readonly TBufferTypeConst SB_ALGSCHEME_OAEP = (TBufferTypeConst)("oaep");
		internal static readonly TBufferTypeConst SB_ALGSCHEME_PSS = (TBufferTypeConst)("pss");

		/// <summary>
		/// Returns the builtin crypto provider instance.
		/// </summary>
		/// <returns>Returns the instance.</returns>
		public static TElCustomCryptoProvider BuiltInCryptoProvider()
		{
			TElCustomCryptoProvider Result;
			// The provider is created once and registered as a global object; later calls return
			// the same instance.
			if (BuiltInCryptoProv == null)
			{
				BuiltInCryptoProv = new TElBuiltInCryptoProvider();
				RegisterGlobalObject(BuiltInCryptoProv);
			}
			Result = BuiltInCryptoProv;
			return Result;
		}

		/// <summary>
		/// Maps built-in cipher modes to provider mode codes; any mode without a case, including
		/// the default mode, maps to 0.
		/// </summary>
		internal static int ConvertSymmetricCipherMode(TSBBuiltInSymmetricCryptoMode Mode)
		{
			int Result;
			switch (Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmECB:
					Result = 1;
					break;
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					Result = 2;
					break;
				case TSBBuiltInSymmetricCryptoMode.cmCFB8:
					Result = 3;
					break;
				case TSBBuiltInSymmetricCryptoMode.cmCTR:
					Result = 4;
					break;
				case TSBBuiltInSymmetricCryptoMode.cmCCM:
					Result = 6;
					break;
				case TSBBuiltInSymmetricCryptoMode.cmGCM:
					Result = 7;
					break;
				
				default:
					Result = 0;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Reverse of the mapping above; code 5 and any other unlisted code give cmDefault, so a
		/// round trip keeps only the six listed modes.
		/// </summary>
		internal static TSBBuiltInSymmetricCryptoMode ConvertSymmetricCipherMode(int Mode)
		{
			TSBBuiltInSymmetricCryptoMode Result;
			switch (Mode)
			{
				case 1:
					Result = TSBBuiltInSymmetricCryptoMode.cmECB;
					break;
				case 2:
					Result = TSBBuiltInSymmetricCryptoMode.cmCBC;
					break;
				case 4:
					Result = TSBBuiltInSymmetricCryptoMode.cmCTR;
					break;
				case 3:
					Result = TSBBuiltInSymmetricCryptoMode.cmCFB8;
					break;
				case 6:
					Result = TSBBuiltInSymmetricCryptoMode.cmCCM;
					break;
				case 7:
					Result = TSBBuiltInSymmetricCryptoMode.cmGCM;
					break;
				default:
					Result = TSBBuiltInSymmetricCryptoMode.cmDefault;
					break;
			}

			return Result;
		}

		/// <summary>
		/// Only PKCS#5 padding has a code of its own (1); every other padding maps to 0.
		/// </summary>
		internal static int ConvertSymmetricCipherPadding(TSBBuiltInSymmetricCipherPadding Padding)
		{
			int Result;
			if (Padding == TSBBuiltInSymmetricCipherPadding.cpPKCS5)
				Result = 1;
			else
				Result = 0;
			return Result;
		}

		/// <summary>
		/// Any code other than 1 is read as no padding, so unknown values never raise an error.
		/// </summary>
		internal static TSBBuiltInSymmetricCipherPadding ConvertSymmetricCipherPadding(int Padding)
		{
			TSBBuiltInSymmetricCipherPadding Result;
			if (Padding == 1)
				Result = TSBBuiltInSymmetricCipherPadding.cpPKCS5;
			else
				Result = TSBBuiltInSymmetricCipherPadding.cpNone;
			return Result;
		}
	}

	/// <summary>
	/// Unit's global interfaces.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{
	}

	/// <summary>
	/// The built-in provider options.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBuiltInCryptoProviderOptions : TElCustomCryptoProviderOptions
	{
		
		
		
		
		/// <summary>
		/// Used internally.
		/// </summary>
		protected internal bool FUsePlatformKeyGeneration;
		/// <summary>
		/// Used internally.
		/// </summary>
		protected internal bool FRollbackToBuiltInKeyGeneration;
		/// <summary>
		/// Used internally.
		/// </summary>
		protected internal bool FUseTimingAttackProtection;

		/// <summary>
		/// Defaults: keys are generated by the built-in code rather than the platform, falling back
		/// to built-in generation is on, and timing attack protection is on.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			FUsePlatformKeyGeneration = false;
			FRollbackToBuiltInKeyGeneration = true;
			FUseTimingAttackProtection = true;
		}

		/// <summary>
		/// Built-in specific flags are copied only when the source is built-in options too;
		/// otherwise they keep their current values and only the base settings are taken.
		/// </summary>
		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			if (Options is TElBuiltInCryptoProviderOptions)
			{
				FUsePlatformKeyGeneration = ((TElBuiltInCryptoProviderOptions)(Options)).FUsePlatformKeyGeneration;
				FUseTimingAttackProtection = ((TElBuiltInCryptoProviderOptions)(Options)).FUseTimingAttackProtection;
				FRollbackToBuiltInKeyGeneration = ((TElBuiltInCryptoProviderOptions)(Options)).FRollbackToBuiltInKeyGeneration;
			}
		}

		public bool UsePlatformKeyGeneration { get { return FUsePlatformKeyGeneration; } set { FUsePlatformKeyGeneration = value; } }

		public bool RollbackToBuiltInKeyGeneration { get { return FRollbackToBuiltInKeyGeneration; } set { FRollbackToBuiltInKeyGeneration = value; } }

		public bool UseTimingAttackProtection { get { return FUseTimingAttackProtection; } set { FUseTimingAttackProtection = value; } }
	}

	/// <summary>
	/// The base class for all BuiltIn crypto key components.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public abstract class TElBuiltInCryptoKey : TElCustomCryptoKey
	{
		
		
		
		/// <summary>
		/// The "Mode" value.
		/// </summary>
		protected int FMode;
		/// <summary>
		/// The "IV" value.
		/// </summary>
		protected byte[] FIV;
		/// <summary>
		/// The key value.
		/// </summary>
		protected byte[] FValue;

		/// <summary>
		/// The "meta" class.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : TElCustomCryptoKey.MetaClass
		{
			
			/// <summary>
			/// Single shared meta instance, created once by the static constructor below.
			/// </summary>
			internal static readonly MetaClass fInstance;

			/// <summary>
			/// Creates the instance of the TElBuiltInCryptoKey class.
			/// </summary>
			/// <param name="CryptoProvider">The crypto provider.</param>
			/// <returns>Returns the class instance.</returns>
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				// The base key class is abstract, so the meta class cannot create it; derived meta
				// classes override this to build concrete keys.
				throw new Exception("abstract method");
			}

			/// <summary>
			/// The class-level instance.
			/// </summary>
			public static MetaClass Instance { get { return fInstance; } }

			public override Type ActualType
			{
				get { return typeof(TElBuiltInCryptoKey); }
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

		}

		protected override int GetMode()
		{
			int Result = FMode;
			return Result;
		}

		protected override void SetMode(int Value)
		{
			FMode = Value;
		}

		protected override byte[] GetIV()
		{
			byte[] Result = FIV;
			return Result;
		}

		/// <summary>
		/// The IV is stored as a copy of the caller's array.
		/// </summary>
		protected override void SetIV(byte[] Value)
		{
			FIV = CloneArray(Value);
		}

		protected override byte[] GetValue()
		{
			byte[] Result = FValue;
			return Result;
		}

		/// <summary>
		/// The key value is stored as a copy of the caller's array.
		/// </summary>
		protected override void SetValue(byte[] Value)
		{
			FValue = CloneArray(Value);
		}

		/// <summary>
		/// Key material is released before the base class tears down the rest of the key.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref FIV);
			ReleaseArray(ref FValue);
			base.Destroy();
		}

		public override void Reset()
		{
		}

		/// <summary>
		/// A built-in key's algorithm is fixed at creation; derived keys may override this.
		/// </summary>
		public override void ChangeAlgorithm(int Algorithm)
		{
			throw new EElCryptoProviderError("The algorithm cannot be changed");
		}

		/// <summary>
		/// Preparation is not supported for built-in keys unless a derived class overrides it.
		/// </summary>
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public override void PrepareForSigning(bool MultiUse = false)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public override void CancelPreparation()
		{
			return;
		}

		/// <summary>
		/// No asynchronous operations run here, so this never reports completion.
		/// </summary>
		public override bool AsyncOperationFinished()
		{
			bool Result = false;
			return Result;
		}

		/// <summary>
		/// Derived key types must supply their own comparison; the base version always throws.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			throw new EElBuiltInCryptoProviderError("Method not implemented");
		}

		public override void Persistentiate()
		{
			return;
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		protected internal TElBuiltInCryptoKey(TElCustomCryptoProvider CryptoProvider) : 
				base(CryptoProvider)
		{
		}
	}
}
