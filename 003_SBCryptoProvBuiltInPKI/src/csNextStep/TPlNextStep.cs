/*
 * Adds a charset built on SBChSConvBase.TPlASCII that overrides only its aliases, category and
 * description. A nested MetaClass keeps a single instance, created in its static constructor,
 * reports TPlNextStep as ActualType and builds objects through @new overloads. The outer static
 * constructor registers that singleton with RegisterCharset when TPlNextStep is first initialised.
 */
using System;
using System.Runtime.InteropServices;
namespace csNextStep
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlNextStep : SBChSConvBase.TPlASCII
{
    protected internal override String GetAliases()
    {
        // Three comma-separated names with no spaces.
        String result = "nextstep,x-nextstep,next";
        return result;
    }

    public override String GetCategory()
    {
        String result = "Western European";
        return result;
    }

    public override String GetDescription()
    {
        String result = "NeXTSTEP";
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
                return typeof(TPlNextStep);
            }

        }

        static MetaClass()
        {
            fInstance = new MetaClass();
        }

        public override Object @new()
        {
            return new TPlNextStep();
        }

        /// <summary>
        /// Passes Shift straight through to the matching constructor and on to the base class.
        /// </summary>
        public override Object @new(int Shift)
        {
            return new TPlNextStep(Shift);
        }

        public override Object @new(bool NoInit)
        {
            return new TPlNextStep(NoInit);
        }

    };

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlNextStep()
    {
    }

    public TPlNextStep(int Shift) : base (Shift)
    {
    }

    public TPlNextStep(bool NoInit) : base (NoInit)
    {
    }

    static TPlNextStep()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }

}

}
