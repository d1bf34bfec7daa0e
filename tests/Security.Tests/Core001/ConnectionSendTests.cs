using System;
using System.Collections.Generic;
using Cynotor.Ng.Connections;
using Cynotor.Vccb;
using Messages;
using Xunit;

namespace Security.Tests.Core001
{
    /// <summary>
    /// The core's own Connection, linked over TCP to a transport that records what it is given.
    /// The messages are filled as the call jobs (Voip) fill their shared instances.
    /// </summary>
    // Every message encodes into one process-wide buffer by default: message tests run one at a time.
    [Collection("SharedEncodeBuffer")]
    public class ConnectionSendTests : IDisposable
    {
        private sealed class RecordingLink : Cynotor.Ng.Connections.Tcp.Client, Cynotor.Ng.Connections.Tcp.Connection
        {
            public DataProtocol Protocol;
            public readonly List<byte[]> Sent = new List<byte[]>();

            public void Start(Cynotor.Ng.Connections.Tcp.IClient interfaceClient, object clientReference, out object systemReference,
                string endPoint, int port, DataProtocol dataprotocol, string displayName = "")
            {
                Protocol = dataprotocol;
                systemReference = this;
            }
            public void Send(object systemReference, byte[] data) { Send(systemReference, data, 0, data.Length); }
            public void Send(object systemReference, byte[] data, int offset, int count) { Sent.Add(new ArraySegment<byte>(data, offset, count).ToArray()); }
            public void Cancel(object systemReference) { }
            public void Cancel(ref object systemReference) { }
            public void Stop(object systemReference) { }
            public void Stop(ref object systemReference) { }
            public void DisableWatchdog(object systemReference) { }
            public void SetInterface(object systemReference, IConnection interFace) { }
            public string RemoteEndPoint(object systemReference) { return ""; }
        }

        private readonly RecordingLink _Link = new RecordingLink();
        private readonly Cynotor.Ng.Connections.Tcp.Private.Tcp _Tcp = cynotor.ng.connections.tcp;
        private readonly Cynotor.Ng.Connections.Tcp.Client _Client;
        private readonly Cynotor.Ng.Connections.Tcp.Connection _Connection;

        public ConnectionSendTests()
        {
            _Client = _Tcp.client;
            _Connection = _Tcp.connection;
            _Tcp.client = _Link;
            _Tcp.connection = _Link;
            vccb.connection.SetConnectionParameters(null, null, Connection.ConnectionTypeEnum.Tcp, null, null);
            vccb.connection.Start();
            IConnection unused;
            object reference = null;
            ((Cynotor.Ng.Connections.Tcp.IClient)vccb.connection).Success(_Link, null, _Link, out unused, ref reference);
        }

        public void Dispose()
        {
            vccb.connection.Cancel();
            vccb.connection.SetConnectionParameters(null, null, null, null, null);
            _Tcp.client = _Client;
            _Tcp.connection = _Connection;
        }

        private VoipClientAndConnectionServerMessage Sent(int index)
        {
            var m = new VoipClientAndConnectionServerMessage();
            Assert.True(m.Decode(_Link.Sent[index], 0, _Link.Sent[index].Length));
            Assert.True(m.ieALVIZAVersion.Present);
            return m;
        }

        private static AdditionalCynotorVoipSignalingMessage Signaling(VoipClientAndConnectionServerMessage m)
        {
            Assert.True(m.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Present);
            return m.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Message.Value;
        }

        // As Voip.SendDtmfMessage.
        private static void SendDtmf(string digit)
        {
            AdditionalCynotorVoipSignalingMessage.Instance.Clear();
            AdditionalCynotorVoipSignalingMessage.Instance.ieMessageType.Present = true;
            AdditionalCynotorVoipSignalingMessage.Instance.ieMessageType.m_eMessageType = AdditionalCynotorVoipSignalingMessage.MessageType.EMessageType.Dtmf;
            AdditionalCynotorVoipSignalingMessage.Instance.ieDtmf.Present = true;
            AdditionalCynotorVoipSignalingMessage.Instance.ieDtmf.m_sDtmf = digit;
            AdditionalCynotorVoipSignalingMessage.Instance.ieReference.Present = true;
            AdditionalCynotorVoipSignalingMessage.Instance.ieReference.m_uiReference = 7u;
            vccb.connection.Send(AdditionalCynotorVoipSignalingMessage.Instance);
        }

        [Fact]
        public void TwoDtmfDigitsInARowBothGoOutWhole()
        {
            SendDtmf("1");
            SendDtmf("2");

            // The link to the connection server is framed by a plain 4-byte length.
            Assert.Equal(DataProtocol.Tpkt, _Link.Protocol);
            Assert.Equal("1", Signaling(Sent(0)).ieDtmf.m_sDtmf.Value);
            Assert.Equal("2", Signaling(Sent(1)).ieDtmf.m_sDtmf.Value);
            Assert.Equal(7u, Signaling(Sent(1)).ieReference.m_uiReference.Value);
        }

        [Fact]
        public void AChargeInfoReceivedAfterADtmfDoesNotRideOnTheCallEnd()
        {
            SendDtmf("5");
            var reply = new VoipClientAndConnectionServerMessage();
            reply.ieCallControlMessage.Present = true;
            var charge = reply.ieCallControlMessage.Message.Value;
            charge.ieAdditionalCynotorVoipSignalingMessage.Present = true;
            charge.ieAdditionalCynotorVoipSignalingMessage.Message.Value.ieTotalChargeForCall.Present = true;
            charge.ieAdditionalCynotorVoipSignalingMessage.Message.Value.ieTotalChargeForCall.m_i64Charge = 120L;
            reply.Encode();
            ((IConnection)vccb.connection).Data(_Link, null, reply.EncodedBuffer, 0, reply.EncodedBufferSize);

            // As Voip.SendCallEndMessage, which sets only the reference of the signalling message.
            SimpleCallControlMessage.Instance.Clear();
            SimpleCallControlMessage.Instance.ieMessageType.Present = true;
            SimpleCallControlMessage.Instance.ieMessageType.m_eMessageType.Value = SimpleCallControlMessage.MessageType.EMessageType.CallEnd;
            AdditionalCynotorVoipSignalingMessage.Instance.ieReference.Present = true;
            AdditionalCynotorVoipSignalingMessage.Instance.ieReference.m_uiReference = 7u;
            vccb.connection.Send(AdditionalCynotorVoipSignalingMessage.Instance, SimpleCallControlMessage.Instance);

            var end = Sent(1);
            Assert.Equal(SimpleCallControlMessage.MessageType.EMessageType.CallEnd, end.ieCallControlMessage.Message.Value.ieSimpleCallControlMessage.Message.Value.ieMessageType.m_eMessageType.Value);
            Assert.Equal(7u, Signaling(end).ieReference.m_uiReference.Value);
            Assert.False(Signaling(end).ieTotalChargeForCall.Present);
        }
    }
}
