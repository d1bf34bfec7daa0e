
/*
 * Waits for the policy server's answer on an open PAS session. A response stops the timer, moves
 * to StateProxyPasDisconnecting, has Context save the response and closes the session. A reject
 * disconnects from the proxy and restarts from StateIdle. When the response timer fires, only the
 * PAS session is closed. noMoreActiveSessions then either schedules another attempt in
 * StateProxyWaitRetryPas or, once Context.checkRetryPasSession refuses, goes operational without a
 * saved response.
 */
using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.LogTrace;


namespace Cynotor.Ng.Connections.Vtp.proxy.normal {
    public class StateProxyWaitingOnPas : State
    {
        internal static readonly State Instance = new StateProxyWaitingOnPas();

        private StateProxyWaitingOnPas()
        {
        }

        // Enter from StateProxyPasConnecting: pasConnected success

        public override void pasResponse(PasClientMessage message)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasResponse"))
            {
                // The state switches before disconnectPasSession, so a noMoreActiveSessions after
                // the close is handled by StateProxyPasDisconnecting, which makes the proxy
                // operational.
                setState(StateProxyPasDisconnecting.Instance);

                Context.stopPasResponseTimer();

                Context.savePasResponse(message);
                Context.disconnectPasSession();
            }
        }

        public override void pasReject(string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasReject"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Reason: {0}", reason);
                Context.stopPasResponseTimer();
                Context.reportDisconnectDuringPas(reason);
                Context.disconnectFromProxy(reason);
                setState(StateIdle.Instance);
                Context.start();
            }
        }

        public override void pasSessionEnded()
        { 
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasSessionEnded"))
            {
                // Only the timer is stopped; the state change waits for noMoreActiveSessions.
                Context.stopPasResponseTimer();
            }
        }

        public override void pasResponseTimerFired()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasResponseTimerFired"))
            {
                Context.disconnectPasSession();
            }
        }

        public override void shutdownRequestFromProxy()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "shutdownRequestFromProxy"))
            {
                Context.stopPasResponseTimer();
                Context.disconnectFromProxy("Proxy is shutting down");
                
                setState(StateIdle.Instance);
                Context.start();
            }
        }

        public override void cancel()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "cancel"))
            {
                Context.stopPasResponseTimer();
                Context.disconnectFromProxy("Cancel requested");
                
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError("Cancel requested");
                Context.stopCompleted();
            }
        }

        public override void noMoreActiveSessions()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "noMoreActiveSessions"))
            {
                if (Context.checkRetryPasSession())
                {
                    setState(StateProxyWaitRetryPas.Instance);
                    Context.startSessionRetryTimer();
                }
                else
                {
                    // After the last retry, the proxy is used without new settings from the policy
                    // server.
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Maximum number of PAS connect attempts retried");
                    Context.setState(StateProxyOperational.Instance);
                    Context.notifyProxyConnect();
                    Context.notifyPreferredWan();
                }
            }
        }
    }
}
