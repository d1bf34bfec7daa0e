/*
 * Obtains a local access number for a call to BNr over a connection and starts a phone-call task
 * with it when the server allows the call. Each phase of the call is a singleton subclass of the
 * private State class, and the State base methods throw InvalidOperationException, so an event the
 * current phase does not expect fails. Public Start passes to the current state. StateNull
 * subscribes to account and connection events, sends the request and moves to RequestingGeoCall.
 * The response message, a disconnect or a sign-out then sets ResponseError, unsubscribes and moves
 * to Ended. Each transition runs through the private state property, which updates CurrentState,
 * raises StateChanged and stores the call once Ended is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Cynotor.Vccb.Session.Call
{
    public class GeoCall
    {
        /// <summary>
        /// Backing delegate for the StateChanged event; the event accessors update it with
        /// compare-and-swap, and the state setter invokes it.
        /// </summary>
        private EventHandler StateChangedEvent;
        /// <summary>
        /// Latest account state. It is written only by _Account_StateChanged, and Start refuses to
        /// send a request unless it is SignedIn.
        /// </summary>
        private CAccount.StateChangedEventArgs.StateEnum AccountState;
        /// <summary>
        /// Base of the state objects; the call passes itself as context so one stateless singleton
        /// per state can serve every GeoCall instance.
        /// </summary>
        private abstract class State
        {
            internal virtual bool Start(GeoCall context, string ANr, string BNr, string DisplayName, int IsoCountry, object ClientReference)
            {
                throw new InvalidOperationException();
            }

            internal virtual bool Start(GeoCall context, string ANr, string BNr, string DisplayName, int IsoCountry)
            {
                throw new InvalidOperationException();
            }

            internal virtual void GeoCallAllowed(GeoCall context, string localaccessnr)
            {
                throw new InvalidOperationException();
            }

            internal virtual void GeoCallDenied(GeoCall context, ResponseErrorEnum error)
            {
                throw new InvalidOperationException();
            }

            internal virtual void Disconnected(GeoCall context)
            {
                throw new InvalidOperationException();
            }

            internal virtual void SignedOut(GeoCall context)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Idle state before a request. Start fails here without changing state if the account is
        /// not signed in, so a failed Start may be retried.
        /// </summary>
        private class StateNull : State
        {
            private static StateNull _instance = new StateNull();
            internal static StateNull Instance { get { return _instance; } }

            /// <summary>
            /// Handlers are attached before the sign-in check and removed again on a false return,
            /// while the state stays Null.
            /// </summary>
            internal override bool Start(GeoCall context, string ANr, string BNr, string DisplayName, int IsoCountry)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start"))
                {
                    context.AddEventHandlers();
                    // If we hasn't logged in, return immediately and say that it failed
                    if (context.AccountState != CAccount.StateChangedEventArgs.StateEnum.SignedIn)
                    {
                        context.RemoveEventHandlers();
                        return false;
                    }


                    context.Number = BNr;
                    context.DisplayName = DisplayName;

                    context.SendGeoCallRequestMessage(ANr, BNr, IsoCountry);
                    // Setting the state raises StateChanged, so _CallStart is set first for a
                    // handler that reads CallStart.
                    context._CallStart = DateTime.Now;
                    context.state = StateRequestingGeoCall.Instance;
                    return true;
                }
            }

            /// <summary>
            /// Same steps as the other overload, plus storing ClientReference. Both public
            /// GeoCall.Start methods reach this overload, the first passing null.
            /// </summary>
            internal override bool Start(GeoCall context, string ANr, string BNr, string DisplayName, int IsoCountry, object ClientReference)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start"))
                {
                    context.AddEventHandlers();
                    // If we hasn't logged in, return immediately and say that it failed
                    if (context.AccountState != CAccount.StateChangedEventArgs.StateEnum.SignedIn)
                    {
                        context.RemoveEventHandlers();
                        return false;
                    }


                    context.Number = BNr;
                    context.DisplayName = DisplayName;
                    context._ClientReference = ClientReference;

                    context.SendGeoCallRequestMessage(ANr, BNr, IsoCountry);
                    context._CallStart = DateTime.Now;
                    context.state = StateRequestingGeoCall.Instance;
                    return true;
                }
            }

            /// <summary>
            /// An account sign-out while idle is ignored instead of throwing from the base method.
            /// </summary>
            internal override void SignedOut(GeoCall context)
            {
            }
        }

        /// <summary>
        /// Waiting for the server's answer; every way out of this state sets ResponseError,
        /// detaches the handlers and moves to Ended.
        /// </summary>
        private class StateRequestingGeoCall : State
        {
            private static StateRequestingGeoCall _instance = new StateRequestingGeoCall();
            internal static StateRequestingGeoCall Instance { get { return _instance; } }

            /// <summary>
            /// Handlers are removed before the state change, so no further message or disconnect
            /// reaches the Ended state, whose inherited methods would throw.
            /// </summary>
            internal override void GeoCallAllowed(GeoCall context, string localaccessnr)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "GeoCallAllowed"))
                {
                    // The call is placed by dialling the access number returned by the server, not
                    // the BNr that was requested.
                    vccb._iMisc.StartPhoneCallTask(context.DisplayName, localaccessnr);
                    context.ResponseError = ResponseErrorEnum.NoError;
                    context.RemoveEventHandlers();
                    context.state = StateEnded.Instance;
                }
            }

            /// <summary>
            /// ResponseError is set before the state change so StateChanged handlers and the store
            /// on Ended already see the final error.
            /// </summary>
            internal override void GeoCallDenied(GeoCall context, ResponseErrorEnum error)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "GeoCallDenied"))
                {
                    context.ResponseError = error;
                    context.RemoveEventHandlers();
                    context.state = StateEnded.Instance;
                }
            }

            /// <summary>
            /// A lost connection is reported as ConnectionLost. A ConnectionLost error sent by the
            /// server instead becomes SystemError in Convert.
            /// </summary>
            internal override void Disconnected(GeoCall context)
            {
                context.ResponseError = ResponseErrorEnum.ConnectionLost;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }

            internal override void SignedOut(GeoCall context)
            {
                context.ResponseError = ResponseErrorEnum.ConnectionLost;
                context.RemoveEventHandlers();
                context.state = StateEnded.Instance;
            }
        }

        /// <summary>
        /// Terminal state with no overrides: Start, messages and sign-outs all throw here, so an
        /// instance is used for one request only.
        /// </summary>
        private class StateEnded : State
        {
            private static StateEnded _instance = new StateEnded();
            internal static StateEnded Instance { get { return _instance; } }
        }

        public string Number { get; private set; }
        /// <summary>
        /// Written only through the state property, so CurrentState and StateChanged stay in step
        /// with it.
        /// </summary>
        private GeoCall.State _State = StateNull.Instance;
        /// <summary>
        /// Public mirror of _State, derived by Convert(State) on each transition.
        /// </summary>
        public StateEnum CurrentState { get; private set; }

        #region STARTING A GEO CALL
        /// <summary>
        /// ClientReference stays null for calls started through this overload.
        /// </summary>
        public bool Start(string ANr, string BNr, string DisplayName, int IsoCountry)
        {
            return _State.Start(this, ANr, BNr, DisplayName, IsoCountry, null);
        }

        public bool Start(string ANr, string BNr, string DisplayName, int IsoCountry, object ClientReference)
        {
            return _State.Start(this, ANr, BNr, DisplayName, IsoCountry, ClientReference); ;
        }
        #endregion

        /// <summary>
        /// Lock-free add and remove: each retries Delegate.Combine or Remove until CompareExchange
        /// finds StateChangedEvent still holding the delegate it read, so concurrent subscribers do
        /// not overwrite each other.
        /// </summary>
        public event EventHandler StateChanged
        {
            add
            {
                EventHandler prevHandler;
                EventHandler currHandler = StateChangedEvent;
                do
                {
                    prevHandler = currHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange(
                        ref StateChangedEvent, newHandler, prevHandler);
                }
                while (currHandler != prevHandler);
            }

            remove
            {
                EventHandler prevHandler;
                EventHandler currHandler = StateChangedEvent;
                do
                {
                    prevHandler = currHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange(
                        ref StateChangedEvent, newHandler, prevHandler);
                }
                while (currHandler != prevHandler);
            }
        }

        /// <summary>
        /// Meaningful once the state is Ended: NoError on success, otherwise the converted server
        /// error or ConnectionLost.
        /// </summary>
        public ResponseErrorEnum ResponseError { get; private set; }

        public string DisplayName { get; private set; }

        private Connection _Connection;
        private CAccount _Account;
        private object _ClientReference;
        /// <summary>
        /// Null until a Start call succeeds.
        /// </summary>
        private DateTime? _CallStart = null;

        /// <summary>
        /// Reading this before a successful Start throws InvalidOperationException, because Value
        /// of an empty nullable throws.
        /// </summary>
        public DateTime CallStart 
        {
            get { return _CallStart.Value; }
        }

        public uint CallId { get; set; }

        public object ClientReference { get { return _ClientReference; } }

        /// <summary>
        /// All transitions go through here. Assigning the current state again throws, so each
        /// override must move to a different state.
        /// </summary>
        private State state
        {
            get { return _State; }
            set
            {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "Old state", _State);
                cynotor.ng.logtrace.TraceFunctionParameter(0, "New state", value);

                // Only trigger change event if the state really changed
                if (_State != value)
                {
                    _State = value;
                    // CurrentState is updated before StateChanged fires, so handlers read the new
                    // value.
                    CurrentState = Convert(value);
                    if (StateChangedEvent != null)
                        StateChangedEvent(this, new EventArgs());
                    // The call is stored only on reaching Ended, after subscribers have been
                    // notified.
                    if (value == StateEnded.Instance) vccb._iStorage.Store(this);
                }
                else throw new Exception("Huh, a statechange without a change...");
            }
        }

        public enum StateEnum
        {
            Null,
            RequestingGeoCall,
            Ended
        }

        public enum ResponseErrorEnum
        {
            NoError,
            Unknown,
            SystemError,
            ConnectionLost,
            LowBalance,
            NotFree,
            Blocked,
            InvalidNumber,
            ConditionRed,
            MaxFreeCallsReached,
            DestinationNotSupported,
            LoginFailed,
            MaxTariffReached,
            QueryServerTimeout,
            GeoCallServerNotAvailable,
            NoGeoNumberForThisArea,
            GeoCallServerRespTimeout,
            GeoNumberNotRecognized,
            ServiceNotAllowedForThisLabel
        }

        /// <summary>
        /// Only keeps the references; nothing is subscribed until Start.
        /// </summary>
        public GeoCall(Connection connection, CAccount account)
        {
            _Connection = connection;
            _Account = account;
        }

        #region account state change event management
        /// <summary>
        /// Only a change to Null is forwarded, as a sign-out. StateNull and StateRequestingGeoCall
        /// override SignedOut; StateEnded is no longer subscribed.
        /// </summary>
        private void _Account_StateChanged(object sender, CAccount.StateChangedEventArgs e)
        {
            AccountState = e.NewState;
            if (e.NewState == CAccount.StateChangedEventArgs.StateEnum.Null)
                _State.SignedOut(this);
        }
        #endregion

        #region connection state change event management
        /// <summary>
        /// Forwards to the current state. Handlers are attached only from Start until the call
        /// ends, so this normally lands in RequestingGeoCall.
        /// </summary>
        void _Connection_Disconnected(object sender, EventArgs e)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "_Connection_Disconnected"))
            {
                _State.Disconnected(this);
            }
        }

        void _Connection_Message(object sender, MessageEventArgs e)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "_Connection_Message"))
            {

                // Only local-access messages with a message type are examined; anything else is
                // ignored.
                if (e.LocalAccessMessage != null && e.LocalAccessMessage.ieMessageType.Present)
                {
                    if (e.LocalAccessMessage.ieMessageType.m_eMessageType.Value == Messages.GsmProxyMessage.MessageType.EMessageType.Response)
                    {
                        // A present error element means the request was denied. Otherwise the geo
                        // number to use is taken from the response info.
                        if (e.LocalAccessMessage.ieResponseError.Present)
                            state.GeoCallDenied(this, Convert((Messages.GsmProxyMessage.ResponseError.EResponseError)e.LocalAccessMessage.ieResponseError.m_eResponseError));
                        else
                            state.GeoCallAllowed(this, e.LocalAccessMessage.ieGeoResponseInfo.m_sGeoNumberToUse);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps server error codes to the public enum. Transport and internal errors, including
        /// ConnectionLost, CallDestinationNotSupported and HTTPTimeout, all become SystemError. Any
        /// code not listed falls to Unknown.
        /// </summary>
        private static ResponseErrorEnum Convert(Messages.GsmProxyMessage.ResponseError.EResponseError responseerror)
        {
            switch (responseerror)
            {
                case Messages.GsmProxyMessage.ResponseError.EResponseError.ConnectionLost: return ResponseErrorEnum.SystemError;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.CallDestinationNotSupported: return ResponseErrorEnum.SystemError;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.HTTPError: return ResponseErrorEnum.SystemError;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.HTTPTimeout: return ResponseErrorEnum.SystemError;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.InvalidMccAndSubscribersBillingCountryCombination: return ResponseErrorEnum.SystemError;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.SystemError: return ResponseErrorEnum.SystemError;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.UnknownResponseError: return ResponseErrorEnum.SystemError;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.LowBalance: return ResponseErrorEnum.LowBalance;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.NotFreephoneNumber: return ResponseErrorEnum.NotFree;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.NumberBlocked: return ResponseErrorEnum.Blocked;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.NumberNotExists: return ResponseErrorEnum.InvalidNumber;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.ConditionRed: return ResponseErrorEnum.ConditionRed;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.WebtariffMaxfreecallsReached: return ResponseErrorEnum.MaxFreeCallsReached;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.WebtariffDestNotSupported: return ResponseErrorEnum.DestinationNotSupported;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.WebtariffLoginFailed: return ResponseErrorEnum.LoginFailed;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.WebtariffMaxtariffReached: return ResponseErrorEnum.MaxTariffReached;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.WebtariffTimeout: return ResponseErrorEnum.QueryServerTimeout;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.GeocallServerNotAvailable: return ResponseErrorEnum.GeoCallServerNotAvailable;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.GeocallNoGeonumberForThisArea: return ResponseErrorEnum.NoGeoNumberForThisArea;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.GeocallServerResponseTimeout: return ResponseErrorEnum.GeoCallServerRespTimeout;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.GeocallGeonumberNotRecognized: return ResponseErrorEnum.GeoNumberNotRecognized;
                case Messages.GsmProxyMessage.ResponseError.EResponseError.GeocallServiceNotAllowedForThisLabel: return ResponseErrorEnum.ServiceNotAllowedForThisLabel;
                default: return ResponseErrorEnum.Unknown;
            }
        }

        /// <summary>
        /// Called from Start before the sign-in check, and paired with RemoveEventHandlers on every
        /// path that leaves RequestingGeoCall or fails the check.
        /// </summary>
        private void AddEventHandlers()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "AddEventHandlers"))
            {
                _Account.StateChanged += new Cynotor.Vccb.CAccount.StateChangedEventHandler(_Account_StateChanged);
                _Connection.MessageEvent += new MessageEventHandler(_Connection_Message);
                _Connection.DisconnectedEvent += new EventHandler(_Connection_Disconnected);
            }
        }

        /// <summary>
        /// Removing works with new delegate instances because delegates compare equal by target and
        /// method.
        /// </summary>
        private void RemoveEventHandlers()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "RemoveEventHandlers"))
            {
                _Account.StateChanged -= new Cynotor.Vccb.CAccount.StateChangedEventHandler(_Account_StateChanged);
                _Connection.MessageEvent -= new MessageEventHandler(_Connection_Message);
                _Connection.DisconnectedEvent -= new EventHandler(_Connection_Disconnected);
            }
        }

        /// <summary>
        /// Lets CurrentState be derived from the singleton by reference comparison; a state missing
        /// from this list throws on transition.
        /// </summary>
        private static StateEnum Convert(State state)
        {
            if (state == StateNull.Instance) return StateEnum.Null;
            if (state == StateRequestingGeoCall.Instance) return StateEnum.RequestingGeoCall;
            if (state == StateEnded.Instance) return StateEnum.Ended;
            throw new Exception(String.Format("No conversion from state {0} to StateEnum", state));
        }

        #region SEND MESSAGE HELPER FUNCTIONS
        /// <summary>
        /// Builds the request in the shared GsmProxyMessage.Instance: it is cleared first so fields
        /// from an earlier message are not sent, then the message type, geo request and ISO country
        /// elements are filled and the message is sent on the connection.
        /// </summary>
        private void SendGeoCallRequestMessage(string anr, string bnr, int isocountry)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "SendGeoCallRequestMessage"))
            {
                Messages.GsmProxyMessage.Instance.Clear();
                Messages.GsmProxyMessage.Instance.ieMessageType.Present = true;
                Messages.GsmProxyMessage.Instance.ieMessageType.m_eMessageType.Value = Messages.GsmProxyMessage.MessageType.EMessageType.Request;
                Messages.GsmProxyMessage.Instance.ieGeoRequestInfo.Present = true;
                Messages.GsmProxyMessage.Instance.ieGeoRequestInfo.m_sOriginationNumber = anr;
                Messages.GsmProxyMessage.Instance.ieGeoRequestInfo.m_sTargetDestinationNumber = bnr;
                Messages.GsmProxyMessage.Instance.ieGeoRequestInfo.m_iImsiCountryCode = 0;
                Messages.GsmProxyMessage.Instance.ieGeoRequestIsoCountryInfo.Present = true;
                Messages.GsmProxyMessage.Instance.ieGeoRequestIsoCountryInfo.m_iIsoCountryCode = (int)isocountry;
                _Connection.Send(Messages.GsmProxyMessage.Instance);
            }
        }

        #endregion
    }
}
