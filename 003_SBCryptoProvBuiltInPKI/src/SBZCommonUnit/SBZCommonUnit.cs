/*
 * Supplies the shared pieces of a zlib-style compression port: status, flush and size constants,
 * an Adler-32 checksum, byte-array allocation and copy helpers, and CCheck, which turns negative
 * status codes into exceptions. ct_data_s lets two pairs of fields share the same storage, and
 * TZStreamRec carries a stream's buffers, positions, counters and checksum. Arrays stand in for
 * pointers, so each buffer in TZStreamRec comes with an index field.
 */
using System;
using System.Runtime.InteropServices;

using Windows.Foundation.Metadata;
using SBUtils;



namespace SBZCommonUnit
{
	[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class __Global {

		public const Int32 ENOUGH = 2048;

		public const Int32 MAXD = 592;

		public const Int32 LENGTH_CODES = 29;

		public const Int32 LITERALS = 256;

		public const Int32 L_CODES = 286;

		public const Int32 HEAP_SIZE = 573;

		public const Int32 D_CODES = 30;

		public const Int32 BL_CODES = 19;

		public const Int32 MAX_BITS = 15;

		public static readonly byte[] ZLIB_VERSION = new byte[]{49, 46, 50, 46, 51};

		public const Int32 ZLIB_VERNUM = 4640;

		public const Int32 Z_NO_FLUSH = 0;

		public const Int32 Z_PARTIAL_FLUSH = 1;

		public const Int32 Z_SYNC_FLUSH = 2;

		public const Int32 Z_FULL_FLUSH = 3;

		public const Int32 Z_FINISH = 4;

		public const Int32 Z_BLOCK = 5;

		public const Int32 Z_OK = 0;

		public const Int32 Z_STREAM_END = 1;

		public const Int32 Z_NEED_DICT = 2;

		public const Int32 Z_STREAM_ERROR = -(2);

		public const Int32 Z_DATA_ERROR = -(3);

		public const Int32 Z_MEM_ERROR = -(4);

		public const Int32 Z_BUF_ERROR = -(5);

		public const Int32 Z_VERSION_ERROR = -(6);

		public static readonly byte[] Z_NULL = new byte[0];

		public const int MAX_PTR = 10;

		public const int MAX_WBITS = 16;

		public const Int32 Z_RLE = 3;

		public const Int32 Z_FIXED = 4;

		public const Int32 Z_DEFLATED = 8;

		public const Int32 PRESET_DICT = 0x20;

		public static ptr_table_s[] table = new ptr_table_s[11];

		internal const Int32 BASE = 65521;

		internal const Int32 NMAX = 5552;
        /// <summary>
        /// Starts at index 0 of buf, so adler32(1, {1, 2}, 2) runs s1 from 1 to 2 to 4 and s2 from
        /// 0 to 2 to 6, returning (6 &lt;&lt; 16) | 4 = 393220.
        /// </summary>
        public static uint adler32(uint adler, byte[] buf, uint len) { uint a = adler32(adler, buf, 0u, len); return a; }

        /// <summary>
        /// Adler-32 (RFC 1950) of len bytes of buf from index, continuing from adler; a null buf
        /// gives the initial value 1. Sums are reduced modulo BASE every NMAX bytes, which keeps
        /// them inside 32 bits.
        /// </summary>
        public static uint adler32(uint adler, byte[] buf, uint index, uint len) {
            // The running value is split into its low sum s1 and high sum s2, so passing 1 starts
            // a fresh checksum with s1 = 1 and s2 = 0.
            uint s1 = adler & 0xFFFF;
            uint s2 = (adler >> 16) & 0xFFFF;
            if (buf == null)
                return 1;
            int i = (int)index;
            while (len > 0) {
                // Bytes are summed in blocks of at most NMAX before reducing, so a len of 6000
                // runs one 5552-byte block, then one 448-byte block, with one pair of modulo steps
                // after each.
                uint k = len < NMAX ? len : NMAX;
                len -= k;
                while (k >= 16) {
                    gz(ref s1, buf, i, ref s2);
                    i += 16;
                    k -= 16;
                }
                while (k > 0) {
                    // Handles the fewer than 16 bytes left over after the unrolled calls above.
                    s1 += buf[i++];
                    s2 += s1;
                    k--;
                }
                s1 %= BASE;
                s2 %= BASE;
            }
            return (s2 << 16) | s1;
        }

        public static byte[] zlibAllocMem(byte[] AppData, Int32 Items, Int32 Size) {
            // Gives Items * Size zero-filled bytes, so 4 items of 8 bytes yield a 32-byte array.
            byte[] a = new byte[Items * Size];
            return a;
        }

        public static void zlibFreeMem(byte[] AppData, byte[] Block) {
            SBUtils.__Global.SetLength(ref Block, 0);
        }

        public static Int32 CCheck(Int32 code)
        {
            Int32 a = code;
            // Non-negative codes such as Z_OK or Z_STREAM_END are returned unchanged, while
            // Z_DATA_ERROR throws with the message "Compression error -3".
            if (code < 0)
            {
				throw new Exception("Compression error " + code.ToString());

            }
            return a;
        }

        public static void ZlibMemCpy(byte[] dest, byte[] source, Int32 count)
        {
            // Neither array is offset: count bytes are copied from the start of source to the
            // start of dest.
            SBUtils.__Global.Move(source, 0, dest, 0, count);
        }

        /// <summary>
        /// Expands into 16 hd calls: ha covers offsets 0 and 8, hb adds 4, hc adds 2 and hd adds 1,
        /// so each offset from 0 to 15 is added once in ascending order, matching 16 passes of the
        /// single-byte loop.
        /// </summary>
        private static void gz(ref uint s1, byte[] buf, Int32 bufIndex, ref uint s2) {
			ha(0,ref s1, buf, bufIndex, ref s2);
			ha(8,ref s1, buf, bufIndex, ref s2);
		}
		private static void ha(byte i,ref uint s1, byte[] buf, Int32 bufIndex, ref uint s2) {
			hb(i,ref s1, buf, bufIndex,ref s2);
			hb((byte)(i + 4),ref s1, buf, bufIndex,ref s2);
		}
		private static void hb(byte i, ref uint s1, byte[] buf, Int32 bufIndex, ref uint s2) {
			hc(i,ref s1, buf, bufIndex, ref s2);
			hc((byte)(i + 2),ref s1, buf, bufIndex, ref s2);
		}
		private static void hc(byte i, ref uint s1,  byte[] buf,Int32 bufIndex, ref uint s2) {
			hd(i,ref s1, buf, bufIndex, ref s2);
			hd((byte)(i + 1),ref s1, buf, bufIndex, ref s2);
		}
		private static void hd(byte i, ref uint s1, byte[] buf, Int32 bufIndex, ref uint s2) {
			s1 = s1 + buf[bufIndex + i];
			s2 = s2 + s1;
		}
	}

	[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct ct_data_s
	{

		/// <summary>
		/// Freq shares offset 0 with Code, and Dad shares offset 4 with Len, so writing one field
		/// of a pair overwrites the other; the values the constructor stores in Code and Len also
		/// read back as Freq and Dad.
		/// </summary>
		[System.Runtime.InteropServices.FieldOffsetAttribute(0)]
		public Int32 Freq;

		[System.Runtime.InteropServices.FieldOffsetAttribute(4)]
		public Int32 Dad;

		[System.Runtime.InteropServices.FieldOffsetAttribute(0)]
		public Int32 Code;

		[System.Runtime.InteropServices.FieldOffsetAttribute(4)]
		public Int32 Len;
		public ct_data_s(Int32 Value1, Int32 Value2) {
			this.Code = Value1;
			this.Len = Value2;
		}
	}

	[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TZStreamRec
	{

		/// <summary>
		/// next_in is paired with next_in_index and avail_in, and next_out is paired with
		/// next_out_index and avail_out, giving a position inside each array in place of a moving
		/// pointer.
		/// </summary>
		public byte[] next_in;

		public uint next_in_index;

		public Int32 avail_in;

		public Int32 total_in;

		public byte[] next_out;

		public uint next_out_index;

		public Int32 avail_out;

		public Int32 total_out;

		public string msg;

		public System.Object @internal;

		public TAlloc zalloc;
		public TFree zfree;

		public byte[] AppData;

		public Int32 data_type;

		public uint adler;

		public Int32 reserved;

		public bool deflate64;

	}
}
