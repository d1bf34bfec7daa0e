using System;
using System.Collections.Generic;

namespace Cynotor.Ng.Messaging
{
  /// <summary>
  /// A list of fields of one kind inside an IE, such as the phone numbers of a contact. Wire
  /// format: 4-byte big-endian element count, then each element as its own field encodes it.
  /// </summary>
  public class CFieldArray<T> : List<T>, IField, IClearable where T : IField, IClearable, new()
  {
    void IClearable.Clear()
    {
      base.Clear();
    }

    public Boolean Encode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length < iBufferPos + 4)
      {
        return false;
      }
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Count >> 24));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Count >> 16));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Count >> 8));
      Buffer.SetByte(aBuffer, iBufferPos++, (Byte)(Count & 0xFF));
      foreach (T item in this)
      {
        if (!item.Encode(ref aBuffer, ref iBufferPos))
        {
          return false;
        }
      }
      return true;
    }

    public Boolean Decode(ref Byte[] aBuffer, ref Int32 iBufferPos)
    {
      if (aBuffer.Length - iBufferPos < 4)
      {
        return false;
      }
      Int32 iCount = (aBuffer[iBufferPos] << 24)
        + (aBuffer[iBufferPos + 1] << 16)
        + (aBuffer[iBufferPos + 2] << 8)
        + (aBuffer[iBufferPos + 3]);
      iBufferPos += 4;
      // Each element takes at least one byte, so a count beyond the remaining bytes is corrupt.
      if (iCount < 0 || iCount > aBuffer.Length - iBufferPos)
      {
        return false;
      }
      base.Clear();
      for (Int32 i = 0; i < iCount; i++)
      {
        T item = new T();
        if (!item.Decode(ref aBuffer, ref iBufferPos))
        {
          return false;
        }
        Add(item);
      }
      return true;
    }
  }
}
