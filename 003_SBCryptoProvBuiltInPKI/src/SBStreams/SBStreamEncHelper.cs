/*
 * Copies data between streams and wraps streams in three Stream subclasses. The static CopyStream
 * overloads move bytes in chunks and return the count copied, and thin helpers read, write, seek
 * and clear streams. TElMultiStream presents an ordered list of added streams as one read-only,
 * seekable stream. It keeps its own position and a cached total length that AddStream invalidates.
 * TElReadCachingStream and TElWriteCachingStream each wrap one stream with a byte cache of 131072
 * bytes by default. Their Position and Length account for bytes still held in the cache, and
 * seeking, resizing the cache or replacing the stream first discards or flushes it.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
#region Used units
using SBUtils;
using SBStrUtils;
using SBTypes;
using SBX509;
using SBCryptoProv;
using SBRDN;
using SBSocket;
using SBHashFunction;
using SBX509Ext;
using SBCustomCertStorage;
using SBJSON;
using SBEncoding;
using SBASN1Tree;
using SBASN1;
using SBPublicKeyCrypto;
using SBStreams;
#endregion

namespace SBStreams {
public class __Global {
internal const string SStreamNotAssigned = "Stream is not assigned";
internal const int STREAM_CACHE_SIZE = 131072;

#region Stream processing

/// <summary>
/// Copies up to Count bytes from the source's current position and returns how many bytes the
/// destination accepted. A negative Count copies nothing. Count 0 means the whole stream: the
/// source is rewound to 0 and Count becomes long.MaxValue, so copying runs until Read returns 0.
/// Progress is measured from changes in DestStream.Position, so the destination must report a
/// position.
/// </summary>
public static long CopyStream(System.IO.Stream SrcStream, System.IO.Stream DestStream, long Count = 0) {
  long val, i;
  byte[] buffer = null;
    long Position, Size, SrcSize, Written;
  
  Written = 0;

  try {
    if (Count < 0) {
      Written = 0;
      return Written;
    }
  
    if (Count == 0) {
      SrcStream.Position = 0;
      Count = long.MaxValue;
    }
    
    Written = 0;
  
    Position = SrcStream.Position;
    
    SrcSize = SrcStream.Length;

    // The buffer holds the rest of the source in one piece when its length is known. For example,
    // length 100000 at position 40000 gives a 60000-byte buffer. A zero length, or a position at
    // or past the end, falls back to 32768.
    if (SrcSize > 0) {
      Size = SrcSize - Position;
      if (Size <= 0) {
        Size = 32768;
      }
    } else {
      Size = 32768;
    }
    
    buffer = new byte[Size];

    while (Written < Count) {
      i = Count - Written;
      if (i > Size) {
        i = Size;
      }

      val = SrcStream.Read(buffer, 0, (int)(i));
      if (val > 0) {
        i = 0;
        // Position is reused here to hold how far the last Write moved the destination. If a write
        // moves it by zero, the inner loop breaks and the check below ends the copy, so a
        // destination that accepts nothing cannot cause an endless loop.
        while (i < val) {
          Position = DestStream.Position;
          DestStream.Write(buffer, (int)(i), (int)(val - i));
          Position = DestStream.Position - Position;
          if (Position > 0) {
            i += Position;
            Written += Position;
          } else {
            break;
          }
        }

        if (Position == 0) {
          break;
        }
      } else {
        break;
      }
    }
  } finally {
    // Runs even when a read or write throws, so the buffer is always released.
    SBUtils.__Global.ReleaseArray(ref buffer);
  }
  
  return Written;
}

/// <summary>
/// Copies up to Count bytes starting at Offset in the source, in 8192-byte chunks, and stops early
/// at the source's Length. Unlike the first overload, Count 0 copies nothing. With PreservePosition
/// the original source position is restored even if an exception escapes.
/// </summary>
public static long CopyStream(System.IO.Stream SrcStream, System.IO.Stream DestStream, long Offset, long Count, bool PreservePosition = true) {
  byte[] buffer = null;
  long Length, Length2;
  long Pos;
  long Result = 0;

  Pos = SrcStream.Position;
  try {
    SBUtils.__Global.SetLength(ref buffer, 8192);
    
    SrcStream.Position = Offset;
    
    while (((Count > 0) && ((SrcStream.Position < SrcStream.Length)))) {
      // For example, Count 20000 is read as chunks of 8192, 8192 and 3616 bytes.
      Length = SBUtils.__Global.Min(Count, 8192);
      Length2 = SrcStream.Read(buffer, 0, (int)(Length));
      DestStream.Write(buffer, 0, (int)(Length2));

        Count -= Length2;
      Result += Length2;
    }
  } finally {
    if (PreservePosition) {
      SrcStream.Position = Pos;
    }
        
    SBUtils.__Global.ReleaseArray(ref buffer);
  }

    return Result;
}

/// <summary>
/// Performs the same chunked copy from Offset but ends when Read returns 0 rather than comparing
/// against Length. Once Count reaches 0, the next Read asks for 0 bytes, gets 0 and exits the loop.
/// After each chunk ProgressEvent receives a null sender, the requested total and the bytes copied
/// so far. Setting Cancel stops the copy and returns that count.
/// </summary>
public static long CopyStream(System.IO.Stream Source, System.IO.Stream Dest, long Offset, long Count, bool PreservePosition, TSBProgressEvent ProgressEvent) {
  byte[] buffer = null;
  long Length, Total, Pos;
  long Result;
  long ReadCount;
  bool Cancel;

  Result = 0;
  if (Count == 0) {
    return Result;
  }
  Pos = Source.Position;
  try {
    SBUtils.__Global.SetLength(ref buffer, 8192);
    
    Source.Position = Offset;
    
    Total = Count;
    while (true) {
      Length = SBUtils.__Global.Min(Count, 8192);
      ReadCount = Source.Read(buffer, 0, (int)(Length));
      if (ReadCount == 0) {
        break;
      }
      Dest.Write(buffer, 0, (int)(ReadCount));
      Count -= ReadCount;
      Result += ReadCount;
      // Cancel is reset on every chunk, so a handler must request cancellation on the call where
      // it wants to stop.
      Cancel = false;
      if (ProgressEvent != null) {
        ProgressEvent(null, Total, Result, ref Cancel);
      }
      if (Cancel) {
        break;
      }
    }
  } finally {
    if (PreservePosition) {
      Source.Position = Pos;
    }
   
    SBUtils.__Global.ReleaseArray(ref buffer);
  }
  return Result;
}

public static long StreamPosition(System.IO.Stream Stream) {
  long result = Stream.Position;
  return result;
}

public static long StreamSize(System.IO.Stream Stream) {
  long result = Stream.Length;
  return result;
}

public static void SetStreamPosition(System.IO.Stream Stream, long Position) {
  Stream.Position = Position;
}

/// <summary>
/// Requires the full Count from a single Read call. Stream.Read may legally return fewer bytes than
/// asked, and any short read here throws IOException.
/// </summary>
public static void StreamRead(System.IO.Stream Stream, ref byte[] Buffer, int Offset, int Count) {
  if (Stream.Read(Buffer, Offset, Count) != Count) {
    throw new IOException();
  }
}

public static void StreamWrite(System.IO.Stream Stream, byte[] Buffer, int Offset, int Count) {
  Stream.Write(Buffer, Offset, Count);
}

/// <summary>
/// Writes the bytes from BytesOfString followed by the two CR LF bytes. An empty Text writes only
/// the line break.
/// </summary>
public static void StreamWriteLn(System.IO.Stream Stream, string Text) {
  byte[] buffer = SBUtils.__Global.EmptyArray();
  
  if (!SBStrUtils.__Global.StringIsEmpty(Text)) {
    buffer = SBUtils.__Global.BytesOfString(Text);
    StreamWrite(Stream, buffer, (int)(0), ((buffer) != null) ? ((Array)buffer).Length : (int)(0));
  }
  
  StreamWrite(Stream, SBConstants.__Global.CRLFByteArray, (int)(0), (int)(2));
}

public static void StreamClear(System.IO.MemoryStream Stream) {
  Stream.SetLength(0);
}

#endregion

}
}

/* /namespace SBStreams */
namespace SBStreams {

public class Unit : __Global {
  public Unit() {
  }
}

/// <summary>
/// Pairs one stream with its position at wrap time and a flag for whether Close frees it.
/// TElMultiStream reads and sizes each member from 0 over its full Length and does not use Start.
/// </summary>
public class TElDataStream : TSBDisposableBase {
  protected long FStart;
  protected System.IO.Stream FStream;
  protected bool FFreeOnSent;
  
  /// <summary>
  /// Frees the stream only when FFreeOnSent is set, but drops the reference in both cases. Stream
  /// is null afterwards, so a second Close does nothing further.
  /// </summary>
  protected internal void Close() {
    object O;
    if (FFreeOnSent) {
      O = FStream;
      SBUtils.__Global.FreeAndNil(ref O);
      FStream = (System.IO.Stream)(O);
    }

    FStream = null;
  }
  
  /// <summary>
  /// Reads LStream.Position at once, so LStream must not be null.
  /// </summary>
  public TElDataStream(System.IO.Stream LStream, bool LFreeOnSent) {
    FStream = LStream;
    FStart = LStream.Position;
    FFreeOnSent = LFreeOnSent;
  }
  
  public override void Destroy() {
    this.Close();
    base.Destroy();
  }
  
  public long Start {
    get {
      return FStart;
    }
  }

  public System.IO.Stream Stream {
    get {
      return FStream;
    }

    set {
      FStream = value;
    }
  }

  public bool FreeOnSent {
    get {
      return FFreeOnSent;
    }

    set {
      FFreeOnSent = value;
    }
  }
}

/// <summary>
/// Read-only concatenation of member streams. FPosition is the logical position and is independent
/// of the members' own positions. Write, Flush and SetLength throw NotSupportedException.
/// </summary>
public class TElMultiStream : System.IO.Stream, System.IDisposable, IElDisposalTarget {
  protected TElDisposalHelper FDisposalHelper;
  /// <summary>
  /// TElDataStream entries in the order they were added; this order defines the concatenated byte
  /// order.
  /// </summary>
  protected SBUtils.ArrayList FStreams;
  protected long FTotalSize;
  protected bool FSizeValid;
  protected long FPosition;
  
  /// <summary>
  /// Closes every entry, which frees the streams that were added with FreeStream set, then empties
  /// the list. With an empty list the loop body is skipped.
  /// </summary>
  protected void CleanupStreams() {
    int i;
    int tmp1;

    tmp1 = FStreams.Count - 1;
    i = 0;
    if (i <= tmp1) {
      tmp1 = tmp1 + 1;
      do {
        (FStreams[i] as TElDataStream).Close();
        i++;
      } while (!(i == tmp1));
    }
    FStreams.Clear();
  }
  
  /// <summary>
  /// Sums the member lengths once and caches the result until AddStream clears FSizeValid. A member
  /// that grows after the sum is taken is not reflected until another stream is added. Example:
  /// members of 10, 0 and 5 bytes give 15.
  /// </summary>
  protected long GetTotalSize() {
    int i;
        long result;
    int tmp1;

    if (FSizeValid) {
            result = FTotalSize;
            return result;
    }
        result = 0;
    tmp1 = FStreams.Count - 1;
    i = 0;
    if (i <= tmp1) {
      tmp1 = tmp1 + 1;
      do {
        result += (FStreams[i] as TElDataStream).Stream.Length;
        i++;
      } while (!(i == tmp1));
    }
    FTotalSize = result;
    FSizeValid = true;
        return result;
  }
  
  /// <summary>
  /// Walks the members to find the one containing FPosition, skipping each member whose end is at
  /// or before it. Example: with lengths 10 and 5 and FPosition 12, the first member is skipped and
  /// CurrPos becomes 10. The read then starts at offset 2 of the second member. Zero-length members
  /// are always skipped.
  /// </summary>
  protected int DoRead(byte[] Buffer, int Offset, int Count) {
        int i;
    System.IO.Stream S;
        long Read2, DataSize, CurrPos, Len;
        long LongCount = Count;
        int Res = 0;

    i = 0;
    CurrPos = 0;
    while (i < FStreams.Count) {
      DataSize = (FStreams[i] as TElDataStream).Stream.Length;
      if (CurrPos + DataSize > FPosition) {
        break;
      }

      CurrPos += DataSize;
      i++;
    }
    
    // FPosition is at or beyond the total length, so the read returns 0 bytes.
    if (i == FStreams.Count) {
      /* Cannot read from the specified position */
      Res = 0;
      return Res;
    }
    
    while (i < FStreams.Count) {
      S = (FStreams[i] as TElDataStream).Stream;
      // Each member's own Position is overwritten on every read, so other code that uses the same
      // stream object sees it move.
      S.Position = (long)(FPosition - CurrPos);
      // Reads stop at the member's end. The next member then starts at offset 0, because CurrPos
      // advances by that member's length.
      Len = SBUtils.__Global.Min(S.Length - S.Position, LongCount);

      Read2 = S.Read(Buffer, Offset, (int)(Len));
      FPosition += Read2;
      Res += (int)(Read2);
      Offset += (int)(Read2);

      LongCount -= Read2;
      // Once Count is satisfied, reading stops. Otherwise reading continues into the next member,
      // and at the end of the last member it returns fewer than Count bytes.
      if (LongCount == 0) {
        break;
      }

       i = i+1;
      CurrPos += S.Length;
    }

      return Res;
  }
  
  public TElMultiStream() {
    FDisposalHelper = new TElDisposalHelper();
    FStreams = new SBUtils.ArrayList();
    // An empty list has a known total of 0, so the cached size starts as valid.
    FSizeValid = true;
    FTotalSize = 0;
  }

  public virtual void Destroy() {
    this.CleanupStreams();
  }

  public void Dispose() {
    FDisposalHelper.DisposeOfMe(this, true);
  }

  /// <summary>
  /// Rejects a stream object that is already in the list, compared by reference, and returns false.
  /// Otherwise it appends the stream at the end and invalidates the cached total. FreeStream
  /// decides whether CleanupStreams frees the stream.
  /// </summary>
  public bool AddStream(System.IO.Stream AStream, bool FreeStream) {
    int i;
    int tmp2;
    TElDataStream Data;
    bool result;
    
    tmp2 = FStreams.Count - 1;
    i = 0;
    if (i <= tmp2) {
      tmp2 = tmp2 + 1;
      do {
        if ((FStreams[i] as TElDataStream).Stream == AStream) {
          result = false;
          return result;
        }
        i++;
      } while (!(i == tmp2));
    }
    
    Data = new TElDataStream(AStream, FreeStream);
    
    FStreams.Add(Data);
    
    FSizeValid = false;
    
    result = true;
    return result;
  }

  public void Close() {
    this.CleanupStreams();
  }
  
  public override bool CanRead {
    get {
      bool result = true;
      return result;
    }
  }

  public override bool CanSeek {
    get {
      bool result = true;
      return result;
    }
  }

  public override bool CanWrite {
    get {
      bool result = false;
      return result;
    }
  }
  
  public override long Length {
    get {
      long result = this.GetTotalSize();
      return result;
    }
  }
  
  public override long Position {
    get {
      long result = FPosition;
      return result;
    }

    set {
      Seek(value, System.IO.SeekOrigin.Begin);
    }
  }
  
  public override void Flush() {
    throw new System.NotSupportedException();
  }
  
  public override void SetLength(long Value) {
    throw new System.NotSupportedException();
  }
  
  public override void Write(byte[] buffer, int Offset, int Count) {
    throw new System.NotSupportedException();
  }

  /// <summary>
  /// Offset and Count are cast to int, so values outside the int range are truncated.
  /// </summary>
  public long Read(byte[] Buffer, long Offset, long Count) {
      long result = DoRead(Buffer, (int)(Offset), (int)(Count));
      return result;
  }

  public override int Read(byte[] buffer, int Offset, int Count) {
    int result = DoRead(buffer, Offset, Count);
    return result;
  }
  
  /// <summary>
  /// Clamps the position to 0..Length and ignores requests it cannot map instead of throwing. With
  /// End, a positive Offset counts back from the end: Offset 3 on length 15 gives 12, and an Offset
  /// at or above the length gives 0. A negative Offset with End or Begin leaves the position
  /// unchanged. With Current, the sum is clamped to 0..Length.
  /// </summary>
  public override long Seek(long Offset, System.IO.SeekOrigin Origin) {
    long Sz = this.GetTotalSize();
    if (Origin == System.IO.SeekOrigin.End) {
      if (Offset >= Sz) {
        FPosition = 0;
      } else if (Offset >= 0) {
        FPosition = Sz - Offset;
      }
    } else if (Origin == System.IO.SeekOrigin.Current) {
      if (Offset < 0) {
        FPosition = SBUtils.__Global.Max(0, FPosition + Offset);
      } else if (Offset > 0) {
        FPosition = SBUtils.__Global.Min(Sz, FPosition + Offset);
      }
    } else if ((Origin == System.IO.SeekOrigin.Begin) && (Offset >= 0)) {
      FPosition = SBUtils.__Global.Min(Sz, Offset);
    }

    long Position = FPosition;
        return Position;
  }
}

/// <summary>
/// Read-only wrapper that fills FCache from the underlying stream in CacheSize blocks and serves
/// smaller reads from it. FDataInCache is the number of bytes filled and FNextDataInCache is the
/// next unread index. The bytes between them have already been taken from FStream, which is
/// therefore ahead of the logical position. Stream must be assigned before Read or Seek.
/// </summary>
public class TElReadCachingStream : System.IO.Stream, System.IDisposable, IElDisposalTarget {
  protected TElDisposalHelper FDisposalHelper;
  protected byte[] FCache;
  protected int FCacheSize;
  protected int FDataInCache;
  protected int FNextDataInCache;
  protected System.IO.Stream FStream;
  
  /// <summary>
  /// Before the cache is discarded, moves the underlying stream back by the cached bytes not yet
  /// consumed so none are skipped. Example: 100 bytes cached with 30 consumed gives a seek of -70.
  /// </summary>
  protected void SetCacheSize(int Value) {
    if (FDataInCache - FNextDataInCache > 0) {
      FStream.Seek(-(FDataInCache - FNextDataInCache), System.IO.SeekOrigin.Current);
    }

    SBUtils.__Global.SetLength(ref FCache, Value);
    FCacheSize = Value;
    FDataInCache = 0;
    FNextDataInCache = 0;
  }
  
  /// <summary>
  /// Discards any cached bytes without seeking the previous stream back.
  /// </summary>
  protected void SetStream(System.IO.Stream Stream) {
    FStream = Stream;
    FDataInCache = 0;
    FNextDataInCache = 0;
  }
  
  public TElReadCachingStream() {
    FDisposalHelper = new TElDisposalHelper();
    FStream = null;
    SBUtils.__Global.SetLength(ref FCache, 131072);
    FCacheSize = 131072;
    FDataInCache = 0;
    FNextDataInCache = 0;
  }

  public virtual void Destroy() {
    SBUtils.__Global.ReleaseArray(ref FCache);

    FStream = null;
  }

  public void Dispose() {
    FDisposalHelper.DisposeOfMe(this, true);
  }
  
  /// <summary>
  /// Disposes the wrapped stream itself and empties the cache. The FStream reference is kept.
  /// </summary>
  public void Close() {
    if (FStream == null) {
      throw new ESecureBlackboxError(__Global.SStreamNotAssigned);
    }
    
    FStream.Dispose();
    FDataInCache = 0;
    FNextDataInCache = 0;
  }
  
  public override bool CanRead {
    get {
      bool result = true;
      return result;
    }
  }

  public override bool CanSeek {
    get {
      bool result = FStream.CanSeek;
      return result;
    }
  }

  public override bool CanWrite {
    get {
      bool result = false;
      return result;
    }
  }

  public override long Length {
    get {
      long result = FStream.Length;
      return result;
    }
  }

  /// <summary>
  /// Example: FStream at 4096 with 4096 bytes cached and 1000 consumed gives 4096 - 3096 = 1000.
  /// </summary>
  public override long Position {
    get {
      long result = FStream.Position - (FDataInCache - FNextDataInCache);
      return result;
    }

    set {
      Seek(value, System.IO.SeekOrigin.Begin);
    }
  }
  
  public override void Flush() {
    throw new System.NotSupportedException();
  }
  
  public override void SetLength(long Value) {
    throw new System.NotSupportedException();
  }
  
  public override void Write(byte[] buffer, int Offset, int Count) {
    throw new System.NotSupportedException();
  }
  
  /// <summary>
  /// Makes at most one underlying Read per call, so it can return fewer than Count bytes before the
  /// end. If the cache lacks Count unread bytes, it copies what is left, then reads the remainder
  /// straight into buffer when it exceeds CacheSize, or refills the cache and copies from it.
  /// Example: 6 bytes unread and Count 8 copies 6, refills the cache, then copies 2 more, returning
  /// 8.
  /// </summary>
  public override int Read(byte[] buffer, int Offset, int Count) {
    int Res;

    if (FStream == null) {
      throw new ESecureBlackboxError(__Global.SStreamNotAssigned);
    }

    if (Count <= FDataInCache - FNextDataInCache) {
      SBUtils.__Global.Move(FCache, FNextDataInCache, buffer, Offset, Count);
      Res = Count;
      FNextDataInCache += Count;
    } else {
      int i = Offset;
      if (FNextDataInCache < FDataInCache) {
        SBUtils.__Global.Move(FCache, FNextDataInCache, buffer, Offset, FDataInCache - FNextDataInCache);
        Res = FDataInCache - FNextDataInCache;
        Count -= Res;
        i += Res;
      } else {
        Res = 0;
      }
      
      if (Count > FCacheSize) {
        Res += FStream.Read(buffer, i, Count);
        FDataInCache = 0;
        FNextDataInCache = 0;
      } else {
        FDataInCache = FStream.Read(FCache, 0, FCacheSize);

        // A short refill limits the copy to what actually arrived.
        if (FDataInCache < Count) {
          Count = FDataInCache;
        }

        SBUtils.__Global.Move(FCache, 0, buffer, i, Count);
        FNextDataInCache = Count;
        Res += Count;
      }
    }
    
    return Res;
  }
  
  /// <summary>
  /// A Current seek that lands inside the cache only moves FNextDataInCache and does not touch the
  /// underlying stream. Landing exactly at FDataInCache fails the strict test and seeks the
  /// underlying stream instead.
  /// </summary>
  public override long Seek(long Offset, System.IO.SeekOrigin Origin) {
    if (FStream == null) {
      throw new ESecureBlackboxError(__Global.SStreamNotAssigned);
    }
    
    long Result;
    if (Origin == System.IO.SeekOrigin.Current) {
      if ((Offset >= 0) && ((FNextDataInCache + Offset < FDataInCache))) {
        FNextDataInCache += (int)Offset;
        Result = FStream.Position - (FDataInCache - FNextDataInCache);
      } else if ((Offset < 0) && ((Offset + FNextDataInCache >= 0))) {
        FNextDataInCache = (int)(FNextDataInCache + Offset);
        Result = FStream.Position - (FDataInCache - FNextDataInCache);
      } else {
        // The offset is reduced by the unread cached bytes, because FStream is ahead of the
        // logical position by that amount. Example: 70 unread and Offset 100 gives
        // FStream.Seek(30).
        Result = FStream.Seek(Offset - (FDataInCache - FNextDataInCache), Origin);
        FNextDataInCache = 0;
        FDataInCache = 0;
      }
    } else {
      Result = FStream.Seek(Offset, Origin);
      FDataInCache = 0;
      FNextDataInCache = 0;
    }

    return Result;
  }

  public System.IO.Stream Stream {
    get {
      return FStream;
    }

    set {
      SetStream(value);
    }
  }
  
  public int CacheSize {
    get {
      return FCacheSize;
    }

    set {
      SetCacheSize(value);
    }
  }
}

/// <summary>
/// Write-only wrapper that collects writes in FCache and passes them on in CacheSize blocks.
/// FDataInCache counts bytes not yet written to FStream, so Position and Length add them. Read
/// always returns 0.
/// </summary>
public class TElWriteCachingStream : System.IO.Stream, System.IDisposable, IElDisposalTarget {
  protected TElDisposalHelper FDisposalHelper;
  protected byte[] FCache;
  protected int FCacheSize;
  protected int FDataInCache;
  protected System.IO.Stream FStream;
  
  /// <summary>
  /// Flushes pending bytes first so that resizing the array does not lose them. Without a stream,
  /// pending bytes are dropped.
  /// </summary>
  protected void SetCacheSize(int Value) {
    if (FStream != null) {
      Flush();
    }

    SBUtils.__Global.SetLength(ref FCache, Value);
    FCacheSize = Value;
    FDataInCache = 0;
  }
  
  /// <summary>
  /// Pending bytes go to the old stream before the switch.
  /// </summary>
  protected void SetStream(System.IO.Stream Stream) {
    if ((FStream != null) && (FDataInCache > 0)) {
      Flush();
    }
    FStream = Stream;
    FDataInCache = 0;
  }
  
  public TElWriteCachingStream() {
    FDisposalHelper = new TElDisposalHelper();
    FStream = null;
    SBUtils.__Global.SetLength(ref FCache, 131072);
    FCacheSize = 131072;
    FDataInCache = 0;
  }

  public virtual void Destroy() {
    if (FStream != null) {
      Flush();
    }

    SBUtils.__Global.ReleaseArray(ref FCache);

    FStream = null;
  }

  public void Dispose() {
    FDisposalHelper.DisposeOfMe(this, true);
  }
  
  /// <summary>
  /// Writes pending bytes, then flushes the underlying stream. It throws when no stream is
  /// assigned, even if nothing is pending.
  /// </summary>
  public override void Flush() {
    if (FStream == null) {
      throw new ESecureBlackboxError(__Global.SStreamNotAssigned);
    }
    
    if (FDataInCache > 0) {
      FStream.Write(FCache, 0, FDataInCache);
      FDataInCache = 0;
    }

    FStream.Flush();
  }
  
  /// <summary>
  /// Flushes and then disposes the wrapped stream; the FStream reference remains set.
  /// </summary>
  public void Close() {
    if (FStream == null) {
      throw new ESecureBlackboxError(__Global.SStreamNotAssigned);
    }

    Flush();
    FStream.Dispose();
  }
  
  public override bool CanRead {
    get {
      bool result = false;
      return result;
    }
  }

  public override bool CanSeek {
    get {
      bool result = FStream.CanSeek;
      return result;
    }
  }

  public override bool CanWrite {
    get {
      bool result = true;
      return result;
    }
  }

  public override long Length {
    get {
      // Pending bytes can extend the length. For example, an underlying length of 100 at position
      // 100 with 20 pending gives 120, while position 10 with 20 pending still gives 100.
      long result = SBUtils.__Global.Max(FStream.Length, FStream.Position + FDataInCache);
      return result;
    }
  }

  public override long Position {
    get {
      long result = FStream.Position + FDataInCache;
      return result;
    }

    set {
      Seek(value, System.IO.SeekOrigin.Begin);
    }
  }
  
  public override void SetLength(long Value) {
    throw new System.NotSupportedException();
  }
  
  /// <summary>
  /// The strict test means the cache is never left exactly full. A write that would fill it exactly
  /// takes the else branch and sends the whole cache. Example: cache size 8 with 5 pending and
  /// Count 10 copies 3 bytes, writes the full 8, then keeps the remaining 7 in the cache. A
  /// remainder larger than CacheSize is written directly.
  /// </summary>
  public override void Write(byte[] buffer, int Offset, int Count) {
    if (Count < FCacheSize - FDataInCache) {
      SBUtils.__Global.Move(buffer, Offset, FCache, FDataInCache, Count);
      FDataInCache += Count;
    } else {

      int i = FCacheSize - FDataInCache;
      SBUtils.__Global.Move(buffer, Offset, FCache, FDataInCache, i);
      FStream.Write(FCache, 0, FCacheSize);
      Offset += i;
      Count -= i;

      if (Count > FCacheSize) {
        FStream.Write(buffer, Offset, Count);
        FDataInCache = 0;
      } else {
        SBUtils.__Global.Move(buffer, Offset, FCache, 0, Count);
        FDataInCache = Count;
      }
    }
  }
  
  public override int Read(byte[] buffer, int Offset, int Count) {
    int Result = 0;

    return Result;
  }

  /// <summary>
  /// Flushes first so pending bytes land at the old position before the underlying stream moves.
  /// </summary>
  public override long Seek(long Offset, System.IO.SeekOrigin Origin) {
    if (FStream == null) {
      throw new ESecureBlackboxError(__Global.SStreamNotAssigned);
    }
    
    Flush();
    
    long Result = FStream.Seek(Offset, Origin);
    return Result;
  }

  public System.IO.Stream Stream {
    get {
      return FStream;
    }

    set {
      SetStream(value);
    }
  }

  public int CacheSize {
    get {
      return FCacheSize;
    }

    set {
      SetCacheSize(value);
    }
  }
}

}

namespace SBEncoding {

public class Unit : __Global {
  public Unit() {
  }
}

/// <summary>
/// Exception type whose constructors pass their arguments unchanged to the matching
/// ESecureBlackboxError constructors.
/// </summary>
public class EElBase32Error : ESecureBlackboxError {
  
  public EElBase32Error(string Message) : base(Message) {
  }

  public EElBase32Error(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) {
  }

  public EElBase32Error(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) {
  }
}

/// <summary>
/// Exception type whose constructors pass their arguments unchanged to the matching
/// ESecureBlackboxError constructors.
/// </summary>
public class EElURLDecodeError : ESecureBlackboxError {
  
  public EElURLDecodeError(string Message) : base(Message) {}

  public EElURLDecodeError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) {}

  public EElURLDecodeError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) {}
}

}
