/*
 * Waits for the reply to the PAS request on an emergency proxy while the PAS response timer runs.
 * A response is saved, and the PAS session is closed from StateEmergencyPasDisconnecting, whose
 * noMoreActiveSessions handler then drops the proxy and restarts. A reject ends in StateIdle with
 * a disconnect notification. A session that ends or times out here leads through
 * noMoreActiveSessions to the retry state.
 */
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.emergency
{
    public class StateEmergencyWaitingOnPas : State
	{
		internal static readonly State Instance = new StateEmergencyWaitingOnPas();

		StateEmergencyWaitingOnPas()
			: base()
		{
		}

       
       


        //
        // Pas response events
        //
        //

        public override void pasResponse(messages.PasClientMessage message)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasResponse"))
            {
                // The timer is stopped and the response saved before anything else. The state then
                // switches to StateEmergencyPasDisconnecting before disconnectPasSession, so the
                // resulting noMoreActiveSessions takes the disconnect path instead of this state's
                // retry path.
                Context.stopPasResponseTimer();
                Context.savePasResponse(message);
                setState(StateEmergencyPasDisconnecting.Instance);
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
                // A reject does not restart. The state is left at StateIdle, and listeners are
                // told the proxy disconnected, with the reject reason.
                Context.notifyProxyDisconnected(reason);
            }
        }


        public override void pasSessionEnded()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasSessionEnded"))
            {
                // Only the timer is stopped, and the state is kept. The move to the retry wait
                // comes from the noMoreActiveSessions event handled below.
                Context.stopPasResponseTimer();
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
                Context.stopPasResponseTimer();
                Context.disconnectFromProxy("Cancel requested");
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError("Cancel requested");
                Context.stopCompleted();
            }
        }

        //
        // Pas response timer fired:
        //  No Pas response was received. Close the Pas connection but contiune to the next proxy
        //
        public override void pasResponseTimerFired()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "pasResponseTimerFired"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Pas request timed out");
                // The state is not changed before closing the session. The noMoreActiveSessions
                // that Context then reports is therefore handled here, and it leads to
                // StateEmergencyWaitRetryPas on the same proxy.
                Context.disconnectPasSession();
            }
        }

        public override void noMoreActiveSessions()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "noMoreActiveSessions"))
            {
                // Reached both after a session ends by itself and after the response timer closes
                // it.
                setState(StateEmergencyWaitRetryPas.Instance);
                Context.startSessionRetryTimer();
            }
        }
    }
}
