/*
 * Encrypts a buffer or stream into a PKCS#7/CMS message. The overloads without a key build
 * EnvelopedData with one recipient entry per certificate in CertStorage that FillRecipient
 * accepts; the overloads taking a Key build EncryptedData under that key. Each path settles the
 * algorithm, sizes key and IV through AdjustKeyAndIVLengths, fills them from FRandom in
 * GenerateContentKey and writes the algorithm parameters. It then encrypts either all at once
 * through EncryptContent, or lazily through a chunked encrypting stream that the message reads
 * while it saves. FAlgorithm and FBitsInKey are shared state that the size estimate and the length
 * adjustment can both rewrite, so those steps must run before any key is generated, and every
 * public entry returns 0 on success or one of the error constants.
 */
using SBConstants;
using SBCRLStorage;
using SBCryptoProv;
using SBCustomCertStorage;
using SBMessages;
using SBPKCS7;
using SBPKCS7Utils;
using SBPublicKeyCrypto;
using SBRDN;
using SBRandom;
using SBSymmetricCrypto;
using SBTypes;
using SBUtils;
using SBX509;
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace SBMessages
{
	//------------------------------------------------------------------------------------------
	// TElMessageEncryptor class
	// RFC 3852: Cryptographic Message Syntax
	//------------------------------------------------------------------------------------------
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto), PopulateAsyncMethods(true)]
	public class TElMessageEncryptor : TElMessageProcessor 
	{
		/// <summary>
		/// Algorithm identifiers compared against FAlgorithm to choose the cipher mode, the
		/// key-length range and the parameter encoding; identifiers not listed here take the
		/// default branches.
		/// </summary>
		private const int AlgorithmRC4 = 28673;
		private const int AlgorithmDES = 28674;
		private const int AlgorithmTripleDES = 28675;
		private const int AlgorithmRC2 = 28676;
		private const int AlgorithmBlowfish = 28688;
		private const int AlgorithmTwofish = 28689;
		private const int AlgorithmCamellia = 28690;
		private const int AlgorithmSerpent = 28693;
		private const int AlgorithmGOST28147 = 28707;

		/// <summary>
		/// Bit flags tested with a bitwise AND against FEncryptionOptions; the constructor sets
		/// only the first one.
		/// </summary>
		private const short EncryptionOptionAlgorithmSelected = 1;
		private const short EncryptionOptionNoMessageWrapper = 2;

		/// <summary>
		/// Result codes returned by the Encrypt overloads, where 0 means success; with
		/// ErrorBufferTooSmall the buffer overloads may also write the size they need into OutSize.
		/// </summary>
		private const int ErrorBufferTooSmall = 8196;
		private const int ErrorNoRecipients = 8199;
		private const int ErrorUnsupportedAlgorithm = 8200;
		private const int ErrorEncryptionFailed = 8201;
		private const int ErrorInvalidKeyLength = 8202;
		private const int ErrorOutput = 8213;

		/// <summary>
		/// Recipient certificates: the enveloped overloads try one recipient per entry and fail
		/// with ErrorNoRecipients when this is null or empty.
		/// </summary>
		private TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Zero until the constructor sets the Triple DES identifier through the Algorithm
		/// property.
		/// </summary>
		private int FAlgorithm = 0;
		/// <summary>
		/// Requested key size in bits; AdjustKeyAndIVLengths rounds it down to a whole byte and
		/// writes it back, and only non-default algorithms read it.
		/// </summary>
		private int FBitsInKey = 0;
		/// <summary>
		/// Owned by this instance: created and seeded in the constructor, freed in Destroy, and the
		/// only source of content keys and IVs.
		/// </summary>
		private TElRandom FRandom;
		/// <summary>
		/// Copied into each message's UseUndefSize; the constructor sets it to true.
		/// </summary>
		private bool FUseUndefSize = false;
		private bool FUseImplicitContentEncoding = false;
		/// <summary>
		/// Holds the EncryptionOption bit flags.
		/// </summary>
		private short FEncryptionOptions = 0;
		private SBCustomCertStorage.TElCustomCertStorage FOriginatorCertificates;
		private SBCRLStorage.TElCustomCRLStorage FOriginatorCRLs;
		/// <summary>
		/// Never null between the constructor and Destroy, so other methods read its Count without
		/// a null check.
		/// </summary>
		private SBPKCS7Utils.TElPKCS7Attributes FUnprotectedAttributes;
		/* protected */
		protected void GenerateContentKey(ref byte[] KeyBuffer, ref byte[] IVBuffer)
		{
			// Fills the buffers in place at the lengths AdjustKeyAndIVLengths already set; a null
			// buffer asks for zero bytes.
			FRandom.Generate(ref KeyBuffer, (KeyBuffer != null) ? KeyBuffer.Length : 0);
			FRandom.Generate(ref IVBuffer, (IVBuffer != null) ? IVBuffer.Length : 0);
			// odd parity for DES keys
		    if ((FAlgorithm == AlgorithmDES) || (FAlgorithm == AlgorithmTripleDES))
		    {
				// Gives every key byte odd parity by flipping its low bit when needed: 0x03 has
				// two set bits, so it becomes 0x02 with one set bit, while 0x07 with three set
				// bits stays as it is.
				for (int i = 0;i <= (KeyBuffer != null ? KeyBuffer.Length : 0) - 1; i++)
				{
					bool OddParity = false;
					for (int j = 0;j <= 7; j++)
					{
						if ((KeyBuffer[i] & (1 << j)) != 0) 
							OddParity = !OddParity;
					}
					if (!OddParity) 
						KeyBuffer[i] = (byte)(KeyBuffer[i] ^ 1);
				}
		    }
		}

		/// <summary>
		/// Encrypts the whole input in one call and reports the written length through OutSize. It
		/// returns false when the factory has no cipher for FAlgorithm or when any step throws, so
		/// callers see a result code rather than an exception.
		/// </summary>
		protected bool EncryptContent(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key, byte[] IV)
		{
			bool result = true;
		    TElSymmetricCrypto SymmetricCrypto = null;
		    try
		    {
				TElSymmetricCryptoFactory SymmetricFactory = new TElSymmetricCryptoFactory();
				try
				{
					SymmetricFactory.CryptoProviderManager = FCryptoProviderManager;
					TSBSymmetricCryptoMode Mode;
					// RC4 is a stream cipher and gets the factory's default mode; every other
					// algorithm runs in CBC with the IV.
					if (FAlgorithm != AlgorithmRC4)
						Mode = TSBSymmetricCryptoMode.cmCBC;
					else
						Mode = TSBSymmetricCryptoMode.cmDefault;

					SymmetricCrypto = SymmetricFactory.CreateInstance(FAlgorithm, Mode);
				}
				finally
				{
					// The factory is only needed to create the cipher, so it is freed before
					// encryption starts.
					object TempObj = SymmetricFactory;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					SymmetricFactory = (TElSymmetricCryptoFactory)TempObj;
				}
		    	if (SymmetricCrypto != null)
		    	{
					try
					{
						TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(null);
						try
						{
							KeyMaterial.Key = Key;
							KeyMaterial.IV = IV;
							SymmetricCrypto.KeyMaterial = KeyMaterial;
							// PKCS#5 padding always adds between 1 and one block of bytes, which
							// is why callers size OutBuffer as the input plus two IV lengths: for
							// 20 bytes with an 8-byte IV the buffer holds 36 and the padded output
							// is 24.
							SymmetricCrypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
							// Cipher progress is routed to the inherited HandleProgress.
							SymmetricCrypto.OnProgress += new TSBProgressEvent(this.HandleProgress);
							SymmetricCrypto.Encrypt(InBuffer, 0, (InBuffer != null) ? InBuffer.Length : 0, ref OutBuffer, 0, ref OutSize);
						}
						finally
						{
							object TempObj = KeyMaterial;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							KeyMaterial = (TElSymmetricKeyMaterial)TempObj;
						}
					}
					finally
					{
						object TempObj = SymmetricCrypto;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						SymmetricCrypto = (TElSymmetricCrypto)TempObj;
					}
				}
				else
					result = false;
		    }
		    catch (Exception )
		    {
		        result = false;
		    }
		    return result;
		}

		/// <summary>
		/// Returns 0 when there are no originator certificates, no originator CRLs (each either
		/// null or empty) and no unprotected attributes; if any of these is present it returns 2.
		/// </summary>
		protected int GetAppropriateEnvDataVersion()
		{
			int result;
		    if (((FOriginatorCertificates != null ? FOriginatorCertificates.Count == 0 : true) && 
		        (FOriginatorCRLs != null ? FOriginatorCRLs.Count == 0 : true)) && (FUnprotectedAttributes.Count == 0))
		        result = 0;
		    else
		        result = 2;
		    return result;
		}

		/// <summary>
		/// This ignores the capability list and returns the configured Algorithm and BitsInKey. It
		/// is only called when the AlgorithmSelected option bit is cleared, and its result is
		/// written back to FAlgorithm and FBitsInKey.
		/// </summary>
		protected int ChooseEncryptionAlgorithm(TSBLongwordPair[][] Algs, ref int Bits)
		{
			int result;
			result = FAlgorithm;
			Bits = FBitsInKey;
			return result;
		}

		/// <summary>
		/// Sets Key to the length in bytes that FAlgorithm and FBitsInKey call for and IV to the
		/// factory's block length, and returns the factory's GetDefaultKeyAndBlockLengths result,
		/// which callers map to ErrorUnsupportedAlgorithm when false.
		/// </summary>
		protected bool AdjustKeyAndIVLengths(ref byte[] Key, ref byte[] IV)
		{
			bool result;
			int MinKeyLen = 0;
			int MaxKeyLen = 0;
			bool UseDefaultKeyLen = false;
		    switch (FAlgorithm) 
			{
		        // Ranges in bits for algorithms with a configurable key; FBitsInKey must fall
		        // inside them.
		        case AlgorithmBlowfish:
		        {
		            MinKeyLen = 32;
		            MaxKeyLen = 448;
		            break;
		        }
		        case AlgorithmTwofish:
		        {
		            MinKeyLen = 128;
		            MaxKeyLen = 256;
		            break;
		        }
		        case AlgorithmCamellia:
		        {
		            MinKeyLen = 128;
		            MaxKeyLen = 256;
		            break;
		        }
		        case AlgorithmSerpent:
		        {
		            MinKeyLen = 128;
		            MaxKeyLen = 256;
		            break;
		        }
		        case AlgorithmRC2:
		       {
		            MinKeyLen = 40;
		            MaxKeyLen = 240;
		            break;
		        }
				case AlgorithmRC4:
				{
		            MinKeyLen = 40;
		            MaxKeyLen = 256;
		            break;
				}
				default:
				{
					// Every other algorithm ignores FBitsInKey and takes the factory's default key
					// length, so the Min and Max set here are never checked.
					UseDefaultKeyLen = true;
					MinKeyLen = 8;
					MaxKeyLen = 512;
					break;
				}
		    }
		    TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
		    int defKeyLen = 0;
		    int defIVLen = 0;
			try
			{
				Factory.CryptoProviderManager = FCryptoProviderManager;
				result = Factory.GetDefaultKeyAndBlockLengths(FAlgorithm, ref defKeyLen, ref defIVLen);
			}
			finally
			{
				object TempObj = Factory;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Factory = (TElSymmetricCryptoFactory)TempObj;
			}
		    int Len;
		    if (UseDefaultKeyLen)
		        Len = defKeyLen;
		    else
		    {
		        // Rounds down to whole bytes and stores the result back in the field: Twofish with
		        // 130 bits becomes 128 bits, a 16-byte key. A value outside the range, such as 0
		        // for Blowfish, throws EElMessageError, which the buffer Encrypt overloads do not
		        // catch.
		        if (FBitsInKey % 8 != 0)
		            FBitsInKey = FBitsInKey / 8 * 8;
		        if ((FBitsInKey < MinKeyLen) || (FBitsInKey > MaxKeyLen))
		            throw new EElMessageError("Invalid key length");
		        Len = FBitsInKey >> 3;
		    }
			SBUtils.__Global.SetLength(ref Key, Len);
			// The IV length always comes from the factory, whichever branch was taken above.
			SBUtils.__Global.SetLength(ref IV, defIVLen);
		    return result;
		}

		/// <summary>
		/// Returns an upper estimate of the output size: key-size and issuer/serial bytes for each
		/// RSA recipient, 320 for each GOST 2001 recipient, each originator certificate and CRL
		/// plus 32, each unprotected attribute's bytes plus 16 per value and per attribute, then
		/// the input size plus 512.
		/// </summary>
		protected int CalculateEstimatedSize(int InSize)
		{
			int result;
		    int i;
		    byte[] tmp = null;
		    int BitsInKey;
		    TSBLongwordPair[][] Algs;
		    int Len;
			TElMessageEncryptor iSelf = this;
		    result = 0;
		    BitsInKey = 0;
		    Algs = new TSBLongwordPair[0][];
		    // Certificates whose key material is neither RSA nor GOST 2001 add nothing to the
		    // estimate.
		    for (i = 0; i <= FCertStorage.Count - 1; i++)
		    {
		        if ((FCertStorage[i].KeyMaterial) is TElRSAKeyMaterial)
		        {
		            // For example, a 2048-bit RSA key adds 256; two issuer RDN entries with 3-byte
		            // OIDs, 5-byte values and a 16-byte serial add 2 × 24 + 40 = 88. With 1000
		            // input bytes and nothing else, the total is 256 + 88 + 1000 + 512 = 1856.
		            result += (FCertStorage[i].KeyMaterial as TElRSAKeyMaterial).Bits >> 3;
		            for (int j = 0; j <= FCertStorage[i].IssuerRDN.Count - 1; j++)
		                result += ((FCertStorage[i].IssuerRDN.get_OIDs(j) != null ? FCertStorage[i].IssuerRDN.get_OIDs(j).Length : 0) + 
		                    (FCertStorage[i].IssuerRDN[j] != null ? FCertStorage[i].IssuerRDN[j].Length : 0))  + 
		                     (FCertStorage[i].SerialNumber != null ? FCertStorage[i].SerialNumber.Length : 0);
		            result = result + FCertStorage[i].IssuerRDN.Count * 20;
		        }
		       
		   else if ((FCertStorage[i].KeyMaterial) is TElGOST2001KeyMaterial)
		   {
			   result = result + 320;
		   }

		    }
		    // This method also has a side effect. With the AlgorithmSelected bit cleared it
		    // rewrites FAlgorithm and FBitsInKey, so it must run before AdjustKeyAndIVLengths, and
		    // the stream overload calls it for this reason alone.
		    if ((EncryptionOptionAlgorithmSelected & iSelf.EncryptionOptions) == 0)
		    {
		        Len = iSelf.ChooseEncryptionAlgorithm(Algs, ref BitsInKey);
		        FBitsInKey = BitsInKey;
		        FAlgorithm = Len;
		    }
		    if (FOriginatorCertificates != null)
		    { 
		        for (i = 0; i <= FOriginatorCertificates.Count - 1; i++)
		        {
		            result += FOriginatorCertificates[i].CertificateSize;
		            result += 32;
		        }
		    }
		    if (FOriginatorCRLs != null)
		    {
		        for (i = 0; i <= FOriginatorCRLs.Count - 1; i++)
		        {
		            int Size = 0;
		            // Each CRL is serialized here only to learn its size.
		            FOriginatorCRLs[i].SaveToBuffer(ref tmp, ref Size);
		            result += Size;
		            result += 32;
		        }
		    }
		    for (i = 0; i <= FUnprotectedAttributes.Count - 1; i++)
		    {
		        result = result + (FUnprotectedAttributes[i] != null ? FUnprotectedAttributes[i].Length : 0);
		        for (int j = 0; j <= FUnprotectedAttributes.get_Values(i).Count - 1; j++)
		          {
				  result = result + ((FUnprotectedAttributes.get_Values(i)[j] as byte[]) != null ? (FUnprotectedAttributes.get_Values(i)[j] as byte[]).Length : 0);
		         result += 16;
				  }
		        result += 16;
		    }
		    result += InSize;
		    result += 512;
		    return result;
		}

		/// <summary>
		/// The RC2 parameter version of each effective key length below 256 bits (RFC 2268, section 6).
		/// </summary>
		private static readonly byte[] RC2KeyLength2Identifiers = new byte[] {
			0xBD, 0x56, 0xEA, 0xF2, 0xA2, 0xF1, 0xAC, 0x2A, 0xB0, 0x93, 0xD1, 0x9C, 0x1B, 0x33, 0xFD, 0xD0,
			0x30, 0x04, 0xB6, 0xDC, 0x7D, 0xDF, 0x32, 0x4B, 0xF7, 0xCB, 0x45, 0x9B, 0x31, 0xBB, 0x21, 0x5A,
			0x41, 0x9F, 0xE1, 0xD9, 0x4A, 0x4D, 0x9E, 0xDA, 0xA0, 0x68, 0x2C, 0xC3, 0x27, 0x5F, 0x80, 0x36,
			0x3E, 0xEE, 0xFB, 0x95, 0x1A, 0xFE, 0xCE, 0xA8, 0x34, 0xA9, 0x13, 0xF0, 0xA6, 0x3F, 0xD8, 0x0C,
			0x78, 0x24, 0xAF, 0x23, 0x52, 0xC1, 0x67, 0x17, 0xF5, 0x66, 0x90, 0xE7, 0xE8, 0x07, 0xB8, 0x60,
			0x48, 0xE6, 0x1E, 0x53, 0xF3, 0x92, 0xA4, 0x72, 0x8C, 0x08, 0x15, 0x6E, 0x86, 0x00, 0x84, 0xFA,
			0xF4, 0x7F, 0x8A, 0x42, 0x19, 0xF6, 0xDB, 0xCD, 0x14, 0x8D, 0x50, 0x12, 0xBA, 0x3C, 0x06, 0x4E,
			0xEC, 0xB3, 0x35, 0x11, 0xA1, 0x88, 0x8E, 0x2B, 0x94, 0x99, 0xB7, 0x71, 0x74, 0xD3, 0xE4, 0xBF,
			0x3A, 0xDE, 0x96, 0x0E, 0xBC, 0x0A, 0xED, 0x77, 0xFC, 0x37, 0x6B, 0x03, 0x79, 0x89, 0x62, 0xC6,
			0xD7, 0xC0, 0xD2, 0x7C, 0x6A, 0x8B, 0x22, 0xA3, 0x5B, 0x05, 0x5D, 0x02, 0x75, 0xD5, 0x61, 0xE3,
			0x18, 0x8F, 0x55, 0x51, 0xAD, 0x1F, 0x0B, 0x5E, 0x85, 0xE5, 0xC2, 0x57, 0x63, 0xCA, 0x3D, 0x6C,
			0xB4, 0xC5, 0xCC, 0x70, 0xB2, 0x91, 0x59, 0x0D, 0x47, 0x20, 0xC8, 0x4F, 0x58, 0xE0, 0x01, 0xE2,
			0x16, 0x38, 0xC4, 0x6F, 0x3B, 0x0F, 0x65, 0x46, 0xBE, 0x7E, 0x2D, 0x7B, 0x82, 0xF9, 0x40, 0xB5,
			0x1D, 0x73, 0xF8, 0xEB, 0x26, 0xC7, 0x87, 0x97, 0x25, 0x54, 0xB1, 0x28, 0xAA, 0x98, 0x9D, 0xA5,
			0x64, 0x6D, 0x7A, 0xD4, 0x10, 0x81, 0x44, 0xEF, 0x49, 0xD6, 0xAE, 0x2E, 0xDD, 0x76, 0x5C, 0x2F,
			0xA7, 0x1C, 0xC9, 0x09, 0x69, 0x9A, 0x83, 0xCF, 0x29, 0x39, 0xB9, 0xE9, 0x4C, 0xFF, 0x43, 0xAB
		};

		/// <summary>
		/// RC2-CBC parameters, SEQUENCE { INTEGER version, OCTET STRING iv }, for a key of KeyLength
		/// bytes; the effective key bits are the key's bits (40 to 240 here, so the version comes
		/// from the table).
		/// </summary>
		protected byte[] FillRC2Params(int KeyLength, byte[] IV)
		{
			// The version index uses the key length in bits masked to a byte: a 16-byte key gives
			// index 128, and a 5-byte key gives 40.
			byte[][] Fields = new byte[2][];
			Fields[0] = SBASN1.__Global.WriteInteger(RC2KeyLength2Identifiers[(KeyLength << 3) & 0xFF], 2);
			Fields[1] = SBASN1.__Global.WriteOctetString(IV);
			return SBASN1.__Global.WriteSequence(Fields);
		}

		/// <summary>
		/// Writes the content-encryption parameters into EnvData, choosing the encoding by
		/// FAlgorithm; both overloads without a key depend on it, and the keyed overloads repeat
		/// the same branches inline.
		/// </summary>
		protected void SetupAlgorithmParams(TElPKCS7EnvelopedData EnvData, byte[] Key, byte[] IV)
		{
			byte[] algParams = null;
		    if (FAlgorithm == AlgorithmRC2)
		        EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = 
		            FillRC2Params((Key != null ? Key.Length : 0), IV);
		    else if (FAlgorithm == AlgorithmRC4)
		         EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = SBUtils.__Global.BytesOfString("\u0005\0");
           else if (FAlgorithm == AlgorithmGOST28147)
            {
		     // GOST parameters are a SEQUENCE (tag 0x30) holding the IV as an OCTET STRING (0x04)
		     // and FGOSTParamSet as an OBJECT IDENTIFIER (0x06).
		     SBASN1Tree.TElASN1ConstrainedTag seq = new SBASN1Tree.TElASN1ConstrainedTag();
			 try
			 {
               seq.TagId = 0x30;
               SBASN1Tree.TElASN1SimpleTag el = (seq.GetField(seq.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
               el.TagId = 0x04;
               el.Content = IV;
               el = (seq.GetField(seq.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
               el.TagId = 0x06;
               el.Content = FGOSTParamSet;
               int sz = 0;
               // The save runs twice around a resize: the first pass reports the needed size in
               // sz, and the second writes into the buffer sized to it.
               seq.SaveToBuffer(ref algParams, 0, ref sz);
               SBUtils.__Global.SetLength(ref algParams, sz);
               seq.SaveToBuffer(ref algParams, 0, ref sz);
               SBUtils.__Global.SetLength(ref algParams, sz);
               EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = algParams;
			 }
			 finally
			 {
				 object TempObj = seq;
				 SBUtils.__Global.FreeAndNil(ref TempObj);
				 seq = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
			 }

            }
		    else
		        EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = 
		            (byte[])((TBufferTypeConst)'\u0004' + (char)((short)(IV != null ? IV.Length : 0)) + IV);
		}

		/// <summary>
		/// Builds the same GOST parameter SEQUENCE as SetupAlgorithmParams and returns it, for the
		/// EncryptedData overloads, which have no EnvData to write into.
		/// </summary>
		private byte[] BuildGOSTAlgorithmParams(byte[] IV)
		{
			byte[] algParams = null;
			SBASN1Tree.TElASN1ConstrainedTag seq = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				seq.TagId = 0x30;
				SBASN1Tree.TElASN1SimpleTag el = (seq.GetField(seq.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				el.TagId = 0x04;
				el.Content = IV;
				el = (seq.GetField(seq.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				el.TagId = 0x06;
				el.Content = FGOSTParamSet;
				int sz = 0;
				seq.SaveToBuffer(ref algParams, 0, ref sz);
				SBUtils.__Global.SetLength(ref algParams, sz);
				seq.SaveToBuffer(ref algParams, 0, ref sz);
				SBUtils.__Global.SetLength(ref algParams, sz);
			}
			finally
			{
				object TempObj = seq;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				seq = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
			}
			return algParams;
		}

		/// <summary>
		/// Wraps Source in a TElChunkedEncryptingStream that encrypts as it is read. GOST with a
		/// non-empty FGOSTParamSet uses the param-set constructor; every other case passes
		/// SourceCount cast to int, so 0 when the caller gave no count.
		/// </summary>
		protected System.IO.Stream CreateEncryptingStream(System.IO.Stream Source, long SourceCount, byte[] Key, byte[] IV)
		{
			 System.IO.Stream result;
		    if ((FAlgorithm == AlgorithmGOST28147) && ((FGOSTParamSet != null ? FGOSTParamSet.Length : 0) > 0))
		        result = new TElChunkedEncryptingStream(Source, FAlgorithm, Key, IV, FGOSTParamSet, 0, FCryptoProviderManager);
		    else
		        result = new TElChunkedEncryptingStream(Source, FAlgorithm, Key, IV, (int)SourceCount, FCryptoProviderManager);
		    ((result as TElChunkedEncryptingStream)).OnProgress += new TSBProgressEvent(this.OnEncStreamProgress);
		    return result;
		}

		/// <summary>
		/// Starts with Cancel false on each event, so the stream continues unless a FOnProgress
		/// handler sets Cancel to true.
		/// </summary>
		protected void OnEncStreamProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
		    Cancel = false;
		    if (FOnProgress != null)
		        FOnProgress(this, Total, Current, ref Cancel);
		}

			/* end of protected */
		    /* set methods */
		protected void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
		    // The storage is only referenced here; Destroy clears this reference without freeing
		    // it.
		    FCertStorage = Value;
		}

		protected void SetOriginatorCertificates(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FOriginatorCertificates = Value;
		}

		protected void SetOriginatorCRLs(SBCRLStorage.TElCustomCRLStorage Value)
		{
			FOriginatorCRLs = Value;
		}

        /* public */

        public TElMessageEncryptor(SBUtils.Component AOwner)
        {
            // Seeds FRandom twice. The first seed is 12 bytes: the first 4 bytes of the tick count
            // stored as a double, then the current time as an 8-byte OLE date. The second is 32
            // bytes from the Windows CryptographicBuffer generator.
            byte[] seed = null;
			TElMessageEncryptor iSelf = this;
            FRandom = new TElRandom();
            SBUtils.__Global.SetLength(ref seed, 12);
            double dataForHash = Environment.TickCount;
            double hashValue = SBUtils.__Global.DateTimeToOADate(System.DateTime.Now);
            SBUtils.__Global.Move(BitConverter.GetBytes(dataForHash), 0, seed, 0, 4);
            SBUtils.__Global.Move(BitConverter.GetBytes(hashValue), 0, seed, 4, 8);
            FRandom.Randomize(seed);
            byte[] systemSeed;
            Windows.Security.Cryptography.CryptographicBuffer.CopyToByteArray(Windows.Security.Cryptography.CryptographicBuffer.GenerateRandom(32), out systemSeed);
            FRandom.Randomize(systemSeed);
            // Triple DES is the default, and because the options below set only AlgorithmSelected,
            // the size estimate keeps this choice unless the caller clears that bit.
            iSelf.Algorithm = AlgorithmTripleDES;
            FUseUndefSize = true;
            FUseOAEP = false;
            FUseImplicitContentEncoding = false;
            FDisposed = false;
            FErrorInfo = "";
            FEncryptionOptions = EncryptionOptionAlgorithmSelected;
            FOriginatorCertificates = null;
            FOriginatorCRLs = null;
            FUnprotectedAttributes = new TElPKCS7Attributes();
        }

        public TElMessageEncryptor() : this(null)
        {
        }

        /// <summary>
        /// Frees only the objects created in the constructor; the certificate and CRL storages set
        /// by the caller are dropped as references, not freed.
        /// </summary>
        public override void Destroy()
		{
		    object TempObj = FUnprotectedAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FUnprotectedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)TempObj;
		    TempObj = FRandom;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FRandom = (SBRandom.TElRandom)TempObj;
		    FCertStorage = null;
		    FOriginatorCertificates = null;
		    FOriginatorCRLs = null;
		    base.Destroy();
		}

		/// <summary>
		/// Builds an enveloped message in OutBuffer. OutSize is the buffer capacity on entry and
		/// the written length on success. If the estimate is larger, the method returns
		/// ErrorBufferTooSmall with OutSize set to the estimate, so the caller can allocate that
		/// much and call again.
		/// </summary>
		public int Encrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			int result;
			TElMessageEncryptor iSelf = this;
		    int Index;
		    TElPKCS7Message Message;
		    TElPKCS7EnvelopedData EnvData;
		    TElPKCS7Recipient Recipient;
		    int Size, RecipientIndex, BlockSize;
		    byte[] Key = null, IV = null, Buffer = null;
		    object TempObj;
		    Key = SBUtils.__Global.EmptyBuffer();
		    SBUtils.__Global.CheckLicenseKey();
		    if (SBUtils.__Global.GetVersion() != 0 || SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName())
		        __Global.TickCounter();
		    FErrorInfo = "";
		    // Checked before any work; an empty storage cannot produce a recipient.
		    if (FCertStorage == null || FCertStorage.Count <= 0)
		    {
		        return ErrorNoRecipients;
		    }
		    try
		    {
		        // Runs before key sizing, because it may change the algorithm; any exception here
		        // becomes ErrorEncryptionFailed with OutSize set to 0.
		        BlockSize = iSelf.CalculateEstimatedSize((InBuffer != null) ? (InBuffer.Length) : 0);
		    }
		    catch (Exception )
		    {
		        OutSize = 0;
		        result = ErrorEncryptionFailed;
		        return result;
		    }
		    if (BlockSize > OutSize)
		    {
		        OutSize = BlockSize;
		        result = ErrorBufferTooSmall;
		        return result;
		    }
			Message = new TElPKCS7Message();
		    Message.UseUndefSize = FUseUndefSize;
		    Message.ContentType = TSBPKCS7ContentType.ctEnvelopedData;
			EnvData = Message.EnvelopedData;
			// The version depends only on originator data and unprotected attributes, so it can be
			// set before anything is encrypted.
			EnvData.Version = iSelf.GetAppropriateEnvDataVersion();
		    if (!iSelf.AdjustKeyAndIVLengths(ref Key, ref IV))
		    {
		        result = ErrorUnsupportedAlgorithm;
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        return result;
		    }
		    // Key and IV are generated once and shared by every recipient and by the content
		    // encryption.
		    iSelf.GenerateContentKey(ref Key, ref IV);
		    // Recipients that FillRecipient rejects are removed right after being added, so only
		    // accepted certificates remain; if none remain the message is freed and
		    // ErrorNoRecipients returned.
		    for (Index = 0; Index <= FCertStorage.Count - 1; Index++)
		    {
		        RecipientIndex = EnvData.AddRecipient();
		        Recipient = EnvData[RecipientIndex];
		        if (!iSelf.FillRecipient(Recipient, FCertStorage[Index], Key))
		        {
		            EnvData.RemoveRecipient(RecipientIndex);
		        }
		    }
		    if (EnvData.RecipientCount == 0)
		    {
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        result = ErrorNoRecipients;
		        return result;
		    }
		    EnvData.ContentEncryptionAlgorithm = FAlgorithm;
		    EnvData.EncryptedContent.ContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
		    EnvData.EncryptedContent.ContentEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
		    EnvData.EncryptedContent.UseImplicitContentEncoding = iSelf.UseImplicitContentEncoding;
		    iSelf.SetupAlgorithmParams(EnvData, Key, IV);
		    // Leaves room for padding; EncryptContent overwrites Size with the real output length,
		    // and the buffer is trimmed to that length afterwards.
		    Size = ((InBuffer != null) ? (InBuffer.Length) : 0) + 2 * ((IV != null) ? (IV.Length) : 0);
		    SBUtils.__Global.SetLength(ref Buffer, Size);
			if (!iSelf.EncryptContent(InBuffer, ref Buffer, ref Size, Key, IV))
			{
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        result = ErrorEncryptionFailed;
		        return result;
		    }
			SBUtils.__Global.SetLength(ref Buffer, Size);
			EnvData.EncryptedContent.EncryptedContent = Buffer;
		    if (FOriginatorCertificates != null)
		    {
		        for (Index = 0; Index <= FOriginatorCertificates.Count - 1; Index++)
					EnvData.OriginatorCertificates.Add(FOriginatorCertificates[Index], false);
		    }
		    if (FOriginatorCRLs != null)
		    {
		        for (Index = 0; Index <= FOriginatorCRLs.Count - 1; Index++)
					EnvData.OriginatorCRLs.Add(FOriginatorCRLs[Index]);
		    }
			// Copies the stored attributes into the message, so UnprotectedAttributes keeps its
			// contents for later calls.
			FUnprotectedAttributes.Copy(EnvData.UnprotectedAttributes);
		    result = 0;
		    // With the NoMessageWrapper bit set, only the EnvelopedData structure is written,
		    // without the outer message; either way a failed save is reported as
		    // ErrorBufferTooSmall.
		    if ((EncryptionOptionNoMessageWrapper & iSelf.EncryptionOptions) == 0)
		    {
		        if (!Message.SaveToBuffer(ref OutBuffer, ref OutSize))
		            result = ErrorBufferTooSmall;
		    }
		    else
		    {
		        if (!EnvData.SaveToBuffer(ref OutBuffer, 0, ref OutSize))
		            result = ErrorBufferTooSmall;
		    }
			TempObj = Message;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Message = (TElPKCS7Message)TempObj;
		    return result;
		}

		/// <summary>
		/// Builds EncryptedData under a caller key instead of recipients. Key must be exactly the
		/// length AdjustKeyAndIVLengths gives for the current algorithm (16 bytes for Twofish with
		/// BitsInKey 128), or the result is ErrorInvalidKeyLength.
		/// </summary>
		public int Encrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
		{
			int result;
			TElMessageEncryptor iSelf = this;
		    TElPKCS7Message Message;
		    TElPKCS7EncryptedData EncryptedData;
		    int Size;
		    int KeyLen = (Key != null ? Key.Length : 0);
		    byte[] contentKey = null;
		    byte[] IV = null, Buffer = null;
		    object TempObj;
		    SBUtils.__Global.CheckLicenseKey();
		    if (SBUtils.__Global.GetVersion() != 0 || SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName())
		        __Global.TickCounter();
		    FErrorInfo = "";
		    Size = 0;
            Size += (InBuffer != null) ? (InBuffer.Length) : 0;
		    // This overload has no recipients, so its estimate is just the input plus a fixed 400
		    // bytes, and it does not call CalculateEstimatedSize, which leaves the algorithm as
		    // set.
		    Size += 400;
		    if (Size > OutSize)
		    {
		        OutSize = Size;
		        result = ErrorBufferTooSmall;
		        return result;
		    }
			Message = new TElPKCS7Message();
		    Message.UseUndefSize = FUseUndefSize;
		    Message.ContentType = TSBPKCS7ContentType.ctEncryptedData;
			EncryptedData = Message.EncryptedData;
			// Version 0 is fixed here.
			EncryptedData.Version = 0;
		    if (!iSelf.AdjustKeyAndIVLengths(ref contentKey, ref IV))
		    {
		        result = ErrorUnsupportedAlgorithm;
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        return result;
		    }
		    if (KeyLen != (contentKey != null ? contentKey.Length : 0))
		    {
		        result = ErrorInvalidKeyLength;
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        return result;
		    }
		    // Fills the buffers from FRandom, then overwrites the whole key with the caller's
		    // bytes, so only the IV stays random and the caller's key is used without parity
		    // changes.
		    iSelf.GenerateContentKey(ref contentKey, ref IV);
			SBUtils.__Global.Move(Key, 0, contentKey, 0, (contentKey != null) ? (contentKey.Length) : 0);
		    EncryptedData.EncryptedContent.ContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
		    EncryptedData.EncryptedContent.ContentEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
		    if (FAlgorithm == AlgorithmRC2)
		        EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = 
		            FillRC2Params((contentKey != null ? contentKey.Length : 0), IV);
		    else if (FAlgorithm == AlgorithmRC4)
		         EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = SBUtils.__Global.BytesOfString("\u0005\0");
		    else if (FAlgorithm == AlgorithmGOST28147)
		        EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = BuildGOSTAlgorithmParams(IV);
		    else
		        EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = 
		            (byte[])((TBufferTypeConst)'\u0004' + (char)((short)(IV != null ? IV.Length : 0)) + IV);
		    Size = ((InBuffer != null) ? (InBuffer.Length) : 0) + 2 * ((IV != null) ? (IV.Length) : 0);
		    SBUtils.__Global.SetLength(ref Buffer, Size);
		    if (!iSelf.EncryptContent(InBuffer, ref Buffer, ref Size, contentKey, IV))
		    {
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        result = ErrorEncryptionFailed;
		        return result;
		    }
			SBUtils.__Global.SetLength(ref Buffer, Size);
			EncryptedData.EncryptedContent.EncryptedContent = Buffer;
		    result = 0;
		    if (!Message.SaveToBuffer(ref OutBuffer, ref OutSize))
		        result = ErrorBufferTooSmall;
			TempObj = Message;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Message = (TElPKCS7Message)TempObj;
		    return result;
		}

		/// <summary>
		/// Range variant of the recipient overload. It encrypts InSize bytes from InStartIndex into
		/// a scratch buffer of OutSize bytes, and copies the result to OutBuffer at OutStartIndex
		/// only on success. On ErrorBufferTooSmall, OutSize carries the required size and nothing
		/// is copied.
		/// </summary>
		public int Encrypt(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			int result;
			TElMessageEncryptor iSelf = this;
		    byte[] tmpIn;
		    byte[] tmpOut = null;
		    tmpIn = SBUtils.__Global.CloneBuffer(InBuffer, InStartIndex, InSize);
		    try
		    {
				SBUtils.__Global.SetLength(ref tmpOut, OutSize);
		        result = iSelf.Encrypt(tmpIn, ref tmpOut, ref OutSize);
		        if (result == 0)
					SBUtils.__Global.Move(tmpOut, 0, OutBuffer, OutStartIndex, OutSize);
		    }
		    finally
		    {
				// Both scratch arrays are released whether or not encryption succeeded.
				SBUtils.__Global.ReleaseArrays(ref tmpIn, ref tmpOut);
		    }
		    return result;
		}

		/// <summary>
		/// Same as the overload above, but it forwards to the caller-key EncryptedData overload, so
		/// the Key length rules apply.
		/// </summary>
		public int Encrypt(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize, byte[] Key)
		{
			int result;
			TElMessageEncryptor iSelf = this;
		    byte[] tmpIn;
		    byte[] tmpOut = null;
		    tmpIn = SBUtils.__Global.CloneBuffer(InBuffer, InStartIndex, InSize);
		    try
		    {
				SBUtils.__Global.SetLength(ref tmpOut, OutSize);
		        result = iSelf.Encrypt(tmpIn, ref tmpOut, ref OutSize, Key);
		        if (result == 0)
					SBUtils.__Global.Move(tmpOut, 0, OutBuffer, OutStartIndex, OutSize);
		    }
		    finally
		    {
				SBUtils.__Global.ReleaseArrays(ref tmpIn, ref tmpOut);
		    }
		    return result;
		}

		/// <summary>
		/// Streaming recipient variant. It runs the same setup as the buffer overload, then hands
		/// the message a lazily encrypting stream as its content source, so the input is read and
		/// encrypted while the message is written to OutStream.
		/// </summary>
		public int Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream, long InCount = 0)
		{
			int result;
			TElMessageEncryptor iSelf = this;
		    TElPKCS7Message Message;
		    TElPKCS7EnvelopedData EnvData;
		    TElPKCS7Recipient Recipient;
		    int i, j;
		    byte[] Key = null, IV = null;
		    object TempObj;
		    SBUtils.__Global.CheckLicenseKey();
		    if (SBUtils.__Global.GetVersion() != 0 || SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName())
		        __Global.TickCounter();
		    FErrorInfo = "";
		    if (FCertStorage == null || FCertStorage.Count <= 0)
		    {
		        result = ErrorNoRecipients;
		        return result;
		    }
		    try
		    {
		        // Called for its side effect on the algorithm and to turn exceptions into
		        // ErrorEncryptionFailed; the size itself is not used, because output goes to a
		        // stream.
		        iSelf.CalculateEstimatedSize(0);
		    }
		    catch (Exception )
		    {
		        result = ErrorEncryptionFailed;
		        return result;
		    }
			Message = new TElPKCS7Message();
		    Message.UseUndefSize = FUseUndefSize;
		    Message.ContentType = TSBPKCS7ContentType.ctEnvelopedData;
			EnvData = Message.EnvelopedData;
			EnvData.Version = iSelf.GetAppropriateEnvDataVersion();
		    if (!iSelf.AdjustKeyAndIVLengths(ref Key, ref IV))
		    {
		        result = ErrorUnsupportedAlgorithm;
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        return result;
		    }
		    iSelf.GenerateContentKey(ref Key, ref IV);
		    for (i = 0; i <= FCertStorage.Count - 1; i++)
		    {
		        j = EnvData.AddRecipient();
		        Recipient = EnvData[j];
		        if (!iSelf.FillRecipient(Recipient, FCertStorage[i], Key))
		        {
		            EnvData.RemoveRecipient(j);
		        }
		    }
		    if (EnvData.RecipientCount == 0)
		    {
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        result = ErrorNoRecipients;
		        return result;
		    }
		    EnvData.ContentEncryptionAlgorithm = FAlgorithm;
		    EnvData.EncryptedContent.ContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
		    EnvData.EncryptedContent.ContentEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
		    EnvData.EncryptedContent.UseImplicitContentEncoding = iSelf.UseImplicitContentEncoding;
		    iSelf.SetupAlgorithmParams(EnvData, Key, IV);
		    if (FOriginatorCertificates != null)
		    {
		        for (i = 0; i <= FOriginatorCertificates.Count - 1; i++)
					EnvData.OriginatorCertificates.Add(FOriginatorCertificates[i], false);
		    }
		    if (FOriginatorCRLs != null)
		    {
		        for (i = 0; i <= FOriginatorCRLs.Count - 1; i++)
					EnvData.OriginatorCRLs.Add(FOriginatorCRLs[i]);
		    }
			FUnprotectedAttributes.Copy(EnvData.UnprotectedAttributes);
		    try
		    {
		        // InCount is forwarded to the chunked stream, where a 0 default is passed as is.
		        System.IO.Stream EncryptingStream = iSelf.CreateEncryptingStream(InStream, InCount, Key, IV);
		        if (EncryptingStream != null)
		        {
					try
					{
						// The data source reads from EncryptingStream during SaveToStream, so that
						// stream is freed only after the save has finished.
						EnvData.EncryptedContent.DataSource.Init(EncryptingStream, 0, EncryptingStream.Length);
						try
						{
							Message.SaveToStream(OutStream);
							result = 0;
						}
						catch (Exception )
						{
							// A failure while writing gives ErrorOutput, while a failure creating
							// the encrypting stream gives ErrorUnsupportedAlgorithm below.
							result = ErrorOutput;
						}
					}
					finally
					{
						TempObj = EncryptingStream;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						EncryptingStream = (System.IO.Stream)TempObj;
					}
		        }
		        else
		            result = ErrorUnsupportedAlgorithm;
		    }
		    catch (Exception )
		    {
		        result = ErrorUnsupportedAlgorithm;
		    }
			TempObj = Message;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Message = (TElPKCS7Message)TempObj;
		    return result;
		}

		/// <summary>
		/// Streaming EncryptedData variant with a caller key; it checks the key length the same way
		/// as the buffer overload, but makes no size estimate and no recipient check.
		/// </summary>
		public int Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream, byte[] Key, long InCount = 0)
		{
			int result;
			TElMessageEncryptor iSelf = this;
		    TElPKCS7Message Message;
		    TElPKCS7EncryptedData EncryptedData;
			byte[] contentKey = null, IV = null;
		    object TempObj;
		    SBUtils.__Global.CheckLicenseKey();
		    if (SBUtils.__Global.GetVersion() != 0 || SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName())
		        __Global.TickCounter();
		    int KeyLen = (Key != null)?(Key.Length):(0);
		    FErrorInfo = "";
			Message = new TElPKCS7Message();
		    Message.UseUndefSize = FUseUndefSize;
		    Message.ContentType = TSBPKCS7ContentType.ctEncryptedData;
			EncryptedData = Message.EncryptedData;
			EncryptedData.Version = 0;
		    if (!iSelf.AdjustKeyAndIVLengths(ref contentKey, ref IV))
		    {
		        result = ErrorUnsupportedAlgorithm;
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        return result;
		    }
		    if (KeyLen != ((contentKey != null)?(contentKey.Length):(0)))
		    {
		        result = ErrorInvalidKeyLength;
				TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)TempObj;
		        return result;
		    }
		    iSelf.GenerateContentKey(ref contentKey, ref IV);
			// As in the buffer overload, the caller's key replaces the generated key bytes and the
			// random IV is kept.
			SBUtils.__Global.Move(Key, 0, contentKey, 0, (contentKey != null)?(contentKey.Length):(0));
		    EncryptedData.EncryptedContent.ContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
		    EncryptedData.EncryptedContent.ContentEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
		    if (FAlgorithm == AlgorithmRC2)
		        EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = 
		            FillRC2Params((contentKey != null)?(contentKey.Length):(0), IV);
		    else if (FAlgorithm == AlgorithmRC4)
		         EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = SBUtils.__Global.BytesOfString("\u0005\0");
		    else if (FAlgorithm == AlgorithmGOST28147)
		        EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = BuildGOSTAlgorithmParams(IV);
		    else
		        EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = 
		            (byte[])((TBufferTypeConst)'\u0004' + (char)((short)((IV != null)?(IV.Length):(0))) + IV);
		    try
		    {
		        // The stream is created with contentKey, which now holds the caller's key bytes.
		        System.IO.Stream EncryptingStream = iSelf.CreateEncryptingStream(InStream, InCount, contentKey, IV);
		        if (EncryptingStream != null)
		        {
					try
					{
						EncryptedData.EncryptedContent.DataSource.Init(EncryptingStream, 0, EncryptingStream.Length);
						try
						{
							Message.SaveToStream(OutStream);
							result = 0;
						}
						catch (Exception )
						{
							result = ErrorOutput;
						}
					}
					finally
					{
						TempObj = EncryptingStream;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						EncryptingStream = (System.IO.Stream)TempObj;
					}
		        }
		        else
		            result = ErrorUnsupportedAlgorithm;
		    }
		    catch (Exception )
		    {
		        result = ErrorUnsupportedAlgorithm;
		    }
			TempObj = Message;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Message = (TElPKCS7Message)TempObj;
		    return result;
		}

		    /* end of public */
		    /* properties */
		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
		    // Returns the recipient storage; it may be null, which the enveloped overloads report
		    // as ErrorNoRecipients.
		    get
		    {
		        return FCertStorage;
		    }
		    set
		    {
				TElMessageEncryptor iSelf = this;
				iSelf.SetCertStorage(value);
		    }
		}

		public int Algorithm
		{
		    get
		    {
		        return FAlgorithm;
		    }
		    set
		    {
		        // Stored without validation; an unknown identifier surfaces at Encrypt as
		        // ErrorUnsupportedAlgorithm or, for the buffer overloads, as
		        // ErrorEncryptionFailed.
		        FAlgorithm = value;
		    }
		}

		public int BitsInKey
		{
		    get
		    {
		        return FBitsInKey;
		    }
		    set
		    {
		        // Read only for algorithms with an explicit range in AdjustKeyAndIVLengths, and
		        // rounded down to whole bytes there.
		        FBitsInKey = value;
		    }
		}

		public bool UseUndefSize
		{
		    get
		    {
		        return FUseUndefSize;
		    }
		    set
		    {
		        // Applied to each message's UseUndefSize when it is built.
		        FUseUndefSize = value;
		    }
		}

		public bool UseOAEP
		{
		    get
		    {
		        return FUseOAEP;
		    }
		    set
		    {
		        // Backed by an inherited field; this class never reads it.
		        FUseOAEP = value;
		    }
		}

		public byte[] GOSTParamSet
		{
			get
			{
				// Read when GOST parameters are written and when CreateEncryptingStream picks its
				// constructor; an empty value sends GOST down the plain-count path.
				return FGOSTParamSet;
			}
			set
			{
				TElMessageEncryptor iSelf = this;
				iSelf.SetGOSTParamSet(value);
			}
		}

		public short EncryptionOptions
		{
		    get
		    {
		        // Changing these bits affects the next Encrypt call, because each call reads them
		        // again.
		        return FEncryptionOptions;
		    }
		    // Bit 1 keeps the chosen Algorithm; clearing it lets the size estimate pick the algorithm.
		    // Bit 2 omits the outer message wrapper, but only in the buffer overload that uses
		    // recipients.
		    set
		    {
		        FEncryptionOptions = value;
		    }
		}

		public bool UseImplicitContentEncoding
		{
		    get
		    {
		        return FUseImplicitContentEncoding;
		    }
		    set
		    {
		        // Copied into the EncryptedContent of each enveloped message; the EncryptedData
		        // overloads do not read it.
		        FUseImplicitContentEncoding = value;
		    }
		}

		public SBCustomCertStorage.TElCustomCertStorage OriginatorCertificates
		{
		    get
		    {
		        // Each entry is added to enveloped messages and counted in the size estimate; a
		        // non-empty storage also makes the EnvelopedData version 2.
		        return FOriginatorCertificates;
		    }
		    set
		    {
				TElMessageEncryptor iSelf = this;
				iSelf.SetOriginatorCertificates(value);
		    }
		}

		public SBCRLStorage.TElCustomCRLStorage OriginatorCRLs
		{
		    get
		    {
		        // Each CRL is added to enveloped messages and serialized once in the size
		        // estimate; a non-empty storage makes the version 2.
		        return FOriginatorCRLs;
		    }
		    set
		    {
				TElMessageEncryptor iSelf = this;
				iSelf.SetOriginatorCRLs(value);
			}
		}

		public TElPKCS7Attributes UnprotectedAttributes
		{
			get
			{
				// Read-only reference to the attribute list owned by this instance; callers fill
				// it in place, and it is freed in Destroy.
				return FUnprotectedAttributes;
			}
		}

	}
}
