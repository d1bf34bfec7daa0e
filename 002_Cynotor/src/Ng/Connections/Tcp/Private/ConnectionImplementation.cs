/*
 * Stateless singleton that exposes TCP connections through the Connection interface. Each method
 * casts the opaque systemReference back to a ConnectionInstance and forwards the call. The ref
 * overloads of Cancel and Stop also set the caller's handle to null. SetInterface is how a layer
 * on top, such as the SSL connection, directs a TCP connection's callbacks to itself.
 */
using System;

namespace Cynotor.Ng.Connections.Tcp.Private
{
    class ConnectionImplementation : Connection
    {
        #region Connection methods

        /// <summary>
        /// Explicit interface implementations can be called only through a Connection reference,
        /// while Cancel and Stop are also public on the class.
        /// </summary>
        void Connection.Send(Object systemReference, byte[] data)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpConnection, this, "Send"))
            {
                // A failed as cast gives null, so a handle of the wrong type throws
                // NullReferenceException on the call that follows.
                ConnectionInstance inst = systemReference as ConnectionInstance;
                inst.Send(data);
            }
        }

        void Connection.Send(Object systemReference, byte[] data, int offset, int count)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpConnection, this, "Send"))
            {
                ConnectionInstance inst = systemReference as ConnectionInstance;
                inst.Send(data, offset, count);
            }
        }

        public void Cancel(Object systemReference)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpConnection, this, "Cancel"))
            {
                ConnectionInstance inst = systemReference as ConnectionInstance;
                inst.Cancel();
            }
        }

        public void Cancel(ref Object systemReference)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpConnection, this, "Cancel"))
            {
                Cancel(systemReference);
                systemReference = null;
            }
        }

        public void Stop(Object systemReference)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpConnection, this, "Stop"))
            {
                ConnectionInstance inst = systemReference as ConnectionInstance;
                inst.Stop();
            }
        }

        public void Stop(ref Object systemReference)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpConnection, this, "Stop"))
            {
                Stop(systemReference);
                // Setting the caller's handle to null after stopping keeps it from being passed in
                // again.
                systemReference = null;
            }
        }

        void Connection.DisableWatchdog(Object systemReference)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpConnection, this, "DisableWatchdog"))
            {
                ConnectionInstance inst = systemReference as ConnectionInstance;
                inst.DisableWatchdog();
            }
        }

        void Connection.SetInterface(Object systemReference, IConnection interFace)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpConnection, this, "SetInterface"))
            {
                ConnectionInstance inst = systemReference as ConnectionInstance;
                // Each call replaces the earlier callback target, so the last layer to register
                // receives the connection's callbacks.
                inst._iConnection = interFace;
            }
        }

        /// <summary>
        /// Returns the endpoint's text, or the literal string "null" when the endpoint is null; the
        /// RemoteEndPoint property is read once for the check and again for the text.
        /// </summary>
        string Connection.RemoteEndPoint(Object systemReference)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpConnection, this, "RemoteEndPoint"))
            {
                ConnectionInstance inst = systemReference as ConnectionInstance;
                if (inst.RemoteEndPoint != null)
                {
                    return inst.RemoteEndPoint.ToString();
                }
                else
                {
                    return "null";
                }
            }
        }

        #endregion

        internal static readonly ConnectionImplementation Instance = new ConnectionImplementation();
        private ConnectionImplementation()
        {
        }

    }
}
