namespace SBCRL
{
	/// <summary>
	/// Reason flags as TElReasonCodeCRLExtension.Reason holds them: CRLReason code n is the flag
	/// 1 shl n.
	/// </summary>
	public static class TSBRevocationReason
	{
		public const int crRemoveFromCRL = 0x0100;
	}
}
