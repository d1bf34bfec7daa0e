using SBUtils;

namespace SBHashFunction
{
	/// <summary>
	/// Error of a TElHashFunction.
	/// </summary>
	public class EElHashFunctionError : ESecureBlackboxError
	{
		public EElHashFunctionError(string Message) : base(Message)
		{
		}
	}

	/// <summary>
	/// The hash or MAC algorithm asked of a TElHashFunction is not supported.
	/// </summary>
	public class EElHashFunctionUnsupportedError : EElHashFunctionError
	{
		public EElHashFunctionUnsupportedError(string Message) : base(Message)
		{
		}
	}
}
