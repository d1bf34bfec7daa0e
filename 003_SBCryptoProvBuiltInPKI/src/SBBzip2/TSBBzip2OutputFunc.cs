namespace SBBzip2
{
	/// <summary>Takes Count bytes of Buffer from StartIndex; returning false stops the output of the call.</summary>
	public delegate bool TSBBzip2OutputFunc(byte[] Buffer, int StartIndex, int Count, object Param);
}
