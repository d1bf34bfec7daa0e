namespace SBChSConv
{
	/// <summary>The members of the set TPlConverterLineStates.</summary>
	public enum TPlConverterLineState
	{
		lsStarted,
		lsFinished
	}
}
