/*
 * Handles the transport connection attempt for the normal flow. A successful connection stops the
 * connect timer and starts an echo test in StateProxyProbing. Each failure, whether an error, a
 * disconnect or a timeout, reports a connect error and restarts from StateIdle. Cancel stops
 * everything and signals completion.
 */
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.normal
{
    //
    // Represents the state where we are trying to connect to a proxy
    //
    public class StateProxyConnecting : State
    {
        internal static readonly State Instance = new StateProxyConnecting();

        StateProxyConnecting()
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
                Context.stopConnectTimer();
                // The state changes to StateProxyProbing before the echo test begins and the first
                // request is sent, so the echo reply is delivered to StateProxyProbing.
                setState(StateProxyProbing.Instance);
                Context.beginEchoTest();
                Context.sendEchoRequest();
            }
        }


        public override void connectError(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "connectError"))
            {
                // Stopping the connect timer before the restart keeps the old timeout from firing
                // into the new attempt.
                Context.stopConnectTimer();
                Context.reportConnectError(reason);
                setState(StateIdle.Instance);
                Context.start();
            }
        }


        public override void disconnected(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "disconnected"))
            {
                Context.stopConnectTimer();
                Context.reportConnectError(reason);
                setState(StateIdle.Instance);
                Context.start();
            }
        }


        public override void connectTimerFired()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "connectTimerFired"))
            {
                // The timer has already fired, so it is not stopped. The proxy is disconnected
                // first and the error reported afterwards, the reverse of the enforced and
                // emergency timeout handlers.
                Context.disconnectFromProxy("Connect timeout");
                Context.reportConnectError("Connect timeout");
                setState(StateIdle.Instance);
                Context.start();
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
                Context.stopConnectTimer();
                // Disconnects before the switch to StateIdle. Listeners are then told of the
                // cancel as a connect error, and stopCompleted is called last.
                Context.disconnectFromProxy("Cancel requested");
                setState(StateIdle.Instance);
                Context.notifyProxyConnectError("Cancel requested");
                Context.stopCompleted();
            }
        }
    }
}
