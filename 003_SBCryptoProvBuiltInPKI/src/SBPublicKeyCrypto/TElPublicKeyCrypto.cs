/*
 * Drives every public-key operation through a fixed sequence. First it checks support and may
 * answer a size query. Then BeginOperation prepares the output target, the algorithm's Init,
 * Update and Final steps run, and EndOperation copies the collected output out. The buffer forms
 * collect output in the FOutputSpool memory stream; the stream forms used by the working thread
 * read all input first and write straight to the given stream. The forms without arguments wrap
 * FAsyncInput and FAsyncSignature in memory streams and leave results in FAsyncOutput.
 * OnThreadTerminate records the thread's outcome and clears FBusy.
 */
using System;
using System.IO;
using SBUtils;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBThreading;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// Base of the public-key operation objects (RSA, DSA, ECDSA, ...): it holds the key material,
	/// the hash and encoding options and the provider context, and runs each operation as
	/// Init / Update / Final steps that the algorithm classes override. The output of those steps
	/// goes through WriteToOutput, either into a buffer collected for the caller or into a stream.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public abstract partial class TElPublicKeyCrypto : TSBDisposableBase
	{
		protected internal TElPublicKeyMaterial FKeyMaterial;
		/// <summary>
		/// Provider context of the operation in progress: an Init step opens it, Update and Final
		/// use it, and Final or Destroy releases it.
		/// </summary>
		protected internal TElCustomCryptoContext FContext;
		/// <summary>
		/// Hash algorithm id that the algorithm classes pass to the provider; SHA-1 unless a
		/// subclass or the HashAlgorithm property changes it.
		/// </summary>
		protected internal int FHashAlg;
		/// <summary>
		/// True while the working thread runs an operation. SetKeyMaterial ignores new keys while
		/// it is set, and OnThreadTerminate clears it.
		/// </summary>
		protected internal bool FBusy;
		protected internal TElThread FWorkingThread;
		/// <summary>
		/// Reaches the provider as a context property through AdjustContextProps.
		/// </summary>
		protected internal bool FInputIsHash;
		protected internal TSBPublicKeyCryptoEncoding FInputEncoding;
		protected internal TSBPublicKeyCryptoEncoding FOutputEncoding;
		protected internal TElCustomCryptoProvider FCryptoProvider;
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		/// <summary>
		/// Collects the output of buffer operations; it is null for stream operations and after
		/// EndOperation or a verification.
		/// </summary>
		protected internal MemoryStream FOutputSpool;
		protected internal Stream FOutputStream;
		/// <summary>
		/// Chooses the target in WriteToOutput; BeginOperation sets it from whether an output
		/// stream was given.
		/// </summary>
		protected internal bool FOutputIsStream;

		// Input and output of an operation run by the working thread without stream arguments.
		protected internal byte[] FAsyncInput;
		protected internal byte[] FAsyncSignature;
		protected internal byte[] FAsyncOutput;
		protected internal bool FAsyncOperationFinished;
		/// <summary>
		/// Outcome of the working thread's run, which OnThreadTerminate copies from the thread.
		/// </summary>
		protected internal bool FAsyncOperationSucceeded;
		protected internal string FAsyncOperationError;
		protected internal TSBPublicKeyVerificationResult FAsyncVerificationResult;

		protected TElPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			FCryptoProviderManager = Manager;
			FCryptoProvider = CryptoProvider;
			// SHA-1 and binary encodings are the defaults each subclass starts from; the GOST
			// class replaces the hash in its Init.
			FHashAlg = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			FInputIsHash = false;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FAsyncOperationError = "";
		}

		protected TElPublicKeyCrypto() : this(null, null)
		{
		}

		public override void Destroy()
		{
			// A context left open, for example when an Update step threw before Final could
			// release it, is released here.
			if (FContext != null)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			FKeyMaterial = null;
			FWorkingThread = null;
			base.Destroy();
		}

		#region Steps overridden by the algorithm classes

		/// <summary>
		/// Each step throws by default, so an operation whose steps an algorithm class does not
		/// override fails with the unsupported-operation error.
		/// </summary>
		protected internal virtual void EncryptInit()
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void EncryptFinal()
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void DecryptInit()
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void DecryptFinal()
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void SignInit(bool Detached)
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void SignFinal()
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		protected internal virtual TSBPublicKeyVerificationResult VerifyFinal()
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		/// <summary>
		/// Called by the buffer Encrypt, Decrypt and SignDetached to answer size queries.
		/// </summary>
		protected internal virtual int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
		}

		/// <summary>
		/// False by default; the public buffer and stream operations check this before any step
		/// runs.
		/// </summary>
		protected internal virtual bool GetSupportsEncryption()
		{
			return false;
		}

		protected internal virtual bool GetSupportsSigning()
		{
			return false;
		}

		protected internal virtual void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			// While busy, the new material is silently ignored.
			if (FBusy)
				return;
			FKeyMaterial = Material;
		}

		/// <summary>
		/// Fills the context parameters every operation passes to the provider: whether the
		/// input is already a hash.
		/// </summary>
		protected internal virtual void AdjustContextProps(TElCPParameters Params)
		{
			// The ElGamal and GOST classes call this first and then add their hash and transport
			// properties.
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash));
		}

		public virtual void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
		}

		public virtual void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
		}

		#endregion

		/// <summary>
		/// The provider for the operation: the one given, else the one the manager (or the default
		/// manager) finds supporting it with this key.
		/// </summary>
		protected internal TElCustomCryptoProvider GetSuitableCryptoProvider(TSBPublicKeyOperation Operation, int Algorithm, TElCPParameters Params)
		{
			// An explicitly given provider is returned without checking whether it supports the
			// operation.
			if (FCryptoProvider != null)
				return FCryptoProvider;
			int OpType;
			switch (Operation)
			{
				case TSBPublicKeyOperation.pkoEncrypt: OpType = SBCryptoProv.__Global.SB_OPTYPE_ENCRYPT; break;
				case TSBPublicKeyOperation.pkoDecrypt: OpType = SBCryptoProv.__Global.SB_OPTYPE_DECRYPT; break;
				case TSBPublicKeyOperation.pkoSign: OpType = SBCryptoProv.__Global.SB_OPTYPE_SIGN; break;
				case TSBPublicKeyOperation.pkoSignDetached: OpType = SBCryptoProv.__Global.SB_OPTYPE_SIGN_DETACHED; break;
				case TSBPublicKeyOperation.pkoVerify: OpType = SBCryptoProv.__Global.SB_OPTYPE_VERIFY; break;
				case TSBPublicKeyOperation.pkoVerifyDetached: OpType = SBCryptoProv.__Global.SB_OPTYPE_VERIFY_DETACHED; break;
				default: OpType = SBCryptoProv.__Global.SB_OPTYPE_NONE; break;
			}
			// The key's own provider is tried next, and only if it reports support for this
			// operation type, algorithm and parameters.
			TElCustomCryptoKey Key = FKeyMaterial != null ? FKeyMaterial.FKey : null;
			// A key held by a provider is used by that provider.
			if (Key != null && Key.CryptoProvider != null && Key.CryptoProvider.IsOperationSupported(OpType, Algorithm, 0, Key, Params))
				return Key.CryptoProvider;
			// Without a manager of its own, the object asks the default manager. A null result
			// means no provider supports the operation and algorithm.
			TElCustomCryptoProviderManager Manager = FCryptoProviderManager ?? SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			TElCustomCryptoProvider Result = Manager.GetSuitableProvider(OpType, Algorithm, 0, Key, Params);
			if (Result == null)
				throw new EElPublicKeyCryptoError(string.Format(__Global.SUnsupportedAlgorithmInt, Algorithm));
			return Result;
		}

		/// <summary>
		/// Takes output of an operation step: appended to the collected output, or written to the
		/// output stream of a stream operation.
		/// </summary>
		protected internal virtual void WriteToOutput(byte[] Buffer, int StartIndex, int Count)
		{
			// An empty spool writes nothing, so a step with no output never touches the stream.
			if (Count <= 0)
				return;
			if (FOutputIsStream)
				FOutputStream.Write(Buffer, StartIndex, Count);
			else
				FOutputSpool.Write(Buffer, StartIndex, Count);
		}

		void BeginOperation(Stream OutStream)
		{
			// Every operation needs key material here; the algorithm's CheckKey later checks its
			// type and which parts it has.
			if (FKeyMaterial == null)
				throw new EElPublicKeyCryptoError(__Global.SBadKeyMaterial);
			// The three fields are set together: a stream operation writes directly to OutStream,
			// while a buffer operation gets a fresh spool.
			FOutputIsStream = OutStream != null;
			FOutputStream = OutStream;
			FOutputSpool = OutStream == null ? new MemoryStream() : null;
		}

		/// <summary>
		/// Copies the collected output to OutBuffer. Too small an OutSize raises the buffer error
		/// after OutSize is set to the size needed.
		/// </summary>
		void EndOperation(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			// The spool is dropped before the size check, so an OutBuffer that proves too small
			// means running the whole operation again with the larger OutSize.
			byte[] Output = FOutputSpool.ToArray();
			FOutputSpool = null;
			if (OutSize < Output.Length)
			{
				OutSize = Output.Length;
				throw new EElPublicKeyCryptoError(__Global.SBufferTooSmall);
			}
			// On success OutSize becomes the real length, which may be below the estimate the
			// caller sized for.
			SBUtils.__Global.Move(Output, 0, OutBuffer, OutIndex, Output.Length);
			OutSize = Output.Length;
		}

		/// <summary>
		/// True, with OutSize set to the estimate, when OutSize cannot take the estimated output:
		/// the caller then sizes its buffer and calls again.
		/// </summary>
		bool IsSizeQuery(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation, ref int OutSize)
		{
			// With a 1024-bit ElGamal key, encryption estimates 272. A call with OutSize 0
			// therefore returns at once with OutSize 272 and runs nothing. DecryptKey relies on
			// this by calling Decrypt first with size 0.
			int Needed = EstimateOutputSize(InBuffer, InIndex, InSize, Operation);
			if (OutSize < Needed)
			{
				OutSize = Needed;
				return true;
			}
			return false;
		}

		static byte[] ReadInput(Stream InStream, int Count)
		{
			// Count 0 means the rest of the stream: a length of 100 at position 40 reads 60 bytes.
			if (Count == 0)
				Count = (int)(InStream.Length - InStream.Position);
			byte[] Buffer = new byte[Count];
			int Done = 0;
			while (Done < Count)
			{
				int Read = InStream.Read(Buffer, Done, Count - Done);
				// A stream that ends early stops the loop, and the buffer is then cut to the bytes
				// actually read.
				if (Read <= 0)
					break;
				Done += Read;
			}
			if (Done < Count)
				SBUtils.__Global.SetLength(ref Buffer, Done);
			return Buffer;
		}

		#region Buffer operations

		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (!GetSupportsEncryption())
				throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
			if (IsSizeQuery(InBuffer, InIndex, InSize, TSBPublicKeyOperation.pkoEncrypt, ref OutSize))
				return;
			// A size query has already returned above, so no context is opened for it.
			BeginOperation(null);
			EncryptInit();
			EncryptUpdate(InBuffer, InIndex, InSize);
			EncryptFinal();
			EndOperation(ref OutBuffer, OutIndex, ref OutSize);
		}

		public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (!GetSupportsEncryption())
				throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
			if (IsSizeQuery(InBuffer, InIndex, InSize, TSBPublicKeyOperation.pkoDecrypt, ref OutSize))
				return;
			BeginOperation(null);
			DecryptInit();
			DecryptUpdate(InBuffer, InIndex, InSize);
			DecryptFinal();
			EndOperation(ref OutBuffer, OutIndex, ref OutSize);
		}

		public void SignDetached(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (!GetSupportsSigning())
				throw new EElPublicKeyCryptoError(__Global.SNotASigningAlgorithm);
			if (IsSizeQuery(InBuffer, InIndex, InSize, TSBPublicKeyOperation.pkoSignDetached, ref OutSize))
				return;
			BeginOperation(null);
			SignInit(true);
			SignUpdate(InBuffer, InIndex, InSize);
			SignFinal();
			EndOperation(ref OutBuffer, OutIndex, ref OutSize);
		}

		public TSBPublicKeyVerificationResult VerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize)
		{
			if (!GetSupportsSigning())
				throw new EElPublicKeyCryptoError(__Global.SNotASigningAlgorithm);
			// Verification has no size query, since its result is only the verdict.
			BeginOperation(null);
			VerifyInit(true, SigBuffer, SigIndex, SigSize);
			VerifyUpdate(InBuffer, InIndex, InSize);
			TSBPublicKeyVerificationResult Result = VerifyFinal();
			// Anything the provider wrote to the spool is dropped; only the verdict is kept.
			FOutputSpool = null;
			return Result;
		}

		#endregion

		#region Operations run by the working thread

		protected internal void InternalEncrypt(Stream InStream, Stream OutStream, int Count)
		{
			if (!GetSupportsEncryption())
				throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
			// The whole input is read before BeginOperation, so a failing input stream stops the
			// operation before any context is opened.
			byte[] Input = ReadInput(InStream, Count);
			BeginOperation(OutStream);
			EncryptInit();
			EncryptUpdate(Input, 0, Input.Length);
			EncryptFinal();
		}

		protected internal void InternalDecrypt(Stream InStream, Stream OutStream, int Count)
		{
			if (!GetSupportsEncryption())
				throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
			byte[] Input = ReadInput(InStream, Count);
			BeginOperation(OutStream);
			DecryptInit();
			DecryptUpdate(Input, 0, Input.Length);
			DecryptFinal();
		}

		protected internal void InternalSign(Stream InStream, Stream OutStream, int Count)
		{
			if (!GetSupportsSigning())
				throw new EElPublicKeyCryptoError(__Global.SNotASigningAlgorithm);
			byte[] Input = ReadInput(InStream, Count);
			BeginOperation(OutStream);
			SignInit(false);
			SignUpdate(Input, 0, Input.Length);
			SignFinal();
		}

		protected internal void InternalSignDetached(Stream InStream, Stream OutStream, int Count)
		{
			if (!GetSupportsSigning())
				throw new EElPublicKeyCryptoError(__Global.SNotASigningAlgorithm);
			byte[] Input = ReadInput(InStream, Count);
			BeginOperation(OutStream);
			SignInit(true);
			SignUpdate(Input, 0, Input.Length);
			SignFinal();
		}

		protected internal TSBPublicKeyVerificationResult InternalVerify(Stream InStream, Stream OutStream, int Count)
		{
			if (!GetSupportsSigning())
				throw new EElPublicKeyCryptoError(__Global.SNotASigningAlgorithm);
			byte[] Input = ReadInput(InStream, Count);
			BeginOperation(OutStream);
			// Unlike the detached form, no separate signature is passed to VerifyInit.
			VerifyInit(false, null, 0, 0);
			VerifyUpdate(Input, 0, Input.Length);
			return VerifyFinal();
		}

		protected internal TSBPublicKeyVerificationResult InternalVerifyDetached(Stream InStream, Stream SigStream, int InCount, int SigCount)
		{
			if (!GetSupportsSigning())
				throw new EElPublicKeyCryptoError(__Global.SNotASigningAlgorithm);
			byte[] Input = ReadInput(InStream, InCount);
			byte[] Sig = ReadInput(SigStream, SigCount);
			// Output goes to a spool that is discarded afterwards, as in VerifyDetached.
			BeginOperation(null);
			VerifyInit(true, Sig, 0, Sig.Length);
			VerifyUpdate(Input, 0, Input.Length);
			TSBPublicKeyVerificationResult Result = VerifyFinal();
			FOutputSpool = null;
			return Result;
		}

		// The forms without arguments work on FAsyncInput (and FAsyncSignature) and leave the
		// output in FAsyncOutput.

		byte[] RunOnAsyncInput(Action<MemoryStream, MemoryStream> Operation)
		{
			// A null FAsyncInput is read as empty input. Each caller passes the full length as the
			// count, so all of the input is processed.
			MemoryStream Input = new MemoryStream(FAsyncInput ?? SBUtils.__Global.EmptyBuffer());
			MemoryStream Output = new MemoryStream();
			Operation(Input, Output);
			return Output.ToArray();
		}

		protected internal void InternalEncrypt()
		{
			FAsyncOutput = RunOnAsyncInput((I, O) => InternalEncrypt(I, O, (int)I.Length));
		}

		protected internal void InternalDecrypt()
		{
			FAsyncOutput = RunOnAsyncInput((I, O) => InternalDecrypt(I, O, (int)I.Length));
		}

		protected internal void InternalSign()
		{
			FAsyncOutput = RunOnAsyncInput((I, O) => InternalSign(I, O, (int)I.Length));
		}

		protected internal void InternalSignDetached()
		{
			FAsyncOutput = RunOnAsyncInput((I, O) => InternalSignDetached(I, O, (int)I.Length));
		}

		protected internal TSBPublicKeyVerificationResult InternalVerify()
		{
			TSBPublicKeyVerificationResult Result = TSBPublicKeyVerificationResult.pkvrFailure;
			// Result starts at pkvrFailure and is replaced from inside the lambda by the verdict;
			// any output of the enveloping verify goes to FAsyncOutput.
			FAsyncOutput = RunOnAsyncInput((I, O) => Result = InternalVerify(I, O, (int)I.Length));
			return Result;
		}

		protected internal TSBPublicKeyVerificationResult InternalVerifyDetached()
		{
			MemoryStream Sig = new MemoryStream(FAsyncSignature ?? SBUtils.__Global.EmptyBuffer());
			TSBPublicKeyVerificationResult Result = TSBPublicKeyVerificationResult.pkvrFailure;
			// FAsyncOutput is not assigned here, since the detached verify keeps only the verdict.
			RunOnAsyncInput((I, O) => Result = InternalVerifyDetached(I, Sig, (int)I.Length, (int)Sig.Length));
			return Result;
		}

		/// <summary>
		/// Called by the working thread when its operation has ended, successfully or not.
		/// </summary>
		protected internal void OnThreadTerminate(object Sender)
		{
			TElPublicKeyCryptoWorkingThread Thread = Sender as TElPublicKeyCryptoWorkingThread;
			if (Thread != null)
			{
				// Only a TElPublicKeyCryptoWorkingThread sender supplies outcome fields; any
				// sender still marks the operation finished and clears FBusy.
				FAsyncOperationSucceeded = Thread.Success;
				FAsyncOperationError = Thread.ErrorMessage;
				FAsyncVerificationResult = Thread.VerificationResult;
			}
			FAsyncOperationFinished = true;
			FBusy = false;
		}

		#endregion

		public TElPublicKeyMaterial KeyMaterial
		{
			get { return FKeyMaterial; }
			// Goes through SetKeyMaterial, so subclasses can reject the wrong material type and a
			// busy object ignores the change.
			set { SetKeyMaterial(value); }
		}

		public bool InputIsHash
		{
			get { return FInputIsHash; }
			set { FInputIsHash = value; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlg; }
			// The algorithm classes read this in AdjustContextProps when a context opens, so a
			// change applies from the next operation on.
			set { FHashAlg = value; }
		}

		/// <summary>
		/// Each subclass returns its own MetaClass singleton, and its constructors use it to check
		/// the requested algorithm.
		/// </summary>
		public abstract TElPublicKeyCrypto.MetaClass GetMetaClass();

		/// <summary>
		/// The class reference of a public-key crypto class: its creation forms and the
		/// algorithms it supports, which the factory asks.
		/// </summary>
		public abstract class MetaClass
		{
			public abstract Type ActualType { get; }

			protected internal abstract bool IsAlgorithmSupported(int Alg);

			protected internal abstract bool IsAlgorithmSupported(byte[] OID);

			protected internal abstract string GetName();

			protected internal abstract string GetDescription();

			public abstract object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider);

			public abstract object @new(int Alg, TElCustomCryptoProvider CryptoProvider);

			public abstract object @new(TElCustomCryptoProvider CryptoProvider);

			public abstract object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider);

			public abstract object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider);

			public abstract object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider);

			public abstract object @new();
		}
	}
}
