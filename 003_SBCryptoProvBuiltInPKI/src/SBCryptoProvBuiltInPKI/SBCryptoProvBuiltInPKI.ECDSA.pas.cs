/*
 * Signs and verifies data with ECDSA over built-in EC keys, choosing the hash from an explicit
 * setting, the algorithm OID, or the key's bit size. A caller sets EC key material, calls SignInit
 * or VerifyInit, feeds data through the matching Update method, then calls the Final method.
 * Between those calls, data is either hashed incrementally in FHashFunction or, when FInputIsHash
 * is set, appended to FSpool and later used unchanged as the digest. Signatures are either the
 * SBDSA encoding of R and S or, in plain mode, R followed directly by S. A nested MetaClass
 * singleton answers support, name and description queries and builds instances.
 */
using System;
using System.Runtime.InteropServices;
using SBConstants;
using SBCryptoProv;
using SBECDSA;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBCryptoProvUtils;
using SBStrUtils;
using SBUtils;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// Sign and verify share FSpool, FHashFunction and the finished flag, so one instance should
	/// run one Init/Update/Final sequence at a time.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBuiltInECDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// OID given to the OID constructor. Reset sets it to an empty buffer and the integer
		/// constructor leaves it that way, so in that case no OID branch of GetUsedHashFunction
		/// matches.
		/// </summary>
		protected internal byte[] FOID;
		
		/// <summary>
		/// Explicit hash id. 32767 marks it as unset, and GetUsedHashFunction then falls back to
		/// matching FOID.
		/// </summary>
		protected internal int FHashAlgorithm;
		
		/// <summary>
		/// Bytes gathered by the Update methods when FInputIsHash is set; the Final methods copy
		/// them out as the digest.
		/// </summary>
		protected internal byte[] FSpool;
		
		/// <summary>
		/// Created by SignInit or VerifyInit when input is not a hash, then finished and freed by
		/// the Final method.
		/// </summary>
		protected internal TElBuiltInHashFunction FHashFunction;
		
		/// <summary>
		/// Copy of the signature passed to VerifyInit, split or decoded by VerifyFinal.
		/// </summary>
		protected internal byte[] FSignature;
		
		/// <summary>
		/// When true, the signature is R followed by S and SBECDSA gets Alg 1; when false, it uses
		/// the SBDSA encoding and Alg 0.
		/// </summary>
		protected internal bool FPlainECDSA;
		
		/// <summary>
		/// Resolves the hash id in priority order. A FHashAlgorithm other than 32767 wins outright.
		/// Otherwise FOID is compared with each known ECDSA OID, each fixed OID giving its own id,
		/// and the recommended OID derives the id from the key size. If nothing matches, 32767 is
		/// returned.
		/// </summary>
		protected internal int GetUsedHashFunction()
		{
			int result;
			result = 32767;
			if (FHashAlgorithm != 32767)
			{
				result = FHashAlgorithm;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA1))
			{
				result = 28929;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA224))
			{
				result = 28935;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA256))
			{
				result = 28932;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA384))
			{
				result = 28933;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA512))
			{
				result = 28934;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED))
			{
				// The recommended OID sizes the hash from the key, so without key material no id
				// can be chosen.
				if (FKeyMaterial == null)
				{
					result = 32767;
					return result;
				}
				int bits;
				// Picks the first bracket holding the key size. A 256-bit key fails the 160 and
				// 224 tests and passes 256, giving 28932. A 521-bit key exceeds 512 and gives
				// 32767.
				bits = ((TElBuiltInECCryptoKey)(FKeyMaterial)).Bits;
				if (bits <= 160)
				{
					result = 28929;
				}
				else if (bits <= 224)
				{
					result = 28935;
				}
				else if (bits <= 256)
				{
					result = 28932;
				}
				else if (bits <= 384)
				{
					result = 28933;
				}
				else if (bits <= 512)
				{
					result = 28934;
				}
				else
				{
					result = 32767;
				}
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1))
			{
				result = 28929;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224))
			{
				result = 28935;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256))
			{
				result = 28932;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384))
			{
				result = 28933;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512))
			{
				result = 28934;
			}
			else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160))
			{
				result = 28937;
			}
			return result;
		}
		
		/// <summary>
		/// Encryption is never offered by this class; GetSupportsSigning reports true.
		/// </summary>
		protected override bool GetSupportsEncryption()
		{
			bool result = false;
			return result;
		}
		
		protected override bool GetSupportsSigning()
		{
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// Only EC keys are accepted, which keeps the later cast to TElBuiltInECCryptoKey and the
		/// EC key property reads valid.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if (!(Material is TElBuiltInECCryptoKey))
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			FKeyMaterial = Material;
		}
		
		/// <summary>
		/// Static helpers forward to the MetaClass singleton, so support checks need no instance.
		/// </summary>
		protected internal new static bool IsAlgorithmSupported(int Alg)
		{
			return TElBuiltInECDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}
		
		protected internal new static bool IsAlgorithmSupported(byte[] OID)
		{
			return TElBuiltInECDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
		}
		
		protected internal new static string GetName()
		{
			return TElBuiltInECDSAPublicKeyCrypto.MetaClass.fInstance.GetName();
		}
		
		protected internal new static string GetDescription()
		{
			return TElBuiltInECDSAPublicKeyCrypto.MetaClass.fInstance.GetDescription();
		}
		
		protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}
		
		/// <summary>
		/// Returns to the unset state: hash id 32767, empty OID, and input treated as data to be
		/// hashed. Constructors call it first so the fields they set afterwards are not
		/// overwritten.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();
			FHashAlgorithm = 32767;
			FOID = SBUtils.__Global.EmptyBuffer();
			FInputIsHash = false;
		}
		
		/// <summary>
		/// Rejects any OID that MetaClass.IsAlgorithmSupported(byte[]) does not list, throwing with
		/// the OID shown as text.
		/// </summary>
		public TElBuiltInECDSAPublicKeyCrypto(byte[] OID)
		{
			Reset();
			FOID = SBUtils.__Global.CloneBuffer(OID);
			FPlainECDSA = false;
			if (!(GetMetaClass() as TElBuiltInECDSAPublicKeyCrypto.MetaClass).IsAlgorithmSupported(OID))
			{
				throw new EElBuiltInCryptoProviderError(String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID)));
			}
		}
		
		/// <summary>
		/// Only 29702 passes the MetaClass check. Because FOID stays empty here, the 28929 stored
		/// in FHashAlgorithm is what GetUsedHashFunction returns.
		/// </summary>
		public TElBuiltInECDSAPublicKeyCrypto(int Alg)
		{
			Reset();
			FHashAlgorithm = 28929;
			FPlainECDSA = false;
			if (!(GetMetaClass() as TElBuiltInECDSAPublicKeyCrypto.MetaClass).IsAlgorithmSupported(Alg))
			{
				throw new EElBuiltInCryptoProviderError(String.Format("Unsupported algorithm ({0})", Alg));
			}
		}
		
		/// <summary>
		/// Delegates with 29702, the one integer id the MetaClass accepts.
		/// </summary>
		public TElBuiltInECDSAPublicKeyCrypto() : this(29702)
		{
		}
		
		/// <summary>
		/// Releases the buffers and the hash function before base.Destroy. FreeAndNil takes a ref
		/// object, so the field passes through a temporary and is written back.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FOID);
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			if (FHashFunction != null)
			{
				object obj;
				obj = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
				FHashFunction = (TElBuiltInHashFunction)obj;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Serves both as a size query and as a write. SigSize comes in as the room at Sig and goes
		/// out as the length the encoder needed. The result is copied to Sig at SigIndex only when
		/// it fits. Otherwise Sig is left as it was, so a caller can grow the buffer and call
		/// again, as SignFinal does after a first call with size 0.
		/// </summary>
		public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
		{
			// We're using a temp buffer to avoid the problems with
			// symmetric encoders/decoders. Particularly, it fixes the
			// signature encoding when R or S are themselves
			// asn.1-encoded
			byte[] r1 = null;
			byte[] S1 = null;
			byte[] Tmp = null;
			try
			{
				r1 = SBStrUtils.__Global.Copy(R, RIndex, RSize);
				S1 = SBStrUtils.__Global.Copy(S, SIndex, SSize);
				SBUtils.__Global.SetLength(ref Tmp, SigSize);
				int Idx;
				Idx = SigSize;
				// Idx starts as the capacity of Tmp and returns as the encoded length.
				SBDSA.__Global.EncodeSignature(r1, S1, ref Tmp, ref Idx);
				if (Idx <= SigSize)
				{
					SBUtils.__Global.Move(Tmp, 0, Sig, SigIndex, Idx);
				}
				SigSize = Idx;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref r1);
				SBUtils.__Global.ReleaseArray(ref S1);
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}
		}
		
		/// <summary>
		/// Follows the same protocol as EncodeSignature for both outputs. R and S are copied only
		/// when both decoded lengths fit, and both sizes are always written back so a caller can
		/// resize and retry.
		/// </summary>
		public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
		{
			// We're using temp buffers to decode signature, in order to fix the bug
			// with decoding of the values that are ASN.1-encoded themselves
			byte[] RTmp = null;
			byte[] STmp = null;
			byte[] T = null;
			try
			{
				T = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize);
				SBUtils.__Global.SetLength(ref RTmp, RSize);
				SBUtils.__Global.SetLength(ref STmp, SSize);
				int STmpSize;
				int RTmpSize;
				RTmpSize = RSize;
				STmpSize = SSize;
				SBDSA.__Global.DecodeSignature(T, ref RTmp, ref RTmpSize, ref STmp, ref STmpSize);
				if ((RTmpSize <= RSize) && (STmpSize <= SSize))
				{
					SBUtils.__Global.Move(RTmp, 0, R, RIndex, RTmpSize);
					SBUtils.__Global.Move(STmp, 0, S, SIndex, STmpSize);
				}
				RSize = RTmpSize;
				SSize = STmpSize;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref RTmp);
				SBUtils.__Global.ReleaseArray(ref STmp);
				SBUtils.__Global.ReleaseArray(ref T);
			}
		}
		
		/// <summary>
		/// Requires a secret key, clears any earlier spool, and builds the hash object for the
		/// resolved id unless the input will already be a hash.
		/// </summary>
		public override void SignInit(bool Detached)
		{
			if ((FKeyMaterial == null) || (!FKeyMaterial.IsSecret))
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (!FInputIsHash)
			{
				FHashFunction = new TElBuiltInHashFunction(GetUsedHashFunction(), null, null);
			}
		}
		
		/// <summary>
		/// In hash-input mode each call grows FSpool by Size. For example, calls with 20 and then
		/// 12 bytes leave a 32-byte spool. Otherwise bytes go to the hash object that SignInit
		/// created.
		/// </summary>
		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				int SpoolSize;
				SpoolSize = ((FSpool != null) ? ((FSpool.Length))
				 : (0));
				SBUtils.__Global.SetLength(ref FSpool, SpoolSize + Size);
				SBUtils.__Global.Move(Buffer, Index, FSpool, SpoolSize, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}
		
		/// <summary>
		/// The signature is computed only while FFinished is false. Later calls just copy the
		/// stored FOutput. A null Buffer returns the needed Size without copying.
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] D = null;
			byte[] Hash = null;
			byte[] R = null;
			byte[] S = null;
			byte[] FN = null;
			byte[] FP = null;
			byte[] A = null;
			byte[] B = null;
			byte[] X = null;
			byte[] Y = null;
			byte[] PlainSignature = null;
			try
			{
				int Alg;
				int DSize;
				int RSize = 0;
				int SSize = 0;
				int FieldType;
				int FieldInt;
				if (!FFinished)
				{
					if (FInputIsHash)
					{
						SBUtils.__Global.SetLength(ref Hash, ((FSpool != null) ? ((FSpool.Length))
						 : (0)));
						SBUtils.__Global.Move(FSpool, 0, Hash, 0, ((FSpool != null) ? FSpool.Length : 0));
					}
					else
					{
						// The digest is taken and the hash object freed, so each signature needs a
						// new SignInit.
						Hash = FHashFunction.Finish();
						object obj;
						obj = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref obj);
						FHashFunction = (TElBuiltInHashFunction)obj;
					}
					FN = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
					FP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
					D = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
					A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
					B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
					X = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
					Y = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
					FieldInt = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
					FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 0);
					if (FPlainECDSA)
					{
						Alg = 1;
					}
					else
					{
						Alg = 0;
					}
					// All seven curve and key values must be non-empty. FieldInt and FieldType are
					// not checked here.
					if (((FN == null) || (FN.Length == 0)) || ((D == null) || (D.Length == 0)) || (((A == null) || (A.Length == 0)) || (((B == null) || (B.Length == 0)) || (((X == null) || (X.Length == 0)) || (((Y == null) || (Y.Length == 0)) || ((FP == null) || (FP.Length == 0)))))))
					{
						throw new EElBuiltInCryptoProviderError("Bad key material");
					}
					// The first SignEx call, with sizes 0, learns the R and S lengths. A zero
					// length means signing failed.
					RSize = 0;
					SSize = 0;
					SBECDSA.__Global.SignEx(Hash, D, A, B, X, Y, FN, FP, FieldType, FieldInt, Alg, ref R, ref RSize, ref S, ref SSize);
					if ((RSize == 0) || (SSize == 0))
					{
						throw new EElBuiltInCryptoProviderError("Signing failed");
					}
					// Buffers sized from the probe are passed to a second SignEx call, whose
					// boolean result is then checked.
					SBUtils.__Global.SetLength(ref R, RSize);
					SBUtils.__Global.SetLength(ref S, SSize);
					if (!SBECDSA.__Global.SignEx(Hash, D, A, B, X, Y, FN, FP, FieldType, FieldInt, Alg, ref R, ref RSize, ref S, ref SSize))
					{
						throw new EElBuiltInCryptoProviderError("Signing failed");
					}
					if (FPlainECDSA)
					{
						// A 32-byte R and a 32-byte S give a 64-byte signature, with R first.
						DSize = RSize + SSize;
						SBUtils.__Global.SetLength(ref PlainSignature, DSize);
						SBUtils.__Global.Move(R, 0, PlainSignature, 0, RSize);
						SBUtils.__Global.Move(S, 0, PlainSignature, RSize, SSize);
					}
					else
					{
						// Two passes: DSize 0 makes the first call report the encoded length, and
						// the second writes into a buffer of that size.
						DSize = 0;
						EncodeSignature(R, 0, RSize, S, 0, SSize, ref PlainSignature, 0, ref DSize);
						SBUtils.__Global.SetLength(ref PlainSignature, DSize);
						EncodeSignature(R, 0, RSize, S, 0, SSize, ref PlainSignature, 0, ref DSize);
					}
					if (DSize == 0)
					{
						throw new EElBuiltInCryptoProviderError("Signing failed");
					}
					WriteToOutput(PlainSignature, 0, DSize);
					// Set only after the signature is written, so a throw before this point leaves
					// the instance unfinished.
					FFinished = true;
				}
				if (!FOutputIsStream)
				{
					if (Buffer == null)
					{
						Size = ((FOutput != null) ? ((FOutput.Length))
						 : (0));
					}
					else
					{
						// Size must cover the whole output. For example, Size 64 with a 72-byte
						// output throws "Buffer too small".
						if (Size >= ((FOutput != null) ? FOutput.Length : 0))
						{
							Size = ((FOutput != null) ? ((FOutput.Length))
							 : (0));
							SBUtils.__Global.Move(FOutput, 0, Buffer, StartIndex, Size);
						}
						else
						{
							throw new EElBuiltInCryptoProviderError("Buffer too small");
						}
					}
				}
			}
			finally
			{
				// Temporaries are released in finally, so they are freed even when signing throws.
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseArray(ref PlainSignature);
				SBUtils.__Global.ReleaseBuffer(ref FN);
				SBUtils.__Global.ReleaseBuffer(ref D);
				SBUtils.__Global.ReleaseBuffer(ref A);
				SBUtils.__Global.ReleaseBuffer(ref B);
				SBUtils.__Global.ReleaseBuffer(ref FP);
				SBUtils.__Global.ReleaseBuffer(ref X);
				SBUtils.__Global.ReleaseBuffer(ref Y);
			}
		}
		
		/// <summary>
		/// Requires a public key, stores a copy of the signature in FSignature, and builds the hash
		/// object as SignInit does.
		/// </summary>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			byte[] S = null;
			if ((FKeyMaterial == null) || (!FKeyMaterial.IsPublic))
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			try
			{
				SBUtils.__Global.SetLength(ref FSpool, 0);
				SBUtils.__Global.SetLength(ref S, SigSize);
				SBUtils.__Global.Move(Signature, Index, S, 0, SigSize);
				int Sz;
				Sz = SigSize;
				SBUtils.__Global.SetLength(ref FSignature, Sz);
				SBUtils.__Global.Move(S, 0, FSignature, 0, Sz);
				if (!FInputIsHash)
				{
					FHashFunction = new TElBuiltInHashFunction(GetUsedHashFunction(), null, null);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref S);
			}
		}
		
		/// <summary>
		/// Mirrors SignUpdate: it appends to FSpool in hash-input mode and otherwise feeds the hash
		/// object.
		/// </summary>
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				int SpoolSize;
				SpoolSize = ((FSpool != null) ? ((FSpool.Length))
				 : (0));
				SBUtils.__Global.SetLength(ref FSpool, SpoolSize + Size);
				SBUtils.__Global.Move(Buffer, Index, FSpool, SpoolSize, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}
		
		/// <summary>
		/// Returns 0 for a valid signature and 1 otherwise. An empty or undecodable signature also
		/// gives 1, while missing key parameters throw.
		/// </summary>
		public override int VerifyFinal()
		{
			int Result;
			byte[] R = null;
			byte[] S = null;
			int RSize;
			int SSize;
			int Alg;
			int FieldType;
			int FieldInt;
			byte[] FN = null;
			byte[] Hash = null;
			byte[] FP = null;
			byte[] A = null;
			byte[] B = null;
			byte[] X = null;
			byte[] Y = null;
			byte[] QX = null;
			byte[] QY = null;
			if (!FKeyMaterial.IsPublic)
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			try
			{
				if (!FInputIsHash)
				{
					Hash = FHashFunction.Finish();
					object obj;
					obj = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref obj);
					FHashFunction = (TElBuiltInHashFunction)obj;
				}
				else
				{
					SBUtils.__Global.SetLength(ref Hash, ((FSpool != null) ? ((FSpool.Length))
					 : (0)));
					SBUtils.__Global.Move(FSpool, 0, Hash, 0, ((FSpool != null) ? FSpool.Length : 0));
					// The spool is emptied once copied, so the next verification starts from no
					// data.
					SBUtils.__Global.SetLength(ref FSpool, 0);
				}
				if (((FSignature != null) ? FSignature.Length : 0) <= 0)
				{
					Result = 1;
					return Result;
				}
				if (FPlainECDSA)
				{
					// Splits the signature in half. An odd length such as 65 gives a 32-byte R and
					// a 33-byte S.
					RSize = (((FSignature != null) ? FSignature.Length : 0)) / 2;
					SSize = ((FSignature != null) ? FSignature.Length : 0) - RSize;
					SBUtils.__Global.SetLength(ref R, RSize);
					SBUtils.__Global.SetLength(ref S, SSize);
					SBUtils.__Global.Move(FSignature, 0, R, 0, RSize);
					SBUtils.__Global.Move(FSignature, RSize, S, 0, SSize);
					Alg = 1;
				}
				else
				{
					// Decodes twice. The first call, with sizes 0, reports the lengths; the second
					// fills buffers of those sizes. Both values must be non-empty, and the arrays
					// are then trimmed to the decoded lengths.
					Alg = 0;
					RSize = 0;
					SSize = 0;
					DecodeSignature(FSignature, 0, ((FSignature != null) ? FSignature.Length : 0), ref R, 0, ref RSize, ref S, 0, ref SSize);
					if ((RSize <= 0) || (SSize <= 0))
					{
						Result = 1;
						return Result;
					}
					SBUtils.__Global.SetLength(ref R, RSize);
					SBUtils.__Global.SetLength(ref S, SSize);
					DecodeSignature(FSignature, 0, ((FSignature != null) ? FSignature.Length : 0), ref R, 0, ref RSize, ref S, 0, ref SSize);
					if ((RSize <= 0) || (SSize <= 0))
					{
						Result = 1;
						return Result;
					}
					SBUtils.__Global.SetLength(ref R, RSize);
					SBUtils.__Global.SetLength(ref S, SSize);
				}
				FN = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				FP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				X = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				Y = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				QX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				QY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				FieldInt = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
				FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 0);
				// Verification needs the public point QX, QY and the curve parameters; the private
				// value D is not read.
				if (((QX == null) || (QX.Length == 0)) || ((QY == null) || (QY.Length == 0)) || (((A == null) || (A.Length == 0)) || (((B == null) || (B.Length == 0)) || (((X == null) || (X.Length == 0)) || (((Y == null) || (Y.Length == 0)) || (((FN == null) || (FN.Length == 0)) || ((FP == null) || (FP.Length == 0))))))))
				{
					throw new EElBuiltInCryptoProviderError("Bad key material");
				}
				if (SBECDSA.__Global.VerifyEx(Hash, QX, QY, R, S, A, B, X, Y, FN, FP, FieldType, FieldInt, Alg))
				{
					Result = 0;
				}
				else
				{
					Result = 1;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseBuffer(ref FN);
				SBUtils.__Global.ReleaseBuffer(ref Hash);
				SBUtils.__Global.ReleaseBuffer(ref QX);
				SBUtils.__Global.ReleaseBuffer(ref QY);
				SBUtils.__Global.ReleaseBuffer(ref A);
				SBUtils.__Global.ReleaseBuffer(ref B);
				SBUtils.__Global.ReleaseBuffer(ref FP);
				SBUtils.__Global.ReleaseBuffer(ref X);
				SBUtils.__Global.ReleaseBuffer(ref Y);
			}
			return Result;
		}
		
		/// <summary>
		/// Encrypt and decrypt throw, and verify produces no output, so it returns 0. Signing
		/// requires a secret key, and its estimate comes from the byte length of the curve order N.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			long Result;
			bool bVal;
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt) || (Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt))
			{
				bVal = true;
			}
			else
			{
				bVal = false;
			}
			if (bVal)
			{
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			}
			if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify)
			{
				Result = 0;
				return Result;
			}
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoSign) && (!FKeyMaterial.IsSecret))
			{
				throw new EElBuiltInCryptoProviderError("Bad key material");
			}
			byte[] NBuf = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
			Result = ((NBuf != null) ? NBuf.Length : 0);
			if (Result > 0)
			{
				// For example, a 32-byte curve order gives 2*32+16 = 80. Zero or negative
				// values are returned unchanged.
				Result = (Result * 2) + 16;
			}
			return Result;
		}

		#region Properties Impl
		
		/// <summary>
		/// A value other than 32767 overrides the OID-based choice. It is read when SignInit or
		/// VerifyInit builds the hash object.
		/// </summary>
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}
		
		/// <summary>
		/// Read by both Final methods, so signer and verifier must use the same setting to agree on
		/// the signature layout.
		/// </summary>
		public bool PlainECDSA
		{
			get { return FPlainECDSA; }
			set { FPlainECDSA = value; }
		}
		
		#endregion

		#region MetaClass
		
		/// <summary>
		/// Returns the shared singleton that the constructors also use for their support checks.
		/// </summary>
		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInECDSAPublicKeyCrypto.MetaClass.fInstance;
		}
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class  MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			/// <summary>
			/// Built once by the static constructor and shared by every instance and static helper.
			/// </summary>
			internal static readonly TElBuiltInECDSAPublicKeyCrypto.MetaClass fInstance;
			
			public MetaClass()
			{
			}
			
			public static TElBuiltInECDSAPublicKeyCrypto.MetaClass Instance
			{
				get { return fInstance; }
			}
			
			public override Type ActualType
			{
				get { return typeof(TElBuiltInECDSAPublicKeyCrypto); }
			}
			
			static MetaClass()
			{
				fInstance = new TElBuiltInECDSAPublicKeyCrypto.MetaClass();
			}
			
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				// 29702 is the only integer id accepted.
				bool result = Alg == 29702;
				return result;
			}
			
			/// <summary>
			/// Accepts twelve OIDs, and each one has its own branch in GetUsedHashFunction.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				bool result;
				result = false;
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA1) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA224) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA256) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA384) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA512) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512) || 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160))
				{
					result = true;
				}
				return result;
			}
			
			protected internal override string GetName()
			{
				string result = "ECDSA";
				return result;
			}
			
			protected internal override string GetDescription()
			{
				string result = "Implements ECDSA signing functionality";
				return result;
			}
			
			/// <summary>
			/// Factory overloads call the matching constructors, so unsupported inputs throw the
			/// same errors.
			/// </summary>
			public override object @new(byte[] OID)
			{
				return new TElBuiltInECDSAPublicKeyCrypto(OID);
			}
			
			public override object @new(int Alg)
			{
				return new TElBuiltInECDSAPublicKeyCrypto(Alg);
			}
			
			public override object @new()
			{
				return new TElBuiltInECDSAPublicKeyCrypto();
			}
		}
		
		#endregion
	}
}
