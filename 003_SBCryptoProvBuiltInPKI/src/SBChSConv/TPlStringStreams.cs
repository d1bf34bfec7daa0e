using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SBChSConv {
/// <summary>
/// A memory stream over a byte string; Data sets the content and rewinds.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlAnsiStringStream : MemoryStream
{
	public byte[] Data
	{
		get { return ToArray(); }
		set {
			SetLength(0);
			if (value != null)
				Write(value, 0, value.Length);
			Position = 0;
		}
	}

	/// <summary>
	/// The bytes written so far.
	/// </summary>
	internal byte[] fData
	{
		get { return ToArray(); }
	}

	public void Clear()
	{
		SetLength(0);
	}
}

/// <summary>
/// A memory stream over the UTF-16 (little-endian) bytes of a string.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlWideStringStream : MemoryStream
{
	public string Data
	{
		get { return SBUtils.__Global.WideStringOf(ToArray()); }
		set {
			SetLength(0);
			if (!string.IsNullOrEmpty(value)) {
				byte[] b = Encoding.Unicode.GetBytes(value);
				Write(b, 0, b.Length);
			}
			Position = 0;
		}
	}

	internal byte[] fData
	{
		get { return ToArray(); }
	}

	public void Clear()
	{
		SetLength(0);
	}
}

/// <summary>
/// Reuses released streams; AcquireStream hands out an empty one.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlAnsiStringStreamPool
{
	private readonly Stack<TPlAnsiStringStream> fFree = new Stack<TPlAnsiStringStream>();

	public TPlAnsiStringStream AcquireStream()
	{
		lock (fFree) {
			if (fFree.Count > 0)
				return fFree.Pop();
		}
		return new TPlAnsiStringStream();
	}

	public void ReleaseStream(TPlAnsiStringStream Stream)
	{
		Stream.Clear();
		lock (fFree)
			fFree.Push(Stream);
	}
}

[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlWideStringStreamPool
{
	private readonly Stack<TPlWideStringStream> fFree = new Stack<TPlWideStringStream>();

	public TPlWideStringStream AcquireStream()
	{
		lock (fFree) {
			if (fFree.Count > 0)
				return fFree.Pop();
		}
		return new TPlWideStringStream();
	}

	public void ReleaseStream(TPlWideStringStream Stream)
	{
		Stream.Clear();
		lock (fFree)
			fFree.Push(Stream);
	}
}
}
