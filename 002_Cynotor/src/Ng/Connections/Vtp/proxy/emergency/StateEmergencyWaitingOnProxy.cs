/*
 * Waits while Context fetches an emergency proxy after a connection failure. Each retrieved proxy
 * starts a new transport connection through StateEmergencyConnecting with a connect timer. If
 * retrieval finishes without a usable connection, the flow returns to StateIdle with a connect
 * error.
 */
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.emergency
{
    public class StateEmergencyWaitingOnProxy : State
	{
		internal static readonly State Instance = new StateEmergencyWaitingOnProxy();

		StateEmergencyWaitingOnProxy()
			: base()
		{
		}

        //
        // Connection events
        //
        //

        public override void disconnected(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "disconnected"))
            {
                // The drop is reported on behalf of the client. The state then goes to StateIdle,
                // and the session retry timer is stopped before the sequence restarts.
                Context.reportDisconnectOnBehalfOfClient();
                setState(StateIdle.Instance);
                Context.stopSessionRetryTimer();
                Context.start();
            }
        }
        

        //
        // Proxy events
        //
        //

        public override void shutdownRequestFromProxy()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "shutdownRequestFromProxy"))
            {

            }
        }


        //
        // Cancel/Stop requested from user
        //
        //

        public override void cancel()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "cancel"))
            {
                // Cancel here only stops proxy retrieval and returns to StateIdle. Unlike the
                // cancel handlers of the connected states, it neither disconnects nor calls
                // stopCompleted.
                Context.CancelGettingEmergencyProxy();
                setState(StateIdle.Instance);
            }
        }

        public override void EmergencyProxyRetrieved(VtpSettings.Proxy proxy)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "EmergencyProxyRetrieved"))
            {
                // The state is switched before tryConnectToProxy, so connection events raised
                // during the attempt reach StateEmergencyConnecting.
                setState(StateEmergencyConnecting.Instance);
                if (!Context.tryConnectToProxy(proxy))
                {
                    // If the attempt cannot start, the flow waits in StateIdleWaitReportTimer for
                    // the idle report timer, which carries the same message.
                    setState(StateIdleWaitReportTimer.Instance);
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Could not connect to emergency proxy");
                    Context.startIdleReportTimer("Could not connect to emergency proxy");
                }
                else
                { 
                    // The connect timer starts only after tryConnectToProxy succeeds. Its expiry
                    // is handled by StateEmergencyConnecting.connectTimerFired.
                    Context.startConnectTimer();
                }
            }
        }

        public override void EmergencyProxyRetrieveFinished()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "EmergencyProxyRetrieveFinished"))
            {
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError("Could not connect");
            }
        }
    }
}
