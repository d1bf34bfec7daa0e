namespace SBChSCJK
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// GB 18030 four-byte codes: the lowest value and the number of values of each byte
		/// (0x81..0xFE, 0x30..0x39, 0x81..0xFE, 0x30..0x39).
		/// </summary>
		public static readonly int[] GB_18030_Bases = new int[] { 129, 48, 129, 48 };

		public static readonly int[] GB_18030_Ranges = new int[] { 126, 10, 126, 10 };

		/// <summary>
		/// Sorted inclusive [start, end] pairs of linear four-byte indexes and, at the same
		/// positions, the BMP code points they map to. Filled by TPlGB_18030Code.LoadResources.
		/// </summary>
		public static ushort[] GB_18030_Raw_Ranges;

		public static ushort[] GB_18030_Uni_Ranges;
	}

	public partial class TPlGB_18030Code
	{
		/// <summary>
		/// Loads the range tables once, from the charset resource under GetResID() (numbered
		/// Base64 chunks "id:1", "id:2", ... as for table charsets): the pair count N (32-bit
		/// little-endian), then 2N raw and 2N Unicode 16-bit little-endian values. CacheOnly
		/// leaves tables that are not loaded yet alone.
		/// </summary>
		protected internal void LoadResources(bool CacheOnly)
		{
			if (CacheOnly || (__Global.GB_18030_Raw_Ranges != null ? __Global.GB_18030_Raw_Ranges.Length : 0) > 0)
				return;
			lock (typeof(__Global))
			{
				if ((__Global.GB_18030_Raw_Ranges != null ? __Global.GB_18030_Raw_Ranges.Length : 0) > 0)
					return;
				string resid = GetResID();
				System.Resources.ResourceManager manager = new System.Resources.ResourceManager(SBChSConvBase.__Global.cBaseResNameSpace, typeof(TPlGB_18030Code).GetTypeInfo().Assembly);
				MemoryStream data = new MemoryStream();
				for (int i = 1; ; i++)
				{
					string s;
					try
					{
						s = manager.GetString(resid + ":" + SBStrUtils.__Global.IntToStr(i));
					}
					catch (Exception)
					{
						break;
					}
					if (string.IsNullOrEmpty(s))
						break;
					byte[] b = SBEncoding.__Global.Base64DecodeArray(s);
					data.Write(b, 0, b.Length);
				}
				if (data.Length < 4)
					throw new Exception("Charset ID: \"" + resid + "\" not defined in resource");
				byte[] buf = data.ToArray();
				int n = buf[0] | (buf[1] << 8) | (buf[2] << 16) | (buf[3] << 24);
				ushort[] raw = new ushort[n * 2];
				ushort[] uni = new ushort[n * 2];
				for (int i = 0; i < n * 2; i++)
				{
					raw[i] = (ushort)(buf[4 + i * 2] | (buf[5 + i * 2] << 8));
					uni[i] = (ushort)(buf[4 + n * 4 + i * 2] | (buf[5 + n * 4 + i * 2] << 8));
				}
				__Global.GB_18030_Uni_Ranges = uni;
				__Global.GB_18030_Raw_Ranges = raw;
			}
		}
	}
}
