using System;
using System.Collections.Generic;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.TimersV2;
using Cynotor.Ng.Messaging;
using Cynotor.Ng.Connections;
using Cynotor.Ng.Connections.Tcp;
using Cynotor.Ng.Connections.Ssl;
using Cynotor.Ng.Connections.Vtp;
using System.Net.NetworkInformation;

namespace Cynotor.Vccb
{
    using Messages;

    public class Connection : ITimers, Cynotor.Ng.Connections.Tcp.IClient, Cynotor.Ng.Connections.IConnection, Cynotor.Ng.Connections.Ssl.IClient, Cynotor.Ng.Connections.Vtp.IClient, Cynotor.Ng.Connections.Vtp.IConnectionServer, IVtpConnectionSelector
    {
        internal delegate void ConnectErrorEventHandler(object sender, ConnectErrorEventArgs e);

        internal class ConnectErrorEventArgs : EventArgs
        {
            public ConnectErrorEventArgs(string socketerror)
            {
                SocketError = socketerror;
            }

            public string SocketError { get; private set; }
        }

        /// <summary>
        /// Base of the connection state machine. Any event a state does not override throws
        /// NotImplementedException, so a new event needs an override in every state that can
        /// receive it. States are stateless singletons; all per-connection data lives on the
        /// Connection passed in.
        /// </summary>
        private class State
        {
            internal virtual void Start(Connection context)
            {
                throw new NotImplementedException();
            }

            internal virtual void Cancel(Connection context)
            {
                throw new NotImplementedException();
            }

            internal virtual void Reconnect(Connection context)
            {
                throw new NotImplementedException();
            }

            internal virtual void Connected(Connection context, ConnectionTypeEnum connectionType)
            {
                throw new NotImplementedException();
            }

            internal virtual void ConnectError(Connection context, string Description)
            {
                throw new NotImplementedException();
            }

            internal virtual void Data(Connection context, byte[] Data, int Offset, int Count)
            {
                throw new NotImplementedException();
            }

            internal virtual void ReconnectTimerExpired(Connection context)
            {
                throw new NotImplementedException();
            }

            internal virtual void RetestTimerExpired(Connection context)
            {
                throw new NotImplementedException();
            }

            internal virtual void TestingFinished(Connection context, VtpConnectionSelector.eResult testResult)
            {
                throw new NotImplementedException();
            }

        }

        private class StateNull : State
        {
            internal static StateNull Instance { get { return _instance; } }
            internal override void Start(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // A configured transport skips the network probe.
                    if (_CustomConnectionType != null)
                    {
                        // connections type is set in configuration, just connect
                        context.BeginConnect();
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                        // Status = connecting
                        context.state = StateConnecting.Instance;
                    }
                    else
                    {
                        // connection type is not set in configuration, perform connection selector test
                        context.StartTesting(false);
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Testing;
                        context.state = StateTesting.Instance;
                    }
                }
            }

            internal override void Reconnect(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    cynotor.ng.logtrace.Trace(0, "Do nothing in state null");
                }
            }

            internal override void Cancel(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    cynotor.ng.logtrace.Trace(0, "Do nothing in state null");
                }
            }

            private static readonly StateNull _instance = new StateNull();
        }

        private class StateTesting : State
        {
            internal static StateTesting Instance { get { return _instance; } }

            internal override void Reconnect(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    context.CancelTesting();
                    if (_CustomConnectionType == null)
                    {
                        context.StartTesting(false);
                    }
                    else
                    {
                        // ALVIZA has special connection type, skip testing
                        context.BeginConnect();
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                        context.state = StateConnecting.Instance;
                    }
                }
            }

            internal override void Cancel(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    context.CancelTesting();
                    vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Null;
                    context.state = StateNull.Instance;
                }
            }


            internal override void TestingFinished(Connection context, VtpConnectionSelector.eResult testResult)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    switch (testResult)
                    {
                        case VtpConnectionSelector.eResult.SSL:
                            _VtpSelectorChoice = testResult;
                            break;

                        case VtpConnectionSelector.eResult.VTP:
                            _VtpSelectorChoice = testResult;
                            break;

                        // No internet: the choice is cleared so ConnectionType falls back to its
                        // default on the next attempt, and the client either waits for the
                        // reconnect timer or reports the error.
                        case VtpConnectionSelector.eResult.NOINTERNET:
                            _VtpSelectorChoice = null;
                            if (context.AutoReconnect)
                            {
                                context.StartAutoReconnectTimer();
                                context.state = StateWaiting.Instance;
                            }
                            else
                            {
                                context.state = StateNull.Instance;
                                if (context.ConnectErrorEvent != null)
                                {
                                    context.ConnectErrorEvent(this, new ConnectErrorEventArgs("No internet connection available"));
                                }
                            }
                            return;
                    }
                    context.BeginConnect();
                    vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                    context.state = StateConnecting.Instance;
                }
            }

            private static readonly StateTesting _instance = new StateTesting();
        }

        private class StateConnecting : State
        {
            internal static StateConnecting Instance { get { return _instance; } }
            internal override void Start(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    cynotor.ng.logtrace.Trace("Do nothing, already connecting");
                }
            }

            internal override void Cancel(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    context.CancelConnect();
                    vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Null;
                    context.state = StateNull.Instance;
                }
            }

            internal override void Reconnect(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    context.CancelConnect();
                    if (_CustomConnectionType == null)
                    {
                        context.StartTesting(false);
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Testing;
                        context.state = StateTesting.Instance;
                    }
                    else
                    {
                        context.BeginConnect();
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                    }
                }
            }

            internal override void Connected(Connection context, ConnectionTypeEnum connectionType)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // When the selector chose VTP, a retest timer starts so a later test can move
                    // the link back to SSL.
                    if ((_VtpSelectorChoice != null) && (_VtpSelectorChoice == VtpConnectionSelector.eResult.VTP))
                    {
                        // probably VTP is used and real connection is not TCP or SSL
                        context.StartConnectionSelectorTimer();
                    }
                    context.state = StateConnected.Instance;
                    if (context.ConnectedEvent != null)
                    {
                        context.ConnectedEvent(this, new EventArgs());
                    }
                }
            }

            internal override void ConnectError(Connection context, string Description)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // With AutoReconnect, every failure simply waits for the 10 second reconnect
                    // timer and the retry and fallback logic below is not used.
                    if (context.AutoReconnect)
                    {
                        context.StartAutoReconnectTimer();
                        context.state = StateWaiting.Instance;
                    }
                    else
                    {
                        // Any running selector is cancelled before another connect is started.
                        if (context._SystemReferenceVtpSelector != null)
                        {
                            VtpConnectionSelector.Cancel(ref context._SystemReferenceVtpSelector);
                        }
                        // SSL is retried while the attempt count is below
                        // _MaxSslConnectionAttempts. BeginConnect increments the count for each
                        // SSL start, and Start, Cancel and Reconnect reset it. With a limit of 3,
                        // failures after attempts 1 and 2 retry SSL, and the failure after attempt
                        // 3 falls back to VTP. The state is not reassigned here because the setter
                        // throws on a same-state change.
                        if ((_CustomConnectionType == null) && (_VtpSelectorChoice != null) && (_VtpSelectorChoice == VtpConnectionSelector.eResult.SSL) && (context.SslConnectionAttempts < _MaxSslConnectionAttempts))
                        {
                            cynotor.ng.logtrace.Trace(0, "SSL connection attempt {0} failed, retrying", context.SslConnectionAttempts);
                            context.BeginConnect();
                        }
                        else
                        {
                            // The selector choice is switched to VTP before BeginConnect so that
                            // ConnectionType resolves to Vtp. If that VTP attempt also fails, the
                            // choice is no longer SSL, so the next error ends in the "all attempts
                            // failed" branch instead of looping.
                            if ((_CustomConnectionType == null) && (_VtpSelectorChoice != null) && (_VtpSelectorChoice == VtpConnectionSelector.eResult.SSL))
                            {
                                cynotor.ng.logtrace.Trace(0, "SSL connection failed, trying VTP");
                                _VtpSelectorChoice = VtpConnectionSelector.eResult.VTP;
                                context.BeginConnect();
                                return;
                            }
                            cynotor.ng.logtrace.Trace(0, "All connection attempts failed");
                            context.state = StateNull.Instance;
                            if (context.ConnectErrorEvent != null)
                            {
                                context.ConnectErrorEvent(this, new ConnectErrorEventArgs(Description));
                            }
                        }
                    }
                }
            }

            private static readonly StateConnecting _instance = new StateConnecting();
        }

        private class StateConnected : State
        {
            internal static StateConnected Instance { get { return _instance; } }

            internal override void Cancel(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    context.CancelEverything();
                    context.state = StateNull.Instance;
                }
            }

            internal override void Reconnect(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    context.CancelEverything();
                    if (_CustomConnectionType == null)
                    {
                        context.StartTesting(false);
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Testing;
                        context.state = StateTesting.Instance;
                    }
                    else
                    {
                        context.BeginConnect();
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                        context.state = StateConnecting.Instance;
                    }
                    if (context.DisconnectedEvent != null)
                    {
                        context.DisconnectedEvent(this, new EventArgs());
                    }
                }
            }

            internal override void Data(Connection context, byte[] Data, int Offset, int Count)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // The message is decoded into the shared singleton that the Send methods clear
                    // and refill. All fields must be read before SendAckResponse below, which
                    // reuses that instance.
                    if (VoipClientAndConnectionServerMessage.Instance.Decode(Data, Offset, Count))
                    {
                        cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "VoipClientAndConnectionServerMessage", VoipClientAndConnectionServerMessage.Instance);
                        if (VoipClientAndConnectionServerMessage.Instance.ieErrorServerMessage.Present)
                        {
                            ErrorServerInfo.Instance.StoreErrorServerMessage(VoipClientAndConnectionServerMessage.Instance.ieErrorServerMessage.mMessage.Value);
                        }
                        if (VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Present)
                        {
                            // Sessions are looked up only when the id was not created by the
                            // sender; inbound sessions are ignored, so sess stays null and no
                            // callback runs.
                            if (VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.ieSessionId.Present)
                            {
                                Portal.Session sess = null;
                                if (!VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.ieSessionId.m_bIdCreatedBySender)
                                {
                                    sess = Portal.SessionList.Instance.Get(context, VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.ieSessionId.m_uiId);
                                }
                                else
                                {
                                    // Just ignore it
                                    cynotor.ng.logtrace.Trace(0, "Ignore inbound sessions");
                                }

                                if ((sess != null) && (VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.ieMessageType.Present))
                                {
                                    switch (VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.ieMessageType.m_eMessageType.Value)
                                    {
                                        // A failed or stopped session is removed after its
                                        // callback, so the callback can still use the session.
                                        case Messages.PortalMessage.MessageType.EMessageType.RECEIVEFAILED:
                                            if (VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.ieFailDescription.Present)
                                            {
                                                sess._Interface.ISessionFailed(sess, sess._ClientReference, VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.ieFailDescription.m_sDescription.Value);
                                            }
                                            else
                                            {
                                                sess._Interface.ISessionFailed(sess, sess._ClientReference, "No description received");
                                            }
                                            Portal.SessionList.Instance.Remove(sess);
                                            break;

                                        case Messages.PortalMessage.MessageType.EMessageType.RECEIVESTOPPED:
                                            if (VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.iePayload.Present)
                                            {
                                                sess._Interface.ISessionStopped(sess, sess._ClientReference, VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.iePayload.Data);
                                            }
                                            else
                                            {
                                                sess._Interface.ISessionStopped(sess, sess._ClientReference, null);
                                            }
                                            Portal.SessionList.Instance.Remove(sess);
                                            break;

                                        // A RECEIVE without payload throws, which leaves Data
                                        // before the error-server message is cleared and before
                                        // any ack is sent.
                                        case Messages.PortalMessage.MessageType.EMessageType.RECEIVE:
                                            if (VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.iePayload.Present)
                                            {
                                                sess._Interface.ISessionMessage(sess, sess._ClientReference, VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message.Value.iePayload.Data);
                                            }
                                            else
                                            {
                                                throw new Exception("No endpoint message");
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (context.MessageEvent != null)
                            {
                                MessageEventArgs e = new MessageEventArgs(VoipClientAndConnectionServerMessage.Instance);
                                context.MessageEvent(this, e);
                            }
                        }
                        // The stored error-server message is kept only while this one message is
                        // being dispatched.
                        ErrorServerInfo.Instance.ClearErrorServerMessage();
                        
                        // The ack is sent last because it clears the shared message instance.
                        if (VoipClientAndConnectionServerMessage.Instance.ieAckRequest.Present)
                        {
                            cynotor.ng.logtrace.Trace("Ack request received... answer it");
                            context.SendAckResponse();
                        }
                    }
                    else
                    {
                        throw new Exception("Unable to decode message");
                    }
                }
            }

            /// <summary>
            /// A drop of an established link stops what is left of it (the VTP client, a pending
            /// retest), reports Disconnected and returns to Null; it does not reconnect here.
            /// </summary>
            internal override void ConnectError(Connection context, string Description)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    context.CancelConnect();
                    vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Null;
                    context.state = StateNull.Instance;
                    if (context.DisconnectedEvent != null)
                    {
                        context.DisconnectedEvent(this, new EventArgs());
                    }
                }
            }

            internal override void RetestTimerExpired(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // The call-active retry timer uses _SystemReferenceVtpTimer too, so its expiry
                    // comes back here and the retest is tried again once calls have ended.
                    if (Session.Call.Voip.NumberOfStartedCalls == 0)
                    {
                        context.StartTesting(true);
                    }
                    else
                    {
                        cynotor.ng.logtrace.Trace("Calls busy, do not start a test restest in a few moments");
                        context.StartConnectRetryWhenCallActiveTimer();
                    }
                }
            }

            internal override void TestingFinished(Connection context, VtpConnectionSelector.eResult testResult)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    _TestIfTcpPossibleCount++;

                    switch (testResult)
                    {
                        case VtpConnectionSelector.eResult.VTP:
                            cynotor.ng.logtrace.Trace("Already connected to VTP, no need to reconnect");
                            // _TestIfTcpPossibleCount is static and counts finished retests while
                            // connected over VTP. With _VtpTryConnectTcpMaxRetries at 2, the first
                            // result (count 1) schedules one more retest, and the second (count 2)
                            // stops retesting until a cancel path resets the counter.
                            if (_TestIfTcpPossibleCount < _VtpTryConnectTcpMaxRetries)
                            {
                                context.StartConnectionSelectorTimer();
                            }
                            break;

                        // A retest found SSL usable, so the VTP link is torn down and SSL is
                        // started. This only happens while no call is active, because dropping the
                        // link mid-call would cut it; otherwise the check is retried on the
                        // shorter call-active timer.
                        case VtpConnectionSelector.eResult.SSL:
                            _VtpSelectorChoice = testResult;
                            if (Session.Call.Voip.NumberOfStartedCalls == 0)
                            {
                                context.CancelEverything();
                                context.BeginConnect();
                                vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                                context.state = StateConnecting.Instance;
                                if (context.DisconnectedEvent != null)
                                {
                                    context.DisconnectedEvent(this, new EventArgs());
                                }
                            }
                            else
                            {
                                context.StartConnectRetryWhenCallActiveTimer();
                            }
                            break;
                    }
                }
            }

            internal override void ReconnectTimerExpired(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (Session.Call.Voip.NumberOfStartedCalls == 0)
                    {
                        context.CancelEverything();
                        context.BeginConnect();
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                        context.state = StateConnecting.Instance;
                        if (context.DisconnectedEvent != null)
                        {
                            context.DisconnectedEvent(this, new EventArgs());
                        }
                    }
                    else
                    {
                        context.StartConnectRetryWhenCallActiveTimer();
                    }
                }
            }

            private static readonly StateConnected _instance = new StateConnected();
        }

        private class StateWaiting : State
        {
            internal static StateWaiting Instance { get { return _instance; } }
            internal override void Cancel(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (context._SystemReferenceReconnectTimer != null)
                    {
                        cynotor.ng.timersv2.Cancel(context._SystemReferenceReconnectTimer);
                    }
                    if (context._SystemReferenceVtpTimer != null)
                    {
                        cynotor.ng.timersv2.Cancel(context._SystemReferenceVtpTimer);
                    }
                    // The static retest counter is reset so a later VTP connection gets its full
                    // retest allowance.
                    _TestIfTcpPossibleCount = 0;
                    context._SystemReferenceReconnectTimer = null;
                    context._SystemReferenceVtpTimer = null;
                    context.state = StateNull.Instance;
                }
            }

            internal override void ReconnectTimerExpired(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (_CustomConnectionType == null)
                    {
                        context.StartTesting(false);
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Testing;
                        context.state = StateTesting.Instance;
                    }
                    else
                    {
                        // ALVIZA has special connection type, skip testing
                        context.BeginConnect();
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                        context.state = StateConnecting.Instance;
                    }
                }
            }

            internal override void Reconnect(Connection context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (context._SystemReferenceReconnectTimer != null)
                    {
                        cynotor.ng.timersv2.Cancel(context._SystemReferenceReconnectTimer);
                    }
                    if (context._SystemReferenceVtpTimer != null)
                    {
                        cynotor.ng.timersv2.Cancel(context._SystemReferenceVtpTimer);
                    }
                    _TestIfTcpPossibleCount = 0;
                    context._SystemReferenceReconnectTimer = null;
                    context._SystemReferenceVtpTimer = null;
                    if (_CustomConnectionType == null)
                    {
                        context.StartTesting(false);
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Testing;
                        context.state = StateTesting.Instance;
                    }
                    else
                    {
                        // ALVIZA has special connection type, skip testing
                        context.BeginConnect();
                        vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                        context.state = StateConnecting.Instance;
                    }
                }
            }
            private static readonly StateWaiting _instance = new StateWaiting();
        }

        public enum ConnectionTypeEnum { Tcp, Ssl, Vtp }

        /// <summary>
        /// These settings are static, so they are shared by every Connection instance.
        /// </summary>
        private static int _DefaultConnectionServerPort = 443;
        /// <summary>
        /// Delay before retesting while connected over VTP.
        /// </summary>
        private static uint _VtpTryConnectTcpTimeoutMilliSeconds = 30000;        // 30 seconds
        /// <summary>
        /// Shorter delay used while a call blocks a retest or switch.
        /// </summary>
        private static uint _VtpTryConnectRetryWhenCallTimeoutMs = 10000;        // 10 seconds
        private static uint _VtpTryConnectTcpMaxRetries = 2;                         // Try VTP conneciton only two times (start and when call is disconnected)
        private static uint _TestIfTcpPossibleCount = 0;

        /// <summary>
        /// Number of SSL starts allowed before falling back to VTP.
        /// </summary>
        private static int _MaxSslConnectionAttempts = 3;

        internal event ConnectErrorEventHandler ConnectErrorEvent;
        internal event EventHandler ConnectedEvent;
        internal event EventHandler DisconnectedEvent;
        internal event MessageEventHandler MessageEvent;

        private static string _DefaultConnectionServerAddress;

        private State _previousState = StateNull.Instance;
        private State _State = StateNull.Instance;
        private static string _CustomConnectionServerAddress = null;
        private static int? _CustomConnectionServerPort = null;
        private static ConnectionTypeEnum? _CustomConnectionType = null;
        private static string _CustomVTPProxy = null;
        private static string _CustomServiceProcessor = null;
        private static VtpConnectionSelector.eResult? _VtpSelectorChoice = null;

        private int SslConnectionAttempts = 0;

        // System references
        private object _TcpClient = null;
        private object _TcpConnection = null;
        private object _SslClient = null;
        private object _SslConnection = null;
        private object _VtpClient = null;
        private object _VtpConnection = null;
        private object _SystemReferenceReconnectTimer = null;
        private object _SystemReferenceVtpTimer = null;
        private object _SystemReferenceVtpSelector = null;

        internal Connection()
        {
            // not used in ALVIZA
            AutoReconnect = false;
            _DefaultConnectionServerAddress = null;
        }

        public void SetConnectionParameters(string ConnectionServerAddress, int? ConnectionServerPort, ConnectionTypeEnum? ConnectionType, string CustomVtpProxy, string CustomServiceProcessor)
        {

            // This must be set in the right order, because if _CustomConectionType is set, the connection selector test is not started
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "ConnectionServerAddress", ConnectionServerAddress);
                cynotor.ng.logtrace.TraceFunctionParameter(0, "ConnectionServerPort   ", ConnectionServerPort);
                cynotor.ng.logtrace.TraceFunctionParameter(0, "ConnectionType         ", ConnectionType);
                cynotor.ng.logtrace.TraceFunctionParameter(0, "CustomVtpProxy         ", CustomVtpProxy);
                cynotor.ng.logtrace.TraceFunctionParameter(0, "CustomServiceProcessor ", CustomServiceProcessor);
                // Reconnect runs only when a value actually changed. The fields are assigned
                // before it because the states read _CustomConnectionType to decide between
                // testing and connecting directly.
                if ((_CustomConnectionServerAddress != ConnectionServerAddress)
                    || (_CustomConnectionServerPort != ConnectionServerPort)
                    || (_CustomConnectionType != ConnectionType)
                    || (_CustomVTPProxy != CustomVtpProxy)
                    || (_CustomServiceProcessor != CustomServiceProcessor))
                {
                    _CustomConnectionServerAddress = ConnectionServerAddress;
                    _CustomConnectionServerPort = ConnectionServerPort;
                    _CustomConnectionType = ConnectionType;
                    _CustomVTPProxy = CustomVtpProxy;
                    _CustomServiceProcessor = CustomServiceProcessor;
                    state.Reconnect(this);
                }
            }

        }

        public void Init(string DefaultConnectionServerAddress)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "DefaultConnectionServerAddress", DefaultConnectionServerAddress);
                _DefaultConnectionServerAddress = DefaultConnectionServerAddress;
            }
        }

        public static string ConnectionServerAddress
        {
            get
            {
                // A configured address overrides the one given to Init.
                if (_CustomConnectionServerAddress == null)
                {
                    return _DefaultConnectionServerAddress;
                }
                return _CustomConnectionServerAddress;
            }
        }

        public static int ConnectionServerPort
        {
            get
            {
                // Without a configured port the default 443 is used.
                if (_CustomConnectionServerPort == null)
                {
                    return _DefaultConnectionServerPort;
                }
                return (int)_CustomConnectionServerPort;
            }
        }

        public static ConnectionTypeEnum ConnectionType
        {
            get
            {
                // Precedence is the configured type first, then the selector result, then Ssl when
                // neither is set.
                if (_CustomConnectionType != null)
                {
                    return (ConnectionTypeEnum)_CustomConnectionType;
                }
                if (_VtpSelectorChoice != null)
                {
                    switch ((VtpConnectionSelector.eResult)_VtpSelectorChoice)
                    {
                        case VtpConnectionSelector.eResult.VTP:
                            return ConnectionTypeEnum.Vtp;
                        case VtpConnectionSelector.eResult.SSL:
                            return ConnectionTypeEnum.Ssl;
                        default:
                            throw new InvalidOperationException("Impossible option");
                    }
                }
                return ConnectionTypeEnum.Ssl;
            }
        }

        public static string ServiceProcessor
        {
            get
            {
                return _CustomServiceProcessor;
            }
        }

        public bool IsConnected
        {
            get
            {
                return state == StateConnected.Instance;
            }
        }

        internal bool AutoReconnect { get; set; }

        public void Start()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                SslConnectionAttempts = 0;
                state.Start(this);
                return;
            }
        }

        public void Cancel()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                SslConnectionAttempts = 0;
                state.Cancel(this);
                return;
            }
        }

        public void Reconnect()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                SslConnectionAttempts = 0;
                state.Reconnect(this);
                return;
            }
        }

        /// <summary>
        /// Each Send overload clears the shared message instance, sets one element present and
        /// sends it, so overloads must not be interleaved with decoding.
        /// </summary>
        internal void Send(Messages.UserAccountMessage Message)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VoipClientAndConnectionServerMessage.Instance.Clear();
                VoipClientAndConnectionServerMessage.Instance.ieUserAccountMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieUserAccountMessage.Message = Message;
                Send(VoipClientAndConnectionServerMessage.Instance);
                return;
            }
        }
        
        internal void Send(Messages.AdditionalCynotorVoipSignalingMessage M1, Messages.SimpleCallControlMessage M2)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VoipClientAndConnectionServerMessage.Instance.Clear();
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Message = M1;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieSimpleCallControlMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieSimpleCallControlMessage.Message = M2;
                Send(VoipClientAndConnectionServerMessage.Instance);
                return;
            }
        }

        internal void Send(Messages.AdditionalCynotorVoipSignalingMessage M1, Messages.SimpleCallControlMessage M2, Messages.AdditionalCallControlVoipBearerMessage M3)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VoipClientAndConnectionServerMessage.Instance.Clear();
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Message = M1;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieSimpleCallControlMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieSimpleCallControlMessage.Message = M2;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieAdditionalCallControlVoipBearerMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieAdditionalCallControlVoipBearerMessage.Message = M3;
                Send(VoipClientAndConnectionServerMessage.Instance);
                return;
            }
        }

        internal void Send(Messages.AdditionalCynotorVoipSignalingMessage Message)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VoipClientAndConnectionServerMessage.Instance.Clear();
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Message = Message;
                Send(VoipClientAndConnectionServerMessage.Instance);
                return;
            }
        }

        internal void Send(Messages.Phone2PhoneMessage Message)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VoipClientAndConnectionServerMessage.Instance.Clear();
                VoipClientAndConnectionServerMessage.Instance.iePhone2PhoneMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.iePhone2PhoneMessage.Message = Message;
                Send(VoipClientAndConnectionServerMessage.Instance);
                return;
            }
        }

        internal void Send(Messages.GsmProxyMessage Message)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VoipClientAndConnectionServerMessage.Instance.Clear();
                VoipClientAndConnectionServerMessage.Instance.ieLocalAccessMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieLocalAccessMessage.Message = Message;
                Send(VoipClientAndConnectionServerMessage.Instance);
                return;
            }
        }

        internal void Send(Messages.SmsMessage Message)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VoipClientAndConnectionServerMessage.Instance.Clear();
                VoipClientAndConnectionServerMessage.Instance.ieSmsMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.ieSmsMessage.Message = Message;
                Send(VoipClientAndConnectionServerMessage.Instance);
                return;
            }
        }

        internal void Send(Messages.PortalMessage Message)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VoipClientAndConnectionServerMessage.Instance.Clear();
                VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Present = true;
                VoipClientAndConnectionServerMessage.Instance.iePortalMessage.Message = Message;
                Send(VoipClientAndConnectionServerMessage.Instance);
                return;
            }
        }

        internal void SendAckResponse()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VoipClientAndConnectionServerMessage.Instance.Clear();
                VoipClientAndConnectionServerMessage.Instance.ieAckResponse.Present = true;
                Send(VoipClientAndConnectionServerMessage.Instance);
                return;
            }
        }

        /// <summary>
        /// Every outgoing message gets the version range stamped in before encoding.
        /// </summary>
        internal void Send(Messages.VoipClientAndConnectionServerMessage message)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                message.ieALVIZAVersion.Present = true;
                message.ieALVIZAVersion.m_iVersionMax = Convert.ToInt32(vccb.EVCCBVersion.VersionMax);
                message.ieALVIZAVersion.m_iVersionMin = Convert.ToInt32(vccb.EVCCBVersion.VersionMin);

                cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "VoipClientAndConnectionServerMessage", message);
                message.Encode();
                Send(message.EncodedBuffer, message.EncodedBufferSize);
                return;
            }
        }

        internal void StartConnectRetryWhenCallActiveTimer()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                cynotor.ng.timersv2.Start(_VtpTryConnectRetryWhenCallTimeoutMs, this, null, out _SystemReferenceVtpTimer);
                return;
            }
        }

        internal void StartConnectionSelectorTimer()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                cynotor.ng.timersv2.Start(_VtpTryConnectTcpTimeoutMilliSeconds, this, null, out _SystemReferenceVtpTimer);
                return;
            }
        }

        internal void StartAutoReconnectTimer()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Reconnect delay of 10000 ms, i.e. 10 seconds.
                cynotor.ng.timersv2.Start(10000, this, null, out _SystemReferenceReconnectTimer);
                return;
            }
        }

        private void Send(byte[] data, int dataSize)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "datasize      ", dataSize);
                // Transports are tried in the order TCP, SSL, VTP; only one is expected to be set
                // at a time. With none set, this throws.
                if (_TcpConnection != null)
                {
                    cynotor.ng.logtrace.Trace("Via TCP");
                    cynotor.ng.connections.tcp.connection.Send(_TcpConnection, data, 0, dataSize);
                    return;
                }
                if (_SslConnection != null)
                {
                    cynotor.ng.logtrace.Trace("Via SSL");
                    cynotor.ng.connections.ssl.connection.Send(_SslConnection, data, 0, dataSize);
                    return;
                }
                if (_VtpConnection != null)
                {
                    cynotor.ng.logtrace.Trace("Via VTP");
                    cynotor.ng.connections.vtp.connectionserver.Send(_VtpConnection, data, 0, dataSize);
                    return;
                }
                throw new Exception("No connection available to send to");
            }
        }

        /// <summary>
        /// Every transition goes through this setter and it throws when the new state equals the
        /// current one, so a handler that stays in its state must not assign it again. Entering
        /// Connecting also sets the shared connection status, so that status is kept even where a
        /// caller forgets to set it.
        /// </summary>
        private State state
        {
            get { return _State; }
            set
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    cynotor.ng.logtrace.TraceFunctionParameter(0, "Old state", _State);
                    cynotor.ng.logtrace.TraceFunctionParameter(0, "New state", value);
                    _previousState = _State;
                    if (_State != value)
                    {
                        _State = value;
                        if (_State == StateConnecting.Instance)
                        {
                            vccb.state.ConnectionState = Cynotor.Vccb.State.ConnectionStateEnum.Connecting;
                        }
                    }
                    else
                    {
                        throw new Exception("Huh, a statechange without a change...");
                    }
                    return;
                }
            }
        }

        #region TCP Client related
        void Cynotor.Ng.Connections.Tcp.IClient.Success(object systemReferenceClient, object clientReferenceClient, object systemReferenceConnection, out IConnection interfaceConnection, ref object clientReferenceConnection)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _TcpConnection = systemReferenceConnection;
                state.Connected(this, ConnectionTypeEnum.Tcp);
                interfaceConnection = this;
                _TcpClient = null;
            }
        }

        void Cynotor.Ng.Connections.Tcp.IClient.Failed(object systemReferenceClient, object clientReferenceSender, string description)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _TcpClient = null;
                state.ConnectError(this, description);
            }
        }
        #endregion

        #region TCP Connection related
        void IConnection.Data(object systemReference, object clientReference, byte[] data, int offset, int count)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                state.Data(this, data, offset, count);
            }
        }

        void IConnection.Stopped(object systemReference, object clientReference, bool bAbnormal, string abnormalReason)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "bAbnormal", bAbnormal);
                cynotor.ng.logtrace.TraceFunctionParameter(0, "reason   ", abnormalReason);

                // Only the stream that matches the closed reference is cleared, so a stale stop
                // from an older connection does not wipe the current one.
                if (systemReference == _TcpConnection)
                {
                    _TcpConnection = null;
                    state.ConnectError(this, "Tcp connection was closed");
                }

                if (systemReference == _SslConnection)
                {
                    _SslConnection = null;
                    state.ConnectError(this, "Ssl connection was closed");
                }
            }
        }
        #endregion

        #region SSL Client related
        void Cynotor.Ng.Connections.Ssl.IClient.Success(object SystemReferenceClient, object ClientReferenceClient, object SystemReferenceConnection, out IConnection itfConnection, ref object ClientReferenceConnection)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _SslConnection = SystemReferenceConnection;
                // The connection interface is handed back only after the state has moved to
                // Connected.
                itfConnection = null;
                state.Connected(this, ConnectionTypeEnum.Ssl);
                itfConnection = this;
                ClientReferenceConnection = null;
                _SslClient = null;
            }
        }

        void Cynotor.Ng.Connections.Ssl.IClient.Failed(object systemReferenceClient, object clientReferenceClient, string description)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _SslClient = null;
                state.ConnectError(this, description);
            }
        }
        #endregion

        #region VTP Client related
        void Cynotor.Ng.Connections.Vtp.IClient.Connected(object systemReferenceClient, object clientReferenceClient)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // For VTP, client success only starts the connection-server session; the state
                // becomes Connected when that session reports Connected.
                cynotor.ng.connections.vtp.connectionserver.Start(systemReferenceClient, (Cynotor.Ng.Connections.Vtp.IConnectionServer)this, null, out _VtpConnection);
                return;
            }
        }

        void Cynotor.Ng.Connections.Vtp.IClient.Failed(object systemReferenceClient, object clientReferenceClient, string description)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _VtpClient = null;
                state.ConnectError(this, description);
            }
        }
        #endregion

        #region VTP Connection Server related
        void Cynotor.Ng.Connections.Vtp.IConnectionServer.Connected(object SystemReference, object ClientReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                state.Connected(this, ConnectionTypeEnum.Vtp);
                return;
            }
        }

        void Cynotor.Ng.Connections.Vtp.IConnectionServer.Data(object SystemReference, object ClientReference, byte[] Data, int Offset, int Count)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                state.Data(this, Data, Offset, Count);
                return;
            }
        }

        void Cynotor.Ng.Connections.Vtp.IConnectionServer.Failed(object SystemReference, object ClientReference, string reason)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _VtpConnection = null;
                state.ConnectError(this, reason);
                return;
            }
        }
        #endregion

        #region Timer related
        void Cynotor.Ng.TimersV2.ITimers.Expired(object SystemReference, object ClientReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Each reference is cleared before the state is notified so the handler can start
                // a new timer in the same field without it being overwritten afterwards. Both
                // checks run because either timer may be the one expiring.
                if (SystemReference == _SystemReferenceReconnectTimer)
                {
                    _SystemReferenceReconnectTimer = null;
                    state.ReconnectTimerExpired(this);
                }
                if (SystemReference == _SystemReferenceVtpTimer)
                {
                    _SystemReferenceVtpTimer = null;
                    state.RetestTimerExpired(this);
                }
            }
        }
        #endregion

        #region ConnectionTest related SignalingData
        void IVtpConnectionSelector.IConnectionSelectorResult(object systemReference, object clientReference, VtpConnectionSelector.eResult result)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // The reference is cleared first because the selector has finished and must not be
                // cancelled again.
                _SystemReferenceVtpSelector = null;
                state.TestingFinished(this, result);
            }
        }

        bool IVtpConnectionSelector.IConnectionsIsDataConnectionAvailable()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Used by the selector to detect the no-internet case.
                return NetworkInterface.GetIsNetworkAvailable();
            }


        }
        #endregion

        #region Private methods
        private void StartTesting(Boolean AlsoTestSslConnection = false)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (AlsoTestSslConnection)
                {
                    // With true, the selector also gets the server address and port so it can test
                    // SSL; with false, null and -1 are passed.
                    VtpConnectionSelector.Start(this, this, out _SystemReferenceVtpSelector, ConnectionServerAddress, ConnectionServerPort);
                }
                else
                {
                    VtpConnectionSelector.Start(this, this, out _SystemReferenceVtpSelector, null, -1);
                }
            }
        }

        private void CancelTesting()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VtpConnectionSelector.Cancel(ref _SystemReferenceVtpSelector);
                if (_SystemReferenceVtpTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(ref _SystemReferenceVtpTimer);
                }
                _TestIfTcpPossibleCount = 0;
            }
        }

        /// <summary>
        /// Starts the transport chosen by ConnectionType. SSL starts count toward
        /// _MaxSslConnectionAttempts.
        /// </summary>
        private void BeginConnect()
        {
            using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                switch (ConnectionType)
                {
                    case ConnectionTypeEnum.Ssl:
                        SslConnectionAttempts++;
                        cynotor.ng.logtrace.Trace("Starting SSL connection");
                        cynotor.ng.connections.ssl.client.Start(this, null, out _SslClient, ConnectionServerAddress, ConnectionServerPort, DataProtocol.Tpkt, true, "", "");
                        break;

                    case ConnectionTypeEnum.Tcp:
                        cynotor.ng.logtrace.Trace("Starting TCP connection");
                        cynotor.ng.connections.tcp.client.Start(this, null, out _TcpClient, ConnectionServerAddress, ConnectionServerPort, DataProtocol.Tpkt, "");
                        break;

                    case ConnectionTypeEnum.Vtp:
                        cynotor.ng.logtrace.Trace("Starting VTP connection");
                        if (_CustomVTPProxy != null)
                        {
                            cynotor.ng.connections.vtp.client.Start(this, null, out _VtpClient, vccb._iVtpSettings, _CustomVTPProxy);
                        }
                        else
                        {
                            cynotor.ng.connections.vtp.client.Start(this, null, out _VtpClient, vccb._iVtpSettings, null);
                        }
                        break;

                    default:
                        throw new Exception("Unsupported ConnectionType used");
                }
            }

        }

        /// <summary>
        /// Stops pending connect attempts and any probing or retest timer; established TCP and SSL
        /// streams are left to CancelEverything.
        /// </summary>
        private void CancelConnect()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (_SslClient != null)
                {
                    cynotor.ng.connections.ssl.client.Cancel(_SslClient);
                    _SslClient = null;
                }
                if (_TcpClient != null)
                {
                    cynotor.ng.connections.tcp.client.Cancel(_TcpClient);
                    _TcpClient = null;
                }
                if (_VtpClient != null)
                {
                    cynotor.ng.connections.vtp.client.Cancel(ref _VtpClient);
                }
                if (_VtpConnection != null)
                {
                    cynotor.ng.connections.vtp.connectionserver.Cancel(ref _VtpConnection);
                }
                if (_SystemReferenceVtpSelector != null)
                {
                    VtpConnectionSelector.Cancel(ref _SystemReferenceVtpSelector);
                }
                if (_SystemReferenceVtpTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferenceVtpTimer);
                }
                _SystemReferenceVtpTimer = null;
                _TestIfTcpPossibleCount = 0;
            }
        }

        /// <summary>
        /// Stops every stream, client and timer and resets the retest counter, leaving nothing that
        /// can call back into the state machine.
        /// </summary>
        private void CancelEverything()
        {
            using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (_SslConnection != null)
                {
                    cynotor.ng.connections.ssl.connection.Cancel(_SslConnection);
                    _SslConnection = null;
                    cynotor.ng.logtrace.Trace("ssl connection canceled");
                }
                if (_TcpConnection != null)
                {
                    cynotor.ng.connections.tcp.connection.Cancel(_TcpConnection);
                    _TcpConnection = null;
                    cynotor.ng.logtrace.Trace("tcp connection canceled");
                }
                if (_VtpClient != null)
                {
                    cynotor.ng.connections.vtp.client.Cancel(ref _VtpClient);
                    cynotor.ng.logtrace.Trace("vtp client canceled");
                }
                if (_VtpConnection != null)
                {
                    cynotor.ng.connections.vtp.connectionserver.Cancel(ref _VtpConnection);
                    cynotor.ng.logtrace.Trace("vtp connection server session canceled");
                }
                if (_SystemReferenceVtpSelector != null)
                {
                    VtpConnectionSelector.Cancel(ref _SystemReferenceVtpSelector);
                }
                if (_SystemReferenceVtpTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(ref _SystemReferenceVtpTimer);
                    cynotor.ng.logtrace.Trace("vtp retest timer canceled");
                }
                if (_SystemReferenceReconnectTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(ref _SystemReferenceReconnectTimer);
                    cynotor.ng.logtrace.Trace("reconnect timer canceled");
                }
                _TestIfTcpPossibleCount = 0;

            }
        }
        #endregion // Private methods

        public object GetVtpClient()
        {
            return _VtpClient;
        }

    }
}
