/*
 * Exception for a failed charset conversion, whose message names the charset's description and
 * says decoding when Encoding is false, encoding otherwise.
 */
using System;
using System.Text;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SBChSConv {
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class EPlConvError : System.Exception
{
	public EPlConvError(bool Encoding, SBChSConvBase.IPlCharset Charset, string ErrorMessage) : base(string.Format((!Encoding) ? "{0} decoding error: {1}" : "{0} ecoding error: {1}", Charset.GetDescription(), ErrorMessage))
	{
	}
}
}
