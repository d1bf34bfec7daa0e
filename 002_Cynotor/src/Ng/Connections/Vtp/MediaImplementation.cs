/*
 * Singleton adapter that exposes the Media interface over VTP sessions. Start builds a
 * MediaSession on an existing VtpPrivate client and returns it as an opaque reference only if
 * createVtpSession succeeds. Send and Cancel cast that reference back to VtpSession, so they need
 * the reference from a successful Start; with null or a different type, the cast yields null and
 * the next call throws.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp
{
	internal class MediaImplementation : Media
	{
		bool Media.Start(object systemReferenceVtpClient, IMedia interFace, object clientReferenceConnection, out object systemReferenceConnection, string host, int port, byte payloadType, int samplesPerFrame, int payloadSize)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Start"))
            {
                // The out parameter is cleared first, so a failed Start hands back null.
                systemReferenceConnection       = null;
                Private.VtpPrivate vtpClient    = systemReferenceVtpClient as Private.VtpPrivate;
                Private.VtpSession vtpSession   = new Sessions.MediaSession(vtpClient, true, interFace, clientReferenceConnection, host, port, payloadType, samplesPerFrame, payloadSize);

                if (vtpSession.createVtpSession())
                {
                    systemReferenceConnection = vtpSession;
                    return (true);
                }

                return false;
            }
        }
		
        void Media.Cancel(ref object systemReference)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Cancel"))
            {	
                Private.VtpSession vtpSession = systemReference as Private.VtpSession;
                vtpSession.cancelVtpSession();
                // The reference is passed by ref, so the caller's own variable is cleared and
                // cannot be reused after Cancel.
                systemReference = null;
            }
        }
	    
		void Media.Send (object systemReference, byte [] data)
		{
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Send"))
            {
                Private.VtpSession vtpSession = systemReference as Private.VtpSession;
		        // The whole array is sent, with its length as the count.
		        vtpSession.sendData(data, data.Length);
            }
		}

		/// <summary>
		/// sendData takes count bytes from the start of its buffer, so a non-zero offset is copied out first.
		/// </summary>
		void Media.Send (object systemReference, byte [] data, int offset, int count)
		{
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "Send"))
            {
                Private.VtpSession vtpSession = systemReference as Private.VtpSession;
                byte [] payload = data;
                // With offset 0 the caller's array is passed directly with count, and no copy is
                // made. With offset 8 and count 10, bytes 8 to 17 are copied into a new 10-byte
                // array.
                if (offset != 0)
                {
                    payload = new byte [count];
                    System.Array.Copy(data, offset, payload, 0, count);
                }
		        vtpSession.sendData(payload, count);
            }
		}
		
        /// <summary>
        /// Callers reach the adapter only through this single instance, because the constructor is
        /// private.
        /// </summary>
        internal static readonly MediaImplementation Instance = new MediaImplementation();
        
        private MediaImplementation()
        {
        }
        
    }
}
