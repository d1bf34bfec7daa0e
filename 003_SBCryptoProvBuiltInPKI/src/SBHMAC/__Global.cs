/*
 * Computes HMAC message authentication codes over MD5, SHA-1, SHA-224, SHA-256, SHA-384 and
 * SHA-512. Each hash has an incremental path. Initialize builds the ipad and opad blocks from the
 * key, hashing keys longer than the block size, and starts the inner hash with the ipad block.
 * Hash calls then feed data, and Finalize closes the inner hash and hashes opad followed by the
 * inner digest. The MD5 and SHA-1 contexts keep their own 64-byte buffer, byte count and chaining
 * words and do the padding themselves, while the SHA-2 variants leave buffering and padding to an
 * SBSHA2 context and keep only the opad. MD5 also has one-shot forms over a byte buffer and over a
 * stream, and Initialize must run on a context before its Hash or Finalize calls.
 */
namespace SBHMAC
{
    using SBSHA2;  /* TSHA256Context */

    using System.Runtime.InteropServices;
    using SBTypes;

    /* SBHMAC */
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public partial class __Global
    {
        #region MD5-HMAC

        // Calculates MAC with MD5 hash function on a given chunk of data. To
        // use this function the caller has to initialize the context first by 
        // calling the InitializeMACMD5 function. If all the chunks have been
        // hashed, FinalizeMACMD5 has to be called; it returns the resulting digest.

        /* InitializeMACMD5 */
        public static void InitializeMACMD5(ref TMACMD5Context Context, byte[] Key)
        {
            uint i;

            // Size counts message bytes only; the 64-byte ipad block hashed at the end of this
            // method is added back when FinalizeMACMD5 computes the bit length.
            Context.Size = 0;

            // iKey and oKey are reallocated only when missing or of the wrong length and are not
            // cleared, since the xor loop below overwrites bytes 0..63 of both; oKey bytes 64..79
            // are filled by FinalizeMACMD5 with the inner digest.
            if (Context.iKey == null || (Context.iKey).Length != 64)
                Context.iKey = new byte[64];

            if (Context.oKey == null || (Context.oKey).Length != 80)
                Context.oKey = new byte[80];

            // Buffer holds a partial block between HashMACMD5 calls; it is cleared on reuse and
            // BufSize reset so no tail bytes from an earlier message carry over.
            if (Context.Buffer == null || (Context.Buffer).Length != 64)
                Context.Buffer = new byte[64];
            else
                SBUtils.__Global.ZeroMemory(Context.Buffer, 0, (Context.Buffer).Length);
            Context.BufSize = 0;

            // NKey must be all zero before the key is copied in, because a key shorter than 64
            // bytes is padded with zeros up to the block size.
            if (Context.NKey == null || (Context.NKey).Length != 64)
                Context.NKey = new byte[64];
            else
                SBUtils.__Global.ZeroMemory(Context.NKey, 0, (Context.NKey).Length);

            // Keys longer than the 64-byte MD5 block are replaced by their 16-byte MD5 digest,
            // leaving NKey bytes 16..63 zero; keys of 64 bytes or fewer are copied as they are.
            if (Key != null && (Key).Length > 64)
            {
                /* NKey := MD5(Key^); */
                var tmp_state__ = SBMD.__Global.HashMD5(Key, (uint)((Key) == null ? 0 : (Key).Length));
                byte[] tmpDg = SBUtils.__Global.DigestToByteArray128(tmp_state__);
                SBUtils.__Global.Move(tmpDg, 0, Context.NKey, 0, (tmpDg).Length);
                SBUtils.__Global.ReleaseArray(ref tmpDg);

            }
            else
            {
                /* NKey := Key; */
                SBUtils.__Global.Move(Key, 0, Context.NKey, 0, (Key) == null ? 0 : (Key).Length);

            }
            /* iKey := NKey xor 0x36; oKey := NKey xor 0x5c; */
            i = 0;
            // Runs i from 0 through NKey.Length - 1, that is 0..63; the guard skips the loop for
            // an empty array, and the bound is incremented first so the do-while stops right after
            // index 63.
            uint tmp_to__ = (uint)((Context.NKey).Length - 1);
            if (i <= tmp_to__) { tmp_to__++; do { Context.iKey[i] = (byte)(Context.NKey[i] ^ (int)0x36); Context.oKey[i] = (byte)(Context.NKey[i] ^ (int)0x5c); i++; } while (i != tmp_to__); }

            /* MD5 constants init */
            Context.A = 0x67452301;
            Context.B = 0xefcdab89;
            Context.C = 0x98badcfe;
            Context.D = 0x10325476;

            /* Begin the inner hash with iKey */
            {
                // The ipad block is exactly one MD5 block, so it is compressed at once into A..D,
                // which start at the MD5 initial values set above, instead of going through
                // Buffer; every later HashMACMD5 call continues from this state.
                uint[] tmp__ = new uint[(64 / 4)];
                SBUtils.__Global.Move(Context.iKey, 0, tmp__, 0, 64);
                SBMD.__Global.InternalMD5(tmp__, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
                SBUtils.__Global.ReleaseArray(ref tmp__);
            }

        }


        /// <summary>
        /// Pads the buffered tail and appends the 64-bit bit count to finish the inner hash, then
        /// hashes oKey (opad followed by the 16-byte inner digest) in one call and returns that as
        /// the MAC. A..D in Context are changed here, so the context needs InitializeMACMD5 again
        /// before it hashes another message.
        /// </summary>
        public static SBTypes.TMessageDigest128 FinalizeMACMD5(ref TMACMD5Context Context)
        {
            // Two blocks are needed because when 56 or more bytes are buffered, the 0x80 marker
            // and the 8-byte length no longer fit in one 64-byte block.
            byte[] LastTransform = new byte[0x80];
            SBUtils.__Global.ZeroMemory(LastTransform, 0, (LastTransform).Length);

            /* Finalize the inner MD5 hash */
            {
                uint[] Block /* M_MD5_BLOCK */;
                byte[] LastByte /* M_BYTE_ARRAY */;  /* for length adding */
                uint i;
                ulong ByteSize;
                uint LastSize;

                // The bit length covers the ipad block plus the message bytes: a Size of 100 gives
                // (100 + 64) * 8 = 1312.
                ByteSize = (ulong)((Context.Size + (Context.iKey).Length) * 8);

                // LastSize is the gap from the buffered data to the length field. BufSize 10 gives
                // 46, so the length goes at 56 and one block is used. BufSize 60 gives 56 - 60 +
                // 64 = 60 in unsigned arithmetic, where the wraparound cancels out, so the length
                // goes at 120 and two blocks are used.
                if (Context.BufSize < 56)
                    LastSize = 56 - Context.BufSize;
                else
                    LastSize = (56 - Context.BufSize) + 64;

                if (Context.BufSize > 0)
                    SBUtils.__Global.Move(Context.Buffer, 0, LastTransform, 0, (int)Context.BufSize);

                // The marker takes the first byte of the gap; the rest of the gap stays zero from
                // the ZeroMemory call above.
                LastTransform[Context.BufSize] = 0x80;

                i = Context.BufSize + LastSize;
                // MD5 stores the length low byte first; the eight bytes from BitConverter.GetBytes
                // are copied in the order it returns them.
                LastByte = System.BitConverter.GetBytes(ByteSize);
                SBUtils.__Global.Move(LastByte, 0, LastTransform, (int)i, 8);
                i += 8;

                Block = new uint[(64 / 4)];

                SBUtils.__Global.Move(LastTransform, 0, Block, 0, 64);
                SBMD.__Global.InternalMD5(Block, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
                // i is 64 or 128 at this point, so the second block is compressed only when the
                // padding spilled past the first.
                if (i > 64)
                {
                    SBUtils.__Global.Move(LastTransform, 64, Block, 0, 64);
                    SBMD.__Global.InternalMD5(Block, ref Context.A, ref Context.B, ref Context.C, ref Context.D);

                }
            }

            /* Constructing the digest of the inner MD5 hash */
            Context.oKey[64] = (byte)(Context.A & 0xFF);
            // The inner digest is written after the 64 opad bytes, each word low byte first as MD5
            // output is ordered, so the 80-byte oKey becomes opad followed by the inner digest.
            Context.oKey[65] = (byte)((Context.A & 0xFF00) >> 8);
            Context.oKey[66] = (byte)((Context.A & 0xFF0000) >> 16);
            Context.oKey[67] = (byte)((Context.A & 0xFF000000) >> 24);

            Context.oKey[68] = (byte)(Context.B & 0xFF);
            Context.oKey[69] = (byte)((Context.B & 0xFF00) >> 8);
            Context.oKey[70] = (byte)((Context.B & 0xFF0000) >> 16);
            Context.oKey[71] = (byte)((Context.B & 0xFF000000) >> 24);

            Context.oKey[72] = (byte)(Context.C & 0xFF);
            Context.oKey[73] = (byte)((Context.C & 0xFF00) >> 8);
            Context.oKey[74] = (byte)((Context.C & 0xFF0000) >> 16);
            Context.oKey[75] = (byte)((Context.C & 0xFF000000) >> 24);

            Context.oKey[76] = (byte)(Context.D & 0xFF);
            Context.oKey[77] = (byte)((Context.D & 0xFF00) >> 8);
            Context.oKey[78] = (byte)((Context.D & 0xFF0000) >> 16);
            Context.oKey[79] = (byte)((Context.D & 0xFF000000) >> 24);

            /* Finalizing the outer MD5 hash */
            var tmp_state__ = SBMD.__Global.HashMD5(Context.oKey, (uint)((Context.oKey) == null ? 0 : (Context.oKey).Length));
            return tmp_state__;
        }


        // Hashes one chunk of data.
        public static void HashMACMD5(ref TMACMD5Context Context, byte[] Chunk)
        {
            // Adds the chunk length to Size, tops up any partial block in Buffer, compresses whole
            // 64-byte blocks read straight from Chunk, and keeps the last 0..63 bytes in Buffer
            // for the next call or for FinalizeMACMD5. Example: with BufSize 50 and a 100-byte
            // chunk, 14 bytes complete the buffer, one block is read from offset 14, and the 22
            // bytes from offset 78 are buffered.
            uint i, j, nc;
            uint[] Block;
            uint CSize = (uint)((Chunk) == null ? 0 : (Chunk).Length);
            nc = 0;

            // A null or empty chunk returns before Size or any other state changes.
            if (CSize == 0)
                return;

            Context.Size = Context.Size + CSize;
            Block = new uint[(64 / 4)];

            /* Process remains of previous block */
            if (Context.BufSize > 0)
            {
                i = 64 - Context.BufSize;
                // If the chunk is shorter than the i bytes the buffer still needs, it is only
                // appended. If it equals i, the buffer fills exactly and is compressed.
                if (i > CSize)
                {
                    /* Buffer is still not full, append data */
                    SBUtils.__Global.Move(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)CSize);
                    Context.BufSize = Context.BufSize + CSize;
                    return;
                }
                else
                {
                    SBUtils.__Global.Move(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)i);
                    // nc records how many chunk bytes went into the buffer, so the block reads
                    // below start after them.
                    nc += i;
                    CSize -= i;
                    SBUtils.__Global.Move(Context.Buffer, 0, Block, 0, 64);
                    SBMD.__Global.InternalMD5(Block, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
                    Context.BufSize = 0;
                }

            }

            j = 0;

            //* Process data in 64-byte blocks *//
            while (CSize >= 64)
            {
                // Blocks are read at j + nc, past the bytes already used to complete the buffer.
                SBUtils.__Global.Move(Chunk, (int)(j + nc), Block, 0, 64);

                SBMD.__Global.InternalMD5(Block, ref Context.A, ref Context.B, ref Context.C, ref Context.D);

                j = j + 64;
                CSize -= 64;
            }

            //* Buffer remaining bytes *//
            if (CSize > 0)
            {
                // Buffer is empty here, either flushed above or empty on entry, so the remainder
                // is stored from offset 0.
                SBUtils.__Global.Move(Chunk, (int)(j + nc), Context.Buffer, 0, (int)CSize);
                Context.BufSize = CSize;
            }
        }


        /// <summary>
        /// Copies Count bytes from Offset into a temporary array and hashes that, so the context
        /// changes exactly as if the slice had been passed as its own array.
        /// </summary>
        public static void HashMACMD5(ref TMACMD5Context Context, byte[] Chunk, int Offset, int Count)
        {
            byte[] tmp__ = null;
            SBUtils.__Global.SetLength(ref tmp__, Count);
            SBUtils.__Global.Move(Chunk, Offset, tmp__, 0, Count);
            HashMACMD5(ref Context, tmp__);
            SBUtils.__Global.ReleaseArray(ref tmp__);
        }

        // Hashes a buffer as a whole Size bytes long with the given key. Alternative 
        // to using the first three functions, when hash for
        // a memory buffer has to be calculated.

        public static SBTypes.TMessageDigest128 HashMACMD5(byte[] Buffer, uint Size, byte[] Key)
        {
            // Computes the whole MD5-HMAC in one pass with no context. The ipad block, every full
            // data block read straight from Buffer, and one or two padded tail blocks from
            // LastTransform are compressed in that order, then oKey (opad followed by the inner
            // digest) is hashed. Only the first Size bytes of Buffer are used.
            byte[] LastTransform = new byte[0x80];
            byte[] cKey = new byte[64];
            byte[] nKey = new byte[64];
            byte[] oKey = new byte[80];
            //* Hash the key *//
            SBUtils.__Global.ZeroMemory(cKey, 0, (cKey).Length);
            // Key preparation matches InitializeMACMD5: keys over 64 bytes become their MD5
            // digest, shorter ones are copied, and the cKey clearing above zero-pads them.
            if (Key != null && ((Key).Length > 64))
            {
                /* NKey := MD5(Key^); */
                var key_state__ = SBMD.__Global.HashMD5(Key, (uint)((Key) == null ? 0 : (Key).Length));
                byte[] tmpDg = SBUtils.__Global.DigestToByteArray128(key_state__);
                SBUtils.__Global.Move(tmpDg, 0, cKey, 0, (tmpDg).Length);

            }
            else
            {
                /* NKey := Key; */
                SBUtils.__Global.Move(Key, 0, cKey, 0, (Key) == null ? 0 : (Key).Length);

            }
            /* iKey := NKey xor 0x36; oKey := NKey xor 0x5c; */
            uint i = 0;
            // Here nKey receives the ipad bytes and oKey the opad bytes for all 64 positions; oKey
            // bytes 64..79 are left for the inner digest.
            uint tmp_to__ = (uint)((cKey).Length - 1);
            if (i <= tmp_to__) { tmp_to__++; do { nKey[i] = (byte)(cKey[i] ^ (int)0x36); oKey[i] = (byte)(cKey[i] ^ (int)0x5c); i++; } while (i != tmp_to__); }

            /* Hash ipad and text */
            /* MD5 constants init */
            uint A = 0x67452301;
            uint B = 0xefcdab89;
            uint C = 0x98badcfe;
            uint D = 0x10325476;
            uint[] Dg;

            /* Finalize the inner MD5 hash */

            long nofbit = (long)(((ulong)Size + (ulong)((nKey) == null ? 0 : (nKey).Length)) * 8);

            SBUtils.__Global.ZeroMemory(LastTransform, 0, (LastTransform).Length);

            i = 0;
            // rest is the tail after the last full block, and Padding is the distance from the
            // tail's end to the length field; the tail, the 0x80 marker and the length all go into
            // LastTransform. Example: Size 100 gives rest 36 and Padding 20, putting the marker at
            // 36 and the length at 56.
            uint rest = Size % 64;
            uint Padding;
            if (rest < 56)
                Padding = 56 - rest;
            else
                Padding = 56 - rest + 64;

            LastTransform[rest] = 0x80;
            // The tail starts at Size - rest, the first byte not covered by a full data block.
            SBUtils.__Global.Move(Buffer, (int)(Size - rest), LastTransform, 0, (int)rest);

            SBUtils.__Global.Move(System.BitConverter.GetBytes(nofbit), 0, LastTransform, (int)Padding + (int)rest, 8);

            Dg = new uint[(64 / 4)];

            // The end value, 64 + (Size - rest) + rest + Padding + 8, is always a multiple of 64,
            // so i lands on it exactly. i = 0 takes the ipad block, i <= Size takes
            // Buffer[i-64..i-1], the next step takes the first half of LastTransform, and the
            // second half is taken only when rest is 56 or more. For Size 100 the end is 192: ipad
            // at 0, Buffer[0..63] at 64 and LastTransform[0..63] at 128.
            while (i != Size + Padding + 72)
            {
                if (i == 0)
                    SBUtils.__Global.Move(nKey, 0, Dg, 0, 64);
                else
                {
                    if (i <= Size) /* data block */
                        SBUtils.__Global.Move(Buffer, (int)(i - 64), Dg, 0, 64);
                    else if (i <= Size + 64)
                        SBUtils.__Global.Move(LastTransform, 0, Dg, 0, 64);
                    else
                        SBUtils.__Global.Move(LastTransform, 64, Dg, 0, 64);
                }

                SBMD.__Global.InternalMD5(Dg, ref A, ref B, ref C, ref D);

                i += 64;

            }


            /* Constructing the digest of the inner MD5 hash */
            oKey[64] = (byte)(A & 0xFF);
            // The inner digest words are written low byte first after the opad, as in
            // FinalizeMACMD5.
            oKey[65] = (byte)((A & 0xFF00) >> 8);
            oKey[66] = (byte)((A & 0xFF0000) >> 16);
            oKey[67] = (byte)((A & 0xFF000000) >> 24);

            oKey[68] = (byte)(B & 0xFF);
            oKey[69] = (byte)((B & 0xFF00) >> 8);
            oKey[70] = (byte)((B & 0xFF0000) >> 16);
            oKey[71] = (byte)((B & 0xFF000000) >> 24);

            oKey[72] = (byte)(C & 0xFF);
            oKey[73] = (byte)((C & 0xFF00) >> 8);
            oKey[74] = (byte)((C & 0xFF0000) >> 16);
            oKey[75] = (byte)((C & 0xFF000000) >> 24);

            oKey[76] = (byte)(D & 0xFF);
            oKey[77] = (byte)((D & 0xFF00) >> 8);
            oKey[78] = (byte)((D & 0xFF0000) >> 16);
            oKey[79] = (byte)((D & 0xFF000000) >> 24);

            /* Finalizing the outer MD5 hash */
            var tmp_state__ = SBMD.__Global.HashMD5(oKey, (uint)((oKey) == null ? 0 : (oKey).Length));
            return tmp_state__;
        }


        // Reads until Count bytes are stored or the stream has no more data.
        private static void ReadMACStreamBlock(System.IO.Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            while (Count > 0)
            {
                // Stream.Read may return fewer bytes than asked, so reading repeats and advances
                // Offset. A return of 0 stops early and leaves the rest of the range untouched.
                int n = Stream.Read(Buffer, Offset, Count);
                if (n <= 0)
                    break;
                Offset += n;
                Count -= n;
            }
        }

        /* MD5HMAC */
        public static SBTypes.TMessageDigest128 HashMACMD5(System.IO.Stream Stream, byte[] Key, uint Count = 0)
        {
            // Reads the stream in pieces of up to 4096 bytes into tBlock and compresses each piece
            // straight into A..D. The ipad block shares the first piece, and the final piece is
            // padded in place. Then oKey (opad followed by the inner digest) is hashed for the
            // result.
            byte[] tBlock;
            byte[] cKey = new byte[64];  /* MD5 key of 512 bits */
            byte[] nKey = new byte[64];  /* normalized to 64 bits */
            byte[] oKey = new byte[80];

            uint i;
            int blocksize;
            bool ready, done;
            long totalbits;
            byte[] bitsdg;
            uint A, B, C, D;
            uint[] block = null;

            // The 64 spare bytes beyond 4096 are needed because a final piece of up to 4095 bytes
            // grows by the 0x80 marker, the zero fill and the 8-byte length to as much as 4160
            // bytes.
            tBlock = new byte[4096 + 64];

            // A Count of 0 means the whole stream: the position is reset to 0 and all of it is
            // hashed. Otherwise Count is capped at the bytes left after the current position, and
            // hashing starts from there.
            if (Count == 0)
            {
                Stream.Position = 0;
                Count = (uint)(Stream.Length);
            }
            else
                Count = SBUtils.__Global.Min((uint)(Stream.Length - Stream.Position), Count);

            SBUtils.__Global.ZeroMemory(cKey, 0, (cKey).Length);
            if (Key != null && Key.Length > 64)
            {
                /* NKey := MD5(Key^); */
                SBTypes.TMessageDigest128 tmpDg7;
                tmpDg7 = SBMD.__Global.HashMD5(Key, (uint)((Key) == null ? 0 : (Key).Length));
                byte[] tmpDg = SBUtils.__Global.DigestToByteArray128(tmpDg7);
                SBUtils.__Global.Move(tmpDg, 0, cKey, 0, (tmpDg).Length);
                SBUtils.__Global.ReleaseArray(ref tmpDg);

            }
            else
            {
                /* NKey := Key; */
                SBUtils.__Global.Move(Key, 0, cKey, 0, (Key) == null ? 0 : (Key).Length);

            }

            /* iKey := NKey xor 0x36; oKey := NKey xor 0x5c; */
            i = 0;
            uint tmp_to__ = (uint)((cKey).Length - 1);
            if (i <= tmp_to__) { tmp_to__++; do { nKey[i] = (byte)(cKey[i] ^ (int)0x36); oKey[i] = (byte)(cKey[i] ^ (int)0x5c); i++; } while (i != tmp_to__); }


            /* Hash ipad and text */
            /* MD5 constants init */
            A = 0x67452301;
            B = 0xefcdab89;
            C = 0x98badcfe;
            D = 0x10325476;

            /* process remaining data */
            done = false;
            ready = false;

            // totalbits starts as the byte count of ipad plus message and is multiplied by 8 only
            // when the padding is written.
            totalbits = Count + (nKey == null ? 0 : nKey.Length);  /* are measured in byte yet */

            do
            {
                // The first pass places the ipad block at tBlock[0..63] and reads data after it,
                // so that pass's blocksize includes the 64 ipad bytes; later passes read from
                // offset 0.
                if (!ready)
                {
                    SBUtils.__Global.Move(nKey, 0, tBlock, 0, (nKey) == null ? 0 : (nKey).Length);
                    // The first read is capped at 4096 - 64 = 4032 bytes so that ipad plus data
                    // fit in one 4096-byte piece; Count then tracks the bytes still to read.
                    blocksize = (int)SBUtils.__Global.Min((4096 - ((nKey) == null ? 0 : (nKey).Length)), Count);
                    ReadMACStreamBlock(Stream, tBlock, (nKey == null) ? 0 : (nKey as System.Array).Length, blocksize);
                    Count -= (uint)blocksize;

                    blocksize = blocksize + ((nKey) == null ? 0 : (nKey).Length);
                    ready = true;
                }
                else
                {
                    blocksize = (int)SBUtils.__Global.Min(4096, Count);
                    ReadMACStreamBlock(Stream, tBlock, 0, blocksize);
                    Count -= (uint)blocksize;
                }

                // A piece shorter than 4096 bytes is the last one and gets padded. A piece of
                // exactly 4096 bytes is not padded, so if the data ends on that boundary the next
                // pass reads 0 bytes and builds a 64-byte block that holds only padding.
                if (blocksize < 4096)
                {
                    tBlock[blocksize] = 0x80;

                    blocksize += 1;
                    // Zeros are written explicitly because tBlock is reused across passes and may
                    // still hold earlier bytes. Example: 100 stream bytes give a blocksize of 164,
                    // the marker at 164, zeros up to 183 and the length at 184..191, three blocks
                    // in all, with totalbits (100 + 64) * 8 = 1312.
                    while ((blocksize & 0x3F) != 56)
                    {
                        tBlock[blocksize] = 0;
                        blocksize += 1;
                    }

                    /* add the nofbit at the end */
                    totalbits *= 8;
                    bitsdg = System.BitConverter.GetBytes(totalbits);
                    SBUtils.__Global.Move(bitsdg, 0, tBlock, blocksize, 8);
                    SBUtils.__Global.ReleaseArray(ref bitsdg);

                    blocksize += 8;
                    done = true;
                }

                // block is a 16-word array, allocated again for each pass and released after it.
                SBUtils.__Global.SetLength(ref block, 16);
                i = 0;

                // blocksize is a multiple of 64 here, either 4096 for a full piece or padded to
                // end on a 64-byte boundary, so this loop stops exactly at the end.
                while (i != blocksize)
                {
                    SBUtils.__Global.Move(tBlock, (int)i, block, 0, 64);
                    SBMD.__Global.InternalMD5(block, ref A, ref B, ref C, ref D);

                    i = i + 64;
                }
                SBUtils.__Global.ReleaseArray(ref block);
            } while (!done);

            /* Constructing the digest of the inner MD5 hash */
            oKey[64] = (byte)(A & 0xFF);
            // The inner digest words are written low byte first after the opad, completing the 80
            // bytes hashed below.
            oKey[65] = (byte)((A & 0xFF00) >> 8);
            oKey[66] = (byte)((A & 0xFF0000) >> 16);
            oKey[67] = (byte)((A & 0xFF000000) >> 24);

            oKey[68] = (byte)(B & 0xFF);
            oKey[69] = (byte)((B & 0xFF00) >> 8);
            oKey[70] = (byte)((B & 0xFF0000) >> 16);
            oKey[71] = (byte)((B & 0xFF000000) >> 24);

            oKey[72] = (byte)(C & 0xFF);
            oKey[73] = (byte)((C & 0xFF00) >> 8);
            oKey[74] = (byte)((C & 0xFF0000) >> 16);
            oKey[75] = (byte)((C & 0xFF000000) >> 24);

            oKey[76] = (byte)(D & 0xFF);
            oKey[77] = (byte)((D & 0xFF00) >> 8);
            oKey[78] = (byte)((D & 0xFF0000) >> 16);
            oKey[79] = (byte)((D & 0xFF000000) >> 24);

            /* Finalizing the outer MD5 hash */
            var tmp_state__ = SBMD.__Global.HashMD5(oKey, (uint)((oKey) == null ? 0 : (oKey).Length));
            return tmp_state__;

        }
        #endregion


        #region SHA1-HMAC

        // Consider the set of HMAC-SHA1 functions described here as low level -
        // they deal with digesting data one chunk at a time, which is appropriate
        // for data streaming, but not convenient for something like signing or MACing
        // a file in a single call, since it requires several users calls.

        /* InitializeMACSHA1 */
        public static void InitializeMACSHA1(ref TMACSHA1Context Context, byte[] Key)
        {
            // Uses the same layout as the MD5 context, except that oKey is 84 bytes (opad plus the
            // 20-byte SHA-1 inner digest) and the chaining words add E. Keys over 64 bytes are
            // replaced by their 20-byte SHA-1 digest. The ipad block goes through BlockMACSHA1 at
            // the end, so later HashMACSHA1 calls continue from that state.
            uint i;

            Context.Size = 0;

            // Buffer is cleared so no earlier tail remains, and NKey is cleared so short keys are
            // zero-padded; bytes 0..63 of iKey and oKey are overwritten by the loop below.
            if (Context.Buffer == null || (Context.Buffer).Length != 64)
                Context.Buffer = new byte[64];
            else
                SBUtils.__Global.ZeroMemory(Context.Buffer, 0, (Context.Buffer).Length);

            if (Context.NKey == null || (Context.NKey).Length != 64)
                Context.NKey = new byte[64];
            else
                SBUtils.__Global.ZeroMemory(Context.NKey, 0, (Context.NKey).Length);

            if (Context.iKey == null || (Context.iKey).Length != 64)
                Context.iKey = new byte[64];

            if (Context.oKey == null || (Context.oKey).Length != 84)
                Context.oKey = new byte[84];

            Context.BufSize = 0;

            if (Key != null && ((Key).Length > 64))
            {
                var tmpDg = SBSHA.__Global.HashSHA1(Key, (uint)((Key) == null ? 0 : (Key).Length));
                byte[] dg = SBUtils.__Global.DigestToByteArray160(tmpDg);
                SBUtils.__Global.Move(dg, 0, Context.NKey, 0, (dg).Length);
                SBUtils.__Global.ReleaseArray(ref dg);

            }
            else
            {
                SBUtils.__Global.Move(Key as System.Array, 0, Context.NKey, 0, (Key) == null ? 0 : (Key).Length);

            }
            i = 0;
            uint tmp_to__ = (uint)((Context.NKey).Length - 1);
            if (i <= tmp_to__) { tmp_to__++; do { Context.iKey[i] = (byte)(Context.NKey[i] ^ 0x36); Context.oKey[i] = (byte)(Context.NKey[i] ^ 0x5c); i++; } while (i != tmp_to__); }


            // A..E start at the SHA-1 initial values; A..D are the same words as in MD5, and E is
            // the fifth.
            Context.A = 0x67452301;
            Context.B = 0xefcdab89;
            Context.C = 0x98badcfe;
            Context.D = 0x10325476;
            Context.E = 0xc3d2e1f0;

            //* First transform of the ipad key block *//
            BlockMACSHA1(Context.iKey, ref Context);
        }

        /* FinalizeMACSHA1 */
        public static SBTypes.TMessageDigest160 FinalizeMACSHA1(ref TMACSHA1Context Context)
        {
            // Pads the buffered tail in LastTransform with 0x80, zeros and the 64-bit bit count.
            // It then runs one or two blocks through BlockMACSHA1, writes A..E into oKey after the
            // opad, and hashes those 84 bytes as the result.
            byte[] Values;
            byte[] Data = null;
            uint i;
            byte[] LastTransform = new byte[128];
            SBUtils.__Global.ZeroMemory(LastTransform, 0, (LastTransform).Length);

            uint r, NewSize;
            long NofBit;

            /* finalize the last sha1 transform */
            NofBit = (long)((ulong)((Context.Size + (Context.iKey == null ? 0 : Context.iKey.Length)) * 8));  /* we want NofBits in bit*/

            // r is the gap from the buffered bytes to the length field, as in FinalizeMACMD5.
            // BufSize 20 gives 36, putting the length at 56. BufSize 58 gives 62, putting the
            // length at 120.
            if (Context.BufSize < 56)
                r = 56 - Context.BufSize;
            else
                r = 56 - Context.BufSize + 64;

            if (Context.BufSize > 0)
                SBUtils.__Global.Move(Context.Buffer, 0, LastTransform, 0, (int)Context.BufSize);
            // The high 32 bits of the bit count are written first. Taking Values[3 - i] writes the
            // four bytes in the reverse of BitConverter's order, since SHA-1 stores its length
            // most significant byte first.
            uint tmp__ = (uint)(NofBit >> 32);
            Values = System.BitConverter.GetBytes(tmp__);

            i = 0;
            uint tmp_to__ = 3;
            if (i <= tmp_to__) { tmp_to__++; do { LastTransform[r + Context.BufSize + i] = Values[3 - i]; i++; } while (i != tmp_to__); }


            // The low 32 bits follow at r + BufSize + 4, reversed in the same way.
            tmp__ = (uint)NofBit;
            Values = System.BitConverter.GetBytes(tmp__);

            i = 0;
            tmp_to__ = 3;
            if (i <= tmp_to__) { tmp_to__++; do { LastTransform[r + Context.BufSize + 4 + i] = Values[3 - i]; i++; } while (i != tmp_to__); }


            // The marker is written after the length bytes but cannot collide with them, because r
            // is at least 1.
            LastTransform[Context.BufSize] = 0x80;

            // NewSize is 64 or 128 and decides whether a second block is needed.
            NewSize = Context.BufSize + r + 8;

            SBUtils.__Global.SetLength(ref Data, 64);

            SBUtils.__Global.Move(LastTransform, 0, Data, 0, 64);
            BlockMACSHA1(Data, ref Context);

            if (NewSize > 64)
            {
                SBUtils.__Global.Move(LastTransform, 64, Data, 0, 64);
                BlockMACSHA1(Data, ref Context);

            }
            SBUtils.__Global.ReleaseArray(ref Data);

            // Each chaining word is stored with BitConverter's bytes reversed (Values[3] first),
            // filling oKey 64..83 in the order A to E.
            Values = System.BitConverter.GetBytes(Context.A);

            Context.oKey[64] = Values[3];
            Context.oKey[65] = Values[2];
            Context.oKey[66] = Values[1];
            Context.oKey[67] = Values[0];

            Values = System.BitConverter.GetBytes(Context.B);
            Context.oKey[68] = Values[3];
            Context.oKey[69] = Values[2];
            Context.oKey[70] = Values[1];
            Context.oKey[71] = Values[0];

            Values = System.BitConverter.GetBytes(Context.C);
            Context.oKey[72] = Values[3];
            Context.oKey[73] = Values[2];
            Context.oKey[74] = Values[1];
            Context.oKey[75] = Values[0];

            Values = System.BitConverter.GetBytes(Context.D);
            Context.oKey[76] = Values[3];
            Context.oKey[77] = Values[2];
            Context.oKey[78] = Values[1];
            Context.oKey[79] = Values[0];

            Values = System.BitConverter.GetBytes(Context.E);
            Context.oKey[80] = Values[3];
            Context.oKey[81] = Values[2];
            Context.oKey[82] = Values[1];
            Context.oKey[83] = Values[0];

            /* Finalizing the outer SHA1 hash */
            var tmp_state__ = SBSHA.__Global.HashSHA1(Context.oKey, (uint)((Context.oKey) == null ? 0 : (Context.oKey).Length));
            return tmp_state__;
        }


        /* HashMACSHA1 */
        public static void HashMACSHA1(ref TMACSHA1Context Context, byte[] Chunk, uint Size)
        {
            // Works like the MD5 chunk routine but takes the length from Size, not Chunk.Length,
            // so only Chunk[0..Size-1] is hashed, and full blocks are copied into a 64-byte array
            // before BlockMACSHA1. Example: with BufSize 0 and Size 130, two blocks are compressed
            // and 2 bytes are buffered.
            uint i, j, nc;
            byte[] Block = null;
            nc = 0;

            // A Size of 0 returns without changing Size or the buffer.
            if (Size == 0)
                return;

            Context.Size = Context.Size + Size;

            //* Process remains of previous block *//
            if (Context.BufSize > 0)
            {
                i = 64 - Context.BufSize;
                // When i equals Size, the buffer fills exactly and is flushed in the branch below.
                if (i > Size)
                {
                    /* Buffer is still not full, append data */
                    SBUtils.__Global.Move(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)Size);
                    Context.BufSize = Context.BufSize + Size;
                    return;
                }
                else
                {
                    SBUtils.__Global.Move(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)i);
                    nc += i;
                    Size -= i;
                    // After the top-up, Buffer holds exactly one full block, so it is passed on
                    // directly.
                    BlockMACSHA1(Context.Buffer, ref Context);
                    Context.BufSize = 0;
                }
            }

            j = 0;
            SBUtils.__Global.SetLength(ref Block, 64);
            /* Process data in 64-byte blocks */
            while (Size >= 64)
            {
                SBUtils.__Global.Move(Chunk, (int)(nc + j), Block, 0, 64);
                BlockMACSHA1(Block, ref Context);

                j = j + 64;
                Size -= 64;
            }
            SBUtils.__Global.ReleaseArray(ref Block);

            /* Buffer remaining bytes */
            if (Size > 0)
            {
                // The buffer is empty at this point, so the remainder is stored from offset 0.
                SBUtils.__Global.Move(Chunk, (int)(nc + j), Context.Buffer, 0, (int)Size);
                Context.BufSize = Size;
            }

        }

        public static void HashMACSHA1(ref TMACSHA1Context Context, byte[] Chunk, int Offset, int Count)
        {
            // CloneBuffer copies Count bytes from Offset, and the clone's length, not Count, is
            // passed on as Size.
            byte[] b__ = SBUtils.__Global.CloneBuffer(Chunk, Offset, Count);
            HashMACSHA1(ref Context, b__, (uint)((b__) == null ? 0 : (b__).Length));
            SBUtils.__Global.ReleaseArray(ref b__);
        }
        #endregion


        #region SHA256-HMAC
        /// <summary>
        /// Prepares an HMAC-SHA-256 context. The key is hashed to 32 bytes when longer than the
        /// 64-byte block and zero-padded otherwise, then xored into a local ipad block and into
        /// Context.oKey, and the ipad block is fed to Context.Ctx. Buffering and padding of later
        /// data are left to the SBSHA2 context.
        /// </summary>
        public static void InitializeMACSHA256(ref TMACSHA256Context Context, byte[] Key)
        {
            TMessageDigest256 dg;
            int i;

            byte[] cKey = new byte[64]; //const 512 bits input block size
            byte[] pad = new byte[64];

            // Context.Ctx.Initialize and InitializeSHA256 both run before anything is hashed, and
            // the ipad block must be the first input to Ctx.
            Context.Ctx.Initialize();

            // oKey is reallocated only when missing or of the wrong size; all 64 bytes are
            // overwritten by the loop below.
            if (Context.oKey == null || (Context.oKey).Length != 64)
                Context.oKey = new byte[64];

            //* Prepare the Key *//
            SBUtils.__Global.ZeroMemory(cKey, 0, (cKey).Length);
            if (Key != null && ((Key).Length > 64))
            {
                dg = SBSHA2.__Global.HashSHA256(Key, 0, (uint)((Key) == null ? 0 : (Key).Length));
                byte[] dg1 = SBUtils.__Global.DigestToByteArray256(dg);
                SBUtils.__Global.Move(dg1, 0, cKey, 0, (dg1).Length);
                SBUtils.__Global.ReleaseArray(ref dg1);
            }
            else SBUtils.__Global.Move(Key, 0, cKey, 0, (Key) == null ? 0 : (Key).Length);

            // pad stays local because, once it is hashed, its effect is held in Ctx; only oKey
            // must survive until FinalizeMACSHA256.
            for (i = 0; i <= 63; i++)
            {
                pad[i] = (byte)(cKey[i] ^ 0x36);
                Context.oKey[i] = (byte)(cKey[i] ^ 0x5c);
            }

            //* First transform of the ipad key block *//
            SBSHA2.__Global.InitializeSHA256(ref Context.Ctx);

            SBSHA2.__Global.HashSHA256(ref Context.Ctx, pad, 0, (uint)((pad) == null ? 0 : (pad).Length));
        }

        /// <summary>
        /// Finishes the inner hash in Context.Ctx, then hashes oKey followed by the 32-byte inner
        /// digest in a separate SHA-256 context, and returns that digest.
        /// </summary>
        public static SBTypes.TMessageDigest256 FinalizeMACSHA256(ref TMACSHA256Context Context)
        {
            SBTypes.TMessageDigest256 dg; SBSHA2.TSHA256Context Context2 = new SBSHA2.TSHA256Context();
            dg = SBSHA2.__Global.FinalizeSHA256(ref Context.Ctx);

            SBSHA2.__Global.InitializeSHA256(ref Context2);
            SBSHA2.__Global.HashSHA256(ref Context2, Context.oKey, 0, (uint)((Context.oKey) == null ? 0 : (Context.oKey).Length));
            SBSHA2.__Global.HashSHA256(ref Context2, SBUtils.__Global.DigestToByteArray256(dg), 0, 32);
            var tmp_res__ = SBSHA2.__Global.FinalizeSHA256(ref Context2);
            return tmp_res__;
        }

        /// <summary>
        /// Forwards Size bytes from StartIndex to the inner context. It may be called any number of
        /// times between InitializeMACSHA256 and FinalizeMACSHA256, and Size is cast to uint with
        /// no check here.
        /// </summary>
        public static void HashMACSHA256(ref TMACSHA256Context Context, byte[] Chunk, int StartIndex, int Size)
        {
            SBSHA2.__Global.HashSHA256(ref Context.Ctx, Chunk, StartIndex, (uint)Size);
        }
        #endregion SHA256-HMAC


        #region SHA512-HMAC
        /// <summary>
        /// Same steps as InitializeMACSHA256, but with SHA-512's 128-byte block: keys over 128
        /// bytes are hashed to 64 bytes, and both pads are 128 bytes.
        /// </summary>
        public static void InitializeMACSHA512(ref TMACSHA512Context Context, byte[] Key)
        {
            TMessageDigest512 dg;
            int i;

            byte[] cKey = new byte[128]; //const 1024 bits input block size
            byte[] pad = new byte[128];

            Context.Ctx.Initialize();

            if (Context.oKey == null || (Context.oKey).Length != 128)
                Context.oKey = new byte[128];

            //* Prepare the Key *//
            SBUtils.__Global.ZeroMemory(cKey, 0, (cKey).Length);
            if (Key != null && ((Key).Length > 128))
            {
                dg = SBSHA2.__Global.HashSHA512(Key, 0, (uint)((Key) == null ? 0 : (Key).Length));
                byte[] dg1 = SBUtils.__Global.DigestToByteArray512(dg);
                SBUtils.__Global.Move(dg1, 0, cKey, 0, (dg1).Length);
                SBUtils.__Global.ReleaseArray(ref dg1);
            }
            else SBUtils.__Global.Move(Key, 0, cKey, 0, (Key) == null ? 0 : (Key).Length);

            /* iKey := cKey xor 0x36; oKey := cKey xor 0x5c; */
            for (i = 0; i <= 127; i++)
            {
                pad[i] = (byte)(cKey[i] ^ 0x36);
                Context.oKey[i] = (byte)(cKey[i] ^ 0x5c);
            }

            //* First transform of the ipad key block *//
            SBSHA2.__Global.InitializeSHA512(ref Context.Ctx);

            SBSHA2.__Global.HashSHA512(ref Context.Ctx, pad, 0, (uint)((pad) == null ? 0 : (pad).Length));
        }

        /// <summary>
        /// Hashes the 128-byte oKey followed by the 64-byte inner digest in a separate SHA-512
        /// context.
        /// </summary>
        public static SBTypes.TMessageDigest512 FinalizeMACSHA512(ref TMACSHA512Context Context)
        {
            SBTypes.TMessageDigest512 dg; SBSHA2.TSHA512Context Context2 = new SBSHA2.TSHA512Context();
            dg = SBSHA2.__Global.FinalizeSHA512(ref Context.Ctx);

            SBSHA2.__Global.InitializeSHA512(ref Context2);

            SBSHA2.__Global.HashSHA512(ref Context2, Context.oKey, 0, (uint)((Context.oKey) == null ? 0 : (Context.oKey).Length));
            SBSHA2.__Global.HashSHA512(ref Context2, SBUtils.__Global.DigestToByteArray512(dg), 0, 64);

            var tmp_res__ = SBSHA2.__Global.FinalizeSHA512(ref Context2);
            return tmp_res__;
        }

        /// <summary>
        /// Forwards the range to the inner SHA-512 context.
        /// </summary>
        public static void HashMACSHA512(ref TMACSHA512Context Context, byte[] Chunk, int StartIndex, int Size)
        {
            SBSHA2.__Global.HashSHA512(ref Context.Ctx, Chunk, StartIndex, (uint)Size);
        }
        #endregion SHA512-HMAC


        #region SHA224-HMAC
        /// <summary>
        /// Uses TMACSHA256Context because SHA-224 shares SHA-256's 64-byte block; keys over 64
        /// bytes are hashed with SHA-224 to 28 bytes, and the remaining key bytes stay zero.
        /// </summary>
        public static void InitializeMACSHA224(ref TMACSHA256Context Context, byte[] Key)
        {
            TMessageDigest224 dg;
            int i;

            byte[] cKey = new byte[64]; //const 512 bits input block size
            byte[] pad = new byte[64];

            Context.Ctx.Initialize();

            if (Context.oKey == null || (Context.oKey).Length != 64)
                Context.oKey = new byte[64];

            //* Prepare the Key *//
            SBUtils.__Global.ZeroMemory(cKey, 0, (cKey).Length);
            if (Key != null && ((Key).Length > 64))
            {
                dg = SBSHA2.__Global.HashSHA224(Key, 0, (uint)((Key) == null ? 0 : (Key).Length));
                byte[] dg1 = SBUtils.__Global.DigestToByteArray224(dg);
                SBUtils.__Global.Move(dg1, 0, cKey, 0, (dg1).Length);
                SBUtils.__Global.ReleaseArray(ref dg1);
            }
            else SBUtils.__Global.Move(Key, 0, cKey, 0, (Key) == null ? 0 : (Key).Length);

            for (i = 0; i <= 63; i++)
            {
                pad[i] = (byte)(cKey[i] ^ 0x36);
                Context.oKey[i] = (byte)(cKey[i] ^ 0x5c);
            }

            //* First transform of the ipad key block *//
            SBSHA2.__Global.InitializeSHA224(ref Context.Ctx);

            SBSHA2.__Global.HashSHA224(ref Context.Ctx, pad, 0, (uint)((pad) == null ? 0 : (pad).Length));
        }

        /// <summary>
        /// The separate context is a SHA-256 context set up by InitializeSHA224; it hashes the
        /// 64-byte oKey and then the 28-byte inner digest.
        /// </summary>
        public static SBTypes.TMessageDigest224 FinalizeMACSHA224(ref TMACSHA256Context Context)
        {
            SBTypes.TMessageDigest224 dg;
            SBSHA2.TSHA256Context Context2 = new SBSHA2.TSHA256Context();
            dg = SBSHA2.__Global.FinalizeSHA224(ref Context.Ctx);

            SBSHA2.__Global.InitializeSHA224(ref Context2);
            SBSHA2.__Global.HashSHA224(ref Context2, Context.oKey, 0, (uint)((Context.oKey) == null ? 0 : (Context.oKey).Length));
            SBSHA2.__Global.HashSHA224(ref Context2, SBUtils.__Global.DigestToByteArray224(dg), 0, 28);

            var tmp_res__ = SBSHA2.__Global.FinalizeSHA224(ref Context2);
            return tmp_res__;
        }

        /// <summary>
        /// Forwards the range to the inner SHA-224 hash.
        /// </summary>
        public static void HashMACSHA224(ref TMACSHA256Context Context, byte[] Chunk, int StartIndex, int Size)
        {
            SBSHA2.__Global.HashSHA224(ref Context.Ctx, Chunk, StartIndex, (uint)Size);
        }
        #endregion


        #region SHA384-HMAC
        /// <summary>
        /// Uses TMACSHA512Context because SHA-384 shares SHA-512's 128-byte block; keys over 128
        /// bytes are hashed to 48 bytes and zero-padded to 128.
        /// </summary>
        public static void InitializeMACSHA384(ref TMACSHA512Context Context, byte[] Key)
        {
            TMessageDigest384 dg;
            int i;

            byte[] cKey = new byte[128]; //const 1024 bits input block size
            byte[] pad = new byte[128];

            Context.Ctx.Initialize();

            if (Context.oKey == null || (Context.oKey).Length != 128)
                Context.oKey = new byte[128];

            //* Prepare the Key *//
            SBUtils.__Global.ZeroMemory(cKey, 0, (cKey).Length);
            if (Key != null && ((Key).Length > 128))
            {
                dg = SBSHA2.__Global.HashSHA384(Key, 0, (uint)((Key) == null ? 0 : (Key).Length));
                byte[] dg1 = SBUtils.__Global.DigestToByteArray384(dg);
                SBUtils.__Global.Move(dg1, 0, cKey, 0, (dg1).Length);
                SBUtils.__Global.ReleaseArray(ref dg1);
            }
            else SBUtils.__Global.Move(Key, 0, cKey, 0, (Key) == null ? 0 : (Key).Length);

            /* iKey := cKey xor 0x36; oKey := cKey xor 0x5c; */
            for (i = 0; i <= 127; i++)
            {
                pad[i] = (byte)(cKey[i] ^ 0x36);
                Context.oKey[i] = (byte)(cKey[i] ^ 0x5c);
            }

            //* First transform of the ipad key block *//
            SBSHA2.__Global.InitializeSHA384(ref Context.Ctx);

            SBSHA2.__Global.HashSHA384(ref Context.Ctx, pad, 0, (uint)((pad) == null ? 0 : (pad).Length));
        }

        /// <summary>
        /// Hashes the 128-byte oKey followed by the 48-byte inner digest in a separate context set
        /// up by InitializeSHA384.
        /// </summary>
        public static SBTypes.TMessageDigest384 FinalizeMACSHA384(ref TMACSHA512Context Context)
        {
            SBTypes.TMessageDigest384 dg;
            SBSHA2.TSHA512Context Context2 = new SBSHA2.TSHA512Context();
            dg = SBSHA2.__Global.FinalizeSHA384(ref Context.Ctx);

            SBSHA2.__Global.InitializeSHA384(ref Context2);

            SBSHA2.__Global.HashSHA384(ref Context2, Context.oKey, 0, (uint)((Context.oKey) == null ? 0 : (Context.oKey).Length));
            SBSHA2.__Global.HashSHA384(ref Context2, SBUtils.__Global.DigestToByteArray384(dg), 0, 48);

            var tmp_res__ = SBSHA2.__Global.FinalizeSHA384(ref Context2);
            return tmp_res__;
        }

        /// <summary>
        /// Forwards the range to the inner SHA-384 hash.
        /// </summary>
        public static void HashMACSHA384(ref TMACSHA512Context Context, byte[] Chunk, int StartIndex, int Size)
        {
            SBSHA2.__Global.HashSHA384(ref Context.Ctx, Chunk, StartIndex, (uint)Size);
        }
        #endregion SHA384-HMAC
    }
}
