/*
 * Abstract provider layer between TElCustomCryptoProvider and concrete providers that adds nothing
 * except its own metaclass singleton. GetMetaClass returns that singleton, and the provider
 * manager compares it by reference when it picks a default provider by type.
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
    public abstract class TElBlackboxCryptoProvider : TElCustomCryptoProvider
    {
    public override TElCustomCryptoProvider.MetaClass GetMetaClass()
{
return TElBlackboxCryptoProvider.MetaClass.Instance;
}
protected internal TElBlackboxCryptoProvider() : base()
{

}
protected internal TElBlackboxCryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options)
{

}
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
new public class MetaClass : TElCustomCryptoProvider.MetaClass
{
internal static readonly MetaClass fInstance = new MetaClass();
public static new MetaClass Instance {  get { return fInstance; } }
public override Type ActualType {  get { return typeof(TElBlackboxCryptoProvider); } }
public override object @new ()
{
throw new Exception("abstract method");
}
public override object @new (TElCustomCryptoProviderOptions Options)
{
throw new Exception("abstract method");
}
public MetaClass ()
{
}static MetaClass ()
{
}}

    }
} // namespace SBCryptoProv
