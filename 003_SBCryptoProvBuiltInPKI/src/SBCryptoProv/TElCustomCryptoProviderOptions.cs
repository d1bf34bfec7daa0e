/*
 * Holds tunable provider settings; the only one here is the maximum public key size, which Init
 * sets to 8192 at construction.
 */
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBSharedResource;

namespace SBCryptoProv
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElCustomCryptoProviderOptions
    {
    protected int FMaxPublicKeySize;
    protected virtual void Init()
{
FMaxPublicKeySize = 8192;

}
public TElCustomCryptoProviderOptions ()
{
Init();
}
/// <summary>
/// Copies MaxPublicKeySize from Options, which must not be null.
/// </summary>
public virtual void Assign(TElCustomCryptoProviderOptions Options)
{
FMaxPublicKeySize = Options.FMaxPublicKeySize;
}public int MaxPublicKeySize
{
get { return FMaxPublicKeySize; }
set { FMaxPublicKeySize = value; }
}


    } /*class TElCustomCryptoProviderOptions*/
} // namespace SBCryptoProv
