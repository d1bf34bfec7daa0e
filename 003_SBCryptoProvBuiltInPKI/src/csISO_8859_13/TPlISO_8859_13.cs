/*
 * Provides the ISO-8859-13 charset as a TPlASCII descendant whose own members only report names:
 * five aliases, a category and a description. Its nested MetaClass works as a factory, with @new
 * overloads that create TPlISO_8859_13 objects through the corresponding constructors. On first
 * use of the outer class, its static constructor registers the one MetaClass object by calling
 * RegisterCharset.
 */
using System;

namespace csISO_8859_13
{
  /// <summary>
  /// Основной (глобальный) модуль ISO_ISO_8859_13.
  /// </summary>
  public class TPlISO_8859_13 : SBChSConvBase.TPlASCII
  {
    /// <exclude />
    public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
    {
      /// <summary>
      /// Single factory instance; registration and GetMetaClass both use it, keeping one MetaClass
      /// per charset.
      /// </summary>
      static internal readonly MetaClass fInstance = new TPlISO_8859_13.MetaClass();
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_13.TPlISO_8859_13"/>.
      /// </summary>
      public MetaClass()
        : base()
      {
      }
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_13.TPlISO_8859_13"/>.
      /// </summary>
      new static public MetaClass Instance { get { return fInstance; } }



      /// <exclude />
      public override System.Type ActualType { get { return typeof(TPlISO_8859_13); } }

      /// <exclude />
      public override object @new()
      {
        // Parameterless overload; the other two pass Shift or NoInit straight to the matching
        // constructor.
        object Result;
        Result = new TPlISO_8859_13();
        return Result;
      }

      /// <exclude />
      public override object @new(int Shift)
      {
        object Result;
        Result = new TPlISO_8859_13(Shift);
        return Result;
      }

      /// <exclude />
      public override object @new(bool NoInit)
      {
        object Result;
        Result = new TPlISO_8859_13(NoInit);
        return Result;
      }
    }

    static TPlISO_8859_13()
    {
      // Reading fInstance triggers the nested class's initializer first, so RegisterCharset gets a
      // constructed object; touching MetaClass.Instance on its own does not run this code.
      SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_13.MetaClass.fInstance);
    }

    protected internal override string GetAliases()
    {
      string Result;
      Result = "iso-8859-13,iso_8859-13:1998,iso_8859-13,latin7,l7";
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
      Result = "Baltic (ISO-8859-13)";
      return Result;
    }

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
      SBChSConvBase.TPlCharset.MetaClass Result;
      // Returns the same object that was registered, not a new one.
      Result = TPlISO_8859_13.MetaClass.fInstance;
      return Result;
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_13.
    /// </summary>
    public TPlISO_8859_13()
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_13.
    /// </summary>
    public TPlISO_8859_13(int Shift)
      : base(Shift)
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_13.
    /// </summary>
    public TPlISO_8859_13(bool NoInit)
      : base(NoInit)
    {
    }
  }/* class TPlISO_8859_13 */
}
