/*
 * Implements the ISO-8859-4 charset as a TPlASCII descendant that contributes eight aliases, a
 * category and a description. The nested MetaClass doubles as a factory whose @new overloads
 * forward to the constructors, letting holders of the MetaClass create instances. The static
 * constructor registers that one MetaClass instance through RegisterCharset the first time the
 * charset class is used.
 */
using System;

namespace csISO_8859_4
{
  /// <summary>
  /// Основной (глобальный) модуль ISO_ISO_8859_4.
  /// </summary>
  public class TPlISO_8859_4 : SBChSConvBase.TPlASCII
  {
    /// <exclude />
    public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
    {
      /// <summary>
      /// One factory per charset; registration and GetMetaClass share it.
      /// </summary>
      static internal readonly MetaClass fInstance = new TPlISO_8859_4.MetaClass();
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_4.TPlISO_8859_4"/>.
      /// </summary>
      public MetaClass()
        : base()
      {
      }
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_4.TPlISO_8859_4"/>.
      /// </summary>
      new static public MetaClass Instance { get { return fInstance; } }



      /// <exclude />
      public override System.Type ActualType { get { return typeof(TPlISO_8859_4); } }

      /// <exclude />
      public override object @new()
      {
        // Creates a default instance; the next two overloads forward Shift or NoInit unchanged.
        object Result;
        Result = new TPlISO_8859_4();
        return Result;
      }

      /// <exclude />
      public override object @new(int Shift)
      {
        object Result;
        Result = new TPlISO_8859_4(Shift);
        return Result;
      }

      /// <exclude />
      public override object @new(bool NoInit)
      {
        object Result;
        Result = new TPlISO_8859_4(NoInit);
        return Result;
      }
    }

    static TPlISO_8859_4()
    {
      // The nested class initializes fInstance before it is read here, so a real object is
      // registered; touching only MetaClass.Instance would leave this constructor unrun.
      SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_4.MetaClass.fInstance);
    }

    protected internal override string GetAliases()
    {
      string Result;
      // The alias string is comma-separated without spaces and mixes letter case.
      Result = "iso-8859-4,csISOLatin4,ISO_8859-4,ISO_8859-4:1988,iso-ir-110,l4,latin4,28594";
      return Result;
    }

    public override string GetCategory()
    {
      string Result;
      Result = "Central European";
      return Result;
    }

    public override string GetDescription()
    {
      string Result;
      Result = "Baltic (ISO-8859-4)";
      return Result;
    }

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
      SBChSConvBase.TPlCharset.MetaClass Result;
      Result = TPlISO_8859_4.MetaClass.fInstance;
      return Result;
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_4.
    /// </summary>
    public TPlISO_8859_4()
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_4.
    /// </summary>
    public TPlISO_8859_4(int Shift)
      : base(Shift)
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_4.
    /// </summary>
    public TPlISO_8859_4(bool NoInit)
      : base(NoInit)
    {
    }
  }/* class TPlISO_8859_4 */
}
