/*
 * Every field is read through LoadFromBufferViaSha into an object-typed buffer, and the running
 * SHA-1 in FSha is seeded with the password and the fixed phrase before the first read. Entries
 * are appended to FEntries one by one as they are parsed. An early error return keeps the entries
 * read so far, and BufferPos stays where reading stopped. After the last entry, the finished
 * digest is compared with the 20 bytes that follow.
 */
using SBUtils;

namespace SBJKS {
using System;
using SBX509;
using SBPKCS8;

public partial class TElJKS
{
  /// <summary>
  /// Reads a key store written by SaveToBuffer from Src_Buffer[BufferPos..BufferSize-1], replacing
  /// the entries: magic FEEDFEED, version 2, the entry count, each entry (tag 1 private key with
  /// its encrypted key and chain, tag 2 trusted certificate; alias, creation time in milliseconds
  /// since 1970), then the SHA-1 of the password (UTF-16BE), "Mighty Aphrodite" and all bytes
  /// before it. Returns 0, or one of the E_JKS_* codes; a wrong checksum is an error only
  /// when IgnoreBadStorageSignature is off.
  /// </summary>
  public int LoadFromBuffer(byte[] Src_Buffer, int BufferSize, ref int BufferPos, string JKS_Pass) {
    byte[] tempbuf = new byte[8];
    byte[] wires;
    // tempBuffer is tempbuf typed as object for the ref parameter, and the checks below read
    // tempbuf.
    object tempBuffer = tempbuf;
    SBSHA.__Global.InitializeSHA1(out FSha);
    wires = __Global.StringToUniBe(JKS_Pass);
    SBSHA.__Global.HashSHA1(ref FSha, wires, (uint)((wires != null) ? wires.Length : 0));
    wires = SBUtils.__Global.BytesOfString("Mighty Aphrodite");
    SBSHA.__Global.HashSHA1(ref FSha, wires, (uint)wires.Length);
    // The certificates of the entries being replaced are freed before the array is dropped.
    for (int i = 0; i < FEntries_Count; i++) {
      TElX509Certificate[] chain = FEntries[i].Certificate_Chain;
      for (int j = 0; j < ((chain != null) ? chain.Length : 0); j++) {
        chain[j].Free();
      }
    }
    FEntries = new TEntry[0];
    FEntries_Count = 0;
    if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 4) != 4) {
      return __Global.E_JKS_READ_ERROR;
    }
    if (__Global.BEData2Int(tempbuf, 4) != 0xfeedfeed) {
      return __Global.E_JKS_FORMAT_ERROR;
    }
    if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 4) != 4) {
      return __Global.E_JKS_READ_ERROR;
    }
    if (__Global.BEData2Int(tempbuf, 4) != 2) {
      return __Global.E_JKS_VERSION_ERROR;
    }
    if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 4) != 4) {
      return __Global.E_JKS_READ_ERROR;
    }
    // The count is cast to int, so a stored value with the top bit set turns negative and is
    // rejected.
    int count = (int)__Global.BEData2Int(tempbuf, 4);
    if (count < 0) {
      return __Global.E_JKS_FORMAT_ERROR;
    }
    for (int i = 0; i < count; i++) {
      if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 4) != 4) {
        return __Global.E_JKS_READ_ERROR;
      }
      uint tag = __Global.BEData2Int(tempbuf, 4);
      if (tag != 1 && tag != 2) {
        return __Global.E_JKS_FORMAT_ERROR;
      }
      TEntry entry = new TEntry();
      if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 2) != 2) {
        return __Global.E_JKS_READ_ERROR;
      }
      // The alias length is two bytes, so it ranges over 0..65535.
      int length = (int)__Global.BEData2Int(tempbuf, 2);
      object alias = new byte[length];
      if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref alias, length) != length) {
        return __Global.E_JKS_READ_ERROR;
      }
      entry.Alias = SBUtils.__Global.StringOfBytes((byte[])alias);
      if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 8) != 8) {
        return __Global.E_JKS_READ_ERROR;
      }
      long stamp = 0;
      // The eight bytes are read big-endian: 00 00 00 00 00 00 03 E8 gives 1000, one second after
      // the epoch.
      for (int k = 0; k < 8; k++) {
        stamp = (stamp << 8) | tempbuf[k];
      }
      entry.CreationDate = new DateTime(1970, 1, 1).AddMilliseconds(stamp);
      // A trusted-certificate entry (tag 2) keeps this 1, so it holds one certificate; a key entry
      // reads its own count.
      int chainCount = 1;
      entry.EncodedKey = new byte[0];
      if (tag == 1) {
        if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 4) != 4) {
          return __Global.E_JKS_READ_ERROR;
        }
        length = (int)__Global.BEData2Int(tempbuf, 4);
        // Math.Max keeps a negative length from failing the allocation, so the length < 0 test
        // below can reject it first.
        object keyBuf = new byte[Math.Max(length, 0)];
        if (length < 0 || LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref keyBuf, length) != length) {
          return __Global.E_JKS_READ_ERROR;
        }
        TElPKCS8EncryptedPrivateKeyInfo keyInfo = new TElPKCS8EncryptedPrivateKeyInfo();
        try {
          if (keyInfo.LoadFromBuffer((byte[])keyBuf, 0, length) != 0) {
            return __Global.E_JKS_KEY_FORMAT_ERROR;
          }
          // Only the encrypted data of the parsed PKCS#8 structure is kept.
          entry.EncodedKey = SBUtils.__Global.CloneBuffer(keyInfo.EncryptedData);
        }
        finally {
          // Runs on every path, including the format-error return.
          keyInfo.Free();
        }
        if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref tempBuffer, 4) != 4) {
          return __Global.E_JKS_READ_ERROR;
        }
        chainCount = (int)__Global.BEData2Int(tempbuf, 4);
        if (chainCount < 0) {
          return __Global.E_JKS_FORMAT_ERROR;
        }
      }
      entry.Certificate_Chain = new TElX509Certificate[0];
      // The entry is appended before its certificates are read. If a certificate fails, the entry
      // stays in FEntries with a chain loaded only in part.
      FEntries_Count++;
      object entriesObject = FEntries;
      SBUtils.__Global.SetLength(ref entriesObject, FEntries_Count);
      FEntries = (TEntry[])entriesObject;
      FEntries[FEntries_Count - 1] = entry;
      for (int j = 0; j < chainCount; j++) {
        TElX509Certificate cert = new TElX509Certificate((TSBComponentBase)null);
        object chainObject = FEntries[FEntries_Count - 1].Certificate_Chain;
        // The chain grows one slot at a time, and each certificate is stored before it is loaded.
        // A certificate whose load fails is therefore still held by the entry and is freed by the
        // next load.
        SBUtils.__Global.SetLength(ref chainObject, j + 1);
        FEntries[FEntries_Count - 1].Certificate_Chain = (TElX509Certificate[])chainObject;
        FEntries[FEntries_Count - 1].Certificate_Chain[j] = cert;
        int certResult = LoadCertFromBuffer(Src_Buffer, BufferSize, ref BufferPos, ref cert);
        if (certResult != 0) {
          return certResult;
        }
      }
    }
    // The digest is finished before the stored checksum is reached, so those 20 bytes are not part
    // of it.
    byte[] digest = SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.FinalizeSHA1(ref FSha));
    if (BufferSize - BufferPos < 20) {
      return __Global.E_JKS_READ_ERROR;
    }
    bool signatureOk = SBUtils.__Global.CompareMem(digest, 0, Src_Buffer, BufferPos, 20);
    // BufferPos moves past the checksum whether or not it matched.
    BufferPos += 20;
    if (!signatureOk && !FIgnoreBadStorageSignature) {
      return __Global.E_JKS_SIGNATURE;
    }
    return 0;
  }
}

} // namespace
