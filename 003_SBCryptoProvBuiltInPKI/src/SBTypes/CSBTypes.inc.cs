/*
 * Declares holder classes that each carry exactly one public, static, mutable field named Value,
 * covering arrays, streams, characters, integers of several widths and object slots. Fields start
 * at null, zero or their type's default. Because they are static, a stored value is shared by all
 * code in the process until it is reassigned, and nothing here synchronizes access. Classes with
 * the same field type, such as ByteArray, TBytes and BufferType, remain independent fields.
 */
using SBUtils;

using System;
using System.IO;
using System.Security.Cryptography;

namespace SBTypes {
/// <summary>
/// UnicodeString keeps a .NET string, while AnsiString below keeps a byte array; nothing here
/// converts between them.
/// </summary>
internal static class UnicodeString {
public static string Value = null;
} // UnicodeString

internal static class AnsiString {
public static byte[] Value = null;
} // AnsiString

internal static class ByteArray {
public static byte[] Value = null;
} // ByteArray

internal static class PByteArray {
public static byte[] Value = null;
} // PByteArray

internal static class LongWordArray {
public static uint[] Value = null;
} // LongWordArray

internal static class WordArray {
public static ushort[] Value = null;
} // WordArray

/// <summary>
/// CharArray and WideCharArray both hold char[], just as StringArray and WideStringArray both hold
/// string[].
/// </summary>
internal static class CharArray {
public static char[] Value = null;
} // CharArray

internal static class WideCharArray {
public static char[] Value = null;
} // WideCharArray

internal static class ShortIntArray {
public static sbyte[] Value = null;
} // ShortIntArray

internal static class SmallIntArray {
public static short[] Value = null;
} // SmallIntArray

internal static class IntegerArray {
public static int[] Value = null;
} // IntegerArray

internal static class UInt32Array {
public static uint[] Value = null;
} // UInt32Array

internal static class Int64Array {
public static long[] Value = null;
} // Int64Array

internal static class UInt64Array {
public static ulong[] Value = null;
} // UInt64Array

/// <summary>
/// A jagged array: each inner byte[] has its own length, and each starts null once the outer array
/// is allocated with new.
/// </summary>
internal static class ArrayOfByteArray {
public static byte[][] Value = null;
} // ArrayOfByteArray

internal static class IntPtrArray {
public static IntPtr[] Value = null;
} // IntPtrArray

internal static class ObjectArray {
public static object[] Value = null;
} // ObjectArray

internal static class BooleanArray {
public static bool[] Value = null;
} // BooleanArray

internal static class StringArray {
public static string[] Value = null;
} // StringArray

internal static class WideStringArray {
public static string[] Value = null;
} // WideStringArray

internal static class BufferType {
public static byte[] Value = null;
} // BufferType

internal static class BufferElementType {
/// <summary>
/// BufferElementType, UTF8, UCHAR and AnsiChar each hold a single byte starting at 0.
/// </summary>
public static byte Value = Convert.ToByte(0);
} // BufferElementType

internal static class UTF32 {
public static uint Value = Convert.ToUInt32(0);
} // UTF32

internal static class UTF16 {
public static ushort Value = Convert.ToUInt16(0);
} // UTF16

internal static class UTF8 {
public static byte Value = Convert.ToByte(0);
} // UTF8

/// <summary>
/// The input and output stream slots are separate fields of the same Stream type; storing a stream
/// in one does not set the other.
/// </summary>
internal static class TElInputStream {
public static System.IO.Stream Value = null;
} // TElInputStream

internal static class TElOutputStream {
public static System.IO.Stream Value = null;
} // TElOutputStream

/// <summary>
/// new System.DateTime() is the zero-tick value, the same as default(DateTime).
/// </summary>
internal static class TElDateTime {
public static System.DateTime Value = new System.DateTime();
} // TElDateTime

internal static class TBytes {
public static byte[] Value = null;
} // TBytes

internal static class AnsiChar {
public static byte Value = Convert.ToByte(0);
} // AnsiChar

internal static class TObject {
public static object Value = null;
} // TObject

/// <summary>
/// TInterfacedObject holds a plain object; no interface is required of what is stored.
/// </summary>
internal static class TInterfacedObject {
public static object Value = null;
} // TInterfacedObject

internal static class TByteArray {
public static byte[] Value = null;
} // TByteArray

internal static class TWordArray {
public static ushort[] Value = null;
} // TWordArray

internal static class TLongWordArray {
public static uint[] Value = null;
} // TLongWordArray

internal static class TInt64Array {
public static long[] Value = null;
} // TInt64Array

/// <summary>
/// Convert.ToChar(0) yields the NUL character.
/// </summary>
internal static class WCHAR {
public static char Value = Convert.ToChar(0);
} // WCHAR

internal static class DWORD {
public static uint Value = Convert.ToUInt32(0);
} // DWORD

/// <summary>
/// BOOL is a uint field starting at 0, not a bool.
/// </summary>
internal static class BOOL {
public static uint Value = Convert.ToUInt32(0);
} // BOOL

internal static class UCHAR {
public static byte Value = Convert.ToByte(0);
} // UCHAR

internal static class SHORT {
public static short Value = Convert.ToInt16(0);
} // SHORT

internal static class INT {
public static int Value = Convert.ToInt32(0);
} // INT

internal static class UINT {
public static uint Value = Convert.ToUInt32(0);
} // UINT

internal static class ULONG {
public static uint Value = Convert.ToUInt32(0);
} // ULONG

internal static class LCID {
public static uint Value = Convert.ToUInt32(0);
} // LCID

internal static class LANGID {
public static ushort Value = Convert.ToUInt16(0);
} // LANGID

/// <summary>
/// THandle, HModule and TPtrHandle are 64-bit long fields whatever the process bitness.
/// </summary>
internal static class THandle {
public static long Value = Convert.ToInt64(0);
} // THandle

internal static class HModule {
public static long Value = Convert.ToInt64(0);
} // HModule

/// <summary>
/// PtrInt and PtrUInt are 32-bit. The 64-bit variants below are both signed long, including
/// PtrUInt64.
/// </summary>
internal static class PtrInt {
public static int Value = Convert.ToInt32(0);
} // PtrInt

internal static class PtrUInt {
public static uint Value = Convert.ToUInt32(0);
} // PtrUInt

internal static class PtrInt64 {
public static long Value = Convert.ToInt64(0);
} // PtrInt64

internal static class PtrUInt64 {
public static long Value = Convert.ToInt64(0);
} // PtrUInt64

internal static class TPtrHandle {
public static long Value = Convert.ToInt64(0);
} // TPtrHandle

/// <summary>
/// Holds an array of TSBLongwordPair elements, null until assigned.
/// </summary>
internal static class TSBArrayOfPairs {
public static TSBLongwordPair[] Value = null;
} // TSBArrayOfPairs

internal static class TSBInteger {
public static int Value = Convert.ToInt32(0);
} // TSBInteger

internal static class TSBLong {
public static long Value = Convert.ToInt64(0);
} // TSBLong

internal static class TSBString {
public static string Value = null;
} // TSBString

internal static class TSBObject {
public static object Value = null;
} // TSBObject

/// <summary>
/// Holds a byte array, null at start.
/// </summary>
internal static class imparrtypeut1 {
public static byte[] Value = null;
} // imparrtypeut1

} // namespace
