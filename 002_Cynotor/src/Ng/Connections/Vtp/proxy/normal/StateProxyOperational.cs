/*
 * Handles a proxy that is in use. A disconnect or a user stop returns to StateIdle and tells
 * listeners the proxy disconnected. A shutdown request from the proxy is passed on without
 * changing state, and noMoreActiveSessions is ignored.
 */
using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.normal
{
    public class StateProxyOperational : State
    {
        internal static readonly State Instance = new StateProxyOperational();

        StateProxyOperational()
            : base()
        {
        }
       
        //
        // Connection events
        //
        //
        
        public override void disconnected(int error, string reason)
        {
            using(CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "disconnected"))
            { 
                // There is no restart here. The state goes to StateIdle, and listeners get the
                // disconnect reason.
                setState( StateIdle.Instance );
                Context.notifyProxyDisconnected(reason);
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
                // The request is only passed on, and the state stays operational.
                Context.notifyShutdownRequested();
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
                Context.disconnectFromProxy("Stop requested");
                setState(StateIdle.Instance);
                // This stop reports through notifyProxyDisconnected and does not call
                // stopCompleted, unlike the cancel handlers of the connecting states.
                Context.notifyProxyDisconnected("Stop requested");
            }
        }
        
        /// <summary>
        /// Accepted as a no-op, so further noMoreActiveSessions events after
        /// StateEnforcedPasDisconnecting has made the proxy operational do not throw.
        /// </summary>
        public override void noMoreActiveSessions()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "noMoreActiveSessions"))
            {
                
            }
        }
    }
}
