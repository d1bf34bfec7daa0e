using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SBChSConv {
/// <summary>
/// The converter's buffer. Input: bytes read for the character being decoded are kept (fPos is
/// how many of them are consumed), so ReturnByte can hand them back and Clear(true) drops only
/// the consumed ones. Output: bytes put are gathered until Flush writes them to a stream.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlConvBuffer : SBChSConvBase.IPlConvBuffer
{
	private readonly List<byte> fIn = new List<byte>();
	private int fPos;
	private readonly List<byte> fOut = new List<byte>();

	public byte GetByte(Stream Stream, ref bool Success)
	{
		if (fPos < fIn.Count) {
			Success = true;
			return fIn[fPos++];
		}
		int b = Stream.ReadByte();
		if (b < 0) {
			Success = false;
			return 0;
		}
		fIn.Add((byte)b);
		fPos++;
		Success = true;
		return (byte)b;
	}

	/// <summary>
	/// Four bytes, the first the lowest. With fewer than four left, none is consumed.
	/// </summary>
	public uint GetLong(Stream Stream, ref bool Success)
	{
		uint result = 0;
		for (int i = 0; i < 4; i++) {
			byte b = GetByte(Stream, ref Success);
			if (!Success) {
				fPos -= i;
				return 0;
			}
			result |= (uint)b << (8 * i);
		}
		return result;
	}

	public void ReturnByte()
	{
		if (fPos > 0)
			fPos--;
	}

	/// <summary>
	/// Gives back a byte in place of the last one consumed, so it is the next one read.
	/// </summary>
	public void ReturnByte(byte Value)
	{
		if (fPos > 0) {
			fPos--;
			fIn[fPos] = Value;
		} else {
			fIn.Insert(0, Value);
		}
	}

	/// <summary>
	/// Consumes Str[Offset..] if the input continues with it; otherwise consumes nothing.
	/// </summary>
	public bool CheckString(Stream Stream, byte[] Str, int Offset)
	{
		int len = (Str != null ? Str.Length : 0) - Offset;
		if (len <= 0)
			return false;
		int start = fPos;
		bool ok = true;
		for (int i = 0; i < len; i++) {
			bool read = false;
			byte b = GetByte(Stream, ref read);
			if (!read || b != Str[Offset + i]) {
				ok = false;
				break;
			}
		}
		if (!ok)
			fPos = start;
		return ok;
	}

	public void Put(byte[] Data, int Offset, int Count)
	{
		for (int i = 0; i < Count; i++)
			fOut.Add(Data[Offset + i]);
	}

	public void PutByte(byte Value)
	{
		fOut.Add(Value);
	}

	/// <summary>
	/// Takes back the last byte put; -1 when there is none.
	/// </summary>
	public int RevokeByte()
	{
		if (fOut.Count == 0)
			return -1;
		byte b = fOut[fOut.Count - 1];
		fOut.RemoveAt(fOut.Count - 1);
		return b;
	}

	public void Flush(Stream Stream)
	{
		if (fOut.Count > 0) {
			byte[] data = fOut.ToArray();
			Stream.Write(data, 0, data.Length);
			fOut.Clear();
		}
	}

	/// <summary>
	/// LeavePending true drops the consumed input bytes and keeps those given back; false empties
	/// both sides.
	/// </summary>
	public void Clear(bool LeavePending)
	{
		if (LeavePending) {
			fIn.RemoveRange(0, fPos);
		} else {
			fIn.Clear();
			fOut.Clear();
		}
		fPos = 0;
	}

	/// <summary>
	/// Input kept from an earlier call is read again from its start.
	/// </summary>
	public void Restart()
	{
		fPos = 0;
	}
}
}
