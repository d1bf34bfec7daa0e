/*
 * Implements DSA signing and signature checking on top of the built-in public-key crypto base
 * class. SignInit or VerifyInit must run first: each clears FSpool and, unless FInputIsHash is
 * set, creates FHashFunction. The matching Update calls then append raw bytes to FSpool (input
 * already hashed) or feed the hash. SignFinal signs the resulting digest with p, q, g and x from
 * FKeyMaterial, either locally or through an async computation token, encodes (r,s) and writes it
 * out. VerifyFinal decodes the signature kept in FSignature and checks it against y. The nested
 * MetaClass singleton reports supported algorithms and constructs instances.
 */
namespace SBCryptoProvBuiltInPKI {
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TElBuiltInDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto {
		/// <summary>
		/// OID the instance was built for; the constructors reject it unless MetaClass accepts it,
		/// and Destroy releases it.
		/// </summary>
		protected internal byte[] FOID;

		/// <summary>
		/// Collects the input when FInputIsHash is set, so that its whole content is used as the
		/// digest in SignFinal or VerifyFinal.
		/// </summary>
		protected internal byte[] FSpool;

		/// <summary>
		/// Exists only between an Init call with FInputIsHash unset and the matching Final call,
		/// which frees it and stores back the result of FreeAndNil.
		/// </summary>
		protected internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;

		/// <summary>
		/// Copy of the signature passed to VerifyInit, decoded later by VerifyFinal.
		/// </summary>
		protected internal byte[] FSignature;

		/// <summary>
		/// Looks up the hash algorithm from the key's hash-algorithm property, using an empty
		/// buffer as the default. A lookup result of 32767 is replaced by 28929, while missing key
		/// material yields 32767 itself.
		/// </summary>
		protected internal int GetUsedHashFunction() {
			byte[] bufHashAlg;
			int ret;
			if (FKeyMaterial != null) {
				bufHashAlg = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM), (byte[])((SBUtils.__Global.EmptyBuffer())));
				ret = SBConstants.__Global.GetHashAlgorithmByOID(bufHashAlg);
				if (ret == 32767) {
					ret = 28929;
				}
			}
			else {
				ret = 32767;
			}
			return ret;
		}

		/// <summary>
		/// Only signing is reported as supported; encryption is not.
		/// </summary>
		protected override bool GetSupportsEncryption() {
			bool ret = false;
			return ret;
		}

		protected override bool GetSupportsSigning() {
			bool ret = true;
			return ret;
		}

		/// <summary>
		/// The algorithm check runs before assignment, so rejected material leaves the current
		/// FKeyMaterial in place.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material) {
			if (Material.Algorithm != 29698) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Bad key material");
			}
			FKeyMaterial = Material;
		}

		/// <summary>
		/// These static helpers forward to the MetaClass singleton, so they answer the same way as
		/// the instance-level checks in the constructors.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg) {
			return MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID) {
			return MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal static string GetName() {
			return MetaClass.fInstance.GetName();
		}

		protected internal static string GetDescription() {
			return MetaClass.fInstance.GetDescription();
		}

		protected override void WriteToOutput(byte[] Buffer, int Index, int Size) {
			base.WriteToOutput(Buffer, Index, Size);
		}

		/// <summary>
		/// Clearing FInputIsHash after the base reset makes the next operation hash its input by
		/// default.
		/// </summary>
		protected override void Reset() {
			base.Reset();
			FInputIsHash = false;
		}

		/// <summary>
		/// FOID is assigned before the check, and the exception message shows the OID in text form
		/// via OIDToStr.
		/// </summary>
		public TElBuiltInDSAPublicKeyCrypto(byte[] OID)
		{
			FOID = OID;
			if (!(GetMetaClass() as MetaClass).IsAlgorithmSupported(OID)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(string.Format("Unsupported algorithm ({0})", (object)(SBStrUtils.__Global.OIDToStr(OID))));
			}
		}

		/// <summary>
		/// For a supported Alg, the public-key algorithm OID is tried first, then the
		/// signature-algorithm OID if that came back empty. An unsupported Alg, such as 3, leaves
		/// FOID as the empty buffer, so the comparison below throws.
		/// </summary>
		public TElBuiltInDSAPublicKeyCrypto(int Alg)
		{
			FOID = SBUtils.__Global.EmptyBuffer();
			if ((GetMetaClass() as MetaClass).IsAlgorithmSupported(Alg)) {
				FOID = SBConstants.__Global.GetOIDByPKAlgorithm(Alg);
				if (((FOID != null) ? FOID.Length : 0) == 0) {
					FOID = SBConstants.__Global.GetOIDBySigAlgorithm(Alg);
				}
			}
			if (SBUtils.__Global.CompareContent(FOID, (byte[])(SBUtils.__Global.EmptyBuffer()))) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(string.Format("Unsupported algorithm ({0})", (object)(Alg)));
			}
		}

		/// <summary>
		/// SB_OID_DSA is one of the two OIDs MetaClass accepts, so this constructor does not throw
		/// on the support check.
		/// </summary>
		public TElBuiltInDSAPublicKeyCrypto() : this((byte[])(SBConstants.__Global.SB_OID_DSA))
		{
		}

		/// <summary>
		/// All owned buffers and the hash object are released before the base class tears down the
		/// rest.
		/// </summary>
		public override void Destroy() {
			SBUtils.__Global.ReleaseArray(ref FOID);
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			if (FHashFunction != null) {
				object HashObj = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref HashObj);
				FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)(HashObj);
			}
			base.Destroy();
		}

		/// <summary>
		/// Copies the R and S slices and encodes them into a scratch buffer of the caller's
		/// SigSize. The result is copied into Sig only if it fits. SigSize is set to the encoded
		/// length even when nothing was copied, so a call with too small a size reports the size
		/// needed.
		/// </summary>
		public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize) {
			byte[] RB = null;
			byte[] SB = null;
			byte[] SigBuf = null;
			try {
				// precondition
				RB = SBStrUtils.__Global.Copy(R, RIndex, RSize);
				SB = SBStrUtils.__Global.Copy(S, SIndex, SSize);
				SBUtils.__Global.SetLength(ref SigBuf, SigSize);
				// internal implementation is a direct copy of global implementation
				int lsigsize = SigSize;
				SBDSA.__Global.EncodeSignature(RB, SB, ref SigBuf, ref lsigsize);
				// A larger encoded length means Sig is left untouched and only SigSize signals the
				// shortfall.
				if (lsigsize <= SigSize) {
					SBUtils.__Global.Move(SigBuf, 0, Sig, SigIndex, lsigsize);
				}
				// postcondition
				SigSize = lsigsize;
			} finally {
				SBUtils.__Global.ReleaseArray(ref RB);
				SBUtils.__Global.ReleaseArray(ref SB);
				SBUtils.__Global.ReleaseArray(ref SigBuf);
			}
		}

		/// <summary>
		/// Mirrors EncodeSignature: both components are copied only if both fit, and RSize and
		/// SSize return the decoded lengths in every case that returns normally.
		/// </summary>
		public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize) {
			byte[] RB = null;
			byte[] SB = null;
			byte[] SigBuf = null;
			try {
				// precondition
				SigBuf = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize);
				SBUtils.__Global.SetLength(ref RB, RSize);
				SBUtils.__Global.SetLength(ref SB, SSize);
				// internal implementation is a direct copy of global implementation
				int lrsize = RSize;
				int lssize = SSize;
				SBDSA.__Global.DecodeSignature(SigBuf, ref RB, ref lrsize, ref SB, ref lssize);
				if (lrsize <= RSize && lssize <= SSize) {
					SBUtils.__Global.Move(RB, 0, R, RIndex, lrsize);
					SBUtils.__Global.Move(SB, 0, S, SIndex, lssize);
				}
				// postcondition
				RSize = lrsize;
				SSize = lssize;
			} finally {
				SBUtils.__Global.ReleaseArray(ref RB);
				SBUtils.__Global.ReleaseArray(ref SB);
				SBUtils.__Global.ReleaseArray(ref SigBuf);
			}
		}

		/// <summary>
		/// Set FInputIsHash before calling this, because it decides whether a hash object is
		/// created. A key without a secret part is rejected first.
		/// </summary>
		public override void SignInit(bool Detached) {
			TElBuiltInDSAPublicKeyCrypto Crypto = this;
			// precondition
			if (!FKeyMaterial.IsSecret) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (!FInputIsHash) {
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(Crypto.GetUsedHashFunction(),null, null);
			}
		}

		/// <summary>
		/// Appending grows FSpool by Size. For example, 20 spooled bytes plus Size 12 give a
		/// 32-byte spool with the new bytes at offset 20.
		/// </summary>
		public override void SignUpdate(byte[] Buffer, int Index, int Size) {
			if (FInputIsHash) {
				int lsize = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, lsize + Size);
				SBUtils.__Global.Move(Buffer, Index, FSpool, lsize, Size);
			}
			else {
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// The FFinished guard makes a repeated call skip signing and only copy FOutput. This lets
		/// a caller first pass a null Buffer to learn the size, then call again to receive the
		/// bytes.
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size) {
			byte[] HashValue = null;
			int RSize;
			int SSize;
			byte[] R = null;
			byte[] S = null;
			byte[] x = null;
			byte[] p = null;
			byte[] q = null;
			byte[] g = null;
			byte[] vSig = null;
			try {
				if (!FFinished) {
					SBMath.TLInt RLong;
					SBMath.TLInt SLong;
					SBMath.TLInt TmpLong;
					TElBuiltInDSACryptoKey CK;
					object Obj;
					// computing hash
					if (FInputIsHash) {
						HashValue = new byte[FSpool != null ? FSpool.Length : 0];
						SBUtils.__Global.Move(FSpool, 0, HashValue, 0, HashValue != null ? HashValue.Length : 0);
					}
					else {
						HashValue = FHashFunction.Finish();
						Obj = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref Obj);
						FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)(Obj);
					}
					// computing signature
					if ((!(FKeyMaterial is TElBuiltInDSACryptoKey)) || (FKeyMaterial as TElBuiltInDSACryptoKey).FToken == null) {
						RSize = 0;
						SSize = 0;
						p = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_P), null);
						q = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q), null);
						g = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_G), null);
						x = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_X), null);
						SBDSA.__Global.SignEx(HashValue, (HashValue != null) ? HashValue.Length : 0, p, (p != null) ? p.Length : 0, q, (q != null) ? q.Length : 0, g, (g != null) ? g.Length : 0, x, (x != null) ? x.Length : 0, ref R, ref RSize, ref S, ref SSize);
						SBUtils.__Global.SetLength(ref R, RSize);
						SBUtils.__Global.SetLength(ref S, SSize);
						// signing
						if (!SBDSA.__Global.SignEx(HashValue, (HashValue != null) ? HashValue.Length : 0, p, (p != null) ? p.Length : 0, q, (q != null) ? q.Length : 0, g, (g != null) ? g.Length : 0, x, (x != null) ? x.Length : 0, ref R, ref RSize, ref S, ref SSize)) {
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
						}
					}
					else {
						// Async path: the private value x becomes a TLInt, and the pending token
						// on the key is completed by the global async calculator, producing r and
						// s as long integers.
						try {
							SBMath.__Global.LCreate(out RLong);
							SBMath.__Global.LCreate(out SLong);
							SBMath.__Global.LCreate(out TmpLong);
							try {
								x = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_X), null);
								SBUtils.__Global.PointerToLInt(ref TmpLong, x, 0, (x != null) ? x.Length : 0);
								SBPKIAsync.TElPublicKeyAsyncCalculator Calculator = SBPKIAsync.__Global.GetGlobalAsyncCalculator();
								SBPKIAsync.TElPublicKeyComputationToken Token = (FKeyMaterial as TElBuiltInDSACryptoKey).FToken;
								SBMath.TLInt PrivKey = TmpLong;
								Calculator.EndDSASigning(Token, PrivKey, HashValue, 0, (HashValue != null) ? HashValue.Length : 0, RLong, SLong);
								// Each unit of TLInt Length counts as four bytes here, so a Length
								// of 5 gives a 20-byte buffer; LIntToPointer may then adjust RSize
								// and SSize.
								RSize = (int)(RLong.Length * 4);
								SSize = (int)(SLong.Length * 4);
								SBUtils.__Global.SetLength(ref R, RSize);
								SBUtils.__Global.SetLength(ref S, SSize);
								SBUtils.__Global.LIntToPointer(RLong, ref R, 0, ref RSize);
								SBUtils.__Global.LIntToPointer(SLong, ref S, 0, ref SSize);
							} finally {
								SBMath.__Global.LDestroy(ref RLong);
								SBMath.__Global.LDestroy(ref SLong);
								SBMath.__Global.LDestroy(ref TmpLong);
							}
						} finally {
							// Running in finally, this frees the token only when the key's
							// FReleaseToken is set, even if the async signing threw.
							CK = (FKeyMaterial as TElBuiltInDSACryptoKey);
							if (CK.FReleaseToken) {
								Obj = CK.FToken;
								SBUtils.__Global.FreeAndNil(ref Obj);
								CK.FToken = (SBPKIAsync.TElPublicKeyComputationToken)(Obj);
							}
						}
					}
					// encoding pair (r,s) in standard way
					RSize = 0;
					SBDSA.__Global.EncodeSignature(R, S, ref vSig, ref RSize);
					SBUtils.__Global.SetLength(ref vSig, RSize);
					if (!SBDSA.__Global.EncodeSignature(R, S, ref vSig, ref RSize)) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
					}
					// write output
					WriteToOutput(vSig, 0, RSize);
					// postcondition
					FFinished = true;
				}
				// For non-stream output, a null Buffer just reports FOutput's length in Size. A
				// Buffer is filled only when Size is at least that length; otherwise the call
				// throws.
				if (!FOutputIsStream) {
					if (Buffer == null) {
						Size = FOutput != null ? FOutput.Length : 0;
					}
					else {
						if ((Size >= (FOutput != null ? FOutput.Length : 0))) {
							Size = FOutput != null ? FOutput.Length : 0;
							SBUtils.__Global.Move(FOutput, 0, Buffer, StartIndex, Size);
						}
						else {
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Buffer too small");
						}
					}
				}
			} finally {
				SBUtils.__Global.ReleaseBuffer(ref HashValue);
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseArray(ref vSig);
				SBUtils.__Global.ReleaseBuffer(ref p);
				SBUtils.__Global.ReleaseBuffer(ref q);
				SBUtils.__Global.ReleaseBuffer(ref g);
				SBUtils.__Global.ReleaseBuffer(ref x);
			}
		}

		/// <summary>
		/// Rejects keys without a public part before touching any state. The signature bytes are
		/// copied through a temporary into FSignature, so the caller's array may change afterwards.
		/// </summary>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize) {
			TElBuiltInDSAPublicKeyCrypto Crypto = this;
			byte[] vSignature = null;
			// Please note that detached signatures are not supported.
			// Precondition
			if (!FKeyMaterial.IsPublic) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Bad key material");
			}
			try {
				SBUtils.__Global.SetLength(ref FSpool, 0);
				SBUtils.__Global.SetLength(ref vSignature, SigSize);
				SBUtils.__Global.Move(Signature, Index, vSignature, 0, SigSize);
				// Storing signature for using it later in VerifyFinal
				int SigLen = SigSize;
				SBUtils.__Global.SetLength(ref FSignature, SigLen);
				SBUtils.__Global.Move(vSignature, 0, FSignature, 0, SigLen);
				if (!FInputIsHash) {
					FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(Crypto.GetUsedHashFunction(), null, null);
				}
			} finally {
				SBUtils.__Global.ReleaseArray(ref vSignature);
			}
		}

		/// <summary>
		/// Same accumulation rule as SignUpdate: raw bytes go to FSpool when FInputIsHash is set,
		/// otherwise into the running hash.
		/// </summary>
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size) {
			if (FInputIsHash) {
				int lsize = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, lsize + Size);
				SBUtils.__Global.Move(Buffer, Index, FSpool, lsize, Size);
			}
			else {
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Returns 0 when the signature verifies and 1 otherwise. A failure result covers an empty
		/// stored signature, a signature that cannot be decoded, zero-length components and a
		/// failed check; only a key without a public part throws.
		/// </summary>
		public override int VerifyFinal() {
			int ret = 0;
			byte[] R = null;
			byte[] S = null;
			int RSize;
			int SSize;
			byte[] vHashValue = null;
			byte[] p = null;
			byte[] q = null;
			byte[] g = null;
			byte[] y = null;
			object HashObj;
			// Precondition
			if (!FKeyMaterial.IsPublic) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Bad key material");
			}
			try {
				// The digest comes from the hash object or from the spool, and the spool is
				// emptied after its copy is taken.
				if (!FInputIsHash) {
					vHashValue = FHashFunction.Finish();
					HashObj = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref HashObj);
					FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)(HashObj);
				}
				else {
					SBUtils.__Global.SetLength(ref vHashValue, FSpool != null ? FSpool.Length : 0);
					SBUtils.__Global.Move(FSpool, 0, vHashValue, 0, FSpool != null ? FSpool.Length : 0);
					SBUtils.__Global.SetLength(ref FSpool, 0);
				}
				if (((FSignature != null) ? FSignature.Length : 0) <= 0) {
					ret = 1;
					return ret;
				}
				// The first DecodeSignature call only measures R and S; a zero length for either
				// counts as an invalid signature.
				RSize = 0;
				SSize = 0;
				SBDSA.__Global.DecodeSignature(FSignature, ref R, ref RSize, ref S, ref SSize);
				if (RSize <= 0 || SSize <= 0) {
					ret = 1;
					return ret;
				}
				SBUtils.__Global.SetLength(ref R, RSize);
				SBUtils.__Global.SetLength(ref S, SSize);
				if (!SBDSA.__Global.DecodeSignature(FSignature, ref R, ref RSize, ref S, ref SSize)) {
					ret = 1;
					return ret;
				}
				// Trims R and S to the lengths the second decode actually produced before
				// validation.
				SBUtils.__Global.SetLength(ref R, RSize);
				SBUtils.__Global.SetLength(ref S, SSize);
				p = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_P), null);
				q = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q), null);
				g = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_G), null);
				y = FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y), null);
				// Actually verifying signature
				if (SBDSA.__Global.ValidateSignature(vHashValue, p, q, g, y, R, S)) {
					ret = 0;
				}
				else {
					ret = 1;
				}
			} finally {
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseBuffer(ref vHashValue);
				SBUtils.__Global.ReleaseBuffer(ref p);
				SBUtils.__Global.ReleaseBuffer(ref q);
				SBUtils.__Global.ReleaseBuffer(ref g);
				SBUtils.__Global.ReleaseBuffer(ref y);
			}
			return ret;
		}

		/// <summary>
		/// Throws for verify, encrypt and decrypt, and for sign with a key lacking a secret part.
		/// The estimate is twice the byte length of q plus 16, using 160 bits when the QBITS
		/// property is absent. For example, 160 bits gives 20*2+16 = 56, and 256 bits gives 32*2+16
		/// = 80.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation) {
			long result;
			// Precondition
			int qBits;
			if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify || Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt || Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Unsupported operation");
			}
			if (Operation == TSBBuiltInPublicKeyOperation.pkoSign && (!FKeyMaterial.IsSecret)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Bad key material");
			}
			qBits = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS), null), 160);
			result = (long)((long)((qBits >> 3) * 2) + 16);
			return result;
		}

		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}

		/// <summary>
		/// Describes the DSA crypto class: a single instance, fInstance, is built by the static
		/// constructor and serves the support checks, name, description and factory methods.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass {
			static internal readonly TElBuiltInDSAPublicKeyCrypto.MetaClass fInstance;

			public MetaClass() {
			}

			public static MetaClass Instance {
				get {
					return fInstance;
				}
			}

			public override System.Type ActualType {
				get {
					return typeof(TElBuiltInDSAPublicKeyCrypto);
				}
			}

			static MetaClass() {
				fInstance = new TElBuiltInDSAPublicKeyCrypto.MetaClass();
			}

			/// <summary>
			/// Accepts exactly the numeric algorithm ids 5 and 4.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int Alg) {
				bool ret;
				ret = ((Alg == 5 || Alg == 4) ? true : false);
				return ret;
			}

			/// <summary>
			/// Accepts an OID only when its content equals SB_OID_DSA or SB_OID_DSA_SHA1.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] OID) {
				bool ret = (bool)(SBUtils.__Global.CompareContent(OID, (byte[])(SBConstants.__Global.SB_OID_DSA)) || SBUtils.__Global.CompareContent(OID, (byte[])(SBConstants.__Global.SB_OID_DSA_SHA1)));
				return ret;
			}

			protected internal override string GetName() {
				string ret = "DSA";
				return ret;
			}

			protected internal override string GetDescription() {
				string ret = "Implements DSA signing functionality";
				return ret;
			}

			/// <summary>
			/// Each factory overload forwards to the matching constructor, so unsupported arguments
			/// raise the same exceptions.
			/// </summary>
			public override object @new(byte[] OID) {
				return new TElBuiltInDSAPublicKeyCrypto(OID);
			}

			public override object @new(int Alg) {
				return new TElBuiltInDSAPublicKeyCrypto(Alg);
			}

			public override object @new() {
				return new TElBuiltInDSAPublicKeyCrypto();
			}
		}
	}
}
