/*
 * Builds ASN.1 encodings in two styles. In the streaming style, the asn1Add* routines push
 * identifier, length and content bytes through the shared asn1WriteFunc callback, which must be
 * assigned before any of them runs. A constructed tag opened with Size 0 gets an indefinite
 * length, and a later asn1CloseConstrained call must write its end-of-contents octets. In the
 * buffer style, the Write* functions return complete definite-length encodings, and
 * WritePrimitiveSeq nests them by concatenation under one header whose length comes from
 * WriteSize. EquList is shared static state: asn1AddTypeEqu appends tag equivalences to it and
 * IsUniType resolves tags through it.
 */
namespace SBASN1 {

public partial class __Global {
  /// <summary>
  /// Universal-class tag numbers. asn1T61String and asn1TeletexStr share the value 20.
  /// </summary>
  public const int asn1Boolean = 1;
  public const int asn1Integer = 2;
  public const int asn1BitStr = 3;
  public const int asn1OctetStr = 4;
  public const int asn1NULL = 5;
  public const int asn1Object = 6;
  public const int asn1Real = 9;
  public const int asn1Enumerated = 10;
  public const int asn1UTF8String = 12;
  public const int asn1Sequence = 16;
  public const int asn1Set = 17;
  public const int asn1NumericStr = 18;
  public const int asn1PrintableStr = 19;
  public const int asn1T61String = 20;
  public const int asn1TeletexStr = 20;
  public const int asn1IA5String = 22;
  public const int asn1UTCTime = 23;
  public const int asn1GeneralizedTime = 24;
  public const int asn1VisibleStr = 26;
  public const int asn1GeneralStr = 27;
  public const int asn1A0 = 0;
  public const int asn1A1 = 1;
  public const int asn1A2 = 2;
  public const int asn1A3 = 3;
  public const int asn1A4 = 4;
  public const int asn1A5 = 5;
  public const int asn1A6 = 6;
  public const int asn1A7 = 7;
  public const int asn1A8 = 8;
  /// <summary>
  /// Class values. asn1AddTag keeps only TagType &amp; 3 and shifts it into the top two identifier
  /// bits, so asn1tSpecific (2) gives 0x80. asn1tEOC (4) would be masked to 0 there and come out as
  /// universal.
  /// </summary>
  public const int asn1tUniversal = 0;
  public const int asn1tApplication = 1;
  public const int asn1tSpecific = 2;
  public const int asn1tPrivate = 3;
  public const int asn1tEOC = 4;
  /// <summary>
  /// Besides its name, this value is also the year threshold below which WriteGeneralizedTime
  /// zero-pads the year.
  /// </summary>
  public const int SB_MAX_ASN1_DEPTH = 1000;

  internal const string SMaxDepthExceeded = "Maximal ASN.1 tag depth exceeded";

  /// <summary>
  /// Holds TTypeEqu entries added by asn1AddTypeEqu. IsUniType scans them in insertion order.
  /// </summary>
  internal static SBUtils.ArrayList EquList = new SBUtils.ArrayList();
  public static bool asn1RevertTagBytes = true;
  public static bool asn1RevertReadInts = true;
  /// <summary>
  /// Every streaming write goes through this callback. asn1AddTag checks it for null, but
  /// asn1CloseConstrained, WriteRevertBytes and WriteRepackedBits call it directly.
  /// </summary>
  public static asn1tWriteFunc asn1WriteFunc;

  internal const int asn1MaxTagSize = 100;

  public static bool asn1AddTag(byte[] Stream, short TagType, bool TagConstrained, byte Tag, int Size, byte[] Data = null, bool Revert = false, int BitRest = 0) {
    // Wraps the single tag byte as a one-byte array with TagSize 1, so the general overload uses
    // the short identifier form for values below 31.
    bool result = asn1AddTag(Stream, TagType, TagConstrained, new byte[] {Tag}, 1, Size, Data, Revert, BitRest);
    return result;
  }

  public static void asn1ParseStream(byte[] Stream, asn1tCallBackFunc CallBack) {
  }

  public static bool asn1AddInt(byte[] Stream, int Value, bool Revert = true) {
    // The content is always the 4 BitConverter bytes, which are low byte first on a little-endian
    // platform; Revert flips them. For example, Value 1 becomes 01 00 00 00 and is emitted as 02
    // 04 00 00 00 01, with no trimming of leading zeros.
    bool result = asn1AddTag(Stream, 0, false, asn1Integer, 4, System.BitConverter.GetBytes(Value), Revert, 0);
    return result;
  }

  public static bool asn1AddBool(byte[] Stream, bool Value) {
    // True is written as content byte 01 here, whereas WriteBoolean writes FF.
    bool result = asn1AddTag(Stream, 0, false, asn1Boolean, 1, new byte[] {(byte)(Value ? 1 : 0)}, false, 0);
    return result;
  }

  public static bool asn1AddStr(byte[] Stream, byte[] Value) {
    // A null Value gives length 0, so only the header 1A 00 is written.
    bool result = asn1AddTag(Stream, 0, false, asn1VisibleStr, (Value!=null)?((System.Array)Value).Length:0, Value, false, 0);
    return result;
  }

  public static bool asn1AddBuf(byte[] Stream, byte[] Value, int Size) {
    // Only the first Size bytes of Value are written. If Value is shorter, asn1AddTag returns
    // false after the header has already gone to the stream.
    bool result = asn1AddTag(Stream, 0, false, asn1OctetStr, Size, Value, false, 0);
    return result;
  }

  public static bool asn1AddSeq(byte[] Stream) {
    // Size 0 opens an indefinite-length SEQUENCE (30 80), which needs a matching
    // asn1CloseConstrained after its children.
    bool result = asn1AddConstrained(Stream, 0, asn1Sequence, 0);
    return result;
  }

  public static bool asn1AddSet(byte[] Stream) {
    bool result = asn1AddConstrained(Stream, 0, asn1Set, 0);
    return result;
  }

  //returns false on error
  public static bool asn1AddConstrained(byte[] Stream, short TagType, byte[] Tag, int TagSize, int Size = 0) {
    // With a nonzero Size, a definite length is written but no content, so the caller must then
    // write exactly Size bytes of children itself.
    bool result = asn1AddTag(Stream, TagType, true, Tag, TagSize, Size, null, false, 0);
    return result;
  }

  public static bool asn1AddConstrained(byte[] Stream, short TagType, byte Tag, int Size = 0) {
    bool result = asn1AddConstrained(Stream, TagType, new byte[] {Tag}, 1, Size);
    return result;
  }

  public static void asn1CloseConstrained(byte[] Stream) {
    // Writes two zero bytes, the end-of-contents marker. It closes the innermost indefinite tag,
    // so one call is needed per tag opened with Size 0.
    asn1WriteFunc(Stream, System.BitConverter.GetBytes((ushort)0), 2, 0);
  }

  public static void asn1AddTypeEqu(short TagType1, byte[] Tag1, int TagSize1, short TagType2, byte[] Tag2, int TagSize2) {
    // Makes the first tag resolve to the second one in IsUniType. Entries can chain, because a
    // match restarts the scan with the substituted tag.
    TTypeEqu pEqu = new TTypeEqu(TagType1, Tag1, TagSize1, TagType2, Tag2, TagSize2);
    EquList.Add(pEqu);
  }

  public static void asn1AddTypeEqu(short TagType1, byte[] Tag1, int TagSize1, byte Tag2) {
    // The target is a universal (class 0) one-byte tag.
    asn1AddTypeEqu(TagType1, Tag1, TagSize1, 0, new byte[] {Tag2}, 1);
  }

  public static byte[] WriteSequence(byte[][] Strings) {
    // 48 is 0x30, the constructed SEQUENCE identifier.
    byte[] result = WritePrimitiveSeq(48, Strings);
    return result;
  }

  public static byte[] WriteSequence(SBUtils.ArrayList Values) {
    byte[][] s = null;
    try {
      // Entries that are not byte[] become null, and WritePrimitiveSeq counts a null entry as
      // empty.
      s = new byte[Values.Count][];
      for (int i = 0; i <= Values.Count-1; i++)
        s[i] = Values[i] as byte[];
      return WritePrimitiveSeq(48, s);
    }
    finally
    {
      s = null;
    }
  }

  /// <summary>
  /// Concatenates already-encoded elements under one constructed tag. The total length is summed in
  /// an int and written as a definite length.
  /// </summary>
  public static byte[] WritePrimitiveSeq(byte Tag, byte[][] Strings) {
    int i = 0;
    int l = 0;
    int pos = 0;
    byte[] S = null;
    byte[] result;
    pos = 0;
    l = 0;
    // First pass sums the element lengths. Null entries add 0, and a null Strings array gives l =
    // 0, producing just Tag 00.
    for (i = 0; i <= ((Strings!=null)?((System.Array)Strings).Length:0)-1; i++)
      l = l + ((Strings[i]!=null)?((System.Array)Strings[i]).Length:0);
    try
    {
      // For example, elements of 3 and 4 bytes give l = 7, so the header is Tag 07 and the result
      // is 9 bytes long.
      S = WriteSize((uint)l);
      result = new byte[1 + ((S!=null)?((System.Array)S).Length:0) + l];
      result[0] = Tag;
      SBUtils.__Global.Move(S, 0, result, 1, (S!=null)?((System.Array)S).Length:0);
      pos = 1 + ((S!=null)?((System.Array)S).Length:0);
    }
    finally
    {
      SBUtils.__Global.ReleaseArray(ref S);
    }

    // Second pass copies each element in the given order right after the header, advancing pos by
    // each element's length.
    for (i = 0; i <= ((Strings!=null)?((System.Array)Strings).Length:0)-1; i++)
    {
      S = Strings[i];
      SBUtils.__Global.Move(S, 0, result, pos, (S!=null)?((System.Array)S).Length:0);
      pos = pos + ((S!=null)?((System.Array)S).Length:0);
    }
    return result;
  }

  public static byte[] WriteSet(byte[][] Strings) {
    // 49 is 0x31, the constructed SET identifier. Elements keep the order given and are not
    // sorted.
    byte[] result = WritePrimitiveSeq(49, Strings);
    return result;
  }

  public static byte[] WriteA0(byte[][] Strings) {
    // 160 is 0xA0, the context-specific constructed tag 0, wrapping several already-encoded
    // elements.
    byte[] result = WritePrimitiveSeq(160, Strings);
    return result;
  }

  public static byte[] WriteExplicit(byte[] Data) {
    // Same 0xA0 header, but around one already-encoded element passed as raw content.
    byte[] result = WritePrimitive(160, Data);
    return result;
  }

  public static byte[] WriteInteger(byte[] Data, byte TagID = asn1Integer) {
    byte[] IntVal = null;
    byte[] result;
    try
    {
      int i = 0;
      // Data is read as an unsigned big-endian magnitude, and leading zero bytes are skipped.
      // Null, empty or all-zero input falls through to the single 00 content, giving 02 01 00.
      while (i <= ((Data!=null)?((System.Array)Data).Length:0)-1 && Data[i] == 0)
        i = i + 1;
      if (i > ((Data!=null)?((System.Array)Data).Length:0)-1)
      {
        IntVal = new byte[1];
        IntVal[0] = 0;
      }
      else
      {
        // A first byte of 0x80 or more would read as negative, so a 00 is prepended. For example,
        // {00,00,80} skips to index 2 and encodes as 02 02 00 80.
        if (Data[i] >= 0x80)
        {
          IntVal = new byte[((Data!=null)?((System.Array)Data).Length:0) - i + 0 + 1];
          IntVal[0] = 0;
          SBUtils.__Global.Move(Data, i, IntVal, 1, ((Data!=null)?((System.Array)Data).Length:0) - i);
        }
        else
        {
          IntVal = new byte[((Data!=null)?((System.Array)Data).Length:0) - i + 0];
          SBUtils.__Global.Move(Data, i, IntVal, 0, ((Data!=null)?((System.Array)Data).Length:0) - i);
        }
      }
      // TagID lets the same minimal two's-complement content be written under another tag, such as
      // asn1Enumerated.
      result = WritePrimitive(TagID, IntVal);
    }
    finally
    {
      SBUtils.__Global.ReleaseBuffer(ref IntVal);
    }

    return result;
  }

  /// <summary>
  /// Splits Number into big-endian bytes, dropping unused high bytes. For example, 300 becomes
  /// {01,2C}. The shift is unsigned, so a negative value is written as its 32-bit unsigned
  /// equivalent.
  /// </summary>
  public static byte[] WriteInteger(int Number, byte TagID = asn1Integer) {
    byte[] IntVal = null;
    byte[] result;
    int i;
    if (Number == 0)
      result = WriteInteger(new byte[] {0}, TagID);
    else
    {
      IntVal = new byte[4];
      SBUtils.__Global.FillChar(IntVal, (IntVal!=null)?((System.Array)IntVal).Length:0, (byte)0, 0);
      i = ((IntVal!=null)?((System.Array)IntVal).Length:0)-1;
      // Fills IntVal from its end. For 300: IntVal[3] = 0x2C, Number becomes 1, IntVal[2] = 01,
      // Number becomes 0, and i stops at 1. For -1 all four bytes become FF, and the byte[]
      // overload then prepends 00, giving 02 05 00 FF FF FF FF.
      while (true)
      {
        if (Number == 0)
          break;
        IntVal[i] = (byte)(Number & 255);
        Number = (int)((uint)Number >> 8);
        i = i - 1;
      }

      // Keeps only the filled tail, starting at i + 1 with length 3 - i.
      IntVal = SBUtils.__Global.CloneBuffer(IntVal, i + 1, ((IntVal!=null)?((System.Array)IntVal).Length:0)-i - 1);
      result = WriteInteger(IntVal, TagID);
    }

    return result;
  }

  public static byte[] WriteOID(byte[] Data) {
    // Data must already hold the encoded OID contents; it is wrapped under tag 06 without any
    // conversion.
    byte[] result = WritePrimitive(asn1Object, Data);
    return result;
  }

  public static byte[] WritePrintableString(string Data) {
    byte[] result = WriteStringPrimitive(asn1PrintableStr, Data);
    return result;
  }

  public static byte[] WritePrintableString(byte[] Data) {
    byte[] result = WritePrimitive(asn1PrintableStr, Data);
    return result;
  }

  public static byte[] WriteUTF8String(string Data) {
    // The string is turned into UTF-8 bytes first and then wrapped under tag 0x0C.
    byte[] result = WriteStringPrimitive(asn1UTF8String, SBStrUtils.__Global.StrToUTF8(Data));
    return result;
  }

  public static byte[] WriteUTF8String(byte[] Data) {
    byte[] result = WritePrimitive(asn1UTF8String, Data);
    return result;
  }

  public static byte[] WriteIA5String(string Data) {
    byte[] result = WriteStringPrimitive(asn1IA5String, Data);
    return result;
  }

  public static byte[] WriteIA5String(byte[] Data) {
    byte[] result = WritePrimitive(asn1IA5String, Data);
    return result;
  }

  public static byte[] WriteUTCTime(string Data) {
    byte[] result = WriteStringPrimitive(asn1UTCTime, Data);
    return result;
  }

  private static string je(ushort Value) {
    // Returns the last two decimal digits, zero-padded. For example, 7 gives "07" and 123 gives
    // "23".
    string result = ((int)((Value / 10) % 10)).ToString() + ((int)(Value % 10)).ToString();
    return result;
  }

  public static byte[] WriteGeneralizedTime(System.DateTime T) {
    byte[] S = null;
    byte[] Buf = null;
    System.Text.StringBuilder Value;

    try
    {
      Value = new System.Text.StringBuilder();
      // Years below 1000 are padded to four digits, so 987 becomes "0987". The result has the form
      // YYYYMMDDHHMMSSZ, and 'Z' is appended without converting T.
      if (T.Year < SB_MAX_ASN1_DEPTH)
        Value = Value.Append(string.Format("{0:D4}",T.Year));
      else
        Value = Value.Append(T.Year.ToString());
      Value = Value.Append(je((ushort)T.Month));
      Value = Value.Append(je((ushort)T.Day));
      Value = Value.Append(je((ushort)T.Hour));
      Value = Value.Append(je((ushort)T.Minute));
      Value = Value.Append(je((ushort)T.Second));
      Value = Value.Append('Z');
      S = System.Text.Encoding.UTF8.GetBytes(Value.ToString());
      Buf = new byte[((S!=null)?((System.Array)S).Length:0)];
      SBUtils.__Global.Move(S, 0, Buf, 0, (S!=null)?((System.Array)S).Length:0);
      return WritePrimitive(asn1GeneralizedTime, Buf);
    }
    finally
    {
      SBUtils.__Global.ReleaseBuffer(ref Buf);
      SBUtils.__Global.ReleaseArray(ref S);
      Value = null;
    }
  }

  /// <summary>
  /// Encodes a DER definite length. Values below 128 use short form. Values of 128..255 use 0x81
  /// plus one byte, for example 200 -&gt; 81 C8. Anything larger uses 0x80 plus the count of
  /// big-endian length bytes that follow, for example 0x82 plus two bytes up to 65535.
  /// </summary>
  public static byte[] WriteSize(uint Size) {
    byte[] result;
    if (Size < 128)
    {
      result = new byte[1];
      result[0] = (byte)Size;
    }
    else
    {
      if (Size >= 128 && Size < 256)
      {
        result = new byte[2];
        result[0] = 129;
        result[1] = (byte)Size;
      }
      else
      {
        // For example, 70000 (0x011170) gives n = 3 and the bytes 83 01 11 70.
        int n = (Size < 65536) ? 2 : ((Size < 16777216) ? 3 : 4);
        result = new byte[n + 1];
        result[0] = (byte)(128 + n);
        for (int k = 1; k <= n; k++)
          result[k] = (byte)(Size >> (8 * (n - k)));
      }
    }

    return result;
  }

  public static byte[] WriteBitString(byte[] Data) {
    byte[] L = null;
    byte[] result;
    try
    {
      // The length counts one extra byte for the unused-bits octet. That octet is set to 0, so
      // every bit of Data counts. Two data bytes give 03 03 00 followed by the two bytes.
      L = WriteSize((uint)(((Data!=null)?((System.Array)Data).Length:0)+1));
      result = new byte[1 + ((L!=null)?((System.Array)L).Length:0)+1 + ((Data!=null)?((System.Array)Data).Length:0)];
      result[0] = 0x03;
      SBUtils.__Global.Move(L, 0, result, 1, (L!=null)?((System.Array)L).Length:0);
      SBUtils.__Global.Move(Data, 0, result, 1 + ((L!=null)?((System.Array)L).Length:0) + 1, (Data!=null)?((System.Array)Data).Length:0);
      result[1 + ((L!=null)?((System.Array)L).Length:0)] = 0;
    }
    finally
    {
      SBUtils.__Global.ReleaseBuffer(ref L);
    }

    return result;
  }

  /// <summary>
  /// The body is the UTF-8 encoding of Data, and the length header is its byte count.
  /// </summary>
  public static byte[] WriteOctetString(string Data) {
    byte[] tmp = null;
    byte[] L = null;
    byte[] result;
    try
    {
      // The UTF-8 byte count, not the character count, becomes the length. Encoding.GetBytes
      // throws on a null string.
      tmp = System.Text.Encoding.UTF8.GetBytes(Data);
      L = WriteSize((uint)(((tmp!=null)?((System.Array)tmp).Length:0)));
      result = new byte[1 + ((L!=null)?((System.Array)L).Length:0) + ((tmp!=null)?((System.Array)tmp).Length:0)];
      result[0] = asn1OctetStr;
      SBUtils.__Global.Move(L, 0, result, 1, (L!=null)?((System.Array)L).Length:0);
      SBUtils.__Global.Move(tmp, 0, result, 1 + ((L!=null)?((System.Array)L).Length:0), ((tmp!=null)?((System.Array)tmp).Length:0));
    }
    finally
    {
      SBUtils.__Global.ReleaseArray(ref L);
    }

    return result;
  }

  public static byte[] WriteOctetString(byte[] Data) {
    byte[] L = null;
    byte[] result;
    try
    {
      L = WriteSize((uint)(((Data!=null)?((System.Array)Data).Length:0)));
      result = new byte[1 + ((L!=null)?((System.Array)L).Length:0) + ((Data!=null)?((System.Array)Data).Length:0)];
      result[0] = asn1OctetStr;
      SBUtils.__Global.Move(L, 0, result, 1, (L!=null)?((System.Array)L).Length:0);
      SBUtils.__Global.Move(Data, 0, result, 1 + ((L!=null)?((System.Array)L).Length:0), (Data!=null)?((System.Array)Data).Length:0);
    }
    finally
    {
      SBUtils.__Global.ReleaseArray(ref L);
    }

    return result;
  }

  public static byte[] WriteVisibleString(string Data) {
    int size = 0;
    byte[] L = null;
    byte[] tmp = null;
    byte[] result;
    try
    {
      // The length is Data's character count, and exactly that many bytes are copied from
      // BytesOfString's result into the body.
      size = ((Data!=null)?Data.Length:0);
      L = WriteSize((uint)(size));
      result = new byte[1 + ((L!=null)?((System.Array)L).Length:0) + size];
      result[0] = asn1VisibleStr;
      SBUtils.__Global.Move(L, 0, result, 1, (L!=null)?((System.Array)L).Length:0);
      tmp = SBUtils.__Global.BytesOfString(Data);
      SBUtils.__Global.Move(tmp, 0, result, 1 + ((L!=null)?((System.Array)L).Length:0), size);
    }
    finally
    {
      SBUtils.__Global.ReleaseArray(ref L);
    }

    return result;
  }

  public static byte[] WriteBoolean(bool Data) {
    // True is encoded as 01 FF, unlike asn1AddBool, which writes 01.
    byte[] result = new byte[3];
    result[0] = asn1Boolean;
    result[1] = 1;
    if (Data)
      result[2] = 0xFF;
    else
      result[2] = 0;
    return result;
  }

  public static byte[] WriteNULL() {
    // NULL is always the two bytes 05 00, with an empty body.
    byte[] result = new byte[2];
    result[0] = asn1NULL;
    result[1] = 0;
    return result;
  }

  /// <summary>
  /// Shared single-tag builder for the string, OID, integer and time writers. Tag is written as one
  /// raw byte, and null Data gives Tag 00.
  /// </summary>
  public static byte[] WritePrimitive(byte Tag, byte[] Data) {
    byte[] L = null;
    byte[] result;
    try
    {
      L = WriteSize((uint)(((Data!=null)?((System.Array)Data).Length:0)));
      result = new byte[1 + ((L!=null)?((System.Array)L).Length:0) + ((Data!=null)?((System.Array)Data).Length:0)];
      result[0] = Tag;
      SBUtils.__Global.Move(L, 0, result, 1, (L!=null)?((System.Array)L).Length:0);
      SBUtils.__Global.Move(Data, 0, result, 1 + ((L!=null)?((System.Array)L).Length:0), (Data!=null)?((System.Array)Data).Length:0);
    }
    finally
    {
      SBUtils.__Global.ReleaseArray(ref L);
    }

    return result;
  }

  public static byte[] WriteStringPrimitive(byte Tag, string Data) {
    byte[] s = null;
    byte[] result;
    try
    {
      s = SBUtils.__Global.BytesOfString(Data);
      result = WritePrimitive(Tag, s);
    }
    finally
    {
      SBUtils.__Global.ReleaseArray(ref s);
    }

    return result;
  }

  public static byte[] WriteStringPrimitive(byte Tag, byte[] Data) {
    byte[] result = WritePrimitive(Tag, Data);
    return result;
  }

  /// <summary>
  /// Two tags are equal only when class and size match and the first TagSize bytes agree. Both
  /// arrays must hold at least TagSize bytes.
  /// </summary>
  internal static bool CompareTypes(short TagType1, byte[] Tag1, int TagSize1, short TagType2, byte[] Tag2, int TagSize2) {
    bool result = false;
    int i = 0;
    if (TagType1 != TagType2 || TagSize1 != TagSize2)
      return result;
    for (i = 0; i < TagSize1; i++)
      if (Tag1[i] != Tag2[i])
        return result;
    result = true;
    return result;
  }

  internal static bool IsUniType(short TagType, byte[] Tag, int TagSize, byte Uni) {
    int i = 0;
    TTypeEqu pEqu = null;
    bool result;
    // i is 1-based here. Setting it to 0 on a match, then incrementing, restarts the scan from the
    // first entry using the substituted tag.
    i = 1;
    while (i <= EquList.Count)
    {
      pEqu = EquList[i-1] as TTypeEqu;
      if (CompareTypes(TagType, Tag, TagSize, pEqu.TagType1, pEqu.Tag1, pEqu.TagSize1))
      {
        TagType = pEqu.TagType2;
        Tag = pEqu.Tag2;
        TagSize = pEqu.TagSize2;
        i = 0;
      }

      i = i + 1;
    }

    // True only when the resolved tag is universal, one byte long, and equal to Uni.
    result = TagType == 0 && TagSize == 1 && Tag[0] == Uni;
    return result;
  }

  /// <summary>
  /// Returns the position of the highest set bit: 0 gives 0, 1 gives 1, and 0x80 gives 8. A
  /// negative input gives 0.
  /// </summary>
  internal static int noOfBits(int Bits) {
    int result = 0;
    while (Bits > 0)
    {
      Bits = Bits >> 1;
      result = result + 1;
    }

    return result;
  }

  internal static void WriteRevertBytes(byte[] Stream, byte[] Data, int Size) {
    while (Size > 0)
    {
      // Each call writes one byte with count 1, while the last argument runs from Size - 1 down to
      // 0.
      asn1WriteFunc(Stream, Data, 1, Size - 1);
      Size = Size - 1;
    }
  }

  internal static void WriteRepackedBits(byte[] Stream, byte[] Data, int Size, bool Revert = false, bool PackedBytes = false) {
    int bc = 0;
    int bt = 0;
    int bufbit = 0;
    int bufbit2 = 0;
    int curbyte = 0;
    int i = 0;
    // With Revert, Data is read from its last byte backward, so the significant end is at the
    // array's end.
    if (Revert)
      i = Size - 1;
    else
      i = 0;
    // Leading zero bytes are skipped, but at least one byte is always kept.
    if (PackedBytes)
      while (Size > 1 && Data[i] == 0)
      {
        Size = Size - 1;
        if (Revert)
          i = i - 1;
        else
          i = i + 1;
      }

    //highest bits of data start...
    bt = noOfBits(Data[i]);
    //amount of bits in data
    bc = bt + (Size - 1) * 8;
    //amount of bits in the output
    bufbit = (bc + 6) / 7;
    //one bit more for the sign...
    if (bt == 0)
      bt = bt + 7;
    bufbit2 = 128;//high bit has to be set
    curbyte = bc % 7;
    if (curbyte > 0)
    {//readdthebits
      if (curbyte > bt)
      {//more bits in byte than in output...
        bufbit2 = bufbit2 | ((Data[i] & ~((int)((int)((int)255 << bt))))) << (int) ((int) (curbyte - bt));
        if (Revert)
          i = i - 1;
        else
          i = i + 1;
        bt = 8 - curbyte + bt;
        bufbit2 = bufbit2 | (Data[i] >> bt);
      }
      else
      {
        bufbit2 = bufbit2 | ((((Data[i]) >> (int) ((int) (bt - curbyte))) & ~((int)((int)((int)255 << curbyte)))));
        bt = bt - curbyte;
      }

      // Of the four bytes BitConverter returns, count 1 takes the first, which is the low byte on
      // a little-endian platform.
      asn1WriteFunc(Stream, System.BitConverter.GetBytes(bufbit2), 1, 0);
      bufbit = bufbit - 1;
    }

    if (bt == 0)
      bt = bt + 7;
    while (bufbit > 0)
    {
      if (bufbit > 1)
        bufbit2 = 128;
      else
        bufbit2 = 0;
      if (!(bt > 7))
      {
        bufbit2 = bufbit2 | ((Data[i] & ~((int)((int)((int)255 << bt))))) << (int) ((int) (7 - bt));
        if (Revert)
          i = i - 1;
        else
          i = i + 1;
        bufbit2 = bufbit2 | (Data[i] >> (int)((int)(bt + 1)));
        //1 bit at least have to stay to the left again!!!!
        bt = bt + 1;
      }
      else
      {
        bufbit2 = bufbit2 | ((Data[i] & 0xFE) >> 1);
        bt = bt - 7;
      }

      asn1WriteFunc(Stream, System.BitConverter.GetBytes(bufbit2), 1, 0);
      bufbit = bufbit - 1;
    }
  }
}

/// <summary>
/// Inherits every static member of __Global, so the same members are also reachable through this
/// name.
/// </summary>
public class Unit : __Global {
}

    /// <summary>
    /// Defines the exception that is thrown when an ASN.1-level error occurs.
    /// </summary>
    public class EElASN1Error : SBUtils.ESecureBlackboxError {
      public EElASN1Error(string Message) : base(Message) {
      }

      public EElASN1Error(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) {
      }

      public EElASN1Error(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) {
      }
    }

    /// <summary>
    /// Defines the exception that is thrown when an ASN.1 read error occurs.
    /// </summary>
    public class EElASN1ReadError : SBUtils.ESecureBlackboxError {
      public EElASN1ReadError(string Message) : base(Message) {
      }

      public EElASN1ReadError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) {
      }

      public EElASN1ReadError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) {
      }
    }
}

namespace SBASN1 {
public partial class __Global {
  /// <summary>
  /// Writes one tag through asn1WriteFunc: the identifier octet(s) built from TagType, the
  /// constructed flag and Tag, the length (indefinite for a constructed tag of Size 0, closed
  /// later by asn1CloseConstrained), then Size bytes of Data, reversed when Revert is set.
  /// A BIT STRING gets BitRest as its leading unused-bits octet.
  /// </summary>
  public static bool asn1AddTag(byte[] Stream, short TagType, bool TagConstrained, byte[] Tag, int TagSize, int Size, byte[] Data, bool Revert, int BitRest) {
    // Returns false before anything is written when the callback or Tag is missing or TagSize is
    // out of range.
    if (asn1WriteFunc == null || Tag == null || TagSize < 1 || TagSize > Tag.Length)
      return false;
    System.Collections.Generic.List<byte> hdr = new System.Collections.Generic.List<byte>();
    // Class goes in the top two bits and 0x20 marks a constructed tag. For example, class 2
    // constructed gives 0xA0.
    byte first = (byte)(((TagType & 3) << 6) | (TagConstrained ? 0x20 : 0));
    // Numbers below 31 fit in the low five bits of a single identifier byte. Anything else uses
    // the 0x1F escape followed by base-128 bytes.
    if (TagSize == 1 && Tag[0] < 0x1F)
      hdr.Add((byte)(first | Tag[0]));
    else {
      hdr.Add((byte)(first | 0x1F));
      // Tag holds the number little-endian (as ReadRepackedBits gives it); it is written in base 128, high part first.
      System.Numerics.BigInteger num = new System.Numerics.BigInteger(Tag, true, false);
      // Only the first TagSize bytes form the number; any extra bytes in Tag are ignored.
      if (TagSize < Tag.Length) { byte[] t = new byte[TagSize]; System.Array.Copy(Tag, t, TagSize); num = new System.Numerics.BigInteger(t, true, false); }
      System.Collections.Generic.List<byte> b128 = new System.Collections.Generic.List<byte>();
      // Groups of 7 bits are inserted at the front, and every group but the last gets 0x80. For
      // example, a Tag of {C8,00} (200) becomes 81 48, so a context-specific primitive identifier
      // reads 9F 81 48.
      do { b128.Insert(0, (byte)((int)(num & 0x7F) | (b128.Count > 0 ? 0x80 : 0))); num >>= 7; } while (num > 0);
      hdr.AddRange(b128);
    }
    // Only a universal, primitive, one-byte tag 3 is treated as a BIT STRING.
    bool bitString = !TagConstrained && TagType == 0 && TagSize == 1 && Tag[0] == asn1BitStr;
    // The BIT STRING length includes the unused-bits octet, so Size 0 still gives 03 01 BitRest.
    int len = Size + (bitString ? 1 : 0);
    if (TagConstrained && Size == 0)
      hdr.Add(0x80);
    else if (len < 0x80)
      hdr.Add((byte)len);
    else {
      System.Collections.Generic.List<byte> lb = new System.Collections.Generic.List<byte>();
      // Length bytes are built big-endian with leading zero bytes dropped. For example, 300 gives
      // 82 01 2C.
      for (int l = len; l > 0; l >>= 8) lb.Insert(0, (byte)(l & 0xFF));
      hdr.Add((byte)(0x80 | lb.Count));
      hdr.AddRange(lb);
    }
    // BitRest goes out with the header, so Data holds only the bit bytes.
    if (bitString)
      hdr.Add((byte)BitRest);
    asn1WriteFunc(Stream, hdr.ToArray(), hdr.Count, 0);
    // Constructed tags never write Data here, and neither does a primitive tag with Size 0.
    if (!TagConstrained && Size > 0) {
      // By this point the header is already in the stream, so returning false leaves a partial tag
      // behind.
      if (Data == null || Data.Length < Size)
        return false;
      // Data is copied so that reversing never changes the caller's array.
      byte[] d = new byte[Size];
      System.Array.Copy(Data, d, Size);
      if (Revert)
        System.Array.Reverse(d);
      asn1WriteFunc(Stream, d, Size, 0);
    }
    return true;
  }
}
}
