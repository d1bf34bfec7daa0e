/*
 * Declares an exception type derived from ESecureBlackboxError with no added members; its
 * constructors differ only in which arguments they take and pass straight through to the matching
 * base constructor.
 */
using System.Runtime.InteropServices;
using SBCryptoProv;
using SBConstants;
using SBUtils;
using SBX509;
using SBPublicKeyCrypto;
using SBCRL;

#pragma warning disable 0219, 1591

namespace SBCertValidator
{	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto )]
	public class EElValidationFailedInternalError : ESecureBlackboxError 
	{
		public EElValidationFailedInternalError (string Message) : base(Message)
		{
		}
		
		public EElValidationFailedInternalError (string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		/// <summary>
		/// InsertCodeToErrorMessage goes unchanged to the base constructor of the same shape, and
		/// Fake is 0 when the caller leaves it out.
		/// </summary>
		public EElValidationFailedInternalError (string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}

	}

}
