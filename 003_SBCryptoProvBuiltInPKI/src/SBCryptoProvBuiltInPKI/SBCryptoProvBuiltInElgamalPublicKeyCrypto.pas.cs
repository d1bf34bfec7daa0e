/*
 * Implements Elgamal encryption, decryption, signing and verification as a built-in public-key
 * provider that gathers input over Init, Update and Final calls. A nested metaclass singleton
 * answers capability and name queries and creates instances, and the static helpers on the outer
 * class forward to it. Encryption and decryption append every input byte to FSpool and do all
 * big-integer work in the Final call. Signing and verification either spool a ready-made hash or
 * feed data through a hash function created in the Init call, depending on FInputIsHash. When an
 * Elgamal key carries a computation token, signing and encryption are finished by the global async
 * calculator instead of being computed locally.
 */
using System;
using System.Runtime.InteropServices;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBMath;
using SBPKIAsync;
using SBStrUtils;
using SBUtils;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// The provider accumulates state across calls, so each Init must come before its Update and
	/// Final calls on the same instance.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBuiltInElgamalPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// A single instance is built in the static constructor and shared; constructors reach it
		/// through GetMetaClass to validate the requested algorithm.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			internal static readonly TElBuiltInElgamalPublicKeyCrypto.MetaClass fInstance;

			public MetaClass() : base()
			{
			}

			public new static TElBuiltInElgamalPublicKeyCrypto.MetaClass Instance => fInstance;

			public override Type ActualType => typeof(TElBuiltInElgamalPublicKeyCrypto);

			static MetaClass()
			{
				fInstance = new TElBuiltInElgamalPublicKeyCrypto.MetaClass();
			}

			internal protected override bool IsAlgorithmSupported(int Alg)
			{
				// Only this one numeric identifier is accepted; SetKeyMaterial and
				// EstimateOutputSize check key material against the same value.
				bool result = Alg == 29699;
				return result;
			}

			internal protected override bool IsAlgorithmSupported(byte[] OID)
			{
				// No OID is accepted, so for this class the OID constructor throws for every
				// input.
				bool result = false;
				return result;
			}

			internal protected override string GetName()
			{
				string result = "Elgamal";
				return result;
			}

			internal protected override string GetDescription()
			{
				string result = "Implements Elgamal encryption and signing functions";
				return result;
			}

			/// <summary>
			/// The factory overloads map onto the three constructors, so the same algorithm checks
			/// apply to instances made here.
			/// </summary>
			public override object @new(byte[] OID)
			{
				return new TElBuiltInElgamalPublicKeyCrypto(OID);
			}

			public override object @new(int Alg)
			{
				return new TElBuiltInElgamalPublicKeyCrypto(Alg);
			}

			public override object @new()
			{
				return new TElBuiltInElgamalPublicKeyCrypto();
			}
		}


		/// <summary>
		/// Holds the bytes collected between Init and Final: plaintext, ciphertext, or an already
		/// computed hash, depending on the operation.
		/// </summary>
		private byte[] FSpool;

		/// <summary>
		/// Exists only while a sign or verify runs on unhashed input; it is created in SignInit or
		/// VerifyInit and freed in the Final call or in Destroy.
		/// </summary>
		private TElBuiltInHashFunction FHashFunction;

		/// <summary>
		/// A private copy of the signature passed to VerifyInit, decoded in VerifyFinal.
		/// </summary>
		private byte[] FSignature;

		/// <summary>
		/// Identifier handed to the hash function; constructors and Reset set the default, and the
		/// HashAlgorithm property can change it before the next Init.
		/// </summary>
		private int FHashAlgorithm;

		protected override bool GetSupportsEncryption()
		{
			bool result;
			result = true;
			return result;
		}

		protected override bool GetSupportsSigning()
		{
			bool result;
			result = true;
			return result;
		}

		/// <summary>
		/// Only the algorithm is checked here; whether the key is public or secret is checked later
		/// by the matching Init method.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if (Material.Algorithm != 29699)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			FKeyMaterial = Material;
		}

		internal protected static bool IsAlgorithmSupported(int Alg)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		internal protected static bool IsAlgorithmSupported(byte[] OID)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		internal protected static new string GetName()
		{
			return MetaClass.fInstance.GetName();
		}

		internal protected static new string GetDescription()
		{
			return MetaClass.fInstance.GetDescription();
		}

		protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		protected override void Reset()
		{
			base.Reset();
			// After Reset, sign and verify treat input as an already computed hash and spool it,
			// unless FInputIsHash is cleared again before Init.
			FInputIsHash = true;
			FHashAlgorithm = 28929;
		}

		public TElBuiltInElgamalPublicKeyCrypto(byte[] OID) : base()
		{
			if (!(GetMetaClass() as MetaClass).IsAlgorithmSupported(OID))
			{
				throw new EElBuiltInCryptoProviderError($"Unsupported algorithm ({SBStrUtils.__Global.OIDToStr(OID)})");
			}
			FHashAlgorithm = 28929;
		}

		public TElBuiltInElgamalPublicKeyCrypto(int Alg) : base()
		{
			if (!(GetMetaClass() as MetaClass).IsAlgorithmSupported(Alg))
			{
				throw new EElBuiltInCryptoProviderError($"Unsupported algorithm ({Alg})");
			}
			FHashAlgorithm = 28929;
		}

		public TElBuiltInElgamalPublicKeyCrypto() : this(29699)
		{
		}

		public override void Destroy()
		{
			// Frees the spool, the signature copy and any hash function still held by an
			// unfinished sign or verify.
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			if (FHashFunction != null)
			{
				object obj = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
				FHashFunction = (TElBuiltInHashFunction)obj;
			}
			base.Destroy();
		}

		public override void SignInit(bool Detached)
		{
			if (FKeyMaterial == null)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			// Clears the spool so bytes from an earlier operation are not signed with this one.
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (!FInputIsHash)
			{
				// The hash algorithm is fixed at this point; changing HashAlgorithm after SignInit
				// does not affect the running operation.
				FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, (TElCPParameters)null, (TElCustomCryptoKey)null);
			}
		}

		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				// Grows the spool and appends at the old end; for example, 20 spooled bytes plus a
				// Size of 12 gives 32 bytes, with the new data starting at offset 20.
				int oldLength = (FSpool != null) ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, oldLength + Size);
				SBUtils.__Global.Move(Buffer, Index, FSpool, oldLength, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Size is in and out: on entry it is the room in Buffer, on return the length of the
		/// signature. A null Buffer only reports the required size.
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] hash = null;
			int encodedSize;
			byte[] rBytes = null;
			byte[] sBytes = null;
			byte[] encoded = null;
			TLInt hashInt, p, g, x, r, s;
			byte[] pBytes = null;
			byte[] gBytes = null;
			byte[] xBytes = null;
			try
			{
				// FFinished makes the signing happen once, so a caller can call first with a null
				// Buffer to learn the size and then again with a buffer without signing twice.
				if (!FFinished)
				{
					if (FInputIsHash)
					{
						SBUtils.__Global.SetLength(ref hash, (FSpool != null) ? FSpool.Length : 0);
						SBUtils.__Global.Move(FSpool, 0, hash, 0, (hash != null) ? hash.Length : 0);
					}
					else
					{
						// The hash function is freed once its result is taken, and the field is
						// set back from the freed reference, so Destroy does not free it a second
						// time.
						hash = FHashFunction.Finish();
						object obj = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref obj);
						FHashFunction = (TElBuiltInHashFunction)obj;
					}
					SBMath.__Global.LCreate(out p);
					SBMath.__Global.LCreate(out g);
					SBMath.__Global.LCreate(out x);
					SBMath.__Global.LCreate(out r);
					SBMath.__Global.LCreate(out s);
					SBMath.__Global.LCreate(out hashInt);
					try
					{
						// Computes locally when the key is not a built-in Elgamal key or has no
						// token; otherwise the token path below takes over.
						if (!(KeyMaterial is TElBuiltInElgamalCryptoKey) || (KeyMaterial as TElBuiltInElgamalCryptoKey).FToken == null)
						{
							pBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyBuffer());
							xBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyBuffer());
							gBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyBuffer());
							// Each byte string from the key and the hash becomes a big integer;
							// Sign then fills r and s.
							SBUtils.__Global.PointerToLInt(ref hashInt, hash);
							SBUtils.__Global.PointerToLInt(ref p, pBytes);
							SBUtils.__Global.PointerToLInt(ref g, gBytes);
							SBUtils.__Global.PointerToLInt(ref x, xBytes);
							SBElgamal.__Global.Sign(hashInt, p, g, x, r, s);
						}
						else
						{
							xBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyBuffer());
							SBUtils.__Global.PointerToLInt(ref x, xBytes);
							// Only x and the hash are converted on this path; the token and the
							// async calculator produce r and s.
							SBUtils.__Global.PointerToLInt(ref hashInt, hash, 0, (hash != null) ? hash.Length : 0);
							try
							{
								SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndElgamalSigning((KeyMaterial as TElBuiltInElgamalCryptoKey).FToken, x, hashInt, r, s);
							}
							finally
							{
								// Runs even if the calculator throws, so a token marked for
								// release is freed either way and the field takes back the
								// reference left after freeing.
								TElBuiltInElgamalCryptoKey elgamalKey = KeyMaterial as TElBuiltInElgamalCryptoKey;
								if (elgamalKey.FReleaseToken)
								{
									object obj = elgamalKey.FToken;
									SBUtils.__Global.FreeAndNil(ref obj);
									elgamalKey.FToken = (TElPublicKeyComputationToken)obj;
								}
							}
						}
						// Allocates four bytes per unit of the integer's Length; for example, a
						// Length of 32 gives a 128-byte buffer.
						SBUtils.__Global.SetLength(ref rBytes, r.Length * 4);
						SBUtils.__Global.SetLength(ref sBytes, s.Length * 4);
						SBUtils.__Global.LIntToPointer(r, ref rBytes);
						SBUtils.__Global.LIntToPointer(s, ref sBytes);
						// EncodeResult is called twice: the first call with a zero size reports
						// the needed length, the buffer is sized to it, and the second call fills
						// it.
						encodedSize = 0;
						SBElgamal.__Global.EncodeResult(rBytes, sBytes, ref encoded, ref encodedSize);
						SBUtils.__Global.SetLength(ref encoded, encodedSize);
						SBElgamal.__Global.EncodeResult(rBytes, sBytes, ref encoded, ref encodedSize);
						WriteToOutput(encoded, 0, encodedSize);
					}
					finally
					{
						SBMath.__Global.LDestroy(ref p);
						SBMath.__Global.LDestroy(ref g);
						SBMath.__Global.LDestroy(ref x);
						SBMath.__Global.LDestroy(ref r);
						SBMath.__Global.LDestroy(ref s);
						SBMath.__Global.LDestroy(ref hashInt);
					}
					FFinished = true;
				}
				// With a non-stream output, the finished signature in FOutput is copied to the
				// caller; if Size is smaller than the output, it throws instead of truncating.
				if (!FOutputIsStream)
				{
					int outputLength = (FOutput != null) ? FOutput.Length : 0;
					if (Buffer == null)
					{
						Size = outputLength;
					}
					else if (Size >= outputLength)
					{
						Size = outputLength;
						SBUtils.__Global.Move(FOutput, 0, Buffer, StartIndex, Size);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Buffer too small");
					}
				}
			}
			finally
			{
				// Temporary buffers, including the key parts read above, are released whether the
				// signing succeeds or throws.
				SBUtils.__Global.ReleaseBuffer(ref hash);
				SBUtils.__Global.ReleaseArray(ref rBytes);
				SBUtils.__Global.ReleaseArray(ref sBytes);
				SBUtils.__Global.ReleaseArray(ref encoded);
				SBUtils.__Global.ReleaseBuffer(ref pBytes);
				SBUtils.__Global.ReleaseBuffer(ref gBytes);
				SBUtils.__Global.ReleaseBuffer(ref xBytes);
			}
		}

		/// <summary>
		/// Encryption needs a public key; the spool is emptied so only this operation's plaintext
		/// is encrypted.
		/// </summary>
		public override void EncryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			if (!FKeyMaterial.IsPublic)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// The input is not hashed; the whole plaintext is collected and converted to one integer
		/// in EncryptFinal.
		/// </summary>
		public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int oldLength = (FSpool != null) ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, oldLength + Size);
			SBUtils.__Global.Move(Buffer, Index, FSpool, oldLength, Size);
		}

		public override void EncryptFinal()
		{
			int encodedSize;
			byte[] aBytes = null;
			byte[] bBytes = null;
			byte[] encoded = null;
			TLInt message, p, g, y, a, b;
			byte[] pBytes = null;
			byte[] gBytes = null;
			byte[] yBytes = null;
			try
			{
				SBMath.__Global.LCreate(out message);
				SBMath.__Global.LCreate(out p);
				SBMath.__Global.LCreate(out g);
				SBMath.__Global.LCreate(out y);
				SBMath.__Global.LCreate(out a);
				SBMath.__Global.LCreate(out b);
				try
				{
					// Uses the same choice between local computation and the token path as
					// SignFinal.
					if (!(KeyMaterial is TElBuiltInElgamalCryptoKey) || (KeyMaterial as TElBuiltInElgamalCryptoKey).FToken == null)
					{
						pBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyBuffer());
						gBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyBuffer());
						yBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.EmptyBuffer());
						// The whole spool becomes a single integer message; Encrypt fills the pair
						// a and b.
						SBUtils.__Global.PointerToLInt(ref message, FSpool);
						SBUtils.__Global.PointerToLInt(ref p, pBytes);
						SBUtils.__Global.PointerToLInt(ref g, gBytes);
						SBUtils.__Global.PointerToLInt(ref y, yBytes);
						SBElgamal.__Global.Encrypt(message, p, g, y, a, b);
					}
					else
					{
						try
						{
							SBUtils.__Global.PointerToLInt(ref message, FSpool);
							SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndElgamalEncryption((KeyMaterial as TElBuiltInElgamalCryptoKey).FToken, message, a, b);
						}
						finally
						{
							TElBuiltInElgamalCryptoKey elgamalKey = KeyMaterial as TElBuiltInElgamalCryptoKey;
							if (elgamalKey.FReleaseToken)
							{
								object obj = elgamalKey.FToken;
								SBUtils.__Global.FreeAndNil(ref obj);
								elgamalKey.FToken = (TElPublicKeyComputationToken)obj;
							}
						}
					}
					// a and b are serialized and packed in the same two-pass way as the signature
					// pair.
					SBUtils.__Global.SetLength(ref aBytes, a.Length * 4);
					SBUtils.__Global.SetLength(ref bBytes, b.Length * 4);
					SBUtils.__Global.LIntToPointer(a, ref aBytes);
					SBUtils.__Global.LIntToPointer(b, ref bBytes);
					encodedSize = 0;
					SBElgamal.__Global.EncodeResult(aBytes, bBytes, ref encoded, ref encodedSize);
					SBUtils.__Global.SetLength(ref encoded, encodedSize);
					SBElgamal.__Global.EncodeResult(aBytes, bBytes, ref encoded, ref encodedSize);
					WriteToOutput(encoded, 0, encodedSize);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref message);
					SBMath.__Global.LDestroy(ref p);
					SBMath.__Global.LDestroy(ref g);
					SBMath.__Global.LDestroy(ref y);
					SBMath.__Global.LDestroy(ref a);
					SBMath.__Global.LDestroy(ref b);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref aBytes);
				SBUtils.__Global.ReleaseArray(ref bBytes);
				SBUtils.__Global.ReleaseArray(ref encoded);
				SBUtils.__Global.ReleaseBuffer(ref pBytes);
				SBUtils.__Global.ReleaseBuffer(ref gBytes);
				SBUtils.__Global.ReleaseBuffer(ref yBytes);
			}
		}

		/// <summary>
		/// Decryption needs a secret key; the spool is emptied to receive the encoded ciphertext.
		/// </summary>
		public override void DecryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			if (!FKeyMaterial.IsSecret)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int oldLength = (FSpool != null) ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, oldLength + Size);
			SBUtils.__Global.Move(Buffer, Index, FSpool, oldLength, Size);
		}

		/// <summary>
		/// Decryption is always computed locally from p, g and x; there is no token path here.
		/// </summary>
		public override void DecryptFinal()
		{
			int aSize, bSize, outputSize;
			byte[] aBytes = null;
			byte[] bBytes = null;
			byte[] output = null;
			TLInt message, p, g, x, a, b;
			byte[] pBytes = null;
			byte[] gBytes = null;
			byte[] xBytes = null;
			try
			{
				SBMath.__Global.LCreate(out message);
				SBMath.__Global.LCreate(out p);
				SBMath.__Global.LCreate(out g);
				SBMath.__Global.LCreate(out x);
				SBMath.__Global.LCreate(out a);
				SBMath.__Global.LCreate(out b);
				try
				{
					pBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyBuffer());
					gBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyBuffer());
					xBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyBuffer());
					SBUtils.__Global.PointerToLInt(ref message, FSpool);
					SBUtils.__Global.PointerToLInt(ref p, pBytes);
					SBUtils.__Global.PointerToLInt(ref g, gBytes);
					SBUtils.__Global.PointerToLInt(ref x, xBytes);
					// DecodeResult is called twice: the first call reports the sizes of a and b,
					// the buffers are sized to them, and the second call fills them.
					aSize = 0;
					bSize = 0;
					SBElgamal.__Global.DecodeResult(FSpool, ref aBytes, ref aSize, ref bBytes, ref bSize);
					SBUtils.__Global.SetLength(ref aBytes, aSize);
					SBUtils.__Global.SetLength(ref bBytes, bSize);
					SBElgamal.__Global.DecodeResult(FSpool, ref aBytes, ref aSize, ref bBytes, ref bSize);
					SBUtils.__Global.PointerToLInt(ref a, aBytes, aSize);
					SBUtils.__Global.PointerToLInt(ref b, bBytes, bSize);
					// Decrypt writes the recovered integer into message.
					SBElgamal.__Global.Decrypt(p, g, x, a, b, message);
					// outputSize starts at four bytes per unit of message Length and is passed by
					// reference; whatever value it holds after the call is the number of bytes
					// written out.
					outputSize = message.Length * 4;
					SBUtils.__Global.SetLength(ref output, outputSize);
					SBUtils.__Global.LIntToPointer(message, ref output, ref outputSize);
					WriteToOutput(output, 0, outputSize);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref message);
					SBMath.__Global.LDestroy(ref p);
					SBMath.__Global.LDestroy(ref g);
					SBMath.__Global.LDestroy(ref x);
					SBMath.__Global.LDestroy(ref a);
					SBMath.__Global.LDestroy(ref b);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref aBytes);
				SBUtils.__Global.ReleaseArray(ref bBytes);
				SBUtils.__Global.ReleaseArray(ref output);
				SBUtils.__Global.ReleaseBuffer(ref pBytes);
				SBUtils.__Global.ReleaseBuffer(ref gBytes);
				SBUtils.__Global.ReleaseBuffer(ref xBytes);
			}
		}

		/// <summary>
		/// Verification needs a public key; the signature is copied so the caller's buffer may
		/// change after this call.
		/// </summary>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			if (FKeyMaterial == null)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			if (!FKeyMaterial.IsPublic)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
			SBUtils.__Global.SetLength(ref FSignature, SigSize);
			SBUtils.__Global.Move(Signature, Index, FSignature, 0, SigSize);
			if (!FInputIsHash)
			{
				FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, (TElCPParameters)null, (TElCustomCryptoKey)null);
			}
		}

		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				int oldLength = (FSpool != null) ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, oldLength + Size);
				SBUtils.__Global.Move(Buffer, Index, FSpool, oldLength, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Returns 0 when the signature verifies and 1 when it does not or cannot be decoded.
		/// </summary>
		public override int VerifyFinal()
		{
			int rSize, sSize;
			byte[] rBytes = null;
			byte[] sBytes = null;
			byte[] hash = null;
			TLInt hashInt, p, g, y, r, s;
			byte[] pBytes = null;
			byte[] gBytes = null;
			byte[] yBytes = null;
			int result;
			try
			{
				// The hash comes from the hash function created in VerifyInit, or, if input is
				// already a hash, from a copy of the spool.
				if (!FInputIsHash)
				{
					hash = FHashFunction.Finish();
					object obj = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref obj);
					FHashFunction = (TElBuiltInHashFunction)obj;
				}
				else
				{
					SBUtils.__Global.SetLength(ref hash, (FSpool != null) ? FSpool.Length : 0);
					SBUtils.__Global.Move(FSpool, 0, hash, 0, (FSpool != null) ? FSpool.Length : 0);
				}
				SBMath.__Global.LCreate(out hashInt);
				SBMath.__Global.LCreate(out p);
				SBMath.__Global.LCreate(out g);
				SBMath.__Global.LCreate(out y);
				SBMath.__Global.LCreate(out r);
				SBMath.__Global.LCreate(out s);
				try
				{
					pBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyBuffer());
					gBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyBuffer());
					yBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.EmptyBuffer());
					SBUtils.__Global.PointerToLInt(ref hashInt, FSpool);
					SBUtils.__Global.PointerToLInt(ref p, pBytes);
					SBUtils.__Global.PointerToLInt(ref g, gBytes);
					SBUtils.__Global.PointerToLInt(ref y, yBytes);
					rSize = 0;
					sSize = 0;
					// DecodeResult is called twice: first to learn the sizes of r and s, then to
					// fill the sized buffers.
					SBElgamal.__Global.DecodeResult(FSignature, ref rBytes, ref rSize, ref sBytes, ref sSize);
					SBUtils.__Global.SetLength(ref rBytes, rSize);
					SBUtils.__Global.SetLength(ref sBytes, sSize);
					// A signature that does not decode yields 1 at once; the finally blocks still
					// free the integers and buffers.
					if (!SBElgamal.__Global.DecodeResult(FSignature, ref rBytes, ref rSize, ref sBytes, ref sSize))
					{
						return 1;
					}
					SBUtils.__Global.PointerToLInt(ref r, rBytes, rSize);
					SBUtils.__Global.PointerToLInt(ref s, sBytes, sSize);
					// hashInt is set from hash, which holds either the spooled bytes or the
					// hash-function result.
					SBUtils.__Global.PointerToLInt(ref hashInt, hash);
					// Verify's result is mapped to 0 for a valid signature and 1 for an invalid
					// one.
					result = SBElgamal.__Global.Verify(hashInt, p, g, y, r, s) ? 0 : 1;
				}
				finally
				{
					SBMath.__Global.LDestroy(ref hashInt);
					SBMath.__Global.LDestroy(ref p);
					SBMath.__Global.LDestroy(ref g);
					SBMath.__Global.LDestroy(ref y);
					SBMath.__Global.LDestroy(ref r);
					SBMath.__Global.LDestroy(ref s);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref rBytes);
				SBUtils.__Global.ReleaseArray(ref sBytes);
				SBUtils.__Global.ReleaseBuffer(ref hash);
				SBUtils.__Global.ReleaseBuffer(ref pBytes);
				SBUtils.__Global.ReleaseBuffer(ref gBytes);
				SBUtils.__Global.ReleaseBuffer(ref yBytes);
			}
			return result;
		}

		/// <summary>
		/// Estimates from the key size in bytes, Bits shifted right by 3; for example, a 1024-bit
		/// key gives 128 bytes.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			long estimate = 0L;
			if (KeyMaterial.Algorithm != 29699)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			int keyBytes = KeyMaterial.Bits >> 3;
			// Encryption input longer than the key is refused; with a 1024-bit key, 129 input
			// bytes throw.
			if (Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt && InSize > keyBytes)
			{
				throw new EElBuiltInCryptoProviderError("Input too long");
			}
			switch (Operation)
			{
			case TSBBuiltInPublicKeyOperation.pkoSignDetached:
			case TSBBuiltInPublicKeyOperation.pkoEncrypt:
				// Two numbers each up to key size plus 16 bytes for encoding; a 1024-bit key gives
				// 128 * 2 + 16 = 272.
				estimate = keyBytes * 2 + 16;
				break;
			case TSBBuiltInPublicKeyOperation.pkoDecrypt:
				// Decryption output is at most one number of key size, 128 bytes for a 1024-bit
				// key.
				estimate = keyBytes;
				break;
			case TSBBuiltInPublicKeyOperation.pkoSign:
				estimate = 0L;
				break;
			}
			return estimate;
		}

		/// <summary>
		/// Read in SignInit and VerifyInit only when input is not already a hash.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		/// <summary>
		/// Constructors call this to reach the singleton for the algorithm check.
		/// </summary>
		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
	}
}
