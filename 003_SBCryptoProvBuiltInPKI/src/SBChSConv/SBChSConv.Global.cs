using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SBChSConv {
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class __Global
{
	private static readonly TPlAnsiStringStreamPool AnsiStringStreamPool = new TPlAnsiStringStreamPool();

	private static readonly TPlWideStringStreamPool WideStringStreamPool = new TPlWideStringStreamPool();

	public static TPlAnsiStringStreamPool GetAnsiStringStreamPool()
	{
		return AnsiStringStreamPool;
	}

	public static TPlWideStringStreamPool GetWideStringStreamPool()
	{
		return WideStringStreamPool;
	}

	/// <summary>
	/// Reverses the byte order of a 32-bit value.
	/// </summary>
	public static uint SwapLong(uint Value)
	{
		return (Value >> 24) | ((Value >> 8) & 0xFF00) | ((Value << 8) & 0xFF0000) | (Value << 24);
	}

	/// <summary>
	/// Creates the registered charset one of whose aliases is Name (case ignored).
	/// </summary>
	public static SBChSConvBase.IPlCharset CreateCharset(string Name)
	{
		SBChSConvCharsets.__Global.Initialize();
		SBUtils.ArrayList list = SBChSConvBase.__Global.CharsetsList;
		for (int i = 0; i < list.Count; i++) {
			SBChSConvBase.TPlCharset.MetaClass cls = list[i] as SBChSConvBase.TPlCharset.MetaClass;
			SBChSConvBase.TPlCharset test = cls.@new(true) as SBChSConvBase.TPlCharset;
			foreach (string alias in test.GetAliases().Split(',')) {
				if (string.Equals(alias.Trim(), Name, StringComparison.OrdinalIgnoreCase))
					return SBChSConvBase.__Global.CreateCharset(cls);
			}
		}
		throw new Exception(string.Format("Charset \"{0}\" is not supported", Name));
	}

	/// <summary>
	/// The name of the platform's default text encoding.
	/// </summary>
	public static string GetSystemDefaultCharsetName()
	{
		return Encoding.Default.WebName;
	}
}
}

namespace SBChSConv {
public partial class TPlConverter
{
	/// <summary>
	/// A converter between the charsets registered under the two names.
	/// </summary>
	public TPlConverter(string SrcCharsetName, string DstCharsetName) : this(SBChSConv.__Global.CreateCharset(SrcCharsetName), SBChSConv.__Global.CreateCharset(DstCharsetName))
	{
	}
}
}
