/*
 * Abstract base for a cryptographic operation context bound to the provider held in FProvider.
 * Every public property forwards to a protected abstract accessor. Subclasses therefore hold the
 * real state and decide which key size, block size, mode or padding values they accept.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBUtils;
using SBStrUtils;

namespace SBCryptoProv
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public abstract class TElCustomCryptoContext : TSBDisposableBase
    {
    /// <summary>
    /// Subclass code assigns this field; this class never sets it and exposes it read-only through
    /// CryptoProvider.
    /// </summary>
    protected internal TElCustomCryptoProvider FProvider;
    protected internal abstract int GetAlgorithm();
    protected internal abstract int GetAlgorithmClass();
    protected internal abstract int GetKeySize();
    protected internal abstract void SetKeySize(int Value);
    protected internal abstract int GetBlockSize();
    protected internal abstract void SetBlockSize(int Value);
    protected internal abstract int GetDigestSize();
    protected internal abstract void SetDigestSize(int Value);
    protected internal abstract int GetMode();
    protected internal abstract void SetMode(int Value);
    protected internal abstract int GetPadding();
    protected internal abstract void SetPadding(int Value);
    /// <summary>
    /// Properties are keyed by raw byte identifiers, and Default is the value passed for an
    /// implementation to fall back on.
    /// </summary>
    public abstract System.Byte[] GetContextProp(byte[] PropID,byte[] Default = null);
    public abstract void SetContextProp(byte[] PropID,byte[] Value);
    public abstract TElCustomCryptoContext Clone(TElCPParameters Params = null);
    public abstract long EstimateOutputSize(long InSize);

    public int Algorithm
{
get
{
return GetAlgorithm();
}
}
    public TElCustomCryptoProvider CryptoProvider
{
get
{
return FProvider;
}
}
    public int KeySize
{
get
{
return GetKeySize();
}
set
{
SetKeySize(value);
}
}
    public int BlockSize
{
get
{
return GetBlockSize();
}
set
{
SetBlockSize(value);
}
}
    public int DigestSize
{
get
{
return GetDigestSize();
}
set
{
SetDigestSize(value);
}
}
    public int Mode
{
get
{
return GetMode();
}
set
{
SetMode(value);
}
}
    public int Padding
{
get
{
return GetPadding();
}
set
{
SetPadding(value);
}
}
    public int AlgorithmClass
{
get
{
return GetAlgorithmClass();
}
}
    
    } /*class TElCustomCryptoContext*/
} // namespace SBCryptoProv
