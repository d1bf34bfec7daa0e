/*
 * Reads and writes TAR archives held in a .NET stream, using 512-byte header blocks made of a
 * 257-byte base header optionally followed by an 88-byte UStar extension. TElTarReader scans the
 * whole stream in its constructor, recording each entry's parsed header and the offset of its
 * data, then serves header details or copies an entry's data out by index. TElTarWriter empties
 * its stream on construction, and each AddFile call appends a header block, the file bytes and
 * zero padding up to the next 512-byte boundary. Flush must follow the last AddFile to append the
 * zero blocks that end the archive, since the reader stops at the first all-zero base header.
 */
using System;
using SBUtils;

namespace SBTar
{
    // Common part of TAR classes
    // Reading part
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElTarReader : SBUtils.TSBDisposableBase
    {

        /// <summary>
        /// Source archive, read sequentially by LoadLibrary during construction and later sought to
        /// absolute offsets by ExtractToStream, so it must support Seek.
        /// </summary>
        protected System.IO.Stream FTarStream;
        /// <summary>
        /// One entry per archive member in stream order; FilePos holds the stream offset where that
        /// member's data begins.
        /// </summary>
        protected TElTarEntry[] FTarContent;

        protected int GetFilesCount()
        {
            return FTarContent?.Length ?? 0;
        }

        /// <summary>
        /// Returns -1 when a read comes up short, 0 when the base header is all zeros (end of
        /// archive), and otherwise the stream position of the entry's data; with MoveToNext the
        /// stream is then left at the next header.
        /// </summary>
        protected long ReadNextItem(ref TElTarEntry Item, bool MoveToNext)
        {
            int blocksize;
            byte[] Bytes = null;
            byte[] Block = null;
            long Result = -1;
            SBUtils.__Global.SetLength(ref Block, 257);
            // Any read returning fewer than 257 bytes, including end of stream, makes the result
            // -1.
            blocksize = FTarStream.Read(Block, 0, 257);
            if (blocksize != 257)
                return Result;
            __Global.ByteToBaseHeader(Block, ref Item.Base);
            SBUtils.__Global.SetLength(ref Bytes, 257);
            SBUtils.__Global.FillChar(Bytes, 257, (byte)0, 0);
            // An all-zero 257-byte base header is the end-of-archive marker, so 0 is returned
            // without reading further.
            if (SBUtils.__Global.CompareMem(Block, Bytes))
            {
                Result = 0;
                return Result;
            }
            SBUtils.__Global.SetLength(ref Bytes, 5);
            // Peeks at the 5 bytes right after the base header, where a UStar header keeps its
            // magic.
            blocksize = FTarStream.Read(Bytes, 0, 5);
            if (blocksize != 5)
                return Result;
            // Steps back so the 88-byte UStar read below starts at the magic field, matching the
            // writer's layout with UStar at offset 257.
            FTarStream.Seek(-5, System.IO.SeekOrigin.Current);
            Item.HasUStar = false;
            // Uppercasing first makes the match case-insensitive, so a lowercase "ustar" magic as
            // written by AddFile is accepted.
            if (SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBUppercase(Bytes)) == "USTAR")
            {
                Item.HasUStar = true;
                SBUtils.__Global.SetLength(ref Block, 88);
                blocksize = FTarStream.Read(Block, 0, 88);
                if (blocksize != 88)
                    return Result;
                __Global.ByteToUStarHeader(Block, ref Item.UStar);
            }
            // Skips the rest of the 512-byte header block: 257 + 255 = 512 without UStar, 257 + 88
            // + 167 = 512 with it, so Result is the data start.
            long HeaderSize = 255;
            if (Item.HasUStar)
                HeaderSize -= 88;
            Result = FTarStream.Seek(HeaderSize, System.IO.SeekOrigin.Current);
            SBUtils.__Global.SetLength(ref Block, Item.Base.Size?.Length ?? 0);
            SBUtils.__Global.Move(Item.Base.Size, 0, Block, 0, Item.Base.Size?.Length ?? 0);
            // The size field is octal text; for example "00000001750 " trims to "00000001750" and
            // Oct2Dec gives 1000.
            string si = SBStrUtils.__Global.Trim(SBUtils.__Global.StringOfBytes(Block));
            Item.FileSize = __Global.Oct2Dec(si);
            long LongSize = 0;
            if (MoveToNext)
            {
                // Rounds the data up to whole 512-byte blocks: a 1000-byte file skips 1024 bytes,
                // a 0-byte file skips nothing.
                LongSize = ((Item.FileSize + 511) / 512) * 512;
            }
            FTarStream.Seek(LongSize, System.IO.SeekOrigin.Current);            
            return Result;
        }

        /// <summary>
        /// Converts the stored raw header of one entry into readable values: Name and LinkName are
        /// trimmed text, Size and MTime are parsed from octal, MTime as Unix seconds turned into a
        /// DateTime, and Link is the raw type flag byte. An index at or past FilesCount throws
        /// EElTarError.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TElFileTarHeader GetItemInfo(int FileIndex)
        {
            TElFileTarHeader GetItemInfoResult = new TElFileTarHeader();
            if (FileIndex >= (FTarContent?.Length ?? 0))
                throw new EElTarError(string.Format("Out of TAR library index", new object[] { FileIndex.ToString() }));
            TElBaseTarHeader Header = FTarContent[FileIndex].Base;
            GetItemInfoResult.Name = SBStrUtils.__Global.Trim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(Header.Name)));
            GetItemInfoResult.Size = __Global.Oct2Dec(SBStrUtils.__Global.Trim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(Header.Size))));
            GetItemInfoResult.MTime = SBUtils.__Global.UnixTimeToDateTime(__Global.Oct2Dec(SBStrUtils.__Global.Trim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(Header.MTime)))));
            GetItemInfoResult.Link = Header.Link[0];
            GetItemInfoResult.LinkName = SBStrUtils.__Global.Trim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(Header.LinkName)));
            return GetItemInfoResult;
        }

        /// <summary>
        /// Parsing happens at once, so the stream must already be positioned at the first header; a
        /// corrupt archive surfaces as an exception from this constructor.
        /// </summary>
        public TElTarReader(System.IO.Stream TarStream)
        {
            FTarStream = TarStream;
            FTarContent = new TElTarEntry[0];
            LoadLibrary();
        }

        /// <summary>
        /// Releases the header arrays of every entry and empties the list; the stream itself is not
        /// closed here, only the reference is dropped.
        /// </summary>
        public override void Destroy()
        {
            FTarStream = null;
            int tmp = (FTarContent?.Length ?? 0) - 1;
            for (var I = 0; I <= tmp; I++)
            {
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.Name);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.Mode);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.UID);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.GID);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.Size);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.MTime);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.CheckSum);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.Link);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.LinkName);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.Magic);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.UName);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.GName);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.DevMajor);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.DevMinor);
            }

            TElTarEntry[] localFTarContent = FTarContent;

            SBUtils.__Global.SetLength(ref localFTarContent, 0);
                
            FTarContent = localFTarContent;

            base.Destroy();
        }

        /// <summary>
        /// Copies the data of entry Index into Stream starting at that stream's current position,
        /// returning true on success and throwing EElTarError on any failure.
        /// </summary>
        public bool ExtractToStream(int Index, System.IO.Stream Stream)
        {
            bool ExtractToStreamResult;
            long rd, wr, bytesleft;
            int blocksize;
            byte[] BufferedData = null;
            if (Index >= (FTarContent?.Length ?? 0))
                throw new EElTarError(string.Format("Out of TAR library index", new object[] { Index.ToString() }));
            // Seeks to the data offset recorded by LoadLibrary; a seek landing elsewhere means the
            // archive is shorter than when it was scanned.
            rd = FTarStream.Seek(FTarContent[Index].FilePos, System.IO.SeekOrigin.Begin);
            if (rd != FTarContent[Index].FilePos)
                throw new EElTarError(string.Format("Out of TAR", new object[] { FTarContent[Index].FilePos.ToString() }));
            SBUtils.__Global.SetLength(ref BufferedData, 10 * 1024);
            bytesleft = FTarContent[Index].FileSize;
            while (bytesleft != 0)
            {
                // Copies in chunks of at most 10 KiB; a 25000-byte entry goes out as 10240, 10240
                // and 4520 bytes.
                if (bytesleft > 10 * 1024)
                    blocksize = 10 * 1024;
                else
                    blocksize = (int)bytesleft;
                rd = FTarStream.Read(BufferedData, 0, blocksize);
                if (blocksize != rd)
                    throw new EElTarError(string.Format("Error while reading file", new object[] { "TAR" }));
                // The write check compares Position before and after, so the target stream must
                // report Position.
                wr = Stream.Position;
                Stream.Write(BufferedData, 0, blocksize);
                wr = Stream.Position - wr;
                if (blocksize != wr)
                    throw new EElTarError(string.Format("Error while writing file", new object[] { "" }));
                bytesleft -= blocksize;
            }
            ExtractToStreamResult = true;
            return ExtractToStreamResult;
        }

        /// <summary>
        /// Grows the entry list by one slot per header and stops once ReadNextItem returns 0 (end
        /// marker) or -1 (short read); that last slot never holds a member and is removed
        /// afterwards.
        /// </summary>
        public void LoadLibrary()
        {
            TElTarEntry[] localFTarContent1 = FTarContent;

            SBUtils.__Global.SetLength(ref localFTarContent1, (FTarContent?.Length ?? 0) + 1);
                
            FTarContent = localFTarContent1;
            __Global.FillItem(ref FTarContent[(FTarContent?.Length ?? 0) - 1]);
            FTarContent[(FTarContent?.Length ?? 0) - 1].FilePos = ReadNextItem(ref FTarContent[(FTarContent?.Length ?? 0) - 1], true);
            while (FTarContent[(FTarContent?.Length ?? 0) - 1].FilePos > 0)
            {
                TElTarEntry[] localFTarContent = FTarContent;

                SBUtils.__Global.SetLength(ref localFTarContent, (FTarContent?.Length ?? 0) + 1);
                    
                FTarContent = localFTarContent;
                __Global.FillItem(ref FTarContent[(FTarContent?.Length ?? 0) - 1]);
                FTarContent[(FTarContent?.Length ?? 0) - 1].FilePos = ReadNextItem(ref FTarContent[(FTarContent?.Length ?? 0) - 1], true);
            }
            TElTarEntry[] localFTarContent2 = FTarContent;

            SBUtils.__Global.SetLength(ref localFTarContent2, (FTarContent?.Length ?? 0) - 1);
                
            FTarContent = localFTarContent2;
            if ((FTarContent?.Length ?? 0) > 0 && FTarContent[(FTarContent?.Length ?? 0) - 1].FilePos == -1)
                throw new EElTarError(string.Format("Corrupted data", new object[] { "" }));
        }

        /// <summary>
        /// IndexerName exposes this indexer as "Files" to languages that use named indexed
        /// properties.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Files")]
        public TElFileTarHeader this[int Index]
        {
            get
            {
                return GetItemInfo(Index);
            }
        }

        public int FilesCount
        {
            get
            {
                return GetFilesCount();
            }
        }
    }

    // Common part of TAR classes
    // Writing part
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElTarWriter : SBUtils.TSBDisposableBase
    {
        /// <summary>
        /// Contains the stream with TAR data.
        /// </summary>
        protected System.IO.Stream FTarStream;

        /// <summary>
        /// Stores the UID defined in the header generated for each archived file.
        /// </summary>
        protected int FTarUID;
        
        /// <summary>
        /// Stores the GID defined in the header generated for each archived file.
        /// </summary>
        protected int FTarGID;
        
        protected int FTarMode;

        /// <summary>
        /// Scratch header reused for every AddFile call and overwritten field by field each time.
        /// </summary>
        protected TElTarEntry FTarItem;

        /// <summary>
        /// The target stream is truncated to zero length, so it must be writable and seekable and
        /// any previous contents are lost.
        /// </summary>
        public TElTarWriter(System.IO.Stream TarStream)
        {
            __Global.FillItem(ref FTarItem);
            FTarStream = TarStream;
            FTarStream.SetLength(0);
            FTarStream.Position = 0;
        }

        /// <summary>
        /// Only frees the scratch header arrays; it writes no end-of-archive blocks, so Flush must
        /// be called before this.
        /// </summary>
        public override void Destroy()
        {
            FTarStream = null;
            SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Name);
            SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Mode);
            SBUtils.__Global.ReleaseArray(ref FTarItem.Base.UID);
            SBUtils.__Global.ReleaseArray(ref FTarItem.Base.GID);
            SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Size);
            SBUtils.__Global.ReleaseArray(ref FTarItem.Base.MTime);
            SBUtils.__Global.ReleaseArray(ref FTarItem.Base.CheckSum);
            SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Link);
            SBUtils.__Global.ReleaseArray(ref FTarItem.Base.LinkName);
            SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.Magic);
            SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.UName);
            SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.GName);
            SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.DevMajor);
            SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.DevMinor);
            base.Destroy();
        }

        /// <summary>
        /// Appends one regular-file member holding all bytes of Stream, using the current UID and
        /// GID values for its header.
        /// </summary>
        public void AddFile(System.IO.Stream Stream, string FileName, System.DateTime Date, int Mode = 0)
        {
            byte[] Data;
            int I;
            long wr, pos, bytesleft, LongResult, LongSize;
            string s;
            byte[] Block = null;
            SBUtils.__Global.SetLength(ref Block, 345);
            // Parses both header parts from a new 345-byte block so that no field from the
            // previous AddFile call remains.
            __Global.ByteToBaseHeader(Block, ref FTarItem.Base);
            __Global.ByteToUStarHeader(Block, ref FTarItem.UStar);
            // At most 99 bytes are copied, so longer names are cut off.
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString(FileName), 0, FTarItem.Base.Name, 0, (int)SBUtils.__Global.Min(99, FileName?.Length ?? 0));
            // Numeric fields are written as 7 octal digits plus a NUL in 8 bytes; for example Mode
            // 420 becomes "0000644".
            s = __Global.Dec2Oct(Mode, 7) + (char)0;
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString(s), 0, FTarItem.Base.Mode, 0, 8);
            s = __Global.Dec2Oct(FTarUID, 7) + (char)0;
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString(s), 0, FTarItem.Base.UID, 0, 8);
            s = __Global.Dec2Oct(FTarGID, 7) + (char)0;
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString(s), 0, FTarItem.Base.GID, 0, 8);
            // Size is 11 octal digits plus a space in 12 bytes; a 1000-byte stream gives
            // "00000001750 ".
            LongSize = Stream.Length;
            s = __Global.Dec2Oct(LongSize, 11) + " ";
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString(s), 0, FTarItem.Base.Size, 0, 12);
            s = __Global.Dec2Oct(SBUtils.__Global.DateTimeToUnixTime(Date), 11) + " ";
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString(s), 0, FTarItem.Base.MTime, 0, 12);
            // Type flag '0' marks a regular file in the tar format.
            FTarItem.Base.Link[0] = (byte)'0';
            // checksum data
            SBUtils.__Global.FillChar(FTarItem.Base.CheckSum, 8, (byte)' ', 0);
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString("ustar   "), 0, FTarItem.UStar.Magic, 0, 8);
            s = __Global.Dec2Oct((long)0, 7) + (char)0;
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString(s), 0, FTarItem.UStar.DevMajor, 0, 8);
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString(s), 0, FTarItem.UStar.DevMinor, 0, 8);
            Block = __Global.BaseHeaderToByte(FTarItem.Base);
            Data = __Global.UStarHeaderToByte(FTarItem.UStar);
            LongResult = 0;
            // The tar checksum is the sum of all header bytes with the checksum field counted as
            // spaces, which is why it was filled with spaces before this sum.
            for (I = 1; I <= (Block?.Length ?? 0); I++)
            {
                LongResult += Block[I - 1];
            }
            for (I = 1; I <= (Data?.Length ?? 0); I++)
            {
                LongResult += Data[I - 1];
            }
            // Stored as 6 octal digits, a space and a NUL, filling the 8-byte checksum field.
            s = __Global.Dec2Oct(LongResult, 6) + " " + (char)0;
            SBUtils.__Global.Move(SBUtils.__Global.BytesOfString(s), 0, FTarItem.Base.CheckSum, 0, 8);
            LongResult = 345;
            // 345 header bytes round up to one 512-byte block.
            LongResult = ((LongResult + 511) / 512) * 512;
            SBUtils.__Global.SetLength(ref Block, (int)LongResult);
            Data = __Global.BaseHeaderToByte(FTarItem.Base);
            SBUtils.__Global.Move(Data, 0, Block, 0, 257);
            Data = __Global.UStarHeaderToByte(FTarItem.UStar);
            // Places the UStar part right after the 257-byte base header, the offset where
            // ReadNextItem looks for the magic.
            SBUtils.__Global.Move(Data, 0, Block, 257, 88);
            // Write header
            pos = FTarStream.Position;
            FTarStream.Write(Block, 0, (int)LongResult);
            wr = FTarStream.Position - pos;
            if (wr != LongResult)
                throw new EElTarError(string.Format("Error while writing file", new object[] { "" }));
            // Write file
            LongResult = LongSize;
            SBUtils.__Global.SetLength(ref Data, 10 * 1024);
            bytesleft = LongSize;
            while (bytesleft != 0)
            {
                if (bytesleft > 10 * 1024)
                    LongSize = 10 * 1024;
                else
                    LongSize = bytesleft;
                // Reads from the source's current position and expects Stream.Length bytes to
                // follow it; a short read throws EElTarError.
                pos = Stream.Read(Data, 0, (int)LongSize);
                if (LongSize != pos)
                    throw new EElTarError(string.Format("Error while reading file", new object[] { "TAR" }));
                pos = FTarStream.Position;
                FTarStream.Write(Data, 0, (int)LongSize);
                pos = FTarStream.Position - pos;
                if (LongSize != pos)
                    throw new EElTarError(string.Format("Error while writing file", new object[] { "" }));
                bytesleft -= LongSize;
            }
            // Pad out to fill 512 byte blocks
            bytesleft = (((LongResult + 511) / 512) * 512 - LongResult);
            SBUtils.__Global.SetLength(ref Data, (int)bytesleft);
            SBUtils.__Global.FillChar(Data, (int)bytesleft, (byte)0, 0);
            pos = FTarStream.Position;
            FTarStream.Write(Data, 0, (int)bytesleft);
            pos = FTarStream.Position - pos;
            if (pos != bytesleft)
                throw new EElTarError(string.Format("Error while writing file", new object[] { "" }));
        }

        /// <summary>
        /// Appends two 512-byte zero blocks marking the end of the archive; it does not call Flush
        /// on the underlying stream.
        /// </summary>
        public void Flush()
        {
            byte[] Data = null;
            long pos;
            SBUtils.__Global.SetLength(ref Data, 1024);
            SBUtils.__Global.FillChar(Data, 1024, (byte)0, 0);
            pos = FTarStream.Position;
            FTarStream.Write(Data, 0, 1024);
            pos = FTarStream.Position - pos;
            if (pos != 1024)
                throw new EElTarError(string.Format("Error while writing file", new object[] { "" }));
        }

        /// <summary>
        /// Read by AddFile when it builds each header, so a new value applies only to files added
        /// afterwards; GID below works the same way.
        /// </summary>
        public int UID
        {
            get
            {
                return FTarUID;
            }
            set
            {
                FTarUID = value;
            }
        }
        public int GID
        {
            get
            {
                return FTarGID;
            }
            set
            {
                FTarGID = value;
            }
        }
    }
}
