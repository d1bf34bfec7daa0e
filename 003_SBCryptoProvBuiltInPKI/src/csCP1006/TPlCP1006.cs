/*
 * Defines a charset built on SBChSConvBase.TPlASCII that overrides only its naming data: aliases,
 * category and description. A nested MetaClass keeps one shared instance, created in its static
 * constructor, and its @new overloads forward to the matching TPlCP1006 constructor. The class's
 * own static constructor registers that MetaClass, which first forces MetaClass's static
 * constructor to run, so a fully built singleton is registered.
 */
using System;
using System.Runtime.InteropServices;
namespace csCP1006
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlCP1006 : SBChSConvBase.TPlASCII
{
    protected internal override String GetAliases()
    {
        // Five comma-separated names with no spaces between them.
        String result = "x-ibm-1006,cp1006,ibm-1006,ibm1006,1006";
        return result;
    }

    public override String GetCategory()
    {
        String result = "South-West Asian";
        return result;
    }

    public override String GetDescription()
    {
        String result = "IBM AIX Pakistan (Urdu)";
        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
    {
        internal new static readonly MetaClass fInstance;
        public MetaClass()
        {
        }

        new public static MetaClass Instance
        {
            get
            {
                return fInstance;
            }

        }

        public override Type ActualType
        {
            get
            {
                return typeof(TPlCP1006);
            }

        }

        static MetaClass()
        {
            fInstance = new MetaClass();
        }

        public override Object @new()
        {
            return new TPlCP1006();
        }

        public override Object @new(int Shift)
        {
            return new TPlCP1006(Shift);
        }

        public override Object @new(bool NoInit)
        {
            return new TPlCP1006(NoInit);
        }

    };

    /// <summary>
    /// Virtual override, so code holding a TPlCharset reference gets this subclass's MetaClass
    /// instead of the hidden base one.
    /// </summary>
    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlCP1006()
    {
    }

    public TPlCP1006(int Shift) : base (Shift)
    {
    }

    public TPlCP1006(bool NoInit) : base (NoInit)
    {
    }

    static TPlCP1006()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }

}

}
