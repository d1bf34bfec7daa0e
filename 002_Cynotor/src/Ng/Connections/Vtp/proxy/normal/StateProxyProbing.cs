
/*
 * Probes the proxy with echo requests: each echo timer tick sends another request, and only the
 * response to the last one decides the outcome. Within the limit, the proxy is reported usable and
 * a PAS session is created, moving to StateProxyPasConnecting. A failed session creation, a
 * response outside the limit, a disconnect, a proxy shutdown or a cancel all end in StateIdle
 * followed by Context.start.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp.proxy.normal {
    public class StateProxyProbing : State
    {
        internal static readonly State Instance = new StateProxyProbing();

        private StateProxyProbing()
        {
        }

        public override void echoResponse(int packetNr)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "echoResponse"))
            {
                // Earlier responses are ignored; only the last echo is checked against the limit.
                if (Context.isLastEchoResponse(packetNr))
                {
                    if (Context.isEchoResponseWithinLimit())
                    {
                        //Notify RemoteClient that we are now able to connect to the Remote Client
                        Context.notifyProxyUsable();
                        if (!Context.createPasSession())
                        {
                            // notifyProxyUsable has already been sent, so the failure is reported
                            // as a disconnect during the probe before leaving.
                            Context.reportDisconnectDuringProbe("Failed to create PAS session");
                            
                            Context.disconnectFromProxy("Failed to create PAS session");
                            setState(StateIdle.Instance);
                            Context.start();
                        }
                        else
                        {
                            setState(StateProxyPasConnecting.Instance);
                        }
                    }
                    else
                    {
                        Context.disconnectFromProxy("Proxy probe failed");
                        setState(StateIdle.Instance);
                        Context.start();
                    }
                }
            }
        }

        public override void echoTimerFired()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "echoTimerFired"))
            {
                Context.sendEchoRequest();
            }
        }

        public override void disconnected(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "disconnected"))
            {
                Context.reportDisconnectDuringProbe(reason);
                
                Context.stopEchoTimer();
                setState(StateIdle.Instance);
                Context.start();
            }
        }

        public override void shutdownRequestFromProxy()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "shutdownRequestFromProxy"))
            {
                // The echo timer is stopped first so no further echo request follows once the
                // state is StateIdle.
                Context.stopEchoTimer();
                Context.reportDisconnectDuringProbe("Proxy is shutting down");
                Context.disconnectFromProxy("Proxy is shutting down");
                
                setState(StateIdle.Instance);
                Context.start();
            }
        }

        public override void cancel()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "cancel"))
            {
                Context.stopEchoTimer();
                // Unlike the PAS states, cancel here restarts through Context.start instead of
                // completing the stop.
                Context.reportDisconnectOnBehalfOfClient();
                Context.disconnectFromProxy("Cancel requested");
                
                setState(StateIdle.Instance);
                Context.start();
            }
        }
    }
}
