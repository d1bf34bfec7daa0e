using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SBEncoding {
/// <summary>
/// Base64 (RFC 4648) and Base16 coding of byte buffers. The buffer functions take the room the
/// caller has in OutSize; when it is too small they put the size needed there and report
/// failure, so a caller asks first with 0 and calls again with a buffer that large.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class __Global
{
	public const int BASE64_DECODE_OK = 0;
	public const int BASE64_DECODE_INVALID_CHARACTER = 1;
	public const int BASE64_DECODE_WRONG_DATA_SIZE = 2;
	public const int BASE64_DECODE_NOT_ENOUGH_SPACE = 3;

	/// <summary>
	/// Characters in a wrapped line of Base64Encode.
	/// </summary>
	public const int BASE64_LINE_SIZE = 64;

	private const string Base64Symbols = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

	private static byte[] Base64EncodeArray(byte[] InBuffer, bool WrapLines)
	{
		int len = InBuffer != null ? InBuffer.Length : 0;
		MemoryStream res = new MemoryStream();
		int lineWritten = 0;
		for (int i = 0; i < len; i += 3) {
			int n = Math.Min(3, len - i);
			int v = InBuffer[i] << 16 | (n > 1 ? InBuffer[i + 1] << 8 : 0) | (n > 2 ? InBuffer[i + 2] : 0);
			for (int k = 0; k < 4; k++) {
				if (WrapLines && lineWritten == BASE64_LINE_SIZE) {
					res.WriteByte(13);
					res.WriteByte(10);
					lineWritten = 0;
				}
				res.WriteByte(k <= n ? (byte)Base64Symbols[(v >> (18 - 6 * k)) & 63] : (byte)'=');
				lineWritten++;
			}
		}
		return res.ToArray();
	}

	/// <summary>
	/// Encodes InBuffer; WrapLines breaks the text into lines of BASE64_LINE_SIZE characters
	/// joined by CRLF.
	/// </summary>
	public static bool Base64Encode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool WrapLines)
	{
		byte[] res = Base64EncodeArray(InBuffer, WrapLines);
		return PutResult(res, ref OutBuffer, ref OutSize);
	}

	private static bool PutResult(byte[] Res, ref byte[] OutBuffer, ref int OutSize)
	{
		if (OutSize < Res.Length) {
			OutSize = Res.Length;
			return false;
		}
		if (OutBuffer == null || OutBuffer.Length < Res.Length)
			Array.Resize(ref OutBuffer, Res.Length);
		Array.Copy(Res, 0, OutBuffer, 0, Res.Length);
		OutSize = Res.Length;
		return true;
	}

	/// <summary>
	/// Decodes Base64 text; line breaks, blanks and zero bytes are skipped. In liberal mode other
	/// foreign characters are skipped too and the closing '=' may be missing; otherwise they give
	/// BASE64_DECODE_INVALID_CHARACTER or BASE64_DECODE_WRONG_DATA_SIZE.
	/// </summary>
	private static int Base64DecodeData(byte[] InBuffer, int Step, bool LiberalMode, out byte[] Res)
	{
		MemoryStream res = new MemoryStream();
		int bits = 0, count = 0, symbols = 0, pads = 0;
		Res = null;
		for (int i = 0; i < (InBuffer != null ? InBuffer.Length : 0); i += Step) {
			byte c = InBuffer[i];
			if (c == 13 || c == 10 || c == 32 || c == 9 || c == 0)
				continue;
			if (c == '=') {
				pads++;
				continue;
			}
			int v = c < 128 ? Base64Symbols.IndexOf((char)c) : -1;
			if (v < 0 || pads > 0) {
				if (LiberalMode)
					continue;
				return BASE64_DECODE_INVALID_CHARACTER;
			}
			symbols++;
			bits = (bits << 6) | v;
			count += 6;
			if (count >= 8) {
				count -= 8;
				res.WriteByte((byte)(bits >> count));
				bits &= (1 << count) - 1;
			}
		}
		if (!LiberalMode && ((symbols + pads) % 4 != 0 || symbols % 4 == 1 || pads > 2))
			return BASE64_DECODE_WRONG_DATA_SIZE;
		Res = res.ToArray();
		return BASE64_DECODE_OK;
	}

	public static int Base64Decode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool LiberalMode = false)
	{
		byte[] res;
		int r = Base64DecodeData(InBuffer, 1, LiberalMode, out res);
		if (r != BASE64_DECODE_OK)
			return r;
		return PutResult(res, ref OutBuffer, ref OutSize) ? BASE64_DECODE_OK : BASE64_DECODE_NOT_ENOUGH_SPACE;
	}

	/// <summary>
	/// As Base64Decode, for Base64 text in UTF-16 (little-endian) characters.
	/// </summary>
	public static int Base64UnicodeDecode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool LiberalMode = false)
	{
		byte[] res;
		int r = Base64DecodeData(InBuffer, 2, LiberalMode, out res);
		if (r != BASE64_DECODE_OK)
			return r;
		return PutResult(res, ref OutBuffer, ref OutSize) ? BASE64_DECODE_OK : BASE64_DECODE_NOT_ENOUGH_SPACE;
	}

	/// <summary>
	/// The bytes of a Base64 string (liberal); empty for text that is not Base64.
	/// </summary>
	public static byte[] Base64DecodeArray(string InBuffer)
	{
		byte[] res;
		if (Base64DecodeData(SBUtils.__Global.BytesOfString(InBuffer), 1, true, out res) != BASE64_DECODE_OK)
			return SBUtils.__Global.EmptyArray();
		return res;
	}

	/// <summary>
	/// The bytes of hexadecimal text, two digits a byte; blanks are skipped and decoding stops at
	/// the first other character.
	/// </summary>
	public static byte[] Base16DecodeString(string Data)
	{
		MemoryStream res = new MemoryStream();
		int hi = -1;
		foreach (char c in Data ?? "") {
			if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
				continue;
			int v = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
			if (v < 0)
				break;
			if (hi < 0) {
				hi = v;
			} else {
				res.WriteByte((byte)(hi << 4 | v));
				hi = -1;
			}
		}
		return res.ToArray();
	}
}
}
