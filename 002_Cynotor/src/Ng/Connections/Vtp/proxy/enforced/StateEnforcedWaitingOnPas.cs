/*
 * Waits for the reply to the enforced PAS request while the PAS response timer runs. A response is
 * saved, and the PAS session is closed from StateEnforcedPasDisconnecting, whose
 * noMoreActiveSessions handler makes the proxy operational. A reject drops the proxy and restarts.
 * A response timeout closes the session through the same disconnecting state, and a session ending
 * by itself leads to the retry state.
 */
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.enforced
{
    public class StateEnforcedWaitingOnPas : State
	{
		internal static readonly State Instance = new StateEnforcedWaitingOnPas();

		protected StateEnforcedWaitingOnPas()
			: base()
        {
        }
       
        //
        // Pas response events
        //
        //

        public override void pasResponse(messages.PasClientMessage message)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasResponse"))
            {
                // The timer is stopped and the response saved first. The switch to
                // StateEnforcedPasDisconnecting comes before disconnectPasSession, so the
                // resulting noMoreActiveSessions moves to StateProxyOperational instead of
                // retrying.
                Context.stopPasResponseTimer();
                Context.savePasResponse(message);
                setState(StateEnforcedPasDisconnecting.Instance);
                Context.disconnectPasSession();
            }
        }


        public override void pasReject(string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasReject"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Reason: {0}", reason);
                Context.stopPasResponseTimer();
                // Unlike the emergency reject, this disconnects before reporting. It then restarts
                // with start() rather than telling listeners the proxy disconnected.
                Context.disconnectFromProxy(reason);
                Context.reportDisconnectDuringPas(reason);
                setState(StateIdle.Instance);
                Context.start();
            }
        }


        public override void pasSessionEnded()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasSessionEnded"))
            {
                // Only the timer stops. The state stays until noMoreActiveSessions moves it to the
                // retry wait.
                Context.stopPasResponseTimer();
            }
        }


        //
        // Proxy events
        //
        //

        public override void shutdownRequestFromProxy()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "shutdownRequestFromProxy"))
            {

            }
        }



        
        //
        // Cancel/Stop requested from user
        //
        //

        public override void cancel()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "cancel"))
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
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasResponseTimerFired"))
            {
                // Switching to StateEnforcedPasDisconnecting first means the noMoreActiveSessions
                // that follows the close moves to StateProxyOperational, the same as after a
                // response, not to the retry state.
                setState(StateEnforcedPasDisconnecting.Instance);
                Context.disconnectPasSession();
            }
        }

        public override void noMoreActiveSessions()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "noMoreActiveSessions"))
            {
                // Reached when the session ends while this state is still current, for example
                // after pasSessionEnded above.
                setState(StateEnforcedWaitRetryPas.Instance);
                Context.startSessionRetryTimer();
            }
        }
    }
}
