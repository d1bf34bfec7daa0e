namespace SBBzip2
{
	/// <summary>
	/// The state of one bzip2 compression or decompression run.
	/// </summary>
	public struct TBzip2Context
	{
		public SBBzip2Types.bz_stream strm;
	}

	public class EElBzip2Error : SBUtils.ESecureBlackboxError
	{
		public EElBzip2Error(string Message) : base(Message)
		{
		}
	}
}
