/*
 * Software crypto provider that creates and tracks keys and operation contexts, answers capability
 * queries, runs streaming encrypt, decrypt, sign, verify and hash operations, and serves a locked
 * random generator. Each key and context it hands out is added to FKeys or FContexts under FLock
 * and announced with DoCreateObject; the Release methods and Deinit raise DoDestroyObject, remove
 * the object and free it. An operation runs as Init, any number of Update calls, then Final on the
 * same context, and the Init step records the context's operation through the Internal*Init
 * helpers. Public-key encryption and decryption collect all Update input in the context's spool
 * and process it only in Final. Init must run before any other member, because they all use the
 * objects it creates.
 */
using System;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Software implementation of the cryptographic provider.
	/// </summary>
	public class TElBuiltInCryptoProvider : SBCryptoProv.TElBlackboxCryptoProvider
	{
		/// <summary>
		/// Registry of keys created or cloned by this provider; only keys found here can be cloned
		/// or released, and Deinit destroys all keys still listed.
		/// </summary>
		private SBUtils.ArrayList FKeys;
		/// <summary>
		/// Registry of contexts returned by the Init methods; ReleaseCryptoContext and
		/// ClearContexts remove entries from it.
		/// </summary>
		private SBUtils.ArrayList FContexts;
		private SBRandom.TElRandom FRandom;
		/// <summary>
		/// Held for writing around every use of FRandom, including its replacement in RandomInit.
		/// </summary>
		private SBSharedResource.TElSharedResource FRandomAccess;
		/// <summary>
		/// Guards both FKeys and FContexts: lookups take it for reading, additions and removals for
		/// writing.
		/// </summary>
		private SBSharedResource.TElSharedResource FLock;
		/// <summary>
		/// Raises DoDestroyObject for each registered key before freeing it, then empties the list;
		/// the loop body is skipped when the list is empty.
		/// </summary>
		private void  ClearKeys()
		{
			FLock.WaitToWrite();
			try
			{
				int i = 0;
				int stop = FKeys.Count - 1;
				if (i <= stop)
				{
					stop++;
					do 
					{
						DoDestroyObject(FKeys[i]);
						(FKeys[i] as SBCryptoProv.TElCustomCryptoKey).Free();
						i++;
					}
					while (i != stop);
				}

				FKeys.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// Same teardown as ClearKeys, applied to contexts.
		/// </summary>
		private void  ClearContexts()
		{
			FLock.WaitToWrite();
			try
			{
				int i = 0;
				int stop = FContexts.Count - 1;
				if (i <= stop)
				{
					stop++;
					do 
					{
						DoDestroyObject(FContexts[i]);
						(FContexts[i] as SBCryptoProv.TElCustomCryptoContext).Free();
						i++;
					}
					while (i != stop);
				}

				FContexts.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// Builds a key object for an algorithm code, first resolving the code from AlgOID when it
		/// is 0x7fff, the value the OID overloads pass in. Each listed public-key code maps to one
		/// key class, symmetric codes get a symmetric key that carries an OID, MAC codes get a MAC
		/// key, and any other code throws before anything is registered. Mode and then each Params
		/// entry are applied before the key is registered.
		/// </summary>
		private SBCryptoProv.TElCustomCryptoKey InternalCreateKey(int Algorithm, int Mode, byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey result = null;
			if (Algorithm == 0x7fff)
				Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);

			byte[] tmpOID;
			
			if (Algorithm == 0x7401)
				result = new SBCryptoProvBuiltInPKI.TElBuiltInRSACryptoKey(this);
			else if (Algorithm == 0x7402)
				result = new SBCryptoProvBuiltInPKI.TElBuiltInDSACryptoKey(this);
			else if (Algorithm == 0x7403)
				result = new SBCryptoProvBuiltInPKI.TElBuiltInElgamalCryptoKey(this);
			else if (Algorithm == 0x7407)
				result = new SBCryptoProvBuiltInPKI.TElBuiltInDHCryptoKey(this);
			else if (Algorithm == 0x7405)
				result = new SBCryptoProvBuiltInPKI.TElBuiltInECCryptoKey(this);
			else if (Algorithm == 0x7404)
				result = new SBCryptoProvBuiltInPKI.TElBuiltInGOST341094CryptoKey(this);
			else if (Algorithm == 0x740a)
				result = new SBCryptoProvBuiltInPKI.TElBuiltInGOST34102001CryptoKey(this);
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				// A non-empty caller OID is copied so the key does not share the caller's array;
				// otherwise the OID is derived from the code, as on the CreateKey(int) path, which
				// passes empty buffers.
				if (AlgOID?.Length > 0)
					tmpOID = SBUtils.__Global.CloneBuffer(AlgOID);
				else
					tmpOID = SBConstants.__Global.GetOIDByAlgorithm(Algorithm);

				result = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey(this, tmpOID, AlgParams);
			}
			else if (SBConstants.__Global.IsMACAlgorithm(Algorithm))
				result = new SBCryptoProvBuiltInHash.TElBuiltInMACKey(this);
			else
				throw new EElBuiltInCryptoProviderError(String.Format("Unsupported algorithm ({0})", Algorithm));

			(result as TElBuiltInCryptoKey).Mode = Mode;
			// Entries are applied in index order, so a later entry with the same OID is set after
			// an earlier one.
			if (Params != null)
			{
				for (int i = 0, stop = Params.Count - 1; i <= stop; i++)
				{
					result.SetKeyProp(Params.get_OIDs(i), Params[i]);
				}
			}

			// Registration comes last, so a key whose construction or property setup throws is
			// never added to FKeys.
			FLock.WaitToWrite();
			try
			{
				FKeys.Add(result);
				DoCreateObject(result);
			}
			finally
			{
				FLock.Done();
			}

			return result;
		}

		/// <summary>
		/// Prepares a new context for encryption: symmetric contexts initialise their cipher,
		/// public-key contexts get an empty spool for EncryptUpdate to append to, and any other
		/// context type, such as a hash context, throws before an operation is recorded.
		/// </summary>
		private void  InternalEncryptInit(SBCryptoProv.TElCustomCryptoContext Context)
		{
			if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctSymmetric)
				(Context as TElBuiltInCryptoContext).FSymCrypto.InitializeEncryption();
			else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
				SBUtils.__Global.SetLength(ref (Context as TElBuiltInCryptoContext).FSpool, 0);
			else
				throw new EElBuiltInCryptoProviderError("Invalid algorithm");

			(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoEncrypt;
		}

		/// <summary>
		/// Decryption counterpart of InternalEncryptInit, with the same spool reset for public-key
		/// contexts.
		/// </summary>
		private void  InternalDecryptInit(SBCryptoProv.TElCustomCryptoContext Context)
		{
			if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctSymmetric)
				(Context as TElBuiltInCryptoContext).FSymCrypto.InitializeDecryption();
			else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
				SBUtils.__Global.SetLength(ref (Context as TElBuiltInCryptoContext).FSpool, 0);
			else
				throw new EElBuiltInCryptoProviderError("Invalid algorithm");

			(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoDecrypt;
		}

		/// <summary>
		/// Only public-key contexts can sign; Detached reaches the signer and also selects which
		/// operation value the context records.
		/// </summary>
		private void  InternalSignInit(SBCryptoProv.TElCustomCryptoContext Context, bool Detached)
		{
			if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
				(Context as TElBuiltInCryptoContext).FPKICrypto.SignInit(Detached);
			else
				throw new EElBuiltInCryptoProviderError("Invalid algorithm");

			if (Detached)
				(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoSignDetached;
			else
				(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoSign;
		}

		/// <summary>
		/// A SigSize of zero means no signature is supplied up front: the verifier is told so
		/// through its first argument and the context records plain verify. Any non-zero size hands
		/// the signature range to the verifier and records detached verify.
		/// </summary>
		private void  InternalVerifyInit(SBCryptoProv.TElCustomCryptoContext Context, byte[] SigBuffer, int SigStartIndex, int SigSize)
		{
			if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
				(Context as TElBuiltInCryptoContext).FPKICrypto.VerifyInit(SigSize == 0, SigBuffer, SigStartIndex, SigSize);
			else
				throw new EElBuiltInCryptoProviderError("Invalid algorithm");

			if (SigSize == 0)
				(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoVerify;
			else
				(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoVerifyDetached;
		}

		/// <summary>
		/// Builds 48 bytes of seed material from the tick count and the current time and feeds them
		/// to RandomSeed. The 4-byte tick count goes to offsets 0, 12, 24 and 36 and the 8-byte OLE
		/// date to offsets 4, 16, 28 and 40, so four 12-byte pairs fill the array exactly.
		/// </summary>
		private void  RandomSeedTime()
		{
			uint tickCount;
			double t;
			byte[] mixArray = null;
			byte[] tc = null;
			mixArray = new byte[48];
			try
			{
				tickCount = (uint) System.Environment.TickCount;
				t = SBUtils.__Global.DateTimeToOADate(System.DateTime.Now);
				tc = BitConverter.GetBytes(tickCount);
				
				SBUtils.__Global.Move(tc, 0, mixArray, 0, 4);
				SBUtils.__Global.Move(tc, 0, mixArray, 12, 4);
				SBUtils.__Global.Move(tc, 0, mixArray, 24, 4);
				SBUtils.__Global.Move(tc, 0, mixArray, 36, 4);
				tc = BitConverter.GetBytes(t);
				SBUtils.__Global.Move(tc, 0, mixArray, 4, 8);
				SBUtils.__Global.Move(tc, 0, mixArray, 16, 8);
				SBUtils.__Global.Move(tc, 0, mixArray, 28, 8);
				SBUtils.__Global.Move(tc, 0, mixArray, 40, 8);
				RandomSeed(mixArray, 0, mixArray?.Length ?? 0);
			}
			finally
			{
				// Both arrays are released even if seeding throws.
				SBUtils.__Global.ReleaseArrays(ref mixArray, ref tc);
			}
		}
		
		/// <summary>
		/// Returns a new factory on every call; the callers in this class free it after one query.
		/// </summary>
		protected internal virtual object CreateSymmetricCryptoFactory()
		{
			object result = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory();
			return result;
		}
		
		protected override SBCryptoProv.TElCustomCryptoProviderOptions CreateOptions()
		{
			SBCryptoProv.TElCustomCryptoProviderOptions result;
			result = new TElBuiltInCryptoProviderOptions();
			return result;
		}
		
		/// <summary>
		/// Creates the two registries, the generator and both locks that every other member relies
		/// on.
		/// </summary>
		public override void  Init()
		{
			FKeys = new SBUtils.ArrayList();
			FContexts = new SBUtils.ArrayList();
			FRandom = new SBRandom.TElRandom();
			FRandomAccess = new SBSharedResource.TElSharedResource();
			FLock = new SBSharedResource.TElSharedResource();
		}

		/// <summary>
		/// Keys and contexts are cleared before the lists and FLock are freed, because ClearKeys
		/// and ClearContexts take FLock; all five fields end up null.
		/// </summary>
		public override void  Deinit()
		{
			ClearKeys();
			ClearContexts();
			object obj = FKeys;
			SBUtils.__Global.FreeAndNil(ref obj);
			FKeys = (SBUtils.ArrayList)obj;
			obj = FContexts;
			SBUtils.__Global.FreeAndNil(ref obj);
			FContexts = (SBUtils.ArrayList)obj;
			obj = FRandom;
			SBUtils.__Global.FreeAndNil(ref obj);
			FRandom = (SBRandom.TElRandom)obj;
			obj = FRandomAccess;
			SBUtils.__Global.FreeAndNil(ref obj);
			FRandomAccess = (SBSharedResource.TElSharedResource)obj;
			obj = FLock;
			SBUtils.__Global.FreeAndNil(ref obj);
			FLock = (SBSharedResource.TElSharedResource)obj;
		}
		
		/// <summary>
		/// Makes this provider class the default through its metaclass singleton.
		/// </summary>
		public static void  SetAsDefault()
		{
			MetaClass.fInstance.SetAsDefault();
		}
		
		/// <summary>
		/// Decides by algorithm family. Symmetric codes other than 0x7022 are checked by a
		/// short-lived factory, hash and MAC codes other than 0x7308 by the built-in hash function,
		/// and public-key codes against a fixed list; any other code is unsupported. Mode is not
		/// consulted.
		/// </summary>
		public override bool  IsAlgorithmSupported(int Algorithm, int Mode)
		{
			bool result;
			SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory f;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				if (Algorithm == 0x7022)
					result = true;
				else
				{
					// The factory is freed in the finally block even when the query throws.
					f = CreateSymmetricCryptoFactory() as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory;
					try
					{
						result = f.IsAlgorithmSupported(Algorithm);
					}
					finally
					{
						object obj = f;
						SBUtils.__Global.FreeAndNil(ref obj);
						f = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj;
					}
				}
			}
			else if (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm))
			{
				if (Algorithm == 0x7308)
					result = true;
				else
					result = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.IsAlgorithmSupported(Algorithm);
			}				
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				result = Algorithm == 0x7401 || Algorithm == 0x7402 || Algorithm == 0x7403 || Algorithm == 0x7407
				        || Algorithm == 0x7406 || Algorithm == 0x7409 || Algorithm == 0x7405 || Algorithm == 0x7404
				        || Algorithm == 0x740a;
			else
				result = false;

			return result;
		}
		
		/// <summary>
		/// An unresolvable OID gives false instead of throwing; AlgParams does not affect the
		/// lookup.
		/// </summary>
		public override bool  IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			bool result;
			int a;
			a = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			if (a != 0x7fff)
				result = IsAlgorithmSupported(a, Mode);
			else
				result = false;

			return result;
		}
		
		/// <summary>
		/// Decides support in stages. Algorithm-independent operations are allowed except 0xc,
		/// operations 0x5 and 0x3 are refused outright, and any other operation needs a supported
		/// algorithm. Key-driven operations also need a key, secret-key operations need one that is
		/// both secret and exportable, and operations 0x2 and 0x1 are refused for algorithms 0x7402
		/// and 0x7406. For example, operation 0x1 with algorithm 0x7402 and a usable key passes the
		/// key check and still returns false. Params is not consulted.
		/// </summary>
		public override bool  IsOperationSupported(int Operation, int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			bool result;
			if (SBCryptoProvUtils.__Global.IsAlgorithmIndependentOperation(Operation))
			{
				if (Operation == 0xc)
					result = false;
				else
					result = true;
			}
			else if (Operation == 0x5 || Operation == 0x3)
				result = false;
			else if (IsAlgorithmSupported(Algorithm, Mode))
			{
				if (SBCryptoProvUtils.__Global.IsKeyDrivenOperation(Operation))
				{
					if (Key != null)
					{
						if (SBCryptoProvUtils.__Global.IsSecretKeyOperation(Operation))
							result = Key.IsSecret && Key.IsExportable;
						else
							result = true;
					}
					else
						result = false;

					if (result)
					{
						if (Operation == 0x2 || Operation == 0x1)
							result = !(Algorithm == 0x7402 || Algorithm == 0x7406);
					}
				}
				else
					result = true;
			}
			else
				result = false;

			return result;
		}
		
		/// <summary>
		/// Unlike the other OID overloads, this one passes the resolved code on without checking
		/// for 0x7fff.
		/// </summary>
		public override bool  IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			bool result;
			int a;
			a = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			result = IsOperationSupported(Operation, a, Mode, Key, Params);
			return result;
		}
		
		/// <summary>
		/// Hash and MAC algorithms expose only their digest size in bits. Symmetric algorithms
		/// expose the default key size or block size from a temporary factory, and any other
		/// property ID for them returns null. All other algorithms throw. Values are returned as
		/// buffers built by GetBufferFromInteger.
		/// </summary>
		public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			byte[] result = null;
			int defSize = 0;
			int defBlockSize = 0;
			SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory f;
			if (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm))
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE))
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger(SBUtils.__Global.GetDigestSizeBits(Algorithm));
				else
					throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unknown algorithm property ({0})", PropID));
			}
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				f = CreateSymmetricCryptoFactory() as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory;
				try
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
					{
						// Both lengths are fetched together and only the requested one is
						// returned.
						f.GetDefaultKeyAndBlockLengths(Algorithm, ref defSize, ref defBlockSize);
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger(defSize);
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
					{
						f.GetDefaultKeyAndBlockLengths(Algorithm, ref defSize, ref defBlockSize);
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger(defBlockSize);
					}
				}
				finally
				{
					object obj = f;
					SBUtils.__Global.FreeAndNil(ref obj);
					f = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj;
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", Algorithm));

			return result;
		}
		
		/// <summary>
		/// Unlike IsAlgorithmSupported and GetAlgorithmClass, an unresolvable OID throws here, and
		/// the message gives the OID as text.
		/// </summary>
		public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
			byte[] result;
			int a;
			a = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			if (a != 0x7fff)
				result = GetAlgorithmProperty(a, Mode, PropID);
			else
			{
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", 
					SBStrUtils.__Global.OIDToStr(AlgOID)));
			}

			return result;
		}
		
		/// <summary>
		/// Maps a code to an integer class: 2 for symmetric codes 0x7001 and 0x700a, 1 for other
		/// symmetric codes, 3 for public-key codes, 4 for hash or MAC codes and 0 for anything
		/// else.
		/// </summary>
		public override int GetAlgorithmClass(int Algorithm)
		{
			int result;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				if (Algorithm == 0x7001 || Algorithm == 0x700a)
					result = 2;
				else
					result = 1;
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				result = 3;
			else if (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm))
				result = 4;
			else
				result = 0;

			return result;
		}
		
		/// <summary>
		/// An unresolvable OID maps to class 0, the same as an unknown code.
		/// </summary>
		public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
		{
			int result;
			int a;
			a = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			if (a != 0x7fff)
				result = GetAlgorithmClass(a);
			else
				result = 0;

			return result;
		}
		
		/// <summary>
		/// Lazily creates a provider in the global slot and registers it as a global object; later
		/// calls return the instance already stored there.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoProvider GetDefaultInstance()
		{
			if (__Global.BuiltInCryptoProv == null)
			{
				__Global.BuiltInCryptoProv = new TElBuiltInCryptoProvider();
				SBUtils.__Global.RegisterGlobalObject(__Global.BuiltInCryptoProv);
			}

			SBCryptoProv.TElCustomCryptoProvider result;
			result = __Global.BuiltInCryptoProv;
			return result;
		}
		
		/// <summary>
		/// Code-based entry point; the empty OID and parameter buffers make InternalCreateKey
		/// derive a symmetric key's OID from the code.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CreateKey(int Algorithm, int Mode, 
			SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey result;
			result = InternalCreateKey(Algorithm, Mode, SBUtils.__Global.EmptyBuffer(), SBUtils.__Global.EmptyBuffer(), Params);
			return result;
		}
		
		/// <summary>
		/// Passing 0x7fff makes InternalCreateKey resolve the algorithm from AlgOID; mode is fixed
		/// at 0.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, 
			SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey result;
			result = InternalCreateKey(0x7fff, 0, AlgOID, AlgParams, Params);
			return result;
		}
		
		/// <summary>
		/// Only keys registered with this provider can be cloned. The lookup and the registration
		/// of the clone take the lock separately, and Clone runs unlocked between them. The IndexOf
		/// check keeps the registry free of duplicates if Clone returns an object already listed,
		/// while DoCreateObject is raised either way.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CloneKey(SBCryptoProv.TElCustomCryptoKey Key)
		{
			SBCryptoProv.TElCustomCryptoKey result;
			int i;
			FLock.WaitToRead();
			try
			{
				i = FKeys.IndexOf(Key);
			}
			finally
			{
				FLock.Done();
			}

			// Keys from other providers and keys already released throw here instead of being
			// cloned.
			if (i < 0)
				throw new EElBuiltInCryptoProviderError("Invalid key material");

			result = Key.Clone(null);
			FLock.WaitToWrite();
			try
			{
				if (FKeys.IndexOf(result) < 0)
					FKeys.Add(result);

				DoCreateObject(result);
			}
			finally
			{
				FLock.Done();
			}

			return result;
		}
		
		/// <summary>
		/// Unregistered keys are ignored and the reference is left unchanged. A registered key is
		/// announced with DoDestroyObject, removed, freed, and the caller's reference is set to
		/// null.
		/// </summary>
		public override void  ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			FLock.WaitToWrite();
			try
			{
				int i = FKeys.IndexOf(Key);
				if (i >= 0)
				{
					DoDestroyObject(Key);
					FKeys.RemoveAt(i);
					object obj = Key;
					SBUtils.__Global.FreeAndNil(ref obj);
					Key = (SBCryptoProv.TElCustomCryptoKey)obj;
				}
			}
			finally
			{
				FLock.Done();
			}
		}
		
		/// <summary>
		/// Keys here have no persistent storage, so deleting does the same as releasing.
		/// </summary>
		public override void  DeleteKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			ReleaseKey(ref Key);
		}
		
		/// <summary>
		/// Decrypts the wrapped key with Key under the KeyAlgOID algorithm and creates a new key
		/// under EncKeyAlgOID whose value is the plaintext. Decrypt runs twice: the first pass,
		/// with a null output and a zero size, yields the needed length, the buffer is sized to it,
		/// and the second pass, the only one given the progress callback, fills it. The buffer is
		/// trimmed to the length the second pass reports before it becomes the key value.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, 
			int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, SBCryptoProv.TElCustomCryptoKey Key, 
			byte[] KeyAlgOID, byte[] KeyAlgParams, SBCryptoProv.TElCPParameters Params = null,
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoKey result;
			int outSz;
			byte[] Output = null;
			
			// Operation 9 must be supported for the unwrap algorithm and key; otherwise the method
			// throws without decrypting.
			if (IsOperationSupported(9, KeyAlgOID, KeyAlgParams, 0, Key, Params))
			{
				outSz = 0;
				Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize, ref Output, 
					0, ref outSz, Params, null, null);
				SBUtils.__Global.SetLength(ref Output, outSz);
				Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize, ref Output, 
					0, ref outSz, Params, ProgressFunc, ProgressData);
				SBUtils.__Global.SetLength(ref Output, outSz);
				result = CreateKey(EncKeyAlgOID, EncKeyAlgParams, Params);
				result.Value = Output;
			}
			else
				throw new EElBuiltInCryptoProviderError("Decryption failed");

			return result;
		}
		
		/// <summary>
		/// Builds a context, runs InternalEncryptInit on it, and registers it only if that
		/// succeeds. A throwing init frees the context and rethrows, so a caller never receives an
		/// unregistered context. The same create, init and register sequence repeats in each Init
		/// overload below.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext  EncryptInit(int Algorithm, int Mode,
			SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null,
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, Mode))
			{
				result = new TElBuiltInCryptoContext(Algorithm, Mode, Key, this, Params);
				try
				{
					InternalEncryptInit(result);
				}
				catch(System.Exception)
				{
					object obj = result;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}

				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", Algorithm));

			return result;
		}
		
		/// <summary>
		/// OID form of EncryptInit; the unsupported-algorithm error gives the OID as text.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext  EncryptInit(byte[] AlgOID,
			byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key,
			SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null,
			Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, Mode))
			{
				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, Mode, Key, this, Params);
				try
				{
					InternalEncryptInit(result);
				}
				catch(System.Exception)
				{
					object obj = result;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}

				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));

			return result;
		}
		
		/// <summary>
		/// Same sequence as EncryptInit, using InternalDecryptInit.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext  DecryptInit(int Algorithm, int Mode,
			SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null,
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, Mode))
			{
				result = new TElBuiltInCryptoContext(Algorithm, Mode, Key, this, Params);
				try
				{
					InternalDecryptInit(result);
				}
				catch(System.Exception)
				{
					object obj = result;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}

				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", Algorithm));

			return result;
		}
		
		public override SBCryptoProv.TElCustomCryptoContext  DecryptInit(byte[] AlgOID,
			byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key,
			SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null,
			Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, Mode))
			{
				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, Mode, Key, this, Params);
				try
				{
					InternalDecryptInit(result);
				}
				catch(System.Exception)
				{
					object obj = result;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}

				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));

			return result;
		}
		
		/// <summary>
		/// Signing contexts are always created with mode 0, and Detached is forwarded to
		/// InternalSignInit.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext  SignInit(int Algorithm,
			SBCryptoProv.TElCustomCryptoKey Key, bool Detached, SBCryptoProv.TElCPParameters Params = null,
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, 0))
			{
				result = new TElBuiltInCryptoContext(Algorithm, 0, Key, this, Params);
				try
				{
					InternalSignInit(result, Detached);
				}
				catch(System.Exception)
				{
					object obj = result;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}

				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", Algorithm));

			return result;
		}
		
		public override SBCryptoProv.TElCustomCryptoContext  SignInit(byte[] AlgOID,
			byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, bool Detached,
			SBCryptoProv.TElCPParameters Params = null, 
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, 0, Key, this, Params);
				try
				{
					InternalSignInit(result, Detached);
				}
				catch(System.Exception)
				{
					object obj = result;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}

				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));

			return result;
		}
		
		/// <summary>
		/// Mode is fixed at 0; SigSize chooses between plain and detached verification in
		/// InternalVerifyInit.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext  VerifyInit(int Algorithm,
			SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize,
			SBCryptoProv.TElCPParameters Params = null, 
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, 0))
			{
				result = new TElBuiltInCryptoContext(Algorithm, 0, Key, this, Params);
				try
				{
					InternalVerifyInit(result, SigBuffer, SigStartIndex, SigSize);
				}
				catch(System.Exception)
				{
					object obj = result;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}

				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", Algorithm));

			return result;
		}
		
		public override SBCryptoProv.TElCustomCryptoContext  VerifyInit(byte[] AlgOID, 
			byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, 
			int SigStartIndex, int SigSize, SBCryptoProv.TElCPParameters Params = null, 
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, 0, Key, this, Params);
				try
				{
					InternalVerifyInit(result, SigBuffer, SigStartIndex, SigSize);
				}
				catch(System.Exception)
				{
					object obj = result;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}

				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", 
					SBStrUtils.__Global.OIDToStr(AlgOID)));

			return result;
		}
		
		/// <summary>
		/// Symmetric contexts encrypt immediately through their cipher. Public-key contexts only
		/// append the input to the spool and report zero output, while a null OutBuffer is treated
		/// as a size query that gets OutSize 1 and spools nothing. Example: updates of 10 and 6
		/// bytes leave a 16-byte spool for EncryptFinal.
		/// </summary>
		public override void EncryptUpdate(SBCryptoProv.TElCustomCryptoContext Context,
			byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex,
			ref int OutSize, SBCryptoProv.TElCPParameters Params = null,
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			int outLen;
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctSymmetric)
				{
					(Context as TElBuiltInCryptoContext).FSymCrypto.EncryptUpdate(InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, 
						ref OutSize);
				}
				else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
				{
					if (OutBuffer != null)
					{
						// A null spool counts as empty, so the first append starts at offset 0.
						outLen = (Context as TElBuiltInCryptoContext).FSpool?.Length ?? 0; 
						SBUtils.__Global.SetLength(ref (Context as TElBuiltInCryptoContext).FSpool, outLen + InSize);
						SBUtils.__Global.Move(InBuffer, InStartIndex, (Context as TElBuiltInCryptoContext).FSpool, outLen, InSize);
						OutSize = 0;
					}
					else
						OutSize = 1;
				}        
				else
					throw new EElBuiltInCryptoProviderError("Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError("Invalid context");
		}
		
		/// <summary>
		/// Decryption counterpart of EncryptUpdate, with the same spooling and size-query rules.
		/// </summary>
		public override void DecryptUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer,
			int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, 
			SBCryptoProv.TElCPParameters Params = null, 
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			int outLen;
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctSymmetric)
				{
					(Context as TElBuiltInCryptoContext).FSymCrypto.DecryptUpdate(InBuffer, InStartIndex, InSize, ref OutBuffer,
						OutStartIndex, ref OutSize);
				}
				else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
				{
					if (OutBuffer != null)
					{
						outLen = (Context as TElBuiltInCryptoContext).FSpool?.Length ?? 0;
						SBUtils.__Global.SetLength(ref (Context as TElBuiltInCryptoContext).FSpool, outLen + InSize);
						SBUtils.__Global.Move(InBuffer, InStartIndex, (Context as TElBuiltInCryptoContext).FSpool, 
							outLen, InSize);
						OutSize = 0;
					}
					else
						OutSize = 1;
				}
				else
					throw new EElBuiltInCryptoProviderError("Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError("Invalid context");
		}
		
		/// <summary>
		/// Signing streams data straight into the signer; as in the update methods above, a null
		/// OutBuffer only gets OutSize 1 and the data is not consumed.
		/// </summary>
		public override void SignUpdate(SBCryptoProv.TElCustomCryptoContext Context,
			byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex,
			ref int OutSize, SBCryptoProv.TElCPParameters Params = null,
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
				{
					if (OutBuffer != null)
					{
						(Context as TElBuiltInCryptoContext).FPKICrypto.SignUpdate(InBuffer, InStartIndex, InSize);
						OutSize = 0;
					}
					else
						OutSize = 1;
				}
				else
					throw new EElBuiltInCryptoProviderError("Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError("Invalid context");
		}
		
		/// <summary>
		/// Same rules as SignUpdate, feeding the verifier.
		/// </summary>
		public override void VerifyUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer,
			int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, 
			SBCryptoProv.TElCPParameters Params = null, 
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
				{
					if (OutBuffer != null)
					{
						(Context as TElBuiltInCryptoContext).FPKICrypto.VerifyUpdate(InBuffer, InStartIndex, InSize);
						OutSize = 0;
					}
					else
						OutSize = 1;
				}
				else
					throw new EElBuiltInCryptoProviderError("Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError("Invalid context");
		}
		
		/// <summary>
		/// Symmetric contexts finish through their cipher. Public-key contexts encrypt the whole
		/// spool once into a scratch buffer to learn the output length. With a null Buffer that
		/// length is returned in Size; with a caller buffer the spool is encrypted a second time
		/// into Buffer, and Size is passed by reference to the encryptor. Example: a 128-byte
		/// result with a caller Size of 64 throws, while a Size of 256 receives the output.
		/// </summary>
		public override void EncryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, 
			int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, 
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			int outSize;
			TElBuiltInCryptoContext ctx;
			byte[] TmpBuf = null;
			try
			{
				if (Context is TElBuiltInCryptoContext)
				{
					if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctSymmetric)
					{
						(Context as TElBuiltInCryptoContext).FSymCrypto.FinalizeEncryption(ref Buffer, StartIndex, ref Size);
					}
					else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
					{
						ctx = Context as TElBuiltInCryptoContext;
						outSize = 0;
						ctx.FPKICrypto.Encrypt(ctx.FSpool, 0, ctx.FSpool?.Length ?? 0, ref TmpBuf, 0, ref outSize);
						if (Buffer == null)
						{
							Size = outSize;
							
							// A zero-length result is still reported as 1, so a size query never
							// returns 0.
							if (Size == 0)
								Size = 1;
						}
						else
						{
							// Size is the caller's capacity here. It is compared with the length
							// from the scratch run before any output is written.
							if (Size < outSize)
								throw new EElBuiltInCryptoProviderError("Buffer too small");

							(Context as TElBuiltInCryptoContext).FPKICrypto.Encrypt(ctx.FSpool, 0, ctx.FSpool?.Length ?? 0, ref Buffer, 
								StartIndex, ref Size);
						}
					}        
					else
						throw new EElBuiltInCryptoProviderError("Invalid context");
				}
				else
					throw new EElBuiltInCryptoProviderError("Invalid context");
			}
			finally
			{
				// The scratch buffer is released on every path, including the throws above.
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}
		
		/// <summary>
		/// Same two-pass approach as EncryptFinal, decrypting the spooled ciphertext.
		/// </summary>
		public override void DecryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, 
			int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, 
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			int outSize;
			TElBuiltInCryptoContext ctx;
			byte[] TmpBuf = null;
			try
			{
				if (Context is TElBuiltInCryptoContext)
				{
					if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctSymmetric)
					{
						(Context as TElBuiltInCryptoContext).FSymCrypto.FinalizeDecryption(ref Buffer, StartIndex, ref Size);
					}
					else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
					{
						ctx = Context as TElBuiltInCryptoContext;
						outSize = 0;
						ctx.FPKICrypto.Decrypt(ctx.FSpool, 0, ctx.FSpool?.Length ?? 0, ref TmpBuf, 0, ref outSize);
						if (Buffer == null)
						{
							Size = outSize;
							
							if (Size == 0)
								Size = 1;
						}
						else
						{
							if (Size < outSize)
								throw new EElBuiltInCryptoProviderError("Buffer too small");

							ctx.FPKICrypto.Decrypt(ctx.FSpool, 0, ctx.FSpool?.Length ?? 0, ref Buffer, StartIndex, ref Size);
						}
					}
					else
						throw new EElBuiltInCryptoProviderError("Invalid context");
				}
				else
					throw new EElBuiltInCryptoProviderError("Invalid context");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}
		
		/// <summary>
		/// The signature is produced once into a scratch buffer to get its length. If the caller
		/// supplied a buffer of at least that size, the signature is produced again into it. A null
		/// Buffer only gets the length, with 0 raised to 1.
		/// </summary>
		public override void SignFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, 
			int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, 
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			int outSz;
			byte[] TmpBuf = null;
			try
			{
				if (Context is TElBuiltInCryptoContext)
				{
					if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
					{
						outSz = 0;
						(Context as TElBuiltInCryptoContext).FPKICrypto.SignFinal(ref TmpBuf, 0, ref outSz);
						if (Buffer == null)
						{
							Size = outSz;
							
							if (Size == 0)
								Size = 1;
						}
						else
						{
							if (Size < outSz)
								throw new EElBuiltInCryptoProviderError("Buffer too small");

							(Context as TElBuiltInCryptoContext).FPKICrypto.SignFinal(ref Buffer, StartIndex, 
								ref Size);
						}
					}
					else
						throw new EElBuiltInCryptoProviderError("Invalid context");
				}
				else
					throw new EElBuiltInCryptoProviderError("Invalid context");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}
		
		/// <summary>
		/// With a caller buffer the verifier runs and its result is returned with Size 0; a null
		/// buffer is a size query that returns 3 with Size 1 and does not verify.
		/// </summary>
		public override int VerifyFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, 
			int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null,
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			int result;
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.cctPublicKey)
				{
					if (Buffer != null)
					{
						result = (Context as TElBuiltInCryptoContext).FPKICrypto.VerifyFinal();
						Size = 0;
					}
					else
					{
						result = 3;
						Size = 1;
					}
				}
				else
					throw new EElBuiltInCryptoProviderError("Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError("Invalid context");

			return result;
		}
		
		/// <summary>
		/// The code must be supported and also be a hash or MAC code. No internal init step runs,
		/// and the context is registered straight away.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext  HashInit(int Algorithm,
			SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null,
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, 0))
			{
				if (!SBConstants.__Global.IsHashAlgorithm(Algorithm) 
					&& !SBConstants.__Global.IsMACAlgorithm(Algorithm))
				{
					throw new EElBuiltInCryptoProviderError(String.Format("Unsupported hash algorithm ({0})", Algorithm));
				}

				result = new TElBuiltInCryptoContext(Algorithm, 0, Key, this, Params);
				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", Algorithm));

			return result;
		}
		
		/// <summary>
		/// Applies the same checks as the code-based HashInit after resolving the OID; the context
		/// itself is built from the OID and parameters.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext  HashInit(byte[] AlgOID,
			byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key,
			SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null,
			Object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			int a;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				a = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
				if (!SBConstants.__Global.IsHashAlgorithm(a)
				    && !SBConstants.__Global.IsMACAlgorithm(a) && a != 0x7fff)
				{
					throw new EElBuiltInCryptoProviderError(String.Format("Unsupported hash algorithm ({0})", a));
				}

				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, 0, Key, this, Params);
				FLock.WaitToWrite();
				try
				{
					FContexts.Add(result);
					DoCreateObject(result);
				}
				finally
				{
					FLock.Done();
				}
			}
			else
			{
				throw new SBCryptoProv.EElCryptoProviderError(String.Format("Unsupported algorithm ({0})", 
					SBStrUtils.__Global.OIDToStr(AlgOID)));
			}

			return result;
		}
		
		/// <summary>
		/// Only contexts whose type is the hash type accept data; any other context throws.
		/// </summary>
		public override void HashUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer,
			int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null,
			SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType != TSBBuiltInCryptoContextType.cctHash)
					throw new EElBuiltInCryptoProviderError("Invalid context");

				(Context as TElBuiltInCryptoContext).FHashFunction.Update(Buffer, StartIndex, Size);
			}
			else
				throw new EElBuiltInCryptoProviderError("Invalid context");
		}
		
		/// <summary>
		/// Returns a copy of the digest from Finish, so the caller owns the returned array.
		/// </summary>
		public override byte[] HashFinal(SBCryptoProv.TElCustomCryptoContext Context,
			SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null,
			Object ProgressData = null)
		{
			byte[] result;
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType != TSBBuiltInCryptoContextType.cctHash)
					throw new EElBuiltInCryptoProviderError("Invalid context");

				result = SBUtils.__Global.CloneBuffer((Context as TElBuiltInCryptoContext).FHashFunction.Finish());
			}
			else
				throw new EElBuiltInCryptoProviderError("Invalid context");

			return result;
		}
		
		/// <summary>
		/// Contexts not of the built-in type throw. Built-in contexts missing from the registry are
		/// ignored and the reference is left as it is.
		/// </summary>
		public override void ReleaseCryptoContext(ref SBCryptoProv.TElCustomCryptoContext Context)
		{
			int i;
			if (Context is TElBuiltInCryptoContext)
			{
				FLock.WaitToWrite();
				try
				{
					i = FContexts.IndexOf(Context);
					if (i >= 0)
					{
						DoDestroyObject(Context);
						FContexts.RemoveAt(i);
						object obj = Context;
						SBUtils.__Global.FreeAndNil(ref obj);
						Context = (SBCryptoProv.TElCustomCryptoContext)obj;
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				throw new EElBuiltInCryptoProviderError("Invalid context");
		}
		
		/// <summary>
		/// No key storage is offered: creation returns null, and release and delete do nothing.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyStorage CreateKeyStorage(bool Persistent, 
			SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKeyStorage result = null;
			return result;
		}
		
		public override void ReleaseKeyStorage(ref SBCryptoProv.TElCustomCryptoKeyStorage KeyStorage)
		{
		}
		
		public override void DeleteKeyStorage(ref SBCryptoProv.TElCustomCryptoKeyStorage KeyStorage)
		{
		}
		
		/// <summary>
		/// Replaces the generator with a fresh one, then seeds it first with the caller's data and
		/// then with the time-based mix from RandomSeedTime, all while holding the generator's
		/// write lock.
		/// </summary>
		public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize,
			SBCryptoProv.TElCPParameters Params = null)
		{
			FRandomAccess.WaitToWrite();
			try
			{
				object obj = FRandom;
				SBUtils.__Global.FreeAndNil(ref obj);
				FRandom = (SBRandom.TElRandom)obj;
				FRandom = new SBRandom.TElRandom();
				RandomSeed(BaseData, BaseStartIndex, BaseDataSize);
				RandomSeedTime();
			}
			finally
			{
				FRandomAccess.Done();
			}
		}
		
		public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
		{
			FRandomAccess.WaitToWrite();
			try
			{
				// The seed range is copied out first, so the generator receives only the DataSize
				// bytes that start at DataStartIndex.
				FRandom.Seed(SBUtils.__Global.CloneBuffer(Data, DataStartIndex, DataSize));
			}
			finally
			{
				FRandomAccess.Done();
			}
		}
		
		/// <summary>
		/// Buffer is not resized here; the random bytes are copied into it starting at StartIndex.
		/// </summary>
		public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
		{
			FRandomAccess.WaitToWrite();
			try
			{
				// The generator fills a temporary buffer, which is copied into Buffer at StartIndex.
				byte[] tmp = new byte[Size];
				FRandom.Generate(ref tmp, Size);
				SBUtils.__Global.Move(tmp, 0, Buffer, StartIndex, Size);
				SBUtils.__Global.ReleaseArray(ref tmp);
			}
			finally
			{
				FRandomAccess.Done();
			}
		}
		
		/// <summary>
		/// Reads 4 random bytes as a signed 32-bit integer. A non-zero MaxValue reduces it with %,
		/// which keeps the sign of the dividend, so for MaxValue 10 the result lies from -9 to 9. A
		/// MaxValue of 0 returns the raw value.
		/// </summary>
		public override int RandomGenerate(int MaxValue)
		{
			int result;
			byte[] Value = null;
			FRandomAccess.WaitToWrite();
			try
			{
				Value = new byte[4];
				FRandom.Generate(ref Value, 4);
		
				result = BitConverter.ToInt32(Value, 0);
				if (MaxValue != 0)
					result %= MaxValue;
			}
			finally
			{
				FRandomAccess.Done();
				SBUtils.__Global.ReleaseArray(ref Value);
			}
		
			return result;
		}
		
		/// <summary>
		/// Singleton metaclass through which the provider type is instantiated and made the
		/// default.
		/// </summary>
		public class MetaClass : SBCryptoProv.TElBlackboxCryptoProvider.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			
			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override Type ActualType
			{
				get
				{
					return typeof(TElBuiltInCryptoProvider);
				}
			}

			public override void SetAsDefault()
			{
				DoSetAsDefault(Instance);
			}

			/// <summary>
			/// The factory methods reach the protected internal constructors, so outside code
			/// creates providers through the metaclass or GetDefaultInstance.
			/// </summary>
			public override object @new()
			{
				return (new TElBuiltInCryptoProvider());
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProviderOptions Options)
			{
				return (new TElBuiltInCryptoProvider(Options));
			}
		}
		
		public override SBCryptoProv.TElCustomCryptoProvider.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		/// <summary>
		/// The constructors do no setup of their own; the working fields are created by Init.
		/// </summary>
		protected internal TElBuiltInCryptoProvider() : base()
		{ 
		}

		protected internal TElBuiltInCryptoProvider(SBCryptoProv.TElCustomCryptoProviderOptions Options) : base(Options)
		{ 
		}
	}
}
