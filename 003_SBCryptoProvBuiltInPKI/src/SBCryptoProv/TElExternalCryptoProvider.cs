/*
 * Abstract provider class placed under TElBlackboxCryptoProvider that adds only its own metaclass
 * singleton. GetMetaClass returns that singleton, so the manager's type-based default selection
 * can tell external providers apart from other blackbox providers by reference.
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
    public abstract class TElExternalCryptoProvider : TElBlackboxCryptoProvider
    {
    public override TElCustomCryptoProvider.MetaClass GetMetaClass()
{
return TElExternalCryptoProvider.MetaClass.Instance;
}
protected internal TElExternalCryptoProvider() : base()
{

}
protected internal TElExternalCryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options)
{

}
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
new public class MetaClass : TElBlackboxCryptoProvider.MetaClass
{
internal static readonly MetaClass fInstance = new MetaClass();
public static new MetaClass Instance {  get { return fInstance; } }
public override Type ActualType {  get { return typeof(TElExternalCryptoProvider); } }
/// <summary>
/// Both factory methods always throw because the class is abstract; a concrete subclass's metaclass
/// must override them before SetDefaultCryptoProviderType can create an instance.
/// </summary>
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
