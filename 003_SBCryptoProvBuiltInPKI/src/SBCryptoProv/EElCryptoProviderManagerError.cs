using SBUtils;

namespace SBCryptoProv
{
    /// <summary>
    /// Error raised by a provider manager, for example when no registered provider supports an
    /// operation.
    /// </summary>
    public class EElCryptoProviderManagerError : ESecureBlackboxError
    {
        public EElCryptoProviderManagerError(string Message) : base(Message)
        {
        }

        public EElCryptoProviderManagerError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
        {
        }

        public EElCryptoProviderManagerError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
        {
        }
    }
}
