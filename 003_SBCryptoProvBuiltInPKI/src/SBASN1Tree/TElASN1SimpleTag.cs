/*
 * Holds the content of a single ASN.1 element in a TElASN1DataSource and encodes it as a tag and
 * length header followed by that content, either into a byte array or onto a stream. Three header
 * modes exist: no header at all, a definite length, or an indefinite length (0x80) closed by two
 * zero bytes. GetEncodedLen uses the same length rules that SaveToBuffer applies. When the buffer
 * is too small, SaveToBuffer returns false and puts the needed size in Size, so the caller can
 * grow the buffer and call again. SaveToStream can also stream content of unknown size, or split
 * it into fragments of FragmentSize bytes. The tag owns its data source: the constructor creates
 * it and Destroy frees it.
 */
namespace SBASN1Tree
{
#pragma warning disable 109, 114, 219, 429, 162
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TElASN1SimpleTag : TElASN1CustomTag
{
    /// <summary>
    /// Backing store for the content. It is created in the constructor, freed in Destroy, and every
    /// read and write of the content goes through it.
    /// </summary>
    protected internal TElASN1DataSource FDataSource;
    /// <summary>
    /// Chunk size for SaveToStream. Zero or less means the content is written without fragment
    /// headers.
    /// </summary>
    protected internal int FFragmentSize;
    /// <summary>
    /// Raised by SaveToStream just before the content bytes are written, after any leading header.
    /// </summary>
    protected internal SBUtils.TNotifyEvent FOnContentWriteBegin;
    /// <summary>
    /// Raised by SaveToStream after the last content bytes and before any closing length patch or
    /// end-of-contents bytes.
    /// </summary>
    protected internal SBUtils.TNotifyEvent FOnContentWriteEnd;
    /// <summary>
    /// Writes the tag, the indefinite-length marker 0x80, the content and then two zero bytes. That
    /// takes 4 bytes plus the content, so 10 content bytes need Size of at least 14, and a smaller
    /// Size returns false with Size set to 14.
    /// </summary>
    protected internal bool SaveToBufferUndefSize(ref byte[] Buffer, int StartIndex, ref int Size)
    {
        TElASN1SimpleTag _ = this;
        byte[] Content = null;
        int
            dataSize = 0;
        // If the source cannot report its size, the content must be read first just to find its
        // length. Otherwise the size is taken from the source, and reading waits until the
        // capacity check has passed.
        if (UnknownSize())
        {
            Content = _.GetContent();
            dataSize = Content != null ? Content.Length : 0;
        }
        else
        {
            dataSize = (int)(FDataSource.Size);
        }
        int
            len = 0;
        try
        {
            if (4 + dataSize > Size)
            {
                Size = 4 + dataSize;
                return false;
            }
            Content = _.GetContent();
            Buffer[StartIndex] = FTagId;
            Buffer[StartIndex + 1] = 0x80;
            // Copies no more than the source actually yielded, so a short buffer from GetContent
            // cannot cause a read past its end.
            len = (int)(SBUtils.__Global.Min(((long)(dataSize)), ((long)(Content != null ? Content.Length : 0))));
            SBUtils.__Global.Move(Content, 0, Buffer, StartIndex + 2, len);
            Buffer[StartIndex + 2 + dataSize] = (byte)(0x00);
            Buffer[StartIndex + 3 + dataSize] = (byte)(0x00);
            Size = len + 4;
            return true;
        }
        finally
        {
            // Runs on both the too-small return and the success path, so the temporary content
            // buffer is released either way.
            SBUtils.__Global.ReleaseBuffer(ref Content);
        }
    }

    /// <summary>
    /// Always reports false for this tag type.
    /// </summary>
    protected override bool GetConstrained()
    {
        System.Boolean
            result = false;
        return result;
    }

    /// <summary>
    /// Replaces the content by re-initialising the data source with the given bytes.
    /// </summary>
    protected internal void SetContent(byte[] Value)
    {
        FDataSource.Init(Value);
    }

    /// <summary>
    /// Builds a fresh byte array from the data source on every call.
    /// </summary>
    protected internal byte[] GetContent()
    {
        byte[]
            result = null;
        result = FDataSource.ToBuffer();
        return result;
    }

    protected internal override bool UnknownSize()
    {
        System.Boolean
            result = false;
        result = FDataSource.UnknownSize;
        return result;
    }

    /// <summary>
    /// Per mode: raw content only; content plus 4 for the indefinite form (tag, 0x80, two
    /// terminator bytes); or tag byte, length bytes and content. For 300 content bytes, the loop
    /// shifts 300 to 1 and then to 0, so lenOfLen becomes 3 and the result is 1 + 3 + 300 = 304.
    /// </summary>
    protected internal override long GetEncodedLen()
    {
        long
            encLen = 0;
        long
            contentLen = 0;
        long
            lenOfLen = 0;
        long
            result = 0;
        contentLen = FDataSource.Size;
        if (!FWriteHeader)
        {
            result = contentLen;
        }
        else if (FUndefSize)
        {
            result = contentLen + 4;
        }
        else
        {
            encLen = contentLen;
            // Lengths up to 127 fit the short form, where a single byte holds the length itself.
            if (encLen <= 127)
            {
                lenOfLen = 1;
            }
            else
            {
                // Starts at 1 for the leading 0x80+n byte, then adds one for each significant byte
                // of the length.
                lenOfLen = 1;
                while (encLen > 0)
                {
                    encLen >>= 8;
                    ++lenOfLen;
                }
            }
            result = 1 + lenOfLen + contentLen;
        }
        return result;
    }

    /// <summary>
    /// A FragmentSize of zero makes SaveToStream write unfragmented output unless the size is
    /// unknown.
    /// </summary>
    public TElASN1SimpleTag()
    {
        (FFragmentSize) = 0;
        FDataSource = new TElASN1DataSource();
    }

    /// <summary>
    /// FreeAndNil takes an object by ref, so the field goes through a temporary and the result is
    /// stored back before the base class is torn down.
    /// </summary>
    public override void Destroy()
    {
        object tmp1 = this.FDataSource;
        SBUtils.__Global.FreeAndNil(ref tmp1);
        this.FDataSource = (SBASN1Tree.TElASN1DataSource)(tmp1);
        base.Destroy();
    }

    /// <summary>
    /// Returns false without reading the buffer.
    /// </summary>
    public override bool LoadFromBuffer(System.Byte[] Buffer)
    {
        System.Boolean
            result = false;
        return result;
    }

    /// <summary>
    /// Writes this element at StartIndex. On success Size becomes the number of bytes written; if
    /// the buffer is too small it returns false with Size set to the number of bytes required.
    /// </summary>
    public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
    {
        TElASN1SimpleTag _ = this;
        int
            headerLen = 0;
        int
            dataLen = 0;
        int
            actualLen = 0;
        int
            i = 0;
        byte[]
            Content = null;
        int
            lenToWrite = 0;
        if (UnknownSize())
        {
            Content = _.GetContent();
            lenToWrite = Content != null ? Content.Length : 0;
        }
        else
        {
            lenToWrite = (int)(FDataSource.Size);
        }
        try
        {
            // With no header, only the content is copied. Size is clamped to whatever the source
            // yielded, so it may come out smaller than the requested length.
            if (!FWriteHeader)
            {
                if (Size < lenToWrite)
                {
                    Size = lenToWrite;
                    return false;
                }
                // The content may already have been read to find an unknown size; it is fetched
                // here only if that did not happen or produced nothing.
                if ((Content != null ? Content.Length : 0) == 0)
                {
                    Content = _.GetContent();
                }
                Size = (int)(SBUtils.__Global.Min((long)(Content != null ? Content.Length : 0), ((long)(Size))));
                if (Size > 0)
                {
                    SBUtils.__Global.Move(Content, 0, Buffer, StartIndex, Size);
                }
                return true;
            }
            else if (FUndefSize)
            {
                // The indefinite-length layout is handled separately, including its own capacity
                // check.
                return _.SaveToBufferUndefSize(ref Buffer, StartIndex, ref Size);
            }
            dataLen = lenToWrite;
            // Counts the length bytes the same way GetEncodedLen does. actualLen includes the
            // leading byte, so 1 means short form.
            if (dataLen <= 127)
            {
                actualLen = 1;
            }
            else
            {
                actualLen = 1;
                while (dataLen > 0)
                {
                    dataLen >>= 8;
                    ++actualLen;
                }
            }
            if (1 + actualLen + lenToWrite > Size)
            {
                Size = 1 + actualLen + lenToWrite;
                return false;
            }
            if ((Content != null ? Content.Length : 0) == 0)
            {
                Content = _.GetContent();
            }
            // The number of content bytes actually available, which can be fewer than lenToWrite.
            // The header still encodes lenToWrite.
            headerLen = (int)(SBUtils.__Global.Min(((long)(lenToWrite)), ((long)(Content != null ? Content.Length : 0))));
            Size = headerLen + actualLen + 1;
            Buffer[StartIndex] = FTagId;
            StartIndex++;
            if (actualLen == 1)
            {
                Buffer[StartIndex] = (byte)(lenToWrite);
            }
            else
            {
                // Long form: 0x80 plus the count of following length bytes, then the length
                // big-endian. For 300, actualLen is 3, so this writes 0x82, then 0x01 (shift 8)
                // and 0x2C (shift 0).
                Buffer[StartIndex] = (byte)(0x80 + actualLen - 1);
                for (i = 2; i <= actualLen; i++)
                {
                    StartIndex++;
                    Buffer[StartIndex] = (byte)((lenToWrite >> ((actualLen - i) * 8)) & 0xff);
                }
            }
            if (headerLen > 0)
            {
                // StartIndex now points at the last header byte, so the content begins one
                // position after it.
                SBUtils.__Global.Move(Content, 0, Buffer, StartIndex + 1, headerLen);
            }
            return true;
        }
        finally
        {
            SBUtils.__Global.ReleaseBuffer(ref Content);
        }
    }

    /// <summary>
    /// Returns false without reading the stream.
    /// </summary>
    public override bool LoadFromStream(System.IO.Stream Stream, long Count = 0)
    {
        System.Boolean
            result = false;
        return result;
    }

    /// <summary>
    /// Streams the element with bounded memory, reading the source in pieces rather than
    /// materialising the whole content.
    /// </summary>
    public override void SaveToStream(System.IO.Stream Stream)
    {
        TElASN1SimpleTag _ = this;
        long
            contentLength = 0;
        long
            sl = 0;
        System.Byte[]
            hdr = null;
        System.Byte[]
            buf = null;
        try
        {
            // Content of unknown size, or a positive FragmentSize, takes the chunked path. Only
            // known-size content with no fragmentation goes to the simpler path below.
            if (!UnknownSize() ? _.FragmentSize > 0 : true)
            {
                long
                    lenPos = Stream.Position;
                contentLength = 0;
                // Unfragmented with unknown length: writes tag, 0x84 and four placeholder length
                // bytes, remembering where they start so they can be patched once the real length
                // is known. This requires a seekable stream.
                if (FFragmentSize <= 0)
                {
                    SBUtils.__Global.SetLength(ref buf, 32768);
                    SBUtils.__Global.SetLength(ref hdr, 6);
                    hdr[0] = @_.TagId;
                    hdr[1] = (byte)(0x84);
                    Stream.Write(hdr, 0, hdr.Length);
                }
                else
                {
                    SBUtils.__Global.SetLength(ref buf, FFragmentSize);
                    // Bit 0x20 is the constructed flag. A constructed tag is opened with an
                    // indefinite-length outer header, and each fragment becomes a nested element.
                    if ((FTagId & 0x20) != 0)
                    {
                        SBUtils.__Global.SetLength(ref hdr, 2);
                        hdr[0] = (byte)(FTagId);
                        hdr[1] = (byte)(0x80);
                        Stream.Write(hdr, 0, hdr.Length);
                    }
                }
                if (FOnContentWriteBegin != null)
                {
                    FOnContentWriteBegin(this);
                }
                do
                {
                    // For a source of unknown size the offset passed is always 0; for a known size
                    // it is the running total of bytes already read. A read of 0 ends the loop.
                    sl = FDataSource.Read(buf, 0, buf != null ? buf.Length : 0, UnknownSize() ? 0 : contentLength);
                    contentLength += sl;
                    if (sl > 0)
                    {
                        if (FFragmentSize > 0)
                        {
                            if ((FTagId & 0x20) != 0)
                            {
                                // Each fragment header is composed with the constructed bit
                                // cleared, so the fragment is encoded as primitive. The bit is
                                // restored at once for the outer tag.
                                FTagId = (byte)(FTagId & 0xdf); hdr = @_.ComposeHeader(sl); FTagId |= 0x20;
                            }
                            else
                            {
                                hdr = @_.ComposeHeader(sl);
                            }
                            Stream.Write(hdr, 0, hdr != null ? hdr.Length : 0);
                        }
                        Stream.Write(buf, 0, (int)(sl));
                    }
                }
                while (!(sl == 0));
                if (FOnContentWriteEnd != null)
                {
                    FOnContentWriteEnd(this);
                }
                // Goes back and writes the total length big-endian into the four placeholder
                // bytes, then seeks past the content. For 70000 bytes that writes 00 01 11 70.
                if (FFragmentSize <= 0)
                {
                    Stream.Seek(lenPos, System.IO.SeekOrigin.Begin);
                    hdr[2] = (byte)((contentLength >> 24) & 0xff);
                    hdr[3] = (byte)((contentLength >> 16) & 0xff);
                    hdr[4] = (byte)((contentLength >> 8) & 0xff);
                    hdr[5] = (byte)(contentLength & 0xff);
                    Stream.Write(hdr, 0, hdr.Length);
                    Stream.Seek(lenPos + 6 + contentLength, System.IO.SeekOrigin.Begin);
                }
                else if ((FTagId & 0x20) != 0)
                {
                    SBUtils.__Global.SetLength(ref hdr, 2);
                    hdr[0] = (byte)(0x00);
                    hdr[1] = (byte)(0x00);
                    Stream.Write(hdr, 0, hdr.Length);
                }
            }
            else
            {
                sl = FDataSource.Size;
                if (FWriteHeader)
                {
                    if (FUndefSize)
                    {
                        SBUtils.__Global.SetLength(ref hdr, 2);
                        hdr[0] = @_.TagId;
                        hdr[1] = (byte)(0x80);
                    }
                    else
                    {
                        hdr = @_.ComposeHeader(sl);
                    }
                    Stream.Write(hdr, 0, hdr != null ? hdr.Length : 0);
                }
                if (FOnContentWriteBegin != null)
                {
                    FOnContentWriteBegin(this);
                }
                // A virtual source with SkipVirtualData set writes only the header and framing;
                // its content bytes are not copied.
                if (FDataSource.SourceType != TSBASN1DataSourceType.dstVirtual || !FDataSource.SkipVirtualData)
                {
                    sl = 0;
                    SBUtils.__Global.SetLength(ref buf, 32768);
                    // Reads at explicit offsets in pieces of at most 32768 bytes until the
                    // declared size has been written.
                    while (!(sl >= FDataSource.Size))
                    {
                        contentLength = FDataSource.Read(buf, 0, (int)(SBUtils.__Global.Min((long)(32768), FDataSource.Size - sl)), sl);
                        Stream.Write(buf, 0, (int)(contentLength));
                        sl += contentLength;
                    }
                }
                if (FOnContentWriteEnd != null)
                {
                    FOnContentWriteEnd(this);
                }
                // Only the indefinite-length header needs the end-of-contents bytes after the
                // content.
                if (FWriteHeader && FUndefSize)
                {
                    SBUtils.__Global.SetLength(ref hdr, 2);
                    hdr[0] = (byte)(0x00);
                    hdr[1] = (byte)(0x00);
                    Stream.Write(hdr, 0, 2);
                }
            }
        }
        finally
        {
            // Runs even if a stream write throws, so the work buffers are always released.
            SBUtils.__Global.ReleaseArray(ref hdr);
            SBUtils.__Global.ReleaseArray(ref buf);
        }
    }

    /// <summary>
    /// Each get builds a new array from the data source, which can be costly for large or virtual
    /// sources.
    /// </summary>
    public byte[] Content
    {
        get
        {
            System.Byte[]
                result = null;
            TElASN1SimpleTag _ = this;
            result = _.GetContent();
            return result;
        }
        set
        {
            TElASN1SimpleTag _ = this;
            _.SetContent(value);
        }
    }
    public TElASN1DataSource DataSource
    {
        get
        {
            return FDataSource;
        }
    }
    public int FragmentSize
    {
        get
        {
            System.Int32
                result = 0;
            result = FFragmentSize;
            return result;
        }
        set
        {
            FFragmentSize = value;
        }
    }
    /// <summary>
    /// Delegates are combined by hand into the backing field that SaveToStream checks for null
    /// before invoking.
    /// </summary>
    public event SBUtils.TNotifyEvent OnContentWriteBegin
    {
        add { FOnContentWriteBegin = (SBUtils.TNotifyEvent)System.Delegate.Combine(FOnContentWriteBegin, value); }
        remove { FOnContentWriteBegin = (SBUtils.TNotifyEvent)System.Delegate.Remove(FOnContentWriteBegin, value); }
    }

    public event SBUtils.TNotifyEvent OnContentWriteEnd
    {
        add { FOnContentWriteEnd = (SBUtils.TNotifyEvent)System.Delegate.Combine(FOnContentWriteEnd, value); }
        remove { FOnContentWriteEnd = (SBUtils.TNotifyEvent)System.Delegate.Remove(FOnContentWriteEnd, value); }
    }
}
#pragma warning restore 109, 114, 219, 429, 162
} // SBASN1Tree
