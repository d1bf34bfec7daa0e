/*
 * Gives the built-in public-key operations a common frame. Subclasses override the Init, Update
 * and Final methods they support, and any method they leave alone throws an unsupported-operation
 * error. Results build up in FOutput through WriteToOutput, and Reset empties it between
 * operations. Encrypt and Decrypt first ask EstimateOutputSize how much room is needed. They then
 * reset, run the full Init/Update/Final sequence over the whole input and copy the collected bytes
 * to the caller.
 */
using System;

using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// Base of the built-in public-key algorithms. An operation runs as Init, any number of
	/// Update calls and Final; the algorithm writes its result through WriteToOutput, which
	/// collects it in FOutput. Encrypt and Decrypt run a whole operation into a caller's buffer.
	/// </summary>
	public abstract class TElBuiltInPublicKeyCrypto : TSBDisposableBase
	{
		protected TElCustomCryptoKey FKeyMaterial;
		/// <summary>
		/// Stored for subclasses to consult; nothing in this class reads it.
		/// </summary>
		protected bool FInputIsHash;
		protected byte[] FOutput;
		protected bool FOutputIsStream;
		/// <summary>
		/// Cleared by Reset; nothing in this class sets it.
		/// </summary>
		protected bool FFinished;

		protected TElBuiltInPublicKeyCrypto() : base()
		{
			// Reset is virtual, so an override runs here before the derived constructor's body,
			// though after any derived field initializers.
			Reset();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FOutput);
			base.Destroy();
		}

		protected abstract bool GetSupportsEncryption();
		protected abstract bool GetSupportsSigning();

		protected virtual void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			FKeyMaterial = Material;
		}

		/// <summary>
		/// Appends Size bytes of Buffer from Index to the collected output.
		/// </summary>
		protected virtual void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			int OldLength = FOutput != null ? FOutput.Length : 0;
			// Each write reallocates to the combined length: with 10 bytes already collected, a
			// 5-byte write gives a 15-byte FOutput with the new bytes at 10 to 14.
			SBUtils.__Global.SetLength(ref FOutput, OldLength + Size);
			SBUtils.__Global.Move(Buffer, Index, FOutput, OldLength, Size);
		}

		/// <summary>
		/// Drops the collected output and starts a fresh operation.
		/// </summary>
		protected virtual void Reset()
		{
			FOutput = SBUtils.__Global.EmptyBuffer();
			FFinished = false;
		}

		public virtual void EncryptInit()
		{
			// Each operation method below throws unless a subclass overrides it.
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void EncryptFinal()
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void DecryptInit()
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void DecryptFinal()
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void SignInit(bool Detached)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual int VerifyFinal()
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public virtual long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			throw new EElBuiltInCryptoProviderError("Unsupported operation");
		}

		public long EstimateOutputSize(long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			// Passes a null input buffer, so an override must be able to give its estimate from
			// the size alone.
			return EstimateOutputSize(null, 0, InSize, Operation);
		}

		/// <summary>
		/// Encrypts InSize bytes into OutBuffer at OutStartIndex. When OutSize is smaller than the
		/// estimated output, nothing is done and OutSize gives the room needed; otherwise OutSize
		/// becomes the bytes written.
		/// </summary>
		public void Encrypt(byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			RunWhole(true, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize);
		}

		public void Decrypt(byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			RunWhole(false, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize);
		}

		void RunWhole(bool Encryption, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			// The estimate alone drives the size check, so it must not fall below the real output
			// length.
			long Needed = EstimateOutputSize(InBuffer, InStartIndex, InSize, Encryption ? TSBBuiltInPublicKeyOperation.pkoEncrypt : TSBBuiltInPublicKeyOperation.pkoDecrypt);
			// An OutSize below the estimate turns the call into a size query: with an estimate of
			// 256 and OutSize 100, OutSize becomes 256 and nothing is run or written.
			if (OutSize < Needed)
			{
				OutSize = (int)Needed;
				return;
			}
			// Reset comes first so that output left over from an earlier operation is not
			// prepended to this one.
			Reset();
			if (Encryption)
			{
				EncryptInit();
				EncryptUpdate(InBuffer, InStartIndex, InSize);
				EncryptFinal();
			}
			else
			{
				DecryptInit();
				DecryptUpdate(InBuffer, InStartIndex, InSize);
				DecryptFinal();
			}
			int Written = FOutput != null ? FOutput.Length : 0;
			// Catches output longer than the caller's room, which happens when the estimate was
			// too low.
			if (Written > OutSize)
				throw new EElBuiltInCryptoProviderError("Buffer too small");
			// OutBuffer is written in place, not reallocated, so the caller must supply an array
			// of at least OutStartIndex + OutSize bytes.
			SBUtils.__Global.Move(FOutput, 0, OutBuffer, OutStartIndex, Written);
			OutSize = Written;
		}

		public TElCustomCryptoKey KeyMaterial
		{
			get { return FKeyMaterial; }
			// Goes through the virtual SetKeyMaterial so a subclass can check or adapt the key.
			set { SetKeyMaterial(value); }
		}

		public bool InputIsHash
		{
			get { return FInputIsHash; }
			set { FInputIsHash = value; }
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// The algorithm type: which algorithms it implements, its name, and instance creation.
		/// </summary>
		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public static MetaClass Instance
			{
				get { return fInstance; }
			}

			public virtual Type ActualType
			{
				get { return typeof(TElBuiltInPublicKeyCrypto); }
			}

			protected internal virtual bool IsAlgorithmSupported(int Alg)
			{
				return false;
			}

			protected internal virtual bool IsAlgorithmSupported(byte[] OID)
			{
				return false;
			}

			protected internal virtual string GetName()
			{
				return "";
			}

			protected internal virtual string GetDescription()
			{
				return "";
			}

			public virtual object @new()
			{
				throw new Exception("abstract method");
			}

			public virtual object @new(int Alg)
			{
				throw new Exception("abstract method");
			}

			public virtual object @new(byte[] OID)
			{
				throw new Exception("abstract method");
			}
		}
	}
}
