/*
 * Supplies the naming data for a charset based on SBChSConvBase.TPlASCII: four aliases, a category
 * and a description. Its nested MetaClass keeps one instance, reports TPlCP1253 as its actual type
 * and creates objects through @new overloads that mirror the constructors. Registration through
 * RegisterCharset happens in the outer static constructor, not when MetaClass alone is used.
 */
using System;
using System.Runtime.InteropServices;
namespace csCP1253
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlCP1253 : SBChSConvBase.TPlASCII
{
    protected internal override String GetAliases()
    {
        String result = "windows-1253,x-cp1253,cp1253,1253";
        return result;
    }

    public override String GetCategory()
    {
        String result = "South European";
        return result;
    }

    public override String GetDescription()
    {
        String result = "Greek (Windows-1253)";
        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
    {
        internal new static readonly MetaClass fInstance;
        public MetaClass()
        {
        }

        /// <summary>
        /// Hides the inherited Instance with new; the inherited one returns the base singleton, not
        /// this one.
        /// </summary>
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
                return typeof(TPlCP1253);
            }

        }

        static MetaClass()
        {
            fInstance = new MetaClass();
        }

        public override Object @new()
        {
            return new TPlCP1253();
        }

        public override Object @new(int Shift)
        {
            return new TPlCP1253(Shift);
        }

        public override Object @new(bool NoInit)
        {
            return new TPlCP1253(NoInit);
        }

    };

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlCP1253()
    {
    }

    public TPlCP1253(int Shift) : base (Shift)
    {
    }

    public TPlCP1253(bool NoInit) : base (NoInit)
    {
    }

    static TPlCP1253()
    {
        // Reading MetaClass.Instance forces MetaClass's static constructor to run first, so the
        // registered value is never null.
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }

}

}
