/*
 * Both methods hand the tag and signer unchanged to SBPKCS7Utils' same-named methods, returning
 * its result.
 */
using SBASN1Tree;

namespace SBPKCS7
{
	public partial class __Global
	{
		public static int ProcessSignerInfo(TElASN1CustomTag Tag, TElPKCS7Signer Signer)
		{
			return SBPKCS7Utils.__Global.ProcessSignerInfo(Tag, Signer);
		}

		public static void SaveSignerInfo(TElASN1ConstrainedTag Tag, TElPKCS7Signer Signer)
		{
			SBPKCS7Utils.__Global.SaveSignerInfo(Tag, Signer);
		}
	}
}
