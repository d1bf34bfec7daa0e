/*
 * Handles the transport connection attempt for the enforced flow. On success it creates a PAS
 * session and moves to StateEnforcedPasConnecting without marking the proxy usable. That
 * notification comes later, from StateEnforcedPasDisconnecting. A timeout or a failed session
 * creation restarts from StateIdle. A connect error or a disconnect stops in StateIdle and
 * notifies listeners without restarting.
 */
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.enforced
{
    public class StateEnforcedConnecting : State
    {
        internal static readonly State Instance = new StateEnforcedConnecting();

        protected StateEnforcedConnecting()
            : base()
        {
        }

        //
        // Connection event occured
        //
        //

        public override void connected()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "connected"))
            {
                // Stopped before branching, so neither outcome leaves the connect timeout running.
                Context.stopConnectTimer();

                if (!Context.createPasSession())
                {
                    Context.reportConnectError("Failed to create Pas session");
                    Context.disconnectFromProxy("Failed to create Pas session");
                    setState(StateIdle.Instance);
                    Context.start();
                }
                else
                {
                    setState(StateEnforcedPasConnecting.Instance);
                }
            }
        }


        public override void connectTimerFired()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "connectTimerFired"))
            {
                Context.reportConnectError("Connect timeout");
                // A timeout disconnects and then restarts via start(). The connectError handler
                // below instead leaves the flow in StateIdle.
                Context.disconnectFromProxy("Connect timeout");
                setState(StateIdle.Instance);
                Context.start();
            }
        }

        public override void connectError(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "connectError"))
            {
                Context.stopConnectTimer();
                Context.reportConnectError(reason);
                setState(StateIdle.Instance);
                // There is no start() here. After a connect error the flow stays in StateIdle, and
                // the failure is passed to listeners with its reason.
                Context.notifyProxyConnectError(reason);
            }
        }

        public override void disconnected(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "disconnected"))
            {
                Context.stopConnectTimer();
                Context.reportConnectError(reason);
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError(reason);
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
                // The timer is stopped and the proxy disconnected before the switch to StateIdle.
                // Listeners are then notified, and stopCompleted is called last.
                Context.stopConnectTimer();
                Context.disconnectFromProxy("Cancel requested");
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError("Cancel requested");
                Context.stopCompleted();
            }
        }
    }
}
