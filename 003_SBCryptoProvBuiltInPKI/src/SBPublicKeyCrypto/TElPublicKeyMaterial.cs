/*
 * Base class for asymmetric key material that wraps a provider-owned crypto key (FKey) and leaves
 * format-specific work (generate, load, save, XML, clone, compare) to subclasses; here those
 * members throw "Unsupported operation". The stream overloads size a byte buffer and hand it to
 * the byte-array virtuals. Save chooses the secret or public form, and Load tries the secret form
 * first and then rewinds to try the public form. Asynchronous generation runs on a worker thread:
 * BeginGenerate sets FBusy, OnThreadTerminate records the outcome, and EndGenerate or
 * CancelAsyncOperation waits on FAsyncOperationFinished and clears FBusy. PKCS#11 key and session
 * handles are kept as properties on FKey rather than as fields.
 */
using System;
using System.IO;
using SBCryptoProv;
using SBUtils;
using SBThreading;
using SBAlgorithmIdentifier;
using SBCustomCrypto;

namespace SBPublicKeyCrypto
{
    [SBTypes.PopulateAsyncMethods(true)]
    public partial class TElPublicKeyMaterial : TElKeyMaterial
    {
        /// <summary>
        /// Set by BeginGenerate and cleared only by EndGenerate or CancelAsyncOperation. While it
        /// is true, Generate and SetOnAsyncOperationFinished do nothing, and BeginGenerate and the
        /// Prepare methods throw.
        /// </summary>
        protected internal bool FBusy;
        /// <summary>
        /// Provider that owns FKey; Destroy and AssignCryptoKey release the key through it, so it
        /// must change whenever FKey comes from another provider.
        /// </summary>
        protected internal TElCustomCryptoProvider FProvider;
        /// <summary>
        /// Set only by the two-argument constructor, and stays null if that constructor gets a
        /// non-null Prov together with a null Manager.
        /// </summary>
        protected internal TElCustomCryptoProviderManager FProviderManager;
        protected internal TSBKeyStoreFormat FStoreFormat;
        protected internal bool FAsyncOperationFinished;
        protected internal bool FAsyncOperationSucceeded;
        /// <summary>
        /// Error text copied from the worker thread; EndGenerate throws its own fixed message
        /// instead of this text.
        /// </summary>
        protected internal string FAsyncOperationError;
        protected internal TSBAsyncOperationFinishedEvent FOnAsyncOperationFinished;
        /// <summary>
        /// Non-null only from BeginGenerate until OnThreadTerminate, which clears it because the
        /// thread frees itself on termination.
        /// </summary>
        protected internal TElThread FWorkingThread;

        /// <summary>
        /// Skips leading tab, LF, CR and space bytes within [Start, Start+Size) and then checks
        /// whether the next ten bytes spell "-----BEGIN". Empty or all-whitespace input gives
        /// false.
        /// </summary>
        protected internal bool IsPEM(byte[] Buffer, int Start, int Size)
        {
            int i;
            byte b;
            bool Result;
            bool IsSpace;

            i = Start;
            while (i < Start + Size)
            {
                b = Buffer[i];
                if ((b != 9) && (b != 10) && (b != 13) && (b != 32))
                    IsSpace = false;
                else
                    IsSpace = true;
                if (!IsSpace)
                    break;
                i++;
            }

            // The strict less-than needs at least one byte after the marker: with Start 0, Size 12
            // and two leading spaces, i is 2, and 12 < 12 fails, so the result is false.
            Result = ((i + 10 < Start + Size) && SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString("-----BEGIN"), 0, Buffer, i, 10));
            return Result;
        }

        /// <summary>
        /// Generate calls this only when no asynchronous operation is pending; subclasses that
        /// support key generation override it.
        /// </summary>
        protected internal virtual void InternalGenerate(int Bits)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        /// <summary>
        /// Runs when the worker thread ends. It copies the thread's outcome and sets
        /// FAsyncOperationFinished before raising the event, so a handler may call EndGenerate.
        /// EndGenerate polls that flag, so the result fields are already set when it sees true.
        /// </summary>
        protected internal void OnThreadTerminate(object Sender)
        {
            FAsyncOperationSucceeded = ((TElPublicKeyMaterialWorkingThread)FWorkingThread).Success;
            FAsyncOperationError = ((TElPublicKeyMaterialWorkingThread)FWorkingThread).ErrorMessage;
            FAsyncOperationFinished = true;

            if (FOnAsyncOperationFinished != null)
                FOnAsyncOperationFinished(this, FAsyncOperationSucceeded);

            FWorkingThread = null;
        }

        protected internal uint GetKeyHandle()
        {
            uint Result;

            // Reads the handle from a property stored on FKey, so FKey must not be null. The
            // buffer is turned into an integer and cast to uint.
            Result = (uint)SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyBuffer()), 0);
            return Result;
        }

        protected internal void SetKeyHandle(uint Value)
        {
            // The unchecked int cast keeps the same 32 bits, and the uint cast in the getter
            // reverses it.
            FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInteger((int)Value));
        }

        protected internal uint GetSessionHandle()
        {
            uint Result;

            Result = (uint)SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBUtils.__Global.EmptyBuffer()), 0);
            return Result;
        }

        protected internal void SetSessionHandle(uint Value)
        {
            FKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInteger((int)Value));
        }

        /// <summary>
        /// Always false in this base class; subclasses override it to report a usable key.
        /// </summary>
        protected override bool GetValid()
        {
            bool Result = false;
            return Result;
        }

        /// <summary>
        /// Returns false when no key is held; otherwise the key's own flag decides.
        /// </summary>
        protected internal bool GetIsPublicKey()
        {
            bool Result;

            if (FKey != null)
                Result = FKey.IsPublic;
            else
                Result = false;

            return Result;
        }

        protected internal bool GetIsSecretKey()
        {
            bool Result;

            if (FKey != null)
                Result = FKey.IsSecret;
            else
                Result = false;

            return Result;
        }

        protected override bool GetExportable()
        {
            bool Result;

            if (FKey != null)
                Result = FKey.IsExportable;
            else
                Result = false;

            return Result;
        }

        /// <summary>
        /// Ignored while busy. The event accessors below do not make this check.
        /// </summary>
        protected internal void SetOnAsyncOperationFinished(TSBAsyncOperationFinishedEvent Value)
        {
            if (FBusy)
                return;

            FOnAsyncOperationFinished = Value;
        }

        /// <summary>
        /// Reports true once background generation has ended, or when the key itself reports that
        /// its own asynchronous work is done. The second check reads FKey.
        /// </summary>
        protected internal virtual bool GetAsyncOperationFinished()
        {
            bool Result = FAsyncOperationFinished;

            if (!Result)
                Result = FKey.AsyncOperationFinished();

            return Result;
        }

        public class MetaClass
        {
            internal static readonly TElPublicKeyMaterial.MetaClass fInstance;


            public static TElPublicKeyMaterial.MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public virtual Type ActualType
            {
                get { return typeof(TElPublicKeyMaterial); }
            }

            public virtual object @new(TElCustomCryptoProvider Prov)
            {
                object Result;

                Result = new TElPublicKeyMaterial(Prov);
                return Result;
            }

            public virtual object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
            {
                object Result;

                Result = new TElPublicKeyMaterial(Manager, Prov);
                return Result;
            }

            public virtual object @new()
            {
                object Result;

                Result = new TElPublicKeyMaterial();
                return Result;
            }

            /// <summary>
            /// A null provider falls back to the default provider of the default manager, and the
            /// limit comes from that provider's options.
            /// </summary>
            public virtual int GetMaxPublicKeySize(TElCustomCryptoProvider Prov)
            {
                int Result;

                if (Prov == null)
                    Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;

                Result = Prov.Options.MaxPublicKeySize;

                return Result;
            }

            static MetaClass()
            {
                fInstance = new TElPublicKeyMaterial.MetaClass();
            }
        }


        public bool PublicKey
        {
            get
            { bool Result; Result = GetIsPublicKey(); return Result; }
        }

        public bool SecretKey
        {
            get
            { bool Result; Result = GetIsSecretKey(); return Result; }
        }

        public UInt32 KeyHandle
        {
            get
            {
                uint Result;
                Result = GetKeyHandle();
                return Result;

            }
            set
            {
                SetKeyHandle(value);
            }

        }

        public UInt32 SessionHandle
        {
            get
            {
                uint Result;
                Result = GetSessionHandle();
                return Result;

            }
            set
            {
                SetSessionHandle(value);
            }

        }

        public bool Busy
        {
            get
            {
                return FBusy;
            }

        }

        public TSBKeyStoreFormat StoreFormat
        {
            get
            {
                return FStoreFormat;
            }
            set
            {
                FStoreFormat = value;
            }

        }


        public bool AsyncOperationFinished
        {
            get
            { bool Result; Result = GetAsyncOperationFinished(); return Result; }
        }
        /// <summary>
        /// Add and remove combine delegates on the same field as SetOnAsyncOperationFinished, but
        /// they still work while busy.
        /// </summary>
        public event TSBAsyncOperationFinishedEvent OnAsyncOperationFinished
        {
            add
            {
                FOnAsyncOperationFinished = (TSBAsyncOperationFinishedEvent)Delegate.Combine(FOnAsyncOperationFinished, value);
            }
            remove
            {
                FOnAsyncOperationFinished = (TSBAsyncOperationFinishedEvent)Delegate.Remove(FOnAsyncOperationFinished, value);
            }
        }

        public TElPublicKeyMaterial() : this((TElCustomCryptoProvider)null)
        {
        }

        /// <summary>
        /// A null provider falls back to the default provider of the default manager. No key is
        /// held until a subclass loads or generates one, and the store format starts as raw.
        /// </summary>
        public TElPublicKeyMaterial(TElCustomCryptoProvider Prov) : base()
        {
            if (Prov == null)
                Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;

            FProvider = Prov;
            FKey = null;
            FBusy = false;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FOnAsyncOperationFinished = null;
            FAsyncOperationError = "";
            FWorkingThread = null;
            FStoreFormat = TSBKeyStoreFormat.ksfRaw;
        }

        /// <summary>
        /// The manager is defaulted only when Prov is null, because it is then needed to pick the
        /// provider. A caller-supplied Manager is kept as passed.
        /// </summary>
        public TElPublicKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
        {
            if (Prov == null)
            {
                if (Manager == null)
                    Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();

                Prov = Manager.DefaultCryptoProvider;
            }

            FProvider = Prov;
            FProviderManager = Manager;
            FKey = null;
            FBusy = false;
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FOnAsyncOperationFinished = null;
            FAsyncOperationError = "";
            FWorkingThread = null;
            FStoreFormat = TSBKeyStoreFormat.ksfRaw;
        }

        /// <summary>
        /// Releases the key through the provider that owns it before dropping the provider and
        /// thread references.
        /// </summary>
        public override void Destroy()
        {
            if (FKey != null)
                FProvider.ReleaseKey(ref FKey);

            FProvider = null;
            FProviderManager = null;
            FWorkingThread = null;
            base.Destroy();
        }

        public static int GetMaxPublicKeySize(TElCustomCryptoProvider Prov)
        {
            int Result;
            Result = TElPublicKeyMaterial.MetaClass.fInstance.GetMaxPublicKeySize(Prov);
            return Result;
        }

        /// <summary>
        /// Releases the current key, stores a clone made by the incoming key's own provider, and
        /// then switches FProvider to that provider so later releases go to the owner of the clone.
        /// </summary>
        public override void AssignCryptoKey(TElCustomCryptoKey Key)
        {
            if ((FProvider != null) && (FKey != null))
                FProvider.ReleaseKey(ref FKey);

            FKey = Key.CryptoProvider.CloneKey(Key);
            FProvider = Key.CryptoProvider;
        }

        /// <summary>
        /// Returns silently while an asynchronous generation is pending, whereas BeginGenerate
        /// throws in that case.
        /// </summary>
        public override void Generate(int Bits)
        {
            if (FBusy)
                return;

            InternalGenerate(Bits);
        }

        public virtual void LoadPublic(byte[] Buffer, int Index, int Size)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        public void LoadPublic(Stream Stream, int Count = 0)
        {
            byte[] Buffer = null;
            try
            {
                // Count 0 means the rest of the stream: with Length 100 and Position 40, 60 bytes
                // are read.
                if (Count == 0)
                    Count = (int)(Stream.Length - Stream.Position);

                SBUtils.__Global.SetLength(ref Buffer, Count);
                // A single Read may return fewer bytes than asked for, so the actual count is
                // passed on.
                Count = Stream.Read(Buffer, 0, Count);
                LoadPublic(Buffer, 0, Count);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }
        }

        public virtual void LoadSecret(byte[] Buffer, int Index, int Size)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        public void LoadSecret(Stream Stream, int Count = 0)
        {
            byte[] Buffer = null;
            try
            {
                if (Count == 0)
                    Count = (int)(Stream.Length - Stream.Position);

                SBUtils.__Global.SetLength(ref Buffer, Count);
                Count = Stream.Read(Buffer, 0, Count);
                LoadSecret(Buffer, 0, Count);
            }
            finally
            {
                // Unlike the public path, this passes true when releasing the buffer that held
                // secret key bytes.
                SBUtils.__Global.ReleaseArray(ref Buffer, true);
            }
        }

        public virtual void SavePublic(ref byte[] Buffer, int Index, ref int Size)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        public virtual void SavePublic(Stream Stream)
        {
            byte[] Buffer = null;
            int Size = 0;

            // First pass with a null buffer and Size 0 lets the override report the needed size in
            // Size. The buffer is then sized and the call repeated. Overrides must fill in Size on
            // the first call.
            SavePublic(ref Buffer, 0, ref Size);
            SBUtils.__Global.SetLength(ref Buffer, Size);
            SavePublic(ref Buffer, 0, ref Size);
            Stream.Write(Buffer, 0, Size);
            SBUtils.__Global.ReleaseArray(ref Buffer);
        }

        public virtual void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        public virtual void SaveSecret(Stream Stream)
        {
            byte[] Buffer = null;
            int Size = 0;

            SaveSecret(ref Buffer, 0, ref Size);
            SBUtils.__Global.SetLength(ref Buffer, Size);
            SaveSecret(ref Buffer, 0, ref Size);
            Stream.Write(Buffer, 0, Size);
            SBUtils.__Global.ReleaseArray(ref Buffer, true);
        }

        public virtual void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        public virtual void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        /// <summary>
        /// Keys flagged secret are written in secret form; all others, including an instance with
        /// no key, go through SavePublic.
        /// </summary>
        public override void Save(Stream Stream)
        {
            if (SecretKey)
                SaveSecret(Stream);
            else
                SavePublic(Stream);
        }

        /// <summary>
        /// Tries the secret format first. Any exception is swallowed, the stream is rewound to its
        /// starting position, and the public format is tried; errors from LoadPublic propagate.
        /// </summary>
        public override void Load(Stream Stream, int Count = 0)
        {
            int Position;
            bool Success;


            Position = (int)Stream.Position;
            Success = true;

            try
            {
                LoadSecret(Stream, Count);
            }
            catch (Exception)
            {
                Success = false;
            }

            if (!Success)
            {
                Stream.Position = Position;
                LoadPublic(Stream, Count);
            }
        }

        public virtual void LoadFromXML(string Str)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        public virtual string SaveToXML(bool IncludePrivateKey = false)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        public override TElKeyMaterial Clone()
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
        {
            throw new EElPublicKeyCryptoError("Unsupported operation");
        }

        public virtual void ClearSecret()
        {
        }

        public virtual void ClearPublic()
        {
        }

        /// <summary>
        /// Clears the public part and then the secret part; both are empty hooks in this base
        /// class.
        /// </summary>
        public void Clear()
        {
            ClearPublic();
            ClearSecret();
        }

        public void BeginGenerate(int Bits)
        {
            if (FBusy)
                throw new EElPublicKeyCryptoError("Async operation pending");

            // Flags are reset before the thread starts so that EndGenerate cannot see a finished
            // flag left from an earlier run.
            FAsyncOperationFinished = false;
            FAsyncOperationSucceeded = false;
            FBusy = true;
            FWorkingThread = new TElPublicKeyMaterialWorkingThread(this);
            ((TElPublicKeyMaterialWorkingThread)FWorkingThread).Bits = Bits;
            // The thread frees itself when done, which is why OnThreadTerminate drops the
            // reference instead of freeing it.
            FWorkingThread.FreeOnTerminate = true;
            FWorkingThread.Resume();
        }

        /// <summary>
        /// Blocks the caller, checking every 50 ms until OnThreadTerminate sets the finished flag.
        /// </summary>
        public void EndGenerate()
        {
            if (!FBusy)
                throw new EElPublicKeyCryptoError("No async operation pending");

            while (true)
            {
                if (FAsyncOperationFinished)
                    break;

                SBThreading.__Global.Sleep(50);
            }

            // FBusy is cleared before the failure is thrown, so the instance can start another
            // operation afterwards.
            FBusy = false;
            if (!FAsyncOperationSucceeded)
                throw new EElPublicKeyCryptoError("Async operation failed");
        }

        /// <summary>
        /// With a running worker, asks it to terminate and waits for the finished flag. Otherwise
        /// it cancels preparation on FKey, which must then be non-null. FBusy is cleared in both
        /// cases.
        /// </summary>
        public void CancelAsyncOperation()
        {
            if ((FBusy) && (FWorkingThread != null))
            {
                FWorkingThread.Terminate();
                while (true)
                {
                    if (FAsyncOperationFinished)
                        break;

                    SBThreading.__Global.Sleep(50);
                }
            }
            else
                FKey.CancelPreparation();

            FBusy = false;
        }

        /// <summary>
        /// Refused during background generation; otherwise passes MultiUse through to the key.
        /// </summary>
        public virtual void PrepareForEncryption(bool MultiUse = false)
        {
            if (FBusy)
                throw new EElPublicKeyCryptoError("Async operation pending");

            FKey.PrepareForEncryption(MultiUse);
        }

        public virtual void PrepareForSigning(bool MultiUse = false)
        {
            if (FBusy)
                throw new EElPublicKeyCryptoError("Async operation pending");

            FKey.PrepareForSigning(MultiUse);
        }

        /// <summary>
        /// Returns the shared MetaClass singleton.
        /// </summary>
        public virtual TElPublicKeyMaterial.MetaClass GetMetaClass()
        {
            return TElPublicKeyMaterial.MetaClass.Instance;
        }

    }
}
