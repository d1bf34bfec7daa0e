/*
 * Defines the exception type for PKCS#12 errors. It adds no members of its own, and each
 * constructor passes its arguments unchanged to the matching base error constructor.
 */
using SBStrUtils;
using SBPKCS7Utils;
using SBX509Ext;
using SBCustomCertStorage;
using SBUtils;
using SBCryptoProv;
using SBRandom;
using SBPKCS7;
using SBX509;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBRSA;
using SBDSA;
using SBPublicKeyCrypto;
using System.Runtime.InteropServices;

namespace SBPKCS12
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElPKCS12Error : SBUtils.ESecureBlackboxError
	{
        public EElPKCS12Error(string Message) : base(Message) 
  		{
		}
		
        public EElPKCS12Error(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) 
  		{
		}
		
        /// <summary>
        /// InsertCodeToErrorMessage is only forwarded. The base class decides how, or whether, Code
        /// appears in the text.
        /// </summary>
        public EElPKCS12Error(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0)
			: base(Message, Code, InsertCodeToErrorMessage, Fake) 
  		{
		}
	}
}
