/*
 * Computes UMAC tags keyed by AES-128: Initialize_UMAC expands the key once and derives from it
 * the NH, polynomial and inner-product keys held in a TUHASHContext, plus the pad generator state
 * in fPDF. Data is split into 1024-byte chunks; each complete chunk is NH-hashed and folded into
 * per-stream polynomial accumulators, while an open partial chunk waits in the NH context. Final,
 * after Update calls, or the one-shot Calculate turns this into fOutputLen bytes with IP_Short or
 * IP_Long, XORs in a nonce-dependent pad and resets the running state while keeping the keys. The
 * tag length fixes the stream count, four tag bytes per stream, which sizes every per-stream
 * array.
 */
using System;
using System.Collections.Generic;
using SBAES;
using SBUtils;

namespace SBUMAC
{
    /// <summary>
    /// NH layer state; Init_Members gives Data 64 bytes, State one UInt64 per stream and NH_Key
    /// 1024 + 16*(streams-1) bytes.
    /// </summary>
    internal struct TNHContext
    {
        internal byte[] NH_Key;                 /* Pointer to kdf key               */
        internal byte[] Data;             /* Queue used for partial words     */
        internal int Next_Data_Empty;     /* Where next data insert begins    */
        internal int Bytes_Hashed;        /* Bytes hashed so far              */
        internal ulong[] State;           /* accumulated nh result each stream */


        internal void Release()
        {
            SBUtils.__Global.ReleaseArrays(ref NH_Key,ref Data);
            SBUtils.__Global.ReleaseArray(ref State);
        }

    }

    /// <summary>
    /// Full UHASH state: the NH context, per-stream polynomial keys and accumulators, the
    /// inner-product keys and translation bytes from UHASH_Init, and Msg_Len, the count of bytes
    /// given to Update, which picks the short or long final path.
    /// </summary>
    public struct TUHASHContext
    {
        internal TNHContext Hash;      /* context of internal NH_Hash         */
        internal UInt64[] Poly_Key_8;  /* poly keys pre-multiplied by 8       */
        internal UInt64[] Poly_Accum;  /* poly hash result                    */

        internal UInt64[] IP_Keys;     /* carter keys for vhash_final         */
        internal byte[] IP_Trans;/* transforms partialh to final hash  */

        internal UInt32 Msg_Len;

        internal void Release()
        {
            Hash.Release();
            SBUtils.__Global.ReleaseArray(ref Poly_Key_8);
            SBUtils.__Global.ReleaseArray(ref Poly_Accum);
            SBUtils.__Global.ReleaseArray(ref IP_Keys);
            SBUtils.__Global.ReleaseArray(ref IP_Trans);
        }


    }

    /// <summary>
    /// Reused across messages: Final and Calculate end with Reset, which clears the running state
    /// but keeps every derived key.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElUMAC : TSBDisposableBase
    {
        /// <summary>
        /// Chunk size for NH; messages up to this length skip the polynomial layer.
        /// </summary>
        private const int HASH_BUF_BYTES = 1024;
        private const int HASH_PAD_SIZE = 32;
        /// <summary>
        /// 2^36 - 5; UHASH_Init reduces each inner-product key modulo this.
        /// </summary>
        private const ulong P36 = 0x0000000FFFFFFFFB;

        protected internal TUHASHContext fHash;
        protected internal TPDFContext fPDF;

        protected internal int fOutputLen;
        protected internal int fStreams;

        /// <summary>
        /// Accepts only tag lengths 4, 8, 12 and 16, and sets fStreams before Init_Members because
        /// every per-stream array is sized from it; e.g. TagLen 12 gives 3 streams.
        /// </summary>
        protected internal void Initialize_UMAC(byte[] Key, int TagLen)
        {
            byte[] K = new byte[16];
            UInt32[] ExpKeyEnc;

            int I, L;

            switch (TagLen)
            {
                case 4:
                case 8:
                case 12:
                case 16:
                    break;
                default:


                    throw new ESecureBlackboxError("Invalid UMAC tag size");
            }

            fOutputLen = TagLen;

            fStreams = fOutputLen / 4;

            Init_Members();

            // The AES key is always 16 bytes: at most the first 16 bytes of Key are used and a
            // shorter key is zero-padded.
            for (I = 0; I <= K.Length - 1; I++)
                K[I] = 0;

            L = Key != null ? Key.Length : 0;

            if (L > 16)
                L = 16;
            for (I = 0; I < L; I++)
                K[I] = Key[I];

            // The one expanded key drives both the pad generator and every KDF call that derives
            // the hash keys.
            SBAES.__Global.ExpandKeyForEncryption128(K, out ExpKeyEnc);
            __Global.PDF_Init(ref fPDF, ExpKeyEnc);
            UHASH_Init(ExpKeyEnc);
        }

        /// <summary>
        /// After NH_Init, derives the polynomial keys from KDF index 2, the inner-product keys from
        /// index 3 and the translation bytes from index 4. Buf holds 8*fStreams+4 64-bit values,
        /// e.g. 160 bytes for 2 streams, and serves both index 2 and index 3.
        /// </summary>
        protected internal void UHASH_Init(UInt32[] PRF_Key)
        {
            byte[] Buf = null;

            SBUtils.__Global.SetLength(ref Buf, (8 * fStreams + 4) * 8);

            __Global.NH_Init(ref fHash.Hash, PRF_Key);


            __Global.KDF(ref Buf, PRF_Key, 2, Buf.Length);
            for (int i = 0; i < fStreams; i++)
            {
                fHash.Poly_Key_8[i] = __Global.Get_UINT64(Buf, i * 3);
                __Global.Endian_Convert_if_LE_8(ref fHash.Poly_Key_8, i, 1);
                // The mask keeps the low 25 bits of each 32-bit half of the key.
                fHash.Poly_Key_8[i] = fHash.Poly_Key_8[i] & 0x01ffffff_01ffffff;
            }
            for (int i = 0; i < fStreams; i++)
                fHash.Poly_Accum[i] = 1U;

            __Global.KDF(ref Buf, PRF_Key, 3, Buf.Length);
            // Stream i reads four consecutive values from index i*8+4 into IP_Keys[i*4..i*4+3];
            // e.g. stream 1 reads 12 to 15 into slots 4 to 7.
            for (int i = 0; i < fStreams; i++)
            {
                int Pos = i * 4;
                int Pos2 = i * 8 + 4;
                for (int j = 0; j <= 3; j++)
                    fHash.IP_Keys[Pos + j] = __Global.Get_UINT64(Buf, Pos2 + j);
            }

            __Global.Endian_Convert_if_LE_8(ref fHash.IP_Keys, 0, fHash.IP_Keys.Length);
            for (int i = 0; i < fStreams * 4; i++)
                fHash.IP_Keys[i] = __Global.Calc_MOD(fHash.IP_Keys[i], P36);

            // Writes fStreams*4 bytes of KDF index 4 output straight into IP_Trans, then converts
            // them as fStreams 4-byte words.
            __Global.KDF(ref fHash.IP_Trans, PRF_Key, 4, fStreams * 4);
            __Global.Endian_Convert_if_LE_4(ref fHash.IP_Trans, 0, fStreams);

            SBUtils.__Global.ReleaseArray(ref Buf);
        }

        /// <summary>
        /// Allocates fresh contexts sized by fStreams, so fStreams must be set first; NH_Key gets
        /// 16 more bytes per extra stream, e.g. 1072 bytes for 4 streams.
        /// </summary>
        protected internal void Init_Members()
        {
            fHash = new TUHASHContext();
            fPDF = new TPDFContext();


            fHash.Poly_Key_8 = new UInt64[fStreams];
            fHash.Poly_Accum = new UInt64[fStreams];
            fHash.IP_Keys = new UInt64[fStreams * 4];
            fHash.IP_Trans = new byte[fStreams * 4];

            fHash.Hash.NH_Key = new byte[1024 + 16 * (fStreams - 1)];
            fHash.Hash.Data = new byte[64];
            fHash.Hash.State = new UInt64[fStreams];

            fPDF.Cache = new byte[16];
            fPDF.Nonce = new byte[16];

            fHash.Msg_Len = 0;
            fHash.Hash.Next_Data_Empty = 0;
            fHash.Hash.Bytes_Hashed = 0;
        }

        protected internal TElUMAC()
        {
        }
        //---------------------------------------------------------------------------
        public TElUMAC(byte[] Key, int TagLen)
        {
            Initialize_UMAC(Key, TagLen);
        }
        //---------------------------------------------------------------------------
        public TElUMAC(string Key, int TagLen)
        {
            // Uses the low byte of each of the first 16 characters; Initialize_UMAC zero-pads a
            // shorter result.
            byte[] KData = null;

            int L = Key != null ? Key.Length : 0;
            if (L > 16)
                L = 16;
            SBUtils.__Global.SetLength(ref KData, L);
            __Global.Clear_Array(ref KData);

            L--;

            for (int I = 0; I <= L; I++)
                KData[I] = (byte)Key[I];

            Initialize_UMAC(KData, TagLen);
            KData = null;
        }
        //---------------------------------------------------------------------------
        public override void Destroy()
        {
            fHash.Release();

            base.Destroy();
        }
        //---------------------------------------------------------------------------
        public TElUMAC Clone()
        {
            // Builds an object with the same keys and running state; the PDF cache, nonce and key
            // go element by element into the clone's own arrays, the hash arrays through
            // Copy_Array.
            TElUMAC Result = new TElUMAC();
            Result.Init_Members();

            Result.fOutputLen = fOutputLen;
            Result.fStreams = fStreams;

            int CacheLen = fPDF.Cache != null ? fPDF.Cache.Length : 0;
            for (int I = 0; I < CacheLen; I++)
                Result.fPDF.Cache[I] = fPDF.Cache[I];

            int NonceLen = fPDF.Nonce != null ? fPDF.Nonce.Length : 0;
            for (int I = 0; I < NonceLen; I++)
                Result.fPDF.Nonce[I] = fPDF.Nonce[I];

            int KeyLen = fPDF.PRF_Key != null ? fPDF.PRF_Key.Length : 0;
            Result.fPDF.PRF_Key = new UInt32[KeyLen];
            for (int I = 0; I < KeyLen; I++)
                Result.fPDF.PRF_Key[I] = fPDF.PRF_Key[I];

            Result.fHash.Msg_Len = fHash.Msg_Len;
            Result.fHash.Hash.Next_Data_Empty = fHash.Hash.Next_Data_Empty;
            Result.fHash.Hash.Bytes_Hashed = fHash.Hash.Bytes_Hashed;

            __Global.Copy_Array(ref Result.fHash.Hash.NH_Key, fHash.Hash.NH_Key);
            __Global.Copy_Array(ref Result.fHash.Hash.Data, fHash.Hash.Data);
            __Global.Copy_Array(ref Result.fHash.Hash.State, fHash.Hash.State);

            __Global.Copy_Array(ref Result.fHash.Poly_Key_8, fHash.Poly_Key_8);
            __Global.Copy_Array(ref Result.fHash.Poly_Accum, fHash.Poly_Accum);
            __Global.Copy_Array(ref Result.fHash.IP_Keys, fHash.IP_Keys);
            __Global.Copy_Array(ref Result.fHash.IP_Trans, fHash.IP_Trans);

            return Result;
        }
        //---------------------------------------------------------------------------
        public void Reset()
        {
            // Clears only running state (NH via NH_Reset, byte count, accumulators back to 1), so
            // the next message uses the same keys.
            __Global.NH_Reset(ref fHash.Hash);
            fHash.Msg_Len = 0;
            int AccumLen = fHash.Poly_Accum != null ? fHash.Poly_Accum.Length : 0;
            for (int I = 0; I < AccumLen; I++)
                fHash.Poly_Accum[I] = 1;
        }
        //---------------------------------------------------------------------------
        private void jt(UInt32 Offset, UInt32 Len, byte[] In_Buf, UInt32 StartIndex)
        {
            // Queues Len bytes from In_Buf[StartIndex+Offset] in the NH context and adds them to
            // Msg_Len, which marks chunk boundaries.
            __Global.NH_Update(ref fHash.Hash, In_Buf, StartIndex + Offset, Len, (UInt32)fOutputLen);
            fHash.Msg_Len = fHash.Msg_Len + Len;
        }
        //---------------------------------------------------------------------------
        public void Update(byte[] In_Buf, UInt32 StartIndex, UInt32 Len)
        {
            UInt32 BufPos, Left, LeftBlockSize;
            byte[] Tag = null;
            // Scratch for one finished chunk's NH result, 8 bytes per stream, passed on to
            // Poly_Hash.
            SBUtils.__Global.SetLength(ref Tag, fStreams * 8);

            // While the total fits one chunk, data is only queued, so a short message never
            // reaches the polynomial layer.
            if (fHash.Msg_Len + Len <= HASH_BUF_BYTES)
            {
                jt(0, Len, In_Buf, StartIndex);
            }
            else
            {
                BufPos = 0;

                // Left is how full the open chunk is; exactly 1024 bytes so far means the first
                // chunk was queued by the branch above but not hashed, so Left is 1024 rather than
                // 0.
                Left = fHash.Msg_Len % HASH_BUF_BYTES;
                if (fHash.Msg_Len == HASH_BUF_BYTES)	/* Flush exactly */
                    Left = HASH_BUF_BYTES;
                if (Left + Len >= HASH_BUF_BYTES)
                {
                    if (Left > 0)
                    {
                        // Tops up the open chunk and finalises it into Poly_Hash; with Left 1024
                        // it adds no bytes. Example: Msg_Len 1000 and Len 100 feed 24 bytes here
                        // and queue 76 below, ending at 1100.
                        LeftBlockSize = HASH_BUF_BYTES - Left;
                        jt(0, LeftBlockSize, In_Buf, StartIndex);
                        __Global.NH_Final(ref fHash.Hash, ref Tag, fOutputLen);
                        __Global.Poly_Hash(ref fHash, ref Tag, fStreams);
                        Len -= LeftBlockSize;
                        BufPos = BufPos + LeftBlockSize;
                    }

                    // Whole chunks are hashed directly; Msg_Len is raised here because NH bypasses
                    // jt. Example: Msg_Len 0 and Len 3000 hash two chunks and queue the last 952
                    // bytes.
                    while (Len >= HASH_BUF_BYTES)
                    {
                        __Global.NH(ref fHash.Hash, In_Buf, StartIndex + BufPos, HASH_BUF_BYTES, HASH_BUF_BYTES, ref Tag, fOutputLen);
                        __Global.Poly_Hash(ref fHash, ref Tag, fStreams);
                        Len -= HASH_BUF_BYTES;
                        BufPos = BufPos + HASH_BUF_BYTES;
                        fHash.Msg_Len = fHash.Msg_Len + HASH_BUF_BYTES;
                    }
                }
                if (Len > 0)
                    jt(BufPos, Len, In_Buf, StartIndex);
            }

            SBUtils.__Global.ReleaseArray(ref Tag);
        }
        //---------------------------------------------------------------------------
        public void Final(byte[] Nonce, out byte[] Tag)
        {
            byte[] Tag2 = null;

            Tag = null;
            SBUtils.__Global.SetLength(ref Tag, fOutputLen);
            SBUtils.__Global.SetLength(ref Tag2, fStreams * 8);

            // Beyond 1024 bytes, a partly filled last chunk is finalised into the accumulators and
            // IP_Long makes the tag; a multiple of 1024 has no open chunk because Update hashed
            // each full one. Up to and including 1024 bytes, the queued data goes through NH_Final
            // and IP_Short.
            if (fHash.Msg_Len > HASH_BUF_BYTES)
            {
                if (fHash.Msg_Len % HASH_BUF_BYTES != 0)
                {
                    __Global.NH_Final(ref fHash.Hash, ref Tag2, fOutputLen);
                    __Global.Poly_Hash(ref fHash, ref Tag2, fStreams);
                }
                __Global.IP_Long(ref fHash, ref Tag, fStreams);
            }
            else
            {
                __Global.NH_Final(ref fHash.Hash, ref Tag2, fOutputLen);
                __Global.IP_Short(ref fHash, Tag2, ref Tag, fOutputLen);
            }
            // Applies the nonce-dependent pad to the fOutputLen tag bytes; Reset then readies the
            // object for the next message.
            __Global.PDF_gen_XOR(ref fPDF, Nonce, ref Tag, fOutputLen);

            Reset();

            SBUtils.__Global.ReleaseArray(ref Tag2);
        }
        //---------------------------------------------------------------------------
        public void Calculate(byte[] In_Buf, UInt32 StartIndex, UInt32 Len, byte[] Nonce, out byte[] Tag)
        {
            byte[] Offset = null;
            byte[] Tag2 = null;
            int L;
            UInt32 CalcTo;
            UInt32 BufPos;

            // One-shot tag over In_Buf[StartIndex..StartIndex+Len-1]; resetting first discards
            // data given earlier to Update.
            Reset();

            Tag = null;
            SBUtils.__Global.SetLength(ref Tag, fOutputLen);
            // Scratch copy so the tail can be zero-padded without touching the caller's buffer.
            SBUtils.__Global.SetLength(ref Offset, HASH_BUF_BYTES);
            SBUtils.__Global.SetLength(ref Tag2, fStreams * 8);

            // Short input is rounded up to a multiple of 32 and zero-filled, while NH still gets
            // the real Len. Example: Len 45 gives (45+31) & 0xffffffe0 = 64 and 19 zero bytes; Len
            // 0 pads 32.
            if (Len <= HASH_BUF_BYTES)
            {
                if (Len == 0)
                    CalcTo = HASH_PAD_SIZE;
                else
                    CalcTo = (Len + HASH_PAD_SIZE - 1) & 0xffff_ffe0;
                L = ((int)CalcTo - (int)Len);
                __Global.Copy_Array(ref Offset, 0, In_Buf, (int)StartIndex, (int)Len);
                __Global.Clear_Array(ref Offset, (int)Len, L);
                __Global.NH(ref fHash.Hash, Offset, 0, CalcTo, Len, ref Tag2, fOutputLen);
                __Global.IP_Short(ref fHash, Tag2, ref Tag, fOutputLen);
            }
            else
            {
                BufPos = 0;
                while (Len >= HASH_BUF_BYTES)
                {
                    __Global.NH(ref fHash.Hash, In_Buf, StartIndex + BufPos, HASH_BUF_BYTES, HASH_BUF_BYTES, ref Tag2, fOutputLen);
                    __Global.Poly_Hash(ref fHash, ref Tag2, fStreams);
                    Len -= HASH_BUF_BYTES;
                    BufPos = BufPos + HASH_BUF_BYTES;
                }
                // The tail is padded like the short case and folded into the accumulators, e.g.
                // Len 1500 leaves 476 bytes padded to 480; an exact multiple of 1024 skips this.
                if (Len > 0)
                {
                    CalcTo = (Len + HASH_PAD_SIZE - 1) & 0xffff_ffe0;
                    L = (int)(CalcTo - Len);
                    __Global.Copy_Array(ref Offset, 0, In_Buf, (int)(StartIndex + BufPos), (int)Len);
                    __Global.Clear_Array(ref Offset, (int)Len, L);
                    __Global.NH(ref fHash.Hash, Offset, 0, CalcTo, Len, ref Tag2, fOutputLen);
                    __Global.Poly_Hash(ref fHash, ref Tag2, fStreams);
                }
                __Global.IP_Long(ref fHash, ref Tag, fStreams);
            }
            __Global.PDF_gen_XOR(ref fPDF, Nonce, ref Tag, fOutputLen);

            Reset();

            SBUtils.__Global.ReleaseArrays(ref Offset, ref Tag2);
        }
        //---------------------------------------------------------------------------

    }

}
