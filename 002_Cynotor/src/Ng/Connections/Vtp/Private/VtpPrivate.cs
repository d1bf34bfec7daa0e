/*
 * Manages one client connection to a VTP proxy by forwarding events to a swappable state object.
 * Public calls, SSL callbacks, protocol callbacks, timer expiries and emergency proxy retrieval
 * results all arrive here, point the current state's Context at this object and call the matching
 * state method. The state then calls back into the helpers here to connect or drop the SSL link,
 * run a PAS info session, probe the proxy with echo packets and judge the results, start or stop
 * the five timers, and notify the client or the statistics collector. Open VTP sessions are
 * tracked per channel in a dictionary that is emptied whenever the SSL link is lost or reports an
 * error.
 */
namespace Cynotor.Ng.Connections.Vtp.Private
{
    using System;
    using System.Collections.Generic;
    using Cynotor.Ng.LogTrace;
    using Cynotor.Ng.TimersV2;
    using State=Cynotor.Ng.Connections.Vtp.proxy.State;
    using VtpSettings=Cynotor.Ng.Connections.Vtp.proxy.VtpSettings;
    using ProxySelection=Cynotor.Ng.Connections.Vtp.proxy.ProxySelection;
    using ProxyStatistics=Cynotor.Ng.Connections.Vtp.Private.Statistics.ProxyStatistics;
    using PasClientMessage=Cynotor.Ng.Connections.Vtp.messages.PasClientMessage;
    using StateIdle=Cynotor.Ng.Connections.Vtp.proxy.StateIdle;
    using StateProxyOperational=Cynotor.Ng.Connections.Vtp.proxy.normal.StateProxyOperational;
    using PasSession=Cynotor.Ng.Connections.Vtp.Sessions.PasSession;
    using StateProxyConnecting=Cynotor.Ng.Connections.Vtp.proxy.normal.StateProxyConnecting;
    using StateEmergencyConnecting=Cynotor.Ng.Connections.Vtp.proxy.emergency.StateEmergencyConnecting;
    using StateEnforcedConnecting=Cynotor.Ng.Connections.Vtp.proxy.enforced.StateEnforcedConnecting;

    // Nothing can be private due to generated wrapper assembly
    public class VtpPrivate : ITimers, IVtpSession, IProxyRetrieverInterface
    {
        /// <summary>
        /// Protocol codec created in the constructor with this object passed to it. It decodes
        /// every buffer read from the SSL link and is used here to send the identify and echo
        /// requests.
        /// </summary>
        public VtpClientProtocol VtpClientProtocol { get; private set; }
        /// <summary>
        /// Proxy passed to the last tryConnectToProxy call, and null until then. The statistics
        /// reports, the PAS request and the probe evaluation all read its Address and ServiceName,
        /// so they depend on a connect attempt having set it.
        /// </summary>
        public VtpSettings.Proxy CurrentProxy { get; private set; }
        /// <summary>
        /// Proxy selection built from the settings. DNS lookups, client settings, saved PAS
        /// responses and the usable and reset notifications all go through it.
        /// </summary>
        public ProxySelection ProxySelection { get; private set; }
        /// <summary>
        /// Shared retriever taken from ProxyRetriever.Instance and used only for the emergency
        /// proxy lookup.
        /// </summary>
        public ProxyRetriever ProxyRetriever { get; private set; }
        /// <summary>
        /// The SSL connection's own reference, the same value passed to the protocol on every send
        /// and receive.
        /// </summary>
        public object ConnectionReference { get { return _SslConnection.SystemReferenceConnection; } }

        // Constants
        private const Int32 MIN_PROXY_PROBE_MAX_ALLOWED_DELAY_MS = 10;
        /// <summary>
        /// Probe limits. Each MIN/DEF/MAX triple gives the value used when a client setting is
        /// missing or "-1", and the range a parsed setting is clamped into. Delays are in
        /// milliseconds and the payload is in bytes.
        /// </summary>
        private const Int32 DEF_PROXY_PROBE_MAX_ALLOWED_DELAY_MS = 750;
        private const Int32 MAX_PROXY_PROBE_MAX_ALLOWED_DELAY_MS = 20000;
        private const Int32 MIN_PROXY_PROBE_MAX_ALLOWED_ROUNDTRIP_MS = 20;
        private const Int32 DEF_PROXY_PROBE_MAX_ALLOWED_ROUNDTRIP_MS = 1000;
        private const Int32 MAX_PROXY_PROBE_MAX_ALLOWED_ROUNDTRIP_MS = 20000;
        private const Int32 MIN_PROXY_NUMBER_OF_PROBE_PACKETS = 1;
        private const Int32 DEF_PROXY_NUMBER_OF_PROBE_PACKETS = 50;
        private const Int32 MAX_PROXY_NUMBER_OF_PROBE_PACKETS = 3000;
        private const Int32 MIN_PROXY_PROBE_PAYLOAD_BYTES = 1;
        private const Int32 DEF_PROXY_PROBE_PAYLOAD_BYTES = 36;
        private const Int32 MAX_PROXY_PROBE_PAYLOAD_BYTES = 1024;

        // Default jitter deviation factor (percentage)
        private const Int32 PROXY_DEVIATION_FACTOR_DEFAULT = 250;      // 25%

        // When estimated (as average) delay is less than sub 300ms, use this factor (percentage)
        private const Int32 PROXY_DEVIATION_FACTOR_SUB300 = 375;       // 37.5%

        // When estimated (as average) delay is less than sub 150ms, use this factor (percentage)
        private const Int32 PROXY_DEVIATION_FACTOR_SUB150 = 500;       // 50%

        /// <summary>
        /// checkRetryPasSession increments its counter before comparing with this value, so its
        /// first two calls return true and the third returns false.
        /// </summary>
        private const Int32 MAX_PAS_SESSION_RETRIES = 3;
        /// <summary>
        /// Timer periods in milliseconds, each passed to timersv2.Start by the matching start
        /// method. The echo period spaces the probe packets, so 50 packets take roughly one second
        /// to send.
        /// </summary>
        private const Int32 CONNECT_RESULT_TIMEOUT = 10000;         // 10 seconds
        private const Int32 SESSION_RETRY_TIMEOUT = 5000;           // 5 seconds
        private const Int32 PAS_RESPONSE_TIMEOUT = 5000;            // 5 seconds
        private const Int32 IDLE_REPORT_TIMEOUT = 10;               // 10 ms
        private const Int32 ECHO_TIMEOUT = 20;                      // 20 ms

        // ITimers
        void ITimers.Expired(Object systemReference, Object clientReference)
        {
            // Finds the timer by reference identity among the five stored handles. The matching
            // field is cleared before the state is told, so a later stop call finds null and does
            // not cancel a timer that has already fired. A handler that restarts the same timer
            // also stores a fresh handle this way.
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "Expired"))
            {
                // Timers can be expired before cancel is performed, take care!
                if (systemReference == _SystemReferenceConnectTimer)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "ConnectTimer fired");
                    _SystemReferenceConnectTimer = null;
                    // The states are the static Instance objects compared against elsewhere in
                    // this class. Context is therefore set before every state call so the state
                    // acts on this connection, and the same pair of lines recurs in each
                    // dispatcher below.
                    _State.Context = this;
                    _State.connectTimerFired();
                }
                else if (systemReference == _SystemReferenceIdleReportTimer)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "IdleReportTimer fired");
                    _SystemReferenceIdleReportTimer = null;
                    _State.Context = this;
                    // Whatever reason was given to startIdleReportTimer, this expiry always hands
                    // the state the fixed text "No internet".
                    _State.idleReportTimerFired("No internet");
                }
                else if (systemReference == _SystemReferencePasResponseTimer)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "PasResponseTimer fired");
                    _SystemReferencePasResponseTimer = null;
                    _State.Context = this;
                    _State.pasResponseTimerFired();
                }
                else if (systemReference == _SystemReferenceSessionRetryTimer)
                {
                    _SystemReferenceSessionRetryTimer = null;
                    _State.Context = this;
                    _State.sessionRetryTimerFired();
                }
                else if (systemReference == _SystemReferenceEchoTimer)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "EchoTimer fired");
                    _SystemReferenceEchoTimer = null;
                    _State.Context = this;
                    _State.echoTimerFired();
                }
                else
                {
                    // A handle that matches no field is only logged. This happens when its field
                    // was already cleared or was replaced by a newer start.
                    cynotor.ng.logtrace.Log("Unknown timer fired");
                }
            }
        }

        // State
        private State _State = null;

        // connection properties
        private SslConnection _SslConnection = null;
        /// <summary>
        /// Handles returned by timersv2.Start. A non-null value means that timer was started and
        /// has neither expired nor been stopped.
        /// </summary>
        private Object _SystemReferenceConnectTimer = null;
        private Object _SystemReferencePasResponseTimer = null;
        private Object _SystemReferenceIdleReportTimer = null;
        private Object _SystemReferenceSessionRetryTimer = null;
        private Object _SystemReferenceEchoTimer = null;

        // public announcements
        private IClient _VtpItf;

        // settings
        private ISettings _Setting;
        /// <summary>
        /// Proxy supplied at construction and passed to the state on every start call.
        /// </summary>
        private String _ManualSetVtpProxy;

        // parameters given in @start by client - which must be preserved and sent at completion, etc
        private Object _ClientReference = null;
        /// <summary>
        /// Set by notifyProxyConnect and cleared again by a connect error or a disconnect
        /// notification.
        /// </summary>
        private Boolean _ConnectNotified = false;

        /// <summary>
        /// Handle of the emergency proxy retrieval. While it is null, StartGettingEmergencyProxy
        /// starts a new retrieval; otherwise it asks for the next attempt.
        /// </summary>
        public Object ProxyRetrieverSystemReference = null;

        internal VtpPrivate(IClient vtpItf, ISettings iSetting, String vtpProxy, Object clientReference)
        {
            // Stores the client callbacks and settings and builds the SSL connection and protocol
            // with this object passed to each. It then begins in the idle state with no current
            // proxy, so nothing connects until start is called.
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, ".ctor"))
            {
                _ManualSetVtpProxy = vtpProxy;
                _ClientReference = clientReference;
                _Setting = iSetting;
                _VtpItf = vtpItf;
                _SslConnection = new SslConnection(this);
                VtpClientProtocol = new VtpClientProtocol(this);
                ProxySelection = new ProxySelection(iSetting);
                ProxyRetriever = ProxyRetriever.Instance;
                _State = StateIdle.Instance;
                CurrentProxy = null;
            }
        }

        public void start()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "start"))
            {
                // Clears the stopped flag that sslError checks, then lets the current state begin
                // with the manually set proxy.
                _Stopped = false;

                _State.Context = this;
                _State.start(_ManualSetVtpProxy);
            }
        }

        public void cancel()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "cancel"))
            {
                // Don't notify client after cancel, but notify servers
                _ClientReference = null;
                _VtpItf = null;

                // The state's cancel runs after the client fields are nulled, so any notification
                // it triggers skips the client. _Stopped is set only afterwards, so sslError calls
                // made during the state's cancel are still passed to the state.
                _State.Context = this;
                _State.cancel();

                _Stopped = true;
            }
        }

        public VtpSettings.Dns getDnsRecord(String host)
        {
            VtpSettings.Dns res;
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "getDnsRecord"))
            {
                // Delegates the lookup to the proxy selection.
                res = ProxySelection.getDnsRecord(host);
            }
            return res;
        }

        public void stopCompleted()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "stopCompleted"))
            {
                // Resets the proxy selection's search once a stop has completed.
                ProxySelection.proxySearchReset();
            }
        }

        public Boolean tryConnectToProxy(VtpSettings.Proxy proxy)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "tryConnectToProxy"))
            {
                // Records the proxy before connecting so that later reports and the PAS request
                // name it.
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Proxy = {0}", proxy);

                // Set current proxy
                CurrentProxy = proxy;

                // The result of the connect attempt arrives later through sslConnected or
                // sslError. The true returned below only means the attempt was issued, and this
                // method returns true on every call.
                _SslConnection.connect(proxy);
            }

            return true;
        }

        public void disconnectFromProxy(String reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "disconnectFromProxy"))
            {
                // The reason is only traced and is not passed to the connection.
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Reason = {0}", reason);
                _SslConnection.disconnect(false);
            }
        }

        public void sslConnected()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sslConnected"))
            {
                // Identifies the client to the proxy with the version numbers and the application
                // name plus a platform suffix. This happens before the state hears of the
                // connection, so the identify message goes out ahead of anything the state sends.
                VtpClientProtocol.txIdentify(_SslConnection.SystemReferenceConnection,
                                             cynotor.ng.ApplicationMajorVersion,
                                             cynotor.ng.ApplicationMinorVersion,
                                             cynotor.ng.ApplicationBuildNumber,
                                             cynotor.ng.ApplicationName+" WP/WinRt");

            
                _State.Context = this;
                _State.connected();
            }
        }

        public void sslDisconnected(Boolean SignalState)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sslDisconnected"))
            {
                // Every VTP session is forgotten and the protocol is told the connection is gone.
                // The state hears of the disconnect only when it is not idle and the caller passes
                // SignalState, and then with code 0.
                _VtpSessions.Clear();

                VtpClientProtocol.proxyConnectionLost();

                if (_State != StateIdle.Instance)
                {
                    if (SignalState)
                    {
                        _State.Context = this;
                        _State.disconnected(0, "Disconnected");
                    }
                }
            }
        }

        public void sslData(Byte[] buffer, Int32 length)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sslData"))
            {
                VtpClientProtocol.rxDecodeFromProxy(_SslConnection.SystemReferenceConnection, buffer, length);
            }
        }

        public void sslError(String error)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sslError"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Error = {0}", error);

                // Performs the same session and protocol cleanup as sslDisconnected before
                // deciding whom to tell.
                _VtpSessions.Clear();

                VtpClientProtocol.proxyConnectionLost();

                // A failure in any of the three connecting states is reported as a connect error
                // with code -1. In any other state it is reported as a disconnect with code -1,
                // unless cancel has already set _Stopped, in which case the error is dropped after
                // the cleanup.
                if (_State == StateProxyConnecting.Instance || 
                    _State == StateEmergencyConnecting.Instance || 
                    _State == StateEnforcedConnecting.Instance)
                {
                    _State.Context = this;
                    _State.connectError(-1, error);
                }
                else if (!_Stopped)
                {
                    _State.Context = this;
                    _State.disconnected(-1, error);
                }
            }
        }


        public void noMoreActiveSessions()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "noMoreActiveSessions"))
            {
                // An exception thrown by the state is caught and logged together with the state
                // name, so it does not reach the caller.
                try
                {
                    _State.Context = this;
                    _State.noMoreActiveSessions();
                }
                catch (Exception e)
                {
                    cynotor.ng.logtrace.Log("[{0}] Illegal State ({1})", e.Message, _State.Name);
                }
            }
        }

        private void reset()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "reset"))
            {
                // Clears the SSL connection, the echo count and the PAS session reference. Both
                // notify methods below run this before telling the client, so a later attempt does
                // not see a stale PAS session.
                _SslConnection.reset();
                echoCounter = 0;
                pasSession = null;
            }
        }

        public Boolean areThereSessionsActive()
        {
            Boolean res;
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "areThereSessionsActive"))
            {
                // Asks the protocol for the answer; the _VtpSessions dictionary is not consulted.
                res = VtpClientProtocol.sessionsActive();
            }
            return res;
        }

        public void notifyProxyConnect()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "notifyProxyConnect"))
            {
                // The client is called only if cancel has not cleared it, but the connect flag is
                // set in either case.
                if (_VtpItf != null)
                {
                    _VtpItf.Connected(this, _ClientReference);
                }
                _ConnectNotified = true;
            }
        }

        public void notifyProxyConnectError(String reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "notifyProxyConnectError"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Reason = {0}", reason);

                // Resets first, then reports Failed to the client if one is still attached, and
                // always clears the connect flag.
                reset();

                if (_VtpItf != null)
                {
                    _VtpItf.Failed(this, _ClientReference, reason);
                }
                _ConnectNotified = false;
            }
        }

        public void notifyProxyUsable()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "notifyProxyUsable"))
            {
                // Marks the current proxy as usable in the proxy selection.
                ProxySelection.proxyAppearsUsable(CurrentProxy);
            }
        }

        public void notifyProxyDisconnected(String reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "notifyProxyDisconnected"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Reason = {0}", reason);

                // Resets first. Both branches below report Failed with the same reason to any
                // attached client, and only the first branch also clears _ConnectNotified.
                reset();

                if (_ConnectNotified)
                {
                    if (_VtpItf != null)
                    {
                        _VtpItf.Failed(this, _ClientReference, reason);
                    }
                    _ConnectNotified = false;
                }
                else
                {
                    if (_VtpItf != null)
                    {
                        _VtpItf.Failed(this, _ClientReference, reason);
                    }
                }
            }
        }

        public void notifyShutdownRequested()
        {
            // No action here beyond the trace entry.
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "notifyShutdownRequested"))
            {
            }
        }

        public void notifyPreferredWan()
        {
            // No action here beyond the trace entry.
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "notifyPreferredWan"))
            {
            }
        }

        internal Boolean IsConnected 
        {
            get
            {
                using(CLogTrace.FwFunctionEntry(Activity.Vtp, this, "IsConnected"))
                {
                    // Only the normal operational state counts as connected. Every other state,
                    // including the connecting ones, yields false.
                    if (_State == StateProxyOperational.Instance)
                    {
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "yes");
                        return true;
                    }
                    else
                    {
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "no");
                        return false;
                    }
                }
            }
        }

        public void reportConnectError(String additionalInfo)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "reportConnectError"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "AdditionalInfo = {0}", additionalInfo);
                // Statistics entries name the proxy by the string form of CurrentProxy.Address and
                // by its service name, and every report in this class passes -1 as its last
                // argument.
                ProxyStatistics.Instance.ReportConnectionFailed(IpAddress.IntToString(CurrentProxy.Address), CurrentProxy.ServiceName, additionalInfo, -1);
            }
        }

        public void reportDisconnectDuringPas(String additionalInfo)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "reportDisconnectDuringPas"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "AdditionalInfo = {0}",additionalInfo);
                // The extra text is prefixed with the current state name, formatted as "StateName
                // (info)".
                ProxyStatistics.Instance.ReportDisconnectedInPasSession(IpAddress.IntToString(CurrentProxy.Address), CurrentProxy.ServiceName, String.Format("{0} ({1})", _State.Name, additionalInfo), -1);
            }
        }

        public void reportDisconnectDuringProbe(String additionalInfo)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "reportDisconnectDuringProbe"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "AdditionalInfo = {0}", additionalInfo);
                // Also reports the packet count and payload size set by the last beginEchoTest.
                ProxyStatistics.Instance.ReportDisconnectedWhileProbing(IpAddress.IntToString(CurrentProxy.Address), CurrentProxy.ServiceName, additionalInfo, numberOfProbePackets, probePayload, -1);
            }
        }

        public void reportDisconnectOnBehalfOfClient()
        {
            // No action here beyond the trace entry.
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "reportDisconnectOnBehalfOfClient"))
            {
            }
        }

        public void reportEmergencyOperational()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "reportEmergencyOperational"))
            {
                // Records that the current proxy is operating in emergency mode.
                ProxyStatistics.Instance.ReportConnectedEmergency(IpAddress.IntToString(CurrentProxy.Address), CurrentProxy.ServiceName);
            }
        }

        /// <summary>
        /// Starts at -1 and is written only by reportPreferredWanUpdate.
        /// </summary>
        private Int32 _PreferredWan = -1;

        public void reportPreferredWanUpdate(Int32 preferredWan)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "reportPreferredWanUpdate"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "PreferredWan = {0}", preferredWan);
                _PreferredWan = preferredWan;
            }
        }

        public void reportShutdownRequested()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "reportShutdownRequested"))
            {
                _State.Context = this;
                // A shutdown request from the proxy is handed straight to the state.
                _State.shutdownRequestFromProxy();
            }
        }

        // allWaySession : PasSession
        private PasSession pasSession = null;
        /// <summary>
        /// Incremented on each checkRetryPasSession call and compared with MAX_PAS_SESSION_RETRIES.
        /// </summary>
        private Int32 pasSessionRetryCount = 0;
        /// <summary>
        /// Number of echo requests sent in the current probe. Its low byte is the frame number
        /// carried by the latest request.
        /// </summary>
        private Int32 echoCounter = 0;

        /// <summary>
        /// Size of the current probe. beginEchoTest sets and clamps both values, and they are later
        /// used to recognise the last reply and to judge and report the results.
        /// </summary>
        private Int32 numberOfProbePackets;
        private Int32 probePayload;
        /// <summary>
        /// One timed echo reply: the frame byte it carried, the send time it echoed back and the
        /// local receive time, all times in milliseconds since 1970.
        /// </summary>
        private struct TPacketTimes
        {
            public Int32 iPacketNr;
            public UInt64 ulSendTime;
            public UInt64 ulRecvTime;
        }
        /// <summary>
        /// Timed replies in arrival order, cleared by beginEchoTest. isEchoResponseWithinLimit
        /// reads them by index.
        /// </summary>
        List<TPacketTimes> PacketTimes = new List<TPacketTimes>();

        /// <summary>
        /// Sum and maximum, in milliseconds, of the round trips of all timed replies in the current
        /// probe.
        /// </summary>
        private int totalRoundTrip = 0;
        private int maxRoundTrip = 0;

        public Boolean createPasSession()
        {
            Boolean res;
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "createPasSession"))
            {
                // Each call replaces pasSession with a new session, passing this object twice
                // along with the proxy selection. The result is whatever createVtpSession returns.
                pasSession = new PasSession(this, this, this.ProxySelection);
                res = pasSession.createVtpSession();
            }
            return res;
        }

        public void pasConnected()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasConnected"))
            {
                _State.Context = this;
                _State.pasConnected();
            }
        }

        public void pasConnectRefused()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasConnectRefused"))
            {
                _State.Context = this;
                _State.pasConnectRefused();
            }
        }

        public void pasConnectFailed(String reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasConnectFailed"))
            {
                _State.Context = this;
                _State.pasConnectError(reason);
            }
        }

        public void sendPasRequest()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sendPasRequest"))
            {
                // Needs a session from createPasSession. Sends the device id, the version numbers,
                // the application name with a platform suffix, and the current proxy.
                pasSession.sendPasInfoRequest(_Setting.GetDeviceId(),
                                              cynotor.ng.ApplicationMajorVersion,
                                              cynotor.ng.ApplicationMinorVersion,
                                              cynotor.ng.ApplicationBuildNumber,
                                              cynotor.ng.ApplicationName+" WP/WinRT",
                                              CurrentProxy);
            }
        }

        public void pasReject(String reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasReject"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Reason = {0}",reason);
                _State.Context = this;
                _State.pasReject(reason);
            }
        }

        public void pasResponse(PasClientMessage message)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasResponse"))
            {
                _State.Context = this;
                _State.pasResponse(message);
            }
        }

        public void savePasResponse(PasClientMessage message)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "savePasResponse"))
            {
                // Stores the PAS response in the proxy selection.
                ProxySelection.savePasResponse(message);
            }
        }
      
        public void disconnectPasSession()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "disconnectPasSession"))
            {
                // If there is no PAS session, only a log line is written.
                if (pasSession != null)
                {
                    pasSession.disconnectVtpSession();
                }
                else
                {
                    cynotor.ng.logtrace.Log("There is no active PAS session");
                }
            }
        }

        public Boolean checkRetryPasSession()
        {
            Boolean res;
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "checkRetryPasSession"))
            {
                // Increments before comparing. With a maximum of 3, the calls return true, true
                // and then false.
                pasSessionRetryCount++;
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Retry count = {0} (Max {1})", pasSessionRetryCount, MAX_PAS_SESSION_RETRIES);

                // do we have more retries left?
                res = pasSessionRetryCount < MAX_PAS_SESSION_RETRIES;
            }
            return res;
        }

        /// <summary>
        /// Open VTP sessions keyed by channel. Entries are added on creation and removed when a
        /// session is refused, fails or ends, and the whole map is cleared when the SSL link is
        /// lost or reports an error.
        /// </summary>
        Dictionary<ChannelInfo, VtpSession> _VtpSessions = new Dictionary<ChannelInfo, VtpSession>();
        public void vtpSessionCreated(ChannelInfo channel, VtpSession session)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "vtpSessionCreated"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel = {0}", channel.Channel);
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Type    = {0}", channel.Type);
                // Dictionary.Add throws if the channel is already present, so a channel must be
                // removed before a new session on it is created.
                _VtpSessions.Add(channel, session);
            }
        }

        public void vtpSessionConnected(ChannelInfo channel)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "vtpSessionConnected"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel = {0}", channel.Channel);

                // The connected notification keeps the entry. The refused, failed and ended
                // handlers below remove it after notifying the session.
                if (_VtpSessions.ContainsKey(channel))
                {
                    _VtpSessions[channel].vtpSessionConnected();
                }
                else
                {
                    cynotor.ng.logtrace.Log("Connected session on channel {0} without a session", channel.Channel);
                }
            }
        }
        
        public void vtpSessionRefused(ChannelInfo channel)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "vtpSessionRefused"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel   = {0}", channel.Channel);

                if (_VtpSessions.ContainsKey(channel))
                {
                    VtpSession s = _VtpSessions[channel];
                    // The session is told before its entry is removed, and the remaining count is
                    // traced afterwards.
                    s.vtpSessionConnectRefused();
                    _VtpSessions.Remove(channel);
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "{0} active sessions remaining", _VtpSessions.Count);
                }
                else
                {
                    cynotor.ng.logtrace.Log("Action on channel {0} without a session", channel.Channel);
                }
            }
        }

        public void vtpSessionConnectFailed(ChannelInfo channel, Int32 errorCode, String reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "vtpSessionConnectFailed"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel   = {0}", channel.Channel);
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "ErrorCode = {0}", errorCode);
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Reason    = {0}",reason);

                if (_VtpSessions.ContainsKey(channel))
                {
                    VtpSession s = _VtpSessions[channel];
                    // As in the refused case, the session gets the reason before its entry is
                    // removed.
                    s.vtpSessionConnectError(reason);
                    _VtpSessions.Remove(channel);
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "{0} active sessions remaining", _VtpSessions.Count);
                }
                else
                {
                    cynotor.ng.logtrace.Log("Action on channel {0} without a session", channel.Channel);
                }
            }
        }

        public void sessionData(ChannelInfo channel, Byte[] buffer, Int32 length)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sessionData"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel = {0}", channel.Channel);

                // Data for a channel with no session is logged and dropped.
                if (_VtpSessions.ContainsKey(channel))
                {
                    VtpSession s = _VtpSessions[channel];
                    s.handleData(buffer, length);
                }
                else
                {
                    cynotor.ng.logtrace.Log("Data on channel {0} without a session", channel.Channel);
                }
            }        
        }

        public void vtpSessionRtpData(ChannelInfo channel, Byte[] buffer, Int32 offset, Int32 length, Int16 sequenceNumber, Int32 timestamp)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "vtpSessionRtpData"))
            {
                // RTP data is delivered only on the two RTP channel types. Data on any other
                // channel type is dropped without a log entry.
                if (      (channel.Type == ChannelInfo.ChannelTypeEnum.TYPE_RTP) 
                     || (channel.Type == ChannelInfo.ChannelTypeEnum.TYPE_RTP_VAR_PAYLOAD))
                {
                    if (_VtpSessions.ContainsKey(channel))
                    {
                        VtpSession s = _VtpSessions[channel];
                        s.handleRtpData(buffer, offset, length, sequenceNumber, timestamp);
                    }
                    else
                    {
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel = {0}", channel.Channel);
                        cynotor.ng.logtrace.Log("Data on channel without a session", channel.Channel);
                    }
                }
            }         
        }

        public void vtpSessionStopRequest(ChannelInfo channel)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "vtpSessionStopRequest"))
            {
                // Stop requests are only traced, and the session stays in the map.
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel = {0}", channel.Channel);
            }
        }

        public void vtpSessionEndedFromProxy(ChannelInfo channel, Int32 reasoncode, String reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "vtpSessionEndedFromProxy"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel = {0}", channel.Channel);

                if (_VtpSessions.ContainsKey(channel))
                {
                    VtpSession s = _VtpSessions[channel];
                    // With reason code 0 the session gets an empty reason. Any other code passes
                    // the text sent by the proxy.
                    if (reasoncode == 0)
                    {
                        s.vtpSessionEnded("");
                    }
                    else
                    {
                        s.vtpSessionEnded(reason);
                    }
                    _VtpSessions.Remove(channel);
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "{0} active sessions remaining", _VtpSessions.Count);
                }
                else
                {
                    cynotor.ng.logtrace.Log("Ended session on channel {0} without a session", channel.Channel);
                }
            }
        }

        public void vtpSessionEnded(ChannelInfo channel, String reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "vtpSessionEnded"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel = {0}", channel.Channel);

                if (_VtpSessions.ContainsKey(channel))
                {
                    VtpSession s = _VtpSessions[channel];
                    // The PAS session is matched by reference. The state is told of its end before
                    // pasSession is cleared, so a disconnectPasSession call made by the state
                    // during that call still finds the session.
                    if (s == pasSession)    // PAS session?
                    {
                        _State.Context = this;
                        _State.pasSessionEnded();
                        pasSession = null;
                    }
                    _VtpSessions.Remove(channel);
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "{0} active sessions remaining", _VtpSessions.Count);
                }
                else
                {
                    cynotor.ng.logtrace.Log("Ended session on channel {0} without a session", channel.Channel);
                }
            }
        }

        public void setState(State state)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "setState"))
            {
                // Switches to the new state and traces the old and new names.
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "(VTP) Switch state: {0} -> {1}", _State.Name, state.Name);
                _State = state;
            }
        }

        public void beginEchoTest()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "beginEchoTest"))
            {
                // Clears the reply list, the counters and the round trip figures before reading
                // settings. A missing value or "-1" keeps the default, and anything else is parsed
                // and clamped. For example, "5000" packets becomes 3000, "0" becomes 1, and a
                // payload of "2048" becomes 1024. Int32.Parse throws on text that is not a number.
                PacketTimes.Clear();
                echoCounter = 0;

                numberOfProbePackets = DEF_PROXY_NUMBER_OF_PROBE_PACKETS;
                probePayload = DEF_PROXY_PROBE_PAYLOAD_BYTES;
                totalRoundTrip = 0;
                maxRoundTrip = 0;

                // Get payload setting
                String setting = ProxySelection.getClientSetting("Proxy_ProbePayloadBytes");
                if (setting != null && setting != "-1")
                {
                    probePayload = Int32.Parse(setting);
                }
                probePayload = Math.Min(MAX_PROXY_PROBE_PAYLOAD_BYTES, Math.Max(MIN_PROXY_PROBE_PAYLOAD_BYTES, probePayload));
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Probe PayloadBytes = {0}", probePayload);

                // Get number-of-packets setting
                setting = ProxySelection.getClientSetting("Proxy_NrOfProbePackets");
                if (setting != null && setting != "-1")
                {
                    numberOfProbePackets =  Int32.Parse(setting);
                }
                numberOfProbePackets = Math.Min(MAX_PROXY_NUMBER_OF_PROBE_PACKETS, Math.Max(MIN_PROXY_NUMBER_OF_PROBE_PACKETS, numberOfProbePackets));
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Probe number of packets = {0}", numberOfProbePackets);
            }
        }

        public void sendEchoRequest()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sendEchoRequest"))
            {
                // The buffer is always allocated at the 1024-byte maximum, and probePayload is
                // passed as the length to send.
                Byte[] buffer = new Byte[MAX_PROXY_PROBE_PAYLOAD_BYTES];

                echoCounter++;

                // Clear buffer (this is returned on response)
                buffer[0] = (Byte) echoCounter;

                // Current time encoded as msb bits (this is also returned on response)
                Int64 now = (Int64) (DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
                // Milliseconds since 1970, taken from the local DateTime.Now and written highest
                // byte first into bytes 1 to 8. echoDataResponse rebuilds the same value from the
                // reply. Byte 0 holds the counter cut to a byte, so packet 256 carries 0 and
                // packet 300 carries 44.
                buffer[1] = (Byte) (now >> 56);
                buffer[2] = (Byte) (now >> 48);
                buffer[3] = (Byte) (now >> 40);
                buffer[4] = (Byte) (now >> 32);
                buffer[5] = (Byte) (now >> 24);
                buffer[6] = (Byte) (now >> 16);
                buffer[7] = (Byte) (now >> 8);
                buffer[8] = (Byte) (now);

                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "EchoCounter: {0}", echoCounter);

                VtpClientProtocol.txEchoRequest(_SslConnection.SystemReferenceConnection, buffer, probePayload);

                // Send next echo if not completed
                if (echoCounter < numberOfProbePackets)
                {
                    // Further sends depend only on this timer. Once echoCounter reaches
                    // numberOfProbePackets, no further timer is started.
                    startEchoTimer();
                }
            }
        }

        public void echoDataResponse(Byte[] payload, Int32 length)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "echoDataResponse"))
            {
                // An empty reply is ignored. A reply of 1 to 8 bytes still passes its frame byte
                // to the state but adds no timing entry.
                if (length >= 1)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Frame:     {0}", payload[0]);
                    
                    if (length >= 9)
                    {
                        // Build send and receive time longs
                        Int32 sendFrameNo = payload[0];
                        // Rebuilds the send time from the reply's bytes 1 to 8. The 0xFFL masks
                        // widen each byte to a long before shifting, so no sign bits leak in.
                        Int64 sendTime = ((payload[1] & 0xFFL) << 56) | ((payload[2] & 0xFFL) << 48) | ((payload[3] & 0xFFL) << 40) | ((payload[4] & 0xFFL) << 32) | ((payload[5] & 0xFFL) << 24) | ((payload[6] & 0xFFL) << 16) | ((payload[7] & 0xFFL) << 8) | (payload[8] & 0xFFL);
                        Int64 recvTime = (Int64) (DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
                        
                        PacketTimes.Add(new TPacketTimes() { iPacketNr = sendFrameNo, ulSendTime = (UInt64)sendTime, ulRecvTime = (UInt64)recvTime });

                        // A send at 1000 ms and a receipt at 1042 ms give a 42 ms round trip. That
                        // value is added to totalRoundTrip and may raise maxRoundTrip.
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "RoundTrip: {0}", (recvTime - sendTime));
                        totalRoundTrip += (Int32)(recvTime - sendTime);
                        maxRoundTrip  = (Int32)Math.Max(maxRoundTrip, recvTime - sendTime);
                    }

                    _State.Context = this;
                    _State.echoResponse(payload[0]);
                }
            }
        }

        public Boolean isLastEchoResponse(Int32 packetNumber)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "isLastEchoResponse"))
            {
                // With the default of 50 packets, the reply carrying frame 50 returns true. With
                // 300 packets the last request's frame byte is 44, which counts only once
                // echoCounter has reached 300.
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "PacketNumber = {0}", packetNumber);

                // Reaching or passing the configured count marks the last reply. Counts above 255
                // wrap in the frame byte, so once every packet is sent the reply whose frame byte
                // matches the count modulo 256 marks it.
                if (packetNumber >= numberOfProbePackets || (echoCounter >= numberOfProbePackets && packetNumber == (Byte) numberOfProbePackets))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public Boolean isEchoResponseWithinLimit()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "isEchoResponseWithinLimit"))
            {
                // Get max roundtrip
                int probeMaxRoundtrip = DEF_PROXY_PROBE_MAX_ALLOWED_ROUNDTRIP_MS;
                // The limit is read the same way as the settings in beginEchoTest. A missing value
                // or "-1" keeps the 1000 ms default, and any other value is clamped into
                // 20..20000, so "50000" becomes 20000 and "5" becomes 20.
                String setting = ProxySelection.getClientSetting("Proxy_ProbeMaxAllowedRoundtripMs");
                if (setting != null && setting != "-1")
                {
                    probeMaxRoundtrip = Int32.Parse(setting);
                    setting = null;
                }
                probeMaxRoundtrip = Math.Min(MAX_PROXY_PROBE_MAX_ALLOWED_ROUNDTRIP_MS, Math.Max(MIN_PROXY_PROBE_MAX_ALLOWED_ROUNDTRIP_MS, probeMaxRoundtrip));
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Limit max allowed roundtrip = {0}ms", probeMaxRoundtrip);

                // Get max delay
                int probeMaxDelay = DEF_PROXY_PROBE_MAX_ALLOWED_DELAY_MS;
                // Same handling for the delay limit, with a default of 750 ms and a range of
                // 10..20000 ms.
                setting = ProxySelection.getClientSetting("Proxy_ProbeMaxAllowedDelayMs");
                if (setting != null && setting != "-1")
                {
                    probeMaxDelay = Int32.Parse(setting);
                    setting = null;
                }
                probeMaxDelay = Math.Min(MAX_PROXY_PROBE_MAX_ALLOWED_DELAY_MS, Math.Max(MIN_PROXY_PROBE_MAX_ALLOWED_DELAY_MS, probeMaxDelay));
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Limit max allowed delay = {0}ms", probeMaxDelay);

                // Estimated and allowed standard deviation
                double std_dev = 0;
                double allowed_std_dev = 0;
                double average = 0;

                // Get jitter factor
                double dev_sub150 = PROXY_DEVIATION_FACTOR_SUB150 / 1000.0;  // 50%
                // Deviation factors are given in thousandths, so "500" yields 0.5. In each band
                // the _User setting is read after the plain one and wins when both are set. These
                // factors are not clamped.
                setting = ProxySelection.getClientSetting("Proxy_ProbeDeviationFactorSub150");
                if (setting != null && setting != "-1")
                {
                    dev_sub150 = Double.Parse(setting) / 1000.0;
                }
                setting = ProxySelection.getClientSetting("Proxy_ProbeDeviationFactorSub150_User");
                if (setting != null && setting != "-1")
                {
                    dev_sub150 = Double.Parse(setting) / 1000.0;
                }

                double dev_sub300 = PROXY_DEVIATION_FACTOR_SUB300 / 1000.0;  // 37.5%
                setting = ProxySelection.getClientSetting("Proxy_ProbeDeviationFactorSub300");
                if (setting != null && setting != "-1")
                {
                    dev_sub300 = Double.Parse(setting) / 1000.0;
                }
                setting = ProxySelection.getClientSetting("Proxy_ProbeDeviationFactorSub300_User");
                if (setting != null && setting != "-1")
                {
                    dev_sub300 = Double.Parse(setting) / 1000.0;
                }

                double dev_default = PROXY_DEVIATION_FACTOR_DEFAULT / 1000.0;  // 25%
                setting = ProxySelection.getClientSetting("Proxy_ProbeDeviationFactorDefault");
                if (setting != null && setting != "-1")
                {
                    dev_default = Double.Parse(setting) / 1000.0;  // 25% default
                }
                setting = ProxySelection.getClientSetting("Proxy_ProbeDeviationFactorDefault_User");
                if (setting != null && setting != "-1")
                {
                    dev_default = Double.Parse(setting) / 1000.0;  // 25% default
                }

                // Only the first numberOfProbePackets - 1 entries take part in the statistics and
                // the log dump; a 50-packet probe uses 49.
                Int32 numOfPackets = (Int32) (numberOfProbePackets - 1);

                // With two or fewer packets the statistics block is skipped. std_dev,
                // allowed_std_dev and average then stay 0, so the jitter check passes and only the
                // delay and round trip limits can fail the probe.
                if (numberOfProbePackets > 2)
                {
                    // Calculate avarage
                    UInt64 sum = 0;
                    for (int i = 0; i < numOfPackets; ++i)
                    {
                        // Sums each entry's round trip as receive time minus send time, then
                        // divides by the number of entries used.
                        sum = sum + (UInt64) ( PacketTimes[i].ulRecvTime - PacketTimes[i].ulSendTime);
                    }
                    average = (Double) sum / numOfPackets;

                    // Calculate standard deviation for sent/recv times
                    double variance = 0;

                    // Calculate difference from average

                    for (int j = 0; j < numOfPackets; ++j)
                    {
                        // Squared distances of each round trip from the average accumulate into
                        // variance.
                        UInt32 delay = (UInt32) (PacketTimes[j].ulRecvTime - PacketTimes[j].ulSendTime);
                        double dif = delay - average;
                        variance = variance + Math.Pow(dif, 2.0);
                    }

                    double usedDeviation = 0;

                    // The band is chosen from the average round trip: below 150 ms, below 300 ms,
                    // or otherwise the default band.
                    if (average < 150)
                    {
                        usedDeviation = dev_sub150;
                    }
                    else if (average < 300)
                    {
                        usedDeviation = dev_sub300;
                    }
                    else
                    {
                        usedDeviation = dev_default;
                    }

                    // Sample standard deviation, dividing by one less than the number of entries.
                    // An average of 100 ms uses 0.5 and allows 50 ms. An average of 60 ms gives
                    // 30, which is raised to the 35 ms floor. An average of 400 ms uses 0.25 and
                    // allows 100 ms.
                    std_dev = Math.Sqrt(variance / (double)(numOfPackets - 1));
                    allowed_std_dev = Math.Max(average * usedDeviation, 35);

                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "* Delay Std dev: {0}, Average: {1}, AllowedDev: {2}", std_dev, average, allowed_std_dev);
                }

                // PacketTimes[0] seeds the interval dump, so at least one timed reply must be
                // stored by this point.
                TPacketTimes lastTime = PacketTimes[0];

                // Dump all packet times to log
                for (int i = 1; i < numOfPackets && i < 100; ++i)
                {
                    // Logs at most 99 entries from index 1 onward. Each line shows the send and
                    // receive spacing from the previous entry and the entry's own round trip.
                    UInt64 roundtripDelay = ((UInt64) PacketTimes[i].ulRecvTime) - ((UInt64) PacketTimes[i].ulSendTime);

                    cynotor.ng.logtrace.FwTrace(
                        Activity.Vtp, 
                        "[{0:2}] = Send Interval: {1:3}ms, Recv Interval: {2:3}ms, Delay: {3:3}ms", 
                        i, 
                        ((UInt64)PacketTimes[i].ulSendTime)-((UInt64) lastTime.ulSendTime), 
                        ((UInt64)PacketTimes[i].ulRecvTime)-((UInt64) lastTime.ulRecvTime), 
                        roundtripDelay);

                    lastTime = PacketTimes[i];
                }

                Boolean res = true;
                // The jitter check fails when the measured deviation exceeds the allowed one.
                if (std_dev > allowed_std_dev)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Delay standard deviation: {0} ms is higher than {1} ms limit", std_dev, allowed_std_dev);
                    res = false;
                }
                else
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Delay standard deviation: {0} ms is lower than {1} ms limit", std_dev, allowed_std_dev);
                }
                                
                // Compares the summed round trip from echoDataResponse with the delay limit. For
                // example, 30 replies of 20 ms sum to 600 ms, which is under the 750 ms default.
                if (totalRoundTrip > probeMaxDelay)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Measured delay: {0}ms is higher than allowed", totalRoundTrip);
                    res = false;
                }
                else
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp,"Measured delay: {0}ms is lower than limit", totalRoundTrip);
                }

                // The largest single round trip is compared with the round trip limit.
                if (maxRoundTrip > probeMaxRoundtrip)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Measured roundtrip: {0}ms is higher than allowed", maxRoundTrip);
                    res = false;
                }
                else
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Measured roundtrip: {0}ms is lower than limit", maxRoundTrip);
                }

                // All three checks run and log even after one has failed. The outcome is reported
                // as passed or failed together with every limit and measured value.
                if (res)
                {
                    ProxyStatistics.Instance.ReportPassedProbe(
                        IpAddress.IntToString(CurrentProxy.Address), 
                        CurrentProxy.ServiceName, 
                        numberOfProbePackets, 
                        probePayload, 
                        probeMaxRoundtrip, 
                        probeMaxDelay,
                        maxRoundTrip,
                        totalRoundTrip, 
                        average, 
                        std_dev);
                }
                else
                {
                    ProxyStatistics.Instance.ReportFailedProbe(
                        IpAddress.IntToString(CurrentProxy.Address),
                        CurrentProxy.ServiceName,
                        numberOfProbePackets, 
                        probePayload, 
                        probeMaxRoundtrip, 
                        probeMaxDelay,
                        maxRoundTrip,
                        totalRoundTrip,
                        average, 
                        std_dev);
                }
                return res;
            }
        }

        public void startConnectTimer()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "startConnectTimer"))
            {
                // The out argument stores the new handle. Expired recognises only the handle
                // stored here, so starting again before stopping replaces the earlier handle.
                cynotor.ng.timersv2.Start(CONNECT_RESULT_TIMEOUT, this, null, out _SystemReferenceConnectTimer);
            }
        }

        public void stopConnectTimer()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "stopConnectTimer"))
            {
                // Cancels only when a handle is held, then clears it so a second stop does
                // nothing.
                if (_SystemReferenceConnectTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferenceConnectTimer);
                    _SystemReferenceConnectTimer = null;
                }
            }
        }

        public void startIdleReportTimer(String reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "startIdleReportTimer"))
            {
                // The reason argument is not passed to the timer.
                cynotor.ng.timersv2.Start(IDLE_REPORT_TIMEOUT, this, null, out _SystemReferenceIdleReportTimer);
            }
        }

        public void stopIdleReportTimer()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "stopIdleReportTimer"))
            {
                // Cancels and clears the idle report handle when one is held.
                if (_SystemReferenceIdleReportTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferenceIdleReportTimer);
                    _SystemReferenceIdleReportTimer = null;
                }
            }
        }

        public void startPasResponseTimer()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "startPasResponseTimer"))
            {
                cynotor.ng.timersv2.Start(PAS_RESPONSE_TIMEOUT, this, null, out _SystemReferencePasResponseTimer);
            }
        }

        public void stopPasResponseTimer()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "stopPasResponseTimer"))
            {
                // Cancels and clears the PAS response handle when one is held.
                if (_SystemReferencePasResponseTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferencePasResponseTimer);
                    _SystemReferencePasResponseTimer = null;
                }
            }
        }

        public void startSessionRetryTimer()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "startSessionRetryTimer"))
            {
                cynotor.ng.timersv2.Start(SESSION_RETRY_TIMEOUT, this, null, out _SystemReferenceSessionRetryTimer);
            }
        }
        
        public void stopSessionRetryTimer()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "stopSessionRetryTimer"))
            {
                // Cancels and clears the session retry handle when one is held.
                if (_SystemReferenceSessionRetryTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferenceSessionRetryTimer);
                    _SystemReferenceSessionRetryTimer = null;
                }
            }
        }
        
        public void startEchoTimer()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "startEchoTimer"))
            {
                // Its expiry goes to the state's echoTimerFired, which paces the probe packets.
                cynotor.ng.timersv2.Start(ECHO_TIMEOUT, this, null, out _SystemReferenceEchoTimer);
            }
        }
        
        public void stopEchoTimer()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "stopEchoTimer"))
            {
                // Cancels and clears the echo handle when one is held.
                if (_SystemReferenceEchoTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferenceEchoTimer);
                    _SystemReferenceEchoTimer = null;
                }
            }
        }

        /// <summary>
        /// Starts true, becomes false in start and becomes true again at the end of cancel.
        /// sslError reads it to drop disconnect reports.
        /// </summary>
        Boolean _Stopped = true;

        internal void StartGettingEmergencyProxy()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "StartGettingEmergencyProxy"))
            {
                // The first call starts a retrieval and receives its handle through the out
                // argument. Later calls reuse that handle to request the next attempt.
                if (ProxyRetrieverSystemReference == null)
                {
                    ProxyRetriever.Start(this, null, out ProxyRetrieverSystemReference, this._Setting);
                }
                else
                {
                    ProxyRetriever.StartNextAttempt(ProxyRetrieverSystemReference);
                }
            }
        }

        internal void CancelGettingEmergencyProxy()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "CancelGettingEmergencyProxy"))
            {
                // Cancels the retrieval, with the handle passed by reference.
                ProxyRetriever.Cancel(ref ProxyRetrieverSystemReference);
            }
        }

        void IProxyRetrieverInterface.Success(Object systemReference, Object clientReference, VtpSettings.Proxy proxy)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "Success"))
            {
                // The retrieved proxy goes to the state. The system and client references are not
                // checked.
                _State.Context = this;
                _State.EmergencyProxyRetrieved(proxy);
            }
        }

        void IProxyRetrieverInterface.Finished(Object systemReference, Object clientReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "Finished"))
            {
                // Tells the state that the retrieval has ended.
                _State.Context = this;
                _State.EmergencyProxyRetrieveFinished();
            }
        }
    }
}
