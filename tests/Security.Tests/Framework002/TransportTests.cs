using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using Cynotor.Ng.Connections;
using Cynotor.Ng.Connections.Ssl;
using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.Connections.Vtp.proxy;
using Xunit;
using VtpClientProtocol = Cynotor.Ng.Connections.Vtp.VtpClientProtocol;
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

        // A session on one VTP channel, opened by the given start, that keeps the sequence and
        // timestamp of each RTP packet it receives.
        private class ChannelSession : VtpSession
        {
            private readonly Func<VtpClientProtocol, object, ChannelInfo> start;
            public List<(short, int)> Received = new List<(short, int)>();

            public ChannelSession(VtpPrivate vtp, Func<VtpClientProtocol, object, ChannelInfo> start) : base(vtp, null, false)
            {
                this.start = start;
            }
            protected override ChannelInfo createSession() { return start(VtpClientProtocol, ConnectionReference); }
            public override void vtpSessionConnected() { }
            public override void vtpSessionConnectRefused() { }
            public override void vtpSessionConnectError(string error) { }
            public override void handleRtpData(byte[] buffer, int offset, int length, short sequenceNumber, int timestamp)
            {
                Received.Add((sequenceNumber, timestamp));
            }
        }

        private readonly Link link = new Link();
        private object vtp;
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

        // A VTP control message from the proxy about one session, framed as read from the link.
        private static byte[] SessionMessage(EMessageType type, short session)
        {
            var message = new VtpClientMessage();
            message.ieMessageType.Present = true;
            message.ieMessageType.m_eMessageType = type;
            message.ieSessionNumber.Present = true;
            message.ieSessionNumber.sessionNumber = session;
            message.Encode();
            int size = message.EncodedBufferSize;
            var read = new List<byte> { 0, (byte)(size >> 24), (byte)(size >> 16), (byte)(size >> 8), (byte)size };
            read.AddRange(new ArraySegment<byte>(message.EncodedBuffer, 0, size));
            return read.ToArray();
        }

        // One read of one-byte RTP packets on a channel, one per sequence byte: the channel, the
        // sequence, then (variable payload) the length in 2 bytes, most significant first.
        private static byte[] RtpPackets(ChannelInfo channel, bool variablePayload, params byte[] sequences)
        {
            var read = new List<byte>();
            foreach (byte sequence in sequences)
            {
                read.AddRange(new byte[] { (byte)channel.Channel, sequence });
                if (variablePayload)
                {
                    read.AddRange(new byte[] { 0, 1 });
                }
                read.Add(0x55);
            }
            return read.ToArray();
        }

        // The sequence byte wrapping from 255 to 0 is one packet on: 160 samples more.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnRtpSequenceByteThatWrapsIsOnePacketOn(bool variablePayload)
        {
            IConnection proxy = Connect(null);
            var session = new ChannelSession((VtpPrivate)vtp, (protocol, reference) => variablePayload
                ? protocol.txSessionStartRtpVarPayloadSessionRequest(reference, "10.0.0.1", 5000, 114, 160)
                : protocol.txSessionStartRtpRequest(reference, "10.0.0.1", 5000, 0, 160, 1));
            Assert.True(session.createVtpSession());
            byte[] read = RtpPackets(session.Channel, variablePayload, 254, 255, 0, 1);
            proxy.Data(link, null, read, 0, read.Length);

            Assert.Equal(new[] { ((short)254, 254 * 160), ((short)255, 255 * 160), ((short)256, 256 * 160), ((short)257, 257 * 160) }, session.Received);
        }

        // A variable payload session opened by the generic start asks for 160 samples per frame,
        // and its packets are stamped so.
        [Fact]
        public void AVariablePayloadSessionFromTheGenericStartStampsItsFrames()
        {
            IConnection proxy = Connect(null);
            var session = new ChannelSession((VtpPrivate)vtp, (protocol, reference) =>
                protocol.txSessionStart(reference, "10.0.0.1", 5000, ChannelInfo.ChannelTypeEnum.TYPE_RTP_VAR_PAYLOAD));
            Assert.True(session.createVtpSession());
            byte[] read = RtpPackets(session.Channel, true, 1, 2);
            proxy.Data(link, null, read, 0, read.Length);

            Assert.Equal(160, link.Sent[^1].ieRtpVarPayloadSessionInfo.samplesPerFrame.Value);
            Assert.Equal(new[] { ((short)1, 160), ((short)2, 320) }, session.Received);
        }

        // A session the proxy refuses, or whose TCP connection fails, gives its channel back: more
        // sessions than there are channels open one after another.
        [Theory]
        [InlineData(EMessageType.SessionRefused)]
        [InlineData(EMessageType.VtpTcpConnectionFailed)]
        public void ASessionThatFailsToOpenFreesItsChannel(EMessageType failure)
        {
            IConnection proxy = Connect(null);
            for (int attempt = 0; attempt < 300; attempt++)
            {
                var session = new ChannelSession((VtpPrivate)vtp, (protocol, reference) =>
                    protocol.txSessionStart(reference, "10.0.0.1", 80, ChannelInfo.ChannelTypeEnum.TYPE_TCP));
                Assert.True(session.createVtpSession(), "attempt " + attempt);
                byte[] read = SessionMessage(failure, session.Channel.Channel);
                proxy.Data(link, null, read, 0, read.Length);
            }

            Assert.False(((VtpPrivate)vtp).areThereSessionsActive());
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
