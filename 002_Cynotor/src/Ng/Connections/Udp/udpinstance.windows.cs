/*
 * Wraps a Windows DatagramSocket that is connected to one remote host and port, and reports
 * results to an IUdp callback, passing back an opaque client reference on each call. Start stores
 * the callback, hooks MessageReceived, then awaits ConnectAsync. Success or failure is reported
 * from a thread-pool thread that takes cynotor.ng.synchronization before calling Up or Down. Each
 * incoming datagram is copied into a new array and handed to Data under that same lock. Cancel
 * disposes the socket and clears the callback, so later Up, Down and Data calls are dropped by
 * their null checks.
 */
using System;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.ThreadPool;
    
namespace Cynotor.Ng.Connections.Udp
{
    internal class UdpInstance
    {
        private DatagramSocket _Socket;
        private IUdp           _Interface;
        private object         _ClientReference;
        
        /// <summary>
        /// Start is async void, so the caller cannot await it. It returns at the first await, and
        /// the outcome arrives only through Up or Down on the callback.
        /// </summary>
        public async void Start (string host, int port, IUdp iUdp, object ClientReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Udp, this, "Start"))
            {
                _Interface       = iUdp;
                _ClientReference = ClientReference;

                // A new socket is created on every call, so calling Start twice replaces the field
                // and leaves the first socket's handler attached.
                _Socket = new DatagramSocket();

                //---------------------------------------------
                // Setup event handlers
                //---------------------------------------------
                _Socket.MessageReceived += MessageReceived;
            }

            //---------------------------------------------
            // Start the receiving
            //---------------------------------------------
            try
            {
                // ConnectAsync takes the port as a service-name string, so 5004 is passed as
                // "5004".
                await _Socket.ConnectAsync(new HostName(host), port.ToString());
            }
            catch (Exception exception)
            {
                // Failure is reported on a separate thread under the shared lock. The exception
                // message becomes the description that Down passes to the callback.
                cynotor.ng.threadpool.StartThread 
                   ("Udp DOWN offloader", () => { lock (cynotor.ng.synchronization)
                                                  {
                                                     using (CLogTrace.FwFunctionEntry(Activity.Udp, this, "Start")) 
                                                     { 
                                                        Down (exception.Message); 
                                                     }
                                                  }}
                   );
                // Returning here means Up is never reported after a failed connect.
                return;
            }

            lock (cynotor.ng.synchronization)
            {
                // The outer lock is held only while the thread is queued. The queued delegate
                // takes the same lock again when it runs.
                cynotor.ng.threadpool.StartThread 
                   ("Udp UP offloader", () => { lock (cynotor.ng.synchronization)
                                                {
                                                   using (CLogTrace.FwFunctionEntry(Activity.Udp, this, "Start")) 
                                                   { 
                                                      Up(); 
                                                   }
                                                }}
                   );
            }
        }

        private void Up()
        {
            // Monitor locks are re-entrant, so this lock is also taken when Up runs inside the
            // delegate that already holds it.
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FwFunctionEntry (Activity.Udp, this, "Up"))
                {
                    // After Cancel clears _Interface, a late Up is dropped silently.
                    if (_Interface != null)
                    {
                        _Interface.Up (this, _ClientReference);
                    }
                }
            }
        }

        private void Down(string description)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FwFunctionEntry (Activity.Udp, this, "Down"))
                {
                    if (_Interface != null)
                    {
                        _Interface.Down (this, _ClientReference, description);
                    }
                }
            }
        }

        public void Cancel()
        {
            // Any exception from Dispose is absorbed. A second Cancel throws on the null _Socket
            // inside the try and is ignored as well.
            using (CLogTrace.FwFunctionEntry (Activity.Udp, this, "Cancel"))
            {
                //---------------------------------------------
                // Close the listener socket
                //---------------------------------------------
                try
                {
                    _Socket.Dispose();
                    _Socket = null ;
                    _Interface = null;
                }
                catch (Exception)
                {
                }
            }
        }
        
        /// <summary>
        /// Writes the first Count bytes of Data.
        /// </summary>
        public async void Send(Byte[] Data, int Count)
        {
            //---------------------------------------------
            // Add data to buffer
            //---------------------------------------------
            DataWriter Writer = new DataWriter(_Socket.OutputStream);
            
            using (CLogTrace.FwFunctionEntry (Activity.Udp, this, "Send"))
            {
                // Only the first Count bytes are copied: with a 100-byte Data and a Count of 40,
                // 40 bytes are written. A Count larger than Data.Length makes ArraySegment throw
                // before anything is sent.
                Writer.WriteBytes (new ArraySegment<Byte>(Data, 0, Count).ToArray());
            }

            try
            {
               //---------------------------------------------
               // Send
               //---------------------------------------------
               await Writer.StoreAsync();
               await Writer.FlushAsync();
               // Detaching leaves the socket's OutputStream open when the writer is dropped, so a
               // later Send can attach a new writer to the same stream.
               Writer.DetachStream();
            }
            catch (Exception)
            {
                lock (cynotor.ng.synchronization)
                {
                    using (CLogTrace.FwFunctionEntry (Activity.Udp, this, "Send"))
                    {
                    }
                }
            }
        }

        public bool DisableTraceOnData { get; set; }

        private void MessageReceived(DatagramSocket sender, DatagramSocketMessageReceivedEventArgs args) 
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FwFunctionEntry (Activity.Udp, this, "MessageReceived"))
                {
                    //---------------------------------------------
                    // Get the data and send it on to the connection
                    //---------------------------------------------
                    try
                    {
                        DataReader DataReader     = args.GetDataReader();
                        // UnconsumedBufferLength is the size of this datagram, so each datagram is
                        // read into its own exactly sized array.
                        int               DataLength   = (int) DataReader.UnconsumedBufferLength;
                        Byte[]            Data         = new Byte[DataLength];
                                                         
                        DataReader.ReadBytes(Data);
                        
                        if (_Interface != null)
                        {
                            // The array and its length are passed on while the shared lock is
                            // still held, so the callback runs serialized with Up and Down.
                            _Interface.Data (this, _ClientReference, Data, DataLength);
                        }

                        DataReader.Dispose();
                    }
                    catch (Exception exception) 
                    {
                        // SocketError.GetStatus maps the exception's HResult onto a
                        // SocketErrorStatus value.
                        SocketErrorStatus status = SocketError.GetStatus(exception.HResult);
                         
                        if (status != SocketErrorStatus.ConnectionResetByPeer && status == SocketErrorStatus.Unknown)
                        {
                            throw;
                        }
                    }
                }
            }
        }        
    }
}
