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
    }
}
