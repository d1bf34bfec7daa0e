/*
 * Declares a table-based charset whose only overrides are its aliases, category and description;
 * all other behaviour comes from SBChSConvBase.TPlTableCharset. Its nested MetaClass is a
 * singleton that reports TPlCP1131 as ActualType and creates instances through three @new
 * overloads. Registration with RegisterCharset happens in the outer static constructor, which the
 * runtime runs once per application domain.
 */
using System;
using System.Runtime.InteropServices;
namespace csCP1131
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlCP1131 : SBChSConvBase.TPlTableCharset
{
    protected internal override String GetAliases()
    {
        // Four comma-separated names, no spaces.
        String result = "ibm-1131,cp1131,ibm1131,1131";
        return result;
    }

    public override String GetCategory()
    {
        String result = "Cyrillic";
        return result;
    }

    public override String GetDescription()
    {
        String result = "Belarusian (IBM)";
        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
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
                return typeof(TPlCP1131);
            }

        }

        static MetaClass()
        {
            fInstance = new MetaClass();
        }

        public override Object @new()
        {
            return new TPlCP1131();
        }

        /// <summary>
        /// Passes Shift unchanged to the matching constructor, which hands it on to the base class.
        /// </summary>
        public override Object @new(int Shift)
        {
            return new TPlCP1131(Shift);
        }

        public override Object @new(bool NoInit)
        {
            return new TPlCP1131(NoInit);
        }

    };

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlCP1131()
    {
    }

    public TPlCP1131(int Shift) : base (Shift)
    {
    }

    /// <summary>
    /// NoInit is forwarded to the base unchanged; this class adds no initialisation of its own.
    /// </summary>
    public TPlCP1131(bool NoInit) : base (NoInit)
    {
    }

    static TPlCP1131()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }

}

}
