/*
 * Serializes keys into MS key blob layouts: RSA public keys from DER input, DSS public keys from
 * raw P, Q, G and Y values, RSA and DSS private keys from an ASN.1 sequence, and GOST private keys
 * as a fixed 114-byte blob whose body is a wrapped key in ASN.1. The public writers share a
 * caller-sized buffer protocol: if OutSize is below the needed or estimated length, OutSize
 * receives that length and false is returned, so the caller can resize and call again. Each blob
 * starts with an 8-byte header holding type, version, two zero bytes and a 32-bit algorithm value
 * stored most significant byte first. WriteMSKeyBlobEx picks the path from the algorithm
 * identifier's type, and WriteMSKeyBlob sizes its output with EstimateBlobSize before writing.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using SBUtils;
using SBRDN;
using SBASN1Tree;
using SBConstants;
using SBX509;
using SBRSA;
using SBDSA;
using SBGOST2814789;
using SBMath;
using SBRandom;
using SBStrUtils;
using SBCryptoProv;
using SBPEM;
using SBTypes;
using SBAlgorithmIdentifier;
namespace SBMSKeyBlob
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class __Global
	{
		/// <summary>
		/// Error codes in a shared numeric range; WriteRSAPUBKEY returns BUFFER_TOO_SMALL and
		/// INVALID_FORMAT from this set, with 0 meaning success.
		/// </summary>
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_BLOB_TYPE = 8449;
		public const int SB_MSKEYBLOB_ERROR_INVALID_FORMAT = 8450;
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_VERSION = 8451;
		public const int SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL = 8452;
		public const int SB_MSKEYBLOB_ERROR_NO_PRIVATE_KEY = 8453;
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_ALGORITHM = 8454;
		/// <summary>
		/// Caller-facing selectors for BlobType; the writers map them to the 32-bit algorithm value
		/// in header bytes 4 to 7, and other values make the writers return false.
		/// </summary>
		public const int SB_KEY_BLOB_RSA = 1;
		public const int SB_KEY_BLOB_DSS = 2;
		/// <summary>
		/// Values written to the first header byte to mark the blob kind; WriteRSAPUBKEY also uses
		/// the public and private ones to choose its 4-byte magic value.
		/// </summary>
		internal const int MS_SIMPLEKEYBLOB = 0x01;
		internal const int MS_PUBLICKEYBLOB = 0x06;
		internal const int MS_PRIVATEKEYBLOB = 0x07;
		internal const int MS_PLAINTEXTKEYBLOB = 0x08;
		internal const int MS_VERSION = 0x02;
		/// <summary>
		/// Written as the version byte after the literal "MAG1" in GOST blobs, and also used
		/// throughout WriteCPGOSTPrivateKey as the 32-byte key and buffer length.
		/// </summary>
		internal const int MS_CP_VERSION = 0x20;
		/// <summary>
		/// 32-byte buffer created by the static constructor and copied into UKM for every GOST key
		/// wrap.
		/// </summary>
		private static readonly byte[] DefaultUKM;
		/// <summary>
		/// Writes Microsoft public key blob.
		/// </summary>
		/// <param name="Buffer">Input public key.</param>
		/// <param name="StartIndex">Start index in input.</param>
		/// <param name="Size">Size of input.</param>
		/// <param name="OutBuffer">Output buffer.</param>
		/// <param name="OutStartIndex">Start index in output buffer.</param>
		/// <param name="OutSize">Size of output buffer on call and result size on exit.</param>
		/// <param name="BlobType">Blob type.</param>
		/// <returns>True if successfull, False otherwise.</returns>
		public static bool WriteMSPublicKeyBlob(byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, 
			ref int OutSize, byte BlobType)
		{
			int Index, StIndex, ResSize;
			uint BType;
			byte[] Key = null;
			byte[] Temp = null;
			int TSize;
			int OID = 0;
			byte[] tmp;
			uint Exp;
			int I, J;
			bool Result;
			try
			{
				tmp = SBUtils.__Global.EmptyBuffer();
				Result = false;
				// Only RSA is accepted here; any other BlobType, DSS included, sets OutSize to 0
				// and returns false. DSS public blobs are produced by WriteMSDSSPublicKeyBlob from
				// raw parameters instead.
				if (BlobType != SB_KEY_BLOB_RSA)
				{ /* get rid of dss support, as soon it's a public cert anyway */
					OutSize = 0;
					return Result;
				}
				// Upper bound on the output: 1024 spare bytes plus twice the encoded input. When
				// OutSize is smaller, it receives this bound and false is returned so the caller
				// can allocate and retry; e.g. a 294-byte DER key needs an OutSize of at least
				// 1612.
				ResSize = 1024 + Size * 2;
				if (ResSize > OutSize)
				{
					OutSize = ResSize;
					return Result;
				}
				Index = OutStartIndex;
				StIndex = Index;
				OutBuffer[Index + 0] = MS_PUBLICKEYBLOB;
				OutBuffer[Index + 1] = MS_VERSION;
				OutBuffer[Index + 2] = 0;
				OutBuffer[Index + 3] = 0;
				if (BlobType == SB_KEY_BLOB_DSS)
				{
					BType = unchecked((uint)0x220000);
				}
				else if (BlobType == SB_KEY_BLOB_RSA)
				{
					BType = unchecked((uint)0xA40000);
				}
				else
				{
					BType = 0;
				}
				// The algorithm value goes out most significant byte first, so 0xA40000 yields
				// bytes 00, A4, 00, 00.
				OutBuffer[Index + 4] = (byte)(BType >> 24);
				OutBuffer[Index + 5] = (byte)((BType >> 16) & 0xFF);
				OutBuffer[Index + 6] = (byte)((BType >> 8) & 0xFF);
				OutBuffer[Index + 7] = (byte)(BType & 0xFF);
				Index += 8;
				if (BType == 0xA40000)
				{
					TSize = 0;
					// The first call only learns the lengths of the modulus (TSize) and exponent
					// (OID); its result is ignored, and the buffers are sized from those lengths
					// before the second call fills them.
					SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Size), ref Key, ref TSize, ref Temp, ref OID, ref tmp, true);
					SBUtils.__Global.SetLength(ref Key, TSize);
					SBUtils.__Global.SetLength(ref Temp, OID);
					if (!SBRSA.__Global.DecodePublicKey(SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Size), ref Key, ref TSize, ref Temp, ref OID, ref tmp, true))
						return Result;
					SBUtils.__Global.SetLength(ref Key, TSize);
					// Leading zero bytes are stripped so the bit length written below counts only
					// significant bytes; e.g. a 129-byte DER modulus with a zero sign byte becomes
					// 128 bytes, written as 1024 bits.
					Key = SBUtils.__Global.TrimZeros(Key);
					TSize = (int)(((byte[])Key == null) ? 0 : ((System.Array)Key).Length);
					// Folds the big-endian exponent bytes into a 32-bit value: for Temp = 01 00 01
					// the loop ORs in 01<<0, 00<<8 and 01<<16, giving 0x10001.
					Exp = 0;
					J = OID - 1;
					I = 0;
					while (J >= 0)
					{
						Exp |= (uint)(Temp[J] << I);
						I += 8;
						J = J - 1;
					}
					// ResSize is passed as 12 so the size check in WriteRSAPUBKEY passes; on
					// return it holds the 12 bytes written, which advance Index.
					ResSize = 12;
					WriteRSAPUBKEY(MS_PUBLICKEYBLOB, (uint)TSize * 8, Exp, ref OutBuffer, Index, ref ResSize);
					Index += ResSize;
					// The modulus is copied in reverse, turning big-endian DER order into the
					// little-endian order of the blob: OutBuffer[Index] gets Key[TSize - 1].
					J = 0;
					int _stop1 = TSize - 1;
					if (J <= _stop1)
					{
						_stop1++;
						do
						{
							OutBuffer[Index + J] = Key[TSize - J - 1];
							J++;
						} while (J != _stop1);
					}
					Index += TSize;
					// The result covers header, the 12 bytes from WriteRSAPUBKEY and the modulus,
					// e.g. 8 + 12 + 128 = 148 for a 1024-bit key.
					OutSize = Index - StIndex;
					Result = true;
				}
			}
			finally
			{
				Key = null;
				Temp = null;
			}
			return Result;
		}
		/// <summary>
		/// Writes a DSS public key blob from raw big-endian P, Q, G and Y, any of which may be null
		/// and then counts as empty. After the 8-byte header come four fixed bytes, the bit length
		/// of P, then P, Q in a 20-byte slot, G and Y, each reversed to little-endian, then four
		/// 0xFF bytes and 20 zero bytes. For a 128-byte P this totals 16 + 128 + 20 + 128 + 128 +
		/// 24 = 444 bytes.
		/// </summary>
		public static bool WriteMSDSSPublicKeyBlob(byte[] P, byte[] Q, byte[] G, byte[] Y, ref byte[] OutBuffer, int OutStartIndex, 
			ref int OutSize)
		{
			int ResSize;
			uint LG;
			uint KeyLen, KeyLen2, TL;
			int Ind, StIndex;
			int PLen = 0, QLen = 0, GLen = 0, YLen = 0;
			int I;
			bool Result = false;
			byte[] PRef = P;
			int PCount;
			if (P == null)
			{
				PCount = 0;
			}
			else
			{
				PCount = ((System.Array)PRef).Length;
			}
			PLen = PCount;
			byte[] QRef = Q;
			int QCount;
			if (Q == null)
			{
				QCount = 0;
			}
			else
			{
				QCount = ((System.Array)QRef).Length;
			}
			QLen = QCount;
			byte[] GRef = G;
			int GCount;
			if (G == null)
			{
				GCount = 0;
			}
			else
			{
				GCount = ((System.Array)GRef).Length;
			}
			GLen = GCount;
			byte[] YRef = Y;
			int YCount;
			if (Y == null)
			{
				YCount = 0;
			}
			else
			{
				YCount = ((System.Array)YRef).Length;
			}
			YLen = YCount;
			// Same retry protocol as the RSA writer: a too-small OutSize receives this bound and
			// false comes back with nothing written.
			ResSize = 1024 + PLen + QLen + GLen + YLen;
			if (ResSize > OutSize)
			{
				OutSize = ResSize;
				return Result;
			}
			Ind = OutStartIndex;
			StIndex = Ind;
			OutBuffer[Ind + 0] = MS_PUBLICKEYBLOB;
			OutBuffer[Ind + 1] = MS_VERSION;
			OutBuffer[Ind + 2] = 0;
			OutBuffer[Ind + 3] = 0;
			LG = unchecked((uint)0x220000);
			OutBuffer[Ind + 4] = (byte)(LG >> 24);
			OutBuffer[Ind + 5] = (byte)((LG >> 16) & 0xFF);
			OutBuffer[Ind + 6] = (byte)((LG >> 8) & 0xFF);
			OutBuffer[Ind + 7] = (byte)(LG & 0xFF);
			Ind += 8;
			// Four fixed bytes, then the bit length of P as a little-endian 32-bit value.
			OutBuffer[Ind + 0] = 0x44;
			OutBuffer[Ind + 1] = 0x53;
			OutBuffer[Ind + 2] = 0x53;
			OutBuffer[Ind + 3] = 0x31;
			// Leading zeros of P are skipped so KeyLen is its significant length; G and Y use the
			// same KeyLen as their slot width.
			I = 0;
			while ((I < PLen) && (P[I] == 0))
				I++;
			KeyLen = (uint)(PLen - I);
			KeyLen2 = KeyLen * 8;
			OutBuffer[Ind + 4] = (byte)(KeyLen2 & 0xFF);
			OutBuffer[Ind + 5] = (byte)((KeyLen2 >> 8) & 0xFF);
			OutBuffer[Ind + 6] = (byte)((KeyLen2 >> 16) & 0xFF);
			OutBuffer[Ind + 7] = (byte)((KeyLen2 >> 24) & 0xFF);
			Ind += 8;
			// Zeroes the P, Q, G and Y slots first, so a Q, G or Y shorter than its slot is left
			// zero-padded at the high end.
			SBUtils.__Global.FillChar(OutBuffer, (int)(KeyLen * 3 + 20), 0, Ind);
			I = 0;
			int _stop1 = (int)(KeyLen - 1);
			if (I <= _stop1)
			{
				_stop1++;
				do
				{
					OutBuffer[Ind + I] = P[PLen - I - 1];
					I++;
				} while (I != _stop1);
			}
			Ind += (int)KeyLen;
			I = 0;
			// Only the 20 least significant bytes of Q are copied, and Ind moves by 20 whatever
			// QLen is.
			int _stop2 = (int)SBUtils.__Global.Min(19, QLen - 1);
			if (I <= _stop2)
			{
				_stop2++;
				do
				{
					OutBuffer[Ind + I] = Q[QLen - I - 1];
					I++;
				} while (I != _stop2);
			}
			Ind += 20;
			I = 0;
			// G and Y each fill at most KeyLen bytes, taken from their least significant end.
			int _stop3 = (int)(SBUtils.__Global.Min(KeyLen, GLen) - 1);
			if (I <= _stop3)
			{
				_stop3++;
				do
				{
					OutBuffer[Ind + I] = G[GLen - I - 1];
					I++;
				} while (I != _stop3);
			}
			Ind += (int)KeyLen;
			I = 0;
			int _stop4 = (int)(SBUtils.__Global.Min(KeyLen, YLen) - 1);
			if (I <= _stop4)
			{
				_stop4++;
				do
				{
					OutBuffer[Ind + I] = Y[YLen - I - 1];
					I++;
				} while (I != _stop4);
			}
			Ind += (int)KeyLen;
			// Trailer: four 0xFF bytes followed by 20 zero bytes.
			OutBuffer[Ind + 0] = 0xFF;
			OutBuffer[Ind + 1] = 0xFF;
			OutBuffer[Ind + 2] = 0xFF;
			OutBuffer[Ind + 3] = 0xFF;
			Ind += 4;
			SBUtils.__Global.FillChar(OutBuffer, 20, 0, Ind);
			Ind += 20;
			OutSize = Ind - StIndex;
			Result = true;
			return Result;
		}
		public static bool WriteMSKeyBlob(byte[] Buffer, ref byte[] OutBuffer, ref int OutSize, byte BlobType)
		{
			int I, Size, Len;
			uint LBlobType;
			bool Result;
			try
			{
				// EstimateBlobSize both validates the ASN.1 private key and gives the needed size;
				// any parse error it throws becomes OutSize 0 and false.
				Len = EstimateBlobSize(Buffer, BlobType);
			}
			catch (Exception)
			{
				OutSize = 0;
				Result = false;
				return Result;
			}
			if (Len > OutSize)
			{
				OutSize = Len;
				Result = false;
				return Result;
			}
			Size = 0;
			// The header always starts at index 0 of OutBuffer; this writer takes no start index.
			OutBuffer[0] = MS_PRIVATEKEYBLOB; //blob type
			OutBuffer[1] = MS_VERSION; //version
			OutBuffer[2] = 0; //reserved
			OutBuffer[3] = 0;
			if (BlobType == SB_KEY_BLOB_DSS)
			{
				LBlobType = unchecked((uint)0x220000);
			}
			else if (BlobType == SB_KEY_BLOB_RSA)
			{
				LBlobType = unchecked((uint)0xA40000);
			}
			else
			{
				LBlobType = 0;
			}
			OutBuffer[4] = (byte)(LBlobType >> 24);
			OutBuffer[5] = (byte)((LBlobType >> 16) & 0xFF);
			OutBuffer[6] = (byte)((LBlobType >> 8) & 0xFF);
			OutBuffer[7] = (byte)(LBlobType & 0xFF);
			Size += 8; //the 'BLOBHEADER' structure
			if (LBlobType == 0x220000)
			{
				// The body writers put their output after the 8-byte header; -1 means failure, any
				// other result is the body length.
				I = WriteDSSPrivateKey(Buffer, ref OutBuffer, Size);
			}
			else if (LBlobType == 0xA40000)
			{
				I = WriteRSAPrivateKey(Buffer, ref OutBuffer, Size);
			}
			else
			{
				I = -1;
			}
			if (I != -1)
			{
				OutSize = 8 + I;
				Result = true;
			}
			else
			{
				Result = false;
			}
			return Result;
		}
		/// <summary>
		/// Chooses the blob format from the runtime type of Algorithm: RSA and DSA identifiers go
		/// through WriteMSKeyBlob, GOST R 34.10 identifiers produce a fixed 114-byte blob, and any
		/// other type sets OutSize to 0 and returns false.
		/// </summary>
		public static bool WriteMSKeyBlobEx(byte[] Buffer, ref byte[] OutBuffer, ref int OutSize, TElAlgorithmIdentifier Algorithm)
		{
			int Len;
			byte[] TempBuf = null;
			uint AlgoID;
			bool Result;
			try
			{
				SBUtils.__Global.SetLength(ref TempBuf, 0);
				if (Algorithm is TElRSAAlgorithmIdentifier)
				{
					Result = WriteMSKeyBlob(Buffer, ref OutBuffer, ref OutSize, SB_KEY_BLOB_RSA);
				}
				else if (Algorithm is TElDSAAlgorithmIdentifier)
				{
					Result = WriteMSKeyBlob(Buffer, ref OutBuffer, ref OutSize, SB_KEY_BLOB_DSS);
				}
				else if (Algorithm is TElGOST3410AlgorithmIdentifier)
				{
					// The GOST blob is always 16 header bytes plus a 98-byte body, so 114 is both
					// the required and the final size.
					if (OutSize < 114)
					{
						OutSize = 114;
						Result = false;
						return Result;
					}
					// The blob is built in TempBuf so OutBuffer is only written once the body has
					// been produced.
					SBUtils.__Global.SetLength(ref TempBuf, 114);
					TempBuf[0] = MS_PRIVATEKEYBLOB;
					TempBuf[1] = MS_VERSION;
					TempBuf[2] = 0;
					TempBuf[3] = 0;
					// An OID other than the 1994 and 2001 variants still gets a blob, with
					// algorithm value 0 in the header.
					if (SBUtils.__Global.CompareContent(Algorithm.AlgorithmOID, SBConstants.__Global.SB_OID_GOST_R3410_1994))
						AlgoID = unchecked((uint)0x1E2E0000);
					else if (SBUtils.__Global.CompareContent(Algorithm.AlgorithmOID, SBConstants.__Global.SB_OID_GOST_R3410_2001))
						AlgoID = unchecked((uint)0x232E0000);
					else
						AlgoID = 0;
					TempBuf[4] = (byte)(AlgoID >> 24);
					TempBuf[5] = (byte)((AlgoID >> 16) & 0xFF);
					TempBuf[6] = (byte)((AlgoID >> 8) & 0xFF);
					TempBuf[7] = (byte)(AlgoID & 0xFF);
					// Bytes 8 to 15: the literal "MAG1", MS_CP_VERSION and three zero bytes.
					TempBuf[8] = (byte)("MAG1"[0]);
					TempBuf[9] = (byte)("MAG1"[1]);
					TempBuf[10] = (byte)("MAG1"[2]);
                    TempBuf[11] = (byte)("MAG1"[3]);
					TempBuf[12] = MS_CP_VERSION;
					TempBuf[13] = 0;
					TempBuf[14] = 0;
					TempBuf[15] = 0;
					// Returns 98 on success and 0 on failure, including when Buffer is not exactly
					// 32 bytes long.
					Len = WriteCPGOSTPrivateKey(Buffer, ref TempBuf, 16, Algorithm);
					if (Len > 0)
					{
						OutSize = Len + 16;
						SBUtils.__Global.Move(TempBuf, 0, OutBuffer, 0, OutSize);
						Result = true;
					}
					else
					{
						Result = false;
						OutSize = 0;
					}
				}
				else
				{
					Result = false;
					OutSize = 0;
					return Result;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuf);
			}
			return Result;
		}
		/// <summary>
		/// Writes the 12-byte part that follows the header of an RSA blob: a 4-byte magic value
		/// chosen by BlobType, the modulus bit length and the public exponent, each little-endian.
		/// Returns 0 on success; a Size below 12 gets 12 and BUFFER_TOO_SMALL, and a blob type
		/// other than public or private gets INVALID_FORMAT with nothing written.
		/// </summary>
		internal static int WriteRSAPUBKEY(int BlobType, uint BitLen, uint PubExp, ref byte[] Buffer, int StartIndex, 
			ref int Size)
		{
			uint ML;
			const int TotalLen = 12;
			int Result;
			if (Size < TotalLen)
			{
				Size = TotalLen;
				Result = SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL;
				return Result;
			}
			if (BlobType == MS_PUBLICKEYBLOB)
				ML = unchecked((uint)0x31415352);
			else if (BlobType == MS_PRIVATEKEYBLOB)
				ML = unchecked((uint)0x32415352);
			else
			{
				Result = SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				return Result;
			}
			Buffer[StartIndex] = (byte)(ML & 0xFF);
			Buffer[StartIndex + 1] = (byte)((ML >> 8) & 0xFF);
			Buffer[StartIndex + 2] = (byte)((ML >> 16) & 0xFF);
			Buffer[StartIndex + 3] = (byte)((ML >> 24) & 0xFF);
			Buffer[StartIndex + 4] = (byte)(BitLen & 0xFF);
			Buffer[StartIndex + 5] = (byte)((BitLen >> 8) & 0xFF);
			Buffer[StartIndex + 6] = (byte)((BitLen >> 16) & 0xFF);
			Buffer[StartIndex + 7] = (byte)((BitLen >> 24) & 0xFF);
			Buffer[StartIndex + 8] = (byte)(PubExp & 0xFF);
			Buffer[StartIndex + 9] = (byte)((PubExp >> 8) & 0xFF);
			Buffer[StartIndex + 10] = (byte)((PubExp >> 16) & 0xFF);
			Buffer[StartIndex + 11] = (byte)((PubExp >> 24) & 0xFF);
			Size = TotalLen;
			Result = 0;
			return Result;
		}
		/// <summary>
		/// Builds a DER SEQUENCE of two INTEGERs, modulus then exponent, and returns the result of
		/// saving it. Both inputs are big-endian and need at least one byte, since their first
		/// bytes are read.
		/// </summary>
		internal static bool EncodeRSAPublicKey(byte[] Modulus, byte[] Exponent, ref byte[] OutBuffer, ref int OutSize)
		{
			TElASN1ConstrainedTag Tag;
			TElASN1SimpleTag Child;
			byte[] Temp = null;
			try
			{
				byte[] ModRef = Modulus;
				int ModCount;
				if (Modulus == null)
				{
					ModCount = 0;
				}
				else
				{
					ModCount = ((System.Array)ModRef).Length;
				}
				int TheLen = ModCount;
				byte[] ExpRef = Exponent;
				int ExpCount;
				if (Exponent == null)
				{
					ExpCount = 0;
				}
				else
				{
					ExpCount = ((System.Array)ExpRef).Length;
				}
				int ExpLen = ExpCount;
				Tag = new TElASN1ConstrainedTag();
				Tag.TagId = 0x30;
				Child = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				Child.TagId = 0x02;
				int StartPos;
				// A first byte of 128 or more would read as a negative INTEGER, so a zero byte is
				// prepended; e.g. a 128-byte modulus starting with 0xC5 becomes 129 bytes of
				// content.
				if (Modulus[0] < 128)
				{
					SBUtils.__Global.SetLength(ref Temp, TheLen);
					StartPos = 0;
				}
				else
				{
					SBUtils.__Global.SetLength(ref Temp, TheLen + 1);
					Temp[0] = 0;
					StartPos = 1;
				}
				try
				{
					SBUtils.__Global.Move(Modulus, 0, Temp, StartPos, (((byte[])Temp == null) ? 0 : ((System.Array)Temp).Length) - StartPos);
					Child.Content = SBUtils.__Global.CloneBuffer(Temp);
					Child = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
					Child.TagId = 0x02;
					if (Exponent[0] < 128)
					{
						SBUtils.__Global.SetLength(ref Temp, ExpLen);
						StartPos = 0;
					}
					else
					{
						SBUtils.__Global.SetLength(ref Temp, ExpLen + 1);
						Temp[0] = 0;
						StartPos = 1;
					}
					SBUtils.__Global.SetLength(ref Temp, ExpLen + StartPos);
					SBUtils.__Global.Move(Exponent, 0, Temp, StartPos, (((byte[])Temp == null) ? 0 : ((System.Array)Temp).Length) - StartPos);
					Child.Content = SBUtils.__Global.CloneBuffer(Temp);
					return Tag.SaveToBuffer(ref OutBuffer, ref OutSize);
				}
				finally
				{
					// The tag tree is freed whether or not saving succeeded.
					object TagObj = Tag;
					SBUtils.__Global.FreeAndNil(ref TagObj);
					Tag = (TElASN1ConstrainedTag)TagObj;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Temp);
			}
		}
		/// <summary>
		/// Parses the ASN.1 private key to both validate it and estimate the blob size, throwing
		/// EElMSKeyBlobError with an empty message when the structure does not match. Field 1 of
		/// the inner sequence sizes the estimate, and any BlobType other than RSA or DSS gives 0.
		/// </summary>
		internal static int EstimateBlobSize(byte[] Buffer, byte BlobType)
		{
			TElASN1ConstrainedTag Tag;
			int len;
			int Result;
			if (BlobType == SB_KEY_BLOB_RSA)
			{
				Tag = new TElASN1ConstrainedTag();
				try
				{
					if (!Tag.LoadFromBuffer(Buffer))
						throw new EElMSKeyBlobError(""); // Invalid RSA Key
					// Input must be exactly one constructed element; RSA needs nine children, as
					// in a PKCS#1 RSAPrivateKey, where field 1 is the modulus.
					if ((Tag.Count != 1) || (!Tag.GetField(0).IsConstrained))
						throw new EElMSKeyBlobError("");
					if ((Tag.GetField(0) as TElASN1ConstrainedTag).Count != 9)
						throw new EElMSKeyBlobError("");
					byte[] Content = ((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1SimpleTag).Content;
					int ContentLen;
					if (Content == null)
					{
						ContentLen = 0;
					}
					else
					{
						ContentLen = ((System.Array)Content).Length;
					}
					len = ContentLen;
					// Five modulus-sized parts plus slack: a 129-byte modulus field gives 129 * 5
					// + 16 = 661.
					Result = len * 5 + 16;
				}
				finally
				{
					object TagObj = Tag;
					SBUtils.__Global.FreeAndNil(ref TagObj);
					Tag = (TElASN1ConstrainedTag)TagObj;
				}
			}
			else if (BlobType == SB_KEY_BLOB_DSS)
			{
				Tag = new TElASN1ConstrainedTag();
				try
				{
					if (!Tag.LoadFromBuffer(Buffer))
						throw new EElMSKeyBlobError("");
					if ((Tag.Count != 1) || (!Tag.GetField(0).IsConstrained))
						throw new EElMSKeyBlobError("");
					// DSS needs six children, and field 1 sizes the estimate: a 129-byte field
					// gives 129 * 2 + 96 = 354.
					if ((Tag.GetField(0) as TElASN1ConstrainedTag).Count != 6)
						throw new EElMSKeyBlobError("");
					byte[] Content = ((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1SimpleTag).Content;
					int ContentLen;
					if (Content == null)
					{
						ContentLen = 0;
					}
					else
					{
						ContentLen = ((System.Array)Content).Length;
					}
					len = ContentLen;
					Result = len * 2 + 96;
				}
				finally
				{
					object TagObj = Tag;
					SBUtils.__Global.FreeAndNil(ref TagObj);
					Tag = (TElASN1ConstrainedTag)TagObj;
				}
			}
			else
			{
				Result = 0;
			}
			return Result;
		}
		/// <summary>
		/// Wraps a 32-byte GOST private key with KeyWrapCryptoPro and encodes the result as a
		/// 98-byte ASN.1 structure at Dest[Offset]. Returns 98, or 0 when the key is not 32 bytes,
		/// the wrap fails or the encoding has another length. The shape is SEQUENCE { SEQUENCE {
		/// OCTET STRING random, SEQUENCE { OCTET STRING wrapped key, OCTET STRING 4-byte wrap
		/// output }, [0] { BIT STRING, [0] algorithm parameters } }, OCTET STRING of four zero
		/// bytes }.
		/// </summary>
		internal static int WriteCPGOSTPrivateKey(byte[] Buffer, ref byte[] Dest, int Offset, TElAlgorithmIdentifier Algorithm)
		{
			TElASN1ConstrainedTag Tag, Tag2;
			byte[] MaskRand = null;
			byte[] Temp1 = null;
			byte[] Temp2 = null;
			byte[] CEKI = null;
			byte[] EncKeyBlob = null;
			byte[] UKM = null;
			byte[] CEKo = null;
			byte[] SaveBuf = null;
			int SaveLen;
			int Len1, Len2;
			byte[] BufRef = Buffer;
			int BufLen;
			if (Buffer == null)
			{
				BufLen = 0;
			}
			else
			{
				BufLen = ((System.Array)BufRef).Length;
			}
			int Result;
			if (BufLen != MS_CP_VERSION)
			{
				Result = 0;
				return Result;
			}
			try
			{
				SBUtils.__Global.SetLength(ref MaskRand, 8);
				SBUtils.__Global.SetLength(ref Temp1, 4);
				SBUtils.__Global.SetLength(ref Temp2, 4);
				SBUtils.__Global.SetLength(ref CEKI, MS_CP_VERSION);
				SBUtils.__Global.SetLength(ref UKM, MS_CP_VERSION);
				SBUtils.__Global.SetLength(ref CEKo, MS_CP_VERSION);
				SBUtils.__Global.SetLength(ref EncKeyBlob, MS_CP_VERSION);
				// Eight fresh random bytes go both into the wrap call and, as they are, into the
				// first OCTET STRING, so each call yields a different blob.
				SBRandom.__Global.SBRndGenerate(ref MaskRand, 8);
				SBUtils.__Global.Move(Buffer, 0, CEKI, 0, MS_CP_VERSION);
				SBUtils.__Global.Move(DefaultUKM, 0, UKM, 0, MS_CP_VERSION);
				// Len1 and Len2 pass the capacities of EncKeyBlob (32) and Temp1 (4) to the wrap
				// call.
				Len1 = MS_CP_VERSION;
				Len2 = 4;
				if (!SBGOST2814789.__Global.KeyWrapCryptoPro(MaskRand, CEKI, UKM, ref EncKeyBlob, ref Len1, ref Temp1, ref Len2))
				{
					Result = 0;
					return Result;
				}
				Temp2[0] = 0;
				Temp2[1] = 0;
				Temp2[2] = 0;
				Temp2[3] = 0;
				Tag = new TElASN1ConstrainedTag();
				Tag.TagId = 0x30;
				try
				{
					Tag.AddField(true);
					Tag.AddField(false);
					Tag2 = Tag.GetField(0) as TElASN1ConstrainedTag;
					Tag2.TagId = 0x30;
					Tag2.AddField(false);
					Tag2.AddField(true);
					Tag2.AddField(true);
					(Tag2.GetField(0) as TElASN1SimpleTag).TagId = 0x04;
					(Tag2.GetField(0) as TElASN1SimpleTag).Content = MaskRand;
					Tag2 = Tag2.GetField(1) as TElASN1ConstrainedTag;
					Tag2.TagId = 0x30;
					Tag2.AddField(false);
					Tag2.GetField(0).TagId = 0x04;
					(Tag2.GetField(0) as TElASN1SimpleTag).Content = EncKeyBlob;
					Tag2.AddField(false);
					Tag2.GetField(1).TagId = 0x04;
					(Tag2.GetField(1) as TElASN1SimpleTag).Content = Temp1;
					Tag2 = ((Tag.GetField(0) as TElASN1ConstrainedTag).GetField(2) as TElASN1ConstrainedTag);
					// 128 + 32 is 0xA0, the context-specific constructed tag [0]; the same tag
					// replaces the one SaveToTag writes for the algorithm parameters below.
					Tag2.TagId = (byte)(128 + 32);
					Tag2.AddField(false);
					Tag2.GetField(0).TagId = 0x03;
					(Tag2.GetField(0) as TElASN1SimpleTag).Content = SBUtils.__Global.BytesOfString("\u0007\u0080");
					Tag2.AddField(true);
					Algorithm.SaveToTag(Tag2.GetField(1) as TElASN1ConstrainedTag);
					Tag2.GetField(1).TagId = (byte)(128 + 32);
					// When the saved parameters have a second element with three children, its
					// third child is removed before encoding.
					if ((Tag2.GetField(1) as TElASN1ConstrainedTag).Count >= 2)
						if (((Tag2.GetField(1) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).Count == 3)
						((Tag2.GetField(1) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).RemoveField(2);

					(Tag.GetField(1) as TElASN1SimpleTag).TagId = 0x04;
					(Tag.GetField(1) as TElASN1SimpleTag).Content = Temp2;
					// The first save only learns the length; SaveBuf is sized to it and the second
					// save fills it.
					SaveLen = 0;
					Tag.SaveToBuffer(ref SaveBuf, ref SaveLen);
					SBUtils.__Global.SetLength(ref SaveBuf, SaveLen);
					Tag.SaveToBuffer(ref SaveBuf, ref SaveLen);
					SBUtils.__Global.SetLength(ref SaveBuf, SaveLen);
				}
				finally
				{
					object TagObj = Tag;
					SBUtils.__Global.FreeAndNil(ref TagObj);
					Tag = (TElASN1ConstrainedTag)TagObj;
				}
				// The outer blob has a fixed 114-byte size, so a body of any length other than 98
				// is rejected with 0.
				if (SaveLen != 98)
				{
					Result = 0;
					return Result;
				}
				SBUtils.__Global.Move(SaveBuf, 0, Dest, Offset, SaveLen);
				Result = SaveLen;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref MaskRand);
				SBUtils.__Global.ReleaseArray(ref Temp1);
				SBUtils.__Global.ReleaseArray(ref Temp2);
				SBUtils.__Global.ReleaseArray(ref CEKI);
				SBUtils.__Global.ReleaseArray(ref UKM);
				SBUtils.__Global.ReleaseArray(ref CEKo);
				SBUtils.__Global.ReleaseArray(ref SaveBuf);
				SBUtils.__Global.ReleaseArray(ref EncKeyBlob);
			}
			return Result;
		}
		/// <summary>
		/// Allocates DefaultUKM once for the type, before any GOST key is written.
		/// </summary>
		static __Global()
		{
			DefaultUKM = new byte[32];
		}
	}
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{
	}
	/// <summary>
	/// This exception is raised when MSKeyBlob functions return an error.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElMSKeyBlobError : ESecureBlackboxError
	{
		/// <summary>
		/// EstimateBlobSize raises this with an empty message when the private key structure does
		/// not match.
		/// </summary>
		public EElMSKeyBlobError(string Message) : base(Message) {}
		public EElMSKeyBlobError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) {}
		public EElMSKeyBlobError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) {}
	}
}
