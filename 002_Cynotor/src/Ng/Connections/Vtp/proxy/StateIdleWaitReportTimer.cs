/*
 * Holds a proxy connect failure until the idle report timer fires, then returns to idle and
 * reports the reason.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp;

namespace Cynotor.Ng.Connections.Vtp.proxy
{
    public class StateIdleWaitReportTimer : State
    {
        internal static readonly State Instance = new StateIdleWaitReportTimer ();

        private StateIdleWaitReportTimer ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, ".ctor" ) )
            {
            }
        }

        //--------------------------------------------------------------------------------
        public override void idleReportTimerFired ( string reason )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "idleReportTimerFired" ) )
            {
                // Set before the report, so the state machine is already idle when the error is
                // delivered.
                setState ( StateIdle.Instance );
                Context.notifyProxyConnectError ( reason );
            }
        }

        //--------------------------------------------------------------------------------
        public override void cancel ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "cancel" ) )
            {
            }
        }
    }
}
