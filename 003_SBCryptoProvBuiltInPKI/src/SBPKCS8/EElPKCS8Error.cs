/*
 * Exception type for PKCS#8 errors, passing its message, code and flags unchanged to the matching
 * ESecureBlackboxError base constructors.
 */
using SBUtils;

namespace SBPKCS8
{
	public class EElPKCS8Error : ESecureBlackboxError
	{
		public EElPKCS8Error(string Message) : base(Message)
		{
		}
		public EElPKCS8Error(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
		public EElPKCS8Error(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
}
