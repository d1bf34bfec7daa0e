/*
 * Supplies the shared cryptographic steps for PKCS#7 message processing: RSA, RSA-OAEP and GOST
 * 2001 key transport, RSA signing, signature checks for RSA, RSA-PSS, DSA, ECDSA and GOST, and
 * streamed hashing and HMAC with progress reporting. EncryptKey and DecryptKey pick a
 * per-algorithm method, from the certificate's public-key algorithm code or from the recipient's
 * key-encryption OID, and FillRecipient builds a complete recipient entry on top of EncryptKey.
 * Crypto objects are created through the shared crypto provider manager and freed in finally
 * blocks. The digest and MAC routines read a byte range, a data source or the content parts of
 * signed or authenticated data, and call DoProgress after each chunk so a handler can cancel; a
 * cancel surfaces as EElMessageUserCancelledError.
 */
using System;
using System.Collections;

using SBConstants;
using SBTypes;
using SBUtils;
using SBAlgorithmIdentifier;
using SBASN1Tree;
using SBHashFunction;
using SBPKCS7;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBX509;

namespace SBMessages
{
	/// <summary>
	/// Base component that holds the settings used by the helpers below (provider manager, key
	/// alignment, OAEP choice, GOST parameter set, progress handler). Most helpers report failure
	/// by returning false rather than by throwing.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElMessageProcessor  : TSBControlBase
	{
		/// <summary>
		/// Progress handler; it may hold several combined delegates, added and removed through the
		/// OnProgress event.
		/// </summary>
		protected internal SBUtils.TSBProgressEvent FOnProgress;
		/// <summary>
		/// Holds the message of the last exception caught by CalculateDigest; the constructor
		/// starts it as an empty string.
		/// </summary>
		protected internal string FErrorInfo;
		/// <summary>
		/// Passed to every RSA, DSA, ECDSA, GOST signature-check and hash object created here, so
		/// all of them use the same providers.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		/// <summary>
		/// When true, AlignEncrypted left-pads an RSA-encrypted key with zeros up to the modulus
		/// length.
		/// </summary>
		protected internal bool FAlignEncryptedKey;
		/// <summary>
		/// Encryption parameter set for GOST. FillRecipient fills it from the certificate when it
		/// is empty, and the value then stays for later calls.
		/// </summary>
		protected internal byte[] FGOSTParamSet;
		/// <summary>
		/// Together with a certificate algorithm code of 0, this makes EncryptKey and FillRecipient
		/// use OAEP instead of PKCS#1 key transport.
		/// </summary>
		protected bool FUseOAEP;

		/// <summary>
		/// The owner argument is not stored; only the error text is initialised here.
		/// </summary>
		public TElMessageProcessor(SBUtils.Component AOwner) : base()
		{
			FErrorInfo = "";
		}

		public TElMessageProcessor() : this((SBUtils.Component)null)
		{
		}

		/// <summary>
		/// Keeps its own copy of the buffer, so later changes to the caller's array do not reach
		/// FGOSTParamSet.
		/// </summary>
		protected internal void SetGOSTParamSet(byte[] V)
		{
			FGOSTParamSet = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Returns true to continue and false to stop. The handler sets its ref flag to true to ask
		/// for a cancel, so the flag is inverted on return. With no handler attached, the result is
		/// always true.
		/// </summary>
		protected internal bool DoProgress(long Total, long Current)
		{
			bool Accept;
			Accept = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Accept);
			return !Accept;
		}
		
		/// <summary>
		/// Callers treat a false from DoProgress as a request to abort; CalculateDigest rethrows
		/// this exception type instead of turning it into an error string.
		/// </summary>
		protected internal void RaiseCancelledByUserError()
		{
			throw new EElMessageUserCancelledError("Cancelled by user");
		}

		/// <summary>
		/// Left-pads an encrypted key with zero bytes so that its length equals the RSA modulus
		/// length. Example: with a 256-byte modulus and a 255-byte EK, the result is 256 bytes,
		/// with one zero byte followed by EK. The certificate key must be RSA key material, because
		/// the cast is used directly.
		/// </summary>
		protected byte[] AlignEncrypted(byte[] EK, SBX509.TElX509Certificate Certificate)
		{
			int EKActualSize, EKSize;
			byte[] Result = null;

			// Padding happens only when alignment is on and the key is shorter than the modulus;
			// otherwise a copy of EK is returned unchanged.
			if (FAlignEncryptedKey && ((EK == null ? 0 : EK.Length) < (((Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus == null ? 0 : (Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus.Length)))) 
			{
				EKSize = (((Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus == null ? 0 : (Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus.Length));
				// EKActualSize is the number of leading zero bytes, which is also the offset where
				// EK is copied.
				EKActualSize = EKSize - (EK == null ? 0 : EK.Length);
				SBUtils.__Global.SetLength(ref Result, EKSize);
				SBUtils.__Global.FillChar(Result, (Result == null ? 0 : Result.Length), (byte)0, 0);
				SBUtils.__Global.Move(EK, 0, Result, EKActualSize, (EK == null ? 0 : EK.Length));
			}
			else
				Result = SBUtils.__Global.CloneBuffer(EK);
			return Result;
		}

		/// <summary>
		/// Encrypts Key with the certificate's RSA public key using PKCS#1 type encryption. Any
		/// exception is swallowed and reported as false.
		/// </summary>
		protected bool EncryptRSA(byte[] Key, SBX509.TElX509Certificate Certificate, ref byte[] EncryptedKey)
		{
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA;
			SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial;
			int sz;
			bool Result = false;
			try 
			{
				RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try 
				{
					KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager);
					try 
					{
						// Copies the certificate key into a local key material object, so the
						// finally block can free it without touching the certificate.
						KeyMaterial.Assign(Certificate.KeyMaterial);
						RSA.KeyMaterial = KeyMaterial;
						RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						// The first Encrypt call, with size 0, reports the needed output length in
						// sz. The buffer is sized to that length, the call is repeated to fill it,
						// and the array is then trimmed to the length actually written.
						sz = 0;
						RSA.Encrypt(Key, 0, (Key == null ? 0 : Key.Length), ref EncryptedKey, 0, ref sz);
						SBUtils.__Global.SetLength(ref EncryptedKey, sz);
						RSA.Encrypt(Key, 0, (Key == null ? 0 : Key.Length), ref EncryptedKey, 0, ref sz);
						SBUtils.__Global.SetLength(ref EncryptedKey, sz);
					}
					finally
					{
						object TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)TempObj;
					}
				}
				finally
				{
					object TempObj1 = RSA;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)TempObj1;
				}
				// Reached only when no step threw; the key material and RSA objects have already
				// been freed by then.
				Result = true;
			}
			catch (Exception)
			{
			}
			return Result;
		}

		/// <summary>
		/// Same flow as EncryptRSA, but with the OAEP crypto type; any exception becomes false.
		/// </summary>
		protected bool EncryptRSAOAEP(byte[] Key, SBX509.TElX509Certificate Certificate, ref byte[] EncryptedKey)
		{
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA;
			SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial;
			int sz;
			bool Result = false;
			try 
			{
				RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try 
				{
					KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager);
					try 
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						RSA.KeyMaterial = KeyMaterial;
						RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;
						sz = 0;
						RSA.Encrypt(Key, 0, (Key == null ? 0 : Key.Length), ref EncryptedKey, 0, ref sz);
						SBUtils.__Global.SetLength(ref EncryptedKey, sz);
						RSA.Encrypt(Key, 0, (Key == null ? 0 : Key.Length), ref EncryptedKey, 0, ref sz);
						SBUtils.__Global.SetLength(ref EncryptedKey, sz);
					}
					finally
					{
						object TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)TempObj;
					}
				}
				finally
				{
					object TempObj1 = RSA;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)TempObj1;
				}
				Result = true;
			}
			catch (Exception)
			{
			}
			return Result;
		}

		/// <summary>
		/// Wraps a session key for a GOST 2001 recipient. A fresh key pair is generated on the
		/// recipient's parameter sets, the key is encrypted against the recipient's public key, and
		/// the result is DER-encoded together with the MAC, the parameter-set OID, the algorithm
		/// identifier, the new public key and the UKM.
		/// </summary>
		protected bool EncryptGOST2001(byte[] Key, SBX509.TElX509Certificate Certificate, ref byte[] EncryptedKey)
		{
			SBPublicKeyCrypto.TElGOST2001KeyMaterial KeyMaterial;
			SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto GOST;
			byte[] ESKey = null;
			byte[] UKM = null;
            byte[] CEKMac = null;
			byte[] Buff = null;
			byte[] Param = null;
			int Len;
			SBASN1Tree.TElASN1ConstrainedTag Tag = null,GOSTTag  = null,AlgsTag = null;
			SBASN1Tree.TElASN1SimpleTag SimpleTag = null;
			bool Result = false;
			try 
			{
				// The generated pair must use the same curve, digest and encryption parameter sets
				// as the recipient, so they are copied from the certificate before Generate.
				KeyMaterial = new SBPublicKeyCrypto.TElGOST2001KeyMaterial();
				GOST = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto();
				try 
				{
					KeyMaterial.ParamSet = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).ParamSet;
					KeyMaterial.DigestParamSet = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).DigestParamSet;
					KeyMaterial.EncryptionParamSet = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).EncryptionParamSet;
					KeyMaterial.Generate();
					GOST.KeyMaterial = KeyMaterial;
					// The certificate's public key is read into a 64-byte buffer and handed to the
					// cipher as the other party's key.
					Len = 64;
					SBUtils.__Global.SetLength(ref Param, Len);
					(Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).SavePublic(ref Param, 0, ref Len);
					GOST.EphemeralKey = Param;
					Len = 0;
					GOST.Encrypt(Key, 0, (Key == null ? 0 : Key.Length), ref ESKey, 0, ref Len);
					SBUtils.__Global.SetLength(ref ESKey, Len);
					GOST.Encrypt(Key, 0, (Key == null ? 0 : Key.Length), ref ESKey, 0, ref Len);
					SBUtils.__Global.SetLength(ref ESKey, Len);
					// A zero output length means that nothing was produced, so the method fails
					// before any encoding is done.
					if (Len == 0)
					{
						Result = false;
						return Result;
					}
					// The MAC and UKM produced by this Encrypt are copied out before the cipher
					// object is freed in the finally block.
					CEKMac = GOST.CEKMAC;
					UKM = GOST.UKM;
					// Param is reused here: it now receives the generated public key, which must
					// be exactly 64 bytes, because the decoder requires 64 bytes as well.
					Len = 64;
					SBUtils.__Global.SetLength(ref Param, Len);
					KeyMaterial.SavePublic(ref Param, 0, ref Len);
					if (Len != 64)
					{
						Result = false;
						return Result;
					}
				}
				finally
				{
					object TempObj = KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					KeyMaterial = (SBPublicKeyCrypto.TElGOST2001KeyMaterial)TempObj;
					object TempObj1 = GOST;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					GOST = (SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto)TempObj1;
				}
				// Builds SEQUENCE { SEQUENCE { OCTET STRING key, OCTET STRING mac }, [0] { OID,
				// [0] { algorithm identifier, BIT STRING public key }, OCTET STRING UKM } }, the
				// same layout that DecryptGOST2001 parses.
				Tag = new SBASN1Tree.TElASN1ConstrainedTag();
				try 
				{
					Tag.TagId = 48;
					GOSTTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					GOSTTag.TagId = 48;
					SimpleTag = GOSTTag.GetField(GOSTTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 4;
					SimpleTag.Content = ESKey;
				
					SimpleTag = GOSTTag.GetField(GOSTTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 4;
					SimpleTag.Content = CEKMac;

					GOSTTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					GOSTTag.TagId = 160;
					SimpleTag = GOSTTag.GetField(GOSTTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 6;
					SimpleTag.Content = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).EncryptionParamSet;

					AlgsTag = GOSTTag.GetField(GOSTTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					AlgsTag.TagId = 160;
					AlgsTag.AddField(true);
					Certificate.PublicKeyAlgorithmIdentifier.SaveToTag(AlgsTag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag);
					SimpleTag = AlgsTag.GetField(AlgsTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 3;
					// The BIT STRING content is one unused-bits byte of 0 and then an OCTET STRING
					// header (tag 4, one length byte) around the key. For a 64-byte key this gives
					// 67 bytes whose third byte is 64. A single length byte can hold sizes only up
					// to 127.
					SBUtils.__Global.SetLength(ref Buff, (Param == null ? 0 : Param.Length) + 3);
					SBUtils.__Global.Move(Param, 0, Buff, 3, (Param == null ? 0 : Param.Length));
					Buff[0] = (byte)0;
					Buff[1] = (byte)4;
					Buff[2] = (byte)(((Param == null ? 0 : Param.Length )));
					SimpleTag.Content = Buff;

					SimpleTag = GOSTTag.GetField(GOSTTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					SimpleTag.TagId = 4;
					SimpleTag.Content = UKM;

					// Two-pass save: the first call reports the encoded size, and the second
					// writes into a buffer of that size.
					Len = 0;
					Tag.SaveToBuffer(ref EncryptedKey, 0, ref Len);
					SBUtils.__Global.SetLength(ref EncryptedKey, Len);
					Tag.SaveToBuffer(ref EncryptedKey, 0, ref Len);
					SBUtils.__Global.SetLength(ref EncryptedKey, Len);
					Result = true;
				}
				finally
				{
					object TempObj2 = Tag;
					SBUtils.__Global.FreeAndNil(ref TempObj2);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj2;
				}
			}
			finally
			{
				// Runs on every exit, including the early false returns inside the try.
				SBUtils.__Global.ReleaseArrays(ref ESKey, ref UKM, ref CEKMac, ref Param, ref Buff);
			}
			return Result;
		}

		/// <summary>
		/// Produces a PKCS#1 signature over an already computed digest. The hash OID is set both as
		/// the prefix OID and as the hash algorithm, so the signer adds the algorithm prefix
		/// itself. Result starts as true and becomes false only when an exception is caught.
		/// </summary>
		protected bool SignRSA(SBX509.TElX509Certificate Certificate, byte[] Digest, byte[] OID, ref byte[] EncryptedDigest)
		{
			int sz;
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA;
			SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial;
			bool Result = true;
			try {
				RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try 
				{
					KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager);
					try 
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						RSA.KeyMaterial = KeyMaterial;
						RSA.UseAlgorithmPrefix = true;
						RSA.HashFuncOID = OID;
						RSA.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(OID, false);
						RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						// The input is treated as a finished digest, so the signer does not hash
						// Digest again.
						RSA.InputIsHash = true;
						sz = 0;
						RSA.SignDetached(Digest, 0, (Digest == null ? 0 : Digest.Length), ref EncryptedDigest, 0, ref sz);
						SBUtils.__Global.SetLength(ref EncryptedDigest, sz);
						RSA.SignDetached(Digest, 0, (Digest == null ? 0 : Digest.Length), ref EncryptedDigest, 0, ref sz);
						SBUtils.__Global.SetLength(ref EncryptedDigest, sz);
					}
					finally
					{
						object TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)TempObj;
					}
				}
				finally
				{
					object TempObj1 = RSA;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)TempObj1;
				}
			}
			catch (Exception)
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Recovers the session key from the recipient's encrypted key with the certificate's RSA
		/// key, using the default crypto type of the RSA object. The encrypted key is cloned first,
		/// so the recipient's buffer is not handed to the cipher.
		/// </summary>
		protected bool DecryptRSA(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, ref byte[] Key)
		{
			int sz;
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA;
			SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial;
			byte[] enc;
			bool Result = false;
			try 
			{
				RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try 
				{
					KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager);
					try 
					{
						KeyMaterial.Assign((SBCustomCrypto.TElKeyMaterial)Certificate.KeyMaterial);
						RSA.KeyMaterial = KeyMaterial;
						enc = SBUtils.__Global.CloneBuffer(Recipient.EncryptedKey);
						sz = 0;
						// Two-pass call as in EncryptRSA: the size is learned, the buffer
						// allocated, the data decrypted, and Key trimmed to the actual length.
						RSA.Decrypt(enc, 0, (enc == null ? 0 : enc.Length), ref Key, 0, ref sz);
						SBUtils.__Global.SetLength(ref Key, sz);
						RSA.Decrypt(enc, 0, (enc == null ? 0 : enc.Length), ref Key, 0, ref sz);
						SBUtils.__Global.SetLength(ref Key, sz);
						Result = true;
					}
					finally
					{
						object TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)TempObj;
					}
				}
				finally
				{
					object TempObj1 = RSA;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)TempObj1;
				}
			}
			catch (Exception)
			{
			}
			return Result;
		}

		/// <summary>
		/// OAEP form of DecryptRSA. It is picked by DecryptKey when the recipient's key-encryption
		/// OID maps to algorithm code 12. Exceptions become false.
		/// </summary>
		protected bool DecryptRSAOAEP(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, ref byte[] Key)
		{
			int sz;
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA;
			SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial;
			byte[] enc;
			bool Result;
			try 
			{
				RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try 
				{
					KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager);
					try 
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						RSA.KeyMaterial = KeyMaterial;
						RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;
						enc = SBUtils.__Global.CloneBuffer(Recipient.EncryptedKey);
						sz = 0;
						RSA.Decrypt(enc, 0, (enc == null ? 0 : enc.Length), ref Key, 0, ref sz);
						SBUtils.__Global.SetLength(ref Key, sz);
						RSA.Decrypt(enc, 0, (enc == null ? 0 : enc.Length), ref Key, 0, ref sz);
						SBUtils.__Global.SetLength(ref Key, sz);
						Result = true;
					}
					finally
					{
						object TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)TempObj;
					}
				}
				finally
				{
					object TempObj1 = RSA;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)TempObj1;
				}
			}
			catch (Exception)
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Applies the certificate's RSA public exponent and modulus to the signer's encrypted
		/// digest and extracts the digest value. If the recovered bytes parse as ASN.1, they must
		/// be a two-element SEQUENCE whose second element is an OCTET STRING, and that content is
		/// returned. If they do not parse, the raw recovered bytes are returned as the digest.
		/// </summary>
		protected bool DecryptRSAForSigner(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Signer Signer, ref byte[] Digest)
		{

			byte[] Modulus = null, Exponent = null;
			int ModulusSize, ExponentSize,DecSize;
			byte[] Decrypted = null;
			SBASN1Tree.TElASN1ConstrainedTag Tag = null,Tag1;
			bool Result;
			try 
			{
				Result = false;
				ModulusSize = 0;
				ExponentSize = 0;
				// The parameters are read in two passes: the first call, with empty buffers,
				// reports the sizes, and a size of zero or less on either value means the
				// certificate gave no usable RSA key.
				SBUtils.__Global.SetLength(ref Modulus, ModulusSize);
				SBUtils.__Global.SetLength(ref Exponent, ExponentSize);
				Certificate.GetRSAParams(ref Exponent, ref ExponentSize, ref Modulus, ref ModulusSize);
				if (ModulusSize <= 0 || ExponentSize <= 0)
				{
					Result = false;
					return Result;
				}
				SBUtils.__Global.SetLength(ref Modulus, ModulusSize);
				SBUtils.__Global.SetLength(ref Exponent, ExponentSize);
				if (!Certificate.GetRSAParams(ref Exponent, ref ExponentSize, ref Modulus, ref ModulusSize))
				{
					Result = false;
					return Result;
				}
				// The output buffer starts at the modulus length, and DecSize is updated to the
				// real length by Decrypt.
				DecSize = ModulusSize;
				SBUtils.__Global.SetLength(ref Decrypted, DecSize);
				if (!SBRSA.__Global.Decrypt(Signer.EncryptedDigest, Exponent, Modulus, ref Decrypted, ref DecSize, null))
				{
					Result = false;
					return Result;
				}
				SBUtils.__Global.SetLength(ref Decrypted, DecSize);

				Tag = new SBASN1Tree.TElASN1ConstrainedTag();
				try 
				{
					if ( Tag.LoadFromBuffer(Decrypted))
					{
						// The loaded container must hold a constructed first element, otherwise
						// the block is treated as invalid rather than as a raw digest.
						if (Tag.Count <= 0 || !Tag.GetField(0).IsConstrained )
						{
							Result = false;
							return Result;
						}
						Tag1 = Tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
						if ((Tag1.TagId != 48) || (Tag1.Count != 2))
						{
							Result = false;
							return Result;
						}
						if (Tag1.GetField(1).IsConstrained || (Tag1.GetField(1).TagId != 4))
						{
							Result = false;
							return Result;
						}
						// The first element of the SEQUENCE, normally the digest algorithm
						// identifier, is not checked against anything.
						Digest = ((Tag1.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content);
					}
					else
					{
						Digest = Decrypted;
					}
				}
				finally
				{
					object TempObj = Tag;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
				}
				Result = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Modulus, ref Exponent);
			}
			return Result;

		}

		/// <summary>
		/// Unwraps a GOST 2001 session key from the recipient's encrypted key. The method parses
		/// the layout written by EncryptGOST2001, checks that the sender's algorithm parameter sets
		/// match the recipient's key-encryption identifier, and then decrypts with the certificate
		/// key, the sender's public key, the UKM and the MAC. Every structural mismatch returns
		/// false.
		/// </summary>
		protected bool DecryptGOST2001(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, ref byte[] Key)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag, Tag1;
			byte[] ESKey = null, EncryptedSessionKey = null, t_CEKMac = null, t_UKM = null, USKey;
			SBAlgorithmIdentifier.TElAlgorithmIdentifier Alg;
			SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier GOSTAlg03, GOSTAlg05;
			SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto GOST;
			int len = 0;
			bool Result = false;
			ESKey = SBUtils.__Global.CloneBuffer(Recipient.EncryptedKey);
			Tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try 
			{
				// A negative return from LoadFromBufferSingle means the buffer did not parse, and
				// Result stays false.
				if (Tag.LoadFromBufferSingle(ESKey, 0, (ESKey == null ? 0 : ESKey.Length)) >= 0)
				{
					if (Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true))
					{
						Result = false;
						return Result;
					}
					Tag1 = Tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
					if (Tag1.Count != 2 || !Tag1.GetField(0).CheckType(48, true) || !Tag1.GetField(1).CheckType(160, true))
					{
						Result = false;
						return Result;
					}
					Tag1 = Tag1.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
					// The inner key SEQUENCE may have two or three elements; only the first two,
					// the encrypted key and the MAC, are read.
					if (Tag1.Count < 2 || Tag1.Count > 3)
					{
						Result = false;
						return Result;
					}
					if (!Tag1.GetField(0).CheckType(4, false))
					{
						Result = false;
						return Result;
					}
					EncryptedSessionKey = ((Tag1.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content);
					if (!Tag1.GetField(1).CheckType(4, false))
					{
						Result = false;
						return Result;
					}
					t_CEKMac = ((Tag1.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content);
					// Back at the top level, the second element (the [0] block) must hold exactly
					// three items: an OID, a nested [0] and the UKM.
					Tag1 = ((Tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(1) as SBASN1Tree.TElASN1ConstrainedTag);
					if (Tag1.Count != 3)
					{
						Result = false;
						return Result;
					}
					if (!Tag1.GetField(0).CheckType(6, false))
					{
						Result = false;
						return Result;
					}
					if (!Tag1.GetField(2).CheckType(4, false))
					{
						Result = false;
						return Result;
					}
					t_UKM = (Tag1.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content;
					if (!Tag1.GetField(1).CheckType(160, true))
					{
						Result = false;
						return Result;
					}
					// Inside the nested [0], the first element is the sender's algorithm
					// identifier and the second is a BIT STRING carrying the sender's public key.
					Tag1 = ((Tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).GetField(1) as SBASN1Tree.TElASN1ConstrainedTag;
					if (Tag1.Count != 2 || !Tag1.GetField(0).CheckType(48, true) || !Tag1.GetField(1).CheckType(3, false))
					{
						Result = false;
						return Result;
					}
					Alg = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(Tag1.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag);
					if (Alg == null)
					{
						Result = false;
						return Result;
					}
					try 
					{
						if (!(Alg is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier))
						{
							Result = false;
							return Result;
						}
						GOSTAlg03 = Alg as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier;
						GOSTAlg05 = Recipient.KeyEncryptionAlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier;
						// The public-key, encryption and digest parameter sets must all equal
						// those in the recipient's key-encryption identifier; any difference
						// returns false.
						if (!(SBUtils.__Global.CompareBufferType(GOSTAlg03.PublicKeyParamSet, GOSTAlg05.PublicKeyParamSet) && SBUtils.__Global.CompareBufferType(GOSTAlg03.EncryptionParamSet, GOSTAlg05.EncryptionParamSet) && SBUtils.__Global.CompareBufferType(GOSTAlg03.DigestParamSet, GOSTAlg05.DigestParamSet)))
						{
							Result = false;
							return Result;
						}
					}
					finally
					{
						// The parsed identifier is freed on every path, including the early
						// returns above.
						object TempObj = Alg;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Alg = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
					}
					// Strips the BIT STRING wrapping and the inner OCTET STRING header written by
					// the encoder; the remaining key must be exactly 64 bytes.
					USKey = SBUtils.__Global.TrimZeros((Tag1.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content);
					USKey = SBASN1Tree.__Global.ASN1ReadSimpleValue(USKey, ref len);
					if ((USKey == null ? 0 : USKey.Length) != 64)
					{
						Result = false;
						return Result;
					}
					GOST = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto();
					try 
					{
						// The certificate's key material is assigned directly, not copied, because
						// it must hold the private key needed to decrypt.
						GOST.KeyMaterial = Certificate.KeyMaterial;
						GOST.EphemeralKey = USKey;
						GOST.UKM = t_UKM;
						GOST.CEKMAC = t_CEKMac;
						len = 0;
						GOST.Decrypt(EncryptedSessionKey, 0, (EncryptedSessionKey == null ? 0 : EncryptedSessionKey.Length), ref Key, 0, ref len);
						SBUtils.__Global.SetLength(ref Key, len);
						GOST.Decrypt(EncryptedSessionKey, 0, (EncryptedSessionKey == null ? 0 : EncryptedSessionKey.Length), ref Key, 0, ref len);
						SBUtils.__Global.SetLength(ref Key, len);
						// A zero length from the second Decrypt pass counts as failure even when
						// no exception was raised.
						Result = len > 0;
					}
					finally
					{
						object TempObj1 = GOST;
						SBUtils.__Global.FreeAndNil(ref TempObj1);
						GOST = (SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto)TempObj1;
					}
				}
			}
			finally
			{
				object TempObj2 = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj2;
			}
			return Result;
		}

		/// <summary>
		/// Verifies a DSA signature over a precomputed digest with a copy of the certificate's key.
		/// Returns true only on SB_KEC_NO_ERROR; other error codes and exceptions give false.
		/// </summary>
		protected bool VerifyDSA(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Signer Signer, byte[] Digest)
		{
			SBPublicKeyCrypto.TElDSAPublicKeyCrypto DSA;
			SBPublicKeyCrypto.TElDSAKeyMaterial KeyMaterial;
			bool Result = false;
			try 
			{
				DSA = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(FCryptoProviderManager, null);
				try 
				{
					KeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial(FCryptoProviderManager);
					try 
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						DSA.InputIsHash = true;
						DSA.KeyMaterial = KeyMaterial;
						Result = (DSA.VerifyDetached(Digest, 0, (Digest == null ? 0 : Digest.Length), Signer.EncryptedDigest, 0, (Signer.EncryptedDigest == null ? 0 : Signer.EncryptedDigest.Length)) == SBPublicKeyCrypto.EElPublicKeyCryptoError.SB_KEC_NO_ERROR);
					}
					finally
					{
						object TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (SBPublicKeyCrypto.TElDSAKeyMaterial)TempObj;
					}
				}
				finally
				{
					object TempObj1 = DSA;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					DSA = (SBPublicKeyCrypto.TElDSAPublicKeyCrypto)TempObj1;
				}
			}
			catch (Exception)
			{
			}
			return Result;
		}

		/// <summary>
		/// Verifies an ECDSA signature. The verifier is built from the signer's signature
		/// algorithm, and its hash algorithm comes from the signer's digest OID, because the input
		/// is already a hash.
		/// </summary>
		protected bool VerifyECDSA(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Signer Signer, byte[] Digest)
		{
			SBPublicKeyCrypto.TElECDSAPublicKeyCrypto ECDSA;
			SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial;
			bool Result = false;
			try 
			{
				ECDSA = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(Signer.DigestEncryptionAlgorithm, FCryptoProviderManager);
				try 
				{
					KeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial(FCryptoProviderManager);
					try 
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						ECDSA.InputIsHash = true;
						ECDSA.KeyMaterial = KeyMaterial;
						ECDSA.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Signer.DigestAlgorithm, false);
						Result = (ECDSA.VerifyDetached(Digest, 0, (Digest == null ? 0 : Digest.Length), Signer.EncryptedDigest, 0, (Signer.EncryptedDigest == null ? 0 : Signer.EncryptedDigest.Length)) == SBPublicKeyCrypto.EElPublicKeyCryptoError.SB_KEC_NO_ERROR);
					}
					finally
					{
						object TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (SBPublicKeyCrypto.TElECKeyMaterial)TempObj;
					}
				}
				finally
				{
					object TempObj1 = ECDSA;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					ECDSA = (SBPublicKeyCrypto.TElECDSAPublicKeyCrypto)TempObj1;
				}
			}
			catch (Exception)
			{
			}
			return Result;
		}

		/// <summary>
		/// GOST 2001 signature check, built the same way as VerifyECDSA, from the signer's
		/// signature and digest algorithms. Any exception gives false.
		/// </summary>
		protected bool VerifyGOST2001(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Signer Signer, byte[] Digest)
		{
			SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto GOST;
			SBPublicKeyCrypto.TElGOST2001KeyMaterial KeyMaterial;
			bool Result = false;
			try 
			{
				GOST = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto(Signer.DigestEncryptionAlgorithm, FCryptoProviderManager);
				try 
				{
					KeyMaterial = new SBPublicKeyCrypto.TElGOST2001KeyMaterial(FCryptoProviderManager);
					try 
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						GOST.InputIsHash = true;
						GOST.KeyMaterial = KeyMaterial;
						GOST.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Signer.DigestAlgorithm, false);
						Result = (GOST.VerifyDetached(Digest, 0, (Digest == null ? 0 : Digest.Length), Signer.EncryptedDigest, 0, (Signer.EncryptedDigest == null ? 0 : Signer.EncryptedDigest.Length)) == SBPublicKeyCrypto.EElPublicKeyCryptoError.SB_KEC_NO_ERROR);
					}
					finally
					{
						object TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (SBPublicKeyCrypto.TElGOST2001KeyMaterial)TempObj;
					}
				}
				finally
				{
					object TempObj1 = GOST;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					GOST = (SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto)TempObj1;
				}
			}
			catch (Exception)
			{
			}
			return Result;
		}

		/// <summary>
		/// Verifies an RSA-PSS signature with the hash algorithm and salt size supplied by the
		/// caller. The certificate's key material is assigned directly, so only the RSA object is
		/// freed afterwards.
		/// </summary>
		protected bool VerifyRSAPSS(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Signer Signer, byte[] Digest, int HashAlgorithm, int SaltSize)
		{
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA;
			bool Result = false;
			try 
			{
				RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try 
				{
					RSA.KeyMaterial = Certificate.KeyMaterial;
					RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
					RSA.HashAlgorithm = HashAlgorithm;
					RSA.SaltSize = SaltSize;
					RSA.InputIsHash = true;
					Result = (RSA.VerifyDetached(Digest, 0, (Digest == null ? 0 : Digest.Length), Signer.EncryptedDigest, 0, (Signer.EncryptedDigest == null ? 0 : Signer.EncryptedDigest.Length)) == SBPublicKeyCrypto.EElPublicKeyCryptoError.SB_KEC_NO_ERROR );
				}
				finally
				{
					object TempObj = RSA;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)TempObj;
				}
			}
			catch (Exception)
			{
			}
			return Result;
		}

		/// <summary>
		/// Chooses key transport by the certificate's algorithm code. Code 12, or code 0 when
		/// FUseOAEP is set, goes to OAEP; code 0 otherwise goes to PKCS#1; code 24 goes to GOST
		/// 2001. Any other code returns false.
		/// </summary>
		protected bool EncryptKey(byte[] Key, SBX509.TElX509Certificate Certificate, ref byte[] EncryptedKey)
		{
			bool Result;
			if (Certificate.PublicKeyAlgorithm == 12 || 
				Certificate.PublicKeyAlgorithm == 0 && FUseOAEP)
				Result = EncryptRSAOAEP(Key, Certificate, ref EncryptedKey);
			else if (Certificate.PublicKeyAlgorithm == 0)
				Result = EncryptRSA(Key, Certificate, ref EncryptedKey);
			else if (Certificate.PublicKeyAlgorithm == 24)
				Result = EncryptGOST2001(Key, Certificate, ref EncryptedKey);
			else
				Result = false;
			return Result;
		}

		/// <summary>
		/// Decryption is chosen from the algorithm code of the recipient's key-encryption OID, not
		/// from FUseOAEP, so it follows whatever the sender recorded: 0 goes to PKCS#1, 12 to OAEP
		/// and 24 to GOST 2001.
		/// </summary>
		protected bool DecryptKey(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, ref byte[] Key)
		{
			int PK;
			bool Result;
			PK = SBConstants.__Global.GetPKAlgorithmByOID(Recipient.KeyEncryptionAlgorithm);
			if (PK == 0)
			{
				Result = DecryptRSA(Certificate, Recipient, ref Key);
			}
			else if (PK == 12)
			{
				Result = DecryptRSAOAEP(Certificate, Recipient, ref Key);
			}
			else if (PK == 24)
			{
				Result = DecryptGOST2001(Certificate, Recipient, ref Key);
			}
			else
				Result = false;
			return Result;
		}

		/// <summary>
		/// Lets a public-key crypto object, chosen by the recipient's key-encryption OID, unwrap
		/// the encrypted key directly into symmetric key material for the content-encryption
		/// algorithm and its parameters. Any failure, including a result that is not symmetric key
		/// material, sets Key to null and returns false.
		/// </summary>
		protected bool ImportEncryptedSymmetricKey(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, SBPKCS7.TElPKCS7Message Msg, ref SBSymmetricCrypto.TElSymmetricKeyMaterial Key)
		{
			SBPublicKeyCrypto.TElPublicKeyCrypto Key1 = null;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory;
			byte[] EK;
			SBCustomCrypto.TElKeyMaterial KeyMaterial;
			bool Result = false;
			try 
			{
				Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(FCryptoProviderManager);
				try 
				{
					// The factory is freed right away; the instance it created is owned here and
					// freed in the finally block below.
					Key1 = Factory.CreateInstance(Recipient.KeyEncryptionAlgorithm);
				}
				finally
				{
					object TempObj = Factory;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Factory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)TempObj;
				}
				try 
				{
					Key1.KeyMaterial = Certificate.KeyMaterial;
					EK = SBUtils.__Global.CloneBuffer(Recipient.EncryptedKey);
					KeyMaterial = Key1.DecryptKey(EK, 0, (EK == null ? 0 : EK.Length), Msg.EnvelopedData.EncryptedContent.ContentEncryptionAlgorithm, Msg.EnvelopedData.EncryptedContent.ContentEncryptionAlgorithmParams);
					if (!(KeyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial))
						throw new SBUtils.ESecureBlackboxError("");
					Key = KeyMaterial as SBSymmetricCrypto.TElSymmetricKeyMaterial;
					Result = true;
				}
				finally
				{
					object TempObj1 = Key1;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					Key1 = (SBPublicKeyCrypto.TElPublicKeyCrypto)TempObj1;
				}
			}
			catch (Exception)
			{
				Key = null;
			}
			return Result;
		}

		/// <summary>
		/// Fills a recipient entry: version 0, the certificate issuer and serial number, the
		/// key-encryption algorithm and parameters, and the encrypted key. The key-transport
		/// branches mirror EncryptKey, so the recorded algorithm matches the one actually used.
		/// </summary>
		protected bool FillRecipient(SBPKCS7.TElPKCS7Recipient Recipient, SBX509.TElX509Certificate Certificate, byte[] Key)
		{
			int i;
			byte[] EK = null;
			byte[] IssuerSerial;
			SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier OAEPAlg;
			bool Result = false;
			Recipient.Version = (byte)(0);
			IssuerSerial = SBX509.__Global.GetOriginalSerialNumber(Certificate);
			Recipient.Issuer.SerialNumber = ((byte[])IssuerSerial.Clone());
			Recipient.Issuer.Issuer.Count = Certificate.IssuerRDN.Count;
			// Each issuer RDN entry is copied with its OID, value, tag and group, so the recipient
			// keeps the same name structure as the certificate.
			for (i = 0; i < Certificate.IssuerRDN.Count; i++)
			{
				Recipient.Issuer.Issuer.set_OIDs(i, SBUtils.__Global.CloneBuffer(Certificate.IssuerRDN.get_OIDs(i)));
				Recipient.Issuer.Issuer[i] = SBUtils.__Global.CloneBuffer(Certificate.IssuerRDN[i]);
				Recipient.Issuer.Issuer.set_Tags(i, Certificate.IssuerRDN.get_Tags(i));
				Recipient.Issuer.Issuer.set_Groups(i, Certificate.IssuerRDN.get_Groups(i));
			}
			if (Certificate.PublicKeyAlgorithm == 12 || 
				Certificate.PublicKeyAlgorithm == 0 && FUseOAEP)
			{
				OAEPAlg = new SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier();
				try 
				{
					// The OAEP parameters are taken from the certificate's algorithm identifier,
					// then written out as the recipient's key-encryption parameters under the
					// RSA-OAEP OID.
					OAEPAlg.Assign(Certificate.PublicKeyAlgorithmIdentifier);
					Recipient.KeyEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAOAEP;
					Recipient.KeyEncryptionAlgorithmParams = OAEPAlg.WriteParameters();
				}
				finally
				{
					object TempObj = OAEPAlg;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					OAEPAlg = (SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier)TempObj;
				}
				if (!EncryptKey(Key, Certificate, ref EK))
				{
					Result = false;
					return Result;
				}
				Recipient.EncryptedKey = AlignEncrypted(EK, Certificate);
			}
			else if (Certificate.PublicKeyAlgorithm == 0)
			{
				// For plain PKCS#1 the OID for algorithm code 0 is written with an empty parameter
				// buffer.
				Recipient.KeyEncryptionAlgorithm = SBConstants.__Global.GetOIDByPKAlgorithm(0);
				Recipient.KeyEncryptionAlgorithmParams = SBUtils.__Global.EmptyBuffer();
				if (!EncryptKey(Key, Certificate, ref EK))
				{
					Result = false;
					return Result;
				}
				Recipient.EncryptedKey = AlignEncrypted(EK, Certificate);
			}
			else if (Certificate.PublicKeyAlgorithm == 24)
			{
				Recipient.KeyEncryptionAlgorithmIdentifier = new SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier();
				Recipient.KeyEncryptionAlgorithmIdentifier.Assign(Certificate.PublicKeyAlgorithmIdentifier);
				Recipient.KeyEncryptionAlgorithm = Recipient.KeyEncryptionAlgorithmIdentifier.AlgorithmOID;
				Recipient.KeyEncryptionAlgorithmParams = Recipient.KeyEncryptionAlgorithmIdentifier.WriteParameters();
				// The encryption parameter set is taken from the certificate only when none was
				// set before. Because the field is stored, the first GOST certificate's set
				// remains for later recipients unless SetGOSTParamSet changes it.
				if ((FGOSTParamSet == null ? 0 : FGOSTParamSet.Length) == 0)
				{
					FGOSTParamSet = (Certificate.PublicKeyAlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).EncryptionParamSet;
				}
				if (!EncryptKey(Key, Certificate, ref EK))
				{
					Result = false;
					return Result;
				}

				// The GOST output is a DER structure, not a raw RSA block, so it is copied without
				// modulus alignment.
				Recipient.EncryptedKey = ((byte[])EK.Clone());
			}
			else
			{
				Result = false;
				return Result;
			}
			Result = true;
			return Result;
		}

		/// <summary>
		/// Computes an HMAC with algorithm MacAlg and Key over a byte range, a data source, or the
		/// content parts of authenticated data, checked in that order. If Buffer is null and
		/// neither of the others applies, Mac is left unchanged and false is returned.
		/// </summary>
		protected bool CalculateMAC(byte[] Buffer, int StartIndex, int Size, byte[] Key, ref byte[] Mac, int MacAlg, object PKCS7Data = null, SBASN1Tree.TElASN1DataSource DataSource = null, bool FireOnProgress = false)
		{
			SBHashFunction.TElHMACKeyMaterial KeyMaterial;
			SBHashFunction.TElHashFunction Hash;
			int k;
			long i;
			int Ct;
			byte[] Buff = null;

			SBPKCS7.TElPKCS7AuthenticatedData ADP;
			long Total, Curl;
			bool Result = false;
			KeyMaterial = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			KeyMaterial.Key = ((byte[])Key.Clone());
			try 
			{
				// If the hash object cannot be created for MacAlg, the key material is freed here
				// and false is returned, because the later finally block is not reached.
				Hash = new SBHashFunction.TElHashFunction(MacAlg, KeyMaterial, FCryptoProviderManager, null);
			}
			catch (System.Exception)
			{
				object TempObj = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				KeyMaterial = (SBHashFunction.TElHMACKeyMaterial)TempObj;
				Result = false;
				return Result;
			}
			try 
			{
				Result = false;
				if (Buffer != null)
				{
					// When progress is on, it is reported at 0 and at Size around the single
					// Update, so a handler can cancel before or after the whole range is hashed.
					if (FireOnProgress && !DoProgress((Size == null ? 0 : Size), 0))
						RaiseCancelledByUserError();
					Hash.Update(Buffer, StartIndex, ((Size == null ? 0 : Size)));
					Mac = ((byte[])((byte[])Hash.Finish()).Clone());
					if (FireOnProgress && !DoProgress((Size == null ? 0 : Size), (Size == null ? 0 : Size)))
						RaiseCancelledByUserError();
					Result = true;
				}
				else if (DataSource != null)
				{
					if (FireOnProgress && !DoProgress(DataSource.Size, 0))
						RaiseCancelledByUserError();
					// Streams the source in 64 KB chunks. The read offset i advances by the count
					// actually read, so a short read continues at the right offset.
					SBUtils.__Global.SetLength(ref Buff, 65536);
					i = 0;
					while (i < DataSource.Size)
					{
						Ct = DataSource.Read(Buff, 0, (Buff == null ? 0 : Buff.Length), i);
						i += Ct;
						Hash.Update(Buff, 0, Ct);
						if (FireOnProgress && !DoProgress(DataSource.Size, i))
							RaiseCancelledByUserError();
					}
					SBUtils.__Global.ReleaseArray(ref Buff);
					Mac = ((byte[])((byte[])Hash.Finish()).Clone());
					Result = true;
				}
				else if (PKCS7Data is SBPKCS7.TElPKCS7AuthenticatedData)
				{
					ADP = PKCS7Data as SBPKCS7.TElPKCS7AuthenticatedData;
					Total = 0;
					Curl = 0;
					k = 0;
					// Total is the sum of all part sizes, found first so that progress during
					// reading can be reported against the whole content. For example, parts of 100
					// and 50 bytes give a Total of 150.
					while (k <= ADP.ContentPartCount - 1)
					{
						Total += ADP.get_ContentParts(k).Size;
						k++;
					}
					if (FireOnProgress && !DoProgress(Total, 0))
						RaiseCancelledByUserError();
					SBUtils.__Global.SetLength(ref Buff, 65536);
					k = 0;
					while (k <= ADP.ContentPartCount - 1)
					{
						i = 0;
						while (i < ADP.get_ContentParts(k).Size)
						{
							Ct = ADP.get_ContentParts(k).Read(Buff, 0, (Buff == null ? 0 : Buff.Length), i);
							i += Ct;
							Curl += Ct;
							Hash.Update(Buff, 0, Ct);
							if (FireOnProgress && !DoProgress(Total, Curl))
								RaiseCancelledByUserError();
						}
						k++;
					}
					SBUtils.__Global.ReleaseArray(ref Buff);
					Mac = ((byte[])((byte[])Hash.Finish()).Clone());
					Result = true;
				}
			}
			finally
			{
				object TempObj1 = Hash;
				SBUtils.__Global.FreeAndNil(ref TempObj1);
				Hash = (SBHashFunction.TElHashFunction)TempObj1;
				object TempObj2 = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				KeyMaterial = (SBHashFunction.TElHMACKeyMaterial)TempObj2;
			}
			return Result;
		}

		/// <summary>
		/// Feeds one input into every hash in HashFunctions, then clears Digests and adds one
		/// finished digest per hash, in list order. The input is chosen in this order: a byte range
		/// when Size &gt; 0, a data source, the parts of signed data, then the parts of
		/// authenticated data. If none applies, the digests of empty input are produced.
		/// </summary>
		protected void CalculateDigests(byte[] Buffer, int StartIndex, int Size, SBUtils.ArrayList HashFunctions, SBUtils.ArrayList Digests, object PKCS7Data = null, SBASN1Tree.TElASN1DataSource DataSource = null, bool FireOnProgress = false)
		{
			int k;
			SBPKCS7.TElPKCS7SignedData PKCS7;
			SBPKCS7.TElPKCS7AuthenticatedData ADP;
			long i, Total, Curl;
			int Ct;
			byte[] Buff = null;
			// A single 32 KB buffer is shared by all the streamed branches and released in the
			// finally block.
			SBUtils.__Global.SetLength(ref Buff, 32768);
			try 
			{
				if (Size > 0)
				{
					if (FireOnProgress && !DoProgress((Size == null ? 0 : Size), 0))
						RaiseCancelledByUserError();
					UpdateHashFunctions(Buffer, StartIndex, ((Size == null ? 0 : Size)), HashFunctions);
					if (FireOnProgress && !DoProgress((Size == null ? 0 : Size), (Size == null ? 0 : Size)))
						RaiseCancelledByUserError();
				}
				else if (DataSource != null)
				{
					if (FireOnProgress && !DoProgress(DataSource.Size, 0))
						RaiseCancelledByUserError();
					i = 0;
					while (i < DataSource.Size)
					{
						Ct = DataSource.Read(Buff, 0, (Buff == null ? 0 : Buff.Length), i);
						i += Ct;
						UpdateHashFunctions(Buff, 0, Ct, HashFunctions);
						if (FireOnProgress && !DoProgress(DataSource.Size, i))
							RaiseCancelledByUserError();
					}
				}
				else if (PKCS7Data is SBPKCS7.TElPKCS7SignedData)
				{
					PKCS7 = PKCS7Data as SBPKCS7.TElPKCS7SignedData;
					Total = 0;
					Curl = 0;
					k = 0;
					while (k <= PKCS7.ContentPartCount - 1)
					{
						Total += PKCS7.get_ContentParts(k).Size;
						k++;
					}
					if (FireOnProgress && !DoProgress(Total, 0))
						RaiseCancelledByUserError();
					k = 0;
					while (k <= PKCS7.ContentPartCount - 1)
					{
						i = 0;
						while (i < PKCS7.get_ContentParts(k).Size)
						{
							Ct = PKCS7.get_ContentParts(k).Read(Buff, 0, (Buff == null ? 0 : Buff.Length), i);
							i += Ct;
							Curl += Ct;
							UpdateHashFunctions(Buff, 0, Ct, HashFunctions);
							if (FireOnProgress && !DoProgress(Total, Curl))
								RaiseCancelledByUserError();
						}
						k++;
					}
				}
				else if (PKCS7Data is SBPKCS7.TElPKCS7AuthenticatedData)
				{
					ADP = PKCS7Data as SBPKCS7.TElPKCS7AuthenticatedData;
					Total = 0;
					Curl = 0;
					k = 0;
					while (k <= ADP.ContentPartCount - 1)
					{
						Total += ADP.get_ContentParts(k).Size;
						k++;
					}
					if (FireOnProgress && !DoProgress(Total, 0))
						RaiseCancelledByUserError();
					k = 0;
					while (k <= ADP.ContentPartCount - 1)
					{
						i = 0;
						while (i < ADP.get_ContentParts(k).Size)
						{
							Ct = ADP.get_ContentParts(k).Read(Buff, 0, (Buff == null ? 0 : Buff.Length), i);
							i += Ct;
							Curl += Ct;
							UpdateHashFunctions(Buff, 0, Ct, HashFunctions);
							if (FireOnProgress && !DoProgress(Total, Curl))
								RaiseCancelledByUserError();
						}
						k++;
					}
				}
				// Finishing runs even when no input branch was taken, so Digests always gains
				// exactly one entry per hash function.
				Digests.Clear();
				k = 0;
				while (k <= HashFunctions.Count - 1)
				{
					Digests.Add((HashFunctions[k] as SBHashFunction.TElHashFunction).Finish());
					k++;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buff);
			}
		}

		/// <summary>
		/// Single-hash wrapper around CalculateDigests. It returns the digest for Alg, or an empty
		/// buffer with FErrorInfo set when something other than a user cancel fails; a user cancel
		/// is rethrown.
		/// </summary>
		protected byte[] CalculateDigest(byte[] Buffer, int StartIndex, int Size, int Alg, object PKCS7Data = null, SBASN1Tree.TElASN1DataSource DataSource = null, bool FireOnProgress = false)
		{
			SBUtils.ArrayList HashFunctions;
			SBHashFunction.TElHashFunction Hash;
			SBUtils.ArrayList Digests;
			byte[] Result;
			try 
			{
				HashFunctions = new SBUtils.ArrayList();
				Digests = new SBUtils.ArrayList();
				try 
				{
					Hash = new SBHashFunction.TElHashFunction(Alg, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager);
					try 
					{
						HashFunctions.Add(Hash);
						CalculateDigests(Buffer, StartIndex, Size, HashFunctions, Digests, PKCS7Data, DataSource, FireOnProgress);
						// The digest is cloned before the hash and list objects are freed in the
						// finally blocks below.
						if (Digests.Count > 0)
							Result = SBUtils.__Global.CloneArray(Digests[0] as byte[]);
						else
							Result = null;
					}
					finally
					{
						object TempObj = Hash;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Hash = (SBHashFunction.TElHashFunction)TempObj;
					}
				}
				finally
				{
					object TempObj1 = (SBUtils.ArrayList)HashFunctions;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					HashFunctions = (SBUtils.ArrayList)TempObj1;
					object TempObj2 = (SBUtils.ArrayList)Digests;
					SBUtils.__Global.FreeAndNil(ref TempObj2);
					Digests = (SBUtils.ArrayList)TempObj2;
				}
			}
			catch (EElMessageUserCancelledError)
			{
				throw;
			}
			catch(Exception E)
			{
				FErrorInfo = E.Message;
				Result = SBUtils.__Global.EmptyBuffer();
			}
			return Result;
		}

		/// <summary>
		/// Adapts DoProgress to the cancel-flag style of progress callbacks: a false from
		/// DoProgress becomes Cancel = true.
		/// </summary>
		protected void HandleProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
			Cancel = !DoProgress(Total, Current);
		}

		protected void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}

		/// <summary>
		/// Read-only message of the last failure caught by CalculateDigest; other helpers only
		/// return false and leave it unchanged.
		/// </summary>
		public string ErrorInfo {
			get {
				return FErrorInfo;
			}
		}
		
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager {
			get {
				return FCryptoProviderManager;
			}
			set {
				SetCryptoProviderManager(value);
			}
		}
		
		/// <summary>
		/// Read by AlignEncrypted, which FillRecipient uses only for the RSA and OAEP branches.
		/// </summary>
		public bool AlignEncryptedKey {
			get {
				return FAlignEncryptedKey;
			}
			set {
				FAlignEncryptedKey = value;
			}
		}
		
		/// <summary>
		/// Handlers are combined, so several subscribers can run in turn, and DoProgress sees the
		/// flag as it is after the last of them has run.
		/// </summary>
		public event SBUtils.TSBProgressEvent OnProgress {
			add {
				FOnProgress = (SBUtils.TSBProgressEvent)System.Delegate.Combine(FOnProgress, value);
			}
			remove {
				FOnProgress = (SBUtils.TSBProgressEvent)System.Delegate.Remove(FOnProgress, value);
			}
		}

		/// <summary>
		/// Passes the same chunk to each hash in list order, so all digests cover identical data.
		/// </summary>
		private void UpdateHashFunctions(byte[] Chunk, int ChunkStartIndex, int ChunkSize, SBUtils.ArrayList HashFunctions)
		{
			int I;
			for (I = 0; I <= HashFunctions.Count - 1; I++)
			{
				((SBHashFunction.TElHashFunction)HashFunctions[I]).Update(Chunk, ChunkStartIndex, ChunkSize);
			}
		}
	}
}
