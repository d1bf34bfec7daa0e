using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace SBZlib
{
	/// <summary>
	/// Receives a piece of decompressed output; false stops the delivery of the rest of this call.
	/// </summary>
	public delegate bool TSBZlibOutputFunc(byte[] Buffer, int Size, object Param);

	/// <summary>
	/// The state of one compression or decompression run. The deflate work is done by
	/// System.IO.Compression: a negative window size asks for raw deflate data (RFC 1951), a
	/// positive one for the zlib format (RFC 1950); the window itself is the platform's.
	/// </summary>
	public struct TZlibContext
	{
		internal Stream Coder;

		internal MemoryStream Output;

		internal TZlibInputQueue Input;
	}

	/// <summary>
	/// A stream that hands out, in order, the bytes written to it; reading an empty queue gives 0,
	/// so an inflater reading from it stops where the input ends and goes on when more is added.
	/// </summary>
	internal class TZlibInputQueue : Stream
	{
		private readonly Queue<byte[]> fChunks = new Queue<byte[]>();
		private int fOffset;

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (count <= 0)
				return;
			byte[] chunk = new byte[count];
			Array.Copy(buffer, offset, chunk, 0, count);
			fChunks.Enqueue(chunk);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int done = 0;
			while (count > 0 && fChunks.Count > 0)
			{
				byte[] chunk = fChunks.Peek();
				int n = Math.Min(count, chunk.Length - fOffset);
				Array.Copy(chunk, fOffset, buffer, offset, n);
				fOffset += n;
				offset += n;
				count -= n;
				done += n;
				if (fOffset == chunk.Length)
				{
					fChunks.Dequeue();
					fOffset = 0;
				}
			}
			return done;
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		internal const string SDecompressionFailed = "Decompression failed";

		/// <summary>
		/// Levels 0 (store) to 9 (smallest); -1 is zlib's default, 6.
		/// </summary>
		public static void InitializeCompressionEx(ref TZlibContext Context, int CompressionLevel, int WindowBits)
		{
			Context.Output = new MemoryStream();
			ZLibCompressionOptions options = new ZLibCompressionOptions();
			options.CompressionLevel = CompressionLevel < 0 ? 6 : Math.Min(CompressionLevel, 9);
			if (WindowBits < 0)
				Context.Coder = new DeflateStream(Context.Output, options, true);
			else
				Context.Coder = new ZLibStream(Context.Output, options, true);
		}

		/// <summary>
		/// Hands out compressed bytes gathered so far, at most OutSize of them; OutSize then
		/// holds how many were written. What does not fit stays for the next call.
		/// </summary>
		private static void TakeOutput(ref TZlibContext Context, ref byte[] OutBuffer, ref uint OutSize)
		{
			byte[] data = Context.Output.ToArray();
			int n = (int)Math.Min((uint)data.Length, OutSize);
			if (OutBuffer == null || OutBuffer.Length < n)
				Array.Resize(ref OutBuffer, n);
			Array.Copy(data, 0, OutBuffer, 0, n);
			Context.Output.SetLength(0);
			Context.Output.Write(data, n, data.Length - n);
			OutSize = (uint)n;
		}

		public static void CompressEx(ref TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize)
		{
			Context.Coder.Write(InBuffer, 0, (int)InSize);
			TakeOutput(ref Context, ref OutBuffer, ref OutSize);
		}

		/// <summary>
		/// Ends the compressed data and hands out what is left, as CompressEx does.
		/// </summary>
		public static void FinalizeCompressionEx(ref TZlibContext Context, ref byte[] OutBuffer, ref uint OutSize)
		{
			Context.Coder.Dispose();
			TakeOutput(ref Context, ref OutBuffer, ref OutSize);
			Context.Coder = null;
			Context.Output = null;
		}

		/// <summary>
		/// SkipHeader: the input is raw deflate data; otherwise it has the zlib header and
		/// checksum.
		/// </summary>
		public static void InitializeDecompressionEx(ref TZlibContext Context, bool SkipHeader)
		{
			Context.Input = new TZlibInputQueue();
			if (SkipHeader)
				Context.Coder = new DeflateStream(Context.Input, CompressionMode.Decompress, true);
			else
				Context.Coder = new ZLibStream(Context.Input, CompressionMode.Decompress, true);
		}

		/// <summary>
		/// Decompresses InSize bytes of InBuffer, passing the output to OutputFunc piece by
		/// piece. Input that ends inside the data is kept and continued by the next call.
		/// </summary>
		public static void DecompressEx(ref TZlibContext Context, byte[] InBuffer, uint InSize, TSBZlibOutputFunc OutputFunc, object Param)
		{
			byte[] buf = new byte[65536];
			int n;
			Context.Input.Write(InBuffer, 0, (int)InSize);
			try
			{
				while ((n = Context.Coder.Read(buf, 0, buf.Length)) > 0)
				{
					if (!OutputFunc(buf, n, Param))
						break;
				}
			}
			catch (InvalidDataException e)
			{
				throw new SBUtils.ESecureBlackboxError(SDecompressionFailed + ": " + e.Message);
			}
		}

		public static void FinalizeDecompressionEx(ref TZlibContext Context)
		{
			if (Context.Coder != null)
				Context.Coder.Dispose();
			Context.Coder = null;
			Context.Input = null;
		}
	}
}
