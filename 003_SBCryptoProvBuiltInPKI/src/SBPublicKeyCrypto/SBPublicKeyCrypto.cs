/*
 * Declares the exception types for public key operations and two worker threads that run key
 * generation or a public key operation in the background for an owner object. Each thread is
 * created suspended with its owner, gets its parameters through properties, and in Execute calls
 * whichever owner Internal* method those parameters select. A caught exception is kept as
 * ErrorMessage and leaves Success false. Either way, the thread ends by passing itself to the
 * owner's OnThreadTerminate, where the owner can read Success, ErrorMessage and any verification
 * result. Each thread class carries a MetaClass singleton with a factory method for each
 * constructor.
 */
namespace SBPublicKeyCrypto {
    /// <summary>
    /// Base error for public key operations; its constructors only forward to ESecureBlackboxError.
    /// </summary>
    public class EElPublicKeyCryptoError : SBUtils.ESecureBlackboxError {
        /// <summary>The code of a successful operation (a verification that succeeded).</summary>
        public const int SB_KEC_NO_ERROR = 0;

        public EElPublicKeyCryptoError(string Message) : base(Message) { }
        public EElPublicKeyCryptoError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) { }
        public EElPublicKeyCryptoError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) { }
    }

    /// <summary>
    /// Derived error type that adds no members.
    /// </summary>
    public class EElPublicKeyCryptoAsyncError : EElPublicKeyCryptoError {
        public EElPublicKeyCryptoAsyncError(string Message) : base(Message) { }
        public EElPublicKeyCryptoAsyncError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) { }
        public EElPublicKeyCryptoAsyncError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) { }
    }

    /// <summary>
    /// Runs key generation for a TElPublicKeyMaterial owner on a separate thread.
    /// </summary>
    internal class TElPublicKeyMaterialWorkingThread : SBThreading.TElThread {
        internal bool FSuccess;
        /// <summary>
        /// FBits is the key size passed to InternalGenerate. A nonzero FQBits, when the owner is
        /// DSA key material, selects the two-argument form.
        /// </summary>
        internal int FBits;
        internal int FQBits;
        internal TElPublicKeyMaterial FOwner;
        internal string FErrorMessage;

        /// <summary>
        /// Sets Cancel from Terminated, so a progress callback of this shape reports cancellation
        /// once termination of the thread has been requested.
        /// </summary>
        internal void ProgressHandler(long Total, long Current, object Data, ref bool Cancel) {
            Cancel = this.Terminated;
        }

        /// <summary>
        /// For example, a DSA owner with Bits 2048 and QBits 256 calls InternalGenerate(2048, 256).
        /// With QBits 0, or with a non-DSA owner, only InternalGenerate(Bits) runs and QBits is
        /// ignored. FSuccess becomes true only if generation returns normally.
        /// </summary>
        protected override void Execute() {
            this.FSuccess = false;
            try {
                if ((this.FOwner is TElDSAKeyMaterial) && this.FQBits != 0) {
                    (this.FOwner as TElDSAKeyMaterial).InternalGenerate(this.FBits, this.FQBits);
                } else {
                    this.FOwner.InternalGenerate(this.FBits);
                }
                this.FSuccess = true;
            } catch (System.Exception E) {
                this.FErrorMessage = E.Message;
            }
            // Reached whether generation returned or threw, so the owner is notified in both
            // cases.
            this.FOwner.OnThreadTerminate(this);
        }

        public TElPublicKeyMaterialWorkingThread(bool CreateSuspended) : base(CreateSuspended) {
            this.FSuccess = false;
            this.FBits = 0;
            this.FQBits = 0;
            this.FErrorMessage = "";
            this.FOwner = null;
        }

        /// <summary>
        /// Created suspended, so Bits and QBits can be set before the thread runs.
        /// </summary>
        public TElPublicKeyMaterialWorkingThread(TElPublicKeyMaterial Owner) : this(true) {
            this.FOwner = Owner;
        }

        public bool Success {
            get { return FSuccess; }
        }

        public int Bits {
            get { return FBits; }
            set { FBits = value; }
        }

        public int QBits {
            get { return FQBits; }
            set { FQBits = value; }
        }

        public string ErrorMessage {
            get { return FErrorMessage; }
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass() {
            return TElPublicKeyMaterialWorkingThread.MetaClass.fInstance;
        }

        public new class MetaClass : SBThreading.TElThread.MetaClass {
            internal static readonly MetaClass fInstance;

            public MetaClass() { }

            public new static MetaClass Instance {
                get { return fInstance; }
            }

            public override System.Type ActualType {
                get { return typeof(TElPublicKeyMaterialWorkingThread); }
            }

            static MetaClass() {
                MetaClass.fInstance = new MetaClass();
            }

            public object @new(TElPublicKeyMaterial Owner) {
                return new TElPublicKeyMaterialWorkingThread(Owner);
            }

            public override object @new(bool CreateSuspended) {
                return new TElPublicKeyMaterialWorkingThread(CreateSuspended);
            }
        }
    }

    /// <summary>
    /// Runs one public key operation for a TElPublicKeyCrypto owner on a separate thread.
    /// </summary>
    internal class TElPublicKeyCryptoWorkingThread : SBThreading.TElThread {
        internal bool FSuccess;
        internal TElPublicKeyCrypto FOwner;
        /// <summary>
        /// FOperation selects the owner method; FStreamInput chooses between its stream form and
        /// its no-argument form.
        /// </summary>
        internal TSBPublicKeyOperation FOperation;
        internal System.IO.Stream FInStream;
        internal System.IO.Stream FOutStream;
        internal System.IO.Stream FSigStream;
        internal int FCount;
        internal int FSigCount;
        /// <summary>
        /// Set only by the two verify operations.
        /// </summary>
        internal TSBPublicKeyVerificationResult FVerificationResult;
        internal bool FStreamInput;
        internal string FErrorMessage;

        internal void ProgressHandler(long Total, long Current, object Data, ref bool Cancel) {
            Cancel = this.Terminated;
        }

        /// <summary>
        /// FErrorMessage is reset at the start of each run. Stream-mode verify passes FOutStream,
        /// while detached verify uses FSigStream and FSigCount as its second stream and count. An
        /// operation that matches none of the six branches makes no call and still ends with
        /// FSuccess true.
        /// </summary>
        protected override void Execute() {
            this.FSuccess = false;
            this.FErrorMessage = "";
            try {
                if (!this.FStreamInput) {
                    if (this.FOperation == TSBPublicKeyOperation.kpoEncrypt) {
                        this.FOwner.InternalEncrypt();
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoDecrypt) {
                        this.FOwner.InternalDecrypt();
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoSign) {
                        this.FOwner.InternalSign();
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoSignDetached) {
                        this.FOwner.InternalSignDetached();
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoVerify) {
                        this.FVerificationResult = this.FOwner.InternalVerify();
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoVerifyDetached) {
                        this.FVerificationResult = this.FOwner.InternalVerifyDetached();
                    }
                } else {
                    if (this.FOperation == TSBPublicKeyOperation.kpoEncrypt) {
                        this.FOwner.InternalEncrypt(this.FInStream, this.FOutStream, this.FCount);
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoDecrypt) {
                        this.FOwner.InternalDecrypt(this.FInStream, this.FOutStream, this.FCount);
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoSign) {
                        this.FOwner.InternalSign(this.FInStream, this.FOutStream, this.FCount);
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoSignDetached) {
                        this.FOwner.InternalSignDetached(this.FInStream, this.FOutStream, this.FCount);
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoVerify) {
                        this.FVerificationResult = this.FOwner.InternalVerify(this.FInStream, this.FOutStream, this.FCount);
                    } else
                    if (this.FOperation == TSBPublicKeyOperation.kpoVerifyDetached) {
                        this.FVerificationResult = this.FOwner.InternalVerifyDetached(this.FInStream, this.FSigStream, this.FCount, this.FSigCount);
                    }
                }
                this.FSuccess = true;
            } catch (System.Exception E) {
                this.FErrorMessage = E.Message;
            }
            // Runs after the try block whether the operation returned or threw.
            FOwner.OnThreadTerminate(this);
        }

        public TElPublicKeyCryptoWorkingThread(bool CreateSuspended) : base(CreateSuspended) {
            this.FOwner = null;
            this.FInStream = null;
            this.FOutStream = null;
            this.FSigStream = null;
            this.FStreamInput = false;
            this.FSuccess = false;
            this.FErrorMessage = "";
        }

        /// <summary>
        /// Created suspended, so the streams, counts, StreamInput and Operation can be set before
        /// the run.
        /// </summary>
        public TElPublicKeyCryptoWorkingThread(TElPublicKeyCrypto Owner) : this(true) {
            this.FOwner = Owner;
        }

        public System.IO.Stream InStream {
            get { return FInStream; }
            set { FInStream = value; }
        }

        public System.IO.Stream OutStream {
            get { return FOutStream; }
            set { FOutStream = value; }
        }

        public System.IO.Stream SigStream {
            get { return FSigStream; }
            set { FSigStream = value; }
        }

        public int Count {
            get { return FCount; }
            set { FCount = value; }
        }

        public int SigCount {
            get { return FSigCount; }
            set { FSigCount = value; }
        }

        public TSBPublicKeyOperation Operation {
            get { return FOperation; }
            set { FOperation = value; }
        }

        public TSBPublicKeyVerificationResult VerificationResult {
            get { return FVerificationResult; }
        }

        public bool StreamInput {
            get { return FStreamInput; }
            set { FStreamInput = value; }
        }

        public string ErrorMessage {
            get { return FErrorMessage; }
        }

        public bool Success {
            get { return FSuccess; }
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass() {
            return TElPublicKeyCryptoWorkingThread.MetaClass.fInstance;
        }

        public new class MetaClass : SBThreading.TElThread.MetaClass {
            internal static readonly MetaClass fInstance;

            public MetaClass() { }

            public new static MetaClass Instance {
                get { return fInstance; }
            }

            public override System.Type ActualType {
                get { return typeof(TElPublicKeyCryptoWorkingThread); }
            }

            static MetaClass() {
                MetaClass.fInstance = new MetaClass();
            }

            public object @new(TElPublicKeyCrypto Owner) {
                return new TElPublicKeyCryptoWorkingThread(Owner);
            }

            public override object @new(bool CreateSuspended) {
                return new TElPublicKeyCryptoWorkingThread(CreateSuspended);
            }
        }
    }
}
