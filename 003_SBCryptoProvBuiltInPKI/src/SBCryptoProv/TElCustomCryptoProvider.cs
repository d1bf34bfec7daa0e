/*
 * An abstract base for cryptographic providers. Each constructor sets the provider enabled, builds
 * its options through the virtual CreateOptions, copies in any given options and then calls the
 * virtual Init, and Destroy calls Deinit before base teardown. Operations follow an Init, Update,
 * Final pattern on a context that must then be passed to ReleaseCryptoContext; Decrypt is the one
 * concrete operation and shows how those steps fit together. The nested MetaClass stands for the
 * provider type: it can create instances and can register the type as the default with the default
 * provider manager.
 */
using System;

using SBUtils;

namespace SBCryptoProv
{
	/// <summary>
	/// Reports an object (key or context) a provider has created or is about to destroy.
	/// </summary>
	public delegate void TSBCryptoProviderObjectEvent(object Sender, object Obj);

	/// <summary>
	/// Abstract cryptographic provider: algorithm support queries, keys, contexts for the
	/// encrypt/decrypt/sign/verify/hash operations, key storages and random numbers. A provider is
	/// created enabled, with options made by CreateOptions (copied from the given ones), and set
	/// up by Init; Destroy runs Deinit.
	/// </summary>
	public abstract class TElCustomCryptoProvider : TSBDisposableBase
	{
		/// <summary>
		/// Never null once construction ends, because both constructors assign it from
		/// CreateOptions before anything else can read it.
		/// </summary>
		protected TElCustomCryptoProviderOptions FOptions;
		/// <summary>
		/// Starts true in both constructors; in this class only the Enabled setter changes it.
		/// </summary>
		protected bool FEnabled;
		/// <summary>
		/// Set through the CryptoProviderManager property, or directly by subclasses and code in
		/// the same assembly.
		/// </summary>
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;

		/// <summary>
		/// Raised only when a subclass calls DoCreateObject or DoDestroyObject; this class never
		/// raises them itself.
		/// </summary>
		public event TSBCryptoProviderObjectEvent OnCreateObject;
		public event TSBCryptoProviderObjectEvent OnDestroyObject;

		/// <summary>
		/// CreateOptions and Init are virtual and run here, before any derived constructor body.
		/// Overrides must therefore not depend on fields that the derived constructor sets.
		/// </summary>
		protected TElCustomCryptoProvider() : base()
		{
			FEnabled = true;
			FOptions = CreateOptions();
			Init();
		}

		/// <summary>
		/// A null Options keeps the defaults from CreateOptions. Otherwise the given options are
		/// copied into a fresh object, so the provider does not hold the caller's instance.
		/// </summary>
		protected TElCustomCryptoProvider(TElCustomCryptoProviderOptions Options) : base()
		{
			FEnabled = true;
			FOptions = CreateOptions();
			if (Options != null)
				FOptions.Assign(Options);
			Init();
		}

		public override void Destroy()
		{
			// Deinit runs before base.Destroy, so subclass cleanup still sees the object in a
			// usable state.
			Deinit();
			base.Destroy();
		}

		/// <summary>
		/// Override this to return a derived options type, so that Assign in the constructor copies
		/// into the type the subclass expects.
		/// </summary>
		protected virtual TElCustomCryptoProviderOptions CreateOptions()
		{
			return new TElCustomCryptoProviderOptions();
		}

		protected void DoCreateObject(object Obj)
		{
			// The null check skips the call when no handler is attached.
			if (OnCreateObject != null)
				OnCreateObject(this, Obj);
		}

		protected void DoDestroyObject(object Obj)
		{
			if (OnDestroyObject != null)
				OnDestroyObject(this, Obj);
		}

		/// <summary>
		/// An empty hook called at the end of each constructor; subclasses override it to set up
		/// resources.
		/// </summary>
		public virtual void Init()
		{
		}

		public virtual void Deinit()
		{
		}

		/// <summary>
		/// Each query comes in two forms: one takes an integer algorithm constant, the other an
		/// algorithm OID plus encoded parameters.
		/// </summary>
		public abstract bool IsAlgorithmSupported(int Algorithm, int Mode);
		public abstract bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode);
		public abstract bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params);
		public abstract bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params);
		public abstract byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID);
		public abstract byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID);
		public abstract int GetAlgorithmClass(int Algorithm);
		public abstract int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams);

		/// <summary>
		/// The instance this provider type registers as default; a provider is its own by default.
		/// </summary>
		public virtual TElCustomCryptoProvider GetDefaultInstance()
		{
			return this;
		}

		public abstract TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params = null);
		public abstract TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null);
		public abstract TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key);
		/// <summary>
		/// Release, delete and clone methods for keys and key storages take the reference by ref,
		/// so an implementation is able to clear the caller's variable.
		/// </summary>
		public abstract void ReleaseKey(ref TElCustomCryptoKey Key);
		public abstract void DeleteKey(ref TElCustomCryptoKey Key);
		public abstract TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams,
			TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

		/// <summary>
		/// Each Init method returns a context. That context goes to the matching Update and Final
		/// calls and must end with ReleaseCryptoContext, as Decrypt does.
		/// </summary>
		public abstract TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

		/// <summary>
		/// OutBuffer and OutSize are passed by ref. In Decrypt, a null buffer with zero size is the
		/// way to ask how many bytes an Update or Final step would produce.
		/// </summary>
		public abstract void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract void SignUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract void VerifyUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		/// <summary>
		/// The only Final method that returns a value: the verification result as an int.
		/// </summary>
		public abstract int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

		/// <summary>
		/// Decrypts a whole buffer through DecryptInit, DecryptUpdate and DecryptFinal. With a null
		/// OutBuffer or a zero OutSize only the size needed is returned in OutSize; otherwise
		/// OutSize becomes the bytes written at OutStartIndex.
		/// </summary>
		public virtual void Decrypt(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize,
			ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// The context is obtained before the try block, so if DecryptInit throws there is
			// nothing to release.
			TElCustomCryptoContext Context = DecryptInit(AlgOID, AlgParams, Mode, Key, Params, ProgressFunc, ProgressData);
			try
			{
				// Starts as the caller's full capacity, so DecryptUpdate may use all of the output
				// space.
				int UpdateSize = OutSize;
				// This is the size-only path: nothing is written to the caller's buffer, and
				// OutBuffer is left as given.
				if (OutBuffer == null || OutSize == 0)
				{
					byte[] NoBuffer = null;
					UpdateSize = 0;
					// For example, if Update reports 48 and Final reports 16, the caller gets
					// OutSize 64 and can allocate that before calling again.
					DecryptUpdate(Context, InBuffer, InStartIndex, InSize, ref NoBuffer, 0, ref UpdateSize, Params, ProgressFunc, ProgressData);
					int FinalSize = 0;
					DecryptFinal(Context, ref NoBuffer, 0, ref FinalSize, Params, ProgressFunc, ProgressData);
					OutSize = UpdateSize + FinalSize;
					return;
				}
				DecryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref UpdateSize, Params, ProgressFunc, ProgressData);
				// Rest is the capacity left after Update. With OutSize 64 and Update writing 48,
				// Final gets 16 bytes starting at OutStartIndex + 48; if Final writes 5, OutSize
				// becomes 53.
				int Rest = OutSize - UpdateSize;
				DecryptFinal(Context, ref OutBuffer, OutStartIndex + UpdateSize, ref Rest, Params, ProgressFunc, ProgressData);
				OutSize = UpdateSize + Rest;
			}
			finally
			{
				// Runs on both paths and on any exception, so a context from DecryptInit is always
				// handed back.
				ReleaseCryptoContext(ref Context);
			}
		}

		public abstract TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		/// <summary>
		/// Unlike the other Final methods, HashFinal returns the digest as a new array instead of
		/// filling a caller buffer.
		/// </summary>
		public abstract byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract void ReleaseCryptoContext(ref TElCustomCryptoContext Context);

		public abstract TElCustomCryptoKeyStorage CreateKeyStorage(bool Persistent, TElCPParameters Params = null);
		public abstract void ReleaseKeyStorage(ref TElCustomCryptoKeyStorage KeyStorage);
		public abstract void DeleteKeyStorage(ref TElCustomCryptoKeyStorage KeyStorage);

		/// <summary>
		/// Random numbers are set up with RandomInit, can have more data mixed in through
		/// RandomSeed, and are drawn either into a buffer or as one integer below MaxValue.
		/// </summary>
		public abstract void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, TElCPParameters Params = null);
		public abstract void RandomSeed(byte[] Data, int DataStartIndex, int DataSize);
		public abstract void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size);
		public abstract int RandomGenerate(int MaxValue);

		/// <summary>
		/// Returns the base metaclass here. A subclass overrides this to return its own metaclass,
		/// so that creating instances and SetAsDefault act on that subclass's type.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public TElCustomCryptoProviderOptions Options
		{
			get { return FOptions; }
		}

		public bool Enabled
		{
			get { return FEnabled; }
			set { FEnabled = value; }
		}

		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}

		/// <summary>
		/// The provider type: creates instances and can make its type the default one of the
		/// default provider manager.
		/// </summary>
		public class MetaClass
		{
			/// <summary>
			/// A single shared instance, created once when the class is initialised and returned by
			/// Instance.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();

			public static MetaClass Instance
			{
				get { return fInstance; }
			}

			public virtual Type ActualType
			{
				get { return typeof(TElCustomCryptoProvider); }
			}

			public virtual object @new()
			{
				throw new Exception("abstract method");
			}

			public virtual object @new(TElCustomCryptoProviderOptions Options)
			{
				throw new Exception("abstract method");
			}

			/// <summary>
			/// Passes this, so calling it on a derived metaclass registers that metaclass and not
			/// the base one.
			/// </summary>
			public virtual void SetAsDefault()
			{
				DoSetAsDefault(this);
			}

			protected void DoSetAsDefault(MetaClass Value)
			{
				// Always goes through the global default manager, never through the manager stored
				// in an individual provider.
				SBCryptoProvManager.__Global.DefaultCryptoProviderManager().SetDefaultCryptoProviderType(Value);
			}
		}
	}
}
