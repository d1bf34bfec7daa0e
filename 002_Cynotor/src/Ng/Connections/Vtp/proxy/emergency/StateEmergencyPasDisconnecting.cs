using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.emergency
{
    //
    // This state is needed to ensure we avoid any race conditions
    // that may occurr if the proxy is disconnected before the
    // pas response timer is stopped etc.
    //
    public class StateEmergencyPasDisconnecting : State
	{
		internal static readonly State Instance = new StateEmergencyPasDisconnecting();

		StateEmergencyPasDisconnecting()
			: base()
		{
		}
       
        


        //
        // Pas events
        //
        //

       public override void pasSessionEnded()
        {
            // Ignored; completion is signalled through noMoreActiveSessions.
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
                Context.disconnectFromProxy("Cancel requested");
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError("Cancel requested");
                Context.stopCompleted();
            }
        }

        //
        // Pas session ended during disconnect 
        //
        public override void noMoreActiveSessions()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "noMoreActiveSessions"))
            {
                // If Pas Connection got disconnected, the response was not read. Continue on with the next
                // disconnect sequence
                //
                Context.disconnectFromProxy("No more active sessions");
                setState(StateIdle.Instance);
                Context.start();
            }
        }
    }
}
