/*
 * Declares a table-based charset class that overrides none of the naming methods, so its aliases,
 * category and description come from SBChSConvBase.TPlTableCharset. It carries a nested MetaClass
 * singleton whose @new overloads build TPlHKSCSData objects. It has no static constructor, so
 * nothing here calls RegisterCharset for it.
 */
using System;
using System.Runtime.InteropServices;
namespace csHKSCS
{

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlHKSCSData : SBChSConvBase.TPlTableCharset
{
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
                return typeof(TPlHKSCSData);
            }

        }

        static MetaClass()
        {
            fInstance = new MetaClass();
        }

        public override Object @new()
        {
            return new TPlHKSCSData();
        }

        public override Object @new(int Shift)
        {
            return new TPlHKSCSData(Shift);
        }

        public override Object @new(bool NoInit)
        {
            return new TPlHKSCSData(NoInit);
        }

    };

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlHKSCSData()
    {
    }

    public TPlHKSCSData(int Shift) : base (Shift)
    {
    }

    /// <summary>
    /// NoInit is handed to the base unchanged; this class adds no setup of its own.
    /// </summary>
    public TPlHKSCSData(bool NoInit) : base (NoInit)
    {
    }

}

}
