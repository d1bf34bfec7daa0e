using System;
using System.IO;
using System.Runtime.InteropServices;
using ICSharpCode.SharpZipLib.BZip2;
using SBBzip2Types;

namespace SBBzlib
{
	/// <summary>
	/// The libbzip2 calls the SBBzip2 unit makes (BZ2_bzCompressInit ... BZ2_bzDecompressEnd),
	/// with return codes as in SBBzip2Types. The bzip2 coding itself is done by SharpZipLib.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		private class TCompressState
		{
			internal MemoryStream Output;
			internal BZip2OutputStream Coder;
			internal bool Finished;
		}

		/// <summary>
		/// The compressed input gathered so far; decoding is tried on all of it each time until
		/// the stream is complete, and the output is then handed out in pieces.
		/// </summary>
		private class TDecompressState
		{
			internal MemoryStream Input = new MemoryStream();
			internal byte[] Output;
			internal int OutputPos;
		}

		private static void TakeInput(bz_stream strm, Stream Dest)
		{
			if (strm.next_in == null || strm.avail_in <= 0)
				return;
			byte[] data = new byte[strm.avail_in];
			for (int i = 0; i < data.Length; i++)
				data[i] = strm.next_in.GetData(i);
			Dest.Write(data, 0, data.Length);
			strm.next_in.IncOffset(data.Length);
			strm.total_in += data.Length;
			strm.avail_in = 0;
		}

		/// <summary>
		/// Moves as much of Data[Pos..] to next_out as fits; returns the new Pos.
		/// </summary>
		private static int GiveOutput(bz_stream strm, byte[] Data, int Pos, int Count)
		{
			int n = Math.Min(Count - Pos, Math.Max(strm.avail_out, 0));
			for (int i = 0; i < n; i++)
				strm.next_out.SetData(Data[Pos + i], i);
			if (n > 0)
				strm.next_out.IncOffset(n);
			strm.avail_out -= n;
			strm.total_out += n;
			return Pos + n;
		}

		public static int BZ2_bzCompressInit(bz_stream strm, int blockSize100k, int verbosity, int workFactor)
		{
			if (strm == null || blockSize100k < 1 || blockSize100k > 9 || workFactor < 0 || workFactor > 250)
				return SBBzip2Types.__Global.BZ_PARAM_ERROR;
			TCompressState st = new TCompressState();
			st.Output = new MemoryStream();
			st.Coder = new BZip2OutputStream(st.Output, blockSize100k);
			st.Coder.IsStreamOwner = false;
			strm.state = st;
			strm.total_in = 0;
			strm.total_out = 0;
			return SBBzip2Types.__Global.BZ_OK;
		}

		/// <summary>
		/// BZ_RUN and BZ_FLUSH take all the input; BZ_FINISH also ends the stream. Output that does
		/// not fit waits for the next call (BZ_FINISH_OK until it is all out, then BZ_STREAM_END).
		/// </summary>
		public static int BZ2_bzCompress(bz_stream strm, int action)
		{
			TCompressState st = strm != null ? strm.state as TCompressState : null;
			if (st == null)
				return SBBzip2Types.__Global.BZ_PARAM_ERROR;
			if (st.Finished && action != SBBzip2Types.__Global.BZ_FINISH)
				return SBBzip2Types.__Global.BZ_SEQUENCE_ERROR;
			if (!st.Finished)
				TakeInput(strm, st.Coder);
			if (action == SBBzip2Types.__Global.BZ_FINISH && !st.Finished)
			{
				st.Coder.Close();
				st.Finished = true;
			}
			byte[] data = st.Output.ToArray();
			int pos = GiveOutput(strm, data, 0, data.Length);
			st.Output.SetLength(0);
			st.Output.Write(data, pos, data.Length - pos);
			switch (action)
			{
				case SBBzip2Types.__Global.BZ_RUN:
					return SBBzip2Types.__Global.BZ_RUN_OK;
				case SBBzip2Types.__Global.BZ_FLUSH:
					return SBBzip2Types.__Global.BZ_FLUSH_OK;
				case SBBzip2Types.__Global.BZ_FINISH:
					return st.Output.Length > 0 ? SBBzip2Types.__Global.BZ_FINISH_OK : SBBzip2Types.__Global.BZ_STREAM_END;
				default:
					return SBBzip2Types.__Global.BZ_PARAM_ERROR;
			}
		}

		public static int BZ2_bzCompressEnd(bz_stream strm)
		{
			TCompressState st = strm != null ? strm.state as TCompressState : null;
			if (st == null)
				return SBBzip2Types.__Global.BZ_PARAM_ERROR;
			if (!st.Finished)
				st.Coder.Dispose();
			strm.state = null;
			return SBBzip2Types.__Global.BZ_OK;
		}

		public static int BZ2_bzDecompressInit(bz_stream strm, int verbosity, bool small)
		{
			if (strm == null)
				return SBBzip2Types.__Global.BZ_PARAM_ERROR;
			strm.state = new TDecompressState();
			strm.total_in = 0;
			strm.total_out = 0;
			return SBBzip2Types.__Global.BZ_OK;
		}

		/// <summary>
		/// BZ_OK while the stream is incomplete or output is still waiting, BZ_STREAM_END with the
		/// last of the output, BZ_DATA_ERROR for data that is not bzip2.
		/// </summary>
		public static int BZ2_bzDecompress(bz_stream strm)
		{
			TDecompressState st = strm != null ? strm.state as TDecompressState : null;
			if (st == null)
				return SBBzip2Types.__Global.BZ_PARAM_ERROR;
			if (st.Output == null)
			{
				TakeInput(strm, st.Input);
				if (st.Input.Length == 0)
					return SBBzip2Types.__Global.BZ_OK;
				MemoryStream plain = new MemoryStream();
				try
				{
					using (BZip2InputStream coder = new BZip2InputStream(new MemoryStream(st.Input.ToArray(), false)))
					{
						coder.IsStreamOwner = true;
						coder.CopyTo(plain);
					}
				}
				catch (EndOfStreamException)
				{
					// the stream goes on in input still to come
					return SBBzip2Types.__Global.BZ_OK;
				}
				catch (Exception)
				{
					return SBBzip2Types.__Global.BZ_DATA_ERROR;
				}
				st.Output = plain.ToArray();
				st.OutputPos = 0;
			}
			st.OutputPos = GiveOutput(strm, st.Output, st.OutputPos, st.Output.Length);
			return st.OutputPos < st.Output.Length ? SBBzip2Types.__Global.BZ_OK : SBBzip2Types.__Global.BZ_STREAM_END;
		}

		public static int BZ2_bzDecompressEnd(bz_stream strm)
		{
			if (strm == null || !(strm.state is TDecompressState))
				return SBBzip2Types.__Global.BZ_PARAM_ERROR;
			strm.state = null;
			return SBBzip2Types.__Global.BZ_OK;
		}
	}
}
