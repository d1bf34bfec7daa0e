/*
 * Singleton adapter for the Client interface. Start creates and starts a VtpPrivate and returns it
 * as an opaque reference. Cancel and IsConnected cast that reference back, so they need the value
 * returned by Start. Cancel also clears the caller's variable through ref.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp
{	
    public class ClientImplementation : Client
    {
        void Client.Start (IClient interFace, object clientReference, out object systemReference, ISettings setting, string vtpProxy)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Start"))
            {
                Private.VtpPrivate vtpPrivate = new Private.VtpPrivate (interFace, setting, vtpProxy, clientReference);
                // start runs before the reference is handed out, so the caller only receives an
                // instance that has already been started.
                vtpPrivate.start();
                systemReference = (object)vtpPrivate;
            }
        }
		
        void Client.Cancel (ref object systemReference)
		{
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Cancel"))
            {	
    		    Private.VtpPrivate vtpPrivate = systemReference as Private.VtpPrivate;
    		    vtpPrivate.cancel();
    		    systemReference = null;
            }
		}

        bool Client.IsConnected(object systemReference)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "IsConnected"))
            {	
    		    Private.VtpPrivate vtpPrivate = systemReference as Private.VtpPrivate;
    		    // Reads the flag straight from the VtpPrivate instance, so the result reflects its
    		    // current state at the time of the call.
    		    return vtpPrivate.IsConnected;
            }
        }

        internal static readonly ClientImplementation Instance = new ClientImplementation();
        
        private ClientImplementation()
        {
        }
        
    }
}
