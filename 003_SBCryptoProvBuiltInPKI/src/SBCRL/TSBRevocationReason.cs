namespace SBCRL
{
	public enum TSBRevocationReason
	{
		crRemoveFromCRL
	}
}
