/*
 * Idle state of the proxy connection state machine, where start chooses a proxy and moves on. A
 * proxy address given by the caller is used as an enforced proxy. Otherwise the proxy selection
 * supplies the next proxy. When it has none left, the state machine either waits for the idle
 * report timer or begins fetching an emergency proxy. A failed connect attempt also leads to the
 * report timer state, which later reports the reason.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp.proxy
{
    public class StateIdle : State
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so transitions use this field.
        /// </summary>
        internal static readonly State Instance = new StateIdle();

        private StateIdle ()
        {
            using ( CLogTrace.FwFunctionEntry( Activity.Vtp, this, ".ctor" ) )
            {
            }
        }

        //--------------------------------------------------------------------------------
        public override void start (string vtpProxy)
        {
            using ( CLogTrace.FwFunctionEntry( Activity.Vtp, this, "start" ) )
            {
                VtpSettings.Proxy lProxy = null;
                if ( vtpProxy != null )
                {
                    cynotor.ng.logtrace.FwTrace( Activity.Vtp, "Manual proxy selection" );
                    // The address string is converted to an integer. This record is never null, so
                    // passing a proxy string always takes the enforced branch below.
                    lProxy = new VtpSettings.Proxy ()
                    {
                        Address = Cynotor.Ng.Connections.Vtp.Private.IpAddress.StringToInt ( vtpProxy ),
                        Emergency = false,
                        ServiceName = "manual selected proxy"
                    };
                }
                if ( lProxy == null )
                {
                    lProxy = Context.ProxySelection.getProxy ();
                    if ( lProxy == null )
                    {
                        // No proxy is left. With a time limit, the failure is reported later
                        // through the timer; without one, an emergency proxy is requested instead.
                        if ( Context.ProxySelection.TimeLimited )
                        {
                            setState ( StateIdleWaitReportTimer.Instance );
                            cynotor.ng.logtrace.FwTrace ( Activity.Vtp, "All proxies used. Time limit active." );
                            Context.startIdleReportTimer ( "All proxies used. Time limit active." );
                        }
                        else
                        {
                            Context.StartGettingEmergencyProxy ();
                            setState ( emergency.StateEmergencyWaitingOnProxy.Instance );
                        }
                    }
                    else
                    {
                        // The connecting state is set before the attempt and is replaced by the
                        // report timer state if tryConnectToProxy returns false. On success the
                        // connect timer starts.
                        setState ( normal.StateProxyConnecting.Instance );
                        if ( !Context.tryConnectToProxy ( lProxy ) )
                        {
                            setState ( StateIdleWaitReportTimer.Instance );
                            cynotor.ng.logtrace.FwTrace ( Activity.Vtp, "Could not connect to proxy" );
                            Context.startIdleReportTimer ( "Could not connect to proxy" );
                        }
                        else
                        {
                            Context.startConnectTimer ();
                        }
                    }
                }
                else
                {
                    cynotor.ng.logtrace.FwTrace ( Activity.Vtp, "Found enforced proxy: {0} ({1})", lProxy.Address, lProxy.ServiceName );
                    setState ( enforced.StateEnforcedConnecting.Instance );
                    if ( !Context.tryConnectToProxy ( lProxy ) )
                    {
                        setState ( StateIdleWaitReportTimer.Instance );
                        cynotor.ng.logtrace.FwTrace ( Activity.Vtp, "Could not connect to enforced proxy" );
                        Context.startIdleReportTimer ( "Could not connect to enforced proxy" );
                    }
                    else
                    {
                        Context.startConnectTimer ();
                    }
                }
            }
        }

        //--------------------------------------------------------------------------------
        public override void cancel()
        {
            // Nothing is pending while idle, so cancel has no effect.
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "cancel" ) )
            {
            }
        }
    }
}
