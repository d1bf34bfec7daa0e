using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SBZlib
{
	/// <summary>
	/// A read-only stream that codes another stream as it is read: the data of Source is taken
	/// in pieces and the coded result handed out. OnProgress reports the source bytes taken;
	/// a handler that sets Cancel stops the run with an error.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public abstract class TElZlibCustomStream : Stream
	{
		protected Stream FSource;
		protected long FTotal;
		protected long FCurrent;
		protected TZlibContext FContext;
		protected bool FFinished;
		private byte[] FPending = SBUtils.__Global.EmptyArray();
		private int FPendingOffset;
		private long FPosition;

		public event SBUtils.TSBProgressEvent OnProgress;

		/// <summary>
		/// Codes the next piece of the source (Data, with Size bytes; Size 0 at the end of the
		/// source) and returns what came out.
		/// </summary>
		protected abstract byte[] Code(byte[] Data, int Size);

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { return FPosition; } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

		public override int Read(byte[] buffer, int offset, int count)
		{
			byte[] chunk = new byte[65536];
			while (FPendingOffset >= FPending.Length && !FFinished)
			{
				int want = chunk.Length;
				if (FTotal > 0)
					want = (int)Math.Min(want, FTotal - FCurrent);
				int n = want > 0 ? FSource.Read(chunk, 0, want) : 0;
				FCurrent += n;
				if (n == 0)
					FFinished = true;
				FPending = Code(chunk, n);
				FPendingOffset = 0;
				if (OnProgress != null)
				{
					bool cancel = false;
					OnProgress(this, FTotal > 0 ? FTotal : FCurrent, FCurrent, ref cancel);
					if (cancel)
						throw new SBUtils.ESecureBlackboxError("Operation cancelled");
				}
			}
			int done = Math.Min(count, FPending.Length - FPendingOffset);
			Array.Copy(FPending, FPendingOffset, buffer, offset, done);
			FPendingOffset += done;
			FPosition += done;
			return done;
		}
	}

	/// <summary>
	/// Raw deflate data of Source, from its position; Count bytes of it, or all that is left when
	/// Count is 0.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElZlibCompressingStream : TElZlibCustomStream
	{
		public TElZlibCompressingStream(Stream Source, int CompressionLevel, long Count)
		{
			FSource = Source;
			FTotal = Count;
			__Global.InitializeCompressionEx(ref FContext, CompressionLevel, -13);
		}

		protected override byte[] Code(byte[] Data, int Size)
		{
			byte[] result = null;
			uint size = uint.MaxValue;
			if (Size > 0)
				__Global.CompressEx(ref FContext, Data, (uint)Size, ref result, ref size);
			else
				__Global.FinalizeCompressionEx(ref FContext, ref result, ref size);
			Array.Resize(ref result, (int)size);
			return result;
		}
	}

	/// <summary>
	/// The data decompressed from raw deflate data.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class TElZlibDecompressingStream : TElZlibCustomStream
	{
		private MemoryStream FOut;

		public TElZlibDecompressingStream(Stream Source)
		{
			FSource = Source;
			FOut = new MemoryStream();
			__Global.InitializeDecompressionEx(ref FContext, true);
		}

		private bool TakeOutput(byte[] Buffer, int Size, object Param)
		{
			FOut.Write(Buffer, 0, Size);
			return true;
		}

		protected override byte[] Code(byte[] Data, int Size)
		{
			FOut.SetLength(0);
			__Global.DecompressEx(ref FContext, Data, (uint)Size, TakeOutput, null);
			if (Size == 0)
				__Global.FinalizeDecompressionEx(ref FContext);
			return FOut.ToArray();
		}
	}
}
