/*
 * Wraps a bzip2 engine in a buffer-at-a-time compress and decompress API, and implements bcrypt
 * password hashing in the $2a$ format. For compression, InitializeCompression creates the stream
 * held in a TBzip2Context. Each Compress call copies the caller's slice into an internal buffer
 * and passes every produced chunk to an output callback, and FinalizeCompression flushes the rest
 * and releases the stream. Decompression follows the same Initialize, Decompress, Finalize order
 * on the shared Context.strm. For passwords, EncryptPassword and CheckPassword both go through
 * EncryptRaw, which runs the Blowfish key setup and encrypts a fixed 24-byte text 64 times, so a
 * check recomputes the hash from the stored cost and salt and compares the encodings.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;

#pragma warning disable 0219, 0414

namespace SBBzip2
{
	#region Namespace SBBzip2

	public class __Global
	{

		internal const string SBzip2InitializationFailed = "Bzip2 initialization failed";

		internal const string SCompressionFailed = "Compression failed, error %d";

		internal const string SDecompressionFailed = "Decompression failed, error %d";

		/// <summary>
		/// Creates a new stream in the context, replacing any earlier reference, and starts it with
		/// the caller's level. Any nonzero status from the init call becomes EElBzip2Error.
		/// Compress and FinalizeCompression depend on this having run first.
		/// </summary>
		public static void InitializeCompression(ref TBzip2Context Context, int CompressionLevel)
		{
			int RetVal = 0;

			Context.strm = new SBBzip2Types.bz_stream();
			RetVal = SBBzlib.__Global.BZ2_bzCompressInit(Context.strm, CompressionLevel, 0, 30);
			if (RetVal != 0)
			{
				throw new SBBzip2.EElBzip2Error(SBzip2InitializationFailed);
			}
		}

		/// <summary>
		/// Creates a fresh decompression stream in the context for Decompress and
		/// FinalizeDecompression to use.
		/// </summary>
		public static void InitializeDecompression(ref TBzip2Context Context)
		{
			Context.strm = new SBBzip2Types.bz_stream();
			SBBzlib.__Global.BZ2_bzDecompressInit(Context.strm, 0, false);
		}

		/// <summary>
		/// Feeds InSize bytes of InBuffer, starting at InStartIndex, to the compressor and hands
		/// each produced chunk to OutputFunc. Output the compressor still holds after this call is
		/// left for FinalizeCompression to flush.
		/// </summary>
		public static void Compress(ref TBzip2Context Context, byte[] InBuffer, int InStartIndex, uint InSize, SBBzip2.TSBBzip2OutputFunc OutputFunc, object Param)
		{
			SBBzip2Utils.TSBByteArray SourceBuffer = null;

			SBBzip2Utils.TSBByteArray DestBuffer = null;

			SBBzip2Utils.TSBByteArrayPointer SourcePointer = null;

			SBBzip2Utils.TSBByteArrayPointer DestPointer = null;

			int CompressedSize = 0;

			int RetVal = 0;

			int i = 0;

			byte[] OutBuffer = null;
			try
			{
				// The stream reads through a TSBByteArrayPointer, so the input slice is copied
				// into its own TSBByteArray. The output buffer reuses the input length as its
				// capacity.
				SourceBuffer = new SBBzip2Utils.TSBByteArray((int)(Convert.ToUInt32(InSize)));
				CompressedSize = (int)(Convert.ToUInt32(InSize));
				DestBuffer = new SBBzip2Utils.TSBByteArray(CompressedSize);
				SourcePointer = new SBBzip2Utils.TSBByteArrayPointer(SourceBuffer, "source");
				DestPointer = new SBBzip2Utils.TSBByteArrayPointer(DestBuffer, "dest");
				{
					// For InSize 0 the unsigned subtraction wraps and the cast gives -1, so the
					// copy loop is skipped.
					var stop__1 = ((int)(Convert.ToUInt32(InSize) - 1));
					i = 0;
					if (i <= stop__1)
					{
						do
						{
							SourceBuffer.SetData(InBuffer[i + InStartIndex], i);
							i = i + 1;
						}
						while (!(i == stop__1 + 1));
					}
				}
				Context.strm.next_in = SourcePointer;
				Context.strm.avail_in = (int)(Convert.ToUInt32(InSize));

				// Compress
				do
				{
					// Each pass rewinds the output pointer to offset 0 and resets the free space,
					// so DestBuffer is reused and every chunk starts at index 0. The loop repeats
					// only while avail_out ends at 0, that is, while the buffer was filled
					// completely.
					Context.strm.next_out = DestPointer;
					Context.strm.next_out.Offset = 0;
					Context.strm.avail_out = CompressedSize;
					RetVal = SBBzlib.__Global.BZ2_bzCompress(Context.strm, 0);
					// Status 1 is the only accepted result here; any other status throws.
					if (RetVal == 1)
					{
						// Bytes produced equal the capacity minus the space still free. For
						// example, capacity 1000 with avail_out 640 gives a 360-byte chunk.
						if (CompressedSize - Context.strm.avail_out > 0)
						{
							SBUtils.__Global.SetLength(ref OutBuffer, CompressedSize - Context.strm.avail_out);
							{
								var stop__2 = CompressedSize - Context.strm.avail_out - 1;
								i = 0;
								if (i <= stop__2)
								{
									do
									{
										OutBuffer[i] = DestBuffer.GetData(i);
										i = i + 1;
									}
									while (!(i == stop__2 + 1));
								}
							}
							// A false return from the callback stops compressing at once, even if
							// the buffer came back full.
							if (!OutputFunc(OutBuffer, 0, CompressedSize - Context.strm.avail_out, Param))
							{
								break;
							}

						}
					}
					else
					{
						throw new System.Exception(String.Format(SCompressionFailed, (RetVal).ToString()));
					}
				}
				while (!(Context.strm.avail_out != 0));
			}
			finally
			{
				{
					// Pointers are released before the buffers they wrap, and this also runs when
					// the compressor throws.
					object __o = SourcePointer;
					SBUtils.__Global.FreeAndNil(ref __o);
					SourcePointer = (SBBzip2Utils.TSBByteArrayPointer)__o;
				}
				{
					object __o = DestPointer;
					SBUtils.__Global.FreeAndNil(ref __o);
					DestPointer = (SBBzip2Utils.TSBByteArrayPointer)__o;
				}
				{
					object __o = SourceBuffer;
					SBUtils.__Global.FreeAndNil(ref __o);
					SourceBuffer = (SBBzip2Utils.TSBByteArray)__o;
				}
				{
					object __o = DestBuffer;
					SBUtils.__Global.FreeAndNil(ref __o);
					DestBuffer = (SBBzip2Utils.TSBByteArray)__o;
				}
			}
		}

		/// <summary>
		/// Handles input the same way Compress does, with an output buffer equal to the input size.
		/// Decompressed data can exceed that size, so one call may emit many chunks, one each time
		/// the buffer fills. Unlike Compress, the callback's return value does not stop the loop.
		/// </summary>
		public static void Decompress(ref TBzip2Context Context, byte[] InBuffer, int InStartIndex, uint InSize, SBBzip2.TSBBzip2OutputFunc OutputFunc, object Param)
		{
			SBBzip2Utils.TSBByteArray SourceBuffer = null;

			SBBzip2Utils.TSBByteArray DestBuffer = null;

			SBBzip2Utils.TSBByteArrayPointer SourcePointer = null;

			SBBzip2Utils.TSBByteArrayPointer DestPointer = null;

			int DecompressedSize = 0;

			int RetVal = 0;

			byte[] OutBuffer = null;
			try
			{
				SourceBuffer = new SBBzip2Utils.TSBByteArray((int)(Convert.ToUInt32(InSize)));
				DecompressedSize = (int)(Convert.ToUInt32(InSize));
				DestBuffer = new SBBzip2Utils.TSBByteArray(DecompressedSize);
				SourcePointer = new SBBzip2Utils.TSBByteArrayPointer(SourceBuffer, "source");
				DestPointer = new SBBzip2Utils.TSBByteArrayPointer(DestBuffer, "dest");
				int i = 0;
				{
					// As in Compress, InSize 0 wraps to -1 here and skips the copy.
					var stop__1 = (int)(Convert.ToUInt32(InSize - 1));
					i = 0;
					if (i <= stop__1)
					{
						do
						{
							SourceBuffer.SetData(InBuffer[i + InStartIndex], i);
							i = i + 1;
						}
						while (!(i == stop__1 + 1));
					}
				}
				Context.strm.next_in = SourcePointer;
				Context.strm.avail_in = (int)(Convert.ToUInt32(InSize));

				// Decompress
				do
				{
					Context.strm.next_out = DestPointer;
					Context.strm.next_out.Offset = 0;
					Context.strm.avail_out = DecompressedSize;
					RetVal = SBBzlib.__Global.BZ2_bzDecompress(Context.strm);
					// Statuses 0, 1 and 4 are accepted and their output is delivered; any other
					// status throws.
					if (RetVal == 1 || RetVal == 4 || RetVal == 0)
					{
						if (DecompressedSize - Context.strm.avail_out > 0)
						{
							SBUtils.__Global.SetLength(ref OutBuffer, DecompressedSize - Context.strm.avail_out);
							{
								var stop__2 = DecompressedSize - Context.strm.avail_out - 1;
								i = 0;
								if (i <= stop__2)
								{
									do
									{
										OutBuffer[i] = DestBuffer.GetData(i);
										i = i + 1;
									}
									while (!(i == stop__2 + 1));
								}
							}
							OutputFunc(OutBuffer, 0, DecompressedSize - Context.strm.avail_out, Param);
						}
					}
					else
					{
						throw new System.Exception(String.Format(SDecompressionFailed, (RetVal).ToString()));
					}
					// Status 4 ends the loop after its output was delivered, even when the buffer
					// came back full.
					if (RetVal == 4)
					{
						break;
					}
				}
				while (!(Context.strm.avail_out != 0));
			}
			finally
			{
				{
					object __o = SourcePointer;
					SBUtils.__Global.FreeAndNil(ref __o);
					SourcePointer = (SBBzip2Utils.TSBByteArrayPointer)__o;
				}
				{
					object __o = DestPointer;
					SBUtils.__Global.FreeAndNil(ref __o);
					DestPointer = (SBBzip2Utils.TSBByteArrayPointer)__o;
				}
				{
					object __o = SourceBuffer;
					SBUtils.__Global.FreeAndNil(ref __o);
					SourceBuffer = (SBBzip2Utils.TSBByteArray)__o;
				}
				{
					object __o = DestBuffer;
					SBUtils.__Global.FreeAndNil(ref __o);
					DestBuffer = (SBBzip2Utils.TSBByteArray)__o;
				}
			}
		}

		/// <summary>
		/// Flushes what the compressor still holds, using a fixed 64 KiB buffer and no new input,
		/// then ends and releases the stream. InitializeCompression must run again before further
		/// compression.
		/// </summary>
		public static void FinalizeCompression(ref TBzip2Context Context, SBBzip2.TSBBzip2OutputFunc OutputFunc, object Param)
		{
			SBBzip2Utils.TSBByteArray DestBuffer = null;

			SBBzip2Utils.TSBByteArrayPointer DestPointer = null;

			int RetVal = 0;

			int i = 0;

			byte[] OutBuffer = null;
			try
			{
				DestBuffer = new SBBzip2Utils.TSBByteArray(65536);
				DestPointer = new SBBzip2Utils.TSBByteArrayPointer(DestBuffer, "dest");
				Context.strm.next_in = null;
				Context.strm.avail_in = 0;
				do
				{
					Context.strm.next_out = DestPointer;
					Context.strm.next_out.Offset = 0;
					Context.strm.avail_out = 65536;

					// Compress
					RetVal = SBBzlib.__Global.BZ2_bzCompress(Context.strm, 2);
					// Statuses 3 and 4 are accepted. The loop runs again while the buffer comes
					// back full: 65536 produced bytes leave avail_out 0 and cause another pass,
					// while 1200 produced bytes leave 64336 free and end it.
					if (RetVal == 4 || RetVal == 3)
					{
						if (65536 - Context.strm.avail_out > 0)
						{
							SBUtils.__Global.SetLength(ref OutBuffer, 65536 - Context.strm.avail_out);
							{
								var stop__1 = 65536 - Context.strm.avail_out - 1;
								i = 0;
								if (i <= stop__1)
								{
									do
									{
										OutBuffer[i] = DestBuffer.GetData(i);
										i = i + 1;
									}
									while (!(i == stop__1 + 1));
								}
							}
							// A false callback result stops the flush early; the stream is still
							// ended and released below.
							if (!OutputFunc(OutBuffer, 0, 65536 - Context.strm.avail_out, Param))
							{
								break;
							}
						}
					}
					else
					{
						throw new System.Exception(String.Format(SCompressionFailed, (RetVal).ToString()));
					}
				}
				while (!(Context.strm.avail_out != 0));
				// Ending and releasing the stream happen inside the try, after the flush loop; the
				// finally block frees only the local buffer and pointer.
				SBBzlib.__Global.BZ2_bzCompressEnd(Context.strm);
				{
					object __o = Context.strm;
					SBUtils.__Global.FreeAndNil(ref __o);
					Context.strm = (SBBzip2Types.bz_stream)__o;
				}
			}
			finally
			{
				{
					object __o = DestPointer;
					SBUtils.__Global.FreeAndNil(ref __o);
					DestPointer = (SBBzip2Utils.TSBByteArrayPointer)__o;
				}
				{
					object __o = DestBuffer;
					SBUtils.__Global.FreeAndNil(ref __o);
					DestBuffer = (SBBzip2Utils.TSBByteArray)__o;
				}
			}
		}

		/// <summary>
		/// Ends the decompression stream and releases it from the context.
		/// </summary>
		public static void FinalizeDecompression(ref TBzip2Context Context, SBBzip2.TSBBzip2OutputFunc OutputFunc, object Param)
		{
			SBBzlib.__Global.BZ2_bzDecompressEnd(Context.strm);
			{
				object __o = Context.strm;
				SBUtils.__Global.FreeAndNil(ref __o);
				Context.strm = (SBBzip2Types.bz_stream)__o;
			}
		}
	}

	#endregion
}

namespace SBBCrypt
{
	#region Namespace SBBCrypt

	public partial class TElBCrypt
	{

        /// <summary>
        /// Checks the inputs and runs the Blowfish key setup with cost Rounds, the salt and the
        /// password. It then encrypts the six 32-bit words of the fixed text 64 times and returns
        /// the 24 result bytes. Rounds must be 4 to 31, the salt exactly 16 bytes and the password
        /// at least one byte; a null salt or password counts as length 0.
        /// </summary>
        protected static byte[] EncryptRaw(int Rounds, byte[] Password, byte[] Salt)
        {
            int i = 0;

            SBBlowfish.TSBBlowfishContext ctx = new SBBlowfish.TSBBlowfishContext();

            UInt32[] data = null;

            if (Rounds < 4 || Rounds > 31)
            {
                throw new EElBCryptException("Invalid rounds number");
            }

            if ((Salt != null ? ((Array)Salt).Length : 0) != 16)
            {
                throw new EElBCryptException("Invalid salt size");
            }

            if ((Password != null ? ((Array)Password).Length : 0) == 0)
            {
                throw new EElBCryptException("Invalid password length");
            }

            // Setup blowfish
            SBBlowfish.__Global.EksInitialize(ref ctx, Rounds, Salt, Password);

            // Build intial sequence string "OrpheanBeholderScryDoubt"
            SBUtils.__Global.SetLength(ref data, 6);
            data[0] = 0x4F727068u;
            data[1] = 0x65616E42u;
            data[2] = 0x65686F6Cu;
            data[3] = 0x64657253u;
            data[4] = 0x63727944u;
            data[5] = 0x6F756274u;

            // Cycle 64 times
            i = 0;
            {
                var stop__1 = 63;
                i = 0;
                if (i <= stop__1)
                {
                    do
                    {
                        // Each word pair is one 64-bit Blowfish block. The three blocks are
                        // encrypted separately with the same key state.
                        SBBlowfish.__Global.EncryptBlock(ref ctx, ref data[0], ref data[1]);
                        SBBlowfish.__Global.EncryptBlock(ref ctx, ref data[2], ref data[3]);
                        SBBlowfish.__Global.EncryptBlock(ref ctx, ref data[4], ref data[5]);
                        i = i + 1;
                    }
                    while (!(i == stop__1 + 1));
                }
            }
            byte[] Result = null;

            // Converting the result to bytes
            SBUtils.__Global.SetLength(ref Result, 24);
            i = 0;
            {
                var stop__2 = 23;
                i = 0;
                if (i <= stop__2)
                {
                    do
                    {
                        // Words are written big-endian: i >> 2 picks the word and (3 - (i & 3)) *
                        // 8 gives the shift. For example, i = 5 takes data[1] >> 16, its
                        // second-highest byte.
                        Result[i] = (byte)(data[(int)((uint)(i >> 2))] >> (int)((3 - ((uint)(i) & 3)) * 8));
                        i = i + 1;
                    }
                    while (!(i == stop__2 + 1));
                }
            }
            return Result;
        }

		/// <summary>
		/// Returns 16 random bytes, the salt size EncryptRaw requires.
		/// </summary>
		public static byte[] GenerateSalt()
		{
			byte[] Result = null;

			SBUtils.__Global.SetLength(ref Result, 16);
			SBRandom.__Global.SBRndGenerate(ref Result, 16);
			return Result;
		}

		/// <summary>
		/// Hashes with a newly generated salt and cost 10.
		/// </summary>
		public static string EncryptPassword(string Password)
		{
			var Result = EncryptPassword(Password, GenerateSalt(), 10);
			return Result;
		}

        /// <summary>
        /// Uses cost 10 with the caller's salt, which must be 16 bytes.
        /// </summary>
        public static string EncryptPassword(string Password, byte[] Salt)
		{
			var Result = EncryptPassword(Password, Salt, 10);
			return Result;
		}

		/// <summary>
		/// The password is UTF-8 encoded with a trailing NUL byte and hashed, and the last of the
		/// 24 output bytes is dropped before encoding. An empty password still yields one byte, the
		/// NUL, so it passes EncryptRaw's length check.
		/// </summary>
		public static string EncryptPassword(string Password, byte[] Salt, int Rounds)
		{
			byte[] RawPassword = null;

			string Source64 = null;


			try
			{
				RawPassword = SBStrUtils.__Global.StrToUTF8(Password + "\0");
				RawPassword = EncryptRaw(Rounds, RawPassword, Salt);
				// Keeps 23 of the 24 bytes; CheckPassword truncates the same way before comparing.
				SBUtils.__Global.SetLength(ref RawPassword, (RawPassword != null ? ((Array)RawPassword).Length : 0) - 1);

				Source64 = SBStrUtils.__Global.IntToStr(Rounds);
				// The cost is padded to two digits so the layout stays fixed: 5 becomes "05",
				// while 10 stays "10".
				if ((Source64 != null ? Source64.Length : 0) < 2)
				{
					Source64 = "0" + Source64;
				}

				// With a two-digit cost, the prefix "$2a$NN$" is 7 characters, which matches the
				// exact length CheckPassword requires for the a form.
				return "$2a$" + Source64 + "$" + Base64Encode(Salt) + Base64Encode(RawPassword);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref RawPassword);
				SBUtils.__Global.ReleaseString(ref Source64);
			}
		}

        /// <summary>
        /// Parses a stored hash, recomputes it for Password with the same cost and salt, and
        /// compares the encoded results. Both "$2$" and "$2a$" are read, and only the a form
        /// appends a NUL to the password, matching EncryptPassword. Structural errors throw
        /// EElBCryptException instead of returning false.
        /// </summary>
        public static bool CheckPassword(string Password, string EncryptedPassword)
        {
            int Rounds = 0;

            int Code = 0;

            byte[] Salt = null;

            byte[] RawPassword = null;

            string WorkString = null;

            string Source64 = null;

            string CoreString = null;

            bool UseNulTerminator = false;

            bool Result = false;

            try
            {
                // Format of encrypted password: $2a$CostFactor$SaltRawEncryptedPassword
                // Where:
                // CostFactor is two-digit decimal number
                // Salt is 22 characters Base64-encoded data
                // RawEncryptedPassword is 31 characters of encrypted password converted to Base64

                // Check minimum length of encrypted password
                if ((EncryptedPassword != null ? EncryptedPassword.Length : 0) < 27)
                {
                    throw new EElBCryptException("Invalid encrypted password");
                }

                // Check the prefix
                if (EncryptedPassword[0] != '$' || EncryptedPassword[1] != '2')
                {
                    throw new EElBCryptException("Invalid encrypted password");
                }

                // Code becomes the index of the first cost digit: 3 after "$2$", or 4 after
                // "$2a$".
                Code = 0;
                if (EncryptedPassword[2] == '$')
                {
                    Code = 3;
                    UseNulTerminator = false;
                }
                else
                {
                    if (EncryptedPassword[2] == 'a')
                    {
                        if (EncryptedPassword[3] != '$')
                        {
                            throw new EElBCryptException("Invalid encrypted password");
                        }
                        else
                        {
                            Code = 4;
                        }
                        UseNulTerminator = true;
                    }
                    else
                    {
                        throw new EElBCryptException("Invalid encrypted password");
                    }
                }

                // The cost digits sit at Code and Code+1, so Code+2 must hold the separator. The
                // 27-character minimum already ensures these indices exist.
                if (EncryptedPassword[(int)(Code + 2)] != '$')
                {
                    throw new EElBCryptException("Invalid encrypted password");
                }

                // Extract cost factor
                WorkString = new string(EncryptedPassword[Code], 1) + new string(EncryptedPassword[(int)(Code + 1)], 1);
                // A cost outside 4 to 31 is rejected later by EncryptRaw.
                Rounds = SBStrUtils.__Global.StrToInt(WorkString);
                // The exact length is Code + 56. For the a form that is the 7-character "$2a$NN$"
                // prefix plus 22 salt and 31 hash characters, 60 in all; the "$2$" form gives 59.
                if ((EncryptedPassword != null ? EncryptedPassword.Length : 0) != Code + 55 + 1)
                {
                    throw new EElBCryptException("Invalid encrypted password");
                }

                // Decoding salt
                WorkString = EncryptedPassword.Substring((int)(Code + 3), 22);
                // The 22 characters from Code+3 are decoded as the salt, which EncryptRaw requires
                // to be 16 bytes. The hash text starts 22 characters later, at Code+25.
                Salt = Base64Decode(WorkString);

                // Extract source string
                Source64 = EncryptedPassword.Substring((int)(Code + 25), 31);

                // Converting password to UTF-8 bytes
                if (UseNulTerminator)
                {
                    RawPassword = SBStrUtils.__Global.StrToUTF8(Password + "\0");
                }
                else
                {
                    RawPassword = SBStrUtils.__Global.StrToUTF8(Password);
                }
                // The result is truncated to 23 bytes, as EncryptPassword does, so its encoding
                // can be compared with the 31 stored characters.
                RawPassword = EncryptRaw(Rounds, RawPassword, Salt);
                SBUtils.__Global.SetLength(ref RawPassword, (RawPassword != null ? ((Array)RawPassword).Length : 0) - 1);
                CoreString = Base64Encode(RawPassword);
                Result = SBStrUtils.__Global.StringEquals(CoreString, Source64);

                return Result;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Salt);
                SBUtils.__Global.ReleaseArray(ref RawPassword);
                SBUtils.__Global.ReleaseString(ref WorkString);
                SBUtils.__Global.ReleaseString(ref Source64);
                SBUtils.__Global.ReleaseString(ref CoreString);
            }
        }
	}

	#endregion

	#region Namespace of exceptions from SBBCrypt class

	#region Exceptions

	/// <summary>
	/// Error type thrown by the bcrypt routines for a bad cost, salt, password or hash string. Each
	/// constructor only forwards to ESecureBlackboxError.
	/// </summary>
	public class EElBCryptException : SBUtils.ESecureBlackboxError
	{

		public EElBCryptException(string Message) : base(Message)
		{
		}

		public EElBCryptException(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EElBCryptException(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}

	#endregion

	#endregion
}
