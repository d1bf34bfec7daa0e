/*
 * Defines field types that each hold one value and write it to, or read it from, a byte buffer at
 * a moving position. All multi-byte numbers are big-endian. Encode and Decode take the buffer and
 * the position by reference, and on success they move the position past the field. Every Encode
 * checks for room before writing, so a false return leaves the position unchanged. Strings, binary
 * data and nested messages carry a 4-byte length prefix, and strings also end with a zero byte
 * that the prefix counts. Implicit conversions let callers assign plain values to fields and read
 * them back.
 */
using System;
using System.Text;

namespace Cynotor.Ng.Messaging
{
  /// <summary>
  /// Stringfelder
  /// </summary>
  public class CStringField : IField, IClearable
  {
    /// <summary>
    /// One encoder per field instance serves both Encode and Decode.
    /// </summary>
    private UTF8Encoding _encoding = new UTF8Encoding();

    /// <summary>
    /// A null string stays null here; Encode later replaces it with an empty string.
    /// </summary>
    public static implicit operator CStringField(string value)
    {
      return new CStringField() { Value = value };
    }

    /// <summary>
    /// Returns Value as it is, so the result may be null.
    /// </summary>
    public static implicit operator string(CStringField value)
    {
      return value.Value;
    }

    /// <summary>
    /// Maps a null Value to an empty string so callers never get null.
    /// </summary>
    public override string ToString()
    {
      return (null != Value) ? Value : string.Empty;
    }

    public void Clear()
    {
      Value = string.Empty;
    }

    /// <summary>
    /// Layout: 4-byte length, the UTF-8 bytes, then one zero byte, with the length counting the
    /// zero. For example, "ab" becomes 00 00 00 03 61 62 00, which is 7 bytes. A null Value is set
    /// to empty for good and encodes as 00 00 00 01 00.
    /// </summary>
    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (Value == null)
      {
        Value = string.Empty;
      }
      Byte[] aByteField = _encoding.GetBytes(Value);

      // Needs room for the prefix, the text bytes and the terminator; with "ab" at position 10 the
      // buffer must hold at least 17 bytes.
      if (aBuffer.Length < iBufferPos + 4 + aByteField.Length + 1)
      {
        return false;
      }

      // The prefix is length plus one, so the receiver can check that the last counted byte is the
      // terminator.
      Buffer.SetByte(aBuffer, iBufferPos, (Byte)((aByteField.Length + 1) >> 24));
      Buffer.SetByte(aBuffer, iBufferPos + 1, (Byte)((aByteField.Length + 1) >> 16));
      Buffer.SetByte(aBuffer, iBufferPos + 2, (Byte)((aByteField.Length + 1) >> 8));
      Buffer.SetByte(aBuffer, iBufferPos + 3, (Byte)((aByteField.Length + 1) & 0xFF));
      iBufferPos += 4;

      Buffer.BlockCopy(aByteField, 0, aBuffer, iBufferPos, aByteField.Length);
      iBufferPos += aByteField.Length;
      Buffer.SetByte(aBuffer, iBufferPos, 0);
      iBufferPos += 1;
      return true;
    }

    /// <summary>
    /// Reverses Encode. The length read includes the terminator, and only that many bytes minus one
    /// become the string.
    /// </summary>
    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 4)
      {
        return false;
      }
      // A first byte of 0x80 or more lands in the sign bit and gives a negative length, which the
      // check below rejects.
      Int32 iLength = (aBuffer[iBufferPos + 0] << 24)
        + (aBuffer[iBufferPos + 1] << 16)
        + (aBuffer[iBufferPos + 2] << 8)
        + (aBuffer[iBufferPos + 3]);
      // The position moves past the prefix before the checks, so a false return after this point
      // leaves it 4 bytes further on.
      iBufferPos += 4;

      // Even an empty string carries its terminator, so a valid length is at least 1.
      if (iLength <= 0)
      {
        return false;
      }
      // The counted bytes, terminator included, must all lie inside the buffer.
      if (iLength > aBuffer.Length - iBufferPos)
      {
        return false;
      }
      // The last counted byte must be the zero terminator; otherwise the frame is rejected.
      if (aBuffer[iBufferPos + iLength - 1] != 0)
      {
        return false;
      }
      // Drops the terminator. A zero byte earlier in the field would be kept inside the string.
      Value = _encoding.GetString(aBuffer, iBufferPos, iLength - 1);
      iBufferPos += iLength;
      return true;
    }

    public String Value { get; set; }
  }

  /// <summary>
  /// Has the same wire form and behaviour as CStringField; only ToString differs.
  /// </summary>
  public class CPasswordField : CStringField
  {

    /// <summary>
    /// The conversions are declared again so that assigning a string produces a CPasswordField and
    /// not a plain string field.
    /// </summary>
    public static implicit operator CPasswordField(string value)
    {
      return new CPasswordField() { Value = value };
    }

    public static implicit operator string(CPasswordField value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      // Returns a fixed mask whatever the length, so the text never reaches logs through ToString.
      return "*****";
    }
  }
  /// <summary>
  /// Bytefelder
  /// </summary>
  public class CByteField : IField, IClearable
  {
    /// <summary>
    /// Holds one raw byte on the wire, with no prefix.
    /// </summary>
    public static implicit operator CByteField(Byte value)
    {
      return new CByteField() { Value = value };
    }

    public static implicit operator Byte(CByteField value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      return this.Value.ToString();
    }

    public void Clear()
    {
      this.Value = 0;
    }

    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 1)
      {
        return false;
      }
      // The post-increment writes at the current position and then moves it by one.
      Buffer.SetByte(aBuffer, iBufferPos++, Value);
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 1)
      {
        return false;
      }
      Value = aBuffer[iBufferPos++];
      return true;
    }

    public Byte Value { get; set; }
  }

  /// <summary>
  /// Felder
  /// </summary>
  public class CIntField : IField, IClearable
  {
    /// <summary>
    /// Accepts int and short; a short widens to Int32 and keeps its sign.
    /// </summary>
    public static implicit operator CIntField(int value)
    {
      return new CIntField() { Value = value };
    }

    public static implicit operator CIntField(short value)
    {
      return new CIntField() { Value = value };
    }

    public static implicit operator Int32(CIntField value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      return this.Value.ToString();
    }

    public void Clear()
    {
      this.Value = 0;
    }

    /// <summary>
    /// This is an explicit interface implementation, so Encode and Decode are reached only through
    /// an IField reference. For example, 258 becomes 00 00 01 02 and -1 becomes FF FF FF FF.
    /// </summary>
    Boolean IField.Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 4)
      {
        return false;
      }
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value >> 24));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value >> 16));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value >> 8));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value & 0xFF));
      return true;
    }

    Boolean IField.Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 4)
      {
        return false;
      }
      // The first byte shifted by 24 fills the sign bit, so FF FF FF FE decodes back to -2.
      Value = (aBuffer[iBufferPos++] & 0xFF) << 24
        | (aBuffer[iBufferPos++] & 0xFF) << 16
        | (aBuffer[iBufferPos++] & 0xFF) << 8
        | (aBuffer[iBufferPos++] & 0xFF);
      return true;
    }

    public Int32 Value { get; set; }
  }

  /// <summary>
  /// IP-Adress entry
  /// </summary>
  public class CIpAddressField : IField, IClearable
  {
    /// <summary>
    /// Conv to string.
    /// </summary>
    /// <returns>IP Adress string</returns>
    public override string ToString()
    {
      // Value starts as null, so Value, Clear or Decode must set it before ToString or Encode is
      // called.
      return this.Value.DisplayName;
    }

    /// <summary>
    /// clear field to 0
    /// </summary>
    public void Clear()
    {
      // After Clear, Encode writes four zero bytes.
      this.Value = new Windows.Networking.HostName("0.0.0.0");
    }

    /// <summary>
    /// Encode field inti byte array.
    /// Adress will be serailized as array 4 bytes.
    /// </summary>
    /// <param name="aBuffer">array of bytes we're writting to</param>
    /// <param name="iBufferPos">position inti array we are writing to</param>
    /// <returns>true - okay, false: buffer too small.</returns>
    public bool Encode(ref byte[] aBuffer, ref int iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 4)
      {
        return false;
      }
      string[] aPath = Value.DisplayName.Split(new char[] { '.' } );
      byte[] aIdentifier = new byte[4];
 
      aIdentifier[0] = System.Convert.ToByte(aPath[0]);
      aIdentifier[1] = System.Convert.ToByte(aPath[1]);
      aIdentifier[2] = System.Convert.ToByte(aPath[2]);
      aIdentifier[3] = System.Convert.ToByte(aPath[3]);
      Buffer.BlockCopy(aIdentifier, 0, aBuffer, iBufferPos, 4);
      iBufferPos += 4;
      return true;
    }
    
    /// <summary>
    /// Decode telegram telling us the remote adress.
    /// </summary>
    /// <param name="aBuffer">Buffer to decode</param>
    /// <param name="iBufferPos">position within the buffer</param>
    /// <returns>true - okay, false: decoding error.</returns>
    public bool Decode(ref byte[] aBuffer, ref int iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 4)
      {
        return false;
      }
      Byte[] aIdentifier = new Byte[4];
      Buffer.BlockCopy(aBuffer, iBufferPos, aIdentifier, 0, 4);
      iBufferPos += 4;
      Value  = new Windows.Networking.HostName(string.Format("{0}.{1}.{2}.{3}",
                                                            aIdentifier[0],
                                                                                 aIdentifier[1],
                                                                                 aIdentifier[2],
                                                                                 aIdentifier[3]));
      return true;
    }

    /// <summary>
    /// Access to ip adading as string.
    /// </summary>
    public Windows.Networking.HostName Value { get; set; }
  }

  /// <summary>
  /// Decimal field
  /// </summary>
  public class CDecimalField : IField, IClearable
  {
    /// <summary>
    /// The decimal is stored as _i64Factor / 10^_uiScale; both start at 0, which gives a Value of
    /// 0.
    /// </summary>
    private Int64 _i64Factor = 0;
    private UInt32 _uiScale = 0;

    /// <summary>
    /// Convert.ToDecimal throws OverflowException for NaN, infinity or magnitudes beyond decimal.
    /// </summary>
    public static implicit operator CDecimalField(double value)
    {
      return new CDecimalField() { Value = System.Convert.ToDecimal(value) };
    }

    public static implicit operator CDecimalField(decimal value)
    {
      return new CDecimalField() { Value = value };
    }

    public static implicit operator decimal(CDecimalField value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      return this.Value.ToString();
    }

    public void Clear()
    {
      this.Value = 0;
    }

    /// <summary>
    /// Writes 12 bytes: the 8-byte factor, then the 4-byte scale.
    /// </summary>
    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 12)
      {
        return false;
      }
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)((Int64)_i64Factor >> 56));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)((Int64)_i64Factor >> 48));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)((Int64)_i64Factor >> 40));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)((Int64)_i64Factor >> 32));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)((Int64)_i64Factor >> 24));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)((Int64)_i64Factor >> 16));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)((Int64)_i64Factor >> 8));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)((Int64)_i64Factor & 0xFF));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(_uiScale >> 24));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(_uiScale >> 16));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(_uiScale >> 8));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(_uiScale & 0xFF));
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 12)
      {
        return false;
      }
      // Factor and scale are kept exactly as read, so a sender may use a scale other than the 6
      // that the setter writes.
      _i64Factor = 0
        | (Int64)((Int64)aBuffer[iBufferPos++] & 0xFF) << 56
        | (Int64)((Int64)aBuffer[iBufferPos++] & 0xFF) << 48
        | (Int64)((Int64)aBuffer[iBufferPos++] & 0xFF) << 40
        | (Int64)((Int64)aBuffer[iBufferPos++] & 0xFF) << 32
        | (Int64)((Int64)aBuffer[iBufferPos++] & 0xFF) << 24
        | (Int64)((Int64)aBuffer[iBufferPos++] & 0xFF) << 16
        | (Int64)((Int64)aBuffer[iBufferPos++] & 0xFF) << 8
        | (Int64)((Int64)aBuffer[iBufferPos++] & 0xFF);
      // The scale is unsigned, so it can be as large as 4294967295.
      _uiScale = 0
        | (UInt32)((UInt32)aBuffer[iBufferPos++] & 0xFF) << 24
        | (UInt32)((UInt32)aBuffer[iBufferPos++] & 0xFF) << 16
        | (UInt32)((UInt32)aBuffer[iBufferPos++] & 0xFF) << 8
        | (UInt32)((UInt32)aBuffer[iBufferPos++] & 0xFF);
      return true;
    }

    public Decimal Value
    {
      get
      {
        // Builds 10^scale in a double by repeated multiplication and stops once it reaches
        // infinity, so a huge scale ends the loop early and divides the factor down to 0. For
        // example, factor 1234567 with scale 6 gives 1.234567.
        Double fFactor = 1.0;
        for (Int64 i = 0; i < this._uiScale && !Double.IsInfinity(fFactor); ++i)
        {
          fFactor *= 10.0;
        }
        return System.Convert.ToDecimal((Double)this._i64Factor / fFactor);

      }
      set
      {
        // Always stores six decimal places and rounds half away from zero. For example, 1.2345675
        // * 1e6 + 0.5 = 1234568, and 0.1234567 becomes 123457, so any seventh digit is lost.
        Double factor = Decimal.ToDouble(value);
        _uiScale = 6;
        // Zero takes the else branch: -0.5 cast to Int64 truncates to 0, so zero stays exact.
        if (value > 0)
        {
          _i64Factor = (Int64)(factor * 1000000.0 + 0.5);
        }
        else
        {
          _i64Factor = (Int64)(factor * 1000000.0 - 0.5);
        }
      }
    }
  }


  /// <summary>
  /// Unsigned int filed.
  /// </summary>
  public class CUIntField : IField, IClearable
  {
    /// <summary>
    /// Uses the same 4-byte big-endian layout as CIntField without a sign, so 0xFFFFFFFF travels as
    /// FF FF FF FF and decodes to 4294967295.
    /// </summary>
    public static implicit operator CUIntField(UInt32 value)
    {
      return new CUIntField() { Value = value };
    }

    public static implicit operator UInt32(CUIntField value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      return this.Value.ToString();
    }

    public void Clear()
    {
      this.Value = 0;
    }

    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 4)
      {
        return false;
      }
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value >> 24));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value >> 16));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value >> 8));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value & 0xFF));
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 4)
      {
        return false;
      }
      // The bytes are widened to UInt32 before shifting, so the top byte never turns into a sign.
      Value = (UInt32)((UInt32)(aBuffer[iBufferPos++] & 0xFF) << 24
        | (UInt32)(aBuffer[iBufferPos++] & 0xFF) << 16
        | (UInt32)(aBuffer[iBufferPos++] & 0xFF) << 8
        | (UInt32)(aBuffer[iBufferPos++] & 0xFF));
      return true;
    }

    public UInt32 Value { get; set; }
  }

  /// <summary>
  /// Enumeration field, sent as its numeric value like CIntField (4 bytes big-endian).
  /// </summary>
  public class CEnumField<T> : IField, IClearable where T : struct, Enum
  {
    /// <summary>
    /// The wire form matches CIntField: the enum's number in 4 big-endian bytes.
    /// </summary>
    public static implicit operator CEnumField<T>(T value)
    {
      return new CEnumField<T>() { Value = value };
    }

    public static implicit operator T(CEnumField<T> value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      return this.Value.ToString();
    }

    public void Clear()
    {
      this.Value = default(T);
    }

    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 4)
      {
        return false;
      }
      // Convert.ToInt32 throws OverflowException for enums whose underlying value doesn't fit in
      // Int32.
      Int32 iValue = System.Convert.ToInt32(Value);
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iValue >> 24));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iValue >> 16));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iValue >> 8));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iValue & 0xFF));
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 4)
      {
        return false;
      }
      Int32 iValue = (aBuffer[iBufferPos++] & 0xFF) << 24
        | (aBuffer[iBufferPos++] & 0xFF) << 16
        | (aBuffer[iBufferPos++] & 0xFF) << 8
        | (aBuffer[iBufferPos++] & 0xFF);
      // Enum.ToObject accepts numbers that no enum member names, so undefined values come through
      // as they are.
      Value = (T)Enum.ToObject(typeof(T), iValue);
      return true;
    }

    public T Value { get; set; }
  }

  /// <summary>
  /// Boolean field, sent as one byte: 1 for true, 0 for false.
  /// </summary>
  public class CBoolField : IField, IClearable
  {
    /// <summary>
    /// Uses one byte on the wire, holding 1 or 0.
    /// </summary>
    public static implicit operator CBoolField(bool value)
    {
      return new CBoolField() { Value = value };
    }

    public static implicit operator bool(CBoolField value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      return this.Value.ToString();
    }

    public void Clear()
    {
      this.Value = false;
    }

    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 1)
      {
        return false;
      }
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value ? 1 : 0));
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 1)
      {
        return false;
      }
      // Any nonzero byte reads as true, not only 1.
      Value = aBuffer[iBufferPos++] != 0;
      return true;
    }

    public Boolean Value { get; set; }
  }

  /// <summary>
  /// Signed 64-bit field, 8 bytes big-endian.
  /// </summary>
  public class CInt64Field : IField, IClearable
  {
    public static implicit operator CInt64Field(Int64 value)
    {
      return new CInt64Field() { Value = value };
    }

    public static implicit operator Int64(CInt64Field value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      return this.Value.ToString();
    }

    public void Clear()
    {
      this.Value = 0;
    }

    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 8)
      {
        return false;
      }
      // Shifts from 56 down to 0 in steps of 8, writing the highest byte first; for example, 1
      // becomes seven 00 bytes followed by 01.
      for (int iShift = 56; iShift >= 0; iShift -= 8)
      {
        Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value >> iShift));
      }
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 8)
      {
        return false;
      }
      Int64 i64Value = 0;
      for (int i = 0; i < 8; i++)
      {
        // Each step shifts the result left and adds the next byte, so the first byte ends up on
        // top. A first byte of 0x80 or more gives a negative value.
        i64Value = (i64Value << 8) | aBuffer[iBufferPos++];
      }
      Value = i64Value;
      return true;
    }

    public Int64 Value { get; set; }
  }

  /// <summary>
  /// Unsigned 64-bit field, 8 bytes big-endian.
  /// </summary>
  public class CUInt64Field : IField, IClearable
  {
    public static implicit operator CUInt64Field(UInt64 value)
    {
      return new CUInt64Field() { Value = value };
    }

    public static implicit operator UInt64(CUInt64Field value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      return this.Value.ToString();
    }

    public void Clear()
    {
      this.Value = 0;
    }

    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 8)
      {
        return false;
      }
      for (int iShift = 56; iShift >= 0; iShift -= 8)
      {
        Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Value >> iShift));
      }
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 8)
      {
        return false;
      }
      UInt64 ui64Value = 0;
      for (int i = 0; i < 8; i++)
      {
        // Same accumulation as the signed form, but in UInt64, so FF repeated eight times gives
        // 18446744073709551615.
        ui64Value = (ui64Value << 8) | aBuffer[iBufferPos++];
      }
      Value = ui64Value;
      return true;
    }

    public UInt64 Value { get; set; }
  }

  /// <summary>
  /// Binary field: 4-byte big-endian length, then the bytes. Value may be longer than the data;
  /// BufferLength counts the bytes that belong to the field.
  /// </summary>
  public class CBinaryField : IField, IClearable
  {
    /// <summary>
    /// A message put into a binary field travels as its encoded bytes.
    /// </summary>
    public static implicit operator CBinaryField(CMessage message)
    {
      // The message is encoded at conversion time and its bytes copied, so later changes to the
      // message do not reach the field.
      message.Encode();
      CBinaryField cField = new CBinaryField();
      cField.Set(message.EncodedBuffer, message.EncodedBufferSize);
      return cField;
    }

    public override string ToString()
    {
      return string.Format("{0} bytes", BufferLength);
    }

    public void Clear()
    {
      // An empty array with length 0 encodes as the 4-byte prefix 00 00 00 00 alone.
      Value = new Byte[0];
      BufferLength = 0;
    }

    /// <summary>
    /// Copies the first length bytes of buffer into the field.
    /// </summary>
    public void Set(Byte[] buffer, Int32 length)
    {
      // Copies only the first length bytes. A length larger than the buffer makes BlockCopy throw
      // ArgumentException.
      Byte[] aCopy = new Byte[length];
      Buffer.BlockCopy(buffer, 0, aCopy, 0, length);
      Value = aCopy;
      BufferLength = length;
    }

    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      // BufferLength, not Value.Length, decides what is sent, and a null Value is sent as zero
      // length. Because BufferLength is changed only by Set, Clear and Decode, assigning Value
      // directly does not update it.
      Int32 iLength = (Value == null) ? 0 : BufferLength;
      if (aBuffer.Length < iBufferPos + 4 + iLength)
      {
        return false;
      }
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iLength >> 24));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iLength >> 16));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iLength >> 8));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iLength & 0xFF));
      if (iLength > 0)
      {
        Buffer.BlockCopy(Value, 0, aBuffer, iBufferPos, iLength);
        iBufferPos += iLength;
      }
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 4)
      {
        return false;
      }
      // Unlike the string field, the position moves only after the length passes its checks, so a
      // false return leaves it unchanged.
      Int32 iLength = (aBuffer[iBufferPos] << 24)
        + (aBuffer[iBufferPos + 1] << 16)
        + (aBuffer[iBufferPos + 2] << 8)
        + (aBuffer[iBufferPos + 3]);
      // Rejects a negative length from a high first byte, and any length that runs past the
      // buffer's end.
      if (iLength < 0 || iLength > aBuffer.Length - iBufferPos - 4)
      {
        return false;
      }
      iBufferPos += 4;
      // For example, 00 00 00 03 AA BB CC gives Value {AA, BB, CC}, BufferLength 3, and moves the
      // position by 7.
      Byte[] aValue = new Byte[iLength];
      Buffer.BlockCopy(aBuffer, iBufferPos, aValue, 0, iLength);
      iBufferPos += iLength;
      Value = aValue;
      BufferLength = iLength;
      return true;
    }

    public Byte[] Value { get; set; }

    public Int32 BufferLength { get; private set; }
  }

  /// <summary>
  /// Field holding a whole message, sent like a binary field: 4-byte big-endian length, then the
  /// encoded message. The message is created on first use.
  /// </summary>
  public class CMessageField<T> : IField, IClearable where T : CMessage, new()
  {
    /// <summary>
    /// _Value is created on first read of Value. _OwnBufferOf records which message instance has
    /// already been moved off the shared encode buffer, so that switch is made once per instance.
    /// </summary>
    private T _Value;
    private T _OwnBufferOf;

    public static implicit operator CMessageField<T>(T value)
    {
      return new CMessageField<T>() { Value = value };
    }

    public static implicit operator T(CMessageField<T> value)
    {
      return value.Value;
    }

    public override string ToString()
    {
      return (null != _Value) ? _Value.ToString() : string.Empty;
    }

    /// <summary>
    /// Lets go of the message, which may be a sender's own, still to be sent again; the next
    /// decode gets a fresh one.
    /// </summary>
    public void Clear()
    {
      _Value = null;
      _OwnBufferOf = null;
    }

    /// <summary>
    /// Reading Value creates a default message when none is set, so an empty field still encodes a
    /// message.
    /// </summary>
    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      // An enclosing message, at any depth, may be encoding into the shared buffer; the inner
      // message gets a buffer of its own, so its encoding does not overwrite the outer one.
      if (!ReferenceEquals(_OwnBufferOf, Value))
      {
        Value.DisableSharedEncodeBuffer = true;
        _OwnBufferOf = Value;
      }
      // The inner message is encoded before the room check, so a false return still leaves it
      // encoded.
      Value.Encode();
      Int32 iLength = Value.EncodedBufferSize;
      if (aBuffer.Length < iBufferPos + 4 + iLength)
      {
        return false;
      }
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iLength >> 24));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iLength >> 16));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iLength >> 8));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(iLength & 0xFF));
      // Copies EncodedBufferSize bytes of the inner encoded buffer after the 4-byte prefix.
      Buffer.BlockCopy(Value.EncodedBuffer, 0, aBuffer, iBufferPos, iLength);
      iBufferPos += iLength;
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 4)
      {
        return false;
      }
      Int32 iLength = (aBuffer[iBufferPos] << 24)
        + (aBuffer[iBufferPos + 1] << 16)
        + (aBuffer[iBufferPos + 2] << 8)
        + (aBuffer[iBufferPos + 3]);
      // Same bounds rule as the binary field: the length may not be negative or reach past the
      // buffer's end.
      if (iLength < 0 || iLength > aBuffer.Length - iBufferPos - 4)
      {
        return false;
      }
      iBufferPos += 4;
      // A zero length resets the held message, creating one through Value if needed, and consumes
      // only the prefix.
      if (iLength == 0)
      {
        // A message without any present IE encodes to nothing.
        Value.Clear();
        return true;
      }
      // The bytes are copied into their own array because the message's Decode is handed only a
      // buffer and a length, so it reads from offset 0.
      Byte[] aMessage = new Byte[iLength];
      Buffer.BlockCopy(aBuffer, iBufferPos, aMessage, 0, iLength);
      iBufferPos += iLength;
      // The position is already past the field, so a failed inner decode still leaves it moved.
      return Value.Decode(aMessage, iLength);
    }

    public T Value
    {
      get
      {
        // Lazy creation means reading Value never returns null unless null was assigned through
        // the setter.
        if (_Value == null)
        {
          _Value = new T();
        }
        return _Value;
      }
      set
      {
        _Value = value;
      }
    }
  }
}
