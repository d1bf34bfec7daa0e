/*
 * Defines the exception types for hash-function errors and the key container used for MAC keys.
 * The MAC key keeps a value and a nonce, storing copies of arrays passed to its setters. It
 * reports itself as public, non-secret, exportable, valid and non-persistent, with algorithm and
 * mode 0. Its value can be generated, imported and exported through the public-key calls, while
 * secret import and export and key properties do nothing. Cloning copies both arrays and requires
 * the built-in provider.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;
using SBMath;
using SBRandom;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltIn;
using SBCryptoProv;
using SBConstants;
using static SBUtils.__Global;
using static SBRandom.__Global;

namespace SBCryptoProvBuiltInHash
{
	/// <summary>
	/// Hash function generic error.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElHashFunctionError : EElCryptoProviderError
	{
		
		/// <summary>
		/// Generates an exception.
		/// </summary>
		/// <param name="Message">Error message.</param>
		public EElHashFunctionError(string Message) : base(Message) 
		{
			// Do nothing here.
		}

		/// <summary>
		/// Generates an exception with additional error code.
		/// </summary>
		/// <param name="Message">Error message.</param>
		/// <param name="Code">Error code.</param>
		public EElHashFunctionError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) 
		{
			// Do nothing here.
		}


		/// <summary>
		/// Forwards the flag that controls whether the code is inserted into the message to the
		/// base error.
		/// </summary>
		public EElHashFunctionError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) 
		{
			// Do nothing here.
		}
	}

	/// <summary>
	/// Notifies that the requested hash function is unsupported.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElHashFunctionUnsupportedError : EElHashFunctionError
	{
		
		/// <summary>
		/// Generates an exception.
		/// </summary>
		/// <param name="Message">Error message.</param>
		public EElHashFunctionUnsupportedError(string Message) : base(Message) 
		{
			// Do nothing here.
		}

		/// <summary>
		/// Generates an exception with additional error code.
		/// </summary>
		/// <param name="Message">Error message.</param>
		/// <param name="Code">Error code.</param>
		public EElHashFunctionUnsupportedError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) 
		{
			// Do nothing here.
		}

		public EElHashFunctionUnsupportedError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) 
		{
			// Do nothing here.
		}
	}

	/// <summary>
	/// The MAC key data container.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBuiltInMACKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		
		
		
		

		/// <summary>
		/// The "MAC meta" class.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			
			/// <summary>
			/// Set once by the static constructor; Instance and the key's GetMetaClass both return
			/// it.
			/// </summary>
			internal static readonly MetaClass fInstance;

			/// <summary>
			/// Creates the instance of the TElBuiltInMACKey class.
			/// </summary>
			/// <param name="CryptoProvider">The crypto provider.</param>
			/// <returns>Returns the class instance.</returns>
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInMACKey(CryptoProvider);
			}

			/// <summary>
			/// The class-level instance.
			/// </summary>
			public static MetaClass Instance { get { return fInstance; } }

			public override Type ActualType
			{
				get { return typeof(TElBuiltInMACKey); }
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

		}
		
		/// <summary>
		/// The "MAC" value.
		/// </summary>
		protected new byte[] FValue;
		/// <summary>
		/// The "IV" value.
		/// </summary>
		protected byte[] FNonce;

		/// <summary>
		/// These flag getters return constants, so the flags do not depend on the stored value or
		/// nonce.
		/// </summary>
		protected override bool GetIsPublic()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetIsSecret()
		{
			bool Result = false;
			return Result;
		}

		protected override bool GetIsExportable()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetIsPersistent()
		{
			bool Result = false;
			return Result;
		}

		protected override bool GetIsValid()
		{
			bool Result = true;
			return Result;
		}

		protected override int GetAlgorithm()
		{
			int Result = 0;
			return Result;
		}

		protected override TElCustomCryptoKeyStorage GetKeyStorage()
		{
			TElCustomCryptoKeyStorage Result = null;
			return Result;
		}

		protected override int GetMode()
		{
			int Result = 0;
			return Result;
		}

		/// <summary>
		/// Mode cannot be changed; GetMode returns 0 regardless of calls here.
		/// </summary>
		protected override void SetMode(int Value)
		{
		}

		protected override byte[] GetIV()
		{
			byte[] Result = FNonce;
			return Result;
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not reach the key.
		/// </summary>
		protected override void SetIV(byte[] Value)
		{
			FNonce = CloneArray(Value);
		}

		protected override byte[] GetValue()
		{
			byte[] Result = FValue;
			return Result;
		}

		protected override void SetValue(byte[] Value)
		{
			FValue = CloneArray(Value);
		}

		public override void Destroy()
		{
			ReleaseArray(ref FValue);
			ReleaseArray(ref FNonce);
			base.Destroy();
		}

		/// <summary>
		/// Empties only the value; the nonce is kept.
		/// </summary>
		public override void Reset()
		{
			Array.Resize<byte>(ref  FValue, 0);
		}

		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// Bits round up to whole bytes: 128 bits give 16 bytes and 129 bits give 17.
			Array.Resize<byte>(ref  FValue, (Bits+7)>>3);
			SBRndGenerate(FValue, 0, (FValue == null) ? 0 : FValue.Length);
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			// Replaces the value with Size bytes copied from Buffer at StartIndex.
			Array.Resize<byte>(ref  FValue, Size);
			Move(Buffer, StartIndex, FValue, 0, Size);
		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			// A zero Size or a null Buffer is a size query that returns the value length. A
			// capacity below that length throws; otherwise the value is copied and Size is set to
			// the number of bytes written.
			if ((Size == 0) || (Buffer == null))
				Size = (FValue == null) ? 0 : FValue.Length;
			else if (Size < ((FValue == null) ? 0 : FValue.Length))
			{
				throw new EElBuiltInCryptoProviderError("Buffer too small");
			}
			else
			{
				Size = (FValue == null) ? 0 : FValue.Length;
				Move(FValue, 0, Buffer, StartIndex, Size);
			}
		}

		/// <summary>
		/// No secret part is held, so export always reports zero bytes.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			Size = 0;
			return;
		}

		/// <summary>
		/// The value is set through the property, which copies it again, and the nonce is copied
		/// straight into the field.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			if (!(FCryptoProvider is TElBuiltInCryptoProvider))
				throw new EElBuiltInCryptoProviderError("Unsupported crypto provider");

			TElCustomCryptoKey Result;
			Result = new TElBuiltInMACKey(FCryptoProvider);
			((TElBuiltInMACKey)(Result)).Value = CloneArray(FValue);
			((TElBuiltInMACKey)(Result)).FNonce = CloneArray(FNonce);

			return Result;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElCustomCryptoKey Result;
			Result = Clone(Params);
			return Result;
		}

		public override void ClearPublic()
		{
			Reset();
		}

		public override void ClearSecret()
		{
			return;
		}

		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] Result;
			Result = Default;
			return Result;
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			return;
		}

		public override void ChangeAlgorithm(int Algorithm)
		{
			return;
		}

		/// <summary>
		/// Keys are equal when their Algorithm values match and both value and nonce agree in
		/// length and in bytes; PublicOnly and Params are not used. Source must be a MAC key for
		/// the field comparisons.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			bool Result;
			byte[] B = null;
			try
			{
				Result = false;
				if (Algorithm != Source.Algorithm)
					return Result;
				Array.Resize<byte>(ref  B, 0);
				Result = true;
				B = (Source as TElBuiltInMACKey).Value;
				Result = Result && (((FValue == null) ? 0 : FValue.Length) == ((B == null) ? 0 : B.Length)) && (CompareMem(FValue, 0, B, 0, (FValue == null) ? 0 : FValue.Length));
				B = (Source as TElBuiltInMACKey).FNonce;
				Result = Result && (((FNonce == null) ? 0 : FNonce.Length) == ((B == null) ? 0 : B.Length)) && (CompareMem(FNonce, 0, B, 0, (FNonce == null) ? 0 : FNonce.Length));
			}
			finally
			{
				ReleaseArray(ref B);
			}
			return Result;
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		protected internal TElBuiltInMACKey(TElCustomCryptoProvider CryptoProvider) : 
				base(CryptoProvider)
		{
		}
	}
}
