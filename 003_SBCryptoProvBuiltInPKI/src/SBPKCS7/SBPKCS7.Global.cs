/*
 * Each method hands its arguments unchanged to the same-named method of SBAlgorithmIdentifier,
 * SBCMSUtils or SBPKCS7Utils and returns that result, so results and error codes are the target's.
 */
using SBASN1Tree;
using SBPKCS7Utils;

namespace SBPKCS7
{
	/// <summary>The PKCS#7 unit's own names for the helpers of SBAlgorithmIdentifier, SBCMSUtils and SBPKCS7Utils.</summary>
	public partial class __Global
	{
		public static int ProcessAlgorithmIdentifier(TElASN1CustomTag Tag, ref byte[] AlgorithmOID, ref byte[] AlgorithmParams, bool ImplicitTagging = false)
		{
			return SBAlgorithmIdentifier.__Global.ProcessAlgorithmIdentifier(Tag, ref AlgorithmOID, ref AlgorithmParams, ImplicitTagging);
		}

		/// <summary>
		/// This wrapper's own defaults are passed on explicitly, whatever defaults the target
		/// declares.
		/// </summary>
		public static void SaveAlgorithmIdentifier(TElASN1ConstrainedTag Tag, byte[] AlgorithmOID, byte[] AlgorithmParams, byte ImplicitTag = 0, bool WriteNullIfParamsAreEmpty = true)
		{
			SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(Tag, AlgorithmOID, AlgorithmParams, ImplicitTag, WriteNullIfParamsAreEmpty);
		}

		public static bool ProcessContentInfo(TElASN1ConstrainedTag Tag, ref byte[] Buffer, ref int Size, ref byte[] ContentType)
		{
			return SBCMSUtils.__Global.ProcessContentInfo(Tag, ref Buffer, ref Size, ref ContentType);
		}

		/// <summary>
		/// Returns 0 or SB_PKCS7_ERROR_INVALID_ATTRIBUTES; attributes read before a malformed one
		/// stay appended to Attributes.
		/// </summary>
		public static int ProcessAttributes(TElASN1CustomTag Tag, TElPKCS7Attributes Attributes)
		{
			return SBPKCS7Utils.__Global.ProcessAttributes(Tag, Attributes);
		}
	}
}
