/*
 * Defines two object identifiers, one for a certificate and one for a signing certificate, each
 * written as a text string converted to a buffer constant rather than as dotted numbers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace SBDCPKIConstants
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		public static readonly SBConstants.TBufferTypeConst SB_OID_DC_CERTIFICATE = (SBConstants.TBufferTypeConst) "certificate@mivazo.com";

		public static readonly SBConstants.TBufferTypeConst SB_OID_DC_SIGNING_CERTIFICATE = (SBConstants.TBufferTypeConst) "signing-certificate@mivazo.com";
	}
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : SBDCPKIConstants.__Global
	{
	}
}
