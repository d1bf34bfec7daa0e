
/*
 * State after a valid PAS response, while the PAS session is being closed. On noMoreActiveSessions
 * it becomes StateProxyOperational and reports the proxy connection and the preferred WAN;
 * pasSessionEnded is only traced. Shutdown and cancel disconnect from the proxy and go to
 * StateIdle, then either restart or, for cancel, report a connect error and complete the stop.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp.proxy.normal {
    public class StateProxyPasDisconnecting : State
    {
        internal static readonly State Instance = new StateProxyPasDisconnecting();

        private StateProxyPasDisconnecting()
        {
        }

        // Enter from StateProxyWaitingOnPas: Valid PAS response received

        public override void pasSessionEnded()
        {
            // Session end alone does not change state; noMoreActiveSessions is what moves on.
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasSessionEnded"))
            {
            }
        }

        public override void shutdownRequestFromProxy()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "shutdownRequestFromProxy"))
            {
                Context.disconnectFromProxy("Proxy shutting down");
                
                setState(StateIdle.Instance);
                Context.start();
            }
        }

        public override void cancel()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "cancel"))
            {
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
                setState(StateProxyOperational.Instance);
                Context.notifyProxyConnect();
                Context.notifyPreferredWan();
            }
        }
    }
}
