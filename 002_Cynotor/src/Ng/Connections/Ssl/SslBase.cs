/*
 * Bridges a TCP connection and the SSL engine for SSL client classes. Bytes arriving from TCP
 * through IConnection.Data are exposed as a window in _ReceivedData, and DataAvailable is called
 * repeatedly so the engine pulls them through the OnReceive handler. Encrypted output the engine
 * wants to write arrives in OnSend and goes out on the TCP connection held in
 * _SystemReferenceConnection. When TCP stops, the subclass's TcpConnectionClosed decides what to
 * do.
 */
using System;
using System.Linq;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Ssl
{
    public abstract class SslBase : IConnection
    {
        public object _SystemReferenceConnection;

        protected SBSSLClient.TElSSLClient _secureclient;

        /// <summary>
        /// A window over the buffer passed to IConnection.Data, used only while that call runs.
        /// </summary>
        protected byte[] _ReceivedData;
        protected int _ReceivedDataSize;
        protected int _ReceivedDataOffset;

        protected abstract void TcpConnectionClosed();

        /// <summary>
        /// Gives the engine at most MaxSize of the pending bytes and advances the window. For
        /// example, with 1000 bytes pending and MaxSize 400, successive calls write 400, 400 and
        /// then 200. With nothing pending, Written is 0.
        /// </summary>
        protected void _SecureClient_OnReceive(object Sender, ref byte[] buffer, int MaxSize, out int Written)
        {
            lock (cynotor.ng.synchronization)
            {
                using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
                {
                    int CopyCount;

                    CopyCount = Math.Min(MaxSize, _ReceivedDataSize);

                    Buffer.BlockCopy(_ReceivedData, _ReceivedDataOffset, buffer, 0, CopyCount);

                    _ReceivedDataSize -= CopyCount;
                    _ReceivedDataOffset += CopyCount;

                    Written = CopyCount;
                }
            }
        }
        protected void _SecureClient_OnSend(object Sender, byte[] Buffer)
        {
            lock (cynotor.ng.synchronization)
            {
                using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
                {
                    cynotor.ng.connections.tcp.connection.Send(_SystemReferenceConnection, Buffer);
                }
            }
        }

        void IConnection.Data(object systemReference, object clientReference, byte[] data, int offset, int count)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                _ReceivedData = data;
                _ReceivedDataSize = count;
                _ReceivedDataOffset = offset;

                // Each DataAvailable call is expected to pull bytes through OnReceive. The loop
                // ends once the engine has taken every byte of this chunk.
                while (_ReceivedDataSize > 0)
                {
                    _secureclient.DataAvailable();
                }
            }
        }

        void IConnection.Stopped(object systemReference, object clientReference, bool bAbnormal, string abnormalReason)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                // Runs for every stop, normal or abnormal. The reason is not passed on.
                TcpConnectionClosed();
            }
        }
    }
}
