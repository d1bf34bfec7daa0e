namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Error class
	/// </summary>
	public class EElBuiltInCryptoProviderError : SBCryptoProv.EElCryptoProviderError
	{
		/// <summary>
		/// Creates a new error instance with the specified message.
		/// </summary>
		/// <param name="Message">Error message.</param>
		public EElBuiltInCryptoProviderError(string Message) : base(Message)
		{
		}

		/// <summary>
		/// Creates a new error instance with the specified message and code.
		/// </summary>
		/// <param name="Message">Error message.</param>
		/// <param name="Code">Error code.</param>
		/// <param name="Fake">Technical parameter.</param>
		public EElBuiltInCryptoProviderError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
		/// <summary>
		///  Creates a new error instance with additional settings.
		/// </summary>
		/// <param name="Message"> Error message.</param>
		/// <param name="Code"> Error code.</param>
		/// <param name="InsertCodeToErrorMessage"> add the error code to the final error message.</param>
		/// <param name="Fake"> technical value.</param>
		public EElBuiltInCryptoProviderError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
}
