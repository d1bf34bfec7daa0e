/*
 * Holds the emergency flow between PAS session attempts while the transport connection to the
 * proxy stays open. When the retry timer fires, Context decides whether another attempt is
 * allowed. If it is, a new PAS session is created and the flow returns to
 * StateEmergencyPasConnecting. When retries run out or session creation fails, the proxy is
 * dropped and the whole sequence restarts from StateIdle.
 */
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.emergency
{
    //
    //
    //  Represents the state between retries
    //
    //  We end up here if a proxy accepted the PAS connection, but
    //  we didn't read the message. 
    //
    //  The state is to resend the pas request.
    //
    public class StateEmergencyWaitRetryPas : State
	{
		internal static readonly State Instance = new StateEmergencyWaitRetryPas();

		StateEmergencyWaitRetryPas()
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
                Context.reportDisconnectDuringPas(reason);
                // The retry timer is stopped after the switch to StateIdle but before start(), so
                // a pending retry is not left to fire into the restarted sequence.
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
                // The retry timer is stopped first, so it does not fire once the state has become
                // StateIdle.
                Context.stopSessionRetryTimer();
                Context.disconnectFromProxy("Cancel requested");
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError("Cancel requested");
                Context.stopCompleted();
            }
        }


        //
        // Check retry conditions and handle timer event
        //       
        //
        public override void sessionRetryTimerFired()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "sessionRetryTimerFired"))
            {
                // A false result is the retry limit. That branch disconnects with "Max Pas session
                // retries reached" and restarts, without the reportDisconnectDuringPas call that
                // the enforced variant makes.
                if (Context.checkRetryPasSession())
                {
                    if (!Context.createPasSession())
                    {
                        Context.disconnectFromProxy("Failed to create Pas Session");
                        setState(StateIdle.Instance);
                        Context.start();
                    }
                    else
                    {
                        // No timer is started on success. The next step is driven by pasConnected
                        // or noMoreActiveSessions arriving in StateEmergencyPasConnecting.
                        setState(StateEmergencyPasConnecting.Instance);
                    }
                }
                else
                {
                    Context.disconnectFromProxy("Max Pas session retries reached");
                    setState(StateIdle.Instance);
                    Context.start();
                }
            }
        }
    }
}
