/*
 * Drives one phone-to-phone callback call. Start sends a session-start message over the
 * connection, and incoming Phone2Phone messages then move the call through A-side and B-side
 * dialing, ringing and answer until it ends. The behaviour for each step lives in State subclasses
 * that are data-free singletons acting on the Callback passed to them, so all call data (numbers,
 * reference, charges, timing, end cause) sits on the Callback itself. Every transition goes
 * through the private state setter, which updates CurrentState, raises StateChanged and, on
 * entering Ended, computes the connected duration and hands the call to vccb._iStorage. Account
 * and connection handlers are attached by Start and detached on a failed Start and on every path
 * into Ended, so events reach the state machine only while a call is in progress.
 */
using System;
using System.Linq;
using System.Text;
using Messages;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Messaging;

namespace Cynotor.Vccb.Session.Call
{
    /// <summary>
    /// Only StateNull implements Start, so an instance can be started once. A failed Start leaves
    /// it in Null and can be retried. After a successful Start, a second Start throws
    /// NotImplementedException, including after the call has ended.
    /// </summary>
    public class Callback
    {
        #region CallState

        /// <summary>
        /// Public mirror of the private State singletons, produced by Convert(State). Null is the
        /// first member, so the default CurrentState matches the initial StateNull.
        /// </summary>
        public enum StateEnum
        {
            Null,
            SessionStarted,
            ASideDialing,
            ASideRinging,
            ASideConnected,
            BSideDialing,
            BSideRinging,
            BSideConnected,
            Ended
        }

        #endregion

        #region EndCause

        /// <summary>
        /// Unknown is the first member, so EndCause reads Unknown until an end path or a refused
        /// Start sets it.
        /// </summary>
        public enum EndCauseEnum
        {
            Unknown,
            NormalLocal,
            NormalRemote,
            Busy,
            NoAnswer,
            ConnectionLost,
            SystemFailure,
            NotFound,
            BalanceTooLow,
            InvalidNumber,
            ServiceNotAllowedForThisLabel
        }

        #endregion

        #region states

        /// <summary>
        /// Every event here throws NotImplementedException unless a subclass overrides it. An event
        /// that reaches a state not expecting it, such as a B-side message while the A side is
        /// still dialing, therefore surfaces as an exception rather than being ignored. Subclasses
        /// keep no fields, and each changes the call only through the context argument.
        /// </summary>
        abstract class State
        {
            internal virtual bool Start(Callback context, string ANr, string BNr, object ClientReference)
            {
                throw new NotImplementedException();
            }

            internal virtual bool Start(Callback context, string ANr, string BNr)
            {
                throw new NotImplementedException();
            }

            internal virtual void LocalEnd(Callback context)
            {
                throw new NotImplementedException();
            }

            internal virtual void ASideDialing(Callback context)
            {
                throw new NotImplementedException();
            }

            internal virtual void ASideRinging(Callback context)
            {
                throw new NotImplementedException();
            }

            internal virtual void ASideConnected(Callback context)
            {
                throw new NotImplementedException();
            }

            internal virtual void BSideDialing(Callback context)
            {
                throw new NotImplementedException();
            }

            internal virtual void BSideRinging(Callback context)
            {
                throw new NotImplementedException();
            }

            internal virtual void BSideConnected(Callback context)
            {
                throw new NotImplementedException();
            }

            internal virtual void CallSummary(Callback context, uint TotalDuration, long TotalCharge)
            {
                throw new NotImplementedException();
            }

            internal virtual void RemoteEnd(Callback context, EndCauseEnum endcause)
            {
                throw new NotImplementedException();
            }

            internal virtual void Disconnected(Callback context)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Initial state. Its only members are the two Start overloads and a no-op Disconnected, so
        /// End before Start throws.
        /// </summary>
        class StateNull : State
        {
            internal static StateNull Instance
            {
                get { return _instance; }
            }

            /// <summary>
            /// The handlers are attached before the check because AccountState is written only by
            /// _Account_StateChanged. On any refusal they are removed again, which leaves no
            /// subscription behind and keeps the state at Null so Start can be retried.
            /// </summary>
            internal override bool Start(Callback context, string ANr, string BNr)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.AddEventHandlers();

                    if (context.AccountState == CAccount.StateChangedEventArgs.StateEnum.SignedIn)
                    {
                        // A signed-in account without the Phone2Phone feature records
                        // ServiceNotAllowedForThisLabel but stays in Null. StateChanged is not
                        // raised and nothing is stored.
                        if (context._Account.SupportedFeatures.Phone2Phone == true)
                        {
                            context.ANr = ANr;
                            context.BNr = BNr;
                            context.SendSessionStartMessage(context.CallReference, ANr, BNr);
                            // The state is set before _CallStart, so StateChanged handlers
                            // reacting to SessionStarted run while _CallStart is still null, and
                            // reading CallStart there would throw.
                            context.state = StateSessionStarted.Instance;
                            context._CallStart = DateTime.Now;
                            return true;
                        }
                        else
                            context.EndCause = EndCauseEnum.ServiceNotAllowedForThisLabel;
                    }

                    context.RemoveEventHandlers();
                    return false;
                }
            }

            /// <summary>
            /// Same flow as the two-argument overload, and additionally keeps ClientReference for
            /// the ClientReference property. Changes to one overload need the same change in the
            /// other.
            /// </summary>
            internal override bool Start(Callback context, string ANr, string BNr, object ClientReference)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.AddEventHandlers();

                    if (context.AccountState == CAccount.StateChangedEventArgs.StateEnum.SignedIn)
                    {
                        if (context._Account.SupportedFeatures.Phone2Phone == true)
                        {
                            context.ANr = ANr;
                            context.BNr = BNr;
                            context._ClientReference = ClientReference;
                            context.SendSessionStartMessage(context.CallReference, ANr, BNr);
                            context.state = StateSessionStarted.Instance;
                            context._CallStart = DateTime.Now;
                            return true;
                        }
                        else
                            context.EndCause = EndCauseEnum.ServiceNotAllowedForThisLabel;
                    }

                    context.RemoveEventHandlers();
                    return false;
                }
            }

            // A sign-out reported while Start adds the handlers to a signed-out account is
            // ignored; Start then returns false.
            internal override void Disconnected(Callback context)
            {
            }
            private static StateNull _instance = new StateNull();
        }

        /// <summary>
        /// Entered after a successful Start. It moves on only when a RING_BACK message arrives,
        /// which _Connection_Message maps to ASideDialing.
        /// </summary>
        class StateSessionStarted : State
        {
            internal static StateSessionStarted Instance
            {
                get { return _instance; }
            }

            internal override void ASideDialing(Callback context)
            {
                context.state = StateASideDialing.Instance;
            }

            /// <summary>
            /// Every LocalEnd and RemoteEnd in the states sets EndCause before assigning the state.
            /// The setter raises StateChanged and stores the call on entering Ended, and both need
            /// to see the final cause.
            /// </summary>
            internal override void LocalEnd(Callback context)
            {
                context.SendSessionStopMessage(0);
                context.RemoveEventHandlers();
                context.EndCause = EndCauseEnum.NormalLocal;
                context.state = StateEnded.Instance;
            }

            /// <summary>
            /// Reached only from a received SESSION_STOP, so no stop message is sent back. Only the
            /// cause is recorded and the handlers are detached.
            /// </summary>
            internal override void RemoteEnd(Callback context, EndCauseEnum endcause)
            {
                context.EndCause = endcause;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }

            /// <summary>
            /// Raised by a dropped connection or by the account falling back to its Null state. No
            /// message is sent and the cause becomes ConnectionLost.
            /// </summary>
            internal override void Disconnected(Callback context)
            {
                context.EndCause = EndCauseEnum.ConnectionLost;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }
            private static StateSessionStarted _instance = new StateSessionStarted();
        }

        /// <summary>
        /// Waiting for the A side to ring. Besides the shared end events, only ASideRinging is
        /// accepted here.
        /// </summary>
        class StateASideDialing : State
        {
            internal static StateASideDialing Instance
            {
                get { return _instance; }
            }

            internal override void ASideRinging(Callback context)
            {
                context.state = StateASideRinging.Instance;
            }

            internal override void LocalEnd(Callback context)
            {
                context.SendSessionStopMessage(context.CallReference);
                context.RemoveEventHandlers();
                context.EndCause = EndCauseEnum.NormalLocal;
                context.state = StateEnded.Instance;
            }

            internal override void RemoteEnd(Callback context, EndCauseEnum endcause)
            {
                context.EndCause = endcause;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }

            internal override void Disconnected(Callback context)
            {
                context.EndCause = EndCauseEnum.ConnectionLost;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }
            private static StateASideDialing _instance = new StateASideDialing();
        }

        /// <summary>
        /// A-side phone is ringing. Only an A-side answer moves the call forward.
        /// </summary>
        class StateASideRinging : State
        {
            internal static StateASideRinging Instance
            {
                get { return _instance; }
            }

            internal override void ASideConnected(Callback context)
            {
                context.state = StateASideConnected.Instance;
            }

            internal override void LocalEnd(Callback context)
            {
                context.SendSessionStopMessage(context.CallReference);
                context.RemoveEventHandlers();
                context.EndCause = EndCauseEnum.NormalLocal;
                context.state = StateEnded.Instance;
            }

            internal override void RemoteEnd(Callback context, EndCauseEnum endcause)
            {
                context.EndCause = endcause;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }

            internal override void Disconnected(Callback context)
            {
                context.EndCause = EndCauseEnum.ConnectionLost;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }
            private static StateASideRinging _instance = new StateASideRinging();
        }

        /// <summary>
        /// The A side has answered. The next expected event is the B side being called.
        /// </summary>
        class StateASideConnected : State
        {
            internal static StateASideConnected Instance
            {
                get { return _instance; }
            }

            internal override void BSideDialing(Callback context)
            {
                context.state = StateBSideDialing.Instance;
            }

            internal override void LocalEnd(Callback context)
            {
                context.SendSessionStopMessage(context.CallReference);
                context.RemoveEventHandlers();
                context.EndCause = EndCauseEnum.NormalLocal;
                context.state = StateEnded.Instance;
            }

            internal override void RemoteEnd(Callback context, EndCauseEnum endcause)
            {
                context.EndCause = endcause;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }

            internal override void Disconnected(Callback context)
            {
                context.EndCause = EndCauseEnum.ConnectionLost;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }
            private static StateASideConnected _instance = new StateASideConnected();
        }

        /// <summary>
        /// Dialing the B side. Only B-side ringing is accepted as progress.
        /// </summary>
        class StateBSideDialing : State
        {
            internal static StateBSideDialing Instance
            {
                get { return _instance; }
            }

            internal override void BSideRinging(Callback context)
            {
                context.state = StateBSideRinging.Instance;
            }

            internal override void LocalEnd(Callback context)
            {
                context.SendSessionStopMessage(context.CallReference);
                context.RemoveEventHandlers();
                context.EndCause = EndCauseEnum.NormalLocal;
                context.state = StateEnded.Instance;
            }

            internal override void RemoteEnd(Callback context, EndCauseEnum endcause)
            {
                context.EndCause = endcause;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }

            internal override void Disconnected(Callback context)
            {
                context.EndCause = EndCauseEnum.ConnectionLost;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }
            private static StateBSideDialing _instance = new StateBSideDialing();
        }

        /// <summary>
        /// B side ringing. Besides the end events, this state accepts the B-side answer and a
        /// repeated ringing message.
        /// </summary>
        class StateBSideRinging : State
        {
            internal static StateBSideRinging Instance
            {
                get { return _instance; }
            }

            internal override void BSideConnected(Callback context)
            {
                // ConnectStart is UTC and is set only here, on B-side answer. ConnectDuration and
                // CallSummary both measure from it, so a call that never reaches this point
                // reports no connected time.
                context.ConnectStart = System.DateTime.UtcNow;
                context.state = StateBSideConnected.Instance;
            }

            internal override void LocalEnd(Callback context)
            {
                context.SendSessionStopMessage(context.CallReference);
                context.RemoveEventHandlers();
                context.EndCause = EndCauseEnum.NormalLocal;
                context.state = StateEnded.Instance;
            }

            internal override void RemoteEnd(Callback context, EndCauseEnum endcause)
            {
                context.EndCause = endcause;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }

            internal override void Disconnected(Callback context)
            {
                context.EndCause = EndCauseEnum.ConnectionLost;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }

            /// <summary>
            /// A repeated B-side ringing message is swallowed. Without this override, the base
            /// method would throw NotImplementedException. Assigning the same state instead would
            /// make the setter throw.
            /// </summary>
            internal override void BSideRinging(Callback context)
            {
            }

            private static StateBSideRinging _instance = new StateBSideRinging();
        }

        /// <summary>
        /// Fully connected call. No further progress events are accepted, only the ways of ending.
        /// </summary>
        class StateBSideConnected : State
        {
            internal static StateBSideConnected Instance
            {
                get { return _instance; }
            }

            internal override void LocalEnd(Callback context)
            {
                context.SendSessionStopMessage(context.CallReference);
                context.RemoveEventHandlers();
                context.EndCause = EndCauseEnum.NormalLocal;
                context.state = StateEnded.Instance;
            }

            internal override void RemoteEnd(Callback context, EndCauseEnum endcause)
            {
                context.EndCause = endcause;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }

            internal override void Disconnected(Callback context)
            {
                context.EndCause = EndCauseEnum.ConnectionLost;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }
            private static StateBSideConnected _instance = new StateBSideConnected();
        }

        /// <summary>
        /// Terminal state. A second End is harmless here. Any other event would reach the throwing
        /// base methods, but the handlers have already been detached on the way in.
        /// </summary>
        class StateEnded : State
        {
            internal static StateEnded Instance
            {
                get { return _instance; }
            }

            internal override void LocalEnd(Callback context)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // already ended
                }
            }

            private static StateEnded _instance = new StateEnded();
        }

        #endregion

        /// <summary>
        /// Replaced at each Start call from CallReferenceGenerator. It is sent as the call id in
        /// the start and stop messages.
        /// </summary>
        public uint CallReference;


        /// <summary>
        /// Read through the state property by the message handler and directly elsewhere. Writes
        /// must go through the state setter so CurrentState and StateChanged stay in step.
        /// </summary>
        private State _State = StateNull.Instance;
        public string ANr { get; set; }
        public string BNr { get; set; }
        public EndCauseEnum EndCause { get; private set; }

        public StateEnum CurrentState { get; private set; }
        public event EventHandler<CallbackStateChangedEventArgs> StateChanged;
        /// <summary>
        /// Last account state seen by _Account_StateChanged. It keeps its default until the account
        /// raises StateChanged to this call.
        /// </summary>
        CAccount.StateChangedEventArgs.StateEnum AccountState;
        Connection _Connection;
        CAccount _Account;
        object _ClientReference;
        /// <summary>
        /// _sbDuration and _ts are reused by ConnectDuration on every read. CallSummary recomputes
        /// _ts itself when ConnectStart is set, so earlier reads do not change the stored total.
        /// </summary>
        System.Text.StringBuilder _sbDuration = new System.Text.StringBuilder();
        TimeSpan _ts;

        long _TotalCharge;
        uint _TotalDuration;
        /// <summary>
        /// The four charge fields stay null until a RING_BACK message carries both A and B charge
        /// information. The ChargeInfo replay only happens once all four are set.
        /// </summary>
        decimal? _ASideSetupCharge = null;
        decimal? _ASideTariff = null;
        decimal? _BSideSetupCharge = null;
        decimal? _BSideTariff = null;
        /// <summary>
        /// Local time, set right after the transition to SessionStarted, unlike ConnectStart, which
        /// is UTC.
        /// </summary>
        DateTime? _CallStart=null;


        /// <summary>
        /// Backing delegate for the public ChargeInfo event, whose custom add accessor replays
        /// known charges.
        /// </summary>
        event EventHandler<CallbackChargeInfoEventArgs> _ChargeInfo;

        public Callback(Connection connection, CAccount account)
        {
            using (CLogTrace.FunctionEntry())
            {
                _Connection = connection;
                _Account = account;
            }
        }

        /// <summary>
        /// A subscriber added after charges arrived is called at once with the stored values, so it
        /// gets the same data as earlier subscribers. Only the newly added handler is called.
        /// Before charges are known, it simply waits for the RING_BACK raise.
        /// </summary>
        public event EventHandler<CallbackChargeInfoEventArgs> ChargeInfo
        {
            add
            {
                _ChargeInfo += value;
                if (_ASideSetupCharge.HasValue && _ASideTariff.HasValue && _BSideSetupCharge.HasValue && _BSideTariff.HasValue)
                    value(this, new CallbackChargeInfoEventArgs(this, _Account.CurrencySymbol, System.Convert.ToDecimal(_ASideSetupCharge), System.Convert.ToDecimal(_ASideTariff), System.Convert.ToDecimal(_BSideSetupCharge), System.Convert.ToDecimal(_BSideTariff)));
            }
            remove { _ChargeInfo -= value; }
        }

        /// <summary>
        /// CallReference is regenerated before delegating. A Start that throws or returns false
        /// still consumes a new reference.
        /// </summary>
        public bool Start(string ANr, string BNr, object ClientReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                CallReference = CallReferenceGenerator.Instance.GetCallReference();
                return _State.Start(this, ANr, BNr, ClientReference);
            }
        }

        public bool Start(string ANr, string BNr)
        {
            using (CLogTrace.FunctionEntry())
            {
                CallReference = CallReferenceGenerator.Instance.GetCallReference();
                return _State.Start(this, ANr, BNr);
            }
        }


        /// <summary>
        /// Delegates to the current state. It throws NotImplementedException before Start, sends a
        /// stop message and ends the call while active, and does nothing once ended.
        /// </summary>
        public void End()
        {
            using (CLogTrace.FunctionEntry())
            {
                _State.LocalEnd(this);
            }
        }

        /// <summary>
        /// Null until the B side answers. Set only by StateBSideRinging.BSideConnected.
        /// </summary>
        public DateTime? ConnectStart { get; private set; }

        /// <summary>
        /// Formats elapsed UTC time since the B-side answer. Example: 75 seconds gives 01:15, and
        /// 3725 seconds gives 01:02:05. Before the answer it returns 00:00. The hh format shows
        /// only the hours component, so days are not shown.
        /// </summary>
        public string ConnectDuration
        {
            get 
            {
                _sbDuration.Clear();
                if (ConnectStart != null)
                {
                    _ts = System.DateTime.UtcNow - (System.DateTime)ConnectStart;
                    if (_ts.TotalHours < 1)
                        _sbDuration.Append(_ts.ToString(@"mm\:ss"));
                    else
                        _sbDuration.Append(_ts.ToString(@"hh\:mm\:ss"));
                }
                else
                    _sbDuration.Append("00:00");
                      
                return _sbDuration.ToString();
            }
        }
        /// <summary>
        /// Called once by the state setter on entering Ended, after StateChanged has been raised
        /// and before storage. StateChanged subscribers for Ended therefore still read the initial
        /// TotalDuration of 0.
        /// </summary>
        private void CallSummary()
        {
            // Duration is measured from B-side answer up to now; if the B side never answered, the
            // total is zero. Example: a _ts of 95.6 seconds rounds to 96.
            if (ConnectStart != null)
                _ts = System.DateTime.UtcNow - (System.DateTime)ConnectStart;
            _TotalDuration = System.Convert.ToUInt32(_ts.TotalSeconds);
        }
        /// <summary>
        /// Casting the nullable throws InvalidOperationException when read before a successful
        /// Start has set _CallStart.
        /// </summary>
        public DateTime CallStart { get { return (DateTime)_CallStart; } }
        public uint TotalDuration { get { return _TotalDuration; } }
        public long TotalCharge { get { return _TotalCharge; } }
        public object ClientReference { get { return _ClientReference; } }
        public decimal? ASideSetupCharge { get { return _ASideSetupCharge; } }
        public decimal? ASideTariff { get { return _ASideTariff; } }
        public decimal? BSideSetupCharge { get { return _BSideSetupCharge; } }
        public decimal? BSideTariff { get { return _BSideTariff; } }
        /// <summary>
        /// Single point for transitions: traces the change, updates CurrentState, notifies
        /// subscribers, and finalises the call on Ended.
        /// </summary>
        private State state
        {
            get
            {
                
                return _State;
            }
            set
            {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "Old state   ", _State);
                cynotor.ng.logtrace.TraceFunctionParameter(0, "New state   ", value);
                cynotor.ng.logtrace.TraceFunctionParameter(0, "StateChanged", StateChanged == null ? "null" : "valid");

                // Assigning the current state again throws. States that must tolerate a repeated
                // event, such as BSideRinging, override it as a no-op instead of reassigning.
                if (_State != value)
                {
                    _State = value;

                    StateEnum OldState = CurrentState;
                    // CurrentState is derived from the new singleton through Convert. Convert
                    // throws for an unmapped state, which would leave _State changed but
                    // CurrentState stale.
                    CurrentState = Convert(value);

                    if (StateChanged != null)
                        StateChanged(this, new CallbackStateChangedEventArgs(this, OldState, CurrentState));

                    // The summary runs before Store so the stored call carries its computed
                    // TotalDuration.
                    if (value == StateEnded.Instance)
                    {
                        CallSummary();
                        vccb._iStorage.Store(this);
                    }
                    
                }
                else
                    throw new System.Exception("Huh, a statechange without a change...");
            }
        }

        /// <summary>
        /// The account state is recorded before the Null check, so a later Start sees the latest
        /// value. A drop to Null is treated like a lost connection.
        /// </summary>
        void _Account_StateChanged(object sender, CAccount.StateChangedEventArgs e)
        {
            AccountState = e.NewState;

            if (e.NewState == CAccount.StateChangedEventArgs.StateEnum.Null)
                _State.Disconnected(this);
        }

        /// <summary>
        /// A connection drop is forwarded to the current state, which ends an active call with
        /// ConnectionLost.
        /// </summary>
        void _Connection_Disconnected(object sender, EventArgs e)
        {
            using (CLogTrace.FunctionEntry())
            {
                _State.Disconnected(this);
            }
        }

        /// <summary>
        /// Dispatches Phone2Phone messages to the current state. Messages without a Phone2Phone
        /// part, without a message type, or of a type not listed below are ignored.
        /// </summary>
        void _Connection_Message(object sender, MessageEventArgs e)
        {
            using (CLogTrace.FunctionEntry())
            {
                if ((e.Phone2PhoneMessage != null) && e.Phone2PhoneMessage.ieMessageType.Present == true)
                {
                    switch (e.Phone2PhoneMessage.ieMessageType.m_eMessageType.Value)
                    {
                        case Phone2PhoneMessage.MessageType.EMessageType.PMP2P_TYPE_RING_BACK:
                            // Charge data is taken only when both A-side and B-side charge
                            // information are present. Otherwise the fields keep their previous
                            // values.
                            if ((e.Phone2PhoneMessage.ieChargeInfoA.Present == true) && (e.Phone2PhoneMessage.ieChargeInfoB.Present == true))
                            {
                                // Raw integer values are divided by 1000000. Example: a raw setup
                                // charge of 250000 becomes 0.25.
                                _ASideSetupCharge = System.Convert.ToDecimal(e.Phone2PhoneMessage.ieChargeInfoA.m_ui64SetupCharge) / 1000000;
                                _ASideTariff = System.Convert.ToDecimal(e.Phone2PhoneMessage.ieChargeInfoA.m_ui64Tariff) / 1000000;
                                _BSideSetupCharge = System.Convert.ToDecimal(e.Phone2PhoneMessage.ieChargeInfoB.m_ui64SetupCharge) / 1000000;
                                _BSideTariff = System.Convert.ToDecimal(e.Phone2PhoneMessage.ieChargeInfoB.m_ui64Tariff) / 1000000;

                                if (_ChargeInfo != null)
                                    _ChargeInfo(this, new CallbackChargeInfoEventArgs(this, _Account.CurrencySymbol, System.Convert.ToDecimal(_ASideSetupCharge), System.Convert.ToDecimal(_ASideTariff), System.Convert.ToDecimal(_BSideSetupCharge), System.Convert.ToDecimal(_BSideTariff)));
                            }
                            // The transition happens whether or not charge data was present, so
                            // ChargeInfo subscribers have been notified before StateChanged fires
                            // for ASideDialing.
                            state.ASideDialing(this);
                            break;
                        case Phone2PhoneMessage.MessageType.EMessageType.PMP2P_TYPE_A_SIDE_RINGING:
                            state.ASideRinging(this);
                            break;
                        case Phone2PhoneMessage.MessageType.EMessageType.PMP2P_TYPE_A_SIDE_ANSWER:
                            state.ASideConnected(this);
                            break;
                        case Phone2PhoneMessage.MessageType.EMessageType.PMP2P_TYPE_B_SIDE_CALLING:
                            state.BSideDialing(this);
                            break;
                        case Phone2PhoneMessage.MessageType.EMessageType.PMP2P_TYPE_B_SIDE_RINGING:
                            state.BSideRinging(this);
                            break;
                        case Phone2PhoneMessage.MessageType.EMessageType.PMP2P_TYPE_B_SIDE_ANSWER:
                            state.BSideConnected(this);
                            break;
                        case Phone2PhoneMessage.MessageType.EMessageType.PMP2P_TYPE_SESSION_STOP:
                            // A non-normal cause maps through Convert. A normal cause is refined
                            // by the end location when present: A_SIDE becomes NormalLocal and any
                            // other location NormalRemote. A normal cause without a location
                            // converts to NormalRemote.
                            if (e.Phone2PhoneMessage.ieEndCause.m_eEndCause.Value != Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_NORMAL)
                                state.RemoteEnd(this, Convert(e.Phone2PhoneMessage.ieEndCause.m_eEndCause.Value));
                            else
                            {
                                if ((e.Phone2PhoneMessage.ieEndCause.m_eEndCause.Value == Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_NORMAL) && (e.Phone2PhoneMessage.ieEndLocation.Present == true))
                                {
                                    switch (e.Phone2PhoneMessage.ieEndLocation.m_eEndLocation.Value)
                                    {
                                        case Phone2PhoneMessage.CEndLocation.EEndLocation.PMP2P_END_LOCATION_A_SIDE:
                                            state.RemoteEnd(this, EndCauseEnum.NormalLocal);
                                            break;
                                        default:
                                            state.RemoteEnd(this, EndCauseEnum.NormalRemote);
                                            break;
                                    }
                                }
                                else
                                    state.RemoteEnd(this, Convert(e.Phone2PhoneMessage.ieEndCause.m_eEndCause.Value));
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Paired with RemoveEventHandlers. Start attaches, and a refused Start or any transition
        /// into Ended detaches, so each call holds one subscription at most while active.
        /// </summary>
        void AddEventHandlers()
        {
            using (CLogTrace.FunctionEntry())
            {
                _Account.StateChanged += new CAccount.StateChangedEventHandler(_Account_StateChanged);
                _Connection.MessageEvent += new MessageEventHandler(_Connection_Message);
                _Connection.DisconnectedEvent += new EventHandler(_Connection_Disconnected);
            }
        }

        /// <summary>
        /// Removing with fresh delegate instances works because delegates compare equal by target
        /// and method, so these detach the ones added in AddEventHandlers.
        /// </summary>
        void RemoveEventHandlers()
        {
            using (CLogTrace.FunctionEntry())
            {
                _Account.StateChanged -= new CAccount.StateChangedEventHandler(_Account_StateChanged);
                _Connection.MessageEvent -= new MessageEventHandler(_Connection_Message);
                _Connection.DisconnectedEvent -= new EventHandler(_Connection_Disconnected);
            }
        }

        /// <summary>
        /// Compares against each singleton by reference. A State subclass added without a branch
        /// here makes the state setter throw.
        /// </summary>
        static StateEnum Convert(State state)
        {
            if (state == StateNull.Instance)
                return StateEnum.Null;
            else if (state == StateSessionStarted.Instance)
                return StateEnum.SessionStarted;
            else if (state == StateASideDialing.Instance)
                return StateEnum.ASideDialing;
            else if (state == StateASideRinging.Instance)
                return StateEnum.ASideRinging;
            else if (state == StateASideConnected.Instance)
                return StateEnum.ASideConnected;
            else if (state == StateBSideDialing.Instance)
                return StateEnum.BSideDialing;
            else if (state == StateBSideRinging.Instance)
                return StateEnum.BSideRinging;
            else if (state == StateBSideConnected.Instance)
                return StateEnum.BSideConnected;
            else if (state == StateEnded.Instance)
                return StateEnum.Ended;
            else
                throw new Exception(string.Format("No conversion from state {0} to StateEnum", state));
        }

        /// <summary>
        /// Maps wire end causes to EndCauseEnum. A normal end maps to NormalRemote, and any cause
        /// not listed becomes Unknown.
        /// </summary>
        static EndCauseEnum Convert(Phone2PhoneMessage.EndCause.EEndCause endcause)
        {
            switch (endcause)
            {
                case Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_BUSY:
                    return EndCauseEnum.Busy;
                case Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_NO_ANSWER:
                    return EndCauseEnum.NoAnswer;
                case Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_NORMAL:
                    return EndCauseEnum.NormalRemote;
                case Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_SYSTEM_FAILURE:
                    return EndCauseEnum.SystemFailure;
                case Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_NOT_FOUND:
                    return EndCauseEnum.NotFound;
                case Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_BALANCE_TOO_LOW:
                    return EndCauseEnum.BalanceTooLow;
                case Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_INVALID_NUMBER:
                    return EndCauseEnum.InvalidNumber;
                case Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_SERVICE_NOT_ALLOWED_IN_LABEL:
                    return EndCauseEnum.ServiceNotAllowedForThisLabel;
                default:
                    return EndCauseEnum.Unknown;
            }
        }

        static EndCauseEnum Convert(AdditionalCynotorVoipSignalingMessage.EndCause.EEndCause endcause)
        {
            switch (endcause)
            {
                case AdditionalCynotorVoipSignalingMessage.EndCause.EEndCause.CALL_BACK_END_NOT_FOUND:
                    return EndCauseEnum.NotFound;
                case AdditionalCynotorVoipSignalingMessage.EndCause.EEndCause.CALL_BACK_END_BALANCE_TOO_LOW:
                    return EndCauseEnum.BalanceTooLow;
                case AdditionalCynotorVoipSignalingMessage.EndCause.EEndCause.CALL_BACK_END_INVALID_NUMBER:
                    return EndCauseEnum.InvalidNumber;
                default:
                    return EndCauseEnum.Unknown;
            }
        }

        /// <summary>
        /// Builds the start message in the shared Phone2PhoneMessage.Instance, which the stop
        /// message also uses, so it is cleared before the fields are filled. The call id, both
        /// numbers and the caller ID are always included.
        /// </summary>
        void SendSessionStartMessage(uint CallReference, string ANr, string BNr)
        {
            using (CLogTrace.FunctionEntry())
            {
                Phone2PhoneMessage.Instance.Clear();
                Phone2PhoneMessage.Instance.ieMessageType.Present = true;
                Phone2PhoneMessage.Instance.ieMessageType.m_eMessageType.Value = Phone2PhoneMessage.MessageType.EMessageType.PMP2P_TYPE_SESSION_START;

                Phone2PhoneMessage.Instance.ieCallId.Present = true;
                Phone2PhoneMessage.Instance.ieCallId.m_uiId = CallReference;

                Phone2PhoneMessage.Instance.ieANr.Present = true;
                Phone2PhoneMessage.Instance.ieANr.m_sNumber = ANr;

                Phone2PhoneMessage.Instance.ieBNr.Present = true;
                Phone2PhoneMessage.Instance.ieBNr.m_sNumber = BNr;

                Phone2PhoneMessage.Instance.ieCallerID.Present = true;
                // The caller ID comes from vccb.account, not from the _Account passed to the
                // constructor.
                Phone2PhoneMessage.Instance.ieCallerID.m_sCallerID = vccb.account.CallerId;

                // The presentation-restricted element is marked present exactly when the caller ID
                // is null or empty.
                Phone2PhoneMessage.Instance.ieCallerIDPresentationRestricted.Present = System.String.IsNullOrEmpty(vccb.account.CallerId);

                // The service processor is static on Connection and is sent only when it holds
                // non-whitespace text.
                if (!System.String.IsNullOrWhiteSpace(Connection.ServiceProcessor))
                {
                    Phone2PhoneMessage.Instance.ieServiceProcessor.Present = true;
                    Phone2PhoneMessage.Instance.ieServiceProcessor.m_sServiceProcessor = Connection.ServiceProcessor;
                }

                _Connection.Send(Phone2PhoneMessage.Instance);
            }
        }

        /// <summary>
        /// Sends a normal stop with the unused end location for the given call id, reusing the same
        /// shared message instance after clearing it.
        /// </summary>
        void SendSessionStopMessage(uint CallReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                Phone2PhoneMessage.Instance.Clear();
                Phone2PhoneMessage.Instance.ieMessageType.Present = true;
                Phone2PhoneMessage.Instance.ieMessageType.m_eMessageType.Value = Phone2PhoneMessage.MessageType.EMessageType.PMP2P_TYPE_SESSION_STOP;

                Phone2PhoneMessage.Instance.ieCallId.Present = true;
                Phone2PhoneMessage.Instance.ieCallId.m_uiId = CallReference;

                Phone2PhoneMessage.Instance.ieEndCause.Present = true;
                Phone2PhoneMessage.Instance.ieEndCause.m_eEndCause = Phone2PhoneMessage.EndCause.EEndCause.PMP2P_END_CAUSE_NORMAL;

                Phone2PhoneMessage.Instance.ieEndLocation.Present = true;
                Phone2PhoneMessage.Instance.ieEndLocation.m_eEndLocation = Phone2PhoneMessage.CEndLocation.EEndLocation.PMP2P_END_LOCATION_UNUSED;

                _Connection.Send(Phone2PhoneMessage.Instance);
            }
        }
    }
}
