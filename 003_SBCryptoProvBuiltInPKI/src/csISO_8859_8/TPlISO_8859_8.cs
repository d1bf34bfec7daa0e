/*
 * Declares the ISO-8859-8 charset as a TPlASCII subclass that supplies eight aliases, a category
 * and a description. Its nested MetaClass acts as the factory, with three @new overloads calling
 * the constructors of matching signature. The static constructor registers that single MetaClass
 * instance through RegisterCharset on first use, and TPlISO_8859_8i builds on both classes.
 */
using System;

namespace csISO_8859_8
{
  /// <summary>
  /// Основной (глобальный) модуль ISO_ISO_8859_8.
  /// </summary>
  public class TPlISO_8859_8 : SBChSConvBase.TPlASCII
  {
    /// <exclude />
    public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
    {
      /// <summary>
      /// One factory object per charset, both registered and returned by GetMetaClass.
      /// </summary>
      static internal readonly MetaClass fInstance = new TPlISO_8859_8.MetaClass();
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_8.TPlISO_8859_8"/>.
      /// </summary>
      public MetaClass()
        : base()
      {
      }
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_8.TPlISO_8859_8"/>.
      /// </summary>
      new static public MetaClass Instance { get { return fInstance; } }



      /// <exclude />
      public override System.Type ActualType { get { return typeof(TPlISO_8859_8); } }

      /// <exclude />
      public override object @new()
      {
        // Default overload; the others forward Shift or NoInit unchanged.
        object Result;
        Result = new TPlISO_8859_8();
        return Result;
      }

      /// <exclude />
      public override object @new(int Shift)
      {
        object Result;
        Result = new TPlISO_8859_8(Shift);
        return Result;
      }

      /// <exclude />
      public override object @new(bool NoInit)
      {
        object Result;
        Result = new TPlISO_8859_8(NoInit);
        return Result;
      }
    }

    static TPlISO_8859_8()
    {
      // fInstance is initialized by the nested class before this read, so RegisterCharset gets an
      // object. Creating a TPlISO_8859_8i also runs this constructor, since it runs before any
      // instance of this class or a subclass is made.
      SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_8.MetaClass.fInstance);
    }

    protected internal override string GetAliases()
    {
      string Result;
      Result = "iso-8859-8,csISOLatinHebrew,hebrew,ISO_8859-8,ISO_8859-8:1988,iso-ir-138,visual,28598";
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
      Result = "Hebrew-Visual (ISO-8859-8)";
      return Result;
    }

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
      SBChSConvBase.TPlCharset.MetaClass Result;
      Result = TPlISO_8859_8.MetaClass.fInstance;
      return Result;
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_8.
    /// </summary>
    public TPlISO_8859_8()
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_8.
    /// </summary>
    public TPlISO_8859_8(int Shift)
      : base(Shift)
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_8.
    /// </summary>
    public TPlISO_8859_8(bool NoInit)
      : base(NoInit)
    {
    }
  }/* class TPlISO_8859_8 */
}
