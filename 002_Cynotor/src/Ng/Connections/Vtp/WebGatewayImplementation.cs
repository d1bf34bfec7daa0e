/*
 * Connects the WebGateway interface to VTP sessions. Start builds an HttpSession from the VTP
 * client reference and returns that session as an opaque system reference, but only when
 * createVtpSession succeeds. Cancel and both Send overloads cast that reference back to VtpSession
 * and forward the call. Callers must therefore pass the reference Start returned. All use goes
 * through the single Instance, since the constructor is private.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections;
using Cynotor.Ng.Connections.Vtp.Sessions;
using Cynotor.Ng.Connections.Vtp.Private;

namespace Cynotor.Ng.Connections.Vtp
{
    class WebGatewayImplementation : WebGateway
    {
        internal static readonly WebGatewayImplementation Instance = new WebGatewayImplementation();

        private WebGatewayImplementation() { }

        bool WebGateway.Start(object systemReferenceVtpClient, IWebGateway interFace, object clientReferenceWebGateway, out object systemReferenceWebGateway, string url)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "Start"))
            {
                // An out parameter must be assigned on every path, so it starts as null and stays
                // null when session creation fails.
                systemReferenceWebGateway = null;

                VtpPrivate vtpClient = systemReferenceVtpClient as VtpPrivate;

                VtpSession vtpSession = new HttpSession(vtpClient, null, url, null, interFace, clientReferenceWebGateway);

                if (vtpSession.createVtpSession())
                {
                    systemReferenceWebGateway = vtpSession;
                    return true;
                }
            }
            // Reached only when createVtpSession returned false; the caller then holds a null
            // reference and no session.
            return false;
        }

        void WebGateway.Cancel(ref object systemReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "Cancel"))
            {
                VtpSession vtpSession = systemReference as VtpSession;

                vtpSession.cancelVtpSession();

                // Clearing the caller's variable through ref stops the cancelled session from
                // being passed to Send or Cancel again.
                systemReference = null;
            }
        }

        void WebGateway.Send(object systemReference, byte[] data)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "Send"))
            {
                VtpSession vtpSession = systemReference as VtpSession;

                // The whole array is sent; its length is taken from data.Length.
                vtpSession.sendData(data, data.Length);
            }
        }

        void WebGateway.Send(object systemReference, byte[] data, int offset, int count)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "Send"))
            {
                VtpSession vtpSession = systemReference as VtpSession;

                // sendData takes no offset, so the requested slice is copied to the start of a new
                // array first.
                byte[] slice = new byte[count];
                // Example: offset 4 and count 3 copy data[4], data[5] and data[6] into
                // slice[0..2]; a range past the end of data makes Array.Copy throw before anything
                // is sent.
                System.Array.Copy(data, offset, slice, 0, count);
                vtpSession.sendData(slice, count);
            }
        }
    }
}
