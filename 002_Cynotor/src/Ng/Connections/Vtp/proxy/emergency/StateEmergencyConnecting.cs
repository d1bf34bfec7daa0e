/*
 * Handles the outcome of a transport connection attempt to an emergency proxy. On success it
 * creates a PAS session, reports emergency operation and marks the proxy usable before moving to
 * StateEmergencyPasConnecting. A connect error or a disconnect asks Context for another emergency
 * proxy and waits in StateEmergencyWaitingOnProxy. A timeout or a failed session creation falls
 * back to StateIdle and restarts.
 */
using Cynotor.Ng;
using Cynotor.Ng.LogTrace;
namespace Cynotor.Ng.Connections.Vtp.proxy.emergency
{
    public class StateEmergencyConnecting : State
	{
		/// <summary>
		/// Shared singleton. The private constructor allows no other instance, so every transition
		/// into this state uses this one object.
		/// </summary>
		internal static readonly State Instance = new StateEmergencyConnecting();

		StateEmergencyConnecting()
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
                // Stopped before branching, so neither outcome leaves the connect timeout running
                // into the next state.
                Context.stopConnectTimer();

                if (!Context.createPasSession())
                {
                    Context.reportConnectError("Failed to create pas session");
                    Context.disconnectFromProxy("Failed to create pas session");
                    setState(StateIdle.Instance);
                    // StateIdle is set before start(), so any event delivered while restarting is
                    // handled by StateIdle rather than by this state.
                    Context.start();
                }
                else
                {
                    // Send an event that we are onoperational. Before we got a pong response we are just in a
                    // Connecting state with the ability to connect to a 911 proxy.
                    Context.reportEmergencyOperational();
                    Context.notifyProxyUsable();
                    setState(StateEmergencyPasConnecting.Instance);
                }
            }
        }


        public override void connectError(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "connectError"))
            {
                Context.reportConnectError(reason);
                Context.stopConnectTimer();
                // A failed or dropped connection does not end the flow. A new emergency proxy is
                // requested, and its arrival is handled by
                // StateEmergencyWaitingOnProxy.EmergencyProxyRetrieved.
                Context.StartGettingEmergencyProxy();
                setState(StateEmergencyWaitingOnProxy.Instance);
            }
        }


        public override void disconnected(int error, string reason)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "disconnected"))
            {
                Context.reportConnectError(reason);
                Context.stopConnectTimer();
                Context.StartGettingEmergencyProxy();
                setState(StateEmergencyWaitingOnProxy.Instance);
            }
        }


        public override void connectTimerFired()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, Name, "connectTimerFired"))
            {
                // Unlike a connect error, a timeout does not fetch another emergency proxy. It
                // disconnects, returns to StateIdle and restarts from the beginning.
                Context.reportConnectError("Connect timeout");
                Context.disconnectFromProxy("Connect timeout");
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
                Context.disconnectFromProxy("Cancel requested");
                setState(StateIdle.Instance);
                // The cancel is reported to listeners as a connect error once the state is already
                // StateIdle. stopCompleted comes last and signals that the stop has finished.
                Context.notifyProxyConnectError("Cancel requested");
                Context.stopCompleted();
            }
        }
    }
}
