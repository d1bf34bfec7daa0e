using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace SBUtils
{
	/// <summary>
	/// Reports progress of a long operation; returning false asks the operation to stop.
	/// </summary>
	public delegate bool TSBProgressFunc(long Total, long Current, object Data);

	public delegate void TNotifyEvent(object Sender);

	/// <summary>
	/// Progress of a stream or cipher operation; setting Cancel stops it.
	/// </summary>
	public delegate void TSBProgressEvent(object Sender, long Total, long Current, ref bool Cancel);

	/// <summary>
	/// An object whose managed cleanup is run by a TElDisposalHelper.
	/// </summary>
	public interface IElDisposalTarget
	{
		void Destroy();
	}

	/// <summary>
	/// A disposal target that also has cleanup to run from the finalizer path.
	/// </summary>
	public interface IElDisposalTargetEx : IElDisposalTarget
	{
		void DestroyUnmanaged();
	}

	public class EZalreNoError : ESecureBlackboxError
	{
		public EZalreNoError(string Message) : base(Message)
		{
		}

		public EZalreNoError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EZalreNoError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}

	/// <summary>
	/// The unit functions of SBUtils: buffer and array handling, byte order, digests, dates,
	/// conversions between byte arrays and big integers, and the licence check.
	/// </summary>
	public partial class __Global
	{
		private const int SB_LICENSE_ERROR_NO_KEY = 1;

		private static readonly object GlobalLock = new object();

		private static readonly List<object> GlobalObjects = new List<object>();

		#region Licence

		/// <summary>
		/// No key scheme exists for this library, so no key is accepted: every key is refused.
		/// </summary>
		public static void SetLicenseKey(string Key)
		{
			throw new EElLicenseError("The license key is not valid", SB_LICENSE_ERROR_NO_KEY, true);
		}

		/// <summary>
		/// Raises EElLicenseError: no valid licence key can be set.
		/// </summary>
		public static void CheckLicenseKey()
		{
			throw new EElLicenseError("No valid license key has been set", SB_LICENSE_ERROR_NO_KEY, true);
		}

		/// <summary>
		/// The licence key's version, user and company: no key can be set, so each raises
		/// EElLicenseError as CheckLicenseKey does.
		/// </summary>
		public static int GetVersion()
		{
			throw new EElLicenseError("No valid license key has been set", SB_LICENSE_ERROR_NO_KEY, true);
		}

		public static string GetUserName()
		{
			throw new EElLicenseError("No valid license key has been set", SB_LICENSE_ERROR_NO_KEY, true);
		}

		public static string GetCompanyName()
		{
			throw new EElLicenseError("No valid license key has been set", SB_LICENSE_ERROR_NO_KEY, true);
		}

		#endregion

		#region Arrays and buffers

		/// <summary>
		/// Changes the length of an array, keeping the elements that fit; new elements are zero.
		/// </summary>
		public static void SetLength<T>(ref T[] Arr, int Length)
		{
			if (Length < 0)
			{
				Length = 0;
			}
			Array.Resize(ref Arr, Length);
		}

		/// <summary>
		/// Resizes an array held in an object variable, keeping its element type. A null
		/// reference carries no element type and stays null.
		/// </summary>
		public static void SetLength(ref object Arr, int Length)
		{
			Array Source = Arr as Array;
			if (Source == null)
			{
				return;
			}
			if (Length < 0)
			{
				Length = 0;
			}
			Array Result = Array.CreateInstance(Source.GetType().GetElementType(), Length);
			Array.Copy(Source, Result, Math.Min(Source.Length, Length));
			Arr = Result;
		}

		public static void SetLength(ref string Str, int Length)
		{
			if (Str == null)
			{
				Str = "";
			}
			if (Length <= Str.Length)
			{
				Str = Str.Substring(0, Math.Max(Length, 0));
			}
			else
			{
				Str = Str + new string('\0', Length - Str.Length);
			}
		}

		/// <summary>
		/// Copies Count elements; overlapping ranges of the same array are handled. Nothing is
		/// copied when Count is not positive.
		/// </summary>
		public static void Move(byte[] Source, int SourceIndex, byte[] Dest, int DestIndex, int Count)
		{
			if (Count > 0)
			{
				Buffer.BlockCopy(Source, SourceIndex, Dest, DestIndex, Count);
			}
		}

		public static void Move<T>(T[] Source, int SourceIndex, T[] Dest, int DestIndex, int Count)
		{
			if (Count > 0)
			{
				Array.Copy(Source, SourceIndex, Dest, DestIndex, Count);
			}
		}

		/// <summary>
		/// Copies Count bytes of memory between arrays of primitive elements, which may be of
		/// different types (e.g. 64 bytes into a uint[16] block). The indexes count elements of
		/// their own array; the bytes keep the machine (little-endian) order.
		/// </summary>
		public static void Move(Array Source, int SourceIndex, Array Dest, int DestIndex, int Count)
		{
			if (Count > 0)
			{
				Buffer.BlockCopy(Source, SourceIndex * ElementSize(Source), Dest, DestIndex * ElementSize(Dest), Count);
			}
		}

		private static int ElementSize(Array Arr)
		{
			return (Arr.Length == 0) ? 1 : Buffer.ByteLength(Arr) / Arr.Length;
		}

		/// <summary>
		/// Frees the object (disposing it when it is disposable) and clears the reference.
		/// </summary>
		public static void FreeAndNil<T>(ref T Obj) where T : class
		{
			T Temp = Obj;
			Obj = null;
			if (Temp is IDisposable Disposable)
			{
				Disposable.Dispose();
			}
		}

		public static void ReleaseArray<T>(ref T[] Arr)
		{
			Arr = null;
		}

		public static void ReleaseArray(ref Array Arr)
		{
			Arr = null;
		}

		/// <summary>
		/// Releases the array; with Zeroize set, its content is wiped first (for secret data).
		/// </summary>
		public static void ReleaseArray(ref byte[] Arr, bool Zeroize)
		{
			if (Zeroize && Arr != null)
			{
				Array.Clear(Arr, 0, Arr.Length);
			}
			Arr = null;
		}

		public static void ReleaseArrays<T1, T2>(ref T1[] A1, ref T2[] A2)
		{
			A1 = null;
			A2 = null;
		}

		public static void ReleaseArrays<T1, T2, T3>(ref T1[] A1, ref T2[] A2, ref T3[] A3)
		{
			A1 = null;
			A2 = null;
			A3 = null;
		}

		public static void ReleaseArrays<T1, T2, T3, T4>(ref T1[] A1, ref T2[] A2, ref T3[] A3, ref T4[] A4)
		{
			A1 = null;
			A2 = null;
			A3 = null;
			A4 = null;
		}

		public static void ReleaseArrays<T1, T2, T3, T4, T5>(ref T1[] A1, ref T2[] A2, ref T3[] A3, ref T4[] A4, ref T5[] A5)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4);
			A5 = null;
		}

		public static void ReleaseArrays<T1, T2, T3, T4, T5, T6>(ref T1[] A1, ref T2[] A2, ref T3[] A3, ref T4[] A4, ref T5[] A5, ref T6[] A6)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5);
			A6 = null;
		}

		public static void ReleaseArrays<T1, T2, T3, T4, T5, T6, T7>(ref T1[] A1, ref T2[] A2, ref T3[] A3, ref T4[] A4, ref T5[] A5, ref T6[] A6, ref T7[] A7)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6);
			A7 = null;
		}

		public static void ReleaseArrays<T1, T2, T3, T4, T5, T6, T7, T8>(ref T1[] A1, ref T2[] A2, ref T3[] A3, ref T4[] A4, ref T5[] A5, ref T6[] A6, ref T7[] A7, ref T8[] A8)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6, ref A7);
			A8 = null;
		}

		public static void ReleaseArrays<T1, T2, T3, T4, T5, T6, T7, T8, T9>(ref T1[] A1, ref T2[] A2, ref T3[] A3, ref T4[] A4, ref T5[] A5, ref T6[] A6, ref T7[] A7, ref T8[] A8, ref T9[] A9)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6, ref A7, ref A8);
			A9 = null;
		}

		public static void ReleaseBuffer(ref byte[] Buffer)
		{
			Buffer = null;
		}

		public static void ReleaseString(ref string Str)
		{
			Str = "";
		}

		/// <summary>
		/// True when both buffers hold the same bytes; null and empty count as equal.
		/// </summary>
		public static bool CompareContent(byte[] Buffer1, byte[] Buffer2)
		{
			int Len1 = (Buffer1 != null) ? Buffer1.Length : 0;
			int Len2 = (Buffer2 != null) ? Buffer2.Length : 0;
			if (Len1 != Len2)
			{
				return false;
			}
			for (int I = 0; I < Len1; I++)
			{
				if (Buffer1[I] != Buffer2[I])
				{
					return false;
				}
			}
			return true;
		}

		public static bool CompareMem(byte[] Buffer1, byte[] Buffer2)
		{
			return CompareContent(Buffer1, Buffer2);
		}

		/// <summary>
		/// Compares the tails of both buffers from the given offsets; tails of different length
		/// never match.
		/// </summary>
		public static bool CompareMem(byte[] Buffer1, int Offset1, byte[] Buffer2, int Offset2)
		{
			int Len1 = ((Buffer1 != null) ? Buffer1.Length : 0) - Offset1;
			int Len2 = ((Buffer2 != null) ? Buffer2.Length : 0) - Offset2;
			if (Len1 != Len2 || Len1 < 0)
			{
				return false;
			}
			return CompareMem(Buffer1, Offset1, Buffer2, Offset2, Len1);
		}

		/// <summary>
		/// Compares Size bytes; a range running past either buffer does not match.
		/// </summary>
		public static bool CompareMem(byte[] Buffer1, int Offset1, byte[] Buffer2, int Offset2, int Size)
		{
			if (Size <= 0)
			{
				return true;
			}
			if (Buffer1 == null || Buffer2 == null || Offset1 < 0 || Offset2 < 0 || Offset1 + Size > Buffer1.Length || Offset2 + Size > Buffer2.Length)
			{
				return false;
			}
			for (int I = 0; I < Size; I++)
			{
				if (Buffer1[Offset1 + I] != Buffer2[Offset2 + I])
				{
					return false;
				}
			}
			return true;
		}

		public static bool CompareBufferType(byte[] Buffer1, byte[] Buffer2)
		{
			return CompareContent(Buffer1, Buffer2);
		}

		public static bool CompareAnsiStr(byte[] Str1, byte[] Str2)
		{
			return CompareContent(Str1, Str2);
		}

		/// <summary>
		/// Ordinal, case-sensitive comparison: negative, zero or positive.
		/// </summary>
		public static int CompareStr(string S1, string S2)
		{
			return string.CompareOrdinal(S1 ?? "", S2 ?? "");
		}

		/// <summary>
		/// A copy of the buffer; null gives an empty buffer.
		/// </summary>
		public static byte[] CloneBuffer(byte[] Buffer)
		{
			if (Buffer == null)
			{
				return new byte[0];
			}
			return (byte[])Buffer.Clone();
		}

		public static byte[] CloneBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			if (Count <= 0 || Buffer == null)
			{
				return new byte[0];
			}
			byte[] Result = new byte[Count];
			System.Buffer.BlockCopy(Buffer, StartIndex, Result, 0, Count);
			return Result;
		}

		public static byte[] CloneArray(byte[] Arr)
		{
			return CloneBuffer(Arr);
		}

		public static byte[] SubArray(byte[] Arr, int Index, int Count)
		{
			return CloneBuffer(Arr, Index, Count);
		}

		public static byte[] EmptyBuffer()
		{
			return new byte[0];
		}

		public static byte[] EmptyArray()
		{
			return new byte[0];
		}

		public static int GetLength(byte[] Arr)
		{
			return (Arr != null) ? Arr.Length : 0;
		}

		public static byte[] SBConcatBuffers(byte[] Buffer1, byte[] Buffer2)
		{
			int Len1 = (Buffer1 != null) ? Buffer1.Length : 0;
			int Len2 = (Buffer2 != null) ? Buffer2.Length : 0;
			byte[] Result = new byte[Len1 + Len2];
			Move(Buffer1, 0, Result, 0, Len1);
			Move(Buffer2, 0, Result, Len1, Len2);
			return Result;
		}

		/// <summary>
		/// Sets Count bytes from StartIndex to Value.
		/// </summary>
		public static void FillChar(byte[] Buffer, int Count, byte Value, int StartIndex = 0)
		{
			for (int I = 0; I < Count; I++)
			{
				Buffer[StartIndex + I] = Value;
			}
		}

		public static void ZeroMemory(byte[] Buffer, int StartIndex, int Count)
		{
			if (Count > 0)
			{
				Array.Clear(Buffer, StartIndex, Count);
			}
		}

		/// <summary>
		/// Drops the leading zero bytes; an all-zero buffer gives an empty one.
		/// </summary>
		public static byte[] TrimZeros(byte[] Buffer)
		{
			int Len = (Buffer != null) ? Buffer.Length : 0;
			int I = 0;
			while (I < Len && Buffer[I] == 0)
			{
				I++;
			}
			return CloneBuffer(Buffer, I, Len - I);
		}

		/// <summary>
		/// The bytes in reverse order, in a new buffer.
		/// </summary>
		public static byte[] ChangeByteOrder(byte[] Buffer)
		{
			byte[] Result = CloneBuffer(Buffer);
			Array.Reverse(Result);
			return Result;
		}

		public static int Min(int A, int B)
		{
			return (A < B) ? A : B;
		}

		public static long Min(long A, long B)
		{
			return (A < B) ? A : B;
		}

		public static uint Min(uint A, uint B)
		{
			return (A < B) ? A : B;
		}

		public static long Max(long A, long B)
		{
			return (A > B) ? A : B;
		}

		#endregion

		#region Strings

		/// <summary>
		/// One byte per character, byte for byte (the low byte of each character), so binary
		/// text such as "\u0007\u0080" gives the bytes 07 80. The inverse of StringOfBytes.
		/// </summary>
		public static byte[] BytesOfString(string Str)
		{
			if (string.IsNullOrEmpty(Str))
			{
				return new byte[0];
			}
			byte[] Result = new byte[Str.Length];
			for (int I = 0; I < Str.Length; I++)
			{
				Result[I] = (byte)Str[I];
			}
			return Result;
		}

		public static byte[] BufferTypeOfString(string Str)
		{
			return BytesOfString(Str);
		}

		/// <summary>
		/// One character per byte, byte for byte.
		/// </summary>
		public static string StringOfBytes(byte[] Buffer)
		{
			if (Buffer == null || Buffer.Length == 0)
			{
				return "";
			}
			char[] Chars = new char[Buffer.Length];
			for (int I = 0; I < Buffer.Length; I++)
			{
				Chars[I] = (char)Buffer[I];
			}
			return new string(Chars);
		}

		/// <summary>
		/// The text of UTF-16 (little-endian) bytes.
		/// </summary>
		public static string WideStringOf(byte[] Buffer)
		{
			if (Buffer == null || Buffer.Length == 0)
			{
				return "";
			}
			return Encoding.Unicode.GetString(Buffer, 0, Buffer.Length & ~1);
		}

		/// <summary>
		/// Upper-case hexadecimal text of the bytes.
		/// </summary>
		public static string BinaryToString(byte[] Buffer)
		{
			if (Buffer == null)
			{
				return "";
			}
			StringBuilder Result = new StringBuilder(Buffer.Length * 2);
			for (int I = 0; I < Buffer.Length; I++)
			{
				Result.Append(Buffer[I].ToString("X2"));
			}
			return Result.ToString();
		}

		/// <summary>
		/// Converts hexadecimal text into Buffer. Size is the room in Buffer on entry and the
		/// number of bytes on return; when the room is too small nothing is written and false is
		/// returned. Text of odd length or with a non-hex character gives false.
		/// </summary>
		public static bool StringToBinary(string S, ref byte[] Buffer, ref int Size)
		{
			if (S == null)
			{
				S = "";
			}
			if ((S.Length & 1) != 0)
			{
				return false;
			}
			int Needed = S.Length / 2;
			if (Size < Needed)
			{
				Size = Needed;
				return false;
			}
			byte[] Temp = new byte[Needed];
			for (int I = 0; I < Needed; I++)
			{
				int Hi = HexDigit(S[2 * I]);
				int Lo = HexDigit(S[2 * I + 1]);
				if (Hi < 0 || Lo < 0)
				{
					return false;
				}
				Temp[I] = (byte)((Hi << 4) | Lo);
			}
			Move(Temp, 0, Buffer, 0, Needed);
			Size = Needed;
			return true;
		}

		private static int HexDigit(char C)
		{
			if (C >= '0' && C <= '9')
			{
				return C - '0';
			}
			if (C >= 'A' && C <= 'F')
			{
				return C - 'A' + 10;
			}
			if (C >= 'a' && C <= 'f')
			{
				return C - 'a' + 10;
			}
			return -1;
		}

		public static string IntToHex(int Value, int Digits)
		{
			return Value.ToString("X" + Digits.ToString());
		}

		/// <summary>
		/// Parses a whole decimal number. Code is 0 on success, otherwise the 1-based position
		/// of the first character that is not part of the number.
		/// </summary>
		public static void Val(string S, ref int V, ref int Code)
		{
			if (S == null)
			{
				S = "";
			}
			int I = 0;
			bool Negative = false;
			if (I < S.Length && (S[I] == '-' || S[I] == '+'))
			{
				Negative = S[I] == '-';
				I++;
			}
			int Start = I;
			long Result = 0;
			while (I < S.Length && S[I] >= '0' && S[I] <= '9')
			{
				Result = Result * 10 + (S[I] - '0');
				if (Result > (long)int.MaxValue + 1)
				{
					Code = I + 1;
					return;
				}
				I++;
			}
			if (I < S.Length || I == Start)
			{
				Code = I + 1;
				return;
			}
			if (Negative)
			{
				Result = -Result;
			}
			if (Result > int.MaxValue || Result < int.MinValue)
			{
				Code = I;
				return;
			}
			V = (int)Result;
			Code = 0;
		}

		#endregion

		#region Byte order

		public static uint SwapUInt32(uint Value)
		{
			return (Value >> 24) | ((Value >> 8) & 0xFF00) | ((Value << 8) & 0xFF0000) | (Value << 24);
		}

		public static ulong SwapUInt64(ulong Value)
		{
			return ((ulong)SwapUInt32((uint)Value) << 32) | SwapUInt32((uint)(Value >> 32));
		}

		/// <summary>
		/// Reverses the order of the significant bytes of the value (leading zero bytes are not
		/// counted), so values below 256 are unchanged and 0x0102 gives 0x0201.
		/// </summary>
		public static int SwapSomeInt(int Value)
		{
			uint V = (uint)Value;
			uint Result = 0;
			while (V != 0)
			{
				Result = (Result << 8) | (V & 0xFF);
				V >>= 8;
			}
			return (int)Result;
		}

		public static byte[] GetByteArrayFromByte(byte Value)
		{
			return new byte[] { Value };
		}

		public static byte[] GetBufferTypeFromByte(byte Value)
		{
			return new byte[] { Value };
		}

		public static byte[] GetByteArrayFromWordLE(int Value)
		{
			return new byte[] { (byte)Value, (byte)(Value >> 8) };
		}

		public static byte[] GetByteArrayFromWordBE(int Value)
		{
			return new byte[] { (byte)(Value >> 8), (byte)Value };
		}

		public static byte[] GetByteArrayFromDWordBE(uint Value)
		{
			byte[] Result = new byte[4];
			GetByteArrayFromDWordBE(Value, Result, 0);
			return Result;
		}

		/// <summary>
		/// Writes the value least significant byte first at Index.
		/// </summary>
		public static void GetByteArrayFromDWordLE(uint Value, byte[] Dest, int Index)
		{
			Dest[Index] = (byte)Value;
			Dest[Index + 1] = (byte)(Value >> 8);
			Dest[Index + 2] = (byte)(Value >> 16);
			Dest[Index + 3] = (byte)(Value >> 24);
		}

		public static void GetByteArrayFromDWordBE(uint Value, byte[] Dest, int Index)
		{
			Dest[Index] = (byte)(Value >> 24);
			Dest[Index + 1] = (byte)(Value >> 16);
			Dest[Index + 2] = (byte)(Value >> 8);
			Dest[Index + 3] = (byte)Value;
		}

		/// <summary>
		/// Reads an 8-byte block as two words, each least significant byte first (the layout
		/// of the block ciphers' UIntsToBlock8).
		/// </summary>
		public static void BlockToUInts8(byte[] Buf, ref uint B0, ref uint B1)
		{
			B0 = GetUInt32LE(Buf, 0);
			B1 = GetUInt32LE(Buf, 4);
		}

		/// <summary>
		/// Reads a 16-byte block as four words, each least significant byte first.
		/// </summary>
		public static void BlockToUints16(byte[] Buf, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			B0 = GetUInt32LE(Buf, 0);
			B1 = GetUInt32LE(Buf, 4);
			B2 = GetUInt32LE(Buf, 8);
			B3 = GetUInt32LE(Buf, 12);
		}

		/// <summary>
		/// Places the four bytes of Value at Index, least significant first.
		/// </summary>
		public static void PlaceIntToByteArray(ref byte[] Buffer, int Index, uint Value)
		{
			GetByteArrayFromDWordLE(Value, Buffer, Index);
		}

		#endregion

		#region Big integers

		/// <summary>
		/// Loads a big-endian unsigned number from the whole buffer.
		/// </summary>
		public static void PointerToLInt(ref SBMath.TLInt B, byte[] P)
		{
			PointerToLInt(ref B, P, 0, (P != null) ? P.Length : 0);
		}

		public static void PointerToLInt(ref SBMath.TLInt B, byte[] P, int Size)
		{
			PointerToLInt(ref B, P, 0, Size);
		}

		/// <summary>
		/// Loads Size big-endian bytes from Index as an unsigned number. Leading zero digits
		/// are dropped, but at least one digit is kept.
		/// </summary>
		public static void PointerToLInt(ref SBMath.TLInt B, byte[] P, int Index, int Size)
		{
			if (B == null)
			{
				B = new SBMath.TLInt();
			}
			int Words = (Size + 3) / 4;
			if (Words > B.Digits.Length)
			{
				throw new SBMath.EElMathException("Number too large");
			}
			Array.Clear(B.Digits, 0, B.Digits.Length);
			for (int I = 0; I < Size; I++)
			{
				int Pos = Size - 1 - I;
				B.Digits[I >> 2] |= (uint)P[Index + Pos] << (8 * (I & 3));
			}
			B.Length = Words;
			while (B.Length > 1 && B.Digits[B.Length - 1] == 0)
			{
				B.Length--;
			}
			if (B.Length < 1)
			{
				B.Length = 1;
			}
			B.Sign = false;
		}

		public static void LIntToPointer(SBMath.TLInt B, ref byte[] P)
		{
			int Size = B.Length * 4;
			if (P == null || P.Length < Size)
			{
				SetLength(ref P, Size);
			}
			LIntToPointer(B, ref P, 0, ref Size);
			SetLength(ref P, Size);
		}

		public static void LIntToPointer(SBMath.TLInt B, ref byte[] P, ref int Size)
		{
			LIntToPointer(B, ref P, 0, ref Size);
		}

		/// <summary>
		/// Writes all digits of the number, big-endian, 4 bytes a digit, at Index. Size is the
		/// room on entry and the bytes written (B.Length * 4) on return; when the room is too
		/// small nothing is written and Size gives the room needed.
		/// </summary>
		public static void LIntToPointer(SBMath.TLInt B, ref byte[] P, int Index, ref int Size)
		{
			int Needed = B.Length * 4;
			if (Size < Needed)
			{
				Size = Needed;
				return;
			}
			for (int I = 0; I < B.Length; I++)
			{
				uint D = B.Digits[I];
				int Pos = Index + Needed - 4 * (I + 1);
				P[Pos] = (byte)(D >> 24);
				P[Pos + 1] = (byte)(D >> 16);
				P[Pos + 2] = (byte)(D >> 8);
				P[Pos + 3] = (byte)D;
			}
			Size = Needed;
		}

		/// <summary>
		/// As LIntToPointer, but without the leading zero bytes of the top digit, so the output
		/// is the shortest big-endian form (at least one byte).
		/// </summary>
		public static void LIntToPointerTrunc(SBMath.TLInt B, ref byte[] P, ref int Size)
		{
			int Full = B.Length * 4;
			byte[] Temp = new byte[Full];
			int TempSize = Full;
			LIntToPointer(B, ref Temp, 0, ref TempSize);
			int Skip = 0;
			while (Skip < Full - 1 && Temp[Skip] == 0)
			{
				Skip++;
			}
			int Needed = Full - Skip;
			if (Size < Needed)
			{
				Size = Needed;
				return;
			}
			Move(Temp, Skip, P, 0, Needed);
			Size = Needed;
		}

		#endregion

		#region Time

		/// <summary>
		/// Milliseconds since the system started, wrapping around.
		/// </summary>
		public static int GetTickCount()
		{
			return Environment.TickCount;
		}

		/// <summary>
		/// Milliseconds from Previous to Current, allowing for one wrap-around of the counter.
		/// </summary>
		public static uint TickDiff(uint Previous, uint Current)
		{
			return unchecked(Current - Previous);
		}

		public static double DateTimeToOADate(DateTime Value)
		{
			return Value.ToOADate();
		}

		public static DateTime DateTimeFromOADate(double Value)
		{
			return DateTime.FromOADate(Value);
		}

		/// <summary>
		/// True for the "no date" values: OLE Automation date zero (1899-12-30) and the
		/// default DateTime.
		/// </summary>
		public static bool IsEmptyDateTime(DateTime Value)
		{
			return Value == DateTime.FromOADate(0) || Value == default(DateTime);
		}

		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);

		public static DateTime UnixTimeToDateTime(long Value)
		{
			return UnixEpoch.AddSeconds(Value);
		}

		public static long DateTimeToUnixTime(DateTime Value)
		{
			return (long)Math.Floor((Value - UnixEpoch).TotalSeconds);
		}

		/// <summary>
		/// Parses an ASN.1 UTCTime, "YYMMDDhhmm[ss]" followed by "Z" or an offset "+hhmm" /
		/// "-hhmm". Years 50..99 are 1950..1999, 00..49 are 2000..2049. The result is in UTC, or in
		/// local time when ToLocal is set. Malformed text raises EConvertError.
		/// </summary>
		public static DateTime UTCTimeToDateTime(string UTCTime, bool ToLocal)
		{
			string S = (UTCTime ?? "").Trim();
			int Pos = 0;
			int Year = ReadDigits(S, ref Pos, 2, UTCTime);
			Year += (Year >= 50) ? 1900 : 2000;
			return FinishTime(S, Pos, Year, false, ToLocal, UTCTime);
		}

		/// <summary>
		/// Parses an ASN.1 GeneralizedTime, "YYYYMMDDhh[mm[ss[.fff]]]" optionally followed by
		/// "Z" or an offset. Text without zone is taken as UTC. Malformed text raises
		/// EConvertError.
		/// </summary>
		public static DateTime GeneralizedTimeToDateTime(string GenTime)
		{
			string S = (GenTime ?? "").Trim();
			int Pos = 0;
			int Year = ReadDigits(S, ref Pos, 4, GenTime);
			return FinishTime(S, Pos, Year, true, false, GenTime);
		}

		private static DateTime FinishTime(string S, int Pos, int Year, bool Generalized, bool ToLocal, string Original)
		{
			int Month = ReadDigits(S, ref Pos, 2, Original);
			int Day = ReadDigits(S, ref Pos, 2, Original);
			int Hour = ReadDigits(S, ref Pos, 2, Original);
			int Minute = 0;
			int Second = 0;
			double Fraction = 0;
			if (Generalized)
			{
				if (Pos < S.Length && char.IsDigit(S[Pos]))
				{
					Minute = ReadDigits(S, ref Pos, 2, Original);
					if (Pos < S.Length && char.IsDigit(S[Pos]))
					{
						Second = ReadDigits(S, ref Pos, 2, Original);
					}
				}
				if (Pos < S.Length && (S[Pos] == '.' || S[Pos] == ','))
				{
					int Start = ++Pos;
					while (Pos < S.Length && char.IsDigit(S[Pos]))
					{
						Pos++;
					}
					if (Pos == Start)
					{
						throw new EConvertError("Invalid time: " + Original);
					}
					Fraction = double.Parse("0." + S.Substring(Start, Pos - Start), CultureInfo.InvariantCulture);
				}
			}
			else
			{
				Minute = ReadDigits(S, ref Pos, 2, Original);
				if (Pos < S.Length && char.IsDigit(S[Pos]))
				{
					Second = ReadDigits(S, ref Pos, 2, Original);
				}
			}
			int OffsetMinutes = 0;
			if (Pos < S.Length)
			{
				if (S[Pos] == 'Z' || S[Pos] == 'z')
				{
					Pos++;
				}
				else if (S[Pos] == '+' || S[Pos] == '-')
				{
					int Sign = (S[Pos] == '-') ? -1 : 1;
					Pos++;
					int OffHours = ReadDigits(S, ref Pos, 2, Original);
					int OffMinutes = ReadDigits(S, ref Pos, 2, Original);
					OffsetMinutes = Sign * (OffHours * 60 + OffMinutes);
				}
			}
			else if (!Generalized)
			{
				throw new EConvertError("Invalid time: " + Original);
			}
			if (Pos != S.Length)
			{
				throw new EConvertError("Invalid time: " + Original);
			}
			DateTime Result;
			try
			{
				Result = new DateTime(Year, Month, Day, Hour, Minute, Second);
			}
			catch (ArgumentOutOfRangeException)
			{
				throw new EConvertError("Invalid time: " + Original);
			}
			Result = Result.AddSeconds(Fraction).AddMinutes(-OffsetMinutes);
			if (ToLocal)
			{
				Result = DateTime.SpecifyKind(Result, DateTimeKind.Utc).ToLocalTime();
				Result = DateTime.SpecifyKind(Result, DateTimeKind.Unspecified);
			}
			return Result;
		}

		private static int ReadDigits(string S, ref int Pos, int Count, string Original)
		{
			if (Pos + Count > S.Length)
			{
				throw new EConvertError("Invalid time: " + Original);
			}
			int Result = 0;
			for (int I = 0; I < Count; I++)
			{
				char C = S[Pos + I];
				if (C < '0' || C > '9')
				{
					throw new EConvertError("Invalid time: " + Original);
				}
				Result = Result * 10 + (C - '0');
			}
			Pos += Count;
			return Result;
		}

		/// <summary>
		/// Writes a UTCTime "YYMMDDhhmmssZ". The value is taken as UTC, or as local time to be
		/// converted when FromLocal is set.
		/// </summary>
		public static string DateTimeToUTCTime(DateTime Value, bool FromLocal)
		{
			if (FromLocal)
			{
				Value = DateTime.SpecifyKind(Value, DateTimeKind.Local).ToUniversalTime();
			}
			return Value.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
		}

		/// <summary>
		/// Writes a GeneralizedTime "YYYYMMDDhhmmssZ" of a UTC value.
		/// </summary>
		public static string DateTimeToGeneralizedTime(DateTime Value)
		{
			return Value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
		}

		#endregion

		#region Global objects

		/// <summary>
		/// Keeps a library-wide singleton referenced for the life of the program.
		/// </summary>
		public static void RegisterGlobalObject(object Obj)
		{
			lock (GlobalObjects)
			{
				GlobalObjects.Add(Obj);
			}
		}

		public static void AcquireGlobalLock()
		{
			Monitor.Enter(GlobalLock);
		}

		public static void ReleaseGlobalLock()
		{
			Monitor.Exit(GlobalLock);
		}

		#endregion
	}
}
