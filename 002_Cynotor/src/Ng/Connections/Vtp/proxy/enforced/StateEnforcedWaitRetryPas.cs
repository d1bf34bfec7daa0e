/*
 * Holds the enforced flow between PAS session attempts while the transport connection stays open.
 * On each tick of the retry timer, Context checks whether another attempt is allowed. If it is, a
 * new PAS session is created and the flow returns to StateEnforcedPasConnecting. When retries run
 * out or creation fails, the failure is reported as a disconnect during PAS, the proxy is dropped
 * and the sequence restarts from StateIdle.
 */
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.enforced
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
    public class StateEnforcedWaitRetryPas : State
	{
		internal static readonly State Instance = new StateEnforcedWaitRetryPas();

		protected StateEnforcedWaitRetryPas()
			: base()
        {
        }

        //
        // Connection events
        //
        //

        public override void disconnected(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "disconnected"))
            {
                Context.reportDisconnectDuringPas(reason);
                // Switching to StateIdle and stopping the retry timer before start() keeps a
                // pending retry from firing into the restarted sequence.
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
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sessionRetryTimerFired"))
            {
                // checkRetryPasSession sets the limit. Each tick that passes it creates a fresh
                // session, so the cycle of StateEnforcedPasConnecting, noMoreActiveSessions and
                // this state repeats until the check returns false.
                if (Context.checkRetryPasSession())
                {
                    if (!Context.createPasSession())
                    {
                        // In both failure branches the report is made before the disconnect call,
                        // and the restart comes last.
                        Context.reportDisconnectDuringPas("Failed to create Pas session");
                        Context.disconnectFromProxy("Failed to create Pas session");
                        setState(StateIdle.Instance);
                        Context.start();
                    }
                    else
                    {
                        // No timer is started on success. The next event is pasConnected or
                        // noMoreActiveSessions in StateEnforcedPasConnecting.
                        setState(StateEnforcedPasConnecting.Instance);
                    }
                }
                else
                {
                    Context.reportDisconnectDuringPas("Max Pas session retries reached");
                    Context.disconnectFromProxy("Max Pas session retries reached");
                    setState(StateIdle.Instance);
                    Context.start();
                }
            }
        }

    }
}
