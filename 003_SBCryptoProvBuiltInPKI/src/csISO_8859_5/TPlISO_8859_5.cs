/*
 * Sets out the ISO-8859-5 charset as a TPlASCII subclass that adds seven aliases, a category and a
 * description on top of inherited behavior. The nested MetaClass is a factory: its three @new
 * overloads each call the constructor with the same parameter. First use of the outer class runs
 * the static constructor, which passes the single MetaClass object to RegisterCharset.
 */
using System;

namespace csISO_8859_5
{
  /// <summary>
  /// Основной (глобальный) модуль ISO_ISO_8859_5.
  /// </summary>
  public class TPlISO_8859_5 : SBChSConvBase.TPlASCII
  {
    /// <exclude />
    public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
    {
      /// <summary>
      /// Shared factory object, both registered and returned from GetMetaClass.
      /// </summary>
      static internal readonly MetaClass fInstance = new TPlISO_8859_5.MetaClass();
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_5.TPlISO_8859_5"/>.
      /// </summary>
      public MetaClass()
        : base()
      {
      }
      /// <summary>
      /// Запись-класса <see cref="Global::csISO_8859_5.TPlISO_8859_5"/>.
      /// </summary>
      new static public MetaClass Instance { get { return fInstance; } }



      /// <exclude />
      public override System.Type ActualType { get { return typeof(TPlISO_8859_5); } }

      /// <exclude />
      public override object @new()
      {
        // The overloads pass nothing, Shift or NoInit through to the matching constructor.
        object Result;
        Result = new TPlISO_8859_5();
        return Result;
      }

      /// <exclude />
      public override object @new(int Shift)
      {
        object Result;
        Result = new TPlISO_8859_5(Shift);
        return Result;
      }

      /// <exclude />
      public override object @new(bool NoInit)
      {
        object Result;
        Result = new TPlISO_8859_5(NoInit);
        return Result;
      }
    }

    static TPlISO_8859_5()
    {
      // fInstance is set by the nested class's initializer before this read, so the call receives
      // an object; reading MetaClass.Instance by itself does not run this constructor.
      SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_5.MetaClass.fInstance);
    }

    protected internal override string GetAliases()
    {
      string Result;
      Result = "iso-8859-5,csISOLatinCyrillic,cyrillic,ISO_8859-5,ISO_8859-5:1988,iso-ir-144,28595";
      return Result;
    }

    public override string GetCategory()
    {
      string Result;
      Result = "Cyrillic";
      return Result;
    }

    public override string GetDescription()
    {
      string Result;
      Result = "Cyrillic (ISO-8859-5)";
      return Result;
    }

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
      SBChSConvBase.TPlCharset.MetaClass Result;
      // Returns the same instance that was registered, so no new factory is made per call.
      Result = TPlISO_8859_5.MetaClass.fInstance;
      return Result;
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_5.
    /// </summary>
    public TPlISO_8859_5()
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_5.
    /// </summary>
    public TPlISO_8859_5(int Shift)
      : base(Shift)
    {
    }

    /// <summary>
    /// Basic constructor for TPlISO_8859_5.
    /// </summary>
    public TPlISO_8859_5(bool NoInit)
      : base(NoInit)
    {
    }
  }/* class TPlISO_8859_5 */
}
