/*
 * Converts binary data to and from PEM text, optionally encrypting it with a passphrase-derived
 * DES, 3DES or AES key. Encode picks an algorithm and hands off to the EncodeEx overloads, which
 * encrypt the data, Base64-encode it and wrap it between BEGIN/END lines named by the caller's
 * header. Decode reverses this: it splits the header line, reads the Proc-Type and DEK-Info lines,
 * decodes the Base64 body and decrypts it with the key from DeriveKey. The Is* helpers sniff raw
 * buffers without decoding, and RaisePEMError turns Decode's integer codes into exceptions.
 */
using System;
using System.Text;
using System.Resources;

namespace SBPEM
{
	public partial class __Global
	{
		/// <summary>
		/// Decode returns one of these codes; RaisePEMError throws for the four non-zero ones and
		/// ignores this one.
		/// </summary>
		public const int PEM_DECODE_RESULT_OK = 0;
		public const int PEM_DECODE_RESULT_INVALID_FORMAT = 7425;
		public const int PEM_DECODE_RESULT_INVALID_PASSPHRASE = 7426;
		public const int PEM_DECODE_RESULT_NOT_ENOUGH_SPACE = 7427;
		public const int PEM_DECODE_RESULT_UNKNOWN_CIPHER = 7428;

		/// <summary>
		/// Algorithm codes for the identity "cipher" and the three AES key sizes; EncodeEx and
		/// Decode compare against them next to the DES and 3DES codes from SBConstants.
		/// </summary>
		private const int ALGORITHM_IDENTITY = 28682;
		private const int ALGORITHM_AES128 = 28677;
		private const int ALGORITHM_AES192 = 28678;
		private const int ALGORITHM_AES256 = 28679;

		/// <summary>
		/// Result codes of SBEncoding.Base64Decode, which Decode maps onto the public
		/// PEM_DECODE_RESULT codes.
		/// </summary>
		private const int BASE64_RESULT_OK = 0;
		private const int BASE64_RESULT_INVALID_FORMAT = 1;
		private const int BASE64_RESULT_NOT_ENOUGH_SPACE = 3;

		/// <summary>
		/// Chooses 3DES when Encrypt is true, and the identity algorithm (plain Base64 with no
		/// DEK-Info header) when it is false, then calls EncodeEx in CBC mode.
		/// </summary>
		public static bool Encode(
			byte[] InBuffer,
			ref byte[] OutBuffer,
			ref int OutSize,
			string Header,
			bool Encrypt,
			string PassPhrase)
		{
			bool Result;
			int Algorithm = 0;
			if (Encrypt)
			{
				Algorithm = SBConstants.__Global.SB_ALGORITHM_CNT_3DES;
			}
			else
			{
				Algorithm = ALGORITHM_IDENTITY;
			}
			Result = EncodeEx(InBuffer, ref OutBuffer, ref OutSize, Header, Algorithm, PassPhrase);
			return Result;
		}

		/// <summary>
		/// Fixes the mode to CBC; the only other mode the full overload accepts is CFB8, and only
		/// with 3DES.
		/// </summary>
		public static bool EncodeEx(
			byte[] InBuffer,
			ref byte[] OutBuffer,
			ref int OutSize,
			String Header,
			int EncryptionAlgorithm,
			string PassPhrase)
		{
			bool Result;
			Result = EncodeEx(InBuffer, ref OutBuffer, ref OutSize, Header, EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, PassPhrase);
			return Result;
		}

		/// <summary>
		/// OutSize is both input and output: -1 asks for OutBuffer to be allocated at the exact
		/// size; a smaller non-negative value makes the method return false with OutSize set to the
		/// required size; otherwise OutBuffer must already hold that many bytes. Output layout is
		/// BeginLine, Header, five hyphens, CRLF, the encryption headers, the Base64 body, CRLF,
		/// EndLine, Header, five hyphens, CRLF.
		/// </summary>
		public static bool EncodeEx(
			byte[] InBuffer,
			ref byte[] OutBuffer,
			ref int OutSize,
			String Header,
			int EncryptionAlgorithm,
			SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode,
			string PassPhrase)
		{
			bool Result = false;
			byte[] DstBuf;
			byte[] EncHeader;
			byte[] EncBuf = null;
			byte[] OutBuf = null;
			byte[] DerBuf;
			byte[] TailBuf;
			byte[] Salt = null;
			int KeyNeeded;
			int i;
			int Size;
			int Count;
			SBSymmetricCrypto.TElSymmetricCrypto Crypto = null;
			SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial;
			SBSymmetricCrypto.TElSymmetricCryptoFactory Factory;
			string Cipher = null;
			DstBuf = SBUtils.__Global.EmptyArray();
			try
			{
				// Each algorithm/mode pair maps to the DEK-Info cipher name that Decode parses
				// back; any unsupported pair returns false with OutSize 0 before any crypto object
				// is created.
				if (EncryptionAlgorithm != ALGORITHM_IDENTITY)
				{
					switch (EncryptionMode)
					{
						case SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC:
							if (EncryptionAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_DES)
								Cipher = "DEK-Info: DES-CBC,";
							else if (EncryptionAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_3DES)
								Cipher = "DEK-Info: DES-EDE3-CBC,";
							else if (EncryptionAlgorithm == ALGORITHM_AES128)
								Cipher = "DEK-Info: AES-128-CBC,";
							else if (EncryptionAlgorithm == ALGORITHM_AES192)
								Cipher = "DEK-Info: AES-192-CBC,";
							else if (EncryptionAlgorithm == ALGORITHM_AES256)
								Cipher = "DEK-Info: AES-256-CBC,";
							else
							{
								OutSize = 0;
								return Result;
							}
							break;
						case SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8:
							if (EncryptionAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_3DES)
								Cipher = "DEK-Info: DES-EDE3-CFB,";
							else
							{
								OutSize = 0;
								return Result;
							}
							break;
						default:
							OutSize = 0;
							return Result;
					}

					// The factory is freed right after creating the cipher; if creation throws,
					// the method returns false with OutSize 0.
					Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
					try
					{
						try
						{
							Crypto = Factory.CreateInstance(EncryptionAlgorithm, EncryptionMode);
						}
						catch (Exception)
						{
							OutSize = 0;
							return Result;
						}
					}
					finally
					{ object Ref0 = Factory; SBUtils.__Global.FreeAndNil(ref Ref0); Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)Ref0; }
					// One random block serves as the salt for key derivation, as the CBC/CFB IV,
					// and as the hex value in the DEK-Info line, so its length is the cipher's
					// block size (8 for DES, 16 for AES).
					SBUtils.__Global.SetLength(ref Salt, Crypto.BlockSize);
					SBRandom.__Global.SBRndGenerate(Salt, 0, Salt == null ? 0 : Salt.Length);
					KeyNeeded = Crypto.KeySize;
					DstBuf = DeriveKey(SBUtils.__Global.BytesOfString(PassPhrase), Salt, KeyNeeded);
					KeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
					KeyMaterial.Key = DstBuf;
					KeyMaterial.IV = Salt;
					Crypto.KeyMaterial = KeyMaterial;
					// CBC output is PKCS#5-padded to whole blocks; CFB8 works per byte, so it
					// needs no padding.
					if (EncryptionMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC)
						Crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
					else
						Crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
					try
					{
						// The first Encrypt call, with Size 0, only learns the output size; the
						// buffer is then sized and the second call produces the ciphertext.
						Size = 0;
						Crypto.Encrypt(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length, ref EncBuf, 0, ref Size);
						SBUtils.__Global.SetLength(ref EncBuf, Size);
						Crypto.Encrypt(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length, ref EncBuf, 0, ref Size);
						SBUtils.__Global.SetLength(ref EncBuf, Size);
					}
					finally
					{ object Ref1 = Crypto; SBUtils.__Global.FreeAndNil(ref Ref1); Crypto = (SBSymmetricCrypto.TElSymmetricCrypto)Ref1; Ref1 = KeyMaterial; SBUtils.__Global.FreeAndNil(ref Ref1); KeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Ref1; }
					// Builds "Proc-Type: 4,ENCRYPTED\r\nDEK-Info: <cipher>,<salt as uppercase
					// hex>\r\n\r\n"; a 16-byte AES salt becomes 32 hex digits, and the blank line
					// marks where the Base64 body begins.
					EncHeader = SBUtils.__Global.BytesOfString("Proc-Type: 4,ENCRYPTED\r\n");
					EncHeader = SBUtils.__Global.SBConcatBuffers(EncHeader, SBUtils.__Global.BytesOfString(Cipher));
					i = 0;
					Count = ((Salt) == null ? -1 : Salt.Length - 1);
					if (i <= Count)
					{
						do
						{
							EncHeader = SBUtils.__Global.SBConcatBuffers(EncHeader, SBUtils.__Global.BytesOfString(Salt[i].ToString("X2")));
							i++;
						}
						while (!(i == Count + 1));
					}

					EncHeader = SBUtils.__Global.SBConcatBuffers(EncHeader, SBUtils.__Global.BufferTypeOfString("\r\n\r\n"));
				}
				else
				{
					// Identity path: the input is copied unchanged and no encryption headers are
					// written.
					SBUtils.__Global.SetLength(ref EncBuf, InBuffer == null ? 0 : InBuffer.Length);
					SBUtils.__Global.Move(InBuffer, 0, EncBuf, 0, EncBuf == null ? 0 : EncBuf.Length);
					EncHeader = SBUtils.__Global.EmptyBuffer();
				}

				// Same two-call pattern as Encrypt: the first Base64Encode call finds the length,
				// the second fills the buffer, and only the second call's failure aborts.
				Size = 0;
				SBEncoding.__Global.Base64Encode(EncBuf, ref OutBuf, ref Size, true);
				SBUtils.__Global.SetLength(ref OutBuf, Size);
				if (!SBEncoding.__Global.Base64Encode(EncBuf, ref OutBuf, ref Size, true))
				{
					return Result;
				}

				SBUtils.__Global.SetLength(ref OutBuf, Size);
				DerBuf = SBUtils.__Global.SBConcatBuffers(SBConstants.__Global.BeginLine, SBUtils.__Global.BytesOfString(Header));
				DerBuf = SBUtils.__Global.SBConcatBuffers(DerBuf, SBConstants.__Global.FiveHyphens);
				DerBuf = SBUtils.__Global.SBConcatBuffers(DerBuf, SBConstants.__Global.CRLFByteArray);
				DerBuf = SBUtils.__Global.SBConcatBuffers(DerBuf, EncHeader);
				TailBuf = SBUtils.__Global.SBConcatBuffers(SBConstants.__Global.CRLFByteArray, SBConstants.__Global.EndLine);
				TailBuf = SBUtils.__Global.SBConcatBuffers(TailBuf, SBUtils.__Global.BytesOfString(Header));
				TailBuf = SBUtils.__Global.SBConcatBuffers(TailBuf, SBConstants.__Global.FiveHyphens);
				TailBuf = SBUtils.__Global.SBConcatBuffers(TailBuf, SBConstants.__Global.CRLFByteArray);
				// Total size counts the framing before and after the body plus the Base64 length
				// in Size.
				Count = ((DerBuf) == null ? 0 : DerBuf.Length) + ((TailBuf) == null ? 0 : TailBuf.Length) + Size;
				if ((OutSize < Count) && (OutSize != -1))
				{
					OutSize = Count;
					return Result;
				}

				if (OutSize == -1)
				{
					OutBuffer = new byte[Count];
				}

				SBUtils.__Global.Move(DerBuf, 0, OutBuffer, 0, DerBuf == null ? 0 : DerBuf.Length);
				SBUtils.__Global.Move(OutBuf, 0, OutBuffer, (DerBuf == null ? 0 : DerBuf.Length), OutBuf == null ? 0 : OutBuf.Length);
				SBUtils.__Global.Move(TailBuf, 0, OutBuffer, (DerBuf == null ? 0 : DerBuf.Length) + (OutBuf == null ? 0 : OutBuf.Length), TailBuf == null ? 0 : TailBuf.Length);
				OutSize = Count;
				Result = true;
			}
			finally
			{ SBUtils.__Global.ReleaseArray(ref EncBuf); SBUtils.__Global.ReleaseArray(ref OutBuf); SBUtils.__Global.ReleaseArray(ref DstBuf); SBUtils.__Global.ReleaseArray(ref Salt); }
			return Result;
		}


		/// <summary>
		/// Returns a PEM_DECODE_RESULT code. Header receives the label from the BEGIN line. On
		/// entry OutSize sets the capacity of the decode buffer for encrypted input; on return it
		/// holds the plaintext length.
		/// </summary>
		public static int Decode(
			byte[] InBuffer,
			ref byte[] OutBuffer,
			string PassPhrase,
			ref int OutSize,
			ref string Header)
		{
			int Result = 0;
			byte[] SaltB = null;
			byte[] DstBuf = null;
			byte[] EncHeader = null;
			byte[] EncHeader2 = null;
			byte[] Cipher = null;
			byte[] Buf = null;
			int Terminator;
			int Cnt3;
			int Cnt4;
			int Cnt5;
			int Cnt1;
			int Offset;
			SBSymmetricCrypto.TElSymmetricCrypto Decryptor = null;
			SBSymmetricCrypto.TElSymmetricCryptoFactory Factory;
			SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial;
			int PadLen;
			SBSymmetricCrypto.TSBSymmetricCryptoMode CipherMode;
			byte[] PackedData = null;
			int InputSize;
			byte[] InBuf = null;
			int DecAlg;
			int SaltLen;
			int Res;
			try
			{
				Result = SBPEM.__Global.PEM_DECODE_RESULT_OK;
				InputSize = InBuffer == null ? 0 : InBuffer.Length;
				// Works on a private copy of the input, which later steps repeatedly cut down.
				InBuf = new byte[InputSize];
				SBUtils.__Global.Move(InBuffer, 0, InBuf, 0, InputSize);
				// lookup for begin indicator
				if (SBStrUtils.__Global.SBPos(SBConstants.__Global.BeginLine, InBuf, 0) < 0)
				{
					{
						Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_FORMAT;
						return Result;
					}
				}

				// The first line ends at the earliest of CR CR LF, CR LF or LF, and Offset is that
				// terminator's length. Because CR CR LF contains CR LF one byte later, a file
				// using CR CR LF gets Cnt4 as the minimum and so skips all three bytes. A missing
				// terminator counts as Int32.MaxValue, so if all three are missing the format is
				// rejected.
				Cnt4 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRCRLFByteArray, InBuf, 0);
				Cnt5 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFByteArray, InBuf, 0);
				Cnt1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFByteArray, InBuf, 0);
				if (Cnt4 < 0)
					Cnt4 = Int32.MaxValue;
				if (Cnt5 < 0)
					Cnt5 = Int32.MaxValue;
				if (Cnt1 < 0)
					Cnt1 = Int32.MaxValue;
				Terminator = (int)(SBUtils.__Global.Min(SBUtils.__Global.Min(Cnt4, Cnt5), Cnt1));
				if (Terminator == Cnt4)
					Offset = 3;
				else if (Terminator == Cnt5)
					Offset = 2;
				else
					Offset = 1;
				if (Terminator == Int32.MaxValue)
				{
					{
						Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_FORMAT;
						OutSize = 0;
						return Result;
					}
				}

				// The header is read from offset BeginLine.Length up to the trailing five hyphens,
				// so the begin line is expected at the start of the buffer; for "-----BEGIN RSA
				// PRIVATE KEY-----" this yields "RSA PRIVATE KEY".
				EncHeader = SBStrUtils.__Global.Copy(InBuf, (SBConstants.__Global.BeginLine == null ? 0 : SBConstants.__Global.BeginLine.Length), Terminator - (SBConstants.__Global.FiveHyphens == null ? 0 : SBConstants.__Global.FiveHyphens.Length) - (SBConstants.__Global.BeginLine == null ? 0 : SBConstants.__Global.BeginLine.Length) - 0);
				Header = System.Text.Encoding.UTF8.GetString(EncHeader, 0, EncHeader == null ? 0 : EncHeader.Length);
				InBuf = SBStrUtils.__Global.Copy(InBuf, Terminator + Offset, (InBuf == null ? 0 : InBuf.Length));
				// Input counts as encrypted only when "Proc-Type" starts the text right after the
				// BEGIN line.
				if (SBStrUtils.__Global.SBPos(SBUtils.__Global.BytesOfString("Proc-Type"), InBuf, 0) == 0)
				{
					// The blank line ending the headers is searched for as CR CR LF CR CR LF, then
					// LF LF, then CR LF CR LF; Cnt3 is its position within InBuf and later marks
					// where the body starts.
					Cnt3 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRCRLFCRCRLFByteArray, InBuf, 0);
					if (Cnt3 == -1)
					{
						Cnt3 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFLFByteArray, InBuf, 0);
						if (Cnt3 == -1)
						{
							Cnt3 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, InBuf, 0);
						}
					}

					EncHeader = SBStrUtils.__Global.Copy(InBuf, 0, Cnt3);
					// skipping any headers other than DEK-Info
					while (true)
					{
						// Drops whole lines until a line begins with "DEK-Info:"; the loop stops
						// when that tag is at position 0, or when it is absent (SBPos returns -1).
						if (SBStrUtils.__Global.SBPos(SBUtils.__Global.BytesOfString("DEK-Info:"), EncHeader, 0) <= 0)
							break;
						Terminator = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFByteArray, EncHeader, 0);
						if (Terminator < 0)
							break;
						EncHeader = SBStrUtils.__Global.Copy(EncHeader, Terminator + 1, (EncHeader == null ? 0 : EncHeader.Length));
					}
					// Parses "DEK-Info: NAME,HEX": the text after the first space and up to the
					// comma is the cipher name. Each known name sets the algorithm, and only
					// DES-EDE3-CFB switches the mode away from CBC.
					if (SBStrUtils.__Global.SBPos(SBUtils.__Global.BytesOfString("DEK-Info:"), EncHeader, 0) == 0)
					{
						Terminator = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFByteArray, EncHeader, 0);
						if (Terminator >= 0)
						{
							EncHeader = SBStrUtils.__Global.Copy(EncHeader, 0, Terminator);
						}

						Terminator = SBStrUtils.__Global.SBPos(SBConstants.__Global.SpaceByteArray, EncHeader, 0);
						EncHeader = SBStrUtils.__Global.Copy(EncHeader, Terminator + 1, (EncHeader == null ? 0 : EncHeader.Length));
						Terminator = SBStrUtils.__Global.SBPos(SBConstants.__Global.ComaByteArray, EncHeader, 0);
						Cipher = SBStrUtils.__Global.Copy(EncHeader, 0, Terminator);
						CipherMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
						if (SBUtils.__Global.CompareAnsiStr(SBUtils.__Global.BytesOfString("DES-CBC"), Cipher))
						{
							DecAlg = SBConstants.__Global.SB_ALGORITHM_CNT_DES;
						}
						else
						{
							if (SBUtils.__Global.CompareAnsiStr(SBUtils.__Global.BytesOfString("DES-EDE3-CBC"), Cipher))
							{
								DecAlg = SBConstants.__Global.SB_ALGORITHM_CNT_3DES;
							}
							else
							{
								if (SBUtils.__Global.CompareAnsiStr(SBUtils.__Global.BytesOfString("DES-EDE3-CFB"), Cipher))
								{
									DecAlg = SBConstants.__Global.SB_ALGORITHM_CNT_3DES;
									CipherMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8;
								}
								else
								{
									if (SBUtils.__Global.CompareAnsiStr(SBUtils.__Global.BytesOfString("AES-128-CBC"), Cipher))
									{
										DecAlg = ALGORITHM_AES128;
									}
									else
									{
										if (SBUtils.__Global.CompareAnsiStr(SBUtils.__Global.BytesOfString("AES-192-CBC"), Cipher))
										{
											DecAlg = ALGORITHM_AES192;
										}
										else
										{
											if (SBUtils.__Global.CompareAnsiStr(SBUtils.__Global.BytesOfString("AES-256-CBC"), Cipher))
											{
												DecAlg = ALGORITHM_AES256;
											}
											else
											{
												{
													Result = SBPEM.__Global.PEM_DECODE_RESULT_UNKNOWN_CIPHER;
													return Result;
												}
											}
										}
									}
								}
							}
						}

						// The hex after the comma becomes the salt/IV; HexStringToBuffer returns
						// an empty buffer for odd-length hex, which then fails the block-size
						// check below.
						EncHeader2 = SBStrUtils.__Global.Copy(EncHeader, Terminator + 1, (EncHeader == null ? 0 : EncHeader.Length));
						SaltB = HexStringToBuffer(SBUtils.__Global.StringOfBytes(EncHeader2));
						// The decode buffer is sized from the caller's OutSize, so that value
						// limits how much Base64 can be decoded here.
						SBUtils.__Global.SetLength(ref PackedData, OutSize);
						// The body runs from two bytes past the blank-line position up to the END
						// marker; a missing blank line, or an END marker before it, is an invalid
						// format.
						Terminator = SBStrUtils.__Global.SBPos(SBConstants.__Global.EndLine, InBuf, 0);
						if (Terminator >= 0)
						{
							if ((Cnt3 < 0) || (Terminator - Cnt3 - 2 < 0))
							{
								Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_FORMAT;
								return Result;
							}

							Buf = new byte[Terminator - Cnt3 - 2];
							SBUtils.__Global.Move(InBuf, Cnt3 + 2, Buf, 0, Terminator - Cnt3 - 2);
						}

						Res = SBEncoding.__Global.Base64Decode(Buf, ref PackedData, ref OutSize);
						if (Res == BASE64_RESULT_OK)
						{
							// PadLen is given the decoded length; Decrypt updates it to the number
							// of plaintext bytes written.
							SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
							PadLen = OutSize;
							Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
							try
							{
								try
								{
									Decryptor = Factory.CreateInstance(DecAlg, CipherMode);
								}
								catch (Exception)
								{
									Result = SBPEM.__Global.PEM_DECODE_RESULT_UNKNOWN_CIPHER;
									return Result;
								}
							}
							finally
							{ object Ref1 = Factory; SBUtils.__Global.FreeAndNil(ref Ref1); Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)Ref1; }

							KeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
							try
							{
								// The IV length must equal the cipher's block size, e.g. 16
								// hex-decoded bytes for AES.
								SaltLen = Decryptor.BlockSize;
								if ((SaltB == null ? 0 : SaltB.Length) != SaltLen)
								{
									Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_FORMAT;
									return Result;
								}

								DstBuf = DeriveKey(SBUtils.__Global.BytesOfString(PassPhrase), SaltB, Decryptor.KeySize);

								KeyMaterial.Key = DstBuf;
								KeyMaterial.IV = SaltB;
								Decryptor.KeyMaterial = KeyMaterial;
								// Padding is turned off here so the PKCS#5 bytes can be checked
								// and stripped below, which lets a bad pad byte be reported as a
								// wrong passphrase.
								Decryptor.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
								Decryptor.Decrypt(PackedData, 0, OutSize, ref OutBuffer, 0, ref PadLen);
							}
							finally
							{ object Ref2 = Decryptor; SBUtils.__Global.FreeAndNil(ref Ref2); Decryptor = (SBSymmetricCrypto.TElSymmetricCrypto)Ref2; Ref2 = KeyMaterial; SBUtils.__Global.FreeAndNil(ref Ref2); KeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Ref2; }
							// remove padding; an invalid padding length means a wrong password.
							if (CipherMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC)
							{
								// The last plaintext byte gives the pad length and must not exceed
								// the block size. For example, with PadLen 32, block size 8 and a
								// final byte of 3, OutSize becomes 29.
								if ((PadLen < 1) || (OutBuffer == null) || (PadLen > OutBuffer.Length))
								{
									Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_FORMAT;
									return Result;
								}

								if (OutBuffer[PadLen - 1] > (uint)SaltLen)
								{
									Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_PASSPHRASE;
									return Result;
								}

								OutSize = PadLen - OutBuffer[PadLen - 1];
								SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
							}
							else
							{
								OutSize = PadLen;
							}

							if (OutSize < 0)
							{
								Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_PASSPHRASE;
								return Result;
							}

							Result = SBPEM.__Global.PEM_DECODE_RESULT_OK;
						}
						else
						{
							// Base64 results other than the two mapped here leave Result at OK.
							if (Res == BASE64_RESULT_NOT_ENOUGH_SPACE)
							{
								Result = SBPEM.__Global.PEM_DECODE_RESULT_NOT_ENOUGH_SPACE;
								return Result;
							}
							else if (Res == BASE64_RESULT_INVALID_FORMAT)
							{
								Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_FORMAT;
								return Result;
							}
						}
					}
					else
					{
						Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_FORMAT;
						return Result;
					}
				}
				else
				{
					// not encrypted PEM
					Terminator = SBStrUtils.__Global.SBPos(SBConstants.__Global.EndLine, InBuf, 0);
					// Unencrypted body: everything from just after the BEGIN line up to the END
					// marker.
					if (Terminator >= 0)
					{
						Buf = new byte[Terminator];
						SBUtils.__Global.Move(InBuf, 0, Buf, 0, Terminator);
					}

					// The Base64 status is mapped to a PEM code, and OutBuffer is trimmed to the
					// decoded length first.
					Result = SBEncoding.__Global.Base64Decode(Buf, ref OutBuffer, ref OutSize, true);
					SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
					switch (Result)
					{
						case BASE64_RESULT_OK:
							Result = SBPEM.__Global.PEM_DECODE_RESULT_OK;
							return Result;
						case BASE64_RESULT_NOT_ENOUGH_SPACE:
							Result = SBPEM.__Global.PEM_DECODE_RESULT_NOT_ENOUGH_SPACE;
							return Result;
						default:
							Result = SBPEM.__Global.PEM_DECODE_RESULT_INVALID_FORMAT;
							return Result;
					}
				}
			}
			finally
			{ SBUtils.__Global.ReleaseArray(ref SaltB); SBUtils.__Global.ReleaseArray(ref DstBuf); SBUtils.__Global.ReleaseArray(ref InBuf); SBUtils.__Global.ReleaseArray(ref EncHeader); SBUtils.__Global.ReleaseArray(ref EncHeader2); SBUtils.__Global.ReleaseArray(ref Cipher); SBUtils.__Global.ReleaseArray(ref PackedData); SBUtils.__Global.ReleaseArray(ref Buf); }
			return Result;
		}

		/// <summary>
		/// Detects wheher the given sequence is coded in Base64 and UNICODE
		/// </summary>
		public static bool IsBase64UnicodeSequence(byte[] Buffer)
		{
			bool Result = true;
			int Index;
			int EqualCount;
			char Ch;
			Index = 0;
			EqualCount = 0;
			// Accepts Base64 letters, digits, '+', '/', CR and LF. Up to two '=' are allowed, and
			// no data characters may follow them. A zero character is allowed only after an '='
			// has been seen. Empty or null input returns true.
			while (Index < (Buffer == null ? 0 : Buffer.Length))
			{
				if ((Index + 1 >= Buffer.Length) || (Buffer[Index + 1] != 0))
				{
					Result = false;
					return Result;
				}

				Ch = (char)(Buffer[Index]);
				if (Ch >= 65 && Ch <= 90 || Ch >= 97 && Ch <= 122 || Ch >= 48 && Ch <= 57 || Ch == '+' || Ch == '/')
				{
					if (EqualCount != 0)
					{
						Result = false;
						return Result;
					}
				}
				else
				{
					switch (Ch)
					{
						case '\0':
							if (EqualCount == 0)
							{
								Result = false;
								return Result;
							}
							break;
						case '\r':
						case '\n':
							break;
						case '=':
							if (EqualCount >= 2)
							{
								Result = false;
								return Result;
							}
							EqualCount++;
							break;
						default:
							Result = false;
							return Result;
					}
				}

				Index += 2;
			}

			return Result;
		}

		/// <summary>
		/// Detects whether the given sequence is coded in Base64
		/// </summary>
		public static bool IsBase64Sequence(byte[] Buffer)
		{
			bool Result = true;
			int Index;
			int EqualCount;
			char Ch;
			EqualCount = 0;
			Index = 0;
			while (Index < (Buffer == null ? 0 : Buffer.Length))
			{
				Ch = (char)(Buffer[Index]);
				if (Ch >= 65 && Ch <= 90 || Ch >= 97 && Ch <= 122 || Ch >= 48 && Ch <= 57 || Ch == '+' || Ch == '/')
				{
					if (EqualCount != 0)
					{
						Result = false;
						break;
					}
				}
				else
				{
					switch (Ch)
					{
						case '\0':
							if (EqualCount == 0)
							{
								Result = false;
								return Result;
							}
							break;
						case '\r':
						case '\n':
							break;
						case '=':
							if (EqualCount >= 2)
							{
								Result = false;
								return Result;
							}
							EqualCount++;
							break;
						default:
							Result = false;
							return Result;
					}
				}

				Index++;
			}

			return Result;
		}

		/// <summary>
		/// Detects whether the given sequence is a PEM sequence
		/// </summary>
		public static bool IsPEMSequence(byte[] Buffer)
		{
			bool Result;
			byte[] Yenc = null;
			try
			{
				Result = false;
				if ((Buffer == null ? 0 : Buffer.Length) < 11)
				{
					return Result;
				}

				Yenc = SBUtils.__Global.BytesOfString("-----BEGIN ");
				Result = SBUtils.__Global.CompareMem(Yenc, 0, Buffer, 0, 11);
			}
			finally
			{ SBUtils.__Global.ReleaseArray(ref Yenc); }
			return Result;
		}

		/// <summary>
		/// Raises an appropriate exception for the given PEM error code
		/// </summary>
		public static void RaisePEMError(int ErrorCode)
		{
			switch (ErrorCode)
			{
				case SBPEM.__Global.PEM_DECODE_RESULT_INVALID_FORMAT:
					throw new EElPEMError(sInvalidPEMFormat, ErrorCode, 0);
				case SBPEM.__Global.PEM_DECODE_RESULT_INVALID_PASSPHRASE:
					throw new EElPEMError(sIncorrectPassphrase, ErrorCode, 0);
				case SBPEM.__Global.PEM_DECODE_RESULT_NOT_ENOUGH_SPACE:
					throw new EElPEMError(sNotEnoughBufferSpace, ErrorCode, 0);
				case SBPEM.__Global.PEM_DECODE_RESULT_UNKNOWN_CIPHER:
					throw new EElPEMError(sUnknownCipher, ErrorCode, 0);
				default:
					return;
			}
		}

		/// <summary>
		/// Messages used by RaisePEMError, one per error code.
		/// </summary>
		internal const string sInvalidPEMFormat = "Invalid file format (possibly not a PEM?)";
		internal const string sIncorrectPassphrase = "Incorrect password";
		internal const string sNotEnoughBufferSpace = "Not enough buffer space";
		internal const string sUnknownCipher = "Unsupported data encryption method";

		/// <summary>
		/// Derives Needed key bytes from MD5 digests: round one hashes passphrase plus salt, and
		/// each later round hashes the previous digest, then passphrase plus salt. Digests are
		/// joined until Needed bytes are filled; a 3DES key of 24 bytes takes two rounds, 16 bytes
		/// plus the first 8 of the second. Only the first eight salt bytes are hashed, even for
		/// 16-byte AES salts.
		/// </summary>
		internal static byte[] DeriveKey(byte[] Passphrase, byte[] Salt, int Needed)
		{
			byte[] Result;
			SBHashFunction.TElHashFunction Hash;
			byte[] IntKey = null;
			byte[] StartHash = null;
			int CopyCount;
			int CurPos;
			Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, null);
			SBUtils.__Global.SetLength(ref IntKey, Needed);
			SBUtils.__Global.SetLength(ref StartHash, 0);
			CurPos = 0;
			try
			{
				while (CurPos < Needed)
				{
					if ((StartHash == null ? 0 : StartHash.Length) > 0)
					{
						Hash.Update(StartHash, 0, StartHash == null ? 0 : StartHash.Length);
					}

					Hash.Update(Passphrase, 0, Passphrase == null ? 0 : Passphrase.Length);
					if ((Salt == null ? 0 : Salt.Length) > 0)
					{
						// A salt shorter than eight bytes would make this fixed-length Update read
						// past its end; callers pass block-sized salts of at least eight bytes.
						Hash.Update(Salt, 0, 8);
					}

					StartHash = Hash.Finish();
					Hash.Reset();
					CopyCount = 0;
					while ((CurPos < Needed) && (CopyCount < ((StartHash) == null ? 0 : StartHash.Length)))
					{
						IntKey[CurPos] = StartHash[CopyCount];
						CurPos++;
						CopyCount++;
					}
				}
				Result = IntKey;
				object Ref0 = Hash;
				SBUtils.__Global.FreeAndNil(ref Ref0);
				Hash = (SBHashFunction.TElHashFunction)Ref0;
			}
			finally
			{ SBUtils.__Global.ReleaseArray(ref StartHash); }
			return Result;
		}

		/// <summary>
		/// Turns each two-character pair into one byte via jf; odd-length or null input gives an
		/// empty buffer.
		/// </summary>
		internal static byte[] HexStringToBuffer(string HexStr)
		{
			byte[] Result;
			int i;
			if ((HexStr == null ? 0 : HexStr.Length) % 2 != 0)
			{
				Result = SBUtils.__Global.EmptyBuffer();
			}
			else
			{
				Result = new byte[(HexStr == null ? 0 : HexStr.Length) / 2];
				{
					i = 0;
					while (i < ((Result) == null ? 0 : Result.Length))
					{
						Result[i] = jf(HexStr[i*2], HexStr[i*2 + 1]);
						i++;
					}
				}
			}
			return Result;
		}
	}

	/// <summary>
	/// Unit inherits every static member of __Global and adds nothing of its own.
	/// </summary>
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
