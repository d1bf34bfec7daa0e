/*
 * Event argument types for a Callback session. The base type carries the session. One subtype adds
 * the old and new state of a state change. Another adds a currency symbol plus a setup charge and
 * tariff for the A and B sides.
 */
namespace Cynotor.Vccb.Session.Call
{
  using System;

  //***************************************************************
  public class CallbackEventArgs : EventArgs
  {
    // Session
    public Callback Session { get; private set; }

    internal CallbackEventArgs(Callback Session)
    {
      this.Session = Session;
    }
  }

  //***************************************************************
  public class CallbackStateChangedEventArgs : CallbackEventArgs
  {
    // OldState
    public Callback.StateEnum OldState { get; private set; }

    // NewState
    public Callback.StateEnum NewState { get; private set; }

    internal CallbackStateChangedEventArgs(Callback Session, Callback.StateEnum OldState, Callback.StateEnum NewState)
      : base(Session)
    {
      this.OldState = OldState;
      this.NewState = NewState;
    }
  }

  public class CallbackChargeInfoEventArgs : CallbackEventArgs
  {
    public string CurrencySymbol { get; private set; }

    public ChargeInfo ASide { get; private set; }

    public ChargeInfo BSide { get; private set; }

    /// <summary>
    /// The four amounts are grouped in pairs: ASide gets ASideSetupCharge and ASideTariff, BSide
    /// gets the two B values.
    /// </summary>
    internal CallbackChargeInfoEventArgs(Callback Session, string CurrencySymbol, decimal ASideSetupCharge, decimal ASideTariff, decimal BSideSetupCharge, decimal BSideTariff) :
      base(Session)
    {
      this.CurrencySymbol = CurrencySymbol;
      ASide = new ChargeInfo(ASideSetupCharge, ASideTariff);
      BSide = new ChargeInfo(BSideSetupCharge, BSideTariff);
    }

    /// <summary>
    /// Its constructor is internal and its setters private, so code outside the assembly can read
    /// these values but not create or change them.
    /// </summary>
    public class ChargeInfo
    {
      public decimal SetupCharge { get; private set; }
      public decimal Tariff { get; private set; }

      internal ChargeInfo(decimal SetupCharge, decimal Tariff)
      {
        this.SetupCharge = SetupCharge;
        this.Tariff = Tariff;
      }
    }
  }
}
