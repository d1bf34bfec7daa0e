/*
 * Routes calls made with an opaque SSL connection reference to the ConnectionInstance behind it,
 * which ClientInstance created when the SSL session opened. Each method casts systemReference with
 * as and forwards to that instance. The ref overloads also set the caller's variable to null after
 * the call. No type check is made here, so a null or wrong reference surfaces as a
 * NullReferenceException from the forwarded call.
 */
using System;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Ssl.Private
{
    internal class ConnectionImplementation : Cynotor.Ng.Connections.Ssl.Connection
    {
        /// <summary>
        /// Single shared instance. The private constructor below prevents any other.
        /// </summary>
        internal static readonly ConnectionImplementation Instance = new ConnectionImplementation();

        private ConnectionImplementation()
        {
        }

        public void Send(object systemReference, byte[] data)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.TcpConnection, this))
            {
                var connectionInstance = systemReference as ConnectionInstance;
                connectionInstance.Send(data);
            }
        }

        /// <summary>
        /// Sends only count bytes of data, starting at offset.
        /// </summary>
        public void Send(object systemReference, byte[] data, int offset, int count)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.TcpConnection, this))
            {
                var connectionInstance = systemReference as ConnectionInstance;
                connectionInstance.Send(data, offset, count);
            }
        }

        public void Cancel(object systemReference)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.TcpConnection, this))
            {
                var connectionInstance = systemReference as ConnectionInstance;
                connectionInstance.Cancel();
            }
        }

        /// <summary>
        /// Cancels the connection, then clears the caller's reference.
        /// </summary>
        public void Cancel(ref object systemReference)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.TcpConnection, this))
            {
                Cancel(systemReference);
                systemReference = null;
            }
        }

        public void Stop(object systemReference)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.TcpConnection, this))
            {
                var connectionInstance = systemReference as ConnectionInstance;
                connectionInstance.Stop();
            }
        }

        /// <summary>
        /// Stops the connection, then clears the caller's reference.
        /// </summary>
        public void Stop(ref object systemReference)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.TcpConnection, this))
            {
                Stop(systemReference);
                systemReference = null;
            }
        }

        public void DisableWatchdog(object systemReference)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.TcpConnection, this))
            {
                var connectionInstance = systemReference as ConnectionInstance;
                connectionInstance.DisableWatchdog();
            }
        }

        /// <summary>
        /// Replaces the interface that the caller's Success stored in the ConnectionInstance. Later
        /// callbacks for this connection go to the new interface.
        /// </summary>
        public void SetInterface(object systemReference, IConnection interFace)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.TcpConnection, this))
            {
                var connectionInstance = systemReference as ConnectionInstance;
                connectionInstance._ItfConnection = interFace;
            }
        }

        /// <summary>
        /// Returns the text "null" when there is no endpoint, so the result itself is never null.
        /// </summary>
        public String RemoteEndPoint(object systemReference)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.TcpConnection, this))
            {
                var connectionInstance = systemReference as ConnectionInstance;
                if (connectionInstance.RemoteEndPoint != null)
                {
                    return connectionInstance.RemoteEndPoint.ToString();
                }
                else
                {
                    return "null";
                }
            }
        }
    }
}
