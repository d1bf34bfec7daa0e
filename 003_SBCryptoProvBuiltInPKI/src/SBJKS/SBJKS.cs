/*
 * Support code for the JKS key store: error code constants, the key protector OID, date helpers,
 * big-endian integer packing, and conversion of strings into two-byte-per-character buffers. All
 * the helpers are static and keep no state; StringToUniBe builds on StringToWide.
 */
using System;
using System.Collections.Concurrent;
using SBJKS;
using SBUtils;
using static SBUtils.__Global;
namespace SBJKS
{
	public class __Global
	{
		/// <summary>
		/// JKS error codes, numbered 1 to 9.
		/// </summary>
		public const int E_JKS_FORMAT_ERROR = 1;
		public const int E_JKS_READ_ERROR = 2;
		public const int E_JKS_WRITE_ERROR = 3;
		public const int E_JKS_VERSION_ERROR = 4;
		public const int E_JKS_KEY_FORMAT_ERROR = 5;
		public const int E_JKS_UNKNOWN_CERT = 6;
		public const int E_JKS_CHECKSUM = 7;
		public const int E_JKS_SIGNATURE = 8;
		public const int E_JKS_NO_SPACE = 9;
		/// <summary>The OID of the JKS key protector (1.3.6.1.4.1.42.2.17.1.1) naming the encryption of a stored key.</summary>
		public static readonly byte[] SB_OID_JKS_KEY_PROTECTOR = new byte[] {0x2B, 0x06, 0x01, 0x04, 0x01, 0x2A, 0x02, 0x11, 0x01, 0x01};
		
		internal static DateTime IncDay(DateTime ADate, int Delta)
		{
			DateTime result = default(DateTime);
			result = ADate.AddDays(Delta);
			return result;
		}
		
		internal static DateTime IncMilliSecond(DateTime ATime, int Delta)
		{
			DateTime result = default(DateTime);
			result = ATime.AddMilliseconds(Delta);
			return result;
		}
		
		/// <summary>
		/// Gives the absolute whole-day distance, with partial days truncated: 36 hours apart gives
		/// 1.
		/// </summary>
		internal static int DaysBetween(DateTime ADate1, DateTime ADate2)
		{
			int result = 0;
			TimeSpan Temp = ADate1 - ADate2;
			result = Temp.Days;
			if (result < 0)
			{
				result = -result;
			}
			return result;
		}
		
		/// <summary>
		/// Returns only the millisecond component of the time, 0 to 999.
		/// </summary>
		internal static int MilliSecondOfTheDay(DateTime ADate)
		{
			int result = 0;
			result = ADate.Millisecond;
			return result;
		}
		/// <summary>
		/// Writes the low Len bytes of Data into Buffer[0..Len-1], most significant first. For
		/// example, 0x01020304 with Len 2 gives 03 04, and Len 6 gives 00 00 01 02 03 04.
		/// </summary>
		internal static void Int2BEData(uint Data, ref byte[] Buffer, int Len)
		{
			int i = Len;
			if (i >= 1)
			{
				do
				{
					Buffer[i - 1] = (byte) (Data & (uint) 255);
					Data = Data >> 8;
					i--;
				}
				while (i != (1 - 1));
			}
		}
		
		/// <summary>
		/// Reads Buffer[0..Len-1] as a big-endian number, the reverse of Int2BEData: 00 00 01 02
		/// gives 0x0102.
		/// </summary>
		internal static uint BEData2Int(byte[] Buffer, int Len)
		{
			uint Result = 0;
			for (int i = 0; i < Len; i++)
				Result = (Result << 8) | Buffer[i];
			return Result;
		}
		
		/// <summary>
		/// Produces two bytes per input byte. Bytes up to 127 become the byte followed by 0. Higher
		/// bytes become a two-byte UTF-8 style pair, for example 0xE9 becomes C3 A9.
		/// </summary>
		internal static byte[] StringToWide(string St)
		{
			int I = 0;
			byte[] Buf = null;
			byte[] result;
			try
			{
				Buf = BytesOfString(St);
				result = new byte[(Buf == null ? 0 : Buf.Length) * 2];
				I = 1;
				if (I <= (Buf == null ? 0 : Buf.Length))
				{
					do
					{
						if (Buf[I - 1] <= (uint) 127)
						{
							result[(I - 1) * 2] = Buf[I - 1];
							result[(I - 1) * 2 + 1] = 0;
						}
						else
						{
							result[(I - 1) * 2] = (byte) (192 | (31 & Buf[I - 1] >> 6));
							result[(I - 1) * 2 + 1] = (byte) (128 | (63 & Buf[I - 1]));
						}
						I++;
					}
					while (I != ((Buf == null ? 0 : Buf.Length) + 1));
				}
			}
			finally
			{
				ReleaseArray(ref Buf);
			}
			return result;
		}
		
		/// <summary>
		/// Swaps each pair from StringToWide, so ASCII "A" becomes 00 41. An empty or null string
		/// gives EmptyArray.
		/// </summary>
		internal static byte[] StringToUniBe(string St)
		{
			byte[] result = default(byte[]);
			try
			{
				if ((St == null ? 0 : St.Length) > 0)
				{
					result = StringToWide(St);
					int I = 1;
					if (I <= (St == null ? 0 : St.Length))
					{
						do
						{
							byte B = result[(I - 1) * 2];
							result[(I - 1) * 2] = result[(I - 1) * 2 + 1];
							result[(I - 1) * 2 + 1] = B;
							I++;
						}
						while (I != ((St == null ? 0 : St.Length) + 1));
					}
					return result;
				}
				else
				{
					return EmptyArray();
				}
			}
			finally
			{
				result = null;
			}
		}
	}
	
	public class Unit : __Global
	{
	}
}
