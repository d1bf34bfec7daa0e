/*
 * Derives the ISO-8859-8-i charset from TPlISO_8859_8, replacing its three aliases, category and
 * description while inheriting the rest. A nested MetaClass extends the parent's MetaClass and
 * builds this type through @new overloads that mirror the constructors. The static constructor
 * registers its own MetaClass instance, separate from the parent's, via RegisterCharset.
 */
using System;

namespace csISO_8859_8i
{
  /// <summary>
  /// Основной (глобальный) модуль ISO_ISO_8859_8i.
  /// </summary>
  public class TPlISO_8859_8i : csISO_8859_8.TPlISO_8859_8
  {
    /// <exclude />
    public new class MetaClass : csISO_8859_8.TPlISO_8859_8.MetaClass
    {
      /// <summary>
      /// Distinct from the parent's fInstance; this is the object GetMetaClass returns here.
      /// </summary>
      static internal readonly MetaClass fInstance = new TPlISO_8859_8i.MetaClass();
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_8i.TPlISO_8859_8i"/>.
      /// </summary>
      public MetaClass()
        : base()
      {
      }
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_8i.TPlISO_8859_8i"/>.
      /// </summary>
      new static public MetaClass Instance { get { return fInstance; } }



      /// <exclude />
      public override System.Type ActualType { get { return typeof(TPlISO_8859_8i); } }

      /// <exclude />
      public override object @new()
      {
        // Overrides the parent factory so @new creates TPlISO_8859_8i, not TPlISO_8859_8.
        object Result;
        Result = new TPlISO_8859_8i();
        return Result;
      }

      /// <exclude />
      public override object @new(int Shift)
      {
        object Result;
        Result = new TPlISO_8859_8i(Shift);
        return Result;
      }

      /// <exclude />
      public override object @new(bool NoInit)
      {
        object Result;
        Result = new TPlISO_8859_8i(NoInit);
        return Result;
      }
    }

    static TPlISO_8859_8i()
    {
      // Building an instance also runs TPlISO_8859_8's static constructor, so both charsets end up
      // passed to RegisterCharset.
      SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_8i.MetaClass.fInstance);
    }

    protected internal override string GetAliases()
    {
      string Result;
      Result = "iso-8859-8-i,logical,38598";
      return Result;
    }

    public override string GetCategory()
    {
      string Result;
      Result = "Hebrew";
      return Result;
    }

    public override string GetDescription()
    {
      string Result;
      Result = "Hebrew-Logical (ISO-8859-8-i)";
      return Result;
    }

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
      SBChSConvBase.TPlCharset.MetaClass Result;
      // Overrides the parent so instances report this charset's factory rather than
      // TPlISO_8859_8's.
      Result = TPlISO_8859_8i.MetaClass.fInstance;
      return Result;
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_8i.
    /// </summary>
    public TPlISO_8859_8i()
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_8i.
    /// </summary>
    public TPlISO_8859_8i(int Shift)
      : base(Shift)
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_8i.
    /// </summary>
    public TPlISO_8859_8i(bool NoInit)
      : base(NoInit)
    {
    }
  }/* class TPlISO_8859_8i */
}
