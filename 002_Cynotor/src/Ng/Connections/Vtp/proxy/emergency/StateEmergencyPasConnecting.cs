/*
 * Waits for the emergency PAS session to connect. When it connects, the state moves to
 * StateEmergencyWaitingOnPas, starts the response timer and sends the request. When Context
 * reports that no sessions remain, the state moves to StateEmergencyWaitRetryPas and starts the
 * retry timer. Transport failures switch to fetching another emergency proxy, and cancel tears
 * everything down to StateIdle.
 */
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.emergency
{
    public class StateEmergencyPasConnecting : State
	{
		internal static readonly State Instance = new StateEmergencyPasConnecting();

		StateEmergencyPasConnecting()
			: base()
		{
		}


        //
        // Connection events
        //
        //

        public override void connectError(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "connectError"))
            {
                Context.reportConnectError(reason);
                Context.stopConnectTimer();
                // A transport failure while the PAS session is pending is treated like a failed
                // connect: another emergency proxy is requested, and the state waits for it.
                Context.StartGettingEmergencyProxy();
                setState(StateEmergencyWaitingOnProxy.Instance);
            }
        }


        public override void disconnected(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "disconnected"))
            {
                Context.reportConnectError(reason);
                Context.stopConnectTimer();
                Context.StartGettingEmergencyProxy();
                setState(StateEmergencyWaitingOnProxy.Instance);
            }
        }


        //
        // Pas events
        //
        //

        public override void pasConnected()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasConnected"))
            {
                // The state is switched before the timer starts and the request goes out, so a
                // response or timeout arriving at once is handled by StateEmergencyWaitingOnPas.
                setState(StateEmergencyWaitingOnPas.Instance);
                Context.startPasResponseTimer();
                Context.sendPasRequest();
            }
        }


        /// <summary>
        /// These empty overrides keep the base class from throwing and leave the state unchanged.
        /// The move to the retry wait comes only from noMoreActiveSessions.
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
        
        //
        // Proxy events
        //
        //
        
        public override void shutdownRequestFromProxy()
        {
            // A shutdown request from the proxy is accepted and ignored in this state.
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
                // No timer is stopped here. The connect timer is stopped before
                // StateEmergencyConnecting hands over, and the PAS response timer is started only
                // when pasConnected leaves this state.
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
                // Reached when the PAS session ends before it connects. The retry timer later
                // fires into StateEmergencyWaitRetryPas.sessionRetryTimerFired, which decides
                // whether to try again.
                setState(StateEmergencyWaitRetryPas.Instance);
                Context.startSessionRetryTimer();
            }
        }
    }
}
