
/*
 * State while the PAS session is being set up. A successful connect moves to
 * StateProxyWaitingOnPas, starts the response timer and sends the PAS request.
 * noMoreActiveSessions moves to StateProxyWaitRetryPas with the session retry timer running.
 * Connect errors, refusals and session end are traced but change nothing. A proxy shutdown returns
 * to StateIdle and starts over, while cancel also reports a connect error and completes the stop.
 * The single shared Instance holds no data of its own; everything it works on is reached through
 * Context.
 */
using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.LogTrace;


namespace Cynotor.Ng.Connections.Vtp.proxy.normal {
    public class StateProxyPasConnecting : State
    {
        internal static readonly State Instance = new StateProxyPasConnecting();

        private StateProxyPasConnecting()
        {
        }

        public override void pasConnected()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasConnected"))
            {
                // The state is switched before the timer starts and the request goes out, so
                // events they lead to are handled by the waiting state.
                setState(StateProxyWaitingOnPas.Instance);

                Context.startPasResponseTimer();
                Context.sendPasRequest();
            }
        }

        /// <summary>
        /// No transition: the machine stays in this state until another event arrives.
        /// </summary>
        public override void pasConnectError(string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasConnectError"))
            {
                
            }
        }

        public override void pasConnectRefused()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasConnectRefused"))
            {
                
            }
        }

        public override void pasSessionEnded()
        {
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
                setState(StateProxyWaitRetryPas.Instance);
                Context.startSessionRetryTimer();
            }
        }
    }
}
