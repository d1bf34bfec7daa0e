/*
 * Event argument types for a Voip session: the base holds the session, one subclass adds old and
 * new states for a state change, and the other adds the currency symbol, setup charge and tariff.
 * Constructors are internal and setters private, so only this assembly creates them and receivers
 * cannot alter them.
 */
using System;
using Cynotor.Ng.Messaging;
using Cynotor.Ng.LogTrace;
using Messages;

namespace Cynotor.Vccb.Session.Call
{
    public class VoipCallEventArgs : EventArgs
    {
        public Voip Session { get; private set; }
        internal VoipCallEventArgs(Voip Session) { this.Session = Session; }
    }

    public class VoipCallStateChangedEventArgs : VoipCallEventArgs
    {
        public Voip.StateEnum OldState { get; private set; }
        public Voip.StateEnum NewState { get; private set; }
        /// <summary>
        /// Both states are passed in, so a handler can see the transition without tracking the
        /// previous state itself.
        /// </summary>
        internal VoipCallStateChangedEventArgs(Voip Session, Voip.StateEnum OldState, Voip.StateEnum NewState)
            : base(Session)
        {
            this.OldState = OldState;
            this.NewState = NewState;
        }
    }

    public class VoipCallChargeInfoEventArgs : VoipCallEventArgs
    {
        public string CurrencySymbol { get; private set; }
        public decimal SetupCharge { get; private set; }
        public decimal Tariff { get; private set; }
        internal VoipCallChargeInfoEventArgs(Voip Session, string CurrencySymbol, decimal SetupCharge, decimal Tariff)
            : base(Session)
        {
            this.CurrencySymbol = CurrencySymbol;
            this.SetupCharge = SetupCharge;
            this.Tariff = Tariff;
        }
    }
}
