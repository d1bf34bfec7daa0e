/*
 * Declares an exception type derived from ESecureBlackboxError, adding no state or logic; each of
 * its three constructors forwards its message, code and optional arguments unchanged to the base
 * constructor with matching parameters.
 */
using System.Runtime.InteropServices;
using SBConstants;
using SBUtils;
using SBX509;

#pragma warning disable 0219, 1591

namespace SBCRL
{	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto )]
	public class EElCRLError : ESecureBlackboxError 
	{
		public EElCRLError (string Message) : base(Message)
		{
		}
		
		public EElCRLError (string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EElCRLError (string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}

	}

}
