/*
 * Each field is static readonly, which fixes only the array reference; the bytes inside can still
 * be written, and any change is seen by every caller comparing against them.
 */
using System.Runtime.InteropServices;

namespace SBPKCS7
{
	/// <summary>The CMS content-type OIDs (DER content bytes) and the zlib compression algorithm OID.</summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class __Global
	{
		/// <summary>
		/// Assigns the SBConstants array itself, so both names refer to one shared object.
		/// </summary>
		public static readonly byte[] SB_OID_PKCS7_DATA = SBConstants.__Global.SB_OID_PKCS7_DATA; // 1.2.840.113549.1.7.1
		/// <summary>
		/// For 7.2 to 7.6 the last content byte equals the final arc, 02 to 06, since each arc
		/// below 128 takes one byte.
		/// </summary>
		public static readonly byte[] SB_OID_PKCS7_SIGNED_DATA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x02}; // 1.2.840.113549.1.7.2
		public static readonly byte[] SB_OID_PKCS7_ENVELOPED_DATA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x03}; // 1.2.840.113549.1.7.3
		public static readonly byte[] SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x04}; // 1.2.840.113549.1.7.4
		public static readonly byte[] SB_OID_PKCS7_DIGESTED_DATA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x05}; // 1.2.840.113549.1.7.5
		public static readonly byte[] SB_OID_PKCS7_ENCRYPTED_DATA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x06}; // 1.2.840.113549.1.7.6
		/// <summary>
		/// These sit under 1.2.840.113549.1.9.16, so they take eleven content bytes instead of
		/// nine.
		/// </summary>
		public static readonly byte[] SB_OID_PKCS7_AUTHENTICATED_DATA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x01, 0x02}; // 1.2.840.113549.1.9.16.1.2
		public static readonly byte[] SB_OID_PKCS7_COMPRESSED_DATA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x01, 0x09}; // 1.2.840.113549.1.9.16.1.9
		public static readonly byte[] SB_OID_PKCS7_TIMESTAMPED_DATA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x01, 0x1F}; // 1.2.840.113549.1.9.16.1.31
		/// <summary>
		/// Names an algorithm rather than a content type, ending in 3.8 instead of 1.x.
		/// </summary>
		public static readonly byte[] SB_OID_PKCS7_COMPRESSION_ZLIB = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x03, 0x08}; // 1.2.840.113549.1.9.16.3.8
	}
}
