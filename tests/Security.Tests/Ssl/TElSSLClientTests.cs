using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cynotor.Ng.Connections;
using Xunit;

namespace Security.Tests.Ssl
{
    // 002's SSL client (Ssl.Private.ClientInstance, then the ConnectionInstance it hands over)
    // over TElSSLClient, with the framework's TCP layer (cynotor.ng.connections.tcp) replaced by
    // an in-memory link to a System.Net.Security.SslStream server.
    // Swaps the framework's TCP layer, which the core's connection tests swap too: one at a time with them.
    [Collection("SharedEncodeBuffer")]
    public class TElSSLClientTests
    {
        // One direction of the link: what one side writes, the other reads.
        private sealed class Link
        {
            private readonly Queue<byte[]> _chunks = new Queue<byte[]>();
            private bool _waiting;

            public void Add(byte[] chunk)
            {
                lock (_chunks) { _chunks.Enqueue(chunk); Monitor.PulseAll(_chunks); }
            }

            // Waits for the next chunk; null after 10 s.
            public byte[] Take()
            {
                lock (_chunks)
                {
                    while (_chunks.Count == 0)
                    {
                        _waiting = true;
                        if (!Monitor.Wait(_chunks, 10000)) { _waiting = false; return null; }
                    }
                    _waiting = false;
                    return _chunks.Dequeue();
                }
            }

            // Everything written so far, as one chunk, as TCP may join several writes.
            public byte[] TakeAll()
            {
                lock (_chunks)
                {
                    var all = new MemoryStream();
                    while (_chunks.Count > 0) all.Write(_chunks.Dequeue());
                    return all.ToArray();
                }
            }

            // True while the reader waits with nothing left to read.
            public bool ReaderWaiting
            {
                get { lock (_chunks) return _waiting && _chunks.Count == 0; }
            }
        }

        // The server's end: a blocking stream over two links.
        private sealed class ServerStream : Stream
        {
            private readonly Link _in, _out;
            private byte[] _pending = new byte[0];
            private int _offset;
            public ServerStream(Link input, Link output) { _in = input; _out = output; }
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (_offset == _pending.Length)
                {
                    _pending = _in.Take() ?? throw new TimeoutException();
                    _offset = 0;
                    if (_pending.Length == 0) return 0;
                }
                int n = Math.Min(count, _pending.Length - _offset);
                Buffer.BlockCopy(_pending, _offset, buffer, offset, n);
                _offset += n;
                return n;
            }
            public override void Write(byte[] buffer, int offset, int count) => _out.Add(buffer.AsSpan(offset, count).ToArray());
            public override void Flush() { }
            public override bool CanRead => true;
            public override bool CanWrite => true;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }

        // Stands in the framework's TCP layer (its own needs Windows sockets) and is the SSL
        // layer's owner: Ssl.IClient and the IConnection its connection reports to.
        private sealed class Peer : Cynotor.Ng.Connections.Tcp.Client, Cynotor.Ng.Connections.Tcp.Connection,
            Cynotor.Ng.Connections.Ssl.IClient, IConnection
        {
            public readonly Link ToServer = new Link(), ToClient = new Link();
            public readonly object TcpConnection = new object();
            public Cynotor.Ng.Connections.Tcp.IClient TcpOwner;
            public IConnection TcpData;
            public object SslConnection;
            public byte[] FirstMessage, Reply;
            public string FailedWith, StoppedWith;
            public bool TcpCancelled;
            public readonly MemoryStream Received = new MemoryStream();

            public void Start(Cynotor.Ng.Connections.Tcp.IClient interfaceClient, object clientReference, out object systemReference,
                string endPoint, int port, DataProtocol dataprotocol, string displayName = "")
            {
                Assert.Equal(DataProtocol.Raw, dataprotocol);
                TcpOwner = interfaceClient;
                systemReference = this;
            }
            public void Cancel(object systemReference) => TcpCancelled |= systemReference == TcpConnection;
            public void Cancel(ref object systemReference) => Cancel(systemReference);
            public void Send(object systemReference, byte[] data) { Assert.Same(TcpConnection, systemReference); ToServer.Add(data); }
            public void Send(object systemReference, byte[] data, int offset, int count) => Send(systemReference, data.AsSpan(offset, count).ToArray());
            public void Stop(object systemReference) => throw new NotSupportedException();
            public void Stop(ref object systemReference) => throw new NotSupportedException();
            public void DisableWatchdog(object systemReference) => throw new NotSupportedException();
            public void SetInterface(object systemReference, IConnection interFace) => TcpData = interFace;
            public string RemoteEndPoint(object systemReference) => "null";

            // Ssl.IClient: as the core does, the first message goes out from Success.
            public void Success(object systemReferenceClient, object clientReferenceClient, object systemReferenceConnection,
                out IConnection interfaceConnection, ref object clientReferenceConnection)
            {
                SslConnection = systemReferenceConnection;
                interfaceConnection = this;
                if (FirstMessage != null)
                    cynotor.ng.connections.ssl.connection.Send(systemReferenceConnection, FirstMessage, 0, FirstMessage.Length);
            }
            public void Failed(object systemReferenceClient, object clientReferenceClient, string description) => FailedWith = description;
            // Received keeps the data; a Reply goes back from inside the handler.
            public void Data(object systemReference, object clientReference, byte[] data, int offset, int count)
            {
                Received.Write(data, offset, count);
                if (Reply != null)
                    cynotor.ng.connections.ssl.connection.Send(systemReference, Reply, 0, Reply.Length);
            }
            public void Stopped(object systemReference, object clientReference, bool bAbnormal, string abnormalReason) => StoppedWith = abnormalReason;

            // The TCP side under the shared lock, as Tcp.ClientInstance and ConnectionInstance:
            // the connection is made, then each time the server waits for input (or has ended)
            // all it wrote arrives as one chunk; once it has ended the connection stops.
            public void Run(Task server)
            {
                lock (cynotor.ng.synchronization)
                    TcpOwner.Success(this, null, TcpConnection, out TcpData, ref Unused);
                while (true)
                {
                    var waited = Stopwatch.StartNew();
                    while (!ToServer.ReaderWaiting && !server.IsCompleted)
                    {
                        Assert.True(waited.ElapsedMilliseconds < 10000, "the server did not answer");
                        Thread.Sleep(1);
                    }
                    byte[] chunk = ToClient.TakeAll();
                    lock (cynotor.ng.synchronization)
                    {
                        if (chunk.Length > 0)
                            TcpData.Data(TcpConnection, null, chunk, 0, chunk.Length);
                        else if (server.IsCompleted)
                        {
                            if (!TcpCancelled) TcpData.Stopped(TcpConnection, null, true, "No bytes read");
                            return;
                        }
                        else
                            Assert.Fail("the server sent nothing");
                    }
                }
            }
            private object Unused;
        }

        private static Exception Connect(Peer peer, bool allowUntrusted, Action<SslStream> talk)
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=Test Server", key, HashAlgorithmName.SHA256);
            using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            using var certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
            var server = Task.Run(() =>
            {
                using var stream = new SslStream(new ServerStream(peer.ToServer, peer.ToClient));
                try
                {
                    // TLS 1.2: the server's Finished and its first data go out before it reads
                    // again, so they reach the client in one chunk.
                    stream.AuthenticateAsServer(new SslServerAuthenticationOptions { ServerCertificate = certificate, EnabledSslProtocols = SslProtocols.Tls12 });
                    talk(stream);
                    return null;
                }
                catch (Exception e)
                {
                    return e;
                }
            });

            var tcp = cynotor.ng.connections.tcp;
            var (savedClient, savedConnection) = (tcp.client, tcp.connection);
            tcp.client = peer;
            tcp.connection = peer;
            try
            {
                lock (cynotor.ng.synchronization)
                    cynotor.ng.connections.ssl.client.Start(peer, null, out _, "localhost", 443, DataProtocol.Tpkt, allowUntrusted);
                peer.Run(server);
            }
            finally
            {
                tcp.client = savedClient;
                tcp.connection = savedConnection;
            }
            return server.Result;
        }

        private static byte[] Framed(string text)
        {
            byte[] payload = Encoding.ASCII.GetBytes(text);
            byte[] message = new byte[4 + payload.Length];
            message[3] = (byte)payload.Length;
            payload.CopyTo(message, 4);
            return message;
        }

        // Handshake with an untrusted certificate let through, data both ways in Tpkt frames
        // (the server's first data joined to the handshake's end), the server's close reported.
        [Fact]
        public void HandshakeDataBothWaysAndCleanClose()
        {
            var peer = new Peer { FirstMessage = Encoding.ASCII.GetBytes("ping") };
            byte[] ping = new byte[8];
            var error = Connect(peer, true, stream =>
            {
                stream.Write(Framed("pong"));
                stream.ReadExactly(ping);
                stream.ShutdownAsync().GetAwaiter().GetResult();
            });

            Assert.Null(error);
            Assert.Null(peer.FailedWith);
            Assert.NotNull(peer.SslConnection);
            Assert.Equal(Framed("ping"), ping);
            Assert.Equal("pong", Encoding.ASCII.GetString(peer.Received.ToArray()));
            Assert.Equal("crClean", peer.StoppedWith);
            Assert.True(peer.TcpCancelled);
        }

        // The server's last data and its close_notify arrive in one read and the data handler
        // replies: the reply is dropped and the close is reported.
        [Fact]
        public void ReplyToTheLastDataBeforeCloseIsDropped()
        {
            var peer = new Peer { FirstMessage = Encoding.ASCII.GetBytes("ping"), Reply = Encoding.ASCII.GetBytes("ack") };
            var error = Connect(peer, true, stream =>
            {
                stream.ReadExactly(new byte[8]);
                stream.Write(Framed("bye"));
                stream.ShutdownAsync().GetAwaiter().GetResult();
            });

            Assert.Null(error);
            Assert.Equal("bye", Encoding.ASCII.GetString(peer.Received.ToArray()));
            Assert.Equal("crClean", peer.StoppedWith);
        }

        // Without allowUntrustedServerCertificate the self-signed certificate is refused: the
        // connection is never handed over, and when the server ends it the owner hears Failed.
        [Fact]
        public void UntrustedCertificateRefused()
        {
            var peer = new Peer();
            var error = Connect(peer, false, stream => { });

            Assert.Null(error);
            Assert.Null(peer.SslConnection);
            Assert.Equal("The connection was closed", peer.FailedWith);
        }
    }
}
