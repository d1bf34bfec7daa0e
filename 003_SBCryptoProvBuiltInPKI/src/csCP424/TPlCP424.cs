/*
 * Supplies the naming data for a table-based charset of SBChSConvBase: seven aliases, a category
 * and a description. Conversion behaviour is left to TPlTableCharset. A nested MetaClass singleton
 * reports TPlCP424 as ActualType and builds instances through three @new overloads. The class's
 * static constructor passes that singleton to RegisterCharset, so registration waits until the
 * TPlCP424 type is first initialised.
 */
using System;
using SBChSConvBase;
using System.Runtime.InteropServices;
namespace csCP424
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlCP424 : SBChSConvBase.TPlTableCharset
{
    protected internal override String GetAliases()
    {
        // Seven names separated by commas, with no spaces.
        String result = "x-ebcdic-hebrew,ibm-424,cp424,ibm424,424,ebcdic-cp-he,csIBM424";
        return result;
    }

    public override String GetCategory()
    {
        String result = "Hebrew";
        return result;
    }

    public override String GetDescription()
    {
        String result = "IBM EBCDIC Israel (Hebrew)";
        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
    {
        /// <summary>
        /// Hides the base field with new; it is set once, in the static constructor below.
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
                return typeof(TPlCP424);
            }

        }

        static MetaClass()
        {
            fInstance = new MetaClass();
        }

        public override Object @new()
        {
            return new TPlCP424();
        }

        public override Object @new(int Shift)
        {
            return new TPlCP424(Shift);
        }

        public override Object @new(bool NoInit)
        {
            return new TPlCP424(NoInit);
        }

    };

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlCP424()
    {
    }

    public TPlCP424(int Shift) : base (Shift)
    {
    }

    public TPlCP424(bool NoInit) : base (NoInit)
    {
    }

    static TPlCP424()
    {
        // Reading Instance triggers MetaClass's static constructor first, so a non-null singleton
        // is registered.
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }

}

}
