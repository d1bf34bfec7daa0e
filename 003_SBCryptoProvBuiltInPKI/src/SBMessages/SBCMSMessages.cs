using System;
using System.IO;
using System.Collections.Generic;
using SBConstants;
using SBTypes;
using SBUtils;
using SBX509;
using SBPKCS7;
using SBZlib;
using SBTSPClient;
using SBHashFunction;
using SBCryptoProv;

namespace SBMessages
{
	/// <summary>
	///   Provides a means to compress content.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElMessageCompressor : TElMessageProcessor
	{
		private bool FUseUndefSize;

		private byte[] FContentToCompress;

		private byte[] FCompressedContent;

		private byte[] FContentType;

		private int FCompressionLevel;

		private int FFragmentSize;

		/// <summary>
		///   Performs an operation.
		/// </summary>
		protected void CompressContent(byte[] InBuffer, int CompressionLevel)
		{
			TZlibContext Ctx = default(TZlibContext);
			uint TotalOut;
			uint Remaining;

			int Len = InBuffer == null ? 0 : InBuffer.Length;

			// Reuses the previous result when the input equals the cached copy of the last input.
			// Only a non-empty earlier result counts as a cache hit. The level argument is not
			// part of the comparison.
			if ((FCompressedContent != null) && (FCompressedContent.Length > 0) && (Len == (FContentToCompress == null ? 0 : FContentToCompress.Length)) && SBUtils.__Global.CompareMem(InBuffer, 0, FContentToCompress, 0, Len))
				return;

			// Keeps a private copy of the input so the next call can compare against it even if
			// the caller changes its buffer.
			SBUtils.__Global.SetLength(ref FContentToCompress, Len);
			SBUtils.__Global.Move(InBuffer, 0, FContentToCompress, 0, Len);

			// Leaves room above the input size, because compressed output can be larger than
			// incompressible input. For example, 1000 input bytes give a 1328-byte buffer.
			SBUtils.__Global.SetLength(ref FCompressedContent, Len + (Len / 5) + 128);
			TotalOut = (uint)(FCompressedContent == null ? 0 : FCompressedContent.Length);

			SBZlib.__Global.InitializeCompressionEx(ref Ctx, CompressionLevel, -13);
			SBZlib.__Global.CompressEx(ref Ctx, InBuffer, (uint)Len, ref FCompressedContent, ref TotalOut);

			byte[] TmpBuf = null;
			SBUtils.__Global.SetLength(ref TmpBuf, (FCompressedContent == null ? 0 : FCompressedContent.Length) - (int)TotalOut);
			Remaining = (uint)(TmpBuf == null ? 0 : TmpBuf.Length);

			SBZlib.__Global.FinalizeCompressionEx(ref Ctx, ref TmpBuf, ref Remaining);
			// Appends the final bytes after the data CompressEx wrote. With capacity 1328,
			// TotalOut 400 and 10 final bytes, they land at offsets 400..409.
			SBUtils.__Global.Move(TmpBuf, 0, FCompressedContent, (int)TotalOut, (int)Remaining);

			// Trims the buffer to the exact compressed length, 410 in the example above.
			SBUtils.__Global.SetLength(ref FCompressedContent, (int)(TotalOut + Remaining));

			SBUtils.__Global.ReleaseArray(ref TmpBuf);
		}

		/// <summary>
		///   Performs an operation.
		/// </summary>
		protected Stream CreateCompressingStream(Stream Source)
		{
			// The stream path compresses on the fly and never fills the buffer cache used by
			// CompressContent.
			Stream result = new TElZlibCompressingStream(Source, FCompressionLevel, 0);
			((TElZlibCompressingStream)result).OnProgress += OnCompressingStreamProgress;
			return result;
		}

		/// <summary>
		///   Performs an operation.
		/// </summary>
		protected void OnCompressingStreamProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
			// Defaults to continue, so a missing handler never cancels the operation.
			Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
		}
		/// <summary>
		///   Contains the value of the ContentType property.
		/// </summary>
		protected void SetContentType(byte[] V)
		{
			FContentType = SBUtils.__Global.CloneBuffer(V);
		}

		/// <summary>
		///   Used internally to create an instance of the <see cref="SBMessages.TElMessageCompressor" /> class.
		/// </summary>
		public TElMessageCompressor(Component AOwner)
		{
			// Defaults are compression level 6, 65536-byte fragments, an empty content type and
			// undefined-length encoding.
			FCompressionLevel = 6;
			FFragmentSize = 65536;
			FContentType = SBUtils.__Global.EmptyBuffer();
			FUseUndefSize = true;
			SBUtils.__Global.SetLength(ref FContentToCompress, 0);
			SBUtils.__Global.SetLength(ref FCompressedContent, 0);
		}

		/// <summary>
		///   Creates an instance of the <see cref="SBMessages.TElMessageCompressor" /> class.
		/// </summary>
		public TElMessageCompressor() : this(null)
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		///   Compresses the input buffer.
		/// </summary>
		/// <param name="InBuffer">
		///   Contains the data to compress.
		/// </param>
		/// <param name="OutBuffer">
		///   Contains the resulting message.
		/// </param>
		public int Compress(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.GetVersion() != 0) || (SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName()))
				__Global.TickCounter();

			TElPKCS7Message Msg = new TElPKCS7Message();
			Msg.ContentType = TSBPKCS7ContentType.ctCompressedData;
			try
			{
				Msg.CompressedData.ContentType = SBUtils.__Global.CloneBuffer(FContentType);
				Msg.CompressedData.FragmentSize = FFragmentSize;
				Msg.UseUndefSize = FUseUndefSize;
				CompressContent(InBuffer, FCompressionLevel);
				Msg.CompressedData.DataSource.Init(FCompressedContent);

				if (!Msg.SaveToBuffer(ref OutBuffer, ref OutSize))
					return 8196;

				return 0;
			}
			finally
			{
				// Msg is freed on every path, including a failed save.
				object Tmp = Msg;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Msg = (TElPKCS7Message)Tmp;
			}
		}

		/// <summary>
		///   Compresses part of the input buffer.
		/// </summary>
		/// <param name="InBuffer">
		///   Contains the data to compress.
		/// </param>
		/// <param name="InStartIndex">
		///   Index of the first octet to include into processing.
		/// </param>
		/// <param name="InSize">
		///   Number of octets to process (including the first one).
		/// </param>
		/// <param name="OutBuffer">
		///   Contains the resulting message.
		/// </param>
		/// <param name="OutStartIndex">
		///   Index of the output buffer where the resulting message should be placed.
		/// </param>
		/// <param name="OutSize">
		///   Assigned the actual size of the resulting message.
		/// </param>
		public int Compress(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			byte[] Inp = null;
			byte[] Outp = null;
			// A slice is copied only when the call covers part of the buffer. Otherwise the whole
			// buffer is cloned.
			if ((InStartIndex > 0) || (InSize != (InBuffer == null ? 0 : InBuffer.Length)))
			{
				SBUtils.__Global.SetLength(ref Inp, InSize);
				SBUtils.__Global.Move(InBuffer, InStartIndex, Inp, 0, InSize);
			}
			else
				Inp = SBUtils.__Global.CloneArray(InBuffer);

			int result;
			try
			{
				// Outp starts at the caller's OutSize, so the inner overload applies the same
				// capacity. OutBuffer must hold OutStartIndex + OutSize bytes.
				SBUtils.__Global.SetLength(ref Outp, OutSize);
				result = Compress(Inp, ref Outp, ref OutSize);
				// Nothing is copied on failure or when the result is empty.
				if ((result == 0) && (OutSize > 0))
					SBUtils.__Global.Move(Outp, 0, OutBuffer, OutStartIndex, OutSize);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Inp, ref Outp);
			}
			return result;
		}

		/// <summary>
		///   Compresses the input stream.
		/// </summary>
		/// <param name="InStream">
		///   Stream to read the message from.
		/// </param>
		/// <param name="OutStream">
		///   Stream to write the resulting message to.
		/// </param>
		/// <param name="InCount">
		///   Number of octets to process.
		/// </param>
		public int Compress(Stream InStream, Stream OutStream, long InCount = 0)
		{
			TElPKCS7Message Msg;
			Stream CompSrc;
			object Tmp;

			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.GetVersion() != 0) || (SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName()))
				__Global.TickCounter();

			Msg = new TElPKCS7Message();
			Msg.ContentType = TSBPKCS7ContentType.ctCompressedData;

			// The compressing stream is freed after Msg in the finally block, because Msg reads
			// from it during SaveToStream.
			CompSrc = CreateCompressingStream(InStream);
			try
			{
				Msg.CompressedData.ContentType = SBUtils.__Global.CloneBuffer(FContentType);
				Msg.CompressedData.FragmentSize = FFragmentSize;
				Msg.UseUndefSize = FUseUndefSize;

				Msg.CompressedData.DataSource.Init(CompSrc, true);

				Msg.SaveToStream(OutStream);
			}
			finally
			{
				Tmp = Msg;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Msg = (TElPKCS7Message)Tmp;
				Tmp = CompSrc;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				CompSrc = (Stream)Tmp;
			}

			return 0;
		}
		/// <summary>
		///   Specifies the content type of the message.
		/// </summary>
		public byte[] ContentType
		{
			get
			{
				return FContentType;
			}
			set
			{
				SetContentType(value);
			}
		}

		/// <summary>
		///   Specifies the compression level to use.
		/// </summary>
		public int CompressionLevel
		{
			get
			{
				return FCompressionLevel;
			}
			set
			{
				FCompressionLevel = value;
			}
		}

		/// <summary>
		///   Contains the maximum size of the content octets.
		/// </summary>
		/// <remarks>Default size is 65536.</remarks>
		public int FragmentSize
		{
			get
			{
				return FFragmentSize;
			}
			set
			{
				FFragmentSize = value;
			}
		}

		/// <summary>
		///   Controls whether to use the "unknown" size on output, i.e. whether to use undefined length encoding.
		/// </summary>
		/// <remarks>Undefined length encoding is enabled by default.</remarks>
		public bool UseUndefSize
		{
			get
			{
				return FUseUndefSize;
			}
			set
			{
				FUseUndefSize = value;
			}
		}
	}

	/// <summary>
	///   Provides a means to decompress compressed messages.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElMessageDecompressor : TElMessageProcessor
	{
		private byte[] FZLibSpool;

		private byte[] FContentType;

		/// <summary>
		///   Performs an operation.
		/// </summary>
		private bool ZLibOutput(byte[] Buffer, int Size, object Param)
		{
			// This is the decompression callback. Each output chunk is appended to the spool.
			// Returning true lets decompression continue.
			int i = FZLibSpool == null ? 0 : FZLibSpool.Length;
			SBUtils.__Global.SetLength(ref FZLibSpool, i + Size);
			SBUtils.__Global.Move(Buffer, 0, FZLibSpool, i, Size);
			return true;
		}

		/// <summary>
		///   Performs an operation.
		/// </summary>
		protected bool DecompressContent(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			TZlibContext Ctx = default(TZlibContext);
			bool result;
			// The spool is cleared before and after each use, so no earlier or partial output
			// leaks into a later call.
			SBUtils.__Global.SetLength(ref FZLibSpool, 0);
			SBZlib.__Global.InitializeDecompressionEx(ref Ctx, true);
			SBZlib.__Global.DecompressEx(ref Ctx, InBuffer, (uint)(InBuffer == null ? 0 : InBuffer.Length), ZLibOutput, null);
			SBZlib.__Global.FinalizeDecompressionEx(ref Ctx);
			// When the caller's capacity is too small, OutSize gets the required length and
			// nothing is copied. The caller can retry with that size.
			if (OutSize < (FZLibSpool == null ? 0 : FZLibSpool.Length))
			{
				OutSize = (FZLibSpool == null ? 0 : FZLibSpool.Length);
				result = false;
			}
			else
			{
				OutSize = (FZLibSpool == null ? 0 : FZLibSpool.Length);
				SBUtils.__Global.Move(FZLibSpool, 0, OutBuffer, 0, OutSize);
				result = true;
			}

			SBUtils.__Global.SetLength(ref FZLibSpool, 0);
			return result;
		}

		/// <summary>
		///   Performs an operation.
		/// </summary>
		protected Stream CreateDecompressingStream(TElPKCS7CompressedData Source)
		{
			Stream result = new TElZlibDecompressingStream(Source);
			((TElZlibDecompressingStream)result).OnProgress += OnDecompressingStreamProgress;
			return result;
		}

		/// <summary>
		///   Performs an operation.
		/// </summary>
		protected void OnDecompressingStreamProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
			Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
		}

		/// <summary>
		///   Used internally to create an instance of the <see cref="SBMessages.TElMessageDecompressor" /> class.
		/// </summary>
		public TElMessageDecompressor(Component AOwner)
		{
			FDisposed = false;
		}

		/// <summary>
		///   Creates an instance of the <see cref="SBMessages.TElMessageDecompressor" /> class.
		/// </summary>
		public TElMessageDecompressor() : this(null)
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		///   Decompresses the input buffer.
		/// </summary>
		/// <param name="InBuffer">
		///   Contains the message to decompress.
		/// </param>
		/// <param name="OutBuffer">
		///   Contains the resulting data.
		/// </param>
		public int Decompress(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			// OutBuffer is passed on by value, so it must already be allocated with at least
			// OutSize bytes. It is filled in place and never replaced.
			return Decompress(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length, OutBuffer, 0, ref OutSize);
		}

		/// <summary>
		///   Decompresses part of the input buffer.
		/// </summary>
		/// <param name="InBuffer">
		///   Contains the message to decompress.
		/// </param>
		/// <param name="InStartIndex">
		///   Indicates the index of the first octet to process.
		/// </param>
		/// <param name="InSize">
		///   Indicates the number of octets to process (including the first one).
		/// </param>
		/// <param name="OutBuffer">
		///   Contains the resulting data.
		/// </param>
		/// <param name="OutStartIndex">
		///   Indicates the index in the output buffer where the resulting data should be placed.
		/// </param>
		/// <param name="OutSize">
		///   Assigned the initial size of the output buffer and the actual size of the resulting data.
		/// </param>
		public int Decompress(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			byte[] Buf = null;
			int Result = 0;
			object Tmp;
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.GetVersion() != 0) || (SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName()))
				__Global.TickCounter();

			TElPKCS7Message Msg = new TElPKCS7Message();
			try
			{
				SBUtils.__Global.SetLength(ref Buf, InSize);
				SBUtils.__Global.Move(InBuffer, InStartIndex, Buf, 0, InSize);

				Result = Msg.LoadFromBuffer(Buf);
				if (Result != 0)
				{
					Tmp = Msg;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Msg = (TElPKCS7Message)Tmp;
					return 8198;
				}

				if (Msg.ContentType != TSBPKCS7ContentType.ctCompressedData)
				{
					Result = 8222;
					Tmp = Msg;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Msg = (TElPKCS7Message)Tmp;
					return Result;
				}

				// The content type is recorded before decompressing, so it is available even when
				// the output buffer turns out too small.
				FContentType = SBUtils.__Global.CloneBuffer(Msg.CompressedData.ContentType);

				// Buf is sized to the caller's capacity, and DecompressContent checks the
				// decompressed length against it.
				SBUtils.__Global.SetLength(ref Buf, OutSize);
				if (!DecompressContent(Msg.CompressedData.CompressedContent, ref Buf, ref OutSize))
					Result = 8196;
				else
				{
					// OutBuffer must hold OutStartIndex + OutSize bytes.
					SBUtils.__Global.Move(Buf, 0, OutBuffer, OutStartIndex, OutSize);
					Result = 0;
				}
			}
			finally
			{
				Tmp = Msg;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Msg = (TElPKCS7Message)Tmp;
				SBUtils.__Global.ReleaseArray(ref Buf);
			}

			return Result;
		}

		/// <summary>
		///   Decompresses the input stream.
		/// </summary>
		/// <param name="InStream">
		///   Contains the compressed message.
		/// </param>
		/// <param name="OutStream">
		///   Stream to store the decompressed data into.
		/// </param>
		public int Decompress(Stream InStream, Stream OutStream, long InCount = 0)
		{
			TElPKCS7Message Msg;
			byte[] Buf = null;
			int i = 0;
			Stream DecompStm = null;
			object Tmp;
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.GetVersion() != 0) || (SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName()))
				__Global.TickCounter();

			Msg = new TElPKCS7Message();
			int Result;
			try
			{
				Result = Msg.LoadFromStream(InStream, (int)InCount);
				if (Result != 0)
				{
					return 8198;
				}

				if (Msg.ContentType != TSBPKCS7ContentType.ctCompressedData)
				{
					Result = 8222;
					return Result;
				}

				// The content type is recorded before any content is read, so it is set even if
				// streaming fails partway.
				FContentType = SBUtils.__Global.CloneBuffer(Msg.CompressedData.ContentType);

				try
				{
					DecompStm = CreateDecompressingStream(Msg.CompressedData);
					// Copies in 32768-byte chunks until Read returns 0.
					SBUtils.__Global.SetLength(ref Buf, 32768);

					do
					{
						i = DecompStm.Read(Buf, 0, 32768);
						if (i > 0)
							OutStream.Write(Buf, 0, i);
					}
					while (!(i == 0));
				}
				finally
				{
					Tmp = DecompStm;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					DecompStm = (Stream)Tmp;
					SBUtils.__Global.ReleaseArray(ref Buf);
				}
			}
			finally
			{
				Tmp = Msg;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Msg = (TElPKCS7Message)Tmp;
			}

			return 0;
		}
		/// <summary>
		///   Contains the content type octets of the decompressed message.
		/// </summary>
		public byte[] ContentType
		{
			get
			{
				return FContentType;
			}
		}
	}

	/// <summary>
	///   Provides a means to timestamp data.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElMessageTimestamper : TElMessageProcessor
	{
		private bool FIncludeContent;
		private bool FProtectMetadata;
		private string FDataURI;
		private string FFileName;
		private string FMediaType;

		private bool FUseUndefSize;
		private TSBDisposableObjectList FTSPClientList;

		/// <summary>
		///   Contains the value of the TSPClients property.
		/// </summary>
		protected TElCustomTSPClient GetTSPClients(int Index)
		{
			TElCustomTSPClient result;
			// An out-of-range index yields null instead of throwing, so this[0] is null while the
			// list is empty.
			result = (Index >= 0 && Index < FTSPClientList.Count) ? (FTSPClientList[Index] as TElCustomTSPClient) : null;

			return result;
		}

		/// <summary>
		///   Contains the value of the TSPClientsCount property.
		/// </summary>
		protected int GetTSPClientsCount()
		{
			int result;
			result = FTSPClientList.Count;

			return result;
		}

		/// <summary>
		///   Contains the value of the TSPClient property.
		/// </summary>
		protected TElCustomTSPClient GetTSPClient()
		{
			TElCustomTSPClient result;
			result = this[0];

			return result;
		}

		/// <summary>
		///   Contains the value of the TSPClient property.
		/// </summary>
		protected void SetTSPClient(TElCustomTSPClient Client)
		{
			// Replaces the first client, or adds one when the list is empty. Any further clients
			// stay in place.
			if (FTSPClientList.Count > 0)
				FTSPClientList[0] = Client;
			else
				AddTSPClient(Client);
		}

		/// <summary>
		///   Performs an operation.
		/// </summary>
		protected int CalculateEstimatedSize(int InputSize)
		{
			int result;
			// This is a fixed estimate: 2048 bytes plus 4096 per client on top of the input. For
			// example, 10000 bytes with 2 clients gives 20240.
			result = InputSize + 2048 + 4096 * TSPClientsCount;

			return result;
		}
		/// <summary>
		///   Used internally to create an instance of the <see cref="SBMessages.TElMessageTimestamper" /> class.
		/// </summary>
		public TElMessageTimestamper(Component AOwner)
		{
			FUseUndefSize = true;
			FIncludeContent = true;
			FProtectMetadata = false;
			FDataURI = SBStrUtils.__Global.EmptyString;
			FFileName = SBStrUtils.__Global.EmptyString;
			FMediaType = SBStrUtils.__Global.EmptyString;
			FTSPClientList = new TSBDisposableObjectList();
		}

		/// <summary>
		///   Creates an instance of the <see cref="SBMessages.TElMessageTimestamper" /> class.
		/// </summary>
		public TElMessageTimestamper() : this(null)
		{
		}

		public override void Destroy()
		{
			object Tmp = FTSPClientList;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FTSPClientList = (TSBDisposableObjectList)Tmp;
			base.Destroy();
		}

		/// <summary>
		///   Timestamps the input buffer.
		/// </summary>
		/// <param name="InBuffer">
		///   Contains the data to timestamp.
		/// </param>
		/// <param name="OutBuffer">
		///   Contains the resulting message.
		/// </param>
		/// <param name="OutSize">
		///   Contains the size of the output buffer.
		/// </param>
		public int Timestamp(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			int RequiredOutSize = CalculateEstimatedSize(InBuffer == null ? 0 : InBuffer.Length);
			// The estimate is checked before any server is contacted. A short buffer gets back the
			// estimate, not the exact size.
			if (OutSize < RequiredOutSize)
			{
				OutSize = RequiredOutSize;
				return 8196;
			}

			int result;
			object Tmp;
			MemoryStream msgs = new MemoryStream();
			MemoryStream os = new MemoryStream();
			try
			{
				msgs.Write(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length);
				msgs.Position = 0;
				result = Timestamp(msgs, os);
				if (result == 0)
				{
					// The real message can still exceed the buffer. OutSize then reports its
					// actual length.
					if (OutSize >= os.Length)
					{
						OutSize = (int)os.Length;
						os.Position = 0;
						// Writes from index 0 of OutBuffer.
						os.Read(OutBuffer, 0, OutSize);
					}
					else
					{
						OutSize = (int)os.Length;
						result = 8196;
					}
				}
			}
			finally
			{
				Tmp = msgs;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				msgs = (MemoryStream)Tmp;
				Tmp = os;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				os = (MemoryStream)Tmp;
			}
			return result;
		}

		/// <summary>
		///   Timestamps the input buffer.
		/// </summary>
		/// <param name="InBuffer">
		///   Contains the data to timestamp.
		/// </param>
		/// <param name="InStartIndex">
		///   Indicates the index of the first octet to process in the input buffer.
		/// </param>
		/// <param name="InSize">
		///   Indicates the number of octets to process (including the first one).
		/// </param>
		/// <param name="OutBuffer">
		///   Contains the resulting message.
		/// </param>
		/// <param name="OutStartIndex">
		///   Indicates the output buffer index where the output message should be placed.
		/// </param>
		/// <param name="OutSize">
		///   Contains the size of the output buffer.
		/// </param>
		public int Timestamp(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			byte[] Inp = null;
			byte[] Outp = null;
			if ((InStartIndex > 0) || (InSize != (InBuffer == null ? 0 : InBuffer.Length)))
			{
				SBUtils.__Global.SetLength(ref Inp, InSize);
				SBUtils.__Global.Move(InBuffer, InStartIndex, Inp, 0, InSize);
			}
			else
				Inp = SBUtils.__Global.CloneArray(InBuffer);

			int result;
			try
			{
				SBUtils.__Global.SetLength(ref Outp, OutSize);
				result = Timestamp(Inp, ref Outp, ref OutSize);
				if ((result == 0) && (OutSize > 0))
					SBUtils.__Global.Move(Outp, 0, OutBuffer, OutStartIndex, OutSize);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Inp, ref Outp);
			}
			return result;
		}

		/// <summary>
		///   Timestamps the input stream.
		/// </summary>
		/// <param name="InStream">
		///   Stream to read the cleartext data from.
		/// </param>
		/// <param name="OutStream">
		///   Stream to write the resulting message to.
		/// </param>
		public int Timestamp(Stream InStream, Stream OutStream, long InCount = 0)
		{
			TElPKCS7Message Msg;
			int ReadN;
			int i;
			long TotalBytesIn = 0;
			long TotalBytesCommon;
			TElHashFunction CurHash;
			byte[] Buf = null;
			byte[] HV = null;
			object Tmp;
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.GetVersion() != 0) || (SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName()))
				__Global.TickCounter();

			// The content must be identifiable in at least one way: embedded content, DataURI or
			// FileName.
			if ((!FIncludeContent) && (string.IsNullOrEmpty(FDataURI)) && (string.IsNullOrEmpty(FFileName)))
				return 8228;
			// At least one client is required, because this[0] is used unchecked below.
			if (TSPClientsCount < 1)
				return 8217;
			int LSBuf;
			int LenBuf;
			byte[] MetadataBuf;
			Msg = new TElPKCS7Message();
			Msg.ContentType = TSBPKCS7ContentType.ctTimestampedData;
			try
			{
				Msg.TimestampedData.DataURI = SBUtils.__Global.BytesOfString(FDataURI);
				Msg.TimestampedData.FileName = SBStrUtils.__Global.StrToUTF8(FFileName);
				Msg.TimestampedData.MediaType = SBUtils.__Global.BytesOfString(FMediaType);
				Msg.TimestampedData.HashProtected = FProtectMetadata;
				// DataURI alone does not mark metadata as available. Only protection, FileName or
				// MediaType do.
				Msg.TimestampedData.MetaDataAvailable = FProtectMetadata || ((FFileName != null) && (FFileName.Length > 0)) || ((FMediaType != null) && (FMediaType.Length > 0));

				Msg.UseUndefSize = FUseUndefSize;

				try
				{
					CurHash = new TElHashFunction(this[0].HashAlgorithm, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
				}
				catch (EElHashFunctionUnsupportedError)
				{
					return 8212;
				}
				try
				{
					// Protected metadata is hashed ahead of the content, so the first timestamp
					// covers both.
					if (Msg.TimestampedData.MetaDataAvailable && FProtectMetadata)
					{
						Buf = Msg.TimestampedData.WriteMetadata();
						CurHash.Update(Buf, 0, Buf == null ? 0 : Buf.Length);
					}

					// Hashing starts at the stream's current position, not at 0. InCount 0 means
					// the rest of the stream from there.
					TotalBytesIn = InStream.Position;

					TotalBytesCommon = InStream.Position;
					if (InCount == 0)
						InCount = InStream.Length - TotalBytesIn;

					SBUtils.__Global.SetLength(ref Buf, 32768);
					while (TotalBytesCommon < (TotalBytesIn + InCount))
					{
						ReadN = InStream.Read(Buf, 0, (int)Math.Min(Buf == null ? 0 : Buf.Length, TotalBytesIn + InCount - TotalBytesCommon));
						if (ReadN > 0)
						{
							CurHash.Update(Buf, 0, ReadN);
							TotalBytesCommon = TotalBytesCommon + ReadN;
							// Progress is reported against the whole stream length, not InCount. A
							// false result aborts with an error.
							if (!DoProgress(InStream.Length, TotalBytesCommon))
								RaiseCancelledByUserError();
						}
						else
							break;
					}

					HV = CurHash.Finish();
				}
				finally
				{
					Tmp = CurHash;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					CurHash = (TElHashFunction)Tmp;
					SBUtils.__Global.ReleaseArray(ref Buf);
				}

				InStream.Position = TotalBytesIn;

				// The first client timestamps the content hash, computed with its own hash
				// algorithm. An empty token counts as a failure.
				i = this[0].Timestamp(HV, out LSBuf, out LenBuf, out MetadataBuf);
				if ((i != 0) || ((MetadataBuf == null ? 0 : MetadataBuf.Length) == 0))
					return 8229;

				Msg.TimestampedData.AddTimestamp();
				Msg.TimestampedData[0].EncodedTimestamp = SBUtils.__Global.CloneBuffer(MetadataBuf);

				// Each further client timestamps the hash of the previous timestamp as written by
				// WriteTimestampAndCRL, forming a chain in the order clients were added. The first
				// failure aborts the whole message.
				for (int stop = TSPClientsCount - 1, index = 1; index <= stop; index++)
				{
					try
					{
						// Each client in the chain may use a different hash algorithm.
						CurHash = new TElHashFunction(this[index].HashAlgorithm, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
					}
					catch (EElHashFunctionUnsupportedError)
					{
						return 8212;
					}
					try
					{
						Buf = Msg.TimestampedData.WriteTimestampAndCRL(Msg.TimestampedData[index - 1]);
						CurHash.Update(Buf, 0, Buf == null ? 0 : Buf.Length);

						HV = CurHash.Finish();
					}
					finally
					{
						Tmp = CurHash;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						CurHash = (TElHashFunction)Tmp;
						SBUtils.__Global.ReleaseArray(ref Buf);
					}

					i = this[index].Timestamp(HV, out LSBuf, out LenBuf, out MetadataBuf);
					if ((i != 0) || ((MetadataBuf == null ? 0 : MetadataBuf.Length) == 0))
						return 8229;

					Msg.TimestampedData.AddTimestamp();
					Msg.TimestampedData[index].EncodedTimestamp = SBUtils.__Global.CloneBuffer(MetadataBuf);
				}

				// Without content, the message carries only the identifiers and the timestamps.
				if (FIncludeContent)
					Msg.TimestampedData.DataSource.Init(InStream, TotalBytesIn, InCount);

				Msg.SaveToStream(OutStream);
			}
			finally
			{
				Tmp = Msg;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Msg = (TElPKCS7Message)Tmp;
			}
			return 0;
		}

		/// <summary>
		///   Adds a TSP client.
		/// </summary>
		/// <remarks>
		///   To change the timestamp server, a user can call the RemoveTSPClient method to remove the old server, then call the AddTSPClient method to add a new one.
		///   An application can specify several servers. The timestamping process is performed consecutively with all servers in the same order as they are added.
		/// </remarks>
		public int AddTSPClient(TElCustomTSPClient Client)
		{
			// Returns the position of the client, which is its place in the timestamp chain.
			int result = FTSPClientList.Add(Client);
			return result;
		}

		/// <summary>
		///   Removes a TSP client.
		/// </summary>
		/// <remarks>
		///   <para>
		///     To change the timestamp server, a user can call the RemoveTSPClient method to remove the old server, then call the AddTSPClient method to add a new one.
		///   </para>
		/// </remarks>
		public void RemoveTSPClient(int Index)
		{
			// Out-of-range indexes are ignored.
			if ((Index >= 0) && (Index < FTSPClientList.Count))
				FTSPClientList.RemoveAt(Index);
		}

		/// <summary>
		///   Removes a TSP client.
		/// </summary>
		/// <remarks>
		///   <para>
		///     To change the timestamp server, a user can call the RemoveTSPClient method to remove the old server, then call the AddTSPClient method to add a new one.
		///   </para>
		/// </remarks>
		public void RemoveTSPClient(TElCustomTSPClient Client)
		{
			FTSPClientList.Remove(Client);
		}

		/// <summary>
		///   Returns the TSP client with the given index.
		/// </summary>
		/// <param name="Index">
		///   The index of the TSP client.
		/// </param>
		[System.Runtime.CompilerServices.IndexerName("TSPClients")]
		public TElCustomTSPClient this[int Index]
		{
			get
			{
				return GetTSPClients(Index);
			}
		}

		/// <summary>
		///   Indicates how many TSP clients have been added.
		/// </summary>
		public int TSPClientsCount
		{
			get
			{
				return GetTSPClientsCount();
			}
		}

		/// <summary>
		///   Indicates the TSP client to get timestamps from.
		/// </summary>
		public TElCustomTSPClient TSPClient
		{
			get
			{
				return GetTSPClient();
			}
			set
			{
				SetTSPClient(value);
			}
		}

		/// <summary>
		///   Controls whether to put the whole content to be signed into the resulting TimestampedData message or to output an empty TimestampedData message containing only the content identifiers.
		/// </summary>
		public bool IncludeContent
		{
			get
			{
				return FIncludeContent;
			}
			set
			{
				FIncludeContent = value;
			}
		}

		/// <summary>
		///   Specifies whether to protect all the metadata (i.e. DataURI, FileName and MediaType) with a hash or leave this metadata unprotected.
		/// </summary>
		/// <remarks>Default is false, i.e. metadata is not protected.</remarks>
		public bool ProtectMetadata
		{
			get
			{
				return FProtectMetadata;
			}
			set
			{
				FProtectMetadata = value;
			}
		}

		/// <summary>
		///   Indicates the DataURI metadata field to be included in the TimestampedData.
		/// </summary>
		/// <remarks>
		///   <para>
		///     This property is an optional addition to the metadata component of the TimestampedData message that allows an implementation to begin processing a Time-Stamp Token based on the metadata information associated with the content itself.
		/// 		DataURI may indicate, for example, an S/MIME protected file associated with the Time-Stamp Token, or a Message-ID that relates the header information for the Content-ID of the content to be processed.
		///   </para>
		/// </remarks>
		public string DataURI
		{
			get
			{
				return FDataURI;
			}
			set
			{
				FDataURI = value;
			}
		}

		/// <summary>
		///   Indicates the FileName metadata field to be included in the TimestampedData.
		/// </summary>
		public string FileName
		{
			get
			{
				return FFileName;
			}
			set
			{
				FFileName = value;
			}
		}

		/// <summary>
		///   Optional field indicating the MIME media type of the content.
		/// </summary>
		public string MediaType
		{
			get
			{
				return FMediaType;
			}
			set
			{
				FMediaType = value;
			}
		}

		/// <summary>
		///   Controls whether to use the "unknown" size on output, i.e. whether to use undefined length encoding.
		/// </summary>
		/// <remarks>Undefined length encoding is enabled by default.</remarks>
		public bool UseUndefSize
		{
			get
			{
				return FUseUndefSize;
			}
			set
			{
				FUseUndefSize = value;
			}
		}
	}
}
