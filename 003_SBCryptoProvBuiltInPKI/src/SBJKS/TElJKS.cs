/*
 * Reads and writes a Java-style keystore: a list of entries, each either a private key with a
 * certificate chain or a single trusted certificate, with an alias and a creation time.
 * SaveToStream and SaveToBuffer write a header, every entry and a closing 20-byte SHA-1 digest;
 * every byte goes through the ...ViaSha helpers, which fold it into the shared FSha context. That
 * digest also covers the password bytes and a fixed string, which are hashed first but never
 * written. Private keys are kept encrypted in EncodedKey by Encryptkey and recovered by Decryptkey
 * with the same password. Entries are added at the end and removed by shifting later ones down.
 */
using SBUtils;

namespace SBJKS {
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBX509;
using SBPKCS8;
using SBRandom;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public partial class TElJKS : TSBDisposableBase
{
  /// <summary>
  /// Entry array; every add and delete resizes it by one, so its length matches FEntries_Count and
  /// valid indexes run from 0 to FEntries_Count - 1.
  /// </summary>
  private TEntry[] FEntries;
  private int FEntries_Count;
  /// <summary>
  /// Running SHA-1 state shared by all ...ViaSha helpers. A save resets it at its start and
  /// finalizes it at its end, so only one save may run on an instance at a time.
  /// </summary>
  private SBSHA.TSHA1Context FSha;
  /// <summary>
  /// The constructor sets this flag to true; the only other code here that touches it is the
  /// IgnoreBadStorageSignature property.
  /// </summary>
  private bool FIgnoreBadStorageSignature;
  #region Utility Functions
  /// <summary>
  /// An entry counts as a private key exactly when its EncodedKey holds at least one byte;
  /// trusted-certificate entries get a zero-length EncodedKey.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public bool GetIsPrivateKey(int Index) {
    // Index + 1 > count rejects any index at or past the end: with 3 entries, index 3 gives 4 > 3
    // and throws.
    if (Index + 1 > FEntries_Count) {
      throw new ESecureBlackboxError("Index out of entries count!");
    }
    byte[] encodedKey = FEntries[Index].EncodedKey;
    int keyLength = (encodedKey != null) ? encodedKey.Length : 0;
    return keyLength != 0;
  }

  /// <summary>
  /// Returns how many certificates an entry holds; a null chain counts as 0.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public int GetChainCount(int Index) {
    if (Index + 1 > FEntries_Count) {
      throw new ESecureBlackboxError("Index out of entries count!");
    }
    TElX509Certificate[] chain = FEntries[Index].Certificate_Chain;
    return (chain != null) ? chain.Length : 0;
  }

  /// <summary>
  /// Reads one certificate record from the stream: a 2-byte type-name length, the type name, a
  /// 4-byte body length, then the body. It returns 0 on success, 2 when a field is short or a
  /// length is out of range, and 6 for a type other than "X.509".
  /// </summary>
  private int LoadCertFromStream(Stream Stream, ref TElX509Certificate Cert) {
    int result, readCount, length, headerSize;
    string certType;
    byte[] header = null;
    byte[] buff = null;
    object tempBuffer;
    try {
      header = new byte[4];
      headerSize = 2;
      tempBuffer = header;
      // LoadFromStreamViaSha returns 0 unless every requested byte arrived, so any short read ends
      // here with 2.
      readCount = LoadFromStreamViaSha(Stream, ref tempBuffer, 2);
      header = (byte[])tempBuffer;
      if (readCount != 2) {
        return 2;
      }
      // The first two bytes give the length of the type name; that many bytes are read next.
      length = (int)__Global.BEData2Int(header, 2);
      SBUtils.__Global.SetLength(ref header, headerSize + length);
      buff = new byte[length];
      tempBuffer = buff;
      readCount = LoadFromStreamViaSha(Stream, ref tempBuffer, length);
      buff = (byte[])tempBuffer;
      if (readCount != length) {
        return 2;
      }
      SBUtils.__Global.Move(buff, 0, header, headerSize, readCount);
      headerSize = headerSize + length;
      certType = SBUtils.__Global.StringOfBytes(buff);
      SBUtils.__Global.SetLength(ref header, headerSize + 4);
      SBUtils.__Global.SetLength(ref buff, 4);
      tempBuffer = buff;
      readCount = LoadFromStreamViaSha(Stream, ref tempBuffer, 4);
      buff = (byte[])tempBuffer;
      if (readCount != 4) {
        return 2;
      }
      SBUtils.__Global.Move(buff, 0, header, headerSize, readCount);
      headerSize = headerSize + 4;
      length = (int)__Global.BEData2Int(buff, 4);
      // A negative length, a length that would overflow headerSize + length, or one larger than
      // what remains of a seekable stream is refused before any buffer of that size is allocated.
      if (length < 0 || length > int.MaxValue - headerSize || (Stream.CanSeek && length > Stream.Length - Stream.Position)) {
        return 2;
      }
      if (certType == "X.509") {
        SBUtils.__Global.SetLength(ref header, headerSize + length);
        SBUtils.__Global.SetLength(ref buff, length);
        tempBuffer = buff;
        readCount = LoadFromStreamViaSha(Stream, ref tempBuffer, length);
        buff = (byte[])tempBuffer;
        SBUtils.__Global.Move(buff, 0, header, headerSize, readCount);
        headerSize = headerSize + length;
        if (length != readCount) {
          return 2;
        }
        // The bytes are hashed as they are read; LoadCertFromBuffer would hash them again.
        Cert.LoadFromBuffer(buff, 0, length);
        result = 0;
      }
      else {
        result = 6;
      }
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref header);
      SBUtils.__Global.ReleaseArray(ref buff);
    }
    return result;
  }

  /// <summary>
  /// Reads the same record layout as LoadCertFromBuffer's stream counterpart, but from Src_Buffer
  /// at BufferPos. Each field advances BufferPos, so on success BufferPos ends just past the
  /// certificate body. The return codes are the same: 0, 2 or 6.
  /// </summary>
  private int LoadCertFromBuffer(byte[] Src_Buffer, int BufferSize, ref int BufferPos, ref TElX509Certificate Cert) {
    int result, readCount, length;
    string certType;
    byte[] header = null;
    object tempBuffer;
    try {
      header = new byte[4];
      result = 0;
      tempBuffer = header;
      readCount = LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 2);
      header = (byte[])tempBuffer;
      if (readCount != 2) {
        return 2;
      }
      length = (int)__Global.BEData2Int(header, 2);
      // The header array is reused, first to hold the type-name bytes and later the certificate
      // body.
      SBUtils.__Global.SetLength(ref header, length);
      tempBuffer = header;
      readCount = LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, length);
      header = (byte[])tempBuffer;
      if (readCount != length) {
        return 2;
      }
      certType = SBUtils.__Global.StringOfBytes(header);
      SBUtils.__Global.SetLength(ref header, 4);
      tempBuffer = header;
      readCount = LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 4);
      header = (byte[])tempBuffer;
      if (readCount != 4) {
        return 2;
      }
      length = (int)__Global.BEData2Int(header, 4);
      // The body length must fit in what is left between BufferPos and BufferSize.
      if (length < 0 || length > BufferSize - BufferPos) {
        return 2;
      }
      if (certType == "X.509") {
        SBUtils.__Global.SetLength(ref header, length);
        tempBuffer = header;
        readCount = LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, length);
        header = (byte[])tempBuffer;
        if (length != readCount) {
          return 2;
        }
        Cert.LoadFromBuffer(header, 0, length);
      }
      else {
        result = 6;
      }
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref header);
    }
    return result;
  }

  /// <summary>
  /// Writes one certificate record. For a 1200-byte certificate the output is the 2-byte length 5,
  /// the 5 bytes of "X.509", a 4-byte length of 1200 and the 1200 DER bytes: 1211 bytes in all,
  /// which is the CertificateSize + 11 that GetSaveBufferSize counts. It returns 0, or 3 when a
  /// write comes back short.
  /// </summary>
  private int SaveCertToStream(Stream Stream, TElX509Certificate Cert) {
    ushort shortWritten;
    int written;
    string certType;
    byte[] header = null;
    byte[] buff = null;
    try {
      header = new byte[4];
      certType = "X.509";
      __Global.Int2BEData((uint)certType.Length, ref header, 2);
      written = SaveToStreamViaSha(Stream, ref header, 2);
      if (written != 2) {
        return 3;
      }
      buff = SBUtils.__Global.BytesOfString(certType);
      written = SaveToStreamViaSha(Stream, ref buff, (buff != null) ? buff.Length : 0);
      if (written != certType.Length) {
        return 3;
      }
      // The certificate is encoded into a 32000-byte scratch buffer; SaveToBuffer replaces written
      // with the real encoded size, which becomes the length field.
      SBUtils.__Global.SetLength(ref header, 32000);
      written = 32000;
      Cert.SaveToBuffer(ref header, ref written);
      SBUtils.__Global.SetLength(ref buff, 4);
      __Global.Int2BEData((uint)written, ref buff, 4);
      shortWritten = (ushort)SaveToStreamViaSha(Stream, ref buff, 4);
      if (shortWritten != 4) {
        return 3;
      }
      shortWritten = (ushort)SaveToStreamViaSha(Stream, ref header, written);
      if (written != shortWritten) {
        return 3;
      }
      return 0;
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref header);
      SBUtils.__Global.ReleaseArray(ref buff);
    }
  }

  /// <summary>
  /// Buffer version of SaveCertToStream, with the same layout and return codes. The bytes are
  /// placed in DstBuffer at BufferPos, which ends just past the record.
  /// </summary>
  private int SaveCertToBuffer(TElX509Certificate Cert, ref byte[] DstBuffer, int BufferSize, ref int BufferPos) {
    ushort shortWritten;
    int written;
    string certType;
    byte[] header = null;
    byte[] buff = null;
    try {
      header = new byte[4];
      certType = "X.509";
      __Global.Int2BEData((uint)certType.Length, ref header, 2);
      written = SaveToBufferViaSha(header, ref DstBuffer, ref BufferPos, 2);
      if (written != 2) {
        return 3;
      }
      buff = SBUtils.__Global.BytesOfString(certType);
      written = SaveToBufferViaSha(buff, ref DstBuffer, ref BufferPos, (buff != null) ? buff.Length : 0);
      if (written != certType.Length) {
        return 3;
      }
      SBUtils.__Global.SetLength(ref header, 32000);
      written = 32000;
      Cert.SaveToBuffer(ref header, ref written);
      SBUtils.__Global.SetLength(ref buff, 4);
      __Global.Int2BEData((uint)written, ref buff, 4);
      shortWritten = (ushort)SaveToBufferViaSha(buff, ref DstBuffer, ref BufferPos, 4);
      if (shortWritten != 4) {
        return 3;
      }
      shortWritten = (ushort)SaveToBufferViaSha(header, ref DstBuffer, ref BufferPos, written);
      if (written != shortWritten) {
        return 3;
      }
      return 0;
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref header);
      SBUtils.__Global.ReleaseArray(ref buff);
    }
  }

  /// <summary>
  /// Reads up to Count bytes with a single Stream.Read and hands them to LoadFromBufferViaSha. The
  /// bytes actually read are passed as its BufferSize, so a short read fails its bounds check and
  /// gives 0 instead of a partial count.
  /// </summary>
  private int LoadFromStreamViaSha(Stream Stream, ref object Buffer, int Count) {
    byte[] ourBuf = null;
    int readCount, bufferPos, result;
    // A negative count reads nothing and returns 0.
    if (Count < 0) {
      return 0;
    }
    try {
      ourBuf = new byte[Count];
      readCount = Stream.Read(ourBuf, 0, Count);
      bufferPos = 0;
      object tempBuffer = Buffer;
      // Buffer must be a byte[] at least Count long, because LoadFromBufferViaSha copies straight
      // into it.
      result = LoadFromBufferViaSha(ourBuf, readCount, ref bufferPos, ref tempBuffer, Count);
      Buffer = tempBuffer;
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref ourBuf);
    }
    return result;
  }

  /// <summary>
  /// Hashes Count bytes of Buffer into FSha through SaveToBufferViaSha, then writes them. The bytes
  /// are hashed before the write, so a failed write still leaves them in the digest.
  /// </summary>
  private int SaveToStreamViaSha(Stream Stream, ref byte[] Buffer, int Count) {
    byte[] ourBuff = null;
    int bufferPos, result;
    try {
      ourBuff = new byte[Count];
      bufferPos = 0;
      result = SaveToBufferViaSha(Buffer, ref ourBuff, ref bufferPos, Count);
      try {
        Stream.Write(ourBuff, 0, Count);
      }
      catch (Exception) {
        // Any exception from Write is turned into a result of 0, so the caller's length check
        // fails and the caller returns 3.
        result = 0;
      }
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref ourBuff);
    }
    return result;
  }

  /// <summary>
  /// Copies Count bytes from Src_Buffer at BufferPos into Buffer, hashes them into FSha and
  /// advances BufferPos. It returns Count on success. A negative Count, or one larger than
  /// BufferSize - BufferPos, returns 0 and leaves both BufferPos and FSha untouched.
  /// </summary>
  private int LoadFromBufferViaSha(byte[] Src_Buffer, int BufferSize, ref int BufferPos, ref object Buffer, int Count) {
    byte[] ourBuf = null;
    int result;
    if (Count < 0 || Count > BufferSize - BufferPos) {
      result = 0;
      return result;
    }
    try {
      ourBuf = new byte[Count];
      SBUtils.__Global.Move(Src_Buffer, BufferPos, ourBuf, 0, Count);
      SBSHA.__Global.HashSHA1(ref FSha, ourBuf, (uint)Count);
      SBUtils.__Global.Move(ourBuf, 0, Buffer as byte[], 0, Count);
      BufferPos = BufferPos + Count;
      result = Count;
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref ourBuf);
    }
    return result;
  }

  /// <summary>
  /// Copies Count bytes of Buffer into DstBuffer at BufferPos, hashing them into FSha on the way,
  /// and advances BufferPos by Count. DstBuffer must already have room; it is not grown here.
  /// </summary>
  private int SaveToBufferViaSha(byte[] Buffer, ref byte[] DstBuffer, ref int BufferPos, int Count) {
    byte[] ourBuff = null;
    try {
      ourBuff = new byte[Count];
      SBUtils.__Global.Move(Buffer, 0, ourBuff, 0, Count);
      SBSHA.__Global.HashSHA1(ref FSha, ourBuff, (uint)Count);
      SBUtils.__Global.Move(ourBuff, 0, DstBuffer, BufferPos, Count);
      BufferPos = BufferPos + Count;
      return Count;
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref ourBuff);
    }
  }

  /// <summary>
  /// Data is laid out as a 20-byte seed, the encrypted key, then a 20-byte check value, so Key gets
  /// Data.Length - 40 bytes. Each 20-byte keystream block is SHA-1(Pass, previous block), starting
  /// from the seed, and is XORed with the encrypted bytes. For an 85-byte Data, three blocks give
  /// 60 keystream bytes, of which the first 45 decrypt the 45-byte key.
  /// </summary>
  private bool Decryptkey(byte[] Data, byte[] Pass, ref byte[] Key) {
    SBSHA.TSHA1Context context;
    SBTypes.TMessageDigest160 digest;
    byte[] iv = null;
    byte[] decIv = null;
    byte[] block = null;
    try {
      iv = new byte[20];
      decIv = new byte[20];
      block = new byte[20];
      int dataLength = (Data != null) ? Data.Length : 0;
      int passLength = (Pass != null) ? Pass.Length : 0;
      Key = new byte[dataLength - 40];
      SBUtils.__Global.Move(Data, 0, iv, 0, 20);
      SBUtils.__Global.Move(Data, dataLength - 20, decIv, 0, 20);
      int keyPos = 0;
      while (keyPos < Key.Length) {
        SBSHA.__Global.InitializeSHA1(out context);
        SBSHA.__Global.HashSHA1(ref context, Pass, (uint)passLength);
        SBSHA.__Global.HashSHA1(ref context, iv, (uint)iv.Length);
        digest = SBSHA.__Global.FinalizeSHA1(ref context);
        block = SBUtils.__Global.DigestToByteArray160(digest);
        // The new digest overwrites iv, so the next round hashes Pass with this block; this
        // chaining matches Encryptkey.
        SBUtils.__Global.Move(block, 0, iv, 0, 20);
        int ivPos = 0;
        while (ivPos < iv.Length && keyPos < Key.Length) {
          Key[keyPos] = (byte)(iv[ivPos] ^ Data[keyPos + 20]);
          keyPos++;
          ivPos++;
        }
      }
      // The check value is SHA-1(Pass, decrypted key). It matches only when Pass is the one used
      // to encrypt, so false here means a wrong password or altered data, even though Key has
      // already been filled.
      SBSHA.__Global.InitializeSHA1(out context);
      SBSHA.__Global.HashSHA1(ref context, Pass, (uint)passLength);
      SBSHA.__Global.HashSHA1(ref context, Key, (uint)Key.Length);
      digest = SBSHA.__Global.FinalizeSHA1(ref context);
      block = SBUtils.__Global.DigestToByteArray160(digest);
      return SBUtils.__Global.CompareMem(decIv, block);
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref iv);
      SBUtils.__Global.ReleaseArray(ref decIv);
      SBUtils.__Global.ReleaseArray(ref block);
    }
  }

  /// <summary>
  /// Inverse of Decryptkey. It produces a fresh random 20-byte seed, the key XORed with the chained
  /// SHA-1 keystream, and SHA-1(Pass, Key) as the last 20 bytes. A 45-byte key therefore yields 85
  /// bytes. It always returns true.
  /// </summary>
  private bool Encryptkey(byte[] Key, byte[] Pass, ref byte[] Encrypted) {
    SBSHA.TSHA1Context context;
    SBTypes.TMessageDigest160 digest;
    byte[] iv = null;
    byte[] sv = null;
    try {
      int keyLength = (Key != null) ? Key.Length : 0;
      int passLength = (Pass != null) ? Pass.Length : 0;
      Encrypted = new byte[keyLength + 40];
      sv = new byte[20];
      TElRandom random = new TElRandom();
      // The generator is seeded with a fixed string before the 20 seed bytes are drawn.
      random.Randomize(SBUtils.__Global.BytesOfString("secureblackbox"));
      random.Generate(ref sv, 20);
      SBUtils.__Global.Move(sv, 0, Encrypted, 0, 20);
      int keyPos = 0;
      while (keyPos < keyLength) {
        SBSHA.__Global.InitializeSHA1(out context);
        SBSHA.__Global.HashSHA1(ref context, Pass, (uint)passLength);
        SBSHA.__Global.HashSHA1(ref context, sv, (uint)sv.Length);
        digest = SBSHA.__Global.FinalizeSHA1(ref context);
        iv = SBUtils.__Global.DigestToByteArray160(digest);
        SBUtils.__Global.Move(iv, 0, sv, 0, 20);
        int svPos = 0;
        while (svPos < sv.Length && keyPos < keyLength) {
          Encrypted[keyPos + 20] = (byte)(sv[svPos] ^ Key[keyPos]);
          keyPos++;
          svPos++;
        }
      }
      SBSHA.__Global.InitializeSHA1(out context);
      SBSHA.__Global.HashSHA1(ref context, Pass, (uint)passLength);
      SBSHA.__Global.HashSHA1(ref context, Key, (uint)keyLength);
      digest = SBSHA.__Global.FinalizeSHA1(ref context);
      iv = SBUtils.__Global.DigestToByteArray160(digest);
      int encryptedLength = (Encrypted != null) ? Encrypted.Length : 0;
      // The check value is placed in the last 20 bytes, the slot Decryptkey compares against.
      SBUtils.__Global.Move(iv, 0, Encrypted, encryptedLength - 20, 20);
      return true;
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref iv);
      SBUtils.__Global.ReleaseArray(ref sv);
    }
  }
  #endregion
  #region Constructor and Destructor
  /// <summary>
  /// Starts with no entries; the count field keeps its default of 0, matching the empty array.
  /// </summary>
  public TElJKS() {
    FEntries = new TEntry[0];
    FIgnoreBadStorageSignature = true;
  }

  /// <summary>
  /// Frees every certificate in every chain, empties the chains and the entry array, then runs the
  /// base teardown.
  /// </summary>
  public override void Destroy() {
    if (FEntries != null) {
      for (int i = 0; i < FEntries.Length; i++) {
        TElX509Certificate[] chain = FEntries[i].Certificate_Chain;
        int chainCount = (chain != null) ? chain.Length : 0;
        for (int j = 0; j < chainCount; j++) {
          FEntries[i].Certificate_Chain[j].Free();
        }
        object chainObject = FEntries[i].Certificate_Chain;
        SBUtils.__Global.SetLength(ref chainObject, 0);
        FEntries[i].Certificate_Chain = (TElX509Certificate[])chainObject;
      }
      object entriesObject = FEntries;
      SBUtils.__Global.SetLength(ref entriesObject, 0);
      FEntries = (TEntry[])entriesObject;
    }
    base.Destroy();
  }
  #endregion
  /// <summary>
  /// Predicts how many bytes SaveToBuffer will write. The base of 12 covers the magic, version and
  /// count words. Each entry adds its alias length plus 14, for the tag, alias length and 8-byte
  /// time, and each certificate adds CertificateSize + 11. A key entry also adds 8, for the key
  /// length and chain count, plus its encoded key info size. The trailing 20 is the digest. For
  /// example, one trusted certificate of 500 bytes with alias "ca" gives 12 + 2 + 14 + 500 + 11 +
  /// 20 = 559.
  /// </summary>
  public int GetSaveBufferSize() {
    int size;
    int keySize;
    TElPKCS8EncryptedPrivateKeyInfo data;
    byte[] key = null;
    try {
      size = 12;
      key = new byte[0];
      for (int i = 0; i < FEntries_Count; i++) {
        string alias = FEntries[i].Alias;
        if (alias == null || alias.Length == 0) {
          // Empty aliases are counted as the "aliasN" name the save methods will give them, N
          // being the 1-based position.
          size = size + ("alias" + SBStrUtils.__Global.IntToStr(i + 1)).Length;
        }
        else {
          size = size + alias.Length;
        }
        size = size + 14;
        byte[] encodedKey = FEntries[i].EncodedKey;
        int encodedKeyLength = (encodedKey != null) ? encodedKey.Length : 0;
        if (encodedKeyLength != 0) {
          size = size + 8;
          data = new TElPKCS8EncryptedPrivateKeyInfo();
          data.EncryptionAlgorithm = __Global.SB_OID_JKS_KEY_PROTECTOR;
          data.EncryptionAlgorithmParams = SBUtils.__Global.BytesOfString("\x05\x00");
          data.EncryptedData = encodedKey;
          // Twice the encoded key length is offered as room for the key info encoding;
          // SaveToBuffer replaces keySize with the real length.
          keySize = encodedKeyLength * 2;
          SBUtils.__Global.SetLength(ref key, keySize);
          data.SaveToBuffer(key, 0, ref keySize);
          size = size + keySize;
          TElX509Certificate[] chain = FEntries[i].Certificate_Chain;
          int chainCount = (chain != null) ? chain.Length : 0;
          for (int j = 0; j < chainCount; j++) {
            size = size + FEntries[i].Certificate_Chain[j].CertificateSize + 11;
          }
        }
        else {
          // A trusted entry is counted as exactly one certificate, the first of its chain.
          size = size + FEntries[i].Certificate_Chain[0].CertificateSize + 11;
        }
      }
      return size + 20;
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref key);
    }
  }

  /// <summary>
  /// Writes the whole keystore to Stream, protected by JKS_Pass. It returns 0 on success, 3 when
  /// any write comes back short, or a nonzero code passed up from SaveCertToStream.
  /// </summary>
  public int SaveToStream(Stream Stream, string JKS_Pass) {
    byte[] tempbuf = null;
    byte[] wires = null;
    int written, keySize, certResult;
    long stamp, days, milliseconds;
    TElPKCS8EncryptedPrivateKeyInfo keyInfo;
    SBTypes.TMessageDigest160 digest;
    try {
      tempbuf = new byte[1024];
      // Resetting FSha here makes the closing digest cover only this save.
      SBSHA.__Global.InitializeSHA1(out FSha);
      wires = __Global.StringToUniBe(JKS_Pass);
      // The password bytes and the fixed string below are hashed but never written, so a reader
      // needs the same password to reproduce the digest.
      SBSHA.__Global.HashSHA1(ref FSha, wires, (uint)((wires != null) ? wires.Length : 0));
      wires = SBUtils.__Global.BytesOfString("Mighty Aphrodite");
      SBSHA.__Global.HashSHA1(ref FSha, wires, (uint)((wires != null) ? wires.Length : 0));
      // Four fixed magic bytes open the file.
      tempbuf[0] = 0xfe;
      tempbuf[1] = 0xed;
      tempbuf[2] = 0xfe;
      tempbuf[3] = 0xed;
      written = SaveToStreamViaSha(Stream, ref tempbuf, 4);
      if (written != 4) {
        return 3;
      }
      // The version word written is 2.
      __Global.Int2BEData(2, ref tempbuf, 4);
      written = SaveToStreamViaSha(Stream, ref tempbuf, 4);
      if (written != 4) {
        return 3;
      }
      __Global.Int2BEData((uint)FEntries_Count, ref tempbuf, 4);
      written = SaveToStreamViaSha(Stream, ref tempbuf, 4);
      if (written != 4) {
        return 3;
      }
      for (int i = 0; i < FEntries_Count; i++) {
        byte[] encodedKey = FEntries[i].EncodedKey;
        int encodedKeyLength = (encodedKey != null) ? encodedKey.Length : 0;
        if (encodedKeyLength != 0) {
          // Entry tag: 1 for a private-key entry, 2 for a trusted-certificate entry, decided by
          // whether EncodedKey has bytes.
          __Global.Int2BEData(1, ref tempbuf, 4);
        }
        else {
          __Global.Int2BEData(2, ref tempbuf, 4);
        }
        written = SaveToStreamViaSha(Stream, ref tempbuf, 4);
        if (written != 4) {
          return 3;
        }
        if (FEntries[i].Alias == null || FEntries[i].Alias.Length == 0) {
          // An empty alias is replaced by "alias" plus the 1-based position and stored back into
          // the entry, so saving changes the aliases that GetAlias returns afterwards.
          FEntries[i].Alias = "alias" + SBStrUtils.__Global.IntToStr(i + 1);
        }
        wires = SBUtils.__Global.BytesOfString(FEntries[i].Alias);
        int aliasLength = (wires != null) ? wires.Length : 0;
        __Global.Int2BEData((uint)aliasLength, ref tempbuf, 2);
        written = SaveToStreamViaSha(Stream, ref tempbuf, 2);
        if (written != 2) {
          return 3;
        }
        written = SaveToStreamViaSha(Stream, ref wires, aliasLength);
        if (written != ((wires != null) ? wires.Length : 0)) {
          return 3;
        }
        days = __Global.DaysBetween(new DateTime(1970, 1, 1), FEntries[i].CreationDate);
        milliseconds = __Global.MilliSecondOfTheDay(FEntries[i].CreationDate);
        // The creation time is written as milliseconds since the epoch date in the code, high 32
        // bits first. One day and 1000 ms after it gives 86401000, written as 0 followed by
        // 86401000.
        stamp = days * 86400000 + milliseconds;
        __Global.Int2BEData((uint)(stamp >> 32), ref tempbuf, 4);
        written = SaveToStreamViaSha(Stream, ref tempbuf, 4);
        if (written != 4) {
          return 3;
        }
        __Global.Int2BEData((uint)(stamp & 0xffffffff), ref tempbuf, 4);
        written = SaveToStreamViaSha(Stream, ref tempbuf, 4);
        if (written != 4) {
          return 3;
        }
        if (encodedKeyLength != 0) {
          // The stored EncodedKey is wrapped in a PKCS#8 encrypted private key structure under the
          // key-protector algorithm identifier, and that encoding is written with a 4-byte length
          // in front.
          keyInfo = new TElPKCS8EncryptedPrivateKeyInfo();
          try {
            keyInfo.EncryptionAlgorithm = __Global.SB_OID_JKS_KEY_PROTECTOR;
            keyInfo.EncryptionAlgorithmParams = SBUtils.__Global.BytesOfString("\x05\x00");
            keyInfo.EncryptedData = FEntries[i].EncodedKey;
            keySize = encodedKeyLength * 2;
            SBUtils.__Global.SetLength(ref wires, keySize);
            keyInfo.SaveToBuffer(wires, 0, ref keySize);
            __Global.Int2BEData((uint)keySize, ref tempbuf, 4);
            written = SaveToStreamViaSha(Stream, ref tempbuf, 4);
            if (written != 4) {
              return 3;
            }
            written = SaveToStreamViaSha(Stream, ref wires, keySize);
            if (written != keySize) {
              return 3;
            }
          }
          finally {
            // The key info object is freed on every path, including the early returns of 3 inside
            // the try.
            object keyInfoObject = keyInfo;
            SBUtils.__Global.FreeAndNil(ref keyInfoObject);
          }
          TElX509Certificate[] chain = FEntries[i].Certificate_Chain;
          int chainCount = (chain != null) ? chain.Length : 0;
          __Global.Int2BEData((uint)chainCount, ref tempbuf, 4);
          written = SaveToStreamViaSha(Stream, ref tempbuf, 4);
          if (written != 4) {
            return 3;
          }
          for (int j = 0; j < chainCount; j++) {
            certResult = SaveCertToStream(Stream, FEntries[i].Certificate_Chain[j]);
            if (certResult != 0) {
              return certResult;
            }
          }
        }
        else {
          // Trusted entries write only their first certificate, with no chain count.
          certResult = SaveCertToStream(Stream, FEntries[i].Certificate_Chain[0]);
          if (certResult != 0) {
            return certResult;
          }
        }
      }
      // The digest over everything hashed so far closes the file.
      digest = SBSHA.__Global.FinalizeSHA1(ref FSha);
      SBUtils.__Global.SetLength(ref wires, 20);
      wires = SBUtils.__Global.DigestToByteArray160(digest);
      written = SaveToStreamViaSha(Stream, ref wires, 20);
      if (written == 20) {
        return 0;
      }
      else {
        return 3;
      }
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref wires);
      SBUtils.__Global.ReleaseArray(ref tempbuf);
    }
  }

  /// <summary>
  /// Same layout as SaveToStream, written into DstBuffer starting at BufferPos, which ends just
  /// past the digest. It returns 9 before writing anything when BufferSize - BufferPos is below
  /// GetSaveBufferSize(); otherwise it uses the same codes as SaveToStream.
  /// </summary>
  public int SaveToBuffer(ref byte[] DstBuffer, int BufferSize, ref int BufferPos, string JKS_Pass) {
    byte[] tempbuf = null;
    byte[] wires = null;
    int written, keySize, certResult;
    long stamp, days, milliseconds;
    TElPKCS8EncryptedPrivateKeyInfo keyInfo;
    SBTypes.TMessageDigest160 digest;
    // This check is what lets the ...ViaSha buffer writes skip their own room checks.
    if (BufferSize - BufferPos < GetSaveBufferSize()) {
      return 9;
    }
    try {
      tempbuf = new byte[1024];
      SBSHA.__Global.InitializeSHA1(out FSha);
      wires = __Global.StringToUniBe(JKS_Pass);
      SBSHA.__Global.HashSHA1(ref FSha, wires, (uint)((wires != null) ? wires.Length : 0));
      wires = SBUtils.__Global.BytesOfString("Mighty Aphrodite");
      SBSHA.__Global.HashSHA1(ref FSha, wires, (uint)((wires != null) ? wires.Length : 0));
      tempbuf[0] = 0xfe;
      tempbuf[1] = 0xed;
      tempbuf[2] = 0xfe;
      tempbuf[3] = 0xed;
      written = SaveToBufferViaSha(tempbuf, ref DstBuffer, ref BufferPos, 4);
      if (written != 4) {
        return 3;
      }
      __Global.Int2BEData(2, ref tempbuf, 4);
      written = SaveToBufferViaSha(tempbuf, ref DstBuffer, ref BufferPos, 4);
      if (written != 4) {
        return 3;
      }
      __Global.Int2BEData((uint)FEntries_Count, ref tempbuf, 4);
      written = SaveToBufferViaSha(tempbuf, ref DstBuffer, ref BufferPos, 4);
      if (written != 4) {
        return 3;
      }
      for (int i = 0; i < FEntries_Count; i++) {
        byte[] encodedKey = FEntries[i].EncodedKey;
        int encodedKeyLength = (encodedKey != null) ? encodedKey.Length : 0;
        if (encodedKeyLength != 0) {
          __Global.Int2BEData(1, ref tempbuf, 4);
        }
        else {
          __Global.Int2BEData(2, ref tempbuf, 4);
        }
        written = SaveToBufferViaSha(tempbuf, ref DstBuffer, ref BufferPos, 4);
        if (written != 4) {
          return 3;
        }
        if (FEntries[i].Alias == null || FEntries[i].Alias.Length == 0) {
          // As in SaveToStream, an empty alias is renamed and the new name is kept in the entry.
          FEntries[i].Alias = "alias" + SBStrUtils.__Global.IntToStr(i + 1);
        }
        wires = SBUtils.__Global.BytesOfString(FEntries[i].Alias);
        int aliasLength = (wires != null) ? wires.Length : 0;
        __Global.Int2BEData((uint)aliasLength, ref tempbuf, 2);
        written = SaveToBufferViaSha(tempbuf, ref DstBuffer, ref BufferPos, 2);
        if (written != 2) {
          return 3;
        }
        written = SaveToBufferViaSha(wires, ref DstBuffer, ref BufferPos, aliasLength);
        if (written != ((wires != null) ? wires.Length : 0)) {
          return 3;
        }
        days = __Global.DaysBetween(new DateTime(1970, 1, 1), FEntries[i].CreationDate);
        milliseconds = __Global.MilliSecondOfTheDay(FEntries[i].CreationDate);
        stamp = days * 86400000 + milliseconds;
        __Global.Int2BEData((uint)(stamp >> 32), ref tempbuf, 4);
        written = SaveToBufferViaSha(tempbuf, ref DstBuffer, ref BufferPos, 4);
        if (written != 4) {
          return 3;
        }
        __Global.Int2BEData((uint)(stamp & 0xffffffff), ref tempbuf, 4);
        written = SaveToBufferViaSha(tempbuf, ref DstBuffer, ref BufferPos, 4);
        if (written != 4) {
          return 3;
        }
        if (encodedKeyLength != 0) {
          keyInfo = new TElPKCS8EncryptedPrivateKeyInfo();
          try {
            keyInfo.EncryptionAlgorithm = __Global.SB_OID_JKS_KEY_PROTECTOR;
            keyInfo.EncryptionAlgorithmParams = SBUtils.__Global.BytesOfString("\x05\x00");
            keyInfo.EncryptedData = FEntries[i].EncodedKey;
            keySize = encodedKeyLength * 2;
            SBUtils.__Global.SetLength(ref wires, keySize);
            keyInfo.SaveToBuffer(wires, 0, ref keySize);
            __Global.Int2BEData((uint)keySize, ref tempbuf, 4);
            written = SaveToBufferViaSha(tempbuf, ref DstBuffer, ref BufferPos, 4);
            if (written != 4) {
              return 3;
            }
            written = SaveToBufferViaSha(wires, ref DstBuffer, ref BufferPos, keySize);
            if (written != keySize) {
              return 3;
            }
          }
          finally {
            object keyInfoObject = keyInfo;
            SBUtils.__Global.FreeAndNil(ref keyInfoObject);
          }
          TElX509Certificate[] chain = FEntries[i].Certificate_Chain;
          int chainCount = (chain != null) ? chain.Length : 0;
          __Global.Int2BEData((uint)chainCount, ref tempbuf, 4);
          written = SaveToBufferViaSha(tempbuf, ref DstBuffer, ref BufferPos, 4);
          if (written != 4) {
            return 3;
          }
          for (int j = 0; j < chainCount; j++) {
            // The room left is recomputed for each certificate, since BufferPos moves after every
            // write.
            certResult = SaveCertToBuffer(FEntries[i].Certificate_Chain[j], ref DstBuffer, BufferSize - BufferPos, ref BufferPos);
            if (certResult != 0) {
              return certResult;
            }
          }
        }
        else {
          certResult = SaveCertToBuffer(FEntries[i].Certificate_Chain[0], ref DstBuffer, BufferSize - BufferPos, ref BufferPos);
          if (certResult != 0) {
            return certResult;
          }
        }
      }
      digest = SBSHA.__Global.FinalizeSHA1(ref FSha);
      SBUtils.__Global.SetLength(ref wires, 20);
      wires = SBUtils.__Global.DigestToByteArray160(digest);
      written = SaveToBufferViaSha(wires, ref DstBuffer, ref BufferPos, 20);
      if (written == 20) {
        return 0;
      }
      else {
        return 3;
      }
    }
    finally {
      SBUtils.__Global.ReleaseArray(ref wires);
      SBUtils.__Global.ReleaseArray(ref tempbuf);
    }
  }

  /// <summary>
  /// Decrypts the key at Index with Pass into Key. It returns false when the password's check value
  /// does not match. It throws when Index is out of range or names a trusted-certificate entry.
  /// </summary>
  public bool GetPrivateKey(int Index, string Pass, ref byte[] Key) {
    if (!GetIsPrivateKey(Index)) {
      throw new SBUtils.ESecureBlackboxError("Entry is not a private key!");
    }
    // Passwords are turned into bytes with StringToUniBe here and in the save methods, so the same
    // string always maps to the same key bytes.
    byte[] localPass = __Global.StringToUniBe(Pass);
    bool result = Decryptkey(FEntries[Index].EncodedKey, localPass, ref Key);
    localPass = null;
    return result;
  }

  /// <summary>
  /// Replaces an existing private key with Key encrypted under Pass, which may differ from the old
  /// password. It only accepts an index that already holds a private key.
  /// </summary>
  public bool SetPrivateKey(int Index, string Pass, byte[] Key) {
    if (!GetIsPrivateKey(Index)) {
      throw new SBUtils.ESecureBlackboxError("Entry is not a private key!");
    }
    byte[] localPass = __Global.StringToUniBe(Pass);
    bool result = Encryptkey(Key, localPass, ref FEntries[Index].EncodedKey);
    SBUtils.__Global.ReleaseArray(ref localPass);
    return result;
  }

  /// <summary>
  /// Appends a private-key entry with an empty chain, the given alias-less name and the current UTC
  /// time. It returns the new count, so the new entry sits at the result minus 1; the first add
  /// returns 1, for index 0.
  /// </summary>
  public int AddPrivateKey(string Pass, byte[] Key) {
    byte[] localPass = __Global.StringToUniBe(Pass);
    FEntries_Count++;
    object entriesObject = FEntries;
    SBUtils.__Global.SetLength(ref entriesObject, FEntries_Count);
    FEntries = (TEntry[])entriesObject;
    FEntries[FEntries_Count - 1].Certificate_Chain = new TElX509Certificate[0];
    int keyLength = (Key != null) ? Key.Length : 0;
    // Encryptkey allocates its own output array, so this preallocation only matters for the
    // empty-key branch below.
    FEntries[FEntries_Count - 1].EncodedKey = new byte[keyLength + 40];
    if (keyLength == 0) {
      SBUtils.__Global.SetLength(ref FEntries[FEntries_Count - 1].EncodedKey, 0);
    }
    else {
      Encryptkey(Key, localPass, ref FEntries[FEntries_Count - 1].EncodedKey);
    }
    FEntries[FEntries_Count - 1].Alias = "";
    FEntries[FEntries_Count - 1].CreationDate = DateTime.Now;
    FEntries[FEntries_Count - 1].CreationDate = FEntries[FEntries_Count - 1].CreationDate.ToUniversalTime();
    int result = FEntries_Count;
    SBUtils.__Global.ReleaseArray(ref localPass);
    return result;
  }

  /// <summary>
  /// Returns the certificate object held in the chain itself, so changes to it change the stored
  /// entry.
  /// </summary>
  public TElX509Certificate GetKeyCertificate(int Index, int Cert_Index) {
    if (!GetIsPrivateKey(Index)) {
      throw new SBUtils.ESecureBlackboxError("Entry is not a private key!");
    }
    // Cert_Index + 1 > chain length rejects indexes at or past the end of the chain.
    if (Cert_Index + 1 > GetChainCount(Index)) {
      throw new SBUtils.ESecureBlackboxError("Cert number out of index!");
    }
    TElX509Certificate result = FEntries[Index].Certificate_Chain[Cert_Index];
    return result;
  }

  /// <summary>
  /// Grows the chain of a private-key entry by one and stores a clone of Cert there, so the caller
  /// keeps its own Cert. It returns the new chain length, and the new certificate is at the result
  /// minus 1.
  /// </summary>
  public int AddKeyCertificate(int Index, TElX509Certificate Cert) {
    if (!GetIsPrivateKey(Index)) {
      throw new SBUtils.ESecureBlackboxError("Entry is not a private key!");
    }
    object chainObject = FEntries[Index].Certificate_Chain;
    TElX509Certificate[] chain = FEntries[Index].Certificate_Chain;
    int chainCount = (chain != null) ? chain.Length : 0;
    SBUtils.__Global.SetLength(ref chainObject, chainCount + 1);
    FEntries[Index].Certificate_Chain = (TElX509Certificate[])chainObject;
    int newCount = (FEntries[Index].Certificate_Chain != null) ? FEntries[Index].Certificate_Chain.Length : 0;
    FEntries[Index].Certificate_Chain[newCount - 1] = new TElX509Certificate((TSBComponentBase)null);
    Cert.Clone(FEntries[Index].Certificate_Chain[newCount - 1], true);
    return newCount;
  }

  public void DelKeyCertificate(int Index, int Cert_Index) {
    if (!GetIsPrivateKey(Index)) {
      throw new SBUtils.ESecureBlackboxError("Entry is not a private key!");
    }
    if (Cert_Index + 1 > GetChainCount(Index)) {
      throw new SBUtils.ESecureBlackboxError("Cert number out of index!");
    }
    int chainCount = GetChainCount(Index);
    // Later certificates shift down one place before the chain is shortened, keeping chain order.
    for (int i = Cert_Index; i < chainCount - 1; i++) {
      FEntries[Index].Certificate_Chain[i] = FEntries[Index].Certificate_Chain[i + 1];
    }
    object chainObject = FEntries[Index].Certificate_Chain;
    SBUtils.__Global.SetLength(ref chainObject, chainCount - 1);
    FEntries[Index].Certificate_Chain = (TElX509Certificate[])chainObject;
  }

  /// <summary>
  /// Returns the single certificate of a trusted entry. It throws for private-key entries and for
  /// an entry whose chain is empty.
  /// </summary>
  public TElX509Certificate GetTrustedCertificate(int Index) {
    if (GetIsPrivateKey(Index)) {
      throw new SBUtils.ESecureBlackboxError("Entry is not a trusted certificate!");
    }
    if (GetChainCount(Index) == 0) {
      throw new SBUtils.ESecureBlackboxError("Cert number out of index!");
    }
    TElX509Certificate result = FEntries[Index].Certificate_Chain[0];
    return result;
  }

  /// <summary>
  /// Appends a trusted entry holding a clone of Cert as its only certificate, with an empty key and
  /// the current UTC time. It returns the new count, so the entry is at the result minus 1.
  /// </summary>
  public int AddTrustedCertificate(TElX509Certificate Cert) {
    FEntries_Count++;
    object entriesObject = FEntries;
    SBUtils.__Global.SetLength(ref entriesObject, FEntries_Count);
    FEntries = (TEntry[])entriesObject;
    // Every trusted entry created here has exactly one certificate, which the save paths rely on
    // when they read Certificate_Chain[0].
    FEntries[FEntries_Count - 1].Certificate_Chain = new TElX509Certificate[1];
    FEntries[FEntries_Count - 1].EncodedKey = new byte[0];
    FEntries[FEntries_Count - 1].Certificate_Chain[0] = new TElX509Certificate((TSBComponentBase)null);
    Cert.Clone(FEntries[FEntries_Count - 1].Certificate_Chain[0], true);
    FEntries[FEntries_Count - 1].Alias = "";
    FEntries[FEntries_Count - 1].CreationDate = DateTime.Now;
    FEntries[FEntries_Count - 1].CreationDate = FEntries[FEntries_Count - 1].CreationDate.ToUniversalTime();
    int result = FEntries_Count;
    return result;
  }

  /// <summary>
  /// Frees the entry's certificate, shifts later entries down one index, and shrinks the array and
  /// count together. The indexes of all later entries drop by one.
  /// </summary>
  public void DelTrustedCertificate(int Index) {
    if (GetIsPrivateKey(Index)) {
      throw new SBUtils.ESecureBlackboxError("Entry is not a trusted certificate!");
    }
    FEntries[Index].Certificate_Chain[0].Free();
    for (int i = Index; i < FEntries_Count - 1; i++) {
      FEntries[i] = FEntries[i + 1];
    }
    object entriesObject = FEntries;
    SBUtils.__Global.SetLength(ref entriesObject, FEntries_Count - 1);
    FEntries = (TEntry[])entriesObject;
    FEntries_Count--;
  }

  /// <summary>
  /// No range check is made here beyond the array's own, which throws IndexOutOfRangeException for
  /// a bad index.
  /// </summary>
  public string GetAlias(int Index) {
    string result = FEntries[Index].Alias;
    return result;
  }

  /// <summary>
  /// An empty or null alias set here is renamed to "aliasN" by the next save.
  /// </summary>
  public void SetAlias(int Index, string Alias) {
    FEntries[Index].Alias = Alias;
  }

  #region Properties Implementation
  public int Entries_Count {
    get {
      return FEntries_Count;
    }
  }

  /// <summary>
  /// Indexed property giving the chain length of the entry at index, through GetChainCount and its
  /// range check.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("PrivateKeyCert_Count")]
  public int this[int index] {
    get {
      int result = GetChainCount(index);
      return result;
    }
  }

  /// <summary>
  /// Indexed IsPrivateKey accessor that forwards to GetIsPrivateKey.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public bool get_IsPrivateKey(int Index) {
    bool result = GetIsPrivateKey(Index);
    return result;
  }

  /// <summary>
  /// Holds the flag that the constructor sets to true.
  /// </summary>
  public bool IgnoreBadStorageSignature {
    get {
      return FIgnoreBadStorageSignature;
    }
    set {
      FIgnoreBadStorageSignature = value;
    }
  }
  #endregion
  }

} // namespace
