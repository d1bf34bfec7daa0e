/*
 * Converts bytes, strings or streams from one charset to another one character at a time. The
 * source charset decodes a code point through the input buffer, the destination charset encodes it
 * into the output buffer, and each character's output is flushed to the destination stream. Option
 * bits choose between restart and reset, how errors are handled, and whether a file header and
 * line begin or end markers are written. The byte and string overloads wrap their data in pooled
 * streams and run the stream overload. The Is variants force errors to throw and report them as
 * false.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBChSConv {
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public partial class TPlConverter : TSBDisposableBase
{
	/// <summary>
	/// Input buffer, attached to whichever source charset is current; the converter clears it after
	/// each character.
	/// </summary>
	private SBChSConvBase.IPlConvBuffer fInBuffer;
	/// <summary>
	/// Output buffer, attached to the destination charset; it is flushed to Dest after each
	/// character.
	/// </summary>
	private SBChSConvBase.IPlConvBuffer fOutBuffer;
	/// <summary>
	/// Tracks whether a line is open or finished, so line begin and end markers are written once
	/// per transition.
	/// </summary>
	private TElSet fLineStates;
	private SBChSConvBase.IPlCharset fSrc;
	private SBChSConvBase.IPlCharset fDst;
	protected string GetDstName()
	{
		string result = fDst.GetName();
		return result;
	}

	protected string GetSrcName()
	{
		string result = fSrc.GetName();
		return result;
	}

	/// <summary>
	/// The new charset is attached to fOutBuffer before it replaces fDst, so the destination keeps
	/// writing into the same output buffer.
	/// </summary>
	protected void SetDstName(string Value)
	{
		SBChSConvBase.IPlCharset NewDst;

		NewDst = SBChSConv.__Global.CreateCharset(Value);
		NewDst.SetBuffer(fOutBuffer);
		fDst = NewDst;
	}

	protected void SetSrcName(string Value)
	{
		SBChSConvBase.IPlCharset NewSrc;

		NewSrc = SBChSConv.__Global.CreateCharset(Value);
		NewSrc.SetBuffer(fInBuffer);
		fSrc = NewSrc;
	}

	/// <summary>
	/// Uses the system default charset name for both source and destination.
	/// </summary>
	public TPlConverter() : this(SBChSConv.__Global.GetSystemDefaultCharsetName(), SBChSConv.__Global.GetSystemDefaultCharsetName())
	{
	}

	public TPlConverter(SBChSConvBase.IPlCharset SrcCharset, SBChSConvBase.IPlCharset DstCharset) : base()
	{
		fInBuffer = new TPlConvBuffer();
		fOutBuffer = new TPlConvBuffer();
		fSrc = SrcCharset;
		fSrc.SetBuffer(fInBuffer);
		fDst = DstCharset;
		fDst.SetBuffer(fOutBuffer);
		fLineStates = new TElSet();
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public void Convert(byte[] Source, out byte[] Dest, short Options)
	{
		// Null or empty input gives an empty buffer without touching the charsets.
		if (((Source != null) ? ((System.Array)Source).Length : 0) == 0) {
			Dest = SBUtils.__Global.EmptyBuffer();
			return;
		}
		// The same charset object on both sides means a plain byte copy with no decoding.
		if (fSrc == fDst) {
			{
				Dest = null;
				SBUtils.__Global.SetLength(ref Dest, ((Source != null) ? ((System.Array)Source).Length : 0));
			}
			{
				Array.Copy((System.Array)Source, 0, (System.Array)Dest, 0, ((Source != null) ? ((System.Array)Source).Length : 0));
			}
			return;
		}
		TPlAnsiStringStream SourceStream = SBChSConv.__Global.GetAnsiStringStreamPool().AcquireStream();
		try {
			SourceStream.Data = Source;
			TPlAnsiStringStream DestStream = SBChSConv.__Global.GetAnsiStringStreamPool().AcquireStream();
			try {
				// fData is read before Clear, and both streams go back to the pool even if
				// conversion throws.
				Convert(SourceStream, DestStream, Options, 0);
				Dest = DestStream.fData;
				DestStream.Clear();
			} finally {
			SBChSConv.__Global.GetAnsiStringStreamPool().ReleaseStream(DestStream);
			}
		} finally {
		SBChSConv.__Global.GetAnsiStringStreamPool().ReleaseStream(SourceStream);
		}
	}

	public void Convert(System.IO.Stream Source, System.IO.Stream Dest, short Options, int MaxChars = 0)
	{
		uint Char;
		int Res;
		int NumConv;

		// Nothing is written when either stream is null or no input remains.
		if (!(Source == null || Dest == null || Source.Length == 0 || Source.Length - Source.Position == 0)) {
			if (MaxChars == 0) {
				MaxChars = Int32.MaxValue;
			}
			NumConv = 0;
			// With bit 1 the charsets keep their state, such as a detected byte order, and only
			// the input buffer restarts; otherwise both charsets reset.
			if ((Options & 1) != 0) {
				fInBuffer.Restart();
			} else {
				fSrc.Reset();
				fDst.Reset();
			}
			if ((Options & 8) != 0) {
				fDst.WriteFileHeader();
			}
			if ((Options & 16) != 0) {
				fDst.WriteLineBegin();
				fLineStates = (TElSet)new object[] { TPlConverterLineState.lsStarted };
			}
			while (true) {
				// A zero result with 65533 is a read failure. If no byte is left, that is the end
				// of input. Otherwise the sequence could not be decoded: bit 4 throws, bit 2 clear
				// writes the default char and moves on, and bit 2 set falls through with nothing
				// written.
				if (fSrc.ConvertToUCS(Source, out Char) == 0 && Char == 65533) {
					bool Read = false;
					fInBuffer.GetByte(Source, ref Read);
					if (!Read)
						break;
					if ((Options & 4) != 0) {
						if (Char == 65533) {
							throw new EPlConvError(false, fSrc, "Illegal character");
						} else {
							throw new EPlConvError(true, fDst, "Illegal character");
						}
					}
					if ((Options & 2) == 0) {
						fDst.WriteDefaultChar();
						fInBuffer.Clear(true);
						fOutBuffer.Flush(Dest);
						NumConv = NumConv + 1;
						if (NumConv >= MaxChars)
							break;
						continue;
					}
				}
				// Example for a, CR, LF, b: a opens a line, CR closes it, LF writes nothing
				// because the line is already finished, and b opens a new one.
				if (Char == 13 || Char == 10) {
					if (!TElSet.op_In(TPlConverterLineState.lsFinished, fLineStates)) {
						fDst.WriteLineEnd();
						fLineStates = (TElSet)new object[] { TPlConverterLineState.lsFinished };
					}
				} else {
					if (!TElSet.op_In(TPlConverterLineState.lsStarted, fLineStates)) {
						fDst.WriteLineBegin();
						fLineStates = (TElSet)new object[] { TPlConverterLineState.lsStarted };
					}
				}
				// 65535 is a decoded marker with no output, such as the UTF-32 byte order mark, so
				// it counts as success with nothing written.
				if (Char == 65533)
					Res = - 1;
				else if (Char == 65535)
					Res = 0;
				else
					Res = fDst.ConvertFromUCS((uint)Char);
				if (Res < 0) {
					if ((Options & 4) != 0) {
						if (Char == 65533) {
							throw new EPlConvError(false, fSrc, "Illegal character");
						} else {
							throw new EPlConvError(true, fDst, "Illegal character");
						}
					}
					if ((Options & 2) == 0)
						fDst.WriteDefaultChar();
				}
				// Consumed input is discarded and this character's output is pushed out before it
				// counts toward MaxChars.
				fInBuffer.Clear(true);
				fOutBuffer.Flush(Dest);
				NumConv = NumConv + 1;
				if (NumConv >= MaxChars)
					break;
			}
			// Bit 32 closes the last line and flushes it after the loop.
			if ((Options & 32) != 0) {
				fDst.WriteLineEnd();
				fLineStates = (TElSet)new object[] { TPlConverterLineState.lsFinished};
				fOutBuffer.Flush(Dest);
			}
		}
	}

	/// <summary>
	/// Bit 4 is forced so any bad character raises EPlConvError; on failure Dest becomes empty.
	/// </summary>
	public bool IsConvert(byte[] Source, out byte[] Dest, short Options)
	{
		bool result;

		try {
			Convert(Source, out Dest, (short)(Options | 4));
			result = true;
		} catch (SBChSConv.EPlConvError) {
			Dest = SBUtils.__Global.EmptyBuffer();
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Output flushed before the failing character stays in Dest.
	/// </summary>
	public bool IsConvert(System.IO.Stream Source, System.IO.Stream Dest, short Options, int MaxChars = 0)
	{
		bool result;

		try {
			Convert(Source, Dest, (short)(Options | 4), MaxChars);
			result = true;
		} catch (SBChSConv.EPlConvError) {
			result = false;
		}
		return result;
	}

	public void ConvertFromUnicode(string Source, out byte[] Dest, short Options)
	{
		TPlWideStringStream SourceStream;
		TPlAnsiStringStream DestStream;

		SourceStream = SBChSConv.__Global.GetWideStringStreamPool().AcquireStream();
		try {
			SourceStream.Data = Source;
			DestStream = SBChSConv.__Global.GetAnsiStringStreamPool().AcquireStream();
			DestStream.Clear();
			try {
				Convert(SourceStream, DestStream, Options, 0);
				Dest = DestStream.fData;
				DestStream.Clear();
			} finally {
			SBChSConv.__Global.GetAnsiStringStreamPool().ReleaseStream(DestStream);
			}
		} finally {
		SBChSConv.__Global.GetWideStringStreamPool().ReleaseStream(SourceStream);
		}
	}

	public void ConvertToUnicode(byte[] Source, out string Dest, short Options)
	{
		TPlAnsiStringStream SourceStream;
		TPlWideStringStream DestStream;

		SourceStream = SBChSConv.__Global.GetAnsiStringStreamPool().AcquireStream();
		try {
			SourceStream.Data = Source;
			DestStream = SBChSConv.__Global.GetWideStringStreamPool().AcquireStream();
			DestStream.Clear();
			try {
				Convert(SourceStream, DestStream, Options, 0);
				Dest = SBUtils.__Global.WideStringOf(DestStream.fData);
				DestStream.Clear();
			} finally {
			SBChSConv.__Global.GetWideStringStreamPool().ReleaseStream(DestStream);
			}
		} finally {
		SBChSConv.__Global.GetAnsiStringStreamPool().ReleaseStream(SourceStream);
		}
	}

	/// <summary>
	/// Catches every exception, not only EPlConvError.
	/// </summary>
	public bool IsConvertFromUnicode(string Source, out byte[] Dest, short Options)
	{
		bool result;

		try {
			ConvertFromUnicode(Source, out Dest, (short)(Options | 4));
			result = true;
		} catch (System.Exception) {
			Dest = SBUtils.__Global.EmptyBuffer();
			result = false;
		}
		return result;
	}

	public bool IsConvertToUnicode(byte[] Source, out string Dest, short Options)
	{
		bool result;

		try {
			ConvertToUnicode(Source, out Dest, (short)(Options | 4));
			result = true;
		} catch (System.Exception) {
			Dest = "";
			result = false;
		}
		return result;
	}

	public SBChSConvBase.IPlCharset DstCharset { get { return fDst; } }
	public string DstCharsetName { get { return GetDstName(); } set { SetDstName(value); } }
	public SBChSConvBase.IPlCharset SrcCharset { get { return fSrc; } }
	public string SrcCharsetName { get { return GetSrcName(); } set { SetSrcName(value); } }
}
}
