using System.IO;

namespace SBZlib
{
	public partial class TElZlibDecompressingStream
	{
		/// <summary>
		/// The content of a CMS compressed-data object, decompressed.
		/// </summary>
		public TElZlibDecompressingStream(SBPKCS7.TElPKCS7CompressedData Source) : this(new MemoryStream(Source.CompressedContent ?? SBUtils.__Global.EmptyArray(), false))
		{
		}
	}
}
