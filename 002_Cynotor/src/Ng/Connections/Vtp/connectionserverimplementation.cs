/*
 * Singleton adapter that exposes the ConnectionServer interface over VTP sessions. Start creates a
 * ConnectionServerSession on an existing VtpPrivate client and returns it as an opaque reference
 * only if createVtpSession succeeds. Cancel and both Send overloads cast that reference back to
 * VtpSession, so they depend on a reference from a successful Start. Cancel clears the caller's
 * variable through ref.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp
{
	internal class ConnectionServerImplementation : ConnectionServer
	{
		bool ConnectionServer.Start(object systemReferenceVtpClient, IConnectionServer interFace, object clientReferenceConnection, out object systemReferenceConnection)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Start"))
            {
                // The out parameter is cleared first, so a failed Start hands back null.
                systemReferenceConnection   = null;
                Private.VtpPrivate vtpClient   = systemReferenceVtpClient as Private.VtpPrivate;
                Private.VtpSession vtpSession  = new Sessions.ConnectionServerSession(vtpClient, true, interFace, clientReferenceConnection);

                if (vtpSession.createVtpSession())
                {
                    systemReferenceConnection = vtpSession;
                    return true;
                }
                
                return false;
            }
        }
		
        void ConnectionServer.Cancel(ref object systemReference)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Cancel"))
            {
                Private.VtpSession vtpSession = systemReference as Private.VtpSession;
                vtpSession.cancelVtpSession();
                // The reference is passed by ref, so the caller's variable is cleared after the
                // session is cancelled.
                systemReference = null;
            }
        }
	    
		void ConnectionServer.Send (object systemReference, byte [] data)
		{
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Send"))
            {
                Private.VtpSession vtpSession = systemReference as Private.VtpSession;

		        // The whole array is sent, with its length as the count.
		        vtpSession.sendData(data, data.Length);
            }
        }

		/// <summary>
		/// The slice at offset is copied out; sendData receives the copy from its start.
		/// </summary>
		void ConnectionServer.Send (object systemReference, byte [] data, int offset, int count)
		{
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Send"))
            {
                Private.VtpSession vtpSession = systemReference as Private.VtpSession;
		        // A copy is made even when offset is 0. With offset 4 and count 6, bytes 4 to 9
		        // become a new 6-byte array.
		        byte [] slice = new byte [count];
		        // Array.Copy throws if offset plus count runs past the end of data, so nothing is
		        // sent in that case.
		        System.Array.Copy(data, offset, slice, 0, count);
		        vtpSession.sendData(slice, count);
            }
		}
		
        /// <summary>
        /// Callers reach the adapter only through this single instance, because the constructor is
        /// private.
        /// </summary>
        internal static readonly ConnectionServerImplementation Instance = new ConnectionServerImplementation();
        
        private ConnectionServerImplementation()
        {
        }
        
    }
}
