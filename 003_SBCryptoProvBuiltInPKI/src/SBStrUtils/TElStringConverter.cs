using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SBStrUtils
{
	/// <summary>
	/// Converts between strings and their UTF-8 and UTF-16LE ("wide") byte forms. The unit-level
	/// functions StrToUTF8, UTF8ToStr, StrToWideStr and WideStrToStr go through the converter set
	/// with SetGlobalConverter; this base class is the one used until then.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElStringConverter : SBUtils.TSBDisposableBase
	{
		protected string FDefCharset;

		public TElStringConverter() : base()
		{
			FDefCharset = String.Empty;
		}

		protected internal virtual void SetDefCharset(string Value)
		{
			FDefCharset = Value;
		}

		public virtual byte[] StrToUtf8(string Source)
		{
			return Encoding.UTF8.GetBytes(Source ?? String.Empty);
		}

		public virtual string Utf8ToStr(byte[] Source)
		{
			return Source == null ? String.Empty : Encoding.UTF8.GetString(Source, 0, Source.Length);
		}

		public virtual byte[] StrToWideStr(string Source)
		{
			return Encoding.Unicode.GetBytes(Source ?? String.Empty);
		}

		public virtual string WideStrToStr(byte[] Source)
		{
			return Source == null ? String.Empty : Encoding.Unicode.GetString(Source, 0, Source.Length);
		}
	}
}
