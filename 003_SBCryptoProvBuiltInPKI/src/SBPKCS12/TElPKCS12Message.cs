/*
 * Reads and writes PKCS #12-style containers of certificates, CRLs and private keys, all protected
 * by one shared password. LoadFromBuffer clears the stores and checks the outer version-3
 * sequence. It then passes the authenticated-safe bytes to ProcessAuthenticatedSafe, which routes
 * each ContentInfo through ProcessSafeContents into the per-bag handlers, verifies the optional
 * MAC, and attaches each parsed private key to a matching certificate. Saving runs the other way:
 * SaveToBuffer builds the outer sequence, SaveAuthenticatedSafe encodes the key, certificate and
 * CRL bags, and SaveMACData appends an HMAC over the result. Every cipher key, IV and MAC key
 * comes from DeriveKeyFromPassword using FPassword, and a save runs twice, first to estimate sizes
 * and then to fill the buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Security.Cryptography;
using SBUtils;
using SBPKCS7;
using SBCustomCertStorage;
using SBCRL;
using SBCRLStorage;
using SBX509;
using SBPublicKeyCrypto;
using SBRSA;
using SBRandom;
using SBDSA;
using SBHashFunction;
using SBMD;
using SBSymmetricCrypto;
using SBCryptoProv;
using SBASN1Tree;
using SBPKCS7Utils;
using SBTypes;
using SBConstants;
using SBSHA;
using SBStrUtils;
using SBMath;
using SBASN1;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBPKCS7.__Global;
using static SBPKCS7Utils.__Global;
using static SBStrUtils.__Global;
using static SBMath.__Global;
using static SBSHA.__Global;
using static SBMD.__Global;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;
using static SBPKCS12.__Global;

namespace SBPKCS12
{
	/// <summary>
	/// Instances are stateful. LoadFromBuffer replaces the stored contents, SaveToBuffer writes
	/// whatever the stores hold, and the password, iteration count and three algorithm ids
	/// configure both directions.
	/// </summary>
	public class TElPKCS12Message : TSBDisposableBase
	{
		/// <summary>
		/// Filled by ProcessMACData from the MAC structure of the last loaded buffer; the save path
		/// does not read them.
		/// </summary>
		private byte[] FDigestAlgorithm;
		private byte[] FDigestAlgorithmParams;
		private byte[] FDigest;
		/// <summary>
		/// FPrivateKeys, FPrivateKeyParams and FPrivateKeyAlgorithms are parallel lists. Each
		/// parsed key bag appends one entry to all three, so index i refers to the same key in each
		/// list.
		/// </summary>
		private ArrayList FPrivateKeys;
		private ArrayList FPrivateKeyParams;
		private ArrayList FPrivateKeyAlgorithms;
		private byte[] FSalt;
		private string FPassword;
		/// <summary>
		/// Set by SaveToBuffer when the caller passes no buffer or a zero size. The bag writers
		/// then skip key derivation and encryption and only compute lengths.
		/// </summary>
		private bool FEstimatingSize;
		/// <summary>
		/// On load, ProcessMACData overwrites this value, setting it to 1 when the MAC has no
		/// count. On save it is used for every PBE and for the MAC.
		/// </summary>
		private int FIterations;
		private TElMemoryCertStorage FCertificates;
		private TElMemoryCRLStorage FCRLs;
		/// <summary>
		/// These ids are looked up by GetOIDByPBEAlgorithm and GetKeyAndIVLengths when key,
		/// certificate and CRL bags are written.
		/// </summary>
		private int FKeyEncryptionAlgorithm;
		private int FCertEncryptionAlgorithm;
		private int FCRLEncryptionAlgorithm;
		private TElRandom FRandom;
		/// <summary>
		/// Local key id counter written into bag attributes. SaveToBuffer resets it, and it
		/// advances only after a certificate's key bag and cert bag are both written, so the pair
		/// carries the same id.
		/// </summary>
		private uint FLastKeyId;
		/// <summary>
		/// When true and the password is empty, every decrypt and MAC check is also retried with
		/// the quirk flag. With that flag, DeriveKeyFromPassword treats the two terminator bytes as
		/// the password.
		/// </summary>
		private bool FUseEmptyPasswordWorkaround;
		private TElCustomCryptoProviderManager FCryptoProviderManager;

		/// <summary>
		/// Parses the authenticated-safe bytes as one SEQUENCE of ContentInfo items and feeds each
		/// item to ProcessSafeContents, stopping at the first nonzero result. A load failure or
		/// more than one top-level element gives 7937. Any item that is not a constructed SEQUENCE
		/// returns 7942 at once. An empty SEQUENCE yields 0 with nothing stored.
		/// </summary>
		protected
			int ProcessAuthenticatedSafe(byte[] Buffer)
		{
			int Result = 0;
			TElASN1ConstrainedTag Tag = null;
			TElASN1ConstrainedTag Contents = null;
			int i = 0;
			byte[] Mes = null;
			TElPKCS7Message M = null;
			try
			{
				Tag = new TElASN1ConstrainedTag();
				if (!Tag.LoadFromBuffer(Buffer))
				{
					Result = 7937;
					return Result;
				}
				if (Tag.Count != 1)
				{
					Result = 7937;
					return Result;
				}
				if (!Tag.GetField(0).IsConstrained || ((Tag.GetField(0).TagId) != (byte)SB_ASN1_SEQUENCE))
				{
					Result = 7942;
					return Result;
				}
				Contents = Tag.GetField(0) as TElASN1ConstrainedTag;
				Result = 0;
				// loop over all AuthenticatedSafes
				for (i = 0; (i < (Contents.Count)); ++i)
				{
					if ((Contents.GetField(i)).IsConstrained && ((Contents.GetField(i)).TagId == (byte)SB_ASN1_SEQUENCE))
					{
						int cs = 0;
						M = new TElPKCS7Message();
						try
						{
							// Each ContentInfo is re-encoded so TElPKCS7Message can parse it. The
							// call with an empty buffer reports the size in cs, the second call
							// fills the resized buffer, and the last SetLength trims it to the
							// written length.
							SetLength(ref Mes, cs);
							Contents.GetField(i).SaveToBuffer(ref Mes, ref cs);
							SetLength(ref Mes, cs);
							Contents.GetField(i).SaveToBuffer(ref Mes, ref cs);
							SetLength(ref Mes, cs);
							if (M.LoadFromBuffer(Mes) != 0)
							{
								Result = 7942;
								return Result;
							}
							// Data items are parsed as plain bags; EncryptedData items are
							// decrypted with the password first.
							Result = ProcessSafeContents(M);
						}
						finally
						{
							object tempObject2 = M;
							FreeAndNil(ref tempObject2);
							M = (TElPKCS7Message)tempObject2;
						}
						// Bags stored by earlier items stay stored when a later item fails.
						if (Result != 0)
						{
							break;
						}
					}
					else
					{
						Result = 7942;
						return Result;
					}
				}
			}
			finally
			{
				object tempObject5 = Tag;
				FreeAndNil(ref tempObject5);
				Tag = (TElASN1ConstrainedTag)tempObject5;
				ReleaseArray(ref Mes);
			}
			return Result;
		}

		/// <summary>
		/// Checks MacData, SEQUENCE{SEQUENCE{algorithm, OCTET STRING digest}, OCTET STRING salt,
		/// optional INTEGER iterations}, against an HMAC over Buffer, the raw authenticated-safe
		/// content that LoadFromBuffer passes in. The parsed values go to FDigestAlgorithm,
		/// FDigestAlgorithmParams, FDigest, FSalt and FIterations, so a load with a MAC changes the
		/// Iterations property. Any shape mismatch gives 7943; a digest that no tried key
		/// reproduces gives 7953.
		/// </summary>
		protected
			int ProcessMACData(TElASN1ConstrainedTag Tag, byte[] Buffer)
		{
			TElASN1ConstrainedTag Digest = null;
			byte[] DKBuffer = null;
			byte[] MAC = null;
			TElHashFunction Hf = null;
			TElHMACKeyMaterial HK = null;
			bool[] Quirks = null;
			int i = 0;
			int Result = 0;
			try
			{
				if (((Tag.TagId) != (byte)SB_ASN1_SEQUENCE) || (Tag.Count < 2) || (Tag.Count > 3))
				{
					Result = 7943;
					return Result;
				}
				if (!(Tag.GetField(0)).IsConstrained || ((Tag.GetField(0)).TagId != (byte)SB_ASN1_SEQUENCE))
				{
					Result = 7943;
					return Result;
				}
				Digest = Tag.GetField(0) as TElASN1ConstrainedTag;
				if (Digest.Count != 2)
				{
					Result = 7943;
					return Result;
				}
				if (ProcessAlgorithmIdentifier(Digest.GetField(0), ref FDigestAlgorithm, ref FDigestAlgorithmParams, false) != 0)
				{
					Result = 7943;
					return Result;
				}
				if ((Digest.GetField(1).IsConstrained) || ((Digest.GetField(1).TagId) != (byte)SB_ASN1_OCTETSTRING))
				{
					Result = 7943;
					return Result;
				}
				FDigest = (Digest.GetField(1) as TElASN1SimpleTag).Content;
				if ((Tag.GetField(1).IsConstrained) || ((Tag.GetField(1).TagId) != (byte)SB_ASN1_OCTETSTRING))
				{
					Result = 7943;
					return Result;
				}
				FSalt = (Tag.GetField(1) as TElASN1SimpleTag).Content;
				if (Tag.Count == 3)
				{
					if ((Tag.GetField(2).IsConstrained) || ((Tag.GetField(2).TagId) != (byte)SB_ASN1_INTEGER))
					{
						Result = 7943;
						return Result;
					}
					FIterations = BufToInt((Tag.GetField(2) as TElASN1SimpleTag).Content);
				}
				else
					FIterations = 1;
				// Quirks lists the derivation variants to try. Normally only one is tried; for an
				// empty password with the workaround enabled, a second pass derives the key with
				// the quirk flag set.
				if ((String.IsNullOrEmpty(FPassword)) && FUseEmptyPasswordWorkaround)
				{
					SetLength(ref Quirks, 2);
					Quirks[0] = false;
					Quirks[1] = true;
				}
				else
				{
					SetLength(ref Quirks, 1);
					Quirks[0] = false;
				}
				Result = 7953;
				// do another loop for empty password workaround
				for (i = 0; i < (Quirks.Length); i++)
				{
					// Id 3 with a 20-byte output is the same MAC key derivation SaveMACData
					// performs. The key is wrapped in HMAC key material for the TElHashFunction.
					DKBuffer = DeriveKeyFromPassword(FPassword, FSalt, 3, 28929, FIterations, 20, Quirks[i]);
					HK = new TElHMACKeyMaterial(null);
					HK.Key = DKBuffer;
					Hf = new TElHashFunction(29441, HK);
					Hf.Update(Buffer, 0, Buffer != null ? Buffer.Length : 0);
					MAC = Hf.Finish();
					object tempObject = Hf;
					FreeAndNil(ref tempObject);
					Hf = (TElHashFunction)tempObject;
					tempObject = HK;
					FreeAndNil(ref tempObject);
					HK = (TElHMACKeyMaterial)tempObject;
					// Lengths are compared first so CompareMem only sees buffers of equal size.
					// The first variant that matches sets Result to 0 and ends the loop.
					if (((MAC != null ? MAC.Length : 0) == (FDigest != null ? FDigest.Length : 0)) && (CompareMem(MAC, FDigest)))
					{
						Result = 0;
						break;
					}
				}
			}
			finally
			{
				ReleaseArray(ref DKBuffer);
				ReleaseArray(ref MAC);
				ReleaseArray(ref Quirks);
			}
			return Result;
		}

		/// <summary>
		/// Parses a SafeContents buffer, which must hold exactly one constructed SEQUENCE, and
		/// passes each element to ProcessSafeBag. An element that is not a constructed SEQUENCE
		/// aborts with 7944. Otherwise the first nonzero bag result stops the loop and is returned,
		/// and bags handled before it stay stored.
		/// </summary>
		protected
			int ProcessSafeBags(byte[] P)
		{
			int Result = 0;
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			TElASN1ConstrainedTag Contents = null;
			try
			{
				if (!Tag.LoadFromBuffer(P))
				{
					Result = 7944;
					return Result;
				}
				if ((Tag.Count != 1) || (!(Tag.GetField(0)).IsConstrained) || (((Tag.GetField(0)).TagId) != (byte)SB_ASN1_SEQUENCE))
				{
					Result = 7944;
					return Result;
				}
				Contents = Tag.GetField(0) as TElASN1ConstrainedTag;
				Result = 0;
				// loop over all SafeBags
				for (int i = 0; i < (Contents.Count); ++i)
				{
					if (!(Contents.GetField(i)).IsConstrained || ((Contents.GetField(i)).TagId != (byte)SB_ASN1_SEQUENCE))
					{
						Result = 7944;
						return Result;
					}
					Result = ProcessSafeBag(Contents.GetField(i) as TElASN1ConstrainedTag);
					if (Result != 0)
						break;
				}
			}
			finally
			{
				object tempObject = Tag;
				FreeAndNil(ref tempObject);
				Tag = (TElASN1ConstrainedTag)tempObject;
			}
			return Result;
		}

		/// <summary>
		/// Decodes PrivateKeyInfo, SEQUENCE{INTEGER version, AlgorithmIdentifier, OCTET STRING key,
		/// optional attributes}. It returns the algorithm OID, the raw key octets and a copy of the
		/// algorithm parameters. The version must be a single zero byte. A buffer that fails to
		/// load gives 7955, other shape errors give 7952, and an AlgorithmIdentifier failure is
		/// returned unchanged.
		/// </summary>
		protected
			int ProcessPrivateKeyInfo(byte[] Buffer, ref byte[] Algorithm, ref byte[] PrivateKey, ref byte[] PrivateKeyParams)
		{
			TElASN1ConstrainedTag Tag = null;
			TElASN1ConstrainedTag PKInfo = null;
			byte[] Params = null;
			// Default code for each structural check below that returns without setting its own.
			int Result = 7952;
			try
			{
				Tag = new TElASN1ConstrainedTag();
				if (!Tag.LoadFromBuffer(Buffer))
				{
					Result = 7955;
					return Result;
				}
				if (Tag.Count != 1)
				{
					return Result;
				}
				if (!(Tag.GetField(0).IsConstrained) || ((Tag.GetField(0)).TagId != (byte)SB_ASN1_SEQUENCE))
				{
					return Result;
				}
				PKInfo = Tag.GetField(0) as TElASN1ConstrainedTag;
				if ((PKInfo.Count < 3) || (PKInfo.Count > 4))
				{
					return Result;
				}
				if ((PKInfo.GetField(0).IsConstrained) || ((PKInfo.GetField(0)).TagId != (byte)SB_ASN1_INTEGER))
				{
					return Result;
				}
				if (!CompareContent((PKInfo.GetField(0) as TElASN1SimpleTag).Content, (TBufferTypeConst)'\0'))
				{
					return Result;
				}

				Result = ProcessAlgorithmIdentifier(PKInfo.GetField(1), ref Algorithm, ref Params, false);
				if (Result != 0)
					return Result;
				if ((PKInfo.GetField(2).IsConstrained) || ((PKInfo.GetField(2).TagId) != (byte)SB_ASN1_OCTETSTRING))
				{
					Result = 7952;
					return Result;
				}
				PrivateKey = (PKInfo.GetField(2) as TElASN1SimpleTag).Content;
				PrivateKeyParams = CloneBuffer(Params);
			}
			finally
			{
				object tempObject = Tag;
				FreeAndNil(ref tempObject);
				Tag = (TElASN1ConstrainedTag)tempObject;
				ReleaseArray(ref Params);
			}
			// Only the normal path gets here; early returns inside the try keep their codes after
			// the finally runs.
			Result = 0;
			return Result;
		}

		/// <summary>
		/// Routes a parsed ContentInfo by type. Data bags are parsed directly, EncryptedData bags
		/// are decrypted first, and any other type is rejected with 7944.
		/// </summary>
		protected
			int ProcessSafeContents(TElPKCS7Message Mes)
		{
			if (Mes.ContentType == TSBPKCS7ContentType.ctData)
			{
				return ProcessSafeBags(Mes.Data);
			}
			else
				if (Mes.ContentType == TSBPKCS7ContentType.ctEncryptedData)
			{
				return ProcessEncryptedSafeBags(Mes);
			}
			else
				return 7944;
		}

		/// <summary>
		/// Validates a SafeBag, SEQUENCE{OID, [0] value, optional attributes}, and dispatches on
		/// the OID to the shrouded key, certificate, key or CRL handler. Each branch requires the
		/// [0] wrapper to hold exactly one constructed element. The attributes field is not read. A
		/// bag whose OID matches none of the four is skipped with result 0, so unknown bag types do
		/// not fail a load.
		/// </summary>
		protected
			int ProcessSafeBag(TElASN1ConstrainedTag Tag)
		{
			if ((Tag.TagId) != (byte)SB_ASN1_SEQUENCE)
				return 7945;
			if ((Tag.Count < 2) || (Tag.Count > 3))
				return 7945;
			if ((Tag.GetField(0).IsConstrained) || ((Tag.GetField(0)).TagId != (byte)SB_ASN1_OBJECT))
				return 7945;
			// This is the same tag byte the writers emit as 0xA0 for the wrapper around a bag
			// value.
			if (!(Tag.GetField(1).IsConstrained) || ((Tag.GetField(1)).TagId != (byte)160))
				return 7945;
			byte[] Oid = (Tag.GetField(0) as TElASN1SimpleTag).Content;

			if (CompareContent(Oid, SB_OID_PKCS8_SHROUDED_KEY_BAG))
			{
				if (((Tag.GetField(1) as TElASN1ConstrainedTag).Count != 1) || !((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0).IsConstrained))
					return 7945;
				return ProcessShroudedKeyBag((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag);
			}
			else
			{
				if (CompareContent(Oid, SB_OID_CERT_BAG))
				{
					if (((Tag.GetField(1) as TElASN1ConstrainedTag).Count != 1) || !((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0).IsConstrained))
						return 7945;
					return ProcessCertBag((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag);
				}
				else
				{
					if (CompareContent(Oid, SB_OID_KEY_BAG))
					{
						if (((Tag.GetField(1) as TElASN1ConstrainedTag).Count != 1) || !((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0).IsConstrained))
							return 7945;
						return ProcessKeyBag((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag);
					}
					else
					{
						if (CompareContent(Oid, SB_OID_CRL_BAG))
						{
							if (((Tag.GetField(1) as TElASN1ConstrainedTag).Count != 1) || !((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0).IsConstrained))
								return 7945;
							return ProcessCRLBag((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag);
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Decrypts an encrypted key bag, SEQUENCE{AlgorithmIdentifier, OCTET STRING}, with the
		/// password and appends the decoded key to the three key lists. The algorithm OID must map
		/// to a PBE id with known key and IV lengths (7947 and 7948 otherwise). Shape errors give
		/// 7946. Failure to decrypt under every tried variant gives 7955, and a plaintext that is
		/// not a valid PrivateKeyInfo returns ProcessPrivateKeyInfo's code.
		/// </summary>
		protected
			int ProcessShroudedKeyBag(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag EncAlgo = null;
			byte[] AlgOid = null;
			byte[] Params = null;
			byte[] KeyBuffer = null;
			byte[] KeyDecodeParams = null;
			byte[] Salt = null;
			byte[] InitVec = null;
			byte[] OutBuf = null;
			byte[] PrivateKey = null;
			byte[] PKAlgOid = null;
			bool[] Quirks = null;
			int AlgId = 0;
			int i = 0, OutSize = 0, Iterations = 0, KeyLen = 0, IVLen = 0;
			bool Done = false;
			int Result = 0;
			try
			{
				Result = 7946;
				Done = false;
				if ((Tag.TagId) != (byte)SB_ASN1_SEQUENCE)
				{
					return Result;
				}
				if (Tag.Count != 2)
				{
					return Result;
				}
				if (ProcessAlgorithmIdentifier(Tag.GetField(0), ref AlgOid, ref Params, false) != 0)
				{
					return Result;
				}
				// GetPBEAlgorithmByOID returning 32767 is treated as an unsupported algorithm.
				AlgId = GetPBEAlgorithmByOID(AlgOid);
				if (AlgId == 32767)
				{
					Result = 7947;
					return Result;
				}
				if (!GetKeyAndIVLengths(AlgId, ref KeyLen, ref IVLen))
				{
					Result = 7948;
					return Result;
				}
				if ((Tag.GetField(1).IsConstrained) || ((Tag.GetField(1).TagId) != (byte)SB_ASN1_OCTETSTRING))
				{
					return Result;
				}
				EncAlgo = new TElASN1ConstrainedTag();
				try
				{
					// Params holds the encoded parameter element and must reparse as one
					// SEQUENCE{OCTET STRING salt, INTEGER iterations}.
					if (!EncAlgo.LoadFromBuffer(Params))
					{
						return Result;
					}
					if (EncAlgo.Count != 1)
					{
						return Result;
					}
					if (!(EncAlgo.GetField(0).IsConstrained) || ((EncAlgo.GetField(0).TagId) != (byte)SB_ASN1_SEQUENCE))
					{
						return Result;
					}
					if ((EncAlgo.GetField(0) as TElASN1ConstrainedTag).Count != 2)
					{
						return Result;
					}
					if ((((EncAlgo.GetField(0) as TElASN1ConstrainedTag).GetField(0).IsConstrained) || ((EncAlgo.GetField(0) as TElASN1ConstrainedTag).GetField(0).TagId != (byte)SB_ASN1_OCTETSTRING)) || ((EncAlgo.GetField(0) as TElASN1ConstrainedTag).GetField(1).IsConstrained) || ((EncAlgo.GetField(0) as TElASN1ConstrainedTag).GetField(1).TagId != (byte)SB_ASN1_INTEGER))
					{
						return Result;
					}
					Salt = ((EncAlgo.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content;
					Iterations = BufToInt(((EncAlgo.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1SimpleTag).Content);
					if ((String.IsNullOrEmpty(FPassword)) && FUseEmptyPasswordWorkaround)
					{
						SetLength(ref Quirks, 2);
						Quirks[0] = false;
						Quirks[1] = true;
					}
					else
					{
						SetLength(ref Quirks, 1);
						Quirks[0] = false;
					}
					Result = 7955;
					// do another loop for empty password workaround
					for (i = 0; i < (Quirks.Length); i++)
					{
						// InitVec is derived with Id 1 and KeyLen bytes and is passed in the key
						// position of the decrypt calls. KeyBuffer uses Id 2 and IVLen bytes and
						// is passed as the IV. The save path derives the same two values in the
						// same roles. Example: id 29187 gives a 24-byte key and an 8-byte IV.
						InitVec = DeriveKeyFromPassword(FPassword, Salt, 1, 28929, Iterations, KeyLen, Quirks[i]);
						KeyBuffer = DeriveKeyFromPassword(FPassword, Salt, 2, 28929, Iterations, IVLen, Quirks[i]);

						// OutBuf is sized to the ciphertext length because the plaintext is never
						// longer; the decrypt helpers set OutSize to the bytes actually written.
						OutSize = (Tag.GetField(1) as TElASN1SimpleTag).Content != null ? (Tag.GetField(1) as TElASN1SimpleTag).Content.Length : 0;
						SetLength(ref OutBuf, OutSize);
						// encrypted key length doesn't exceed encrypted key material length
						switch (AlgId)
						{
							case 29187:
								Done = Decrypt3DES((Tag.GetField(1) as TElASN1SimpleTag).Content, ref OutBuf, ref OutSize, InitVec, KeyBuffer);
								break;
							case 29188:
							case 29189:
								Done = DecryptRC2((Tag.GetField(1) as TElASN1SimpleTag).Content, ref OutBuf, ref OutSize, InitVec, KeyBuffer);
								break;
							case 29185:
							case 29186:
								// The RC4 helper takes only a key and no IV.
								Done = DecryptRC4((Tag.GetField(1) as TElASN1SimpleTag).Content, ref OutBuf, ref OutSize, InitVec);
								break;
							default:
								Result = 7948;
								return Result;
						}
						// A decrypt that throws, for example on a padding mismatch, reports false
						// and the next variant is tried. If none succeeds, Result stays 7955.
						if (!Done)
						{
							continue;
						}
						Result = 0;
						break;
					}
					if (Result != 0)
						return Result;
					// Trims to the plaintext length reported by the decrypt helper before parsing.
					SetLength(ref OutBuf, OutSize);
					Result = ProcessPrivateKeyInfo(OutBuf, ref PKAlgOid, ref PrivateKey, ref KeyDecodeParams);
					if (Result != 0)
					{
						return Result;
					}
					// Key, parameters and algorithm OID are appended together so the three lists
					// stay index-aligned.
					FPrivateKeys.Add(PrivateKey);
					FPrivateKeyParams.Add(KeyDecodeParams);
					FPrivateKeyAlgorithms.Add(PKAlgOid);
				}
				finally
				{
					object tempObject4 = EncAlgo;
					FreeAndNil(ref tempObject4);
					EncAlgo = (TElASN1ConstrainedTag)tempObject4;
				}
			}
			finally
			{
				ReleaseArray(ref AlgOid);
				ReleaseArray(ref PrivateKey);
				ReleaseArray(ref PKAlgOid);
				ReleaseArray(ref Params);
				ReleaseArray(ref KeyDecodeParams);
				ReleaseArray(ref InitVec);
				ReleaseArray(ref KeyBuffer);
				ReleaseArray(ref Salt);
				ReleaseArray(ref OutBuf);
				ReleaseArray(ref Quirks);
			}
			return Result;
		}

		/// <summary>
		/// Accepts a CertBag, SEQUENCE{OID certType, [0]{OCTET STRING}}, whose type must be the
		/// X.509 certificate OID (7951 otherwise). The octets are loaded into a new certificate
		/// that uses this object's crypto provider manager, and the certificate is added to
		/// FCertificates. The local instance is freed right after Add. Other shape errors return
		/// 7950.
		/// </summary>
		protected
			int ProcessCertBag(TElASN1ConstrainedTag Tag)
		{
			int Result = 7950;
			if (((Tag.TagId) != (byte)SB_ASN1_SEQUENCE) || (Tag.Count != 2))
			{
				return Result;
			}
			if ((Tag.GetField(0).IsConstrained) || ((Tag.GetField(0)).TagId != (byte)SB_ASN1_OBJECT))
			{
				return Result;
			}
			if (!(Tag.GetField(1).IsConstrained) || ((Tag.GetField(1)).TagId != (byte)160))
			{
				return Result;
			}
			if (!CompareContent((Tag.GetField(0) as TElASN1SimpleTag).Content, SB_OID_CERT_TYPE_X509))
			{
				Result = 7951;
				return Result;
			}
			if ((Tag.GetField(1) as TElASN1ConstrainedTag).Count != 1)
				return Result;
			if ((((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0)).IsConstrained) || ((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0).TagId != (byte)SB_ASN1_OCTETSTRING))
			{
				return Result;
			}
			var Cert = new TElX509Certificate(null);
			Cert.CryptoProviderManager = FCryptoProviderManager;
			Cert.LoadFromBuffer(((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content);
			FCertificates.Add(Cert, true);
			object tempObject = Cert;
			FreeAndNil(ref tempObject);
			Cert = (TElX509Certificate)tempObject;

			Result = 0;
			return Result;
		}

		/// <summary>
		/// Handles an unencrypted key bag. The tag is re-encoded to bytes with a size pass and a
		/// fill pass, so ProcessPrivateKeyInfo can parse it exactly as it parses decrypted shrouded
		/// keys. The result is appended to the three key lists.
		/// </summary>
		protected
			int ProcessKeyBag(TElASN1ConstrainedTag Tag)
		{
			byte[] PTData = null;
			byte[] Algo = null;
			byte[] KeyBuffer = null;
			byte[] Temp = null;
			int i;
			int Result = 0;

			try
			{
				i = 0;
				Tag.SaveToBuffer(ref PTData, ref i);
				SetLength(ref PTData, i);
				Tag.SaveToBuffer(ref PTData, ref i);
				SetLength(ref PTData, i);

				Result = ProcessPrivateKeyInfo(PTData, ref Algo, ref KeyBuffer, ref Temp);
				if (Result != 0)
				{
					return Result;
				}
				FPrivateKeys.Add(KeyBuffer);
				FPrivateKeyParams.Add(Temp);
				FPrivateKeyAlgorithms.Add(Algo);
			}
			finally
			{
				ReleaseArray(ref PTData);
				ReleaseArray(ref Algo);
				ReleaseArray(ref KeyBuffer);
				ReleaseArray(ref Temp);
			}
			return Result;
		}

		/// <summary>
		/// Mirrors ProcessCertBag for CRLs and requires SEQUENCE{OID crlType, [0]{OCTET STRING}}
		/// with the X.509 CRL type (7958 otherwise; other shape errors give 7957). A CRL whose
		/// LoadFromBuffer returns nonzero is dropped without an error, so the method still returns
		/// 0.
		/// </summary>
		protected
			int ProcessCRLBag(TElASN1ConstrainedTag Tag)
		{
			TElCertificateRevocationList CRL = null;
			byte[] CRLBuf = null;
			int Result = 7957;
			if (!Tag.CheckType(SB_ASN1_SEQUENCE, true))
				return Result;
			if (Tag.Count != 2)
			{
				return Result;
			}
			if ((Tag.GetField(0).IsConstrained) || ((Tag.GetField(0)).TagId != (byte)SB_ASN1_OBJECT))
			{
				return Result;
			}
			if (!(Tag.GetField(1).IsConstrained) || ((Tag.GetField(1)).TagId != (byte)160))
			{
				return Result;
			}
			if (!CompareContent((Tag.GetField(0) as TElASN1SimpleTag).Content, SB_OID_CRL_TYPE_X509))
			{
				Result = 7958;
				return Result;
			}
			if ((Tag.GetField(1) as TElASN1ConstrainedTag).Count != 1)
			{
				return Result;
			}
			if ((((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0)).IsConstrained) || ((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0).TagId != (byte)SB_ASN1_OCTETSTRING))
			{
				return Result;
			}

			CRLBuf = ((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content;
			CRL = new TElCertificateRevocationList(null);
			try
			{
				if (CRL.LoadFromBuffer(CRLBuf) == 0)
				{
					FCRLs.Add(CRL);
				}
			}
			finally
			{
				object tempObject = CRL;
				FreeAndNil(ref tempObject);
				CRL = (TElCertificateRevocationList)tempObject;
			}
			Result = 0;
			return Result;
		}

		/// <summary>
		/// Decrypts a PKCS #7 EncryptedData item with the password-derived key and IV and parses
		/// the plaintext as SafeContents. The content algorithm OID selects the PBE id, and
		/// ProcessPBEAlgorithmParams supplies the salt and iteration count (7949 if that fails).
		/// Any failure once the lengths are known, including errors from ProcessSafeBags, is
		/// reported as 7955, and bags stored before such an error stay stored.
		/// </summary>
		protected
			int ProcessEncryptedSafeBags(TElPKCS7Message Tag)
		{
			byte[] PBEParams = null;
			byte[] InitVec = null;
			byte[] KeyBuffer = null;
			byte[] OutBuf = null;
			int AlgId = 0, Iterations = 0, OutSize = 0, KeyLen = 0, IVLen = 0;
			bool[] Quirks = null;
			bool Done = false;
			int i = 0;
			int Result = 7955;
			try
			{

				AlgId = GetPBEAlgorithmByOID(Tag.EncryptedData.EncryptedContent.ContentEncryptionAlgorithm);
				if (AlgId == 32767)
				{
					Result = 7947;
					return Result;
				}
				if (!ProcessPBEAlgorithmParams(Tag.EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams, ref PBEParams, ref Iterations))
				{
					Result = 7949;
					return Result;
				}
				if (!GetKeyAndIVLengths(AlgId, ref KeyLen, ref IVLen))
				{
					Result = 7948;
					return Result;
				}
				if ((String.IsNullOrEmpty(FPassword)) && FUseEmptyPasswordWorkaround)
				{
					SetLength(ref Quirks, 2);
					Quirks[0] = false;
					Quirks[1] = true;
				}
				else
				{
					SetLength(ref Quirks, 1);
					Quirks[0] = false;
				}
				Result = 7955;
				// do another loop for empty password workaround
				for (i = 0; i < (Quirks.Length); i++)
				{
					// Same roles as in ProcessShroudedKeyBag: InitVec gets Id 1 and the key length
					// and goes in the key position, while KeyBuffer gets Id 2 and the IV length.
					InitVec = DeriveKeyFromPassword(FPassword, PBEParams, 1, 28929, Iterations, KeyLen, Quirks[i]);
					KeyBuffer = DeriveKeyFromPassword(FPassword, PBEParams, 2, 28929, Iterations, IVLen, Quirks[i]);

					// The output buffer is presized to the ciphertext length, which the plaintext
					// cannot exceed.
					OutSize = Tag.EncryptedData.EncryptedContent.EncryptedContent != null ? Tag.EncryptedData.EncryptedContent.EncryptedContent.Length : 0;
					SetLength(ref OutBuf, OutSize);
					// decrypted content length doesn't exceed encrypted content length
					switch (AlgId)
					{
						case 29187:
							Done = Decrypt3DES(Tag.EncryptedData.EncryptedContent.EncryptedContent, ref OutBuf, ref OutSize, InitVec, KeyBuffer);
							break;
						case 29188:
						case 29189:
							Done = DecryptRC2(Tag.EncryptedData.EncryptedContent.EncryptedContent, ref OutBuf, ref OutSize, InitVec, KeyBuffer);
							break;
						case 29185:
						case 29186:
							Done = DecryptRC4(Tag.EncryptedData.EncryptedContent.EncryptedContent, ref OutBuf, ref OutSize, InitVec);
							break;
						default:
							Done = false;
							break;
					}
					if (!Done)
					{
						continue;
					}
					Result = 0;
					break;
				}
				if (Result == 0)
				{
					SetLength(ref OutBuf, OutSize);
					Result = ProcessSafeBags(OutBuf);
				}
				// fix error code as errors returned by ProcessSafeBags 
				// are too general
				if (Result != 0)
				{
					Result = 7955;
				}
			}
			finally
			{
				ReleaseArray(ref PBEParams);
				ReleaseArray(ref InitVec);
				ReleaseArray(ref KeyBuffer);
				ReleaseArray(ref OutBuf);
				ReleaseArray(ref Quirks);
			}
			return Result;
		}

		/// <summary>
		/// Decrypts InBuffer in CBC mode with PKCS #5 padding into the caller's presized OutBuffer
		/// and sets OutSize to the plaintext length. Any exception is swallowed and reported as
		/// false, for example a padding check failing under a wrong key. Both crypto objects are
		/// freed after the try in either outcome.
		/// </summary>
		protected
			bool DecryptRC2(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key, byte[] IV)
		{
			TElRC2SymmetricCrypto Cr = null;
			TElSymmetricKeyMaterial KM = null;
			bool Result = false;
			Cr = new TElRC2SymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
			KM = new TElSymmetricKeyMaterial();
			try
			{
				Cr.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				KM.Key = Key;
				KM.IV = IV;
				Cr.KeyMaterial = KM;
				Cr.Decrypt(InBuffer, 0, InBuffer != null ? InBuffer.Length : 0, ref OutBuffer, 0, ref OutSize);
				Result = true;
			}
			catch (Exception)
			{
			}
			object tempObject = Cr;
			FreeAndNil(ref tempObject);
			Cr = (TElRC2SymmetricCrypto)tempObject;
			tempObject = KM;
			FreeAndNil(ref tempObject);
			KM = (TElSymmetricKeyMaterial)tempObject;
			return Result;
		}

		/// <summary>
		/// Same contract as DecryptRC2, using the triple-DES class: CBC mode, PKCS #5 padding, and
		/// false on any exception.
		/// </summary>
		protected
			bool Decrypt3DES(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key, byte[] IV)
		{
			TEl3DESSymmetricCrypto Cr = null;
			TElSymmetricKeyMaterial KM = null;
			bool Result = false;
			Cr = new TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
			KM = new TElSymmetricKeyMaterial();
			try
			{
				Cr.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				KM.Key = Key;
				KM.IV = IV;
				Cr.KeyMaterial = KM;
				Cr.Decrypt(InBuffer, 0, InBuffer != null ? InBuffer.Length : 0, ref OutBuffer, 0, ref OutSize);
				Result = true;
			}
			catch (Exception)
			{
			}
			object tempObject = Cr;
			FreeAndNil(ref tempObject);
			Cr = (TEl3DESSymmetricCrypto)tempObject;
			tempObject = KM;
			FreeAndNil(ref tempObject);
			KM = (TElSymmetricKeyMaterial)tempObject;
			return Result;
		}

		/// <summary>
		/// Stream variant of the decrypt helpers. It uses no IV and no padding, so the output
		/// length equals the input length and only an exception from the cipher makes it return
		/// false.
		/// </summary>
		protected
			bool DecryptRC4(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
		{
			TElRC4SymmetricCrypto Cr = null;
			TElSymmetricKeyMaterial KM = null;
			bool Result = false;
			Cr = new TElRC4SymmetricCrypto(TSBSymmetricCryptoMode.cmDefault, null);
			KM = new TElSymmetricKeyMaterial();
			try
			{
				Cr.Padding = TSBSymmetricCipherPadding.cpNone;
				KM.Key = Key;
				Cr.KeyMaterial = KM;
				Cr.Decrypt(InBuffer, 0, InBuffer != null ? InBuffer.Length : 0, ref OutBuffer, 0, ref OutSize);
				Result = true;
			}
			catch (Exception)
			{
			}
			object tempObject = Cr;
			FreeAndNil(ref tempObject);
			Cr = (TElRC4SymmetricCrypto)tempObject;
			tempObject = KM;
			FreeAndNil(ref tempObject);
			KM = (TElSymmetricKeyMaterial)tempObject;
			return Result;
		}

		/// <summary>
		/// Encrypts InBuffer with the cipher the algorithm id selects. A size check runs first: if
		/// OutSize is too small, it is set to the needed length and false is returned without
		/// encrypting. The block size is taken from the IV length, and the needed length rounds
		/// DataLen up to the next whole block, always adding padding. Example: 100 bytes with an
		/// 8-byte IV need (12 + 1) * 8 = 104, and so do 96 bytes. With no IV the need is just
		/// DataLen.
		/// </summary>
		protected
			bool EncryptContent(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, int Algorithm, byte[] Key, byte[] IV)
		{
			int DataLen = InBuffer != null ? InBuffer.Length : 0;
			int BlockSize = IV != null ? IV.Length : 0;
			if ((BlockSize != 0) && (OutSize < ((DataLen / BlockSize + 1) * BlockSize)))
			{
				OutSize = (DataLen / BlockSize + 1) * BlockSize;
				return false;
			}
			if ((BlockSize == 0) && (OutSize < DataLen))
			{
				OutSize = DataLen;
				return false;
			}
			TElSymmetricCrypto Cr = null;
			switch (Algorithm)
			{
				case 29187:
					Cr = new TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
					break;
				case 29188:
				case 29189:
					Cr = new TElRC2SymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
					break;
				case 29185:
				case 29186:
					Cr = new TElRC4SymmetricCrypto(TSBSymmetricCryptoMode.cmDefault, null);
					break;
				// An unrecognised id returns false with OutSize unchanged, which looks to callers
				// the same as an encryption failure.
				default:
					return false;
			}
			TElSymmetricKeyMaterial KM = new TElSymmetricKeyMaterial();
			bool Result;
			try
			{
				KM.Key = Key;
				KM.IV = IV;
				Cr.KeyMaterial = KM;
				Cr.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				Cr.Encrypt(InBuffer, 0, DataLen, ref OutBuffer, 0, ref OutSize);
				Result = true;
			}
			catch (Exception)
			{
				Result = false;
			}
			object tempObject = Cr;
			FreeAndNil(ref tempObject);
			Cr = (TElSymmetricCrypto)tempObject;
			tempObject = KM;
			FreeAndNil(ref tempObject);
			KM = (TElSymmetricKeyMaterial)tempObject;
			return Result;
		}

		/// <summary>
		/// Checks PKCS #5-style padding in the Size bytes starting at StartIndex. The last byte
		/// gives the pad count, which must be nonzero and at most Size, and that many trailing
		/// bytes must all equal it. Example: a range ending in 03 03 03 passes, while one ending in
		/// 01 03 03 fails at the third byte from the end. An empty range counts as valid.
		/// </summary>
		protected
			bool CheckPadding(byte[] Buffer, int StartIndex, int Size)
		{
			bool Result = false;
			if (Size > 0)
			{
				int cp = Buffer[StartIndex + Size - 1];
				if ((cp <= Size) && (cp != 0))
				{
					Result = true;
					for (int i = 0; i < cp; ++i)
					{
						if (Buffer[StartIndex + Size - 1 - i] != cp)
						{
							Result = false;
							break;
						}
					}
				}
				else
					Result = false;
			}
			else
				Result = true;
			return Result;
		}

		/// <summary>
		/// Maps a PBE id to derived key and IV lengths in bytes. For example, 29187 gives a 24-byte
		/// key and an 8-byte IV, and 29186 gives a 5-byte key and no IV. An IVLen of 0 makes
		/// DeriveKeyFromPassword return an empty IV, which EncryptContent then treats as blockless.
		/// Unknown ids return false and leave both outputs unchanged.
		/// </summary>
		protected
			bool GetKeyAndIVLengths(int AlgId, ref int KeyLen, ref int IVLen)
		{
			bool Result = true;
			switch (AlgId)
			{
				case 29187:
					KeyLen = 24;
					IVLen = 8;
					break;
				case 29185:
					KeyLen = 16;
					IVLen = 0;
					break;
				case 29186:
					KeyLen = 5;
					IVLen = 0;
					break;
				case 29188:
					KeyLen = 16;
					IVLen = 8;
					break;
				case 29189:
					KeyLen = 5;
					IVLen = 8;
					break;
				default:
					Result = false;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Decides whether a decoded key buffer belongs to a certificate by comparing public
		/// values. For algorithm ids 0, 11 and 12, the two values from GetRSAParams are compared
		/// with the first two outputs of SBRSA's DecodePrivateKey. For id 4, the four DSS values
		/// are compared with the decoded key. For id 21, the secret is loaded into a copy of the
		/// certificate's EC key material and the two are compared. Ids 23 and 24 are accepted
		/// without comparison, and any other id returns false.
		/// </summary>
		protected
			bool KeyCorresponds(TElX509Certificate Certificate, byte[] KeyBuffer)
		{
			byte[] A = null;
			byte[] B = null;
			byte[] X = null;
			byte[] Y = null;
			byte[] P = null;
			byte[] Q = null;
			byte[] G = null;
			byte[] X2 = null;
			byte[] Y2 = null;
			int ASize = 0, BSize = 0, XSize = 0, YSize = 0;
			int PSize = 0, QSize = 0, GSize = 0, X2Size = 0, Y2Size = 0;
			TElECKeyMaterial EC = null;
			bool Result = false;
			try
			{
				if ((Certificate.PublicKeyAlgorithm == 0) || (Certificate.PublicKeyAlgorithm == 11) || (Certificate.PublicKeyAlgorithm == 12))
				{
					ASize = 0;
					BSize = 0;
					SetLength(ref A, ASize);
					SetLength(ref B, BSize);
					// Size-then-fill pattern: the first call with empty arrays sets ASize and
					// BSize, the arrays are grown, the second call fills them, and the last
					// SetLength trims them to the reported lengths.
					Certificate.GetRSAParams(ref A, ref ASize, ref B, ref BSize);
					SetLength(ref A, ASize);
					SetLength(ref B, BSize);
					Certificate.GetRSAParams(ref A, ref ASize, ref B, ref BSize);
					SetLength(ref A, ASize);
					SetLength(ref B, BSize);

					XSize = 0;
					YSize = 0;
					PSize = 0;
					SetLength(ref X, XSize);
					SetLength(ref Y, YSize);
					SetLength(ref P, PSize);
					SBRSA.__Global.DecodePrivateKey(KeyBuffer, ref X, ref XSize, ref Y, ref YSize, ref P, ref PSize);
					SetLength(ref X, XSize);
					SetLength(ref Y, YSize);
					SetLength(ref P, PSize);
					// Only the second decode's result counts; the first call is only there to
					// learn the sizes.
					if (SBRSA.__Global.DecodePrivateKey(KeyBuffer, ref X, ref XSize, ref Y, ref YSize, ref P, ref PSize))
					{
						SetLength(ref X, XSize);
						SetLength(ref Y, YSize);
						Result = CompareLongIntMem(X, A) && CompareLongIntMem(B, Y);
					}
				}
				else
					if (Certificate.PublicKeyAlgorithm == 4)
				{
					ASize = 0;
					BSize = 0;
					XSize = 0;
					YSize = 0;
					SetLength(ref A, ASize);
					SetLength(ref B, BSize);
					SetLength(ref X, XSize);
					SetLength(ref Y, YSize);
					Certificate.GetDSSParams(ref A, ref ASize, ref B, ref BSize, ref X, ref XSize, ref Y, ref YSize);
					SetLength(ref A, ASize);
					SetLength(ref B, BSize);
					SetLength(ref X, XSize);
					SetLength(ref Y, YSize);
					Certificate.GetDSSParams(ref A, ref ASize, ref B, ref BSize, ref X, ref XSize, ref Y, ref YSize);
					SetLength(ref A, ASize);
					SetLength(ref B, BSize);
					SetLength(ref X, XSize);
					SetLength(ref Y, YSize);

					PSize = 0;
					QSize = 0;
					GSize = 0;
					Y2Size = 0;
					X2Size = 0;
					SetLength(ref P, PSize);
					SetLength(ref Q, QSize);
					SetLength(ref G, GSize);
					SetLength(ref Y2, Y2Size);
					SetLength(ref X2, X2Size);
					SBDSA.__Global.DecodePrivateKey(KeyBuffer, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y2, ref Y2Size, ref X2, ref X2Size);
					SetLength(ref P, PSize);
					SetLength(ref Q, QSize);
					SetLength(ref G, GSize);
					SetLength(ref Y2, Y2Size);
					SetLength(ref X2, X2Size);
					if (SBDSA.__Global.DecodePrivateKey(KeyBuffer, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y2, ref Y2Size, ref X2, ref X2Size))
					{
						SetLength(ref P, PSize);
						SetLength(ref Q, QSize);
						SetLength(ref G, GSize);
						SetLength(ref Y2, Y2Size);
						Result = (CompareLongIntMem(A, P)) && (CompareLongIntMem(B, Q)) && (CompareLongIntMem(X, G)) && (CompareLongIntMem(Y, Y2));
					}
				}
				else
					if (Certificate.PublicKeyAlgorithm == 21)
				{
					// Exceptions while loading the EC secret are swallowed, so Result stays false.
					try
					{
						EC = new TElECKeyMaterial();
						try
						{
							EC.Assign(Certificate.KeyMaterial);
							EC.LoadSecret(KeyBuffer, 0, KeyBuffer != null ? KeyBuffer.Length : 0);
							Result = EC.Equals(Certificate.KeyMaterial, true);
						}
						finally
						{
							object tempObject = EC;
							FreeAndNil(ref tempObject);
							EC = (TElECKeyMaterial)tempObject;
						}
					}
					catch (Exception)
					{
					}
				}
				else
					if (Certificate.PublicKeyAlgorithm == 23)
				{
					Result = true;
				}
				else
					if (Certificate.PublicKeyAlgorithm == 24)
				{
					Result = true;
				}
			}
			finally
			{
				ReleaseArrays(ref A, ref B, ref X, ref Y, ref P, ref Q, ref G, ref X2, ref Y2);
			}
			return Result;
		}

		/// <summary>
		/// Derives Size bytes from the password and salt by an iterated-hash construction. Id fills
		/// the diversifier block D; this code uses 1 with key lengths, 2 with IV lengths and 3 for
		/// the MAC key. Each u-byte output block hashes D followed by the expanded
		/// salt-and-password block, Iters times. Only hash ids 28929 (the SHA-1 branch, u 20, v 64)
		/// and 28930 (the MD5 branch, u 16, v 64) are handled; any other id returns an empty array.
		/// </summary>
		protected
			byte
			[] DeriveKeyFromPassword(String Password, byte[] Salt, byte Id, int HashAlgorithm, int Iters, int Size, bool UseEmptyPassBugWorkaround = false)
		{
			byte[] Result = null;
			byte[] S = null;
			byte[] P = null;
			byte[] D = null;
			byte[] h = null;
			byte[] IA = null;
			byte[] B = null;
			byte[] Temp = null;
			byte[] Key = null;
			int p, SPLen, Pos, j, i, x1, x2;
			TMessageDigest128 HMD5;
			TMessageDigest160 HSHA;
			TLInt B1Int, BInt, IInt, KInt;
			TLInt ToMod;
			// convert password to big endian UTF-16
			IA = LittleEndianToBigEndianUnicode(StrToWideStr(Password));
			p = (IA != null) ? IA.Length : 0;
			// Two zero bytes are appended, so "ab" becomes 6 bytes and an empty password becomes
			// just the 2 zero bytes.
			SetLength(ref IA, p + 2);
			IA[p] = 0;
			IA[p + 1] = 0;
			int u, v;
			if (HashAlgorithm == 28929)
			{
				u = 20;
				v = 64;
			}
			else
				if (HashAlgorithm == 28930)
			{
				u = 16;
				v = 64;
			}
			else
			{
				SetLength(ref Result, 0);
				return Result;
			}
			SetLength(ref D, v);
			p = 0;
			for (; p < (D.Length); p++)
			{
				D[p] = Id;
			}
			// The salt is repeated to fill a multiple of v bytes, with the last copy cut short. An
			// 8-byte salt becomes 64 bytes made of 8 copies. A 70-byte salt becomes 128 bytes: one
			// full copy followed by 58 bytes.
			SPLen = (Salt != null) ? Salt.Length : 0;
			SPLen = SPLen / v;
			if (((Salt != null) ? Salt.Length : 0) % v != 0)
			{
				SPLen++;
			}
			SPLen *= v;
			if (((Salt != null) ? Salt.Length : 0) > 0)
			{
				SetLength(ref S, SPLen);
				Pos = 0;
				while (Pos < SPLen)
				{
					if ((SPLen - Pos) < ((Salt != null) ? Salt.Length : 0))
					{
						Move(Salt, 0, S, Pos, SPLen - Pos);
					}
					else
					{
						Move(Salt, 0, S, Pos, ((Salt != null) ? Salt.Length : 0));
					}
					Pos += ((Salt != null) ? Salt.Length : 0);
				}
			}
			else
				S = EmptyBuffer();
			// The password block is built the same way: the 6 bytes of "ab" repeat up to 64 bytes,
			// and the copy at offset 60 is cut to 4 bytes.
			SPLen = (IA != null) ? IA.Length : 0;
			SPLen = SPLen / v;
			if (((IA != null) ? IA.Length : 0) % v != 0)
			{
				SPLen++;
			}
			SPLen *= v;
			// An empty password normally contributes no bytes. With UseEmptyPassBugWorkaround, its
			// 2 zero bytes are repeated into 64 zero bytes, so the two settings derive different
			// keys from the same empty password.
			if ((((Password != null) ? Password.Length : 0) > 0) || (UseEmptyPassBugWorkaround && ((IA != null) ? IA.Length : 0) > 0))
			{
				SetLength(ref P, SPLen);
				Pos = 0;
				while (Pos < SPLen)
				{
					if ((SPLen - Pos) < ((IA != null) ? IA.Length : 0))
					{
						Move(IA, 0, P, Pos, (SPLen - Pos));
					}
					else
					{
						Move(IA, 0, P, Pos, ((IA != null) ? IA.Length : 0));
					}
					Pos += ((IA != null) ? IA.Length : 0);
				}
			}
			else
				P = EmptyBuffer();

			// h is the concatenated block S || P; its v-byte chunks are rewritten after each
			// output block.
			h = (byte[])((TBufferTypeConst)(S)+(TBufferTypeConst)(P));
			// Number of u-byte blocks, rounded up. Size 24 with u 20 needs 2 blocks, 40 bytes,
			// which the final SetLength cuts to 24.
			i = Size / u;
			if ((Size % u) != 0)
				i++;
			SetLength(ref Result, 0);

			LCreate(out BInt);
			LCreate(out IInt);
			LCreate(out KInt);
			LCreate(out ToMod);
			LCreate(out B1Int);
			// ToMod is the modulus for the chunk sums below, built by shifting by v >> 2, which is
			// 16 for v 64.
			LShiftLeft(ref ToMod, (uint)(v >> 2));
			for (j = 1; j <= i; j++)
			{
				Temp = (byte[])((TBufferTypeConst)(D)+(TBufferTypeConst)(h));
				if (HashAlgorithm == 28929)
				{
					HSHA = CalculateHashSHA1(Temp, Temp != null ? Temp.Length : 0, Iters);
					Key = DigestToByteArray160(HSHA);
				}
				else if (HashAlgorithm == 28930)
				{
					HMD5 = CalculateHashMD5(Temp, Temp != null ? Temp.Length : 0, Iters);
					Key = DigestToByteArray128(HMD5);
				}
				else
					Key = null;
				// The block output Key is repeated to v bytes. For u 20 and v 64, the loop writes
				// copies at offsets 0, 20 and 40, and the following Move fills the last 4 bytes.
				SetLength(ref Temp, v);
				for (p = 0; p < (v / u); p++)
				{
					Move(Key, 0, Temp, p * u, u);
				}
				Move(Key, 0, Temp, v / u * u, v % u);
				// Each v-byte chunk of h is replaced by (chunk + repeated Key + KInt) mod ToMod
				// and written back at its offset, so the next block hashes a changed input.
				for (p = 0; p < ((((S != null) ? S.Length : 0) + ((P != null) ? P.Length : 0)) / v); p++)
				{
					SetLength(ref B, v);
					Move(h, p * v, B, 0, v);
					PointerToLInt(ref B1Int, B, v);
					PointerToLInt(ref BInt, Temp, (Temp != null) ? Temp.Length : 0);
					LAdd(B1Int, BInt, ref IInt);
					LAdd(IInt, KInt, ref B1Int);
					LMod(B1Int, ToMod, ref BInt);
					x2 = v;
					LIntToPointer(BInt, ref B, ref x2);
					Move(B, 0, h, p * v, v);
				}
				// The full u-byte block is appended; any excess is dropped by the SetLength after
				// the loop.
				x1 = (Result != null) ? Result.Length : 0;
				SetLength(ref Result, (x1 + u));
				Move(Key, 0, Result, x1, u);
			}
			SetLength(ref Result, Size);
			LDestroy(ref B1Int);
			LDestroy(ref BInt);
			LDestroy(ref IInt);
			LDestroy(ref KInt);
			LDestroy(ref ToMod);
			ReleaseArray(ref S);
			ReleaseArray(ref P);
			ReleaseArray(ref D);
			ReleaseArray(ref h);
			ReleaseArray(ref IA);
			ReleaseArray(ref B);
			ReleaseArray(ref Temp);
			ReleaseArray(ref Key);
			return Result;
		}

		/// <summary>
		/// Hashes the first Size bytes of Buffer once, then rehashes the 20-byte digest Iterations
		/// - 1 more times. An Iterations of 0 or 1 gives a single hash.
		/// </summary>
		protected
			TMessageDigest160 CalculateHashSHA1(byte[] Buffer, int Size, int Iterations)
		{
			int i = 0;
			byte[] Temp = DigestToByteArray160(HashSHA1(Buffer, (uint)Size));
			for (i = 0; i < (Iterations - 1); i++)
			{
				Temp = DigestToByteArray160(HashSHA1(Temp, (uint)20));
			}
			TMessageDigest160 Result = default(TMessageDigest160);

			ByteArrayToDigest160(Temp, 0, ref Result);
			ReleaseArray(ref Temp);
			return Result;
		}

		/// <summary>
		/// Same iteration rule as CalculateHashSHA1, with the 16-byte digest rehashed each round.
		/// </summary>
		protected
			TMessageDigest128 CalculateHashMD5(byte[] Buffer, int Size, int Iterations)
		{
			int i = 0;
			byte[] Temp = DigestToByteArray128(HashMD5(Buffer, (uint)Size));
			for (i = 0; i < (Iterations - 1); i++)
			{
				Temp = DigestToByteArray128(HashMD5(Temp, (uint)16));
			}
			TMessageDigest128 Result = default(TMessageDigest128);

			ByteArrayToDigest128(Temp, 0, ref Result);
			ReleaseArray(ref Temp);
			return Result;
		}

		/// <summary>
		/// Fills Tag with the ContentInfo SEQUENCE{OID data, [0]{OCTET STRING}}, whose octets are
		/// the encoded authenticated safe, and fills MAC by calling SaveMACData over those same
		/// octets. For each certificate it writes a shrouded key bag if the private key exists, is
		/// extractable and its algorithm is not 6, and then always a cert bag. Each CRL adds a CRL
		/// bag. A nonzero bag result aborts the save and is returned.
		/// </summary>
		protected
			int SaveAuthenticatedSafe(TElASN1ConstrainedTag Tag, TElASN1ConstrainedTag MAC)
		{
			TElASN1SimpleTag Simple = null;
			TElASN1SimpleTag Bag = null;
			TElASN1ConstrainedTag Cons = null;
			TElASN1ConstrainedTag Safe = null;
			int i = 0;
			int Cnt = 0;
			byte[] CRLBuffer = null;
			byte[] Temp = null;
			try
			{
				Tag.TagId = SB_ASN1_SEQUENCE;
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_OBJECT;
				Simple.Content = (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA;
				Cons = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				Cons.TagId = 160;
				Simple = Cons.GetField(Cons.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_OCTETSTRING;
				Safe = new TElASN1ConstrainedTag();
				try
				{
					Safe.TagId = SB_ASN1_SEQUENCE;
					int cs = 0;
					// save all key and certificate bags
					for (i = 0; i < (FCertificates.Count); ++i)
					{
						if (FCertificates[i].PrivateKeyExists && (FCertificates[i].PrivateKeyExtractable) && (FCertificates[i].PublicKeyAlgorithm != 6))
						{
							cs = 0;
							SetLength(ref Temp, cs);
							// Size-then-fill: the call with an empty Temp only estimates. The
							// second call gets a buffer of that size and, unless the whole save is
							// estimating, derives keys and encrypts. Only the second call's result
							// is checked.
							SaveShroudedKeyBag(ref Temp, ref cs, FCertificates[i]);
							SetLength(ref Temp, cs);
							Cnt = SaveShroudedKeyBag(ref Temp, ref cs, FCertificates[i]);
							if (Cnt != 0)
							{
								return Cnt;
							}
							SetLength(ref Temp, cs);
							Bag = Safe.GetField(Safe.AddField(false)) as TElASN1SimpleTag;
							// Each bag is already a complete encoded ContentInfo, so it is added
							// without a header and its bytes land verbatim in the SEQUENCE.
							Bag.WriteHeader = false;
							Bag.Content = CloneBuffer(Temp);
						}
						cs = 0;
						SetLength(ref Temp, cs);
						SaveCertBag(FCertificates[i].CertificateBinary, ref Temp, ref cs);
						SetLength(ref Temp, cs);
						Cnt = SaveCertBag(FCertificates[i].CertificateBinary, ref Temp, ref cs);
						if (Cnt != 0)
						{
							return Cnt;
						}
						SetLength(ref Temp, cs);
						Bag = Safe.GetField(Safe.AddField(false)) as TElASN1SimpleTag;
						Bag.WriteHeader = false;
						Bag.Content = CloneBuffer(Temp);
						// The counter advances after both bags, so a certificate's key bag and
						// cert bag share one local key id.
						FLastKeyId++;
					}
					// save all CRL bags
					for (i = 0; i < FCRLs.Count; ++i)
					{
						cs = 0;
						FCRLs[i].SaveToBuffer(ref CRLBuffer, ref cs);
						SetLength(ref CRLBuffer, cs);
						FCRLs[i].SaveToBuffer(ref CRLBuffer, ref cs);
						SetLength(ref CRLBuffer, cs);
						cs = 0;
						SetLength(ref Temp, cs);
						SaveCRLBag(CRLBuffer, ref Temp, ref cs);
						SetLength(ref Temp, cs);
						Cnt = SaveCRLBag(CRLBuffer, ref Temp, ref cs);
						if (Cnt != 0)
						{
							return Cnt;
						}
						SetLength(ref Temp, cs);
						Bag = Safe.GetField(Safe.AddField(false)) as TElASN1SimpleTag;
						Bag.WriteHeader = false;
						Bag.Content = CloneBuffer(Temp);
						// CRL bags carry no key id attribute, but the counter still advances.
						FLastKeyId++;
					}

					cs = 0;
					SetLength(ref Temp, cs);
					Safe.SaveToBuffer(ref Temp, ref cs);
					SetLength(ref Temp, cs);
					Safe.SaveToBuffer(ref Temp, ref cs);
					SetLength(ref Temp, cs);
				}
				finally
				{
					object tempObject3 = Safe;
					FreeAndNil(ref tempObject3);
					Safe = (TElASN1ConstrainedTag)tempObject3;
				}
				Simple.Content = CloneBuffer(Temp);
				// The MAC covers exactly the bytes stored in the OCTET STRING, which
				// ProcessMACData recomputes when loading; the return value is not used.
				SaveMACData(Temp, MAC);
				Cnt = 0;
			}
			finally
			{
				ReleaseArrays(ref CRLBuffer, ref Temp);
			}
			return Cnt;
		}

		/// <summary>
		/// Encodes a certificate's private key as a shrouded key bag inside a Data ContentInfo. It
		/// builds PrivateKeyInfo as SEQUENCE{INTEGER 0, algorithm, OCTET STRING key, [0] local key
		/// id attribute} and encrypts it with FKeyEncryptionAlgorithm under a fresh 8-byte salt.
		/// The result is wrapped as SafeContents{SafeBag{OID, [0]{algorithm, OCTET STRING},
		/// attributes}}. DSA keys are written as the INTEGER X, DH keys are rejected with 7951, and
		/// other keys go through SaveSecret.
		/// </summary>
		protected
			int SaveShroudedKeyBag(ref byte[] OutBuffer, ref int OutSize, TElX509Certificate Cert)
		{
			TElPKCS7Message PKCS7 = null;
			TElASN1ConstrainedTag Tag = null;
			TElASN1ConstrainedTag AlgTag = null;
			TElASN1ConstrainedTag Safe = null;
			TElASN1ConstrainedTag EncInfo = null;
			TElASN1ConstrainedTag EncAlgo = null;
			TElASN1ConstrainedTag KeyInfo = null;
			TElASN1ConstrainedTag AttrTag = null;
			TElASN1SimpleTag Tmp = null;
			TElPKCS7Attributes Attrs = null;
			byte[] Temp = null;
			byte[] Temp1 = null;
			byte[] KeyBuffer = null;
			byte[] Salt = null;
			byte[] InitVec = null;
			byte[] PrivateKeyInfo = null;
			int KeyLen = 0, IVLen = 0;
			int i = 0;
			int KeySize = 0;
			int Result = 0;
			// Estimating mode applies when the output buffer is empty or the save is estimating.
			// No key is derived, and the ciphertext is left as a zero buffer of the plaintext
			// length plus IVLen, so only lengths come out right.
			bool CanEstimateSize = (OutBuffer != null ? OutBuffer.Length == 0 : true) || FEstimatingSize;
			try
			{
				Temp = GetOIDByPBEAlgorithm(FKeyEncryptionAlgorithm);
				if ((Temp != null ? Temp.Length : 0) == 0)
				{
					Result = 7947;
					return Result;
				}
				Tag = new TElASN1ConstrainedTag();
				try
				{
					Tag.TagId = SB_ASN1_SEQUENCE;
					Safe = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					Safe.TagId = SB_ASN1_SEQUENCE;
					Tmp = Safe.GetField(Safe.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_OBJECT;
					Tmp.Content = (byte[])SB_OID_PKCS8_SHROUDED_KEY_BAG;
					AlgTag = Safe.GetField(Safe.AddField(true)) as TElASN1ConstrainedTag;
					AlgTag.TagId = 160;
					EncInfo = AlgTag.GetField(AlgTag.AddField(true)) as TElASN1ConstrainedTag;
					EncInfo.TagId = SB_ASN1_SEQUENCE;
					EncAlgo = EncInfo.GetField(EncInfo.AddField(true)) as TElASN1ConstrainedTag;
					EncAlgo.TagId = SB_ASN1_SEQUENCE;
					Tmp = EncAlgo.GetField(EncAlgo.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_OBJECT;
					Tmp.Content = Temp;
					EncAlgo = EncAlgo.GetField(EncAlgo.AddField(true)) as TElASN1ConstrainedTag;
					// Each bag gets its own random 8-byte salt, stored in the algorithm parameters
					// next to FIterations.
					Salt = FRandom.Generate(8);
					SavePBEAlgorithmParams(Salt, FIterations, EncAlgo);
					if (!GetKeyAndIVLengths(FKeyEncryptionAlgorithm, ref KeyLen, ref IVLen))
					{
						Result = 7948;
						return Result;
					}
					if (!CanEstimateSize)
					{
						KeyBuffer = DeriveKeyFromPassword(FPassword, Salt, 1, 28929, FIterations, KeyLen);
						InitVec = DeriveKeyFromPassword(FPassword, Salt, 2, 28929, FIterations, IVLen);
					}
					// encode private key
					KeyInfo = new TElASN1ConstrainedTag();
					KeyInfo.TagId = SB_ASN1_SEQUENCE;
					Tmp = KeyInfo.GetField(KeyInfo.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_INTEGER;
					Tmp.Content = GetByteArrayFromByte((byte)0);
					AttrTag = KeyInfo.GetField(KeyInfo.AddField(true)) as TElASN1ConstrainedTag;
					AttrTag.TagId = SB_ASN1_SEQUENCE;
					// The AlgorithmIdentifier is copied from the certificate, so the key's
					// declared algorithm matches its certificate.
					Cert.PublicKeyAlgorithmIdentifier.SaveToTag(AttrTag);
					if (Cert.KeyMaterial is TElDSAKeyMaterial)
					{
						PrivateKeyInfo = WriteInteger((Cert.KeyMaterial as TElDSAKeyMaterial).X, (byte)2);
					}
					else
					{
						if (Cert.KeyMaterial is TElDHKeyMaterial)
						{
							Result = 7951;
							return Result;
						}
						KeySize = 0;
						// Size-then-fill call to SaveSecret, as in the other two-pass encodings.
						Cert.KeyMaterial.SaveSecret(ref PrivateKeyInfo, 0, ref KeySize);
						SetLength(ref PrivateKeyInfo, KeySize);
						Cert.KeyMaterial.SaveSecret(ref PrivateKeyInfo, 0, ref KeySize);
						SetLength(ref PrivateKeyInfo, KeySize);
					}
					Tmp = KeyInfo.GetField(KeyInfo.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_OCTETSTRING;
					Tmp.Content = CloneBuffer(PrivateKeyInfo);
					AttrTag = KeyInfo.GetField(KeyInfo.AddField(true)) as TElASN1ConstrainedTag;
					Attrs = new TElPKCS7Attributes();
					try
					{
						Attrs.Count = 1;
						Attrs[0] = (byte[])(SB_OID_LOCAL_KEY_ID);
						PrivateKeyInfo = GetByteArrayFromDWordBE(FLastKeyId);
						// The attribute value is the two-byte prefix followed by the four-byte
						// big-endian FLastKeyId; the cert bag written next uses the same id.
						Attrs.get_Values(0).Add((byte[])((TBufferTypeConst)"\u0004\u0004" + PrivateKeyInfo));
						SaveAttributes(AttrTag, Attrs, SB_ASN1_SET);
						AttrTag.TagId = 160;
						i = 0;
						SetLength(ref PrivateKeyInfo, i);
						KeyInfo.SaveToBuffer(ref PrivateKeyInfo, ref i);
						SetLength(ref PrivateKeyInfo, i);
						KeyInfo.SaveToBuffer(ref PrivateKeyInfo, ref i);
						SetLength(ref PrivateKeyInfo, i);
						// Room for the ciphertext is the plaintext length plus IVLen. When the IV
						// length equals the block size, this meets EncryptContent's rounded need:
						// 100 + 8 = 108, which is at least 104.
						SetLength(ref Temp1, i + IVLen);
						i = Temp1 != null ? Temp1.Length : 0;
						if (!CanEstimateSize && !EncryptContent(PrivateKeyInfo, ref Temp1, ref i, FKeyEncryptionAlgorithm, KeyBuffer, InitVec))
						{
							Result = 7948;
							return Result;
						}
						SetLength(ref Temp1, i);
						Tmp = EncInfo.GetField(EncInfo.AddField(false)) as TElASN1SimpleTag;
						Tmp.TagId = SB_ASN1_OCTETSTRING;
						Tmp.Content = CloneBuffer(Temp1);
						AttrTag = Safe.GetField(Safe.AddField(true)) as TElASN1ConstrainedTag;
						// The same attributes are written a second time, at SafeBag level, after
						// the encrypted key.
						SaveAttributes(AttrTag, Attrs, SB_ASN1_SET);
					}
					finally
					{
						object tempObject = Attrs;
						FreeAndNil(ref tempObject);
						Attrs = (TElPKCS7Attributes)tempObject;
					}
					i = 0;
					SetLength(ref PrivateKeyInfo, i);
					Tag.SaveToBuffer(ref PrivateKeyInfo, ref i);
					SetLength(ref PrivateKeyInfo, i);
					Tag.SaveToBuffer(ref PrivateKeyInfo, ref i);
					SetLength(ref PrivateKeyInfo, i);
				}
				finally
				{
					object tempObject3 = Tag;
					FreeAndNil(ref tempObject3);
					Tag = (TElASN1ConstrainedTag)tempObject3;
				}

				PKCS7 = new TElPKCS7Message();
				try
				{
					PKCS7.ContentType = TSBPKCS7ContentType.ctData;
					PKCS7.Data = PrivateKeyInfo;
					if (!PKCS7.SaveToBuffer(ref OutBuffer, ref OutSize))
					{
						Result = 7948;
					}
					else
					{
						Result = 0;
					}
				}
				finally
				{
					object tempObject2 = PKCS7;
					FreeAndNil(ref tempObject2);
					PKCS7 = (TElPKCS7Message)tempObject2;
				}
				if (CanEstimateSize)
				{
					// The estimate gets 64 extra bytes. The caller trims to the size its second,
					// filling call reports.
					OutSize = OutSize + 64;
				}
			}
			finally
			{
				ReleaseArrays(ref Temp, ref Temp1, ref KeyBuffer, ref Salt, ref InitVec, ref PrivateKeyInfo);
			}
			return Result;
		}

		/// <summary>
		/// Wraps one encoded certificate as an encrypted SafeContents. It builds
		/// SafeContents{SafeBag{OID certBag, [0]{SEQUENCE{OID X.509 type, [0]{OCTET STRING cert}}},
		/// SET with the local key id}}, encrypts the encoding with FCertEncryptionAlgorithm under a
		/// fresh 8-byte salt, and saves it as an EncryptedData ContentInfo. In estimating mode the
		/// certificate bytes are replaced by zeros of the same length and encryption is skipped.
		/// </summary>
		protected
			int SaveCertBag(byte[] CertBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			TElPKCS7Message PKCS7 = null;
			TElASN1ConstrainedTag Tag = null;
			TElASN1ConstrainedTag MS = null;
			TElASN1ConstrainedTag Safe = null;
			TElASN1SimpleTag Tmp = null;
			TElPKCS7Attributes Attrs = null;
			byte[] Temp = null;
			byte[] Temp1 = null;
			byte[] Params = null;
			byte[] EncContent = null;
			byte[] KeyBuffer = null;
			byte[] Salt = null;
			byte[] InitVec = null;
			int KeyLen = 0, IVLen = 0;
			int i = 0;
			TElASN1ConstrainedTag AttrTag = null;
			int Result = 0;
			bool CanEstimateSize = (OutBuffer != null ? OutBuffer.Length == 0 : true) || FEstimatingSize;
			try
			{
				Temp = GetOIDByPBEAlgorithm(FCertEncryptionAlgorithm);
				if ((Temp != null ? Temp.Length : 0) == 0)
				{
					Result = 7947;
					return Result;
				}
				Tag = new TElASN1ConstrainedTag();
				try
				{
					Tag.TagId = SB_ASN1_SEQUENCE;
					Safe = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					Safe.TagId = SB_ASN1_SEQUENCE;
					Tmp = Safe.GetField(Safe.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_OBJECT;
					Tmp.Content = (byte[])SB_OID_CERT_BAG;
					MS = Safe.GetField(Safe.AddField(true)) as TElASN1ConstrainedTag;
					MS.TagId = 160;
					// The attribute SET is added as the third SafeBag field before the [0] value
					// is filled in; encoding follows field order, not fill order.
					AttrTag = Safe.GetField(Safe.AddField(true)) as TElASN1ConstrainedTag;
					Attrs = new TElPKCS7Attributes();
					try
					{
						Attrs.Count = 1;
						Attrs[0] = (byte[])(SB_OID_LOCAL_KEY_ID);
						Params = GetByteArrayFromDWordBE(FLastKeyId);
						Attrs.get_Values(0).Add((byte[])((TBufferTypeConst)"\u0004\u0004" + Params));
						SaveAttributes(AttrTag, Attrs, SB_ASN1_SET);
					}
					finally
					{
						object tempObject = Attrs;
						FreeAndNil(ref tempObject);
						Attrs = (TElPKCS7Attributes)tempObject;
					}
					AttrTag.TagId = SB_ASN1_SET;
					MS = MS.GetField(MS.AddField(true)) as TElASN1ConstrainedTag;
					MS.TagId = SB_ASN1_SEQUENCE;
					Tmp = MS.GetField(MS.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_OBJECT;
					Tmp.Content = (byte[])SB_OID_CERT_TYPE_X509;
					MS = MS.GetField(MS.AddField(true)) as TElASN1ConstrainedTag;
					MS.TagId = unchecked((byte)0xA0);
					Tmp = MS.GetField(MS.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_OCTETSTRING;
					SetLength(ref Params, CertBuffer != null ? CertBuffer.Length : 0);
					if (!CanEstimateSize)
					{
						Move(CertBuffer, 0, Params, 0, CertBuffer != null ? CertBuffer.Length : 0);
					}

					Tmp.Content = CloneBuffer(Params);
					i = 0;
					SetLength(ref Temp1, i);
					Tag.SaveToBuffer(ref Temp1, ref i);
					SetLength(ref Temp1, i);
					Tag.SaveToBuffer(ref Temp1, ref i);
					SetLength(ref Temp1, i);
				}
				finally
				{
					object tempObject4 = Tag;
					FreeAndNil(ref tempObject4);
					Tag = (TElASN1ConstrainedTag)tempObject4;
				}
				Tag = new TElASN1ConstrainedTag();
				try
				{
					// The PBE parameters (salt and iteration count) are encoded separately into
					// Params, because EncryptedData stores them as raw parameter bytes.
					Salt = FRandom.Generate(8);
					SavePBEAlgorithmParams(Salt, FIterations, Tag);
					i = 0;
					SetLength(ref Params, i);
					Tag.SaveToBuffer(ref Params, ref i);
					SetLength(ref Params, i);
					Tag.SaveToBuffer(ref Params, ref i);
					SetLength(ref Params, i);
				}
				finally
				{
					object tempObject2 = Tag;
					FreeAndNil(ref tempObject2);
					Tag = (TElASN1ConstrainedTag)tempObject2;
				}
				if (!GetKeyAndIVLengths(FCertEncryptionAlgorithm, ref KeyLen, ref IVLen))
				{
					Result = 7948;
					return Result;
				}
				if (!CanEstimateSize)
				{
					KeyBuffer = DeriveKeyFromPassword(FPassword, Salt, 1, 28929, FIterations, KeyLen);
					InitVec = DeriveKeyFromPassword(FPassword, Salt, 2, 28929, FIterations, IVLen);
				}
				// Same sizing rule as SaveShroudedKeyBag: plaintext length plus IVLen. In
				// estimating mode the zero buffer of that length stands in for the ciphertext.
				i = ((Temp1 != null) ? Temp1.Length : 0) + IVLen;
				SetLength(ref EncContent, i);
				if (!CanEstimateSize)
				{
					if (!EncryptContent(Temp1, ref EncContent, ref i, FCertEncryptionAlgorithm, KeyBuffer, InitVec))
					{
						Result = 7948;
						return Result;
					}
					SetLength(ref EncContent, i);
				}
				PKCS7 = new TElPKCS7Message();
				try
				{
					PKCS7.ContentType = TSBPKCS7ContentType.ctEncryptedData;
					PKCS7.EncryptedData.EncryptedContent.ContentType = (byte[])(SBConstants.__Global.SB_OID_PKCS7_DATA);
					PKCS7.EncryptedData.EncryptedContent.ContentEncryptionAlgorithm = Temp;
					PKCS7.EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = CloneBuffer(Params);
					PKCS7.EncryptedData.EncryptedContent.EncryptedContent = EncContent;
					if (!PKCS7.SaveToBuffer(ref OutBuffer, ref OutSize))
					{
						Result = 7948;
					}
					else
					{
						Result = 0;
					}
				}
				finally
				{
					object tempObject3 = PKCS7;
					FreeAndNil(ref tempObject3);
					PKCS7 = (TElPKCS7Message)tempObject3;
				}
				if (CanEstimateSize)
				{
					OutSize = OutSize + 64;
				}
			}
			finally
			{
				ReleaseArrays(ref Temp, ref Salt, ref Params, ref Temp1, ref EncContent);
			}
			return Result;
		}

		/// <summary>
		/// Same layout and two-pass behaviour as SaveCertBag, but with a CRL bag, the CRL type OID
		/// and FCRLEncryptionAlgorithm, and without a key id attribute.
		/// </summary>
		protected
			int SaveCRLBag(byte[] CRLBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			TElPKCS7Message PKCS7 = null;
			TElASN1ConstrainedTag Tag = null;
			TElASN1ConstrainedTag MS = null;
			TElASN1ConstrainedTag Safe = null;
			TElASN1SimpleTag Tmp = null;
			byte[] Temp = null;
			byte[] Temp1 = null;
			byte[] Params = null;
			byte[] EncContent = null;
			byte[] KeyBuffer = null;
			byte[] Salt = null;
			byte[] InitVec = null;
			int KeyLen = 0, IVLen = 0;
			int i = 0;
			int Result = 0;
			bool CanEstimateSize = (OutBuffer != null ? OutBuffer.Length == 0 : true) || FEstimatingSize;
			try
			{
				Temp = GetOIDByPBEAlgorithm(FCRLEncryptionAlgorithm);
				if ((Temp != null ? Temp.Length : 0) == 0)
				{
					Result = 7947;
					return Result;
				}
				Tag = new TElASN1ConstrainedTag();
				try
				{
					Tag.TagId = SB_ASN1_SEQUENCE;
					Safe = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					Safe.TagId = SB_ASN1_SEQUENCE;
					Tmp = Safe.GetField(Safe.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_OBJECT;
					Tmp.Content = (byte[])SB_OID_CRL_BAG;
					MS = Safe.GetField(Safe.AddField(true)) as TElASN1ConstrainedTag;
					MS.TagId = 160;
					MS = MS.GetField(MS.AddField(true)) as TElASN1ConstrainedTag;
					MS.TagId = SB_ASN1_SEQUENCE;
					Tmp = MS.GetField(MS.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_OBJECT;
					Tmp.Content = (byte[])SB_OID_CRL_TYPE_X509;
					MS = MS.GetField(MS.AddField(true)) as TElASN1ConstrainedTag;
					MS.TagId = unchecked((byte)0xA0);
					Tmp = MS.GetField(MS.AddField(false)) as TElASN1SimpleTag;
					Tmp.TagId = SB_ASN1_OCTETSTRING;
					SetLength(ref Params, CRLBuffer != null ? CRLBuffer.Length : 0);
					if (!CanEstimateSize)
					{
						Move(CRLBuffer, 0, Params, 0, CRLBuffer != null ? CRLBuffer.Length : 0);
					}

					Tmp.Content = CloneBuffer(Params);
					i = 0;
					SetLength(ref Temp1, i);
					Tag.SaveToBuffer(ref Temp1, ref i);
					SetLength(ref Temp1, i);
					Tag.SaveToBuffer(ref Temp1, ref i);
					SetLength(ref Temp1, i);
				}
				finally
				{
					object tempObject3 = Tag;
					FreeAndNil(ref tempObject3);
					Tag = (TElASN1ConstrainedTag)tempObject3;
				}
				Tag = new TElASN1ConstrainedTag();
				try
				{
					Salt = FRandom.Generate(8);
					SavePBEAlgorithmParams(Salt, FIterations, Tag);
					i = 0;
					SetLength(ref Params, i);
					Tag.SaveToBuffer(ref Params, ref i);
					SetLength(ref Params, i);
					Tag.SaveToBuffer(ref Params, ref i);
					SetLength(ref Params, i);
				}
				finally
				{
					object tempObject = Tag;
					FreeAndNil(ref tempObject);
					Tag = (TElASN1ConstrainedTag)tempObject;
				}
				if (!GetKeyAndIVLengths(FCRLEncryptionAlgorithm, ref KeyLen, ref IVLen))
				{
					Result = 7948;
					return Result;
				}
				if (!CanEstimateSize)
				{
					KeyBuffer = DeriveKeyFromPassword(FPassword, Salt, 1, 28929, FIterations, KeyLen);
					InitVec = DeriveKeyFromPassword(FPassword, Salt, 2, 28929, FIterations, IVLen);
				}
				i = ((Temp1 != null) ? Temp1.Length : 0) + IVLen;
				SetLength(ref EncContent, i);
				if (!CanEstimateSize)
				{
					if (!EncryptContent(Temp1, ref EncContent, ref i, FCRLEncryptionAlgorithm, KeyBuffer, InitVec))
					{
						Result = 7948;
						return Result;
					}
					SetLength(ref EncContent, i);
				}
				PKCS7 = new TElPKCS7Message();
				try
				{
					PKCS7.ContentType = TSBPKCS7ContentType.ctEncryptedData;
					PKCS7.EncryptedData.EncryptedContent.ContentType = (byte[])(SBConstants.__Global.SB_OID_PKCS7_DATA);
					PKCS7.EncryptedData.EncryptedContent.ContentEncryptionAlgorithm = Temp;
					PKCS7.EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = CloneBuffer(Params);
					PKCS7.EncryptedData.EncryptedContent.EncryptedContent = EncContent;
					if (!PKCS7.SaveToBuffer(ref OutBuffer, ref OutSize))
					{
						Result = 7948;
					}
					else
					{
						Result = 0;
					}
				}
				finally
				{
					object tempObject2 = PKCS7;
					FreeAndNil(ref tempObject2);
					PKCS7 = (TElPKCS7Message)tempObject2;
				}
				if (CanEstimateSize)
				{
					OutSize = OutSize + 64;
				}
			}
			finally
			{
				ReleaseArrays(ref Temp, ref Salt, ref Params, ref Temp1, ref EncContent);
			}
			return Result;
		}

		/// <summary>
		/// Writes MacData, SEQUENCE{SEQUENCE{SB_OID_SHA1 identifier, OCTET STRING HMAC}, OCTET
		/// STRING salt, INTEGER iterations}, into Tag. The HMAC key is 20 bytes derived with Id 3
		/// from the password, a fresh 20-byte salt and FIterations, the same inputs ProcessMACData
		/// rederives on load. The digest tag is added first to fix the field order and is filled
		/// last, once the HMAC is known.
		/// </summary>
		protected
			int SaveMACData(byte[] Buffer, TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag MAC = null;
			TElASN1ConstrainedTag MS = null;
			TElASN1SimpleTag Digest = null;
			TElASN1SimpleTag Simple = null;
			byte[] Salt = null;
			byte[] KeyBuffer = null;
			byte[] Data = null;
			byte[] MACBuffer = null;
			try
			{
				Tag.TagId = SB_ASN1_SEQUENCE;
				MS = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				MS.TagId = SB_ASN1_SEQUENCE;
				MAC = MS.GetField(MS.AddField(true)) as TElASN1ConstrainedTag;
				MAC.TagId = SB_ASN1_SEQUENCE;
				SetLength(ref MACBuffer, 0);
				SaveAlgorithmIdentifier(MAC, (byte[])(SB_OID_SHA1), MACBuffer, 0, true);
				Digest = MS.GetField(MS.AddField(false)) as TElASN1SimpleTag;
				Digest.TagId = SB_ASN1_OCTETSTRING;
				Salt = FRandom.Generate(20);
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_OCTETSTRING;
				Simple.Content = CloneBuffer(Salt);
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_INTEGER;
				Simple.Content = IntToBuf(FIterations);
				KeyBuffer = DeriveKeyFromPassword(FPassword, Salt, 3, 28929, FIterations, 20);
				TElHMACKeyMaterial HK = new TElHMACKeyMaterial(null);
				HK.Key = KeyBuffer;
				TElHashFunction Hf = new TElHashFunction(29441, HK);
				Hf.Update(Buffer, 0, Buffer != null ? Buffer.Length : 0);
				Data = Hf.Finish();
				object tempObject = Hf;
				FreeAndNil(ref tempObject);
				Hf = (TElHashFunction)tempObject;
				tempObject = HK;
				FreeAndNil(ref tempObject);
				HK = (TElHMACKeyMaterial)tempObject;
				Digest.Content = CloneBuffer(Data);
			}
			finally
			{
				ReleaseArrays(ref Salt, ref KeyBuffer, ref Data, ref MACBuffer);
			}
			return 0;
		}

		/// <summary>
		/// Builds a DSA private key SEQUENCE{INTEGER 0, the four values GetDSSParams returns, x}
		/// from the certificate and X, which must encode exactly one INTEGER. Returns false for
		/// certificates whose algorithm id is not 4, for an X of any other shape, or when any DSS
		/// value is empty. Otherwise it returns Tag.SaveToBuffer's result; LoadFromBuffer calls it
		/// once to size OutBuffer and once to fill it.
		/// </summary>
		protected
			bool ComposeDSAPrivateKey(byte[] X, TElX509Certificate Certificate, ref byte[] OutBuffer, ref int OutSize)
		{
			TElASN1ConstrainedTag Tag = null;
			TElASN1SimpleTag Simple = null;
			byte[] A = null;
			byte[] B = null;
			byte[] C = null;
			byte[] T = null;
			byte[] I = null;
			int p = 0, q = 0, g = 0, y = 0;
			bool Result = false;
			if (Certificate.PublicKeyAlgorithm != 4)
				return Result;
			try
			{
				Tag = new TElASN1ConstrainedTag();
				try
				{
					Tag.LoadFromBuffer(X);
					if (((Tag.Count != 1) || (Tag.GetField(0).IsConstrained)) || ((Tag.GetField(0)).TagId != (byte)SB_ASN1_INTEGER))
					{
						return Result;
					}
					I = CloneBuffer((Tag.GetField(0) as TElASN1SimpleTag).Content);
				}
				finally
				{
					object tempObject = Tag;
					FreeAndNil(ref tempObject);
					Tag = (TElASN1ConstrainedTag)tempObject;
				}

				p = 0;
				q = 0;
				g = 0;
				y = 0;
				SetLength(ref A, p);
				SetLength(ref B, q);
				SetLength(ref C, g);
				SetLength(ref T, y);
				Certificate.GetDSSParams(ref A, ref p, ref B, ref q, ref C, ref g, ref T, ref y);
				// A zero size after the size pass means the certificate has no usable DSS values.
				if ((p <= 0) || (q <= 0) || (g <= 0) || (y <= 0))
					return Result;
				SetLength(ref A, p);
				SetLength(ref B, q);
				SetLength(ref C, g);
				SetLength(ref T, y);
				Certificate.GetDSSParams(ref A, ref p, ref B, ref q, ref C, ref g, ref T, ref y);
				SetLength(ref A, p);
				SetLength(ref B, q);
				SetLength(ref C, g);
				SetLength(ref T, y);
				Tag = new TElASN1ConstrainedTag();
				Tag.TagId = SB_ASN1_SEQUENCE;
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_INTEGER;
				Simple.Content = GetByteArrayFromByte((byte)0);
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_INTEGER;
				// A leading byte of 128 or more would read as negative in a DER INTEGER, so a zero
				// byte is prepended: 9C 41 becomes 00 9C 41. The same step is repeated for each
				// value below.
				if (A[0] >= 128)
				{
					SetLength(ref A, (A != null ? A.Length : 0) + 1);
					Move(A, 0, A, 1, (A != null ? A.Length : 0) - 1);
					A[0] = 0;
				}
				Simple.Content = CloneBuffer(A);
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_INTEGER;
				if (B[0] >= 128)
				{
					SetLength(ref B, (B != null ? B.Length : 0) + 1);
					Move(B, 0, B, 1, (B != null ? B.Length : 0) - 1);
					B[0] = 0;
				}
				Simple.Content = CloneBuffer(B);
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_INTEGER;
				if (C[0] >= 128)
				{
					SetLength(ref C, (C != null ? C.Length : 0) + 1);
					Move(C, 0, C, 1, (C != null ? C.Length : 0) - 1);
					C[0] = 0;
				}
				Simple.Content = CloneBuffer(C);
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_INTEGER;
				if (T[0] >= 128)
				{
					SetLength(ref T, (T != null ? T.Length : 0) + 1);
					Move(T, 0, T, 1, (T != null ? T.Length : 0) - 1);
					T[0] = 0;
				}
				Simple.Content = CloneBuffer(T);
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.TagId = SB_ASN1_INTEGER;
				if (I[0] >= 128)
				{
					SetLength(ref I, (I != null ? I.Length : 0) + 1);
					Move(I, 0, I, 1, (I != null ? I.Length : 0) - 1);
					I[0] = 0;
				}
				Simple.Content = CloneBuffer(I);
				Result = Tag.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				ReleaseArrays(ref A, ref B, ref C, ref T, ref I);
			}
			return Result;
		}

		/// <summary>
		/// Splits a key blob decoded by SBDSA's DecodePrivateKey into Params, a SEQUENCE of the
		/// first three decoded values, and PrivateKey, a lone INTEGER of the fifth; the fourth
		/// value is not written. Any empty part after the size pass returns false. Both
		/// SaveToBuffer calls always run, because the PrivateKey save is evaluated before the
		/// &amp;&amp; with the Params result, so one pass reports both sizes.
		/// </summary>
		protected
			bool DecomposeDSAPrivateKey(byte[] KeyBlob, ref byte[] PrivateKey, ref int PrivateKeySize, ref byte[] Params, ref int ParamsSize)
		{
			byte[] A = null, B = null, C = null, T = null, I = null;
			int ASize, BSize, CSize, TSize, ISize;
			TElASN1ConstrainedTag X = null;
			TElASN1SimpleTag Y = null;
			bool Result = false;
			try
			{
				ASize = 0;
				BSize = 0;
				CSize = 0;
				TSize = 0;
				ISize = 0;
				SetLength(ref A, ASize);
				SetLength(ref B, BSize);
				SetLength(ref C, CSize);
				SetLength(ref T, TSize);
				SetLength(ref I, ISize);
				SBDSA.__Global.DecodePrivateKey(KeyBlob, A, ref ASize, ref B, ref BSize, ref C, ref CSize, ref T, ref TSize, ref I, ref ISize);
				if ((ASize <= 0) || (BSize <= 0) || (CSize <= 0) || (ISize <= 0) || (TSize <= 0))
				{
					Result = false;
					return Result;
				}
				SetLength(ref A, ASize);
				SetLength(ref B, BSize);
				SetLength(ref C, CSize);
				SetLength(ref T, TSize);
				SetLength(ref I, ISize);
				Result = SBDSA.__Global.DecodePrivateKey(KeyBlob, A, ref ASize, ref B, ref BSize, ref C, ref CSize, ref T, ref TSize, ref I, ref ISize);
				if (!Result)
					return Result;
				SetLength(ref A, ASize);
				SetLength(ref B, BSize);
				SetLength(ref C, CSize);
				SetLength(ref T, TSize);
				SetLength(ref I, ISize);
				X = new TElASN1ConstrainedTag();
				try
				{
					X.TagId = SB_ASN1_SEQUENCE;
					Y = X.GetField(X.AddField(false)) as TElASN1SimpleTag;
					Y.TagId = SB_ASN1_INTEGER;
					if (A[0] >= 128)
					{
						SetLength(ref A, (A != null ? A.Length : 0) + 1);
						Move(A, 0, A, 1, (A != null ? A.Length : 0) - 1);
						A[0] = 0;
					}
					Y.Content = CloneBuffer(A);
					Y = X.GetField(X.AddField(false)) as TElASN1SimpleTag;
					Y.TagId = SB_ASN1_INTEGER;
					if (B[0] >= 128)
					{
						SetLength(ref B, (B != null ? B.Length : 0) + 1);
						Move(B, 0, B, 1, (B != null ? B.Length : 0) - 1);
						B[0] = 0;
					}
					Y.Content = CloneBuffer(B);
					Y = X.GetField(X.AddField(false)) as TElASN1SimpleTag;
					Y.TagId = SB_ASN1_INTEGER;
					if (C[0] >= 128)
					{
						SetLength(ref C, (C != null ? C.Length : 0) + 1);
						Move(C, 0, C, 1, (C != null ? C.Length : 0) - 1);
						C[0] = 0;
					}
					Y.Content = CloneBuffer(C);
					Y = new TElASN1SimpleTag();
					try
					{
						Y.TagId = SB_ASN1_INTEGER;
						if (I[0] >= 128)
						{
							SetLength(ref I, (I != null ? I.Length : 0) + 1);
							Move(I, 0, I, 1, (I != null ? I.Length : 0) - 1);
							I[0] = 0;
						}
						Y.Content = CloneBuffer(I);
						Result = X.SaveToBuffer(ref Params, ref ParamsSize);
						Result = Y.SaveToBuffer(ref PrivateKey, ref PrivateKeySize) && Result;
					}
					finally
					{
						object tempObject = Y;
						FreeAndNil(ref tempObject);
						Y = (TElASN1SimpleTag)tempObject;
					}
				}
				finally
				{
					object tempObject2 = X;
					FreeAndNil(ref tempObject2);
					X = (TElASN1ConstrainedTag)tempObject2;
				}
			}
			finally
			{
				ReleaseArrays(ref A, ref B, ref C, ref T, ref I);
			}
			return Result;
		}

		protected
			String GetPassword()
		{
			String Result = FPassword;
			return Result;
		}

		protected
			void SetPassword(String Value)
		{
			FPassword = Value;
		}

		/// <summary>
		/// Sets save defaults: 2048 iterations, the empty-password workaround on, id 29187 for keys
		/// and 29189 for certificates and CRLs. By GetKeyAndIVLengths, these mean a 24-byte key
		/// with an 8-byte IV, and a 5-byte key with an 8-byte IV. The salt PRNG is seeded with 16
		/// bytes from the Windows Runtime CryptographicBuffer.
		/// </summary>
		public
			TElPKCS12Message()
		{
			byte[] str = null;
			FPrivateKeys = new ArrayList();
			FPrivateKeyParams = new ArrayList();
			FPrivateKeyAlgorithms = new ArrayList();
			FCertificates = new TElMemoryCertStorage(null);
			FCRLs = new TElMemoryCRLStorage();
			FRandom = new TElRandom();
			// randomize PRNG
			str = CryptographicBuffer.GenerateRandom(16).ToArray();
			FRandom.Randomize(str);
			FDisposed = false;
			FUseEmptyPasswordWorkaround = true;
			FCertEncryptionAlgorithm = 29189;
			FCRLEncryptionAlgorithm = 29189;
			FKeyEncryptionAlgorithm = 29187;
			FIterations = 2048;
			FCryptoProviderManager = null;
		}

		/// <summary>
		/// Frees the stores, the key lists and the PRNG, clears the password and releases the MAC
		/// fields before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			object tempObject = FCertificates;
			FreeAndNil(ref tempObject);
			FCertificates = (TElMemoryCertStorage)tempObject;
			tempObject = FCRLs;
			FreeAndNil(ref tempObject);
			FCRLs = (TElMemoryCRLStorage)tempObject;
			tempObject = FPrivateKeys;
			FreeAndNil(ref tempObject);
			FPrivateKeys = (ArrayList)tempObject;
			tempObject = FPrivateKeyParams;
			FreeAndNil(ref tempObject);
			FPrivateKeyParams = (ArrayList)tempObject;
			tempObject = FPrivateKeyAlgorithms;
			FreeAndNil(ref tempObject);
			FPrivateKeyAlgorithms = (ArrayList)tempObject;
			tempObject = FRandom;
			FreeAndNil(ref tempObject);
			FRandom = (TElRandom)tempObject;
			FPassword = "";
			ReleaseArrays(ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FDigest, ref FSalt);
			FCryptoProviderManager = null;
			base.Destroy();
		}

		/// <summary>
		/// Replaces the stored contents with those of a PFX buffer. The outer SEQUENCE{INTEGER 3,
		/// ContentInfo, optional MacData} is checked, with codes 7937 to 7941 for load, shape,
		/// version and content-type errors. The Data content is then parsed by
		/// ProcessAuthenticatedSafe, and the MAC, if present, is verified over the same content.
		/// Bags are stored before the MAC check, so a MAC failure returns an error with the stores
		/// already filled. Finally each certificate is given the first key that matches it.
		/// </summary>
		public
			int LoadFromBuffer(byte[] Buffer)
		{
			TElASN1ConstrainedTag Tag = null;
			TElASN1ConstrainedTag M = null;
			int i = 0;
			TElASN1SimpleTag S = null;
			byte[] Oid = null;
			byte[] Mes = null;
			byte[] BufferA = null;
			int Result = 0;
			CheckLicenseKey();
			// Earlier contents are dropped first, so a failed load leaves only what this buffer
			// yielded before the error.
			for (; (FCertificates.Count) > 0; )
			{
				FCertificates.Remove(0);
			}
			FCRLs.Clear();
			FPrivateKeys.Clear();
			FPrivateKeyParams.Clear();
			FPrivateKeyAlgorithms.Clear();
			Tag = new TElASN1ConstrainedTag();
			try
			{
				int lb = Tag.LoadFromBufferSingle(Buffer);
				if (lb == (-1))
				{
					Result = 7937;
					return Result;
				}
				if (Tag.Count != 1)
				{
					Result = 7938;
					return Result;
				}
				if (!(Tag.GetField(0).IsConstrained) || (((Tag.GetField(0)).TagId) != (byte)SB_ASN1_SEQUENCE))
				{
					Result = 7939;
					return Result;
				}
				M = Tag.GetField(0) as TElASN1ConstrainedTag;
				if (((M.Count > 3) || (M.Count < 2)))
				{
					Result = 7939;
					return Result;
				}
				if ((M.GetField(0).IsConstrained) || ((M.GetField(0)).TagId != (byte)SB_ASN1_INTEGER))
				{
					Result = 7939;
					return Result;
				}
				S = M.GetField(0) as TElASN1SimpleTag;
				// The version must be the single byte 3, which SaveToBuffer also writes.
				if (!CompareContent(S.Content, (TBufferTypeConst)'\u0003'))
				{
					Result = 7940;
					return Result;
				}
				if (!(M.GetField(1).IsConstrained) || ((M.GetField(1)).TagId != (byte)SB_ASN1_SEQUENCE))
				{
					Result = 7939;
					return Result;
				}
				i = 0;
				SetLength(ref Mes, i);
				// Size pass, then fill pass: the first ProcessContentInfo call learns the content
				// length in i.
				ProcessContentInfo(M.GetField(1) as TElASN1ConstrainedTag, ref Mes, ref i, ref Oid);
				SetLength(ref Mes, i);
				if (!ProcessContentInfo(M.GetField(1) as TElASN1ConstrainedTag, ref Mes, ref i, ref Oid))
				{
					Result = 7941;
					return Result;
				}
				// check content type
				if (!CompareContent(Oid, SBConstants.__Global.SB_OID_PKCS7_DATA))
				{
					Result = 7941;
					return Result;
				}
				SetLength(ref Mes, i);
				Result = ProcessAuthenticatedSafe(Mes);
				if (Result != 0)
				{
					return Result;
				}
				// The MAC is optional; a buffer without one loads with no MAC check and leaves
				// FIterations unchanged.
				if (M.Count == 3)
				{
					if (!M.GetField(2).IsConstrained)
					{
						Result = 7939;
						return Result;
					}
					Result = ProcessMACData(M.GetField(2) as TElASN1ConstrainedTag, Mes);
					if (Result != 0)
					{
						return Result;
					}
				}
				int cs = 0;
				for (; cs < FCertificates.Count; ++cs)
				{
					int i1 = 0;
					for (; i1 < (FPrivateKeys.Count); ++i1)
					{
						// A key that KeyCorresponds accepts is loaded and ends the search for this
						// certificate. For a DSA certificate (id 4) that did not match directly,
						// each key is tried as a bare x combined with the certificate's values.
						// The first key for which ComposeDSAPrivateKey succeeds is loaded, with no
						// further comparison.
						bool p = KeyCorresponds(FCertificates[cs], FPrivateKeys[i1] as byte[]);
						if (p)
						{
							FCertificates[cs].LoadKeyFromBuffer(FPrivateKeys[i1] as byte[]);
							break;
						}
						else
							if (!p && FCertificates[cs].PublicKeyAlgorithm == 4)
						{
							i = 0;
							SetLength(ref BufferA, i);
							ComposeDSAPrivateKey(FPrivateKeys[i1] as byte[], FCertificates[cs], ref BufferA, ref i);
							SetLength(ref BufferA, i);
							if (ComposeDSAPrivateKey(FPrivateKeys[i1] as byte[], FCertificates[cs], ref BufferA, ref i))
							{
								SetLength(ref BufferA, i);
								FCertificates[cs].LoadKeyFromBuffer(BufferA);
								break;
							}
						}
					}
				}
			}
			finally
			{
				object tempObject4 = Tag;
				FreeAndNil(ref tempObject4);
				Tag = (TElASN1ConstrainedTag)tempObject4;
				ReleaseArray(ref BufferA);
				ReleaseArray(ref Mes);
			}
			// Reached only when every step succeeded; early returns keep their codes.
			Result = 0;
			return Result;
		}

		/// <summary>
		/// Convenience overload. The first call with a null buffer and size 0 fails with 7956 after
		/// reporting the needed size in cs. The buffer is then allocated, filled by a second call,
		/// and trimmed to the final cs. Any other first-call result is returned as is, with Buffer
		/// still null.
		/// </summary>
		public
			int SaveToBuffer(out byte[] Buffer)
		{
			int cs = 0;
			Buffer = null;
			int Result = SaveToBuffer(ref Buffer, ref cs);
			if (Result == 7956)
			{
				SetLength(ref Buffer, cs);
				Result = SaveToBuffer(ref Buffer, ref cs);
				SetLength(ref Buffer, cs);
			}
			return Result;
		}

		/// <summary>
		/// Writes SEQUENCE{INTEGER 3, authenticated-safe ContentInfo, MacData}. A null buffer or
		/// zero Size puts every bag writer into estimating mode. FLastKeyId restarts at 0x1000001
		/// on each call, so the estimate pass and the fill pass assign the same ids. Returns 7956
		/// when the final encoding does not fit, which the out overload relies on to size its
		/// buffer.
		/// </summary>
		public
			int SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			TElASN1ConstrainedTag Tag = null;
			TElASN1ConstrainedTag MS = null;
			TElASN1ConstrainedTag MAC = null;
			TElASN1SimpleTag Simple = null;
			int Result = 0;
			FEstimatingSize = Buffer != null ? Size == 0 : true;
			FLastKeyId = 0x1000001;
			Tag = new TElASN1ConstrainedTag();
			try
			{
				Tag.TagId = SB_ASN1_SEQUENCE;
				Simple = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Simple.Content = GetByteArrayFromByte(3);
				Simple.TagId = SB_ASN1_INTEGER;
				MS = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				MAC = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				Result = SaveAuthenticatedSafe(MS, MAC);
				if (Result != 0)
				{
					return Result;
				}
				if (Tag.SaveToBuffer(ref Buffer, ref Size))
				{
					Result = 0;
				}
				else
				{
					Result = 7956;
				}
			}
			finally
			{
				object tempObject2 = Tag;
				FreeAndNil(ref tempObject2);
				Tag = (TElASN1ConstrainedTag)tempObject2;
			}
			return Result;
		}

		/// <summary>
		/// Read on save for every PBE and the MAC; overwritten by a load that has MAC data.
		/// </summary>
		public int Iterations { get { return FIterations; } set { FIterations = value; } }
		public string Password {
			get {
				string Result = GetPassword();
				return Result;
			}

			set {
				SetPassword(value);
			}
		}

		/// <summary>
		/// The live storage objects; their current contents are what SaveToBuffer writes.
		/// </summary>
		public TElMemoryCertStorage Certificates { get { return FCertificates; } }
		public TElMemoryCRLStorage CRLs { get { return FCRLs; } }
		/// <summary>
		/// The ids must be known to GetOIDByPBEAlgorithm and GetKeyAndIVLengths, otherwise saving
		/// fails with 7947 or 7948.
		/// </summary>
		public int KeyEncryptionAlgorithm { get { return FKeyEncryptionAlgorithm; } set { FKeyEncryptionAlgorithm = value; } }
		public int CertEncryptionAlgorithm { get { return FCertEncryptionAlgorithm; } set { FCertEncryptionAlgorithm = value; } }
		public int CRLEncryptionAlgorithm { get { return FCRLEncryptionAlgorithm; } set { FCRLEncryptionAlgorithm = value; } }
		/// <summary>
		/// Only affects loading; saves always derive keys without the quirk flag.
		/// </summary>
		public bool UseEmptyPasswordWorkaround {
			get {
				bool Result = FUseEmptyPasswordWorkaround;
				return Result;
			}
			set {
				FUseEmptyPasswordWorkaround = value;
			}
		}

		/// <summary>
		/// Assigned to each certificate created while loading.
		/// </summary>
		public TElCustomCryptoProviderManager CryptoProviderManager {
			get {
				TElCustomCryptoProviderManager Result = FCryptoProviderManager;
				return Result;
			}

			set {
				FCryptoProviderManager = value;
			}
		}
	}
}
