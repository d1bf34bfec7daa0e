using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Authentication;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SBSSLClient;
using Xunit;

namespace Security.Tests.Ssl
{
    public class TElSSLClientTests
    {
        // One direction of the in-memory link: what one side writes, the other reads.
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

            // Everything written so far, as one chunk.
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
            public override void Write(byte[] buffer, int offset, int count)
            {
                var chunk = new byte[count];
                Buffer.BlockCopy(buffer, offset, chunk, 0, count);
                _out.Add(chunk);
            }
            public override void Flush() { }
            public override bool CanRead => true;
            public override bool CanWrite => true;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }

        // The client wired as Cynotor's SSL layer wires it: ClientInstance's handlers until the
        // connection opens, then ConnectionInstance's, which sends its first message from inside
        // OnOpenConnection. Every handler takes the shared lock, and the data arrives under it,
        // as from the TCP layer; OnReceive is SslBase's.
        private sealed class Owner
        {
            public readonly object Sync = new object();
            public readonly TElSSLClient Client = new TElSSLClient();
            public readonly Link ToServer = new Link(), ToClient = new Link();
            public bool AllowUntrusted;
            public bool? InitialValidate;
            public SBX509.TElX509Certificate ServerCertificate;
            public bool Opened;
            public TSBCloseReason? Closed;
            public readonly MemoryStream Received = new MemoryStream();
            public byte[] FirstMessage;
            // Which chunk from the server was being worked on when the connection opened, and
            // when the first data arrived.
            public int OpenedInChunk, FirstDataInChunk;
            private int _chunks;
            // Set when a handler runs on a thread other than the owner's.
            public bool OtherThread;
            private readonly int _thread = Environment.CurrentManagedThreadId;
            private byte[] _data;
            private int _size, _offset;

            public Owner()
            {
                Client.OnOpenConnection += OnOpenConnection;
                Client.OnSend += OnSend;
                Client.OnReceive += OnReceive;
                Client.OnCertificateValidate += OnCertificateValidate;
                Client.OnCloseConnection += OnCloseConnection;
            }

            private void OnReceive(object sender, ref byte[] buffer, int maxSize, out int written)
            {
                OtherThread |= Environment.CurrentManagedThreadId != _thread;
                lock (Sync)
                {
                    int count = Math.Min(maxSize, _size);
                    Buffer.BlockCopy(_data, _offset, buffer, 0, count);
                    _size -= count;
                    _offset += count;
                    written = count;
                }
            }

            private void OnSend(object sender, byte[] buffer)
            {
                OtherThread |= Environment.CurrentManagedThreadId != _thread;
                lock (Sync) ToServer.Add(buffer);
            }

            private void OnCertificateValidate(object sender, SBX509.TElX509Certificate certificate, ref bool validate)
            {
                OtherThread |= Environment.CurrentManagedThreadId != _thread;
                lock (Sync)
                {
                    InitialValidate = validate;
                    ServerCertificate = certificate;
                    if (AllowUntrusted) validate = true;
                }
            }

            private void OnOpenConnection(object sender)
            {
                OtherThread |= Environment.CurrentManagedThreadId != _thread;
                lock (Sync)
                {
                    Client.OnOpenConnection -= OnOpenConnection;
                    Client.OnSend -= OnSend;
                    Client.OnReceive -= OnReceive;
                    Client.OnCertificateValidate -= OnCertificateValidate;
                    Opened = true;
                    OpenedInChunk = _chunks;
                    Client.OnSend += OnSend;
                    Client.OnReceive += OnReceive;
                    // As ConnectionInstance: the first message goes out before the connection is
                    // ready for data.
                    if (FirstMessage != null) Client.SendData(FirstMessage);
                    Client.OnData += OnData;
                }
            }

            private void OnData(object sender, byte[] buffer)
            {
                OtherThread |= Environment.CurrentManagedThreadId != _thread;
                lock (Sync)
                {
                    if (Received.Length == 0) FirstDataInChunk = _chunks;
                    Received.Write(buffer, 0, buffer.Length);
                }
            }

            private void OnCloseConnection(object sender, TSBCloseReason reason)
            {
                OtherThread |= Environment.CurrentManagedThreadId != _thread;
                lock (Sync) { Closed = reason; Client.Close(true); }
            }

            // Hands the server's output to the client as SslBase does with TCP data, until the
            // condition holds: each time the server waits for input (or has ended), all it wrote
            // arrives as one chunk, as TCP may join what was sent in several writes.
            public void PumpUntil(Func<bool> done, Task server)
            {
                while (!done())
                {
                    var waited = Stopwatch.StartNew();
                    while (!ToServer.ReaderWaiting && !server.IsCompleted)
                    {
                        Assert.True(waited.ElapsedMilliseconds < 10000, "the server did not answer");
                        Thread.Sleep(1);
                    }
                    byte[] chunk = ToClient.TakeAll();
                    Assert.True(chunk.Length > 0, "the server sent nothing");
                    lock (Sync)
                    {
                        _chunks++;
                        _data = chunk;
                        _size = chunk.Length;
                        _offset = 0;
                        while (_size > 0) Client.DataAvailable();
                    }
                }
            }
        }

        private static X509Certificate2 MakeServerCertificate()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=Test Server", key, HashAlgorithmName.SHA256);
            using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            // A certificate with its key, usable by the server side on every platform.
            return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
        }

        private static Task<Exception> RunServer(Owner owner, X509Certificate2 certificate, Action<SslStream> talk, SslProtocols protocols = SslProtocols.None)
        {
            return Task.Run(() =>
            {
                using var stream = new SslStream(new ServerStream(owner.ToServer, owner.ToClient));
                try
                {
                    stream.AuthenticateAsServer(new SslServerAuthenticationOptions { ServerCertificate = certificate, EnabledSslProtocols = protocols });
                    talk(stream);
                    return null;
                }
                catch (Exception e)
                {
                    return e;
                }
            });
        }

        [Fact]
        public void HandshakeDataBothWaysAndCleanClose()
        {
            using var certificate = MakeServerCertificate();
            var owner = new Owner { AllowUntrusted = true, FirstMessage = Encoding.ASCII.GetBytes("ping") };
            var server = RunServer(owner, certificate, stream =>
            {
                var buffer = new byte[4];
                int read = 0;
                while (read < 4) read += stream.Read(buffer, read, 4 - read);
                Assert.Equal("ping", Encoding.ASCII.GetString(buffer));
                stream.Write(Encoding.ASCII.GetBytes("pong"));
                stream.ShutdownAsync().GetAwaiter().GetResult();
            });

            lock (owner.Sync) owner.Client.Open();
            owner.PumpUntil(() => owner.Closed != null, server);

            Assert.Null(server.Result);
            // Self-signed, so not trusted by the system: the handler's answer let it through.
            Assert.False(owner.InitialValidate);
            Assert.Equal(certificate.RawData, owner.ServerCertificate.CertificateBinary);
            Assert.True(owner.Opened);
            Assert.Equal("pong", Encoding.ASCII.GetString(owner.Received.ToArray()));
            Assert.Equal(TSBCloseReason.crClean, owner.Closed);
            Assert.False(owner.OtherThread);
        }

        [Fact]
        public void DataJoinedToTheHandshakeEndComesAfterOpen()
        {
            using var certificate = MakeServerCertificate();
            var owner = new Owner { AllowUntrusted = true, FirstMessage = Encoding.ASCII.GetBytes("ping") };
            // TLS 1.2: the server's Finished and its first data go out before it reads again,
            // so they reach the client in one chunk.
            var server = RunServer(owner, certificate, stream =>
            {
                stream.Write(Encoding.ASCII.GetBytes("hello"));
                var buffer = new byte[4];
                int read = 0;
                while (read < 4) read += stream.Read(buffer, read, 4 - read);
                Assert.Equal("ping", Encoding.ASCII.GetString(buffer));
                stream.ShutdownAsync().GetAwaiter().GetResult();
            }, SslProtocols.Tls12);

            lock (owner.Sync) owner.Client.Open();
            owner.PumpUntil(() => owner.Closed != null, server);

            Assert.Null(server.Result);
            Assert.Equal(owner.OpenedInChunk, owner.FirstDataInChunk);
            Assert.Equal("hello", Encoding.ASCII.GetString(owner.Received.ToArray()));
            Assert.Equal(TSBCloseReason.crClean, owner.Closed);
        }

        [Fact]
        public void CloseNotSilentSendsCloseNotify()
        {
            using var certificate = MakeServerCertificate();
            var owner = new Owner { AllowUntrusted = true };
            int serverRead = -1;
            var server = RunServer(owner, certificate, stream => serverRead = stream.Read(new byte[16], 0, 16));

            lock (owner.Sync) owner.Client.Open();
            owner.PumpUntil(() => owner.Opened, server);
            lock (owner.Sync) owner.Client.Close(false);

            // The server reads the alert as the end of the stream, not as an error.
            Assert.Null(server.Result);
            Assert.Equal(0, serverRead);
            Assert.Null(owner.Closed);
        }

        [Fact]
        public void CertificateRefusedByTheOwnerEndsTheConnection()
        {
            using var certificate = MakeServerCertificate();
            var owner = new Owner { AllowUntrusted = false };
            var server = RunServer(owner, certificate, stream => stream.Read(new byte[1], 0, 1));

            lock (owner.Sync) owner.Client.Open();
            owner.PumpUntil(() => owner.Closed != null, server);

            Assert.False(owner.InitialValidate);
            Assert.False(owner.Opened);
            Assert.Equal(TSBCloseReason.crError, owner.Closed);
            owner.ToServer.Add(new byte[0]);
        }
    }
}
