using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using Cynotor.Ng.Connections;
using Cynotor.Ng.Connections.Ssl;
using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.Connections.Vtp.proxy;
using Xunit;
using EMessageType = Cynotor.Ng.Connections.Vtp.messages.VtpClientMessage.MessageType.EMessageType;

namespace Security.Tests.Framework002
{
    // The VTP client runs over a stand-in SSL layer that keeps each message sent; messages encode
    // into the shared buffer, so these run one at a time with the message tests.
    [Collection("SharedEncodeBuffer")]
    public class TransportTests : IDisposable
    {
        private class Link : Client, Connection
        {
            public IClient Caller;
            public List<VtpClientMessage> Sent = new List<VtpClientMessage>();

            public void Start(IClient interfaceClient, object clientReference, out object systemReference, string endpoint, int port,
                DataProtocol dataProtocol, bool allowUntrustedServerCertificate, string displayName = "", string useClientCertificateWithName = "")
            {
                Caller = interfaceClient;
                systemReference = this;
            }
            public void Send(object SystemReference, byte[] data, int offset, int count)
            {
                var message = new VtpClientMessage();
                Assert.True(message.Decode(data, offset + 5, count - 5));
                Sent.Add(message);
            }
            public void Send(object SystemReference, byte[] data) { }
            public void Cancel(object systemReference) { }
            public void Cancel(ref object systemReference) { }
            public void Stop(object SystemReference) { }
            public void Stop(ref object SystemReference) { }
            public void DisableWatchdog(object SystemReference) { }
            public void SetInterface(object systemReference, IConnection interFace) { }
            public string RemoteEndPoint(object systemReference) { return null; }
        }

        private readonly Link link = new Link();
        private readonly Client sslClient = cynotor.ng.connections.ssl.client;
        private readonly Connection sslConnection = cynotor.ng.connections.ssl.connection;

        public TransportTests()
        {
            cynotor.ng.connections.ssl.client = link;
            cynotor.ng.connections.ssl.connection = link;
        }

        public void Dispose()
        {
            cynotor.ng.connections.ssl.client = sslClient;
            cynotor.ng.connections.ssl.connection = sslConnection;
        }

        // Starts the VTP client on its stored proxies (one unless told) and brings the link to the
        // first up.
        private IConnection Connect(Dictionary<string, string> options, int proxies = 1)
        {
            var settings = ProxySelectionTests.WithProxies(proxies);
            settings.Options = options;
            object vtp;
            cynotor.ng.connections.vtp.client.Start(null, null, out vtp, settings);
            return LinkUp();
        }

        // The link the client is connecting comes up: it identifies itself and sends the first
        // echo request of the probe.
        private IConnection LinkUp()
        {
            object reference = null;
            IConnection proxy;
            link.Caller.Success(null, null, link, out proxy, ref reference);
            return proxy;
        }

        // One read holding a VTP echo response per frame number, each sent back at once: the frame
        // byte, then the send time (ms since 1970) in 8 bytes, most significant first.
        private static byte[] EchoResponses(params byte[] frames)
        {
            var read = new List<byte>();
            foreach (byte frame in frames)
            {
                var payload = new byte[9];
                payload[0] = frame;
                BinaryPrimitives.WriteInt64BigEndian(payload.AsSpan(1), (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds);
                var message = new VtpClientMessage();
                message.ieMessageType.Present = true;
                message.ieMessageType.m_eMessageType = EMessageType.EchoDataResponse;
                message.ieEchoData.Present = true;
                message.ieEchoData.payload.Set(payload, payload.Length);
                message.Encode();
                int size = message.EncodedBufferSize;
                read.AddRange(new byte[] { 0, (byte)(size >> 24), (byte)(size >> 16), (byte)(size >> 8), (byte)size });
                read.AddRange(new ArraySegment<byte>(message.EncodedBuffer, 0, size));
            }
            return read.ToArray();
        }

        [Fact]
        public void APasAnswerThatChangesTheProxyListKeepsItsDnsRecords()
        {
            var selection = new ProxySelection(ProxySelectionTests.WithProxies(1));
            var answer = ProxySelectionTests.Response();
            answer.ieDnsResponse[0].Present = true;
            answer.ieDnsResponse[0].Name = "connectionserver";
            answer.ieDnsResponse[0].Addresses[0].IpAddress = "10.1.2.3";
            answer.ieDnsResponse[0].Addresses[0].Port = 443;

            selection.savePasResponse(answer);

            Assert.Equal("new1", selection.getProxy().ServiceName);
            Assert.NotNull(selection.getDnsRecord("connectionserver"));
        }

        // With no options stored the probe uses its defaults: 36-byte echo requests, 50 of them,
        // so the first answer does not end it.
        [Fact]
        public void WithNoStoredOptionsTheProbeSendsTheDefaultEchoRequests()
        {
            IConnection proxy = Connect(null);
            byte[] read = EchoResponses(1);
            proxy.Data(link, null, read, 0, read.Length);

            Assert.Equal(new[] { EMessageType.ClientIdentification, EMessageType.EchoDataRequest }, link.Sent.ConvertAll(m => m.ieMessageType.m_eMessageType.Value));
            Assert.Equal(36, link.Sent[1].ieEchoData.payload.BufferLength);
        }

        // The second of two answers in one read ends a two-packet probe, which opens the PAS session.
        [Fact]
        public void TwoVtpControlMessagesInOneReadAreBothHandled()
        {
            IConnection proxy = Connect(new Dictionary<string, string> { { "Proxy_NrOfProbePackets", "2" } });
            byte[] read = EchoResponses(1, 2);
            proxy.Data(link, null, read, 0, read.Length);

            Assert.Equal(3, link.Sent.Count);
            Assert.Equal(EMessageType.PasServerSessionRequest, link.Sent[2].ieMessageType.m_eMessageType.Value);
        }

        // A probe of more than 255 packets ends at the last answer, though its frame byte has
        // wrapped (packet 300 carries 44).
        [Fact]
        public void AProbeOfMoreThan255PacketsEndsAtTheLastAnswer()
        {
            var settings = ProxySelectionTests.WithProxies(1);
            settings.Options = new Dictionary<string, string> { { "Proxy_NrOfProbePackets", "300" } };
            object vtp;
            cynotor.ng.connections.vtp.client.Start(null, null, out vtp, settings);
            IConnection proxy = LinkUp();
            for (int packet = 1; packet <= 300; packet++)
            {
                if (packet > 1)
                {
                    ((VtpPrivate)vtp).sendEchoRequest();
                }
                byte[] read = EchoResponses((byte)packet);
                proxy.Data(link, null, read, 0, read.Length);
            }

            Assert.Equal(EMessageType.PasServerSessionRequest, link.Sent[^1].ieMessageType.m_eMessageType.Value);
        }

        // Half a frame read before the proxy link is lost is dropped: the next link's first answer
        // ends a one-packet probe, which opens the PAS session.
        [Fact]
        public void AHalfFrameFromALostProxyIsDropped()
        {
            IConnection proxy = Connect(new Dictionary<string, string> { { "Proxy_NrOfProbePackets", "1" } }, 2);
            byte[] read = EchoResponses(1);
            proxy.Data(link, null, read, 0, read.Length / 2);
            proxy.Stopped(link, null, true, "lost");
            proxy = LinkUp();
            proxy.Data(link, null, read, 0, read.Length);

            Assert.Equal(EMessageType.PasServerSessionRequest, link.Sent[^1].ieMessageType.m_eMessageType.Value);
        }
    }
}
