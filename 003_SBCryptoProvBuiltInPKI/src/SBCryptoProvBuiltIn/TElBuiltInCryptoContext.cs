/*
 * Wraps one symmetric cipher, public-key scheme, hash or MAC from the built-in implementations
 * behind the provider-neutral context API, choosing which at construction from a numeric algorithm
 * code or an OID. Both constructors store the provider first and then run Init, which sets
 * FContextType and creates the implementation object for that family. Every later getter, setter
 * and property call branches on FContextType and throws when the current kind cannot do what is
 * asked. Construction-time parameters are replayed through SetContextProp, so they follow the same
 * per-kind rules as later calls. Destroy releases the implementation object that matches the
 * context type before the base cleanup runs.
 */
using System.Runtime.InteropServices;

namespace SBCryptoProvBuiltIn
{
using SBCryptoProv;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltInSym;
using SBCryptoProvBuiltInPKI;


/// <summary>
/// Holds one live implementation at a time, selected by FContextType: FSymCrypto for ciphers,
/// FPKICrypto for public-key schemes, FHashFunction for both hashes and MACs. Property IDs and
/// values travel as byte buffers and are translated to typed members of those implementations.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
class TElBuiltInCryptoContext : TElCustomCryptoContext
{
	/// <summary>
	/// Decides which implementation member is in use; every method below branches on it, and
	/// Destroy frees only the member it names.
	/// </summary>
	protected internal TSBBuiltInCryptoContextType FContextType;
	protected internal TElBuiltInHashFunction FHashFunction;
	protected internal TElBuiltInSymmetricCrypto FSymCrypto;
	protected internal TElBuiltInPublicKeyCrypto FPKICrypto;
	protected internal byte[] FSpool;
	/// <summary>
	/// Holds the algorithm code only after a successful Init; Clone reuses it to ask the provider
	/// for a matching context.
	/// </summary>
	protected internal int FAlgorithm;
	/// <summary>
	/// Init sets this to the hash operation for hash and MAC contexts and leaves it undefined
	/// otherwise; EstimateOutputSize reads it to decide the padding allowance and the public-key
	/// operation.
	/// </summary>
	protected internal TSBBuiltInCryptoContextOperation FOperation;
	/// <summary>
	/// Rejects a key whose bit length exceeds the provider's MaxPublicKeySize; a limit of zero or
	/// less, or no provider at all, disables the check. Example: with a limit of 4096, a 4096-bit
	/// key passes and an 8192-bit key throws.
	/// </summary>
	protected internal void CheckKeyLength(TElCustomCryptoKey Key)
	{
		if (FProvider != null)
		{
			if ((FProvider.Options.MaxPublicKeySize > 0) && (Key.Bits > FProvider.Options.MaxPublicKeySize))
			{
				throw new EElBuiltInCryptoProviderError("Public key is too long");
			}
		}
	}
	protected internal override int GetAlgorithm()
	{
		int result = FAlgorithm;
		return result;
	}
	protected internal override int GetAlgorithmClass()
	{
		// Delegates to the provider, so FProvider must be set; both constructors set it before
		// Init.
		int result = FProvider.GetAlgorithmClass(FAlgorithm);
		return result;
	}
	/// <summary>
	/// Resets kind and operation, then classifies Algorithm and builds the matching implementation;
	/// anything outside the four families throws with the numeric code. FAlgorithm is stored only
	/// after a branch succeeds, and Params are applied last because SetContextProp routes on the
	/// FContextType set here.
	/// </summary>
	protected internal void Init(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
	{
		TElBuiltInCryptoContext self = this;
		FContextType = TSBBuiltInCryptoContextType.cctUndefined;
		FOperation = TSBBuiltInCryptoContextOperation.ccoUndefined;
		// Families are tested in this order (symmetric, public-key, hash, MAC), so a code is
		// handled by the first predicate that claims it.
		if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
		{
			// The symmetric branch needs the built-in provider class because only it supplies the
			// symmetric factory.
			if (!( (FProvider as TElBuiltInCryptoProvider) is TElBuiltInCryptoProvider))
			{
				throw new EElBuiltInCryptoProviderError("Invalid cryptographic provider");
			}
			// The factory is needed only to create the cipher; the finally block releases it
			// whether creation succeeds or throws, while the created cipher stays in FSymCrypto.
			TElBuiltInSymmetricCryptoFactory Factory = (FProvider as TElBuiltInCryptoProvider).CreateSymmetricCryptoFactory() as TElBuiltInSymmetricCryptoFactory;
			try
			{
				// The provider's mode constant is converted to the internal mode enum here;
				// GetMode converts it back the other way.
				FSymCrypto = Factory.CreateInstance(Algorithm, __Global.ConvertSymmetricCipherMode(Mode));
				FContextType = TSBBuiltInCryptoContextType.cctSymCrypto;
				FSymCrypto.KeyMaterial = Key;
			}
			finally
			{
				object obj = Factory;
				// FreeAndNil takes an object by reference, so the factory goes through a temporary
				// and the nulled value is assigned back.
				SBUtils.__Global.FreeAndNil(ref obj);
				Factory = (TElBuiltInSymmetricCryptoFactory)obj;
			}
		}
		else
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
		{
			// The size limit is checked before any implementation is created, so an oversized key
			// throws without allocating one.
			self.CheckKeyLength(Key);
			// Each recognised numeric code selects one public-key implementation class.
			switch (Algorithm)
			{
				case 29697:
					FPKICrypto = new TElBuiltInRSAPublicKeyCrypto();
					break;
				case 29698:
					FPKICrypto = new TElBuiltInDSAPublicKeyCrypto();
					break;
				case 29699:
					FPKICrypto = new TElBuiltInElgamalPublicKeyCrypto();
					break;
				case 29703:
					FPKICrypto = new TElBuiltInDHPublicKeyCrypto();
					break;
				case 29702:
					FPKICrypto = new TElBuiltInECDSAPublicKeyCrypto();
					break;
				case 29705:
					FPKICrypto = new TElBuiltInECDHPublicKeyCrypto();
					break;
				case 29700:
					FPKICrypto = new TElBuiltInGOST94PublicKeyCrypto();
					break;
				case 29706:
					FPKICrypto = new TElBuiltInGOST2001PublicKeyCrypto();
					break;
				default:
				FPKICrypto = null;
				break;
			}
			FContextType = TSBBuiltInCryptoContextType.cctPKICrypto;
			// The key is attached to the implementation itself; GetKeySize later reports its Bits
			// from there.
			FPKICrypto.KeyMaterial = Key;
		}
		else
			if (SBConstants.__Global.IsHashAlgorithm(Algorithm))
		{
			// A plain hash needs no key or parameters, so both are passed as null and the Key
			// argument is not used on this path.
			FHashFunction = new TElBuiltInHashFunction(Algorithm, null, null);
			FContextType = TSBBuiltInCryptoContextType.cctHash;
			FOperation = TSBBuiltInCryptoContextOperation.ccoHash;
		}
		else
			if (SBConstants.__Global.IsMACAlgorithm(Algorithm))
		{
			// MAC algorithms accept only the built-in MAC key type; any other key, including null,
			// throws before anything is created.
			if (!(Key is TElBuiltInMACKey))
			{
				throw new EElBuiltInCryptoProviderError("Invalid key material");
			}
			// Unlike the plain hash, the MAC gets Params and Key at construction; Params are also
			// replayed below through SetContextProp, which forwards each pair to the hash
			// function's own property setter.
			FHashFunction = new TElBuiltInHashFunction(Algorithm, Params, Key);
			FContextType = TSBBuiltInCryptoContextType.cctHash;
			FOperation = TSBBuiltInCryptoContextOperation.ccoHash;
		}
		else
		{
			// FAlgorithm keeps its previous value when this is reached.
			throw new EElBuiltInCryptoProviderError(string.Format("Unsupported algorithm ({0})", new object[] { Algorithm }));
		}
		;
		FAlgorithm = Algorithm;
		// Each OID/value pair goes through SetContextProp in list order, so a property that does
		// not fit this kind of context throws out of the constructor, and a later pair for the
		// same ID is applied after the earlier one.
		if (Params != null)
			for (int i = 0, last = Params.Count - 1; i <= last; i++)
				SetContextProp(Params.get_OIDs(i), Params[i]);
	}
	/// <summary>
	/// Symmetric contexts report the cipher key size and public-key contexts the key's bit length;
	/// hash and MAC contexts, and public-key contexts without key material, yield 0.
	/// </summary>
	protected internal override int GetKeySize()
	{
		int result;
		if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
		{
			result = FSymCrypto.KeySize;
		}
		else
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto && FPKICrypto.KeyMaterial != null)
		{
			result = FPKICrypto.KeyMaterial.Bits;
		}
		else
		{
			result = 0;
		}
		;
		return result;
	}
	/// <summary>
	/// Key size, block size, digest size and mode are fixed by what Init created, so each of these
	/// setters throws unconditionally.
	/// </summary>
	protected internal override void SetKeySize(int Value)
	{
		throw new EElBuiltInCryptoProviderError("Cannot change read-only property");
	}
	/// <summary>
	/// Only ciphers have a block size; other kinds throw instead of reporting 0.
	/// </summary>
	protected internal override int GetBlockSize()
	{
		int result;
		if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
		{
			result = FSymCrypto.BlockSize;
		}
		else
		{
			throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
		}
		;
		return result;
	}
	protected internal override void SetBlockSize(int Value)
	{
		throw new EElBuiltInCryptoProviderError("Cannot change read-only property");
	}
	/// <summary>
	/// Reports bits, not bytes, looked up from the hash function's algorithm; MAC contexts also
	/// take this path since they share the hash kind.
	/// </summary>
	protected internal override int GetDigestSize()
	{
		int result;
		if (FContextType == TSBBuiltInCryptoContextType.cctHash)
		{
			result = TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm);
		}
		else
		{
			throw new EElBuiltInCryptoProviderError("Not a hash context");
		}
		;
		return result;
	}
	protected internal override void SetDigestSize(int Value)
	{
		throw new EElBuiltInCryptoProviderError("Cannot change read-only property");
	}
	/// <summary>
	/// Converts the internal mode enum back into the provider's mode constant, the reverse of the
	/// conversion in Init.
	/// </summary>
	protected internal override int GetMode()
	{
		int result;
		if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
		{
			result = __Global.ConvertSymmetricCipherMode(FSymCrypto.Mode);
		}
		else
		{
			throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
		}
		;
		return result;
	}
	protected internal override void SetMode(int Value)
	{
		throw new EElBuiltInCryptoProviderError("Cannot change read-only property");
	}
	protected internal override int GetPadding()
	{
		int result;
		if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
		{
			result = __Global.ConvertSymmetricCipherPadding(FSymCrypto.Padding);
		}
		else
		{
			throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
		}
		;
		return result;
	}
	/// <summary>
	/// Unlike the size and mode setters, padding can be changed after construction, but only on a
	/// cipher context.
	/// </summary>
	protected internal override void SetPadding(int Value)
	{
		if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
		{
			FSymCrypto.Padding = __Global.ConvertSymmetricCipherPadding(Value);
		}
		else
		{
			throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
		}
		;
	}
	/// <summary>
	/// The provider is stored before Init, which uses it to create the cipher factory and to read
	/// the public key size limit.
	/// </summary>
	public TElBuiltInCryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCustomCryptoProvider Prov, TElCPParameters Params)
	{
		TElBuiltInCryptoContext self = this;
		FProvider = Prov;
		self.Init(Algorithm, Mode, Key, Params);
	}
	/// <summary>
	/// Resolves the OID to a numeric code first; an OID with no known code throws with the OID
	/// rendered as text and never reaches Init.
	/// </summary>
	public TElBuiltInCryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCustomCryptoProvider Prov, TElCPParameters Params)
	{
		TElBuiltInCryptoContext self = this;
		FProvider = Prov;
		int Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
		if (Algorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
		{
			self.Init(Algorithm, Mode, Key, Params);
		}
		else
		{
			throw new EElBuiltInCryptoProviderError(string.Format("Unsupported algorithm ({0})", new object[] { SBStrUtils.__Global.OIDToStr(AlgOID) }));
		}
	}
	/// <summary>
	/// Each branch nulls its field through FreeAndNil, so the context holds no reference to the
	/// released implementation when base cleanup runs.
	/// </summary>
	public override void Destroy()
	{
		object obj;
		if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
		{
			obj = FSymCrypto;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSymCrypto = (TElBuiltInSymmetricCrypto)obj;
		}
		else
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
		{
			obj = FPKICrypto;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPKICrypto = (TElBuiltInPublicKeyCrypto)obj;
		}
		else
			if (FContextType == TSBBuiltInCryptoContextType.cctHash)
		{
			obj = FHashFunction;
			SBUtils.__Global.FreeAndNil(ref obj);
			FHashFunction = (TElBuiltInHashFunction)obj;
		};
		base.Destroy();
	}
	/// <summary>
	/// Returns an estimate of the output bytes for InSize input bytes, computed per context kind.
	/// </summary>
	public override long EstimateOutputSize(long InSize)
	{
		TElBuiltInCryptoContext self = this;
		TSBBuiltInPublicKeyOperation Op;
		Op = default(TSBBuiltInPublicKeyOperation);
		long result;
		if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
		{
			// Rounds InSize up to whole blocks, with integer division truncating toward zero. With
			// a 16-byte block: 20 gives ((19/16)+1)*16 = 32, 32 gives 32, and 0 gives
			// ((-1/16)+1)*16 = 16.
			result = (((InSize - 1) / FSymCrypto.BlockSize) + 1) * FSymCrypto.BlockSize;
			// Encryption with PKCS#5 padding can add a full extra block, so 32 input bytes
			// estimate 48; decryption and unpadded ciphers get no allowance.
			if (FOperation == TSBBuiltInCryptoContextOperation.ccoEncrypt && self.Padding == SBCryptoProv.__Global.SB_CIPHER_PADDING_PKCS5)
			{
				result += FSymCrypto.BlockSize;
			}
		}
		else
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
		{
			// Maps the context operation onto the implementation's own operation enum, on which
			// its estimate depends; an undefined operation throws.
			switch (FOperation)
			{
				case TSBBuiltInCryptoContextOperation.ccoEncrypt:
				Op = TSBBuiltInPublicKeyOperation.pkoEncrypt;
				break;
				case TSBBuiltInCryptoContextOperation.ccoDecrypt:
				Op = TSBBuiltInPublicKeyOperation.pkoDecrypt;
				break;
				case TSBBuiltInCryptoContextOperation.ccoSign:
				Op = TSBBuiltInPublicKeyOperation.pkoSign;
				break;
				case TSBBuiltInCryptoContextOperation.ccoVerify:
				Op = TSBBuiltInPublicKeyOperation.pkoVerify;
				break;
				case TSBBuiltInCryptoContextOperation.ccoSignDetached:
				Op = TSBBuiltInPublicKeyOperation.pkoSignDetached;
				break;
				case TSBBuiltInCryptoContextOperation.ccoVerifyDetached:
				Op = TSBBuiltInPublicKeyOperation.pkoVerifyDetached;
				break;
				default:
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
			result = FPKICrypto.EstimateOutputSize(InSize, Op);
		}
		else
			if (FContextType == TSBBuiltInCryptoContextType.cctHash)
		{
			// Hash and MAC output is the digest alone, whatever InSize is: a 256-bit digest gives
			// 256 >> 3 = 32 bytes.
			result = TElBuiltInHashFunction.GetDigestSizeBits(FHashFunction.Algorithm) >> 3;
		}
		else
		{
			throw new EElBuiltInCryptoProviderError("Invalid context");
		};
		return result;
	}
	/// <summary>
	/// Only hash and MAC contexts can be cloned. A new context is requested from the provider with
	/// the same algorithm and key material, then its freshly created hash function is replaced by
	/// FHashFunction.Clone() of this context.
	/// </summary>
	public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
	{
		TElBuiltInCryptoContext NewContext;
		TElCustomCryptoContext result;
		if (FContextType == TSBBuiltInCryptoContextType.cctHash)
		{
			result = FProvider.HashInit(FAlgorithm, FHashFunction.KeyMaterial, null, null, null);
			// A provider returning another context class gives no hash function to replace, so
			// that case throws.
			if (result is TElBuiltInCryptoContext)
			{
				NewContext = (TElBuiltInCryptoContext)(result as TElBuiltInCryptoContext);
				object obj = NewContext.FHashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
				NewContext.FHashFunction = (TElBuiltInHashFunction)obj;
				// FreeAndNil runs first so the provider's fresh hash function is released before
				// the clone takes its place.
				NewContext.FHashFunction = FHashFunction.Clone();
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
		}
		else
		{
			throw new EElBuiltInCryptoProviderError("Cannot clone a context");
		};
		return result;
	}
	/// <summary>
	/// Hash and MAC contexts pass every property, including unknown IDs and the default, to the
	/// hash function. Other kinds compare PropID by content against each known ID in turn; a known
	/// ID asked of the wrong kind, class or mode throws, and an unrecognised ID returns Default.
	/// </summary>
	public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
	{
		TElBuiltInCryptoContext self = this;
		byte[] result = null;
		if (FContextType == TSBBuiltInCryptoContextType.cctHash)
		{
			result = FHashFunction.GetHashFunctionProp(PropID, Default);
			return result;
		}
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
		{
			// Only the RC4 cipher carries a keystream skip count; any other cipher or kind throws.
			if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto && (FSymCrypto as TElBuiltInRC4SymmetricCrypto) is TElBuiltInRC4SymmetricCrypto)
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FSymCrypto as TElBuiltInRC4SymmetricCrypto).SkipKeystreamBytes);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a RC4 context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
		{
			// Only the context kind is checked, so the byte-order flag can be read from any
			// cipher, not only one in counter mode.
			if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymCrypto.CTRLittleEndian);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
			{
				// Padding is reported as the text pkcs#5, or as an empty buffer for every other
				// setting; these are the same two forms SetContextProp accepts.
				if (self.Padding == SBCryptoProv.__Global.SB_CIPHER_PADDING_PKCS5)
				{
					result = (byte[])(SBConstants.TBufferTypeConst)"pkcs#5";
				}
				else
				{
					result = SBUtils.__Global.EmptyBuffer();
				};
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
			{
				// Nonce, tag size and the associated data flag exist only in CCM and GCM modes;
				// other modes throw.
				if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmGCM)
				{
					result = SBUtils.__Global.CloneBuffer(FSymCrypto.Nonce);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
			{
				if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmGCM)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FSymCrypto.TagSize);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
			{
				if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmGCM)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromBool(FSymCrypto.AssociatedData);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
			{
				// Associated data size and payload size are CCM-only; a GCM context throws here.
				if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(FSymCrypto.AssociatedDataSize));
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
			{
				if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(FSymCrypto.PayloadSize));
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
		{
			// The algorithm prefix flag exists only on RSA; other public-key classes and other
			// kinds throw.
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto && (FPKICrypto as TElBuiltInRSAPublicKeyCrypto) is TElBuiltInRSAPublicKeyCrypto)
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool((FPKICrypto as TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a RSA context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
		{
			// InputIsHash is defined on every public-key implementation, so only the context kind
			// is checked.
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FPKICrypto.InputIsHash);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a public key operation context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
				{
					// An RSA context in SSL3 mode reports the SSL3 marker OID in place of a hash
					// OID.
					if ((FPKICrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
					{
						result = (byte[])SBConstants.__Global.SB_OID_SSL3;
					}
					else
					{
						result = SBConstants.__Global.GetOIDByHashAlgorithm((FPKICrypto as TElBuiltInRSAPublicKeyCrypto).HashAlgorithm);
					};
				}
				else
					if (FPKICrypto is TElBuiltInElgamalPublicKeyCrypto)
				{
					result = SBConstants.__Global.GetOIDByHashAlgorithm((FPKICrypto as TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm);
				}
				else
					if (FPKICrypto is TElBuiltInECDSAPublicKeyCrypto)
				{
					result = SBConstants.__Global.GetOIDByHashAlgorithm((FPKICrypto as TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm);
				}
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
				{
					result = SBUtils.__Global.CloneBuffer((FPKICrypto as TElBuiltInRSAPublicKeyCrypto).HashFuncOID);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a RSA context");
				};
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
				{
					// Any RSA type other than OAEP and PSS, including SSL3, is reported as PKCS#1.
					if ((FPKICrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
					{
						result = (byte[])__Global.SB_ALGSCHEME_OAEP;
					}
					else
						if ((FPKICrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
					{
						result = (byte[])__Global.SB_ALGSCHEME_PSS;
					}
					else
					{
						result = (byte[])__Global.SB_ALGSCHEME_PKCS1;
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a RSA context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPKICrypto as TElBuiltInRSAPublicKeyCrypto).SaltSize);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a RSA context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger((FPKICrypto as TElBuiltInRSAPublicKeyCrypto).TrailerField);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a RSA context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
				{
					result = SBConstants.__Global.GetOIDByAlgorithm((FPKICrypto as TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a RSA context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				if (FPKICrypto is TElBuiltInECDSAPublicKeyCrypto)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromBool((FPKICrypto as TElBuiltInECDSAPublicKeyCrypto).PlainECDSA);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a ECDSA context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				// The UKM, ephemeral key and CEK MAC values are raw buffers held only by the GOST
				// 34.10-2001 implementation.
				if (FPKICrypto is TElBuiltInGOST2001PublicKeyCrypto)
				{
					result = SBUtils.__Global.CloneBuffer((FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto).UKM);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a GOST 34.10-2001 context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				if (FPKICrypto is TElBuiltInGOST2001PublicKeyCrypto)
				{
					result = SBUtils.__Global.CloneBuffer((FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a GOST 34.10-2001 context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
		}
		else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
			{
				if (FPKICrypto is TElBuiltInGOST2001PublicKeyCrypto)
				{
					result = SBUtils.__Global.CloneBuffer((FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto).CEKMAC);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a GOST 34.10-2001 context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid context");
			}
		}
		else
		{
			// Default may be null, in which case an unknown ID yields null.
			result = Default;
		};
		return result;
	}
	/// <summary>
	/// Mirrors GetContextProp: hash and MAC contexts forward every property to the hash function;
	/// for other kinds each known ID checks the context kind, implementation class or cipher mode
	/// and throws on a mismatch, while an unrecognised ID is ignored.
	/// </summary>
	public override void SetContextProp(byte[] PropID, byte[] Value)
	{
		TElBuiltInCryptoContext self = this;
		if (FContextType == TSBBuiltInCryptoContextType.cctHash)
		{
			FHashFunction.SetHashFunctionProp(PropID, Value);
			return ;
		}
		;
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
		{
			if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto && (FSymCrypto as TElBuiltInRC4SymmetricCrypto) is TElBuiltInRC4SymmetricCrypto)
			{
				// Integer properties are parsed from the buffer with 0 passed as the default
				// value.
				int val = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				(FSymCrypto as TElBuiltInRC4SymmetricCrypto).SkipKeystreamBytes = val;
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Not a RC4 context");
			}
		}
		else
		{
			bool val;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
				{
					// Boolean properties are read from the buffer with false passed as the default
					// value.
					val = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
					FSymCrypto.CTRLittleEndian = val;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
				}
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
			{
				// The GOST 28147-89 parameter set and S-box buffers are stored as given, without
				// parsing here, and apply only to that cipher class.
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto && (FSymCrypto as TElBuiltInGOST28147SymmetricCrypto) is TElBuiltInGOST28147SymmetricCrypto)
				{
					(FSymCrypto as TElBuiltInGOST28147SymmetricCrypto).ParamSet = Value;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a GOST 28147-89 context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto && (FSymCrypto as TElBuiltInGOST28147SymmetricCrypto) is TElBuiltInGOST28147SymmetricCrypto)
				{
					(FSymCrypto as TElBuiltInGOST28147SymmetricCrypto).SBoxes = Value;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a GOST 28147-89 context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto && (FSymCrypto as TElBuiltInGOST28147SymmetricCrypto) is TElBuiltInGOST28147SymmetricCrypto)
				{
					(FSymCrypto as TElBuiltInGOST28147SymmetricCrypto).UseKeyMeshing = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a GOST 28147-89 context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto && (FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto) is TElBuiltInGOST2001PublicKeyCrypto)
				{
					(FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto).UKM = Value;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a GOST 34.10-2001 context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto && (FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto) is TElBuiltInGOST2001PublicKeyCrypto)
				{
					(FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto).EphemeralKey = Value;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a GOST 34.10-2001 context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto && (FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto) is TElBuiltInGOST2001PublicKeyCrypto)
				{
					(FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto).CEKMAC = Value;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a GOST 34.10-2001 context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
				{
					if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmGCM)
					{
						FSymCrypto.Nonce = SBUtils.__Global.CloneArray(Value);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
				{
					// Like the nonce, tag size can be set only in CCM or GCM mode.
					if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmGCM)
					{
						FSymCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
				{
					if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM || FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmGCM)
					{
						FSymCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
				{
					if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM)
					{
						FSymCrypto.AssociatedDataSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
				{
					if (FSymCrypto.Mode == TSBBuiltInSymmetricCryptoMode.cmCCM)
					{
						FSymCrypto.PayloadSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctSymCrypto)
				{
					// Accepts exactly pkcs#5, or a null or empty buffer to select no padding; any
					// other value throws.
					if (SBUtils.__Global.CompareContent(Value, SBUtils.__Global.BufferTypeOfString("pkcs#5")))
					{
						self.Padding = SBCryptoProv.__Global.SB_CIPHER_PADDING_PKCS5;
					}
					else
					{
						if ((Value != null ? ((uint)(Value.Length)) : ((uint)(0))) == 0)
						{
							self.Padding = SBCryptoProv.__Global.SB_CIPHER_PADDING_NONE;
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(string.Format("Unsupported property value ({0})", new object[] { Value }));
						}
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a symmetric cipher context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto && (FPKICrypto as TElBuiltInRSAPublicKeyCrypto) is TElBuiltInRSAPublicKeyCrypto)
				{
					val = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
					(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).UseAlgorithmPrefix = val;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a RSA context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
				{
					val = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
					FPKICrypto.InputIsHash = val;
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a public key operation context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				// For RSA, the SSL3 marker OID switches to SSL3 mode, while any other value forces
				// PKCS#1 mode and sets the hash; setting this after ALGORITHM_SCHEME therefore
				// replaces an OAEP or PSS choice, so a hash should be given before the scheme.
				// Public-key classes not listed below, and other kinds, are left unchanged.
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
				{
					if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
					{
						if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_SSL3))
						{
							(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
						}
						else
						{
							(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
							(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
						};
					}
					else
						if (FPKICrypto is TElBuiltInElgamalPublicKeyCrypto)
					{
						(FPKICrypto as TElBuiltInElgamalPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
					}
					else
						if (FPKICrypto is TElBuiltInECDSAPublicKeyCrypto)
					{
						(FPKICrypto as TElBuiltInECDSAPublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
					}
					else
						if (FPKICrypto is TElBuiltInGOST94PublicKeyCrypto)
					{
						(FPKICrypto as TElBuiltInGOST94PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
					}
					else
						if (FPKICrypto is TElBuiltInGOST2001PublicKeyCrypto)
					{
						(FPKICrypto as TElBuiltInGOST2001PublicKeyCrypto).HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
					};
				}
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
			{
				// Only RSA stores a separate hash function OID; other public-key classes throw,
				// while non-public-key contexts are left unchanged.
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
				{
					if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
					{
						(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).HashFuncOID = Value;
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Not a RSA context");
					};
				}
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
				{
					if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
					{
						// Picks the RSA scheme by comparing Value with the three scheme constants;
						// anything else throws with the bytes rendered as text. Only CryptoType
						// changes, so a hash algorithm set earlier is kept.
						if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS1))
						{
							(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
						}
						else
							if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_OAEP))
						{
							(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
						}
						else
							if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PSS))
						{
							(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(string.Format("Unsupported property value ({0})", new object[] { SBUtils.__Global.StringOfBytes(Value) }));
						};
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Not a RSA context");
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Invalid context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
			{
				// Salt size and trailer field are RSA-only integer settings, parsed with a default
				// of 0.
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
				{
					if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
					{
						(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Not a RSA context");
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Invalid context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
			{
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
				{
					if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
					{
						(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Not a RSA context");
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Invalid context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
			{
				// The MGF algorithm OID is resolved into a numeric algorithm code before being
				// stored on the RSA implementation.
				if (FContextType == TSBBuiltInCryptoContextType.cctPKICrypto)
				{
					if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
					{
						(FPKICrypto as TElBuiltInRSAPublicKeyCrypto).MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
					}
					else
					{
						throw new EElBuiltInCryptoProviderError("Not a RSA context");
					};
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Invalid context");
				};
			}
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
			{
				// Only the implementation class is tested here, not FContextType; Init assigns
				// FPKICrypto only for public-key contexts, so other kinds reach the throw.
				if (FPKICrypto is TElBuiltInECDSAPublicKeyCrypto)
				{
					(FPKICrypto as TElBuiltInECDSAPublicKeyCrypto).PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError("Not a ECDSA context");
				};
			}
		}
	}
}

} // namespace SBCryptoProvBuiltIn
