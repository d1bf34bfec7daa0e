
/*
 * Waits for the session retry timer before another PAS session attempt. When the timer fires, a
 * new session moves to StateProxyPasConnecting; if creation fails, the proxy is disconnected and
 * the search restarts from StateIdle. Cancel stops the timer, disconnects and completes the stop.
 */
using Cynotor.Ng.LogTrace;



namespace Cynotor.Ng.Connections.Vtp.proxy.normal {
    public class StateProxyWaitRetryPas : State
    {
        internal static readonly State Instance = new StateProxyWaitRetryPas();


        private StateProxyWaitRetryPas()
        {
        }

        public override void disconnected(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "disconnected"))
            {
                Context.reportDisconnectDuringPas(reason);
                
                setState(StateIdle.Instance);
                // The timer is stopped on disconnect too, so no retry follows the restart.
                Context.stopSessionRetryTimer();
                Context.start();
            }
        }

        public override void shutdownRequestFromProxy()
        {
            // A proxy shutdown is only traced; the state and the retry timer stay as they are.
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "shutdownRequestFromProxy"))
            {
            }
        }

        public override void cancel()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "cancel"))
            {
                Context.stopSessionRetryTimer();
                Context.disconnectFromProxy("Cancel requested");
                
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError("Cancel requested");
                Context.stopCompleted();
            }
        }

        /// <summary>
        /// StateProxyPasConnecting and StateProxyWaitingOnPas both enter this state through
        /// noMoreActiveSessions.
        /// </summary>
        public override void sessionRetryTimerFired()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "sessionRetryTimerFired"))
            {
                if (!Context.createPasSession())
                {
                    Context.disconnectFromProxy("Failed to create Pas Session");
                    setState(StateIdle.Instance);
                    Context.start();
                }
                else
                {
                    setState(StateProxyPasConnecting.Instance);
                }
            }
        }
    }
}
