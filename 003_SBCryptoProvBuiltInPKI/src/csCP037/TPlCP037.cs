/*
 * Supplies the naming data for one table-based charset of the SBChSConvBase converter: an alias
 * list, a category and a description. A nested MetaClass singleton builds instances of it. The
 * outer static constructor passes that singleton to RegisterCharset, so registration happens once,
 * when the TPlCP037 type itself is first initialised; touching only the nested MetaClass does not
 * trigger it.
 */
using System;
using System.Runtime.InteropServices;
namespace csCP037
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlCP037 : SBChSConvBase.TPlTableCharset
{
    protected internal override String GetAliases()
    {
        // Thirteen names in one string, separated by commas with no spaces.
        String result = "ibm037,ebcdic-cp-us,ebcdic-cp-ca,ebcdic-cp-wt,ebcdic-cp-nl,cp37,cp037,cpibm37,csIBM037,ccsid-37,ebdic-037,codepage037,037";
        return result;
    }

    public override String GetCategory()
    {
        String result = "United States";
        return result;
    }

    public override String GetDescription()
    {
        String result = "IBM US/Canada (IBM-037)";
        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
    {
        /// <summary>
        /// Declared new, so it hides the base field; the base Instance still returns the base
        /// singleton, and callers reach this one through GetMetaClass or this nested type.
        /// </summary>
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
                return typeof(TPlCP037);
            }

        }

        static MetaClass()
        {
            fInstance = new MetaClass();
        }

        public override Object @new()
        {
            return new TPlCP037();
        }

        public override Object @new(int Shift)
        {
            return new TPlCP037(Shift);
        }

        public override Object @new(bool NoInit)
        {
            return new TPlCP037(NoInit);
        }

    };

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlCP037()
    {
    }

    public TPlCP037(int Shift) : base (Shift)
    {
    }

    public TPlCP037(bool NoInit) : base (NoInit)
    {
    }

    static TPlCP037()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }

}

}
