/*
 * Adds a charset over SBChSConvBase.TPlASCII that overrides just its alias list, category and
 * description. A nested MetaClass creates a single instance of itself, answers ActualType with
 * TPlCP1254 and builds objects through @new overloads. The class's static constructor registers
 * that singleton via RegisterCharset when TPlCP1254 is first initialised.
 */
using System;
using System.Runtime.InteropServices;
namespace csCP1254
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlCP1254 : SBChSConvBase.TPlASCII
{
    protected internal override String GetAliases()
    {
        // Four names joined by commas without spaces.
        String result = "windows-1254,x-cp1254,cp1254,1254";
        return result;
    }

    public override String GetCategory()
    {
        String result = "South European";
        return result;
    }

    public override String GetDescription()
    {
        String result = "Turkish (Windows-1254)";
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
                return typeof(TPlCP1254);
            }

        }

        static MetaClass()
        {
            fInstance = new MetaClass();
        }

        /// <summary>
        /// Calls the parameterless constructor, which runs the base parameterless constructor
        /// implicitly.
        /// </summary>
        public override Object @new()
        {
            return new TPlCP1254();
        }

        public override Object @new(int Shift)
        {
            return new TPlCP1254(Shift);
        }

        public override Object @new(bool NoInit)
        {
            return new TPlCP1254(NoInit);
        }

    };

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlCP1254()
    {
    }

    public TPlCP1254(int Shift) : base (Shift)
    {
    }

    public TPlCP1254(bool NoInit) : base (NoInit)
    {
    }

    static TPlCP1254()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }

}

}
