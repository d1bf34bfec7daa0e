/*
 * Waits for the enforced PAS session to connect. pasConnected moves to StateEnforcedWaitingOnPas
 * before starting the response timer and sending the request. noMoreActiveSessions moves to
 * StateEnforcedWaitRetryPas with the session retry timer running. The other PAS and proxy events
 * are accepted as no-ops, so the base class does not throw.
 */
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.enforced
{
    public class StateEnforcedPasConnecting : State
	{
		internal static readonly State Instance = new StateEnforcedPasConnecting();

		protected StateEnforcedPasConnecting()
			: base()
		{
		}


        //
        // Pas events
        //
        //

        public override void pasConnected()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasConnected"))
            {
                // The state is switched first, so a response or timeout arriving at once reaches
                // StateEnforcedWaitingOnPas.
                setState(StateEnforcedWaitingOnPas.Instance);
                Context.startPasResponseTimer();
                Context.sendPasRequest();
            }
        }


        /// <summary>
        /// Empty, leaving the state unchanged. The retry path starts only from
        /// noMoreActiveSessions.
        /// </summary>
        public override void pasConnectError(string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasConnectError"))
            {
            }
        }


        public override void pasConnectRefused()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasConnectRefused"))
            {
            }
        }
       
        
       public override void pasSessionEnded()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "pasSessionEnded"))
            {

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
                // No timer is stopped here. The connect timer is stopped before
                // StateEnforcedConnecting hands over, and the PAS response timer is started only
                // on leaving this state.
                Context.disconnectFromProxy("Cancel requested");
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError("Cancel requested");
                Context.stopCompleted();
            }
        }
        
        public override void noMoreActiveSessions()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "noMoreActiveSessions"))
            {
                // A session that ends before it connects leads to the retry wait. The firing of
                // the retry timer is handled by StateEnforcedWaitRetryPas.sessionRetryTimerFired.
                setState(StateEnforcedWaitRetryPas.Instance);
                Context.startSessionRetryTimer();
            }
        }
    }
}
