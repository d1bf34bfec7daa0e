using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.enforced
{
    //
    // This state is needed to ensure we avoid any race conditions
    // that may occurr if the proxy is disconnected before the
    // pas response timer is stopped etc.
    //
    public class StateEnforcedPasDisconnecting : State
	{
		internal static readonly State Instance = new StateEnforcedPasDisconnecting();

		protected StateEnforcedPasDisconnecting()
			: base()
		{
		}
       
        
         
        //
        // Pas events
        //
        //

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
                // Calls Context.setState directly to jump into the normal operational state; only
                // then is the proxy reported usable and connected.
                Context.setState(normal.StateProxyOperational.Instance);
                Context.notifyProxyUsable();
                Context.notifyProxyConnect();
            }
        }
    }
}
