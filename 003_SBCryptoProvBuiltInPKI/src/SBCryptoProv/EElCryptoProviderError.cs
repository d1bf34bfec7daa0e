/*
 * Exception type raised by the crypto provider classes, for example when an export buffer is too
 * small; each constructor passes its arguments straight to the ESecureBlackboxError base.
 */
using System.Runtime.InteropServices;
using SBUtils;

namespace SBCryptoProv
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class EElCryptoProviderError : ESecureBlackboxError
    {
    public EElCryptoProviderError(string Message) : base(Message)
{
}    public EElCryptoProviderError(string Message, int Code, int Fake = 0) : base(Message,Code,Fake)
{
}
public EElCryptoProviderError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message,Code,InsertCodeToErrorMessage,Fake)
{
}

    }
} // namespace SBCryptoProv
