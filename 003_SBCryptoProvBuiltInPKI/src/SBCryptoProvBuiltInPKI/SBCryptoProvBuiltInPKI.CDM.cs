/*
 * Provides RSA signing, verification, encryption and decryption for the built-in crypto provider.
 * It supports PKCS#1 v1.5, SSL3-type signing of a bare digest, PSS signatures and OAEP encryption.
 * A constructor picks the scheme and an OID, and these, together with the HashAlgorithm and
 * HashFuncOID overrides, decide which digest is used. Every operation runs as Init, Update, Final:
 * Update calls either feed a hash object or collect bytes in FSpool, and Final calls an SBRSA
 * routine once to learn the output size and again to fill it, then hands the result to
 * WriteToOutput. Salt size, MGF and trailer field come from the object when nonzero and otherwise
 * from key properties, and a nested MetaClass singleton acts as factory and support checker.
 */
using System;
using System.Runtime.InteropServices;
using SBRSA;
using SBASN1Tree;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBStrUtils.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
using static SBCryptoProvBuiltInPKI.__Global;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// Implements base rsa encrypting and signing
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBuiltInRSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// Algorithm OID chosen by a constructor or by SetCryptoType. For PKCS#1 it also selects
		/// the digest in GetUsedHashFunction. The OID constructor stores the caller's array
		/// reference directly.
		/// </summary>
		private Byte[] FOID;
		/// <summary>
		/// Capability flags, set from the scheme (PSS cannot encrypt, OAEP cannot sign). Every
		/// Init, Update and Final method except VerifyUpdate checks them first.
		/// </summary>
		private Boolean FSupportsEncryption;
		private Boolean FSupportsSigning;
		private TSBBuiltInRSAPublicKeyCryptoType FCryptoType;
		/// <summary>
		/// When true and the scheme is not SSL3, signing wraps the digest in a DigestInfo and
		/// verification expects to unwrap one.
		/// </summary>
		private Boolean FUseAlgorithmPrefix;
		/// <summary>
		/// Accumulation buffer. It holds the whole plaintext or ciphertext for encryption and
		/// decryption, or the precomputed digest when FInputIsHash is set; the Init methods
		/// truncate it to zero.
		/// </summary>
		private Byte[] FSpool;
		/// <summary>
		/// Hash object created by SignInit or VerifyInit when the input is raw data; SignFinal and
		/// VerifyFinal free it once the digest is taken.
		/// </summary>
		private SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// Value kept by VerifyInit: the digest unwrapped from a PKCS#1 signature, the whole
		/// recovered block for SSL3, or the raw signature bytes for PSS. VerifyFinal checks against
		/// it.
		/// </summary>
		private Byte[] FSignature;
		/// <summary>
		/// Explicit digest OID; when non-empty it takes precedence over any OID derived from the
		/// hash algorithm.
		/// </summary>
		private Byte[] FHashFuncOID;
		/// <summary>
		/// Explicit digest algorithm; SB_ALGORITHM_UNKNOWN means the digest is derived from the OID
		/// or from key properties.
		/// </summary>
		private Int32 FHashAlgorithm;
		/// <summary>
		/// A zero in this field, FSaltSize or FTrailerField means the value is read from the key
		/// properties during SignFinal or VerifyFinal.
		/// </summary>
		private Int32 FMGFAlgorithm;
		private Int32 FSaltSize;
		private Int32 FTrailerField;

		/// <summary>
		/// Default salt-size property buffers passed to GetKeyProp when the key has no salt-size
		/// property, for signing and for verification respectively.
		/// </summary>
		private static readonly byte[] DefaultSignSaltSize = { 0x00, 0x00, 0x00, 0x14 };
		private static readonly byte[] DefaultVerifySaltSize = { 0x00, 0x00, 0x00, 0x14 };

        /// <summary>
        /// Chooses the digest code used by SignInit and, through GetUsedHashFunctionOID, by
        /// verification. An explicit FHashAlgorithm wins. Otherwise a PKCS#1 OID maps to its
        /// digest, with plain rsaEncryption giving SHA-1, while PSS uses the key's hash-algorithm
        /// property, or SHA-1 when no key is set. Example: an object built from
        /// SB_OID_SHA256_RSAENCRYPTION with HashAlgorithm unset yields SB_ALGORITHM_DGST_SHA256.
        /// </summary>
        private Int32 GetUsedHashFunction()
        {
            Int32 result = 0;
            if (FHashAlgorithm != SB_ALGORITHM_UNKNOWN)
                result = FHashAlgorithm;
            else
            {
                if ((FCryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS))
                {
                    // An OID matching none of these gives SB_ALGORITHM_UNKNOWN, which SignInit
                    // passes unchanged to the hash constructor.
                    if (CompareContent(FOID, SB_OID_RSAENCRYPTION))
                        result = SB_ALGORITHM_DGST_SHA1;
                    else if (CompareContent(FOID, SB_OID_MD2_RSAENCRYPTION))
                        result = SB_ALGORITHM_DGST_MD2;
                    else if (CompareContent(FOID, SB_OID_MD5_RSAENCRYPTION))
                        result = SB_ALGORITHM_DGST_MD5;
                    else if (CompareContent(FOID, SB_OID_SHA1_RSAENCRYPTION) || CompareContent(FOID, SB_OID_SHA1_RSAENCRYPTION2))
                        result = SB_ALGORITHM_DGST_SHA1;
                    else if (CompareContent(FOID, SB_OID_SHA224_RSAENCRYPTION))
                        result = SB_ALGORITHM_DGST_SHA224;
                    else if (CompareContent(FOID, SB_OID_SHA256_RSAENCRYPTION))
                        result = SB_ALGORITHM_DGST_SHA256;
                    else if (CompareContent(FOID, SB_OID_SHA384_RSAENCRYPTION))
                        result = SB_ALGORITHM_DGST_SHA384;
                    else if (CompareContent(FOID, SB_OID_SHA512_RSAENCRYPTION))
                        result = SB_ALGORITHM_DGST_SHA512;
                    else
                        result = SB_ALGORITHM_UNKNOWN;
                }
                else
                {
                    // Under the PSS type only the PSS or OAEP OID is recognised; any other OID
                    // yields SB_ALGORITHM_UNKNOWN.
                    if (CompareContent(FOID, SB_OID_RSAPSS) || 
                        CompareContent(FOID, SB_OID_RSAOAEP))
                    {
                        // A key without a hash-algorithm property supplies an empty OID to
                        // GetHashAlgorithmByOID.
                        if (FKeyMaterial != null)
                            result = GetHashAlgorithmByOID(FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_HASH_ALGORITHM, EmptyBuffer()));
                        else
                            result = SB_ALGORITHM_DGST_SHA1;
                    }
                    else
                        result = SB_ALGORITHM_UNKNOWN;
                }
            }
            return result;
        }

		/// <summary>
		/// Returns a copy of the explicit HashFuncOID when one is set, so the caller owns the
		/// returned array; otherwise returns the OID for GetUsedHashFunction's result.
		/// </summary>
		private Byte[] GetUsedHashFunctionOID()
		{
			Byte[] result = null;
			if ((FHashFuncOID != null ? FHashFuncOID.Length : 0) > 0)
				result = SBUtils.__Global.CloneBuffer(FHashFuncOID);
			else
				result = GetOIDByHashAlgorithm(this.GetUsedHashFunction());
			return result;
		}

		private void SetHashFuncOID(Byte[] V)
		{
			FHashFuncOID = SBUtils.__Global.CloneBuffer(V);
		}

		/// <summary>
		/// Builds a DER DigestInfo around Hash, from the inside out: SEQUENCE { SEQUENCE { OID,
		/// NULL }, OCTET STRING hash }. Each length is written as a single byte (the DER short
		/// form), so every part must stay under 128 bytes. Example with a 9-byte SHA-256 OID and a
		/// 32-byte hash: 11 bytes for the OID, 13 with NULL, 15 once wrapped, 49 after the octet
		/// string, 51 with the outer header.
		/// </summary>
		private Byte[] AddAlgorithmPrefix(Byte[] Hash)
		{
            Byte[] result;
            Byte[] oid = GetUsedHashFunctionOID();
            // OID element: tag 0x06, one length byte, then the OID content.
            result = (Byte[])(BytesOfString('\u0006' + new string((char)(oid != null ? oid.Length : 0), 1)) + (TBufferTypeConst)oid);
			// Appends the NULL parameters, 0x05 0x00.
			result = (Byte[])((TBufferTypeConst)result + BytesOfString('\u0005' + ((char)0x00).ToString()));
			// Wraps OID and NULL in the AlgorithmIdentifier SEQUENCE; the character '0' is tag
			// 0x30.
			result = (Byte[])(BytesOfString('0' + new string((char)(result != null ? result.Length : 0), 1)) + (TBufferTypeConst)result);
            // Appends the digest as an OCTET STRING, tag 0x04.
            result = (Byte[])((TBufferTypeConst)result + BytesOfString('\u0004' + new string((char)(Hash != null ? Hash.Length : 0), 1)) + Hash);
            // Outer DigestInfo SEQUENCE, whose length covers everything built so far.
            result = (Byte[])(BytesOfString('0' + new string((char)(result != null ? result.Length : 0), 1)) + (TBufferTypeConst)result);
			return result;
		}

		/// <summary>
		/// Reverses AddAlgorithmPrefix. Value must parse as exactly one SEQUENCE holding an
		/// AlgorithmIdentifier SEQUENCE and an OCTET STRING. The octet string content, the digest,
		/// is returned; the OID content goes to HashAlg and the serialized parameters field, if
		/// any, to HashPar.
		/// </summary>
		private Byte[] RemoveAlgorithmPrefix(Byte[] Value, ref Byte[] HashAlg, ref Byte[] HashPar)
		{
			Boolean ok = false;
			TElASN1ConstrainedTag atag = new TElASN1ConstrainedTag();
			try
			{
				if (atag.LoadFromBuffer(Value, 0, Value != null ? Value.Length : 0))
				{
					if ((atag.Count == 1) && (atag.GetField(0).CheckType(0x30, true)))
					{
						TElASN1ConstrainedTag DigestInfo = (TElASN1ConstrainedTag)(atag.GetField(0) as TElASN1ConstrainedTag);
						if ((DigestInfo.Count == 2) && (DigestInfo.GetField(0).CheckType(0x30, true)) && (DigestInfo.GetField(1).CheckType(0x04, false)))
						{
							Value = ((TElASN1SimpleTag)(DigestInfo.GetField(1) as TElASN1SimpleTag)).Content;
							DigestInfo = (TElASN1ConstrainedTag)(DigestInfo.GetField(0) as TElASN1ConstrainedTag);
							
							// The AlgorithmIdentifier may hold the OID alone or the OID plus one
							// parameters field; without parameters HashPar is set to zero length.
							if ((DigestInfo.Count <= 2) && (DigestInfo.GetField(0).CheckType(0x06, false)))
							{
								HashAlg = ((TElASN1SimpleTag)(DigestInfo.GetField(0) as TElASN1SimpleTag)).Content;
								if (((TElASN1ConstrainedTag)DigestInfo).Count == 2)
								{
									Int32 pos = 0;
									DigestInfo.GetField(1).SaveToBuffer(ref HashPar, ref pos);
									SBUtils.__Global.SetLength(ref HashPar, pos);
									DigestInfo.GetField(1).SaveToBuffer(ref HashPar, ref pos);
									SBUtils.__Global.SetLength(ref HashPar, pos);
								}
								else
									SBUtils.__Global.SetLength(ref HashPar, 0);
								ok = true;
							}
						}
					}
				}
			}
				finally
			{
				// The parse tree is freed on every path, before the failure check below raises its
				// error.
				Object tmpObject = atag;
				FreeAndNil(ref tmpObject);
				atag = (TElASN1ConstrainedTag)tmpObject;
			}
			// ok is set only on the fully matched path, so any other shape or a failed parse
			// throws "Bad signature formatting".
			if (!ok)
				throw new EElBuiltInCryptoProviderError("Bad signature formatting");
			return Value;
		}

		/// <summary>
		/// Returns the key's anti-timing parameters only when all four hold: the provider is the
		/// built-in one, the key is a TElBuiltInRSACryptoKey, the provider options enable
		/// UseTimingAttackProtection, and the parameters are initialized. Otherwise it returns
		/// null. The private-key calls in SignFinal and DecryptFinal use this, while the public-key
		/// steps in VerifyInit pass null directly.
		/// </summary>
		private TElRSAAntiTimingParams GetAntiTimingParams(SBCryptoProv.TElCustomCryptoKey KM)
		{
			TElRSAAntiTimingParams result = null;
			if ((KM.CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) && (KM is TElBuiltInRSACryptoKey) &&
				((KM.CryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UseTimingAttackProtection &&
				(KM as TElBuiltInRSACryptoKey).FAntiTimingParams.Initialized)
				result = (KM as TElBuiltInRSACryptoKey).FAntiTimingParams;
			else
				result = null;
			return result;
		}

        /// <summary>
        /// Reports the flag last set by Reset, a constructor or SetCryptoType.
        /// </summary>
        protected override Boolean GetSupportsEncryption()
        {
            Boolean result = FSupportsEncryption;
            return result;
        }

        protected override Boolean GetSupportsSigning()
        {
            Boolean result = FSupportsSigning;
            return result;
        }

		/// <summary>
		/// Stores the key by reference; every later Init and Final reads its properties and secret
		/// at call time. A key whose Algorithm is not 29697 is rejected.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if (Material.Algorithm != 29697)
				throw new EElBuiltInCryptoProviderError("Bad key material");
			FKeyMaterial = Material;
		}

		/// <summary>
		/// Re-enables both capabilities and then turns off the one the scheme lacks. It also
		/// replaces FOID with the scheme's generic OID; PKCS#1 and SSL3 both get rsaEncryption.
		/// Example: an object made from SB_OID_SHA256_RSAENCRYPTION and then set to rsapktPKCS1
		/// gets SB_OID_RSAENCRYPTION, so GetUsedHashFunction returns SHA-1 unless HashAlgorithm is
		/// set.
		/// </summary>
		protected void SetCryptoType(TSBBuiltInRSAPublicKeyCryptoType Value)
		{
			FCryptoType = Value;
			FSupportsEncryption = true;
			FSupportsSigning = true;
			if (Value == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
			{
				FSupportsEncryption = false;
				FOID = (byte[])SB_OID_RSAPSS;
			}
			else
				if (Value == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
			{
				FSupportsSigning = false;
				FOID = (byte[])SB_OID_RSAOAEP;
			}
			else
				FOID = (byte[])SB_OID_RSAENCRYPTION;
		}

		/// <summary>
		/// Static forwarders to the MetaClass singleton, so support and naming queries need no
		/// instance.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(Int32 Alg)
		{
			return TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
		{
			return TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance.GetName();
		}

		protected internal static string GetDescription()
		{
			return TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance.GetDescription();
		}

        protected override void WriteToOutput(Byte[] Buffer, Int32 Index, Int32 Size)
        {
            base.WriteToOutput(Buffer, Index, Size);
        }

        /// <summary>
        /// Restores the defaults: both capabilities on, raw-data input, DigestInfo prefix on,
        /// PKCS#1 scheme. Salt size, MGF and trailer field go to zero so they come from the key.
        /// FHashAlgorithm and FOID are left alone here; the constructors set them after calling
        /// Reset.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            FSupportsEncryption = true;
            FSupportsSigning = true;
            FInputIsHash = false;
            FUseAlgorithmPrefix = true;
            FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
            FSaltSize = 0;
            FHashFuncOID = EmptyBuffer();
            FMGFAlgorithm = 0;
            FTrailerField = 0;
        }
        /// <summary>
        /// Always true, so in SignFinal the prefix depends only on UseAlgorithmPrefix and on the
        /// scheme not being SSL3.
        /// </summary>
        protected bool AlgorithmPrefixNeeded()
        {
            return true;
        }

		/// <summary>
		/// Accepts the PKCS#1 OIDs (including SB_OID_SHA1_RSA), the PSS OID and the OAEP OID, and
		/// sets scheme and capabilities to match. Any other OID throws with the OID in text form.
		/// The array is kept by reference, not copied.
		/// </summary>
		public TElBuiltInRSAPublicKeyCrypto(Byte[] OID)
			: base()
		{
			Reset();
			FHashAlgorithm = SB_ALGORITHM_UNKNOWN;
			FOID = OID;
            if (CompareContent(OID,
                SB_OID_RSAENCRYPTION) ||
                    CompareContent(OID,
                        SB_OID_SHA1_RSAENCRYPTION) ||
                    CompareContent(OID,
                        SB_OID_SHA1_RSAENCRYPTION2) ||
                    CompareContent(OID,
                        SB_OID_MD2_RSAENCRYPTION) ||
                    CompareContent(OID,
                        SB_OID_MD5_RSAENCRYPTION) ||
                    CompareContent(OID,
                        SB_OID_SHA1_RSA) ||
                    CompareContent(OID,
                        SB_OID_SHA224_RSAENCRYPTION) ||
                    CompareContent(OID,
                        SB_OID_SHA256_RSAENCRYPTION) ||
                    CompareContent(OID,
                        SB_OID_SHA384_RSAENCRYPTION) ||
                    CompareContent(OID,
                        SB_OID_SHA512_RSAENCRYPTION))

            {
                FSupportsSigning = true;
                FSupportsEncryption = true;
                FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
            }
            else if (CompareContent(OID,
                    SB_OID_RSAPSS))
            {
                FSupportsSigning = true;
                FSupportsEncryption = false;
                FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
            }
            else if (CompareContent(OID,
                    SB_OID_RSAOAEP))
            {
                FSupportsSigning = false;
                FSupportsEncryption = true;
                FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
            }
            else
                throw new EElBuiltInCryptoProviderError("Unsupported algorithm (" + OIDToStr(OID) + ")");
        }

		/// <summary>
		/// Maps numeric codes. Codes 0 to 3 and 7 to 10 select PKCS#1, with the OID looked up first
		/// as a public-key algorithm and then as a signature algorithm. Code 11 selects PSS and 12
		/// selects OAEP. Any other code, or a code whose lookups give an empty OID, leaves FOID
		/// empty and throws.
		/// </summary>
		public TElBuiltInRSAPublicKeyCrypto(Int32 Alg)
			: base()
		{
			Reset();
			FHashAlgorithm = SB_ALGORITHM_UNKNOWN;
			FOID = EmptyBuffer();
			if ((Alg == 0) ||
				(Alg == 3) ||
				(Alg == 7) ||
				(Alg == 8) ||
				(Alg == 9) ||
				(Alg == 10) ||
				(Alg == 2) ||
				(Alg == 1)
				)
			{
				FSupportsSigning = true;
				FSupportsEncryption = true;
				FOID = GetOIDByPKAlgorithm(Alg);
				if ((FOID != null ? FOID.Length : 0) == 0)
					FOID = GetOIDBySigAlgorithm(Alg);
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
			}
			else
				if (Alg == 11)
			{
				FSupportsSigning = true;
				FSupportsEncryption = false;
				FOID = (byte[])SB_OID_RSAPSS;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
			}
			else
				if (Alg == 12)
			{
				FSupportsSigning = false;
				FSupportsEncryption = true;
				FOID = (byte[])SB_OID_RSAOAEP;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
			}
            if (CompareContent(FOID, SBUtils.__Global.EmptyBuffer()))
                throw new EElBuiltInCryptoProviderError("Unsupported algorithm (" + Alg + ")");
		}

		/// <summary>
		/// Defaults to plain rsaEncryption, so signing uses SHA-1 unless HashAlgorithm is set; both
		/// assignments repeat values Reset already set.
		/// </summary>
		public TElBuiltInRSAPublicKeyCrypto()
			: this((byte[])SB_OID_RSAENCRYPTION)
		{
			FHashFuncOID = EmptyBuffer();
			FSaltSize = 0;
		}

		/// <summary>
		/// Releases the owned buffers, and the hash object if no Final freed it, before the base
		/// destructor runs.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref FOID);
			ReleaseArray(ref FSpool);
			ReleaseArray(ref FSignature);
			ReleaseArray(ref FHashFuncOID);
			if (FHashFunction != null)
			{
				Object tmpObject = FHashFunction;
				FreeAndNil(ref tmpObject);
				FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)tmpObject;
			}
			base.Destroy();
		}

		/// <summary>
		/// Requires a scheme that can sign and a key with a secret part. FInputIsHash must be set
		/// before this call, because it decides whether a hash object is created here from
		/// GetUsedHashFunction; SignUpdate and SignFinal rely on that choice.
		/// </summary>
		public override void SignInit(Boolean Detached)
		{
			if (!FSupportsSigning)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			if (!FKeyMaterial.IsSecret)
				throw new EElBuiltInCryptoProviderError("Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (!FInputIsHash)
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(this.GetUsedHashFunction(), (TElCPParameters)null, (TElCustomCryptoKey)null);
		}

		/// <summary>
		/// In hash-input mode the chunks are concatenated, so a precomputed digest may arrive in
		/// pieces; otherwise each chunk is hashed and nothing is stored.
		/// </summary>
		public override void SignUpdate(Byte[] Buffer, Int32 Index, Int32 Size)
		{
			if (!FSupportsSigning)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			if (FInputIsHash)
			{
				int L = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, L + Size);
				SBUtils.__Global.Move(Buffer, Index, FSpool, L, Size);
			}
			else
				FHashFunction.Update(Buffer, Index, Size);
		}

		/// <summary>
		/// Computes the signature only on the first call, writes it via WriteToOutput and sets
		/// FFinished; later calls just copy FOutput. With buffer output, a null Buffer only reports
		/// the required Size, and a Buffer smaller than Size requires throws, so callers ask for
		/// the size first and then call again. The finally block releases temporaries, including
		/// the exported secret key.
		/// </summary>
		public override void SignFinal(ref Byte[] Buffer, Int32 StartIndex, ref Int32 Size)
		{
            TElBuiltInRSAPublicKeyCrypto RSACrypto = this;
			Byte[] Hash = null;
			Int32 SigOutLen;
			byte[] SigOut = null;
			Byte[] KeyFormat = null;
			Int32 HashAlgorithm, SaltSize;
			Int32 TrailerField;
			Int32 MGFAlgorithm;
			Byte[] TmpBuffer = null;
			Int32 TmpBufferLength;

			if (!FSupportsSigning)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			try
			{
				if (!FFinished)
				{
					if (FInputIsHash)
					{
						SBUtils.__Global.SetLength(ref Hash, (FSpool != null ? FSpool.Length : 0));
						SBUtils.__Global.Move(FSpool, 0, Hash, 0, (Hash != null ? Hash.Length : 0));
					}
					else
					{
						// The hash object is freed as soon as its digest is taken; repeat calls
						// skip this block because FFinished is set.
						Hash = FHashFunction.Finish();
						Object tmpObject = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)tmpObject;
					}
					TmpBufferLength = 0;
					// The first export is made with a zero length to obtain the size; the buffer
					// is then resized and the export repeated to fill it.
					this.FKeyMaterial.ExportSecret(ref TmpBuffer, 0, ref TmpBufferLength, null);
					SBUtils.__Global.SetLength(ref TmpBuffer, TmpBufferLength);
					this.FKeyMaterial.ExportSecret(ref TmpBuffer, 0, ref TmpBufferLength, null);

					if (RSACrypto.CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
					{
						// PSS accepts keys marked either PKCS#1 or PSS; a key without a format
						// property counts as PKCS#1 through the default.
						KeyFormat = this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT, (byte[]) SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
						if ((!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1)) && (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PSS)))
							throw new EElBuiltInCryptoProviderError("Invalid key material type");

						SigOutLen = 0;

						if (TmpBufferLength > 0)
						{
							// Object settings win over key properties: HashAlgorithm, SaltSize,
							// TrailerField and MGFAlgorithm are each read from the key only when
							// left at their unset value.
							if (FHashAlgorithm == SB_ALGORITHM_UNKNOWN)
								HashAlgorithm = GetHashAlgorithmByOID(this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyBuffer()));
							else
								HashAlgorithm = FHashAlgorithm;

							if (FSaltSize == 0)
							{
								SaltSize = GetIntegerPropFromBuffer(this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_SALT_SIZE, DefaultSignSaltSize), 0);
							}
							else
								SaltSize = FSaltSize;


							if (FTrailerField == 0)
							{
								// No default is supplied here, so a key lacking the trailer-field
								// property passes a null buffer to GetIntegerPropFromBuffer;
								// VerifyFinal instead substitutes 1.
								TrailerField = GetIntegerPropFromBuffer(this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_TRAILER_FIELD, null), 0);
							}
							else
								TrailerField = FTrailerField;

							if (FMGFAlgorithm == 0)
							{
								MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyBuffer()), false);
							}
							else
								MGFAlgorithm = FMGFAlgorithm;
							
							// Only trailer field 1 with MGF 513 is accepted; both resolved values
							// appear in the error text.
							if ((TrailerField != 1) || (MGFAlgorithm != 513))
								throw new EElBuiltInCryptoProviderError("Unsupported property value (" + TrailerField + "/" + MGFAlgorithm + ")");

							// The first call only sizes SigOut through SigOutLen and its result is
							// ignored; the second call's result decides success.
							SBRSA.__Global.SignPSS(Hash, 0, (Hash != null ? Hash.Length : 0), HashAlgorithm, SaltSize, TmpBuffer, 0, TmpBufferLength, ref SigOut, 0, ref SigOutLen,
								RSACrypto.GetAntiTimingParams(this.FKeyMaterial));

							SBUtils.__Global.SetLength(ref SigOut, SigOutLen);
                            if (!SBRSA.__Global.SignPSS(Hash, 0, (Hash != null ? Hash.Length : 0), HashAlgorithm, SaltSize, TmpBuffer, 0, TmpBufferLength, ref SigOut, 0, ref SigOutLen,
                                RSACrypto.GetAntiTimingParams(this.FKeyMaterial)))
                                throw new EElBuiltInCryptoProviderError("Signing failed");

						}
						else
							throw new EElBuiltInCryptoProviderError("Secret key not found");
					}
					else
					{
						KeyFormat = this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT, (byte[]) SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
						if (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
							throw new EElBuiltInCryptoProviderError("Invalid key material type");
						// SSL3 signs the bare digest; PKCS#1 prepends the DigestInfo unless
						// UseAlgorithmPrefix is off.
						if (RSACrypto.CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
						{
							if (FUseAlgorithmPrefix && RSACrypto.AlgorithmPrefixNeeded())
								Hash = RSACrypto.AddAlgorithmPrefix(Hash);
						}
						SigOutLen = 0;
						if (TmpBufferLength > 0)
						{
							// Same two-call pattern as the PSS branch: size first, then the real
							// signature.
							SBRSA.__Global.Sign(Hash, TmpBuffer, ref SigOut, ref SigOutLen, RSACrypto.GetAntiTimingParams(this.FKeyMaterial));

							SBUtils.__Global.SetLength(ref SigOut, SigOutLen);
                            if (!SBRSA.__Global.Sign(Hash, TmpBuffer, ref SigOut, ref SigOutLen,
                                RSACrypto.GetAntiTimingParams(this.FKeyMaterial)))
                                throw new EElBuiltInCryptoProviderError("Signing failed");
						}
						else
							throw new EElBuiltInCryptoProviderError("Secret key not found");
					}

					WriteToOutput(SigOut, 0, SigOutLen);
					FFinished = true;
				}
				// Stream output is complete after WriteToOutput; buffer output treats Size as
				// in-out, capacity in and length out.
				if (!FOutputIsStream)
				{
					if (Buffer == null)
						Size = (FOutput != null ? FOutput.Length : 0);
					else
					{
						// Example: a 256-byte signature with Size 300 copies 256 bytes and sets
						// Size to 256, while Size 255 throws "Buffer too small".
						if (Size >= (FOutput != null ? FOutput.Length : 0))
						{
							Size = (FOutput != null ? FOutput.Length : 0);
							SBUtils.__Global.Move(FOutput, 0, Buffer, StartIndex, Size);
						}
						else
							throw new EElBuiltInCryptoProviderError("Buffer too small");
					}
				}
			}
				finally
			{
				SBUtils.__Global.ReleaseBuffer(ref Hash);
				SBUtils.__Global.ReleaseArray(ref SigOut);
				SBUtils.__Global.ReleaseBuffer(ref KeyFormat);
				SBUtils.__Global.ReleaseArray(ref TmpBuffer);
			}
		}

		/// <summary>
		/// Encryption uses only the public part, so unlike DecryptInit no secret check is made.
		/// </summary>
		public override void EncryptInit()
		{
			if (!FSupportsEncryption)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
            SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// The plaintext is collected whole and encrypted as one RSA block in EncryptFinal.
		/// </summary>
		public override void EncryptUpdate(Byte[] Buffer, Int32 Index, Int32 Size)
		{
			if (!FSupportsEncryption)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			int L = FSpool != null ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, L + Size);
			SBUtils.__Global.Move(Buffer, Index, FSpool, L, Size);
		}

		/// <summary>
		/// Encrypts the collected FSpool with the key's modulus and exponent. OAEP also uses the
		/// key's label and hash-algorithm properties; every other scheme uses PKCS#1 Encrypt. Each
		/// SBRSA routine is called once for the size and once for the result, and only the second
		/// call's failure is reported.
		/// </summary>
		public override void EncryptFinal()
		{
			Int32 OutLength;
			Byte[] TmpBuffer = null;
			Byte[] Input = null;
			Byte[] M = null, E = null;
			Int32 HashAlgorithm;
			Byte[] Label = null;
			Byte[] KeyFormat = null;

			if (!FSupportsEncryption)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");

			try 
			{
                SBUtils.__Global.SetLength(ref Input, 0);
				if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
				{

					KeyFormat = this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT, (byte[]) SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
					if ((!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1)) && (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_OAEP)))
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					OutLength = 0;
                    // Input and Label refer to the same label array; a key without a label
                    // property gives an empty label.
                    Input = this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_STRLABEL, EmptyBuffer());
                    Label = Input;
					HashAlgorithm = GetHashAlgorithmByOID(this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyBuffer()));
					M = this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_RSA_M, EmptyBuffer());
					E = this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_RSA_E, EmptyBuffer());
					SBRSA.__Global.EncryptOAEP(FSpool, 0, (FSpool != null ? FSpool.Length : 0), M, 0, (M != null ? M.Length : 0),
						E, 0, (E != null ? E.Length : 0), Label, 0, (Label != null ? Label.Length : 0), HashAlgorithm, TmpBuffer, 0, ref OutLength);
					SBUtils.__Global.SetLength(ref TmpBuffer, OutLength);
                    if (!SBRSA.__Global.EncryptOAEP(FSpool, 0, (FSpool != null ? FSpool.Length : 0), M, 0, (M != null ? M.Length : 0),
                        E, 0, (E != null ? E.Length : 0), Label, 0, (Label != null ? Label.Length : 0), HashAlgorithm, TmpBuffer, 0, ref OutLength))
                        throw new EElBuiltInCryptoProviderError("Encryption failed");
					WriteToOutput(TmpBuffer, 0, OutLength);
				}
				else
				{
					KeyFormat = this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT, (byte[]) SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
					if (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					M = this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_RSA_M, EmptyBuffer());
					E = this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_RSA_E, EmptyBuffer());
					OutLength = 0;
                    SBRSA.__Global.Encrypt(FSpool, M, E, ref TmpBuffer, ref OutLength);
					SBUtils.__Global.SetLength(ref TmpBuffer, OutLength);
                    if (!SBRSA.__Global.Encrypt(FSpool, M, E, ref TmpBuffer, ref OutLength))
                        throw new EElBuiltInCryptoProviderError("Encryption failed");
					WriteToOutput(TmpBuffer, 0, OutLength);
				}
			}
				finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuffer);
				SBUtils.__Global.ReleaseArray(ref Label);
				SBUtils.__Global.ReleaseBuffer(ref KeyFormat);
				SBUtils.__Global.ReleaseArray(ref Input);
				SBUtils.__Global.ReleaseBuffer(ref M);
				SBUtils.__Global.ReleaseBuffer(ref E);
			}
		}

		/// <summary>
		/// Requires a scheme that can decrypt and a key with a secret part, and clears the
		/// ciphertext buffer.
		/// </summary>
		public override void DecryptInit()
		{
			if (!FSupportsEncryption)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			if (!FKeyMaterial.IsSecret)
				throw new EElBuiltInCryptoProviderError("Bad key material");
            SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void DecryptUpdate(Byte[] Buffer, Int32 Index, Int32 Size)
		{
			if (!FSupportsEncryption)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			int L = FSpool != null ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, L + Size);
			SBUtils.__Global.Move(Buffer, Index, FSpool, L, Size);
		}

		/// <summary>
		/// Decrypts the collected ciphertext with the exported private key; a zero-length export
		/// throws "Secret key not found". OAEP reads the label with a null default, so a key
		/// without a label passes a null label of length 0. Both branches pass anti-timing
		/// parameters when GetAntiTimingParams allows.
		/// </summary>
		public override void DecryptFinal()
		{
            TElBuiltInRSAPublicKeyCrypto RSACrypto = this;
            Int32 OutLength;
			Byte[] Output = null, Input = null;
			Int32 SLen;
			Byte[] PKValue = null;
			Byte[] KeyFormat = null;
			Int32 HashAlgorithm;
			Byte[] Label = null;
			Byte[] StrLabel = null;
			Int32 RC;

			if (!FSupportsEncryption)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			try
			{
                // Works on a copy of FSpool; the spool itself is not modified.
                SBUtils.__Global.SetLength(ref Input, (FSpool != null ? FSpool.Length : 0));
				SBUtils.__Global.Move(FSpool, 0, Input, 0, (FSpool != null ? FSpool.Length : 0));
				SLen = FSpool != null ? FSpool.Length : 0;
				RC = 0;
				// Same size-then-fill export as in SignFinal; RC ends as the secret's length.
				FKeyMaterial.ExportSecret(ref PKValue, 0, ref RC, null);
				SBUtils.__Global.SetLength(ref PKValue, RC);
				FKeyMaterial.ExportSecret(ref PKValue, 0, ref RC, null);
				if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
				{
					KeyFormat = FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT, (byte[]) SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
					if ((!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1)) && (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_OAEP)))
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					OutLength = 0;
                    StrLabel = FKeyMaterial.GetKeyProp(
                        (byte[])SB_KEYPROP_STRLABEL, null);
                    Label = StrLabel;

					if (RC > 0)
					{
						HashAlgorithm = GetHashAlgorithmByOID(this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyBuffer()));
						SBRSA.__Global.DecryptOAEP(Input, 0, SLen, PKValue, 0, RC, Label, 0, (Label != null ? Label.Length : 0), 
							HashAlgorithm, ref Output, 0, ref OutLength, 
							RSACrypto.GetAntiTimingParams(this.FKeyMaterial));

						SBUtils.__Global.SetLength(ref Output, OutLength);
                        if (!SBRSA.__Global.DecryptOAEP(Input, 0, SLen, PKValue, 0, RC, Label, 0, (Label != null ? Label.Length : 0),
                            HashAlgorithm, ref Output, 0, ref OutLength,
                            RSACrypto.GetAntiTimingParams(this.FKeyMaterial)))
                            throw new EElBuiltInCryptoProviderError("Decryption failed");
					}
					else
						throw new EElBuiltInCryptoProviderError("Secret key not found");
					WriteToOutput(Output, 0, OutLength);
				}
				else
				{
					KeyFormat = this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT, (byte[]) SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
					if (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					OutLength = 0;
					if (RC > 0)
					{
						SBRSA.__Global.Decrypt(Input, PKValue, ref Output, ref OutLength, 
							RSACrypto.GetAntiTimingParams(this.FKeyMaterial));
						SBUtils.__Global.SetLength(ref Output, OutLength);
                        if (!SBRSA.__Global.Decrypt(Input, PKValue, ref Output, ref OutLength,
                            RSACrypto.GetAntiTimingParams(this.FKeyMaterial)))
                            throw new EElBuiltInCryptoProviderError("Decryption failed");
					}
					else
						throw new EElBuiltInCryptoProviderError("Secret key not found");

					WriteToOutput(Output, 0, OutLength);
				}
			}
				finally
			{
				SBUtils.__Global.ReleaseArray(ref Output);
				SBUtils.__Global.ReleaseArray(ref Input);
				SBUtils.__Global.ReleaseArray(ref Label);
				SBUtils.__Global.ReleaseBuffer(ref KeyFormat);
				SBUtils.__Global.ReleaseBuffer(ref StrLabel);
				SBUtils.__Global.ReleaseArray(ref PKValue);
			}
		}

		/// <summary>
		/// Does the RSA work of verification before any data arrives. For PKCS#1 and SSL3 it
		/// applies the public key to the signature and keeps the recovered value in FSignature; for
		/// PSS it keeps the raw signature. It then creates the hash object for VerifyUpdate unless
		/// FInputIsHash is set. A failed public-key step clears FSignature and throws
		/// EElCryptoProviderInvalidSignatureError instead of returning a status.
		/// </summary>
		public override void VerifyInit(Boolean Detached, Byte[] Signature, Int32 Index, Int32 SigSize)
		{
			TElBuiltInRSAPublicKeyCrypto RSACrypto = this;

            Int32 LenA;
            Byte[] OutVal = null, TmpBuffer = null, HashAlg = null, HashPar = null,
                KeyFormat= null, MValue = null, EValue= null, DecryptedValue = null;
			if (!FSupportsSigning)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			if (!FKeyMaterial.IsPublic)
				throw new EElBuiltInCryptoProviderError("Bad key material");
			try
			{
				SBUtils.__Global.SetLength(ref TmpBuffer, SigSize);
				SBUtils.__Global.Move(Signature, Index, TmpBuffer, 0, SigSize);
				SBUtils.__Global.SetLength(ref FSpool, 0);
				KeyFormat = FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT, (byte[]) SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
				if ((RSACrypto.CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3) || (RSACrypto.CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1))
				{
					if (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					Int32 HashAlgorithm;
					SBUtils.__Global.SetLength(ref OutVal, SigSize);
					SBUtils.__Global.Move(TmpBuffer, 0, OutVal, 0, SigSize);
					LenA = 0;
					MValue = FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyBuffer());
					EValue = FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyBuffer());
					
                    // Public-key RSA through Decrypt with M and E. The first call sizes
                    // DecryptedValue; the second recovers the block content, and its result
                    // decides validity.
                    SBRSA.__Global.Decrypt(OutVal, MValue, EValue, ref DecryptedValue, ref LenA, (TElRSAAntiTimingParams)null);
					SBUtils.__Global.SetLength(ref DecryptedValue, LenA);
					if (SBRSA.__Global.Decrypt(OutVal, MValue, EValue, ref DecryptedValue, ref LenA, (TElRSAAntiTimingParams)null))
					{
						SBUtils.__Global.SetLength(ref DecryptedValue, LenA);
						if (RSACrypto.CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
						{
							if (FUseAlgorithmPrefix)
							{
                                // The recovered DigestInfo is unwrapped to the bare digest. Its
                                // OID is tried first as a hash OID and, failing that, as a
                                // signature OID whose hash is taken.
                                DecryptedValue = RSACrypto.RemoveAlgorithmPrefix(DecryptedValue, ref HashAlg, ref HashPar);
                                HashAlgorithm = GetHashAlgorithmByOID(HashAlg);
                                if (HashAlgorithm == SB_ALGORITHM_UNKNOWN)
                                {
                                    HashAlgorithm = GetSigAlgorithmByOID(HashAlg);
                                    if (HashAlgorithm != SB_ALGORITHM_UNKNOWN)
                                        HashAlgorithm = GetHashAlgorithmBySigAlgorithm(HashAlgorithm);
                                }
								// An unset HashAlgorithm adopts the signature's digest and keeps
								// it for later use of this object; a set one must match. Example:
								// with HashAlgorithm unknown and a SHA-256 DigestInfo,
								// HashAlgorithm equals SB_ALGORITHM_DGST_SHA256 afterwards.
								if (FHashAlgorithm == SB_ALGORITHM_UNKNOWN)
									FHashAlgorithm = HashAlgorithm;
								else
									if (FHashAlgorithm != HashAlgorithm)
									throw new EElBuiltInCryptoProviderError("Hash algorithm mismatch (" + HashAlgorithm + ")");
							}
							else
								HashAlg = RSACrypto.GetUsedHashFunctionOID();
						}
						SBUtils.__Global.SetLength(ref FSignature, (DecryptedValue != null ? DecryptedValue.Length : 0));
						SBUtils.__Global.Move(DecryptedValue, 0, FSignature, 0, (DecryptedValue != null ? DecryptedValue.Length : 0));
					}
					else
					{
						SBUtils.__Global.SetLength(ref FSignature, 0);
						throw new EElCryptoProviderInvalidSignatureError("Invalid signature");
					}
				}
				else
					if (RSACrypto.CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
				{
					if ((!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1)) && (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PSS)))
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					SBUtils.__Global.SetLength(ref FSignature, SigSize);
					SBUtils.__Global.Move(TmpBuffer, 0, FSignature, 0, SigSize);
					// PSS recovers nothing here; the digest comes from HashFuncOID, HashAlgorithm
					// or the key, and VerifyFinal does the whole check.
					HashAlg = RSACrypto.GetUsedHashFunctionOID();
				}
				else
					throw new EElBuiltInCryptoProviderError("Encryption type");
				// The hash object is built from an OID here, whereas SignInit builds it from an
				// algorithm code.
				if (!FInputIsHash)
					FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(HashAlg, (TElCPParameters)null, (TElCustomCryptoKey)null);
			}
				finally
			{
				SBUtils.__Global.ReleaseBuffer(ref DecryptedValue);
				SBUtils.__Global.ReleaseBuffer(ref HashAlg);
				SBUtils.__Global.ReleaseBuffer(ref HashPar);
				SBUtils.__Global.ReleaseArray(ref TmpBuffer);
				SBUtils.__Global.ReleaseArray(ref OutVal);
				SBUtils.__Global.ReleaseBuffer(ref KeyFormat);
				SBUtils.__Global.ReleaseBuffer(ref MValue);
				SBUtils.__Global.ReleaseBuffer(ref EValue);
			}
		}

		/// <summary>
		/// Mirrors SignUpdate but makes no capability check. With raw-data input it depends on
		/// VerifyInit having created the hash object.
		/// </summary>
		public override void VerifyUpdate(Byte[] Buffer, Int32 Index, Int32 Size)
		{
			if (FInputIsHash)
			{
				int L = (FSpool != null ? FSpool.Length : 0);
				SBUtils.__Global.SetLength(ref FSpool, L + Size);
				SBUtils.__Global.Move(Buffer, Index, FSpool, L, Size);
			}
			else
				FHashFunction.Update(Buffer, Index, Size);
		}

		/// <summary>
		/// Returns 0 when the signature matches and 1 when it does not; a bad configuration throws.
		/// PKCS#1 and SSL3 compare the computed hash byte by byte with the value VerifyInit
		/// recovered. PSS runs VerifyPSS on the stored signature using the key's modulus and
		/// exponent.
		/// </summary>
		public override Int32 VerifyFinal()
		{
			TElBuiltInRSAPublicKeyCrypto RSACrypto = this;

			Int32 Status = 1;
			Byte[] Hash = null;
			Byte[] KeyFormat = null;
            Int32 HashAlgorithm, SaltSize;
            Int32 MGFAlgorithm;
            Int32 TrailerField;
            Byte[] M = null, E = null;
            Byte[] TL = null;
			
			if (!FSupportsSigning)
				throw new EElBuiltInCryptoProviderError("Unsupported operation");
			try
			{
				if (!FInputIsHash)
				{
					Hash = FHashFunction.Finish();
					Object tmpObject = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)tmpObject;
				}
				else
				{
					SBUtils.__Global.SetLength(ref Hash, (FSpool != null ? FSpool.Length : 0));
					SBUtils.__Global.Move(FSpool, 0, Hash, 0, (FSpool != null ? FSpool.Length : 0));
				}
				KeyFormat = this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT, (byte[]) SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
				if ((RSACrypto.CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3) || (RSACrypto.CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1))
				{
					if (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
						throw new EElBuiltInCryptoProviderError("Invalid key material type");
					// The recovered value must be non-empty and exactly as long as the digest.
					// Example: a 32-byte digest is compared against a 32-byte recovered value, and
					// any length difference fails without comparing.
					if ((FSignature != null ? FSignature.Length : 0) > 0 && (Hash != null ? Hash.Length : 0) == (FSignature != null ? FSignature.Length : 0) && CompareMem(Hash, 0, FSignature, 0, (Hash != null ? Hash.Length : 0)))
						Status = 0;
				}
				else
					if (RSACrypto.CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
				{
					if ((!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PKCS1)) && (!CompareContent(KeyFormat, SB_KEYPROP_RSA_KEYFORMAT_PSS)))
						throw new EElBuiltInCryptoProviderError("Invalid key material type");

					// The object's HashAlgorithm wins over the key's hash-algorithm property.
					if (RSACrypto.HashAlgorithm == SB_ALGORITHM_UNKNOWN)
						HashAlgorithm = GetHashAlgorithmByOID(this.FKeyMaterial.GetKeyProp((byte[])SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyBuffer()));
					else
						HashAlgorithm = RSACrypto.HashAlgorithm;

					if (FSaltSize == 0)
					{
						SaltSize = GetIntegerPropFromBuffer(this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_SALT_SIZE, DefaultVerifySaltSize), 0);
					}
					else
						SaltSize = FSaltSize;

					// Unlike SignFinal, a key lacking MGF or trailer-field properties falls back
					// to 513 and 1, the only values accepted below.
					if (FMGFAlgorithm == 0)
					{
						TL = this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyBuffer());

						if ((TL != null ? TL.Length : 0) > 0)
							MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(TL, false);
						else
							MGFAlgorithm = 513;
					}
					else
						MGFAlgorithm = FMGFAlgorithm;

					if (FTrailerField == 0)
					{
						TL = this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_TRAILER_FIELD, null);

						if ((TL != null ? TL.Length : 0) > 0)
							TrailerField = GetIntegerPropFromBuffer(TL, 0);
						else
							TrailerField = 1;
					}
					else
						TrailerField = FTrailerField;

					if ((TrailerField != 1) || (MGFAlgorithm != 513))
						throw new EElBuiltInCryptoProviderError("Unsupported property value (" + TrailerField + "/" + MGFAlgorithm + ")");

                    M = this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyBuffer());
					E = this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyBuffer());
					if (SBRSA.__Global.VerifyPSS(Hash, 0, (Hash != null ? Hash.Length : 0), HashAlgorithm, SaltSize, M, 0, (M != null ? M.Length : 0),
						E, 0, (E != null ? E.Length : 0), FSignature, 0, (FSignature != null ? FSignature.Length : 0)))
						Status = 0;
				}
				else
					throw new EElBuiltInCryptoProviderError("Unsupported algorithm (" + "" + ")");
			}
				finally
			{
				SBUtils.__Global.ReleaseBuffer(ref Hash);
				SBUtils.__Global.ReleaseBuffer(ref KeyFormat);
				SBUtils.__Global.ReleaseBuffer(ref M);
				SBUtils.__Global.ReleaseBuffer(ref E);
				SBUtils.__Global.ReleaseBuffer(ref TL);
			}
			return Status;
		}

		/// <summary>
		/// Rejects size estimates for signing and verification under PSS or PKCS#1, and encryption
		/// or decryption input longer than the modulus. Otherwise returns the modulus length as the
		/// output size. With InputIsHash set, encryption input must also be at least 11 bytes
		/// shorter than the modulus: for a 256-byte modulus, at most 245 bytes.
		/// </summary>
		public override Int64 EstimateOutputSize(byte[] InBuffer, Int64 InIndex, Int64 InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			TElBuiltInRSAPublicKeyCrypto RSACrypto = this;

            Int32 ISize;
            Byte[] Modulus;

			if ((Operation == TSBBuiltInPublicKeyOperation.pkoSign) || (Operation == TSBBuiltInPublicKeyOperation.pkoVerify))
			{
				if ((FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS) || (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1))
					throw new EElBuiltInCryptoProviderError("Only detached signing supported");
			}
			// InSize is narrowed to Int32; InBuffer and InIndex are not used.
			ISize = (int)InSize;
			Modulus = this.FKeyMaterial.GetKeyProp((byte[]) SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyBuffer());
			if (((Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt) || (Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt)) && (ISize > (Modulus != null ? Modulus.Length : 0)))
				throw new EElBuiltInCryptoProviderError("Input too long");
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt) && RSACrypto.InputIsHash && (ISize > (Modulus != null ? Modulus.Length : 0) - 11))
				throw new EElBuiltInCryptoProviderError("Input too long");
			long Result = (Modulus != null ? Modulus.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Modulus);
			return Result;
		}

        /// <summary>
        /// Defines the type of RSA public key operation to perform.
        /// </summary>
		public TSBBuiltInRSAPublicKeyCryptoType CryptoType
		{
			get
			{
				return FCryptoType;
			}
			// Routes through SetCryptoType, so assigning a scheme also replaces FOID and both
			// capability flags.
			set
			{
                TElBuiltInRSAPublicKeyCrypto RSACrypto = this;
				RSACrypto.SetCryptoType(value);
			}
		}

        /// <summary>
        /// Indicates whether to use the PKCS#1 algorithm id prefix.
        /// </summary>
		public Boolean UseAlgorithmPrefix
		{
			get
			{
				return FUseAlgorithmPrefix;
			}
			set
			{
				// Takes effect at the next SignFinal or VerifyInit.
				FUseAlgorithmPrefix = value;
			}
		}

        /// <summary>
        /// OID of the hash function.
        /// </summary>
		public Byte[] HashFuncOID
		{
			get
			{
				// Returns the stored array itself, while the setter stores a copy through
				// SetHashFuncOID.
				return FHashFuncOID;
			}
			set
			{
				TElBuiltInRSAPublicKeyCrypto RSACrypto = this;
				RSACrypto.SetHashFuncOID(value);
			}
		}

        /// <summary>
        /// Hash algorithm used in signing and verification.
        /// </summary>
		public Int32 HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				// Overrides the OID-derived digest for signing and PSS. A PKCS#1 VerifyInit may
				// also set it from the signature, and later verifications must then match it.
				FHashAlgorithm = value;
			}
		}

        /// <summary>
        /// Size of the salt 
        /// </summary>
		public Int32 SaltSize
		{
			get
			{
				return FSaltSize;
			}
			set
			{
				// Zero means the key's salt-size property, or the default buffer, is used.
				FSaltSize = value;
			}
		}

        /// <summary>
        /// Defines the mask generation algorithm used in PSS signatures.
        /// </summary>
		public Int32 MGFAlgorithm
		{
			get
			{
				return FMGFAlgorithm;
			}
			set
			{
				// Zero means the value comes from the key; any resolved value other than 513 makes
				// SignFinal and VerifyFinal throw.
				FMGFAlgorithm = value;
			}
		}

        /// <summary>
        /// Specifies the trailer field used in PSS signatures.
        /// </summary>
		public Int32 TrailerField
		{
			get
			{
				return FTrailerField;
			}
			set
			{
				// Zero means the value comes from the key; only a resolved value of 1 is accepted.
				FTrailerField = value;
			}
		}

		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			// Returns the shared singleton, which the static constructor creates before first use.
			return TElBuiltInRSAPublicKeyCrypto.MetaClass.fInstance;
		}

        #region TElBuiltInRSAPublicKeyCrypto.MetaClass
        /// <summary>
        /// Class-level companion holding one shared instance. It creates objects through the three
        /// constructors and answers the support and naming queries behind the outer static
        /// forwarders.
        /// </summary>
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			public MetaClass()
				: base()
			{
			}

			internal static readonly TElBuiltInRSAPublicKeyCrypto.MetaClass fInstance;

			public static TElBuiltInRSAPublicKeyCrypto.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElBuiltInRSAPublicKeyCrypto);
				}
			}

			#region Create...

			public override object @new(byte[] OID)
			{
				return new TElBuiltInRSAPublicKeyCrypto(OID);
			}

			public override object @new(Int32 Alg)
			{
				return new TElBuiltInRSAPublicKeyCrypto(Alg);
			}

			public override object @new()
			{
				return new TElBuiltInRSAPublicKeyCrypto();
			}
			#endregion

			static MetaClass()
			{
				// Runs once per type, so fInstance is set before Instance or GetMetaClass can read
				// it.
				fInstance = new TElBuiltInRSAPublicKeyCrypto.MetaClass();
			}
			#region Class Methods

			/// <summary>
			/// Checks if the algorithm is supported by this class
			/// </summary>
			/// <param name="Alg">The value to check</param>
			/// <returns>True if the specified algorithm is supported, False otherwise</returns>
			protected internal override bool IsAlgorithmSupported(Int32 Alg)
			{
				bool result;
                // The same codes the numeric constructor accepts: 0 to 3 and 7 to 12.
                result = ((Alg == 1) ||
                    (Alg == 2) ||
                    (Alg == 3) ||
                    (Alg == 7) ||
                    (Alg == 8) ||
                    (Alg == 9) ||
                    (Alg == 10) ||
                    (Alg == 11) ||
					(Alg == 12) ||
					(Alg == 0)
					);
				return result;
			}

            /// <summary>
            /// Checks if the algorithm is supported by this class
            /// </summary>
            /// <param name="OID">The value to check</param>
            /// <returns>True if the specified algorithm is supported, False otherwise</returns>
            protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				bool result;
                // Lists the PKCS#1 digest OIDs plus the PSS and OAEP OIDs, compared by content.
                result = ((CompareContent(OID, SB_OID_RSAENCRYPTION)) ||
                    (CompareContent(OID, SB_OID_MD2_RSAENCRYPTION)) ||
                    (CompareContent(OID, SB_OID_MD5_RSAENCRYPTION)) ||
                    (CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION)) ||
                    (CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION2)) ||
                    (CompareContent(OID, SB_OID_SHA224_RSAENCRYPTION)) ||
                    (CompareContent(OID, SB_OID_SHA256_RSAENCRYPTION)) ||
                    (CompareContent(OID, SB_OID_SHA384_RSAENCRYPTION)) ||
                    (CompareContent(OID, SB_OID_SHA512_RSAENCRYPTION)) ||
					(CompareContent(OID, SB_OID_RSAPSS)) ||
					(CompareContent(OID, SB_OID_RSAOAEP))
					);
				return result;
			}

			protected internal override String GetName()
			{
				string result = "RSA";
				return result;
			}

			protected internal override String GetDescription()
			{
				string result = "Implements base RSA encrypting and signing functionality";
				return result;
			}
			#endregion
		}
		#endregion
	}
}
