using System;
using System.Collections.Generic;
using System.Linq;
using Cynotor.Ng.Connections;
using Cynotor.Vccb;
using Cynotor.Vccb.Session.Call;
using Cynotor.Vccb.Session.Messaging;
using Messages;
using VoipCommonCodeBase.Extension;
using Xunit;

namespace Security.Tests.Core001
{
    /// <summary>
    /// The core joined as winrtbase.Init joins it (004's audio extension, vccb.Start, the account's
    /// sign-in over the connection), with the TCP layer replaced by a link that records what it is
    /// given and the host interfaces 006 fills with Windows objects by a plain host. The connection
    /// server's replies go in through the connection's Data.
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

        /// <summary>
        /// The VTP client and its connection-server session, recording which clients are cancelled.
        /// </summary>
        private sealed class RecordingVtp : Cynotor.Ng.Connections.Vtp.Client, Cynotor.Ng.Connections.Vtp.ConnectionServer
        {
            public readonly List<object> CancelledClients = new List<object>();

            public void Start(Cynotor.Ng.Connections.Vtp.IClient interFace, object clientReference, out object systemReference,
                Cynotor.Ng.Connections.Vtp.ISettings settings, string vtpProxy = null) { systemReference = new object(); }
            public void Cancel(ref object systemReference) { CancelledClients.Add(systemReference); systemReference = null; }
            void Cynotor.Ng.Connections.Vtp.ConnectionServer.Cancel(ref object systemReferenceConnection) { systemReferenceConnection = null; }
            public bool IsConnected(object systemReference) { return true; }
            public bool Start(object systemReferenceClient, Cynotor.Ng.Connections.Vtp.IConnectionServer interFace, object clientReferenceConnection, out object systemReferenceConnection)
            {
                systemReferenceConnection = this;
                return true;
            }
            public void Send(object systemReference, byte[] data) { }
            public void Send(object systemReference, byte[] data, int offset, int count) { }
        }

        /// <summary>
        /// What 006's Misc and Storage read from and write to Windows.
        /// </summary>
        private sealed class Host : IMisc, IStorage
        {
            public UserAccountMessage.ConnectionType.EConnectionType GetConnectionType(out string Description) { Description = ""; return UserAccountMessage.ConnectionType.EConnectionType.Wired; }
            public string GetDeviceId() { return "device"; }
            public string GetDeviceManufacturer() { return "maker"; }
            public string GetDeviceModel() { return "model"; }
            public string GetOsVersion() { return "6.3"; }
            public void UpdateTileLogon() { }
            public void UpdateTileLogoff() { }
            public void GetLanguages(out UserAccountMessage.Language.ELanguageType LanguageType, out string AppLanguage, out string DeviceLanguage)
            {
                LanguageType = UserAccountMessage.Language.ELanguageType.ThreeLetterFormat;
                AppLanguage = DeviceLanguage = "eng";
            }
            public UserAccountMessage.VersionInformation.EPlatform Platform { get { return UserAccountMessage.VersionInformation.EPlatform.WinRT; } }
            public void StartPhoneCallTask(string displayname, string number) { }
            public void Store(Voip call) { }
            public void Store(Callback call) { }
            public void Store(GeoCall call) { }
            public void Store(Sms sms) { }
            public void Update(uint smsid, int status) { }
        }

        private readonly RecordingLink _Link = new RecordingLink();
        private readonly Host _Host = new Host();
        private readonly Cynotor.Ng.Connections.Tcp.Private.Tcp _Tcp = cynotor.ng.connections.tcp;
        private readonly Cynotor.Ng.Connections.Tcp.Client _Client;
        private readonly Cynotor.Ng.Connections.Tcp.Connection _Connection;
        private readonly Cynotor.Ng.Connections.Vtp.Private.Vtp _Vtp = cynotor.ng.connections.vtp;
        private readonly Cynotor.Ng.Connections.Vtp.Client _VtpClient;
        private readonly Cynotor.Ng.Connections.Vtp.ConnectionServer _VtpConnectionServer;

        /// <summary>
        /// Signed in with a label that has VoIP calls and no SMS; what the sign-in sent is dropped.
        /// </summary>
        public ConnectionSendTests()
        {
            _Client = _Tcp.client;
            _Connection = _Tcp.connection;
            _VtpClient = _Vtp.client;
            _VtpConnectionServer = _Vtp.connectionserver;
            _Tcp.client = _Link;
            _Tcp.connection = _Link;
            vccb.extensions.audio = new AudioExtension();
            // Without error-server statistics: an error message another test left stored is not
            // reported over the link when the first reply is handled.
            vccb.Start("cs.example.invalid", _Host, _Host, null, null, null, false, "softdialer", 3, 7, 42);
            vccb.connection.SetConnectionParameters(null, null, Connection.ConnectionTypeEnum.Tcp, null, null);

            vccb.account.Logon("alice", "5f4dcc3b");
            LinkUpAndSignIn();
            _Link.Sent.Clear();
        }

        // The link comes up and the server lets the sign-in through.
        private void LinkUpAndSignIn()
        {
            IConnection unused;
            object reference = null;
            ((Cynotor.Ng.Connections.Tcp.IClient)vccb.connection).Success(_Link, null, _Link, out unused, ref reference);
            SignIn();
        }

        // The server lets the sign-in through.
        private void SignIn()
        {
            ReceiveAccount(UserAccountMessage.EMessageType.eAccessAllowed);
            ReceiveAccount(UserAccountMessage.EMessageType.eUserResponse);
            Assert.True(vccb.account.IsLoggedOn);
        }

        public void Dispose()
        {
            vccb.account.Logoff();
            vccb.connection.Cancel();
            vccb.connection.SetConnectionParameters(null, null, null, null, null);
            _Tcp.client = _Client;
            _Tcp.connection = _Connection;
            _Vtp.client = _VtpClient;
            _Vtp.connectionserver = _VtpConnectionServer;
        }

        private void Receive(VoipClientAndConnectionServerMessage m)
        {
            m.Encode();
            ((IConnection)vccb.connection).Data(_Link, null, m.EncodedBuffer, 0, m.EncodedBufferSize);
        }

        // The access allowed reads the nonce, the user response the label's options, the balance
        // information the balance (in hundred-thousandths) and its currency.
        private void ReceiveAccount(UserAccountMessage.EMessageType type)
        {
            var m = new VoipClientAndConnectionServerMessage();
            m.ieUserAccountMessage.Present = true;
            var a = m.ieUserAccountMessage.Message.Value;
            a.ieMessageType.Present = true;
            a.ieMessageType.m_eMessageType = type;
            a.ieUserResponse.Present = true;
            a.ieUserResponse.m_eResponse = UserAccountMessage.UserResponse.EResponse.eOk;
            a.iePasswordNonce.Present = true;
            a.iePasswordNonce.m_cNonceValue = "nonce-1";
            a.iePasswordNonce.m_uc64TimerTick = 1UL;
            a.ieOptions.Present = true;
            a.ieOptions.m_bVoipCall = true;
            a.ieOptions.m_bSMS = false;
            a.ieBalance.Present = true;
            a.ieBalance.m_i64Balance = 1234500L;
            a.ieBalance.m_sCurrency = "EUR";
            Receive(m);
        }

        private void Receive(CallControlMessage c)
        {
            var m = new VoipClientAndConnectionServerMessage();
            m.ieCallControlMessage.Present = true;
            m.ieCallControlMessage.Message = c;
            Receive(m);
        }

        private void ReceiveCall(SimpleCallControlMessage.MessageType.EMessageType type)
        {
            var c = new CallControlMessage();
            c.ieSimpleCallControlMessage.Present = true;
            c.ieSimpleCallControlMessage.Message.Value.ieMessageType.Present = true;
            c.ieSimpleCallControlMessage.Message.Value.ieMessageType.m_eMessageType = type;
            Receive(c);
        }

        // The charge info reads the setup charge and tariff (in millionths), the call summary the totals.
        private void ReceiveSignaling(AdditionalCynotorVoipSignalingMessage.MessageType.EMessageType type)
        {
            var c = new CallControlMessage();
            c.ieAdditionalCynotorVoipSignalingMessage.Present = true;
            var s = c.ieAdditionalCynotorVoipSignalingMessage.Message.Value;
            s.ieMessageType.Present = true;
            s.ieMessageType.m_eMessageType = type;
            s.ieChargeInfo.Present = true;
            s.ieChargeInfo.m_i64SetupCharge = 250000L;
            s.ieChargeInfo.m_i64Tariff = 100000L;
            s.ieTotalChargeForCall.Present = true;
            s.ieTotalChargeForCall.m_uiCallDuration = 30u;
            s.ieTotalChargeForCall.m_i64Charge = 120L;
            Receive(c);
        }

        private CallControlMessage Sent(int index)
        {
            var m = new VoipClientAndConnectionServerMessage();
            Assert.True(m.Decode(_Link.Sent[index], 0, _Link.Sent[index].Length));
            Assert.True(m.ieALVIZAVersion.Present);
            Assert.True(m.ieCallControlMessage.Present);
            return m.ieCallControlMessage.Message.Value;
        }

        [Fact]
        public void ACallGoesOutWithItsStartBothDtmfDigitsAndItsEnd()
        {
            var call = new Voip();
            Assert.True(call.Start("31201234567", null, null, null));
            ReceiveCall(SimpleCallControlMessage.MessageType.EMessageType.CallRinging);
            ReceiveCall(SimpleCallControlMessage.MessageType.EMessageType.CallConnected);
            call.Dtmf("1", false);
            call.Dtmf("2", false);
            ReceiveSignaling(AdditionalCynotorVoipSignalingMessage.MessageType.EMessageType.ChargeInfo);
            call.End();
            ReceiveSignaling(AdditionalCynotorVoipSignalingMessage.MessageType.EMessageType.CallSummary);

            Assert.Equal(0.25m, call.ChargeInfo.SetupCharge);
            Assert.Equal(Voip.StateEnum.Ended, call.CurrentState);
            // The link to the connection server is framed by a plain 4-byte length.
            Assert.Equal(DataProtocol.Tpkt, _Link.Protocol);
            Assert.Equal(4, _Link.Sent.Count);
            var start = Sent(0);
            Assert.Equal(SimpleCallControlMessage.MessageType.EMessageType.CallStart, start.ieSimpleCallControlMessage.Message.Value.ieMessageType.m_eMessageType.Value);
            Assert.Equal("31201234567", start.ieSimpleCallControlMessage.Message.Value.ieBNumber.m_sNumber.Value);
            Assert.Equal(vccb.extensions.audio.GetSupportedCodecs().Select(c => c.Codec),
                start.ieAdditionalCallControlVoipBearerMessage.Message.Value.iePayLoadInfo.Select(p => p.m_eCodec.Value));
            uint reference = start.ieAdditionalCynotorVoipSignalingMessage.Message.Value.ieReference.m_uiReference.Value;
            // A field the message went out without reads null.
            Assert.Equal("1", Sent(1).ieAdditionalCynotorVoipSignalingMessage.Message.Value.ieDtmf.m_sDtmf?.Value);
            Assert.Equal("2", Sent(2).ieAdditionalCynotorVoipSignalingMessage.Message.Value.ieDtmf.m_sDtmf?.Value);
            var end = Sent(3);
            Assert.Equal(SimpleCallControlMessage.MessageType.EMessageType.CallEnd, end.ieSimpleCallControlMessage.Message.Value.ieMessageType.m_eMessageType?.Value);
            Assert.Equal(SimpleCallControlMessage.EndCause.EEndCause.NormalClearing, end.ieSimpleCallControlMessage.Message.Value.ieEndCause.m_eEndCause.Value);
            Assert.Equal(reference, end.ieAdditionalCynotorVoipSignalingMessage.Message.Value.ieReference.m_uiReference?.Value);
            // The charge info received during the call does not ride on its end.
            Assert.False(end.ieAdditionalCynotorVoipSignalingMessage.Message.Value.ieChargeInfo.Present);
        }

        [Fact]
        public void AnSmsTheLabelRefusesLetsTheSignOutThrough()
        {
            var sms = new Sms(vccb.connection, vccb.account);
            sms.Start("31201234567", "hello");

            Assert.Equal(Sms.SmsResultEnum.ServiceNotAllowdForThisLabel, sms.SmsResult);
            Assert.Empty(_Link.Sent);
            vccb.account.Logoff();
            Assert.False(vccb.connection.IsConnected);
        }

        private sealed class SmsResult : ISms
        {
            public Sms.SmsResultEnum? Failed;
            void ISms.Failed(object clientReference, string description, Sms.SmsResultEnum smsResult) { Failed = smsResult; }
            void ISms.Success(object clientReference, Sms.SmsResultEnum smsResult) { }
        }

        // An SMS the label refuses at its start tells its caller so, instead of leaving it waiting.
        [Fact]
        public void AnSmsTheLabelRefusesReportsFailedToItsCaller()
        {
            var result = new SmsResult();
            new Sms(vccb.connection, vccb.account).Start(null, "31201234567", "hello", result);

            Assert.Equal(Sms.SmsResultEnum.ServiceNotAllowdForThisLabel, result.Failed);
        }

        // A credit the server reports reaches the account's listeners as that credit.
        [Fact]
        public void ABalanceFromTheServerReachesItsListenersAsACredit()
        {
            ReceiveAccount(UserAccountMessage.EMessageType.eBalanceInformation);

            decimal? balance = null;
            CAccount.BalanceChangedEvent read = b => balance = b;
            vccb.account.BalanceChangedEvt += read;
            vccb.account.BalanceChangedEvt -= read;
            Assert.Equal(12.345m, balance);
        }

        // A reconnect while the configured TCP link is still connecting starts the link again,
        // and the sign-in goes on over it.
        [Fact]
        public void AReconnectWhileConnectingSignsInOverTheNewLink()
        {
            vccb.account.Logoff();
            vccb.account.Logon("alice", "5f4dcc3b");

            vccb.connection.Reconnect();

            LinkUpAndSignIn();
        }

        // A sign-out before the server answers the sign-in ends it and cancels the link.
        [Fact]
        public void ASignOutWhileSigningInCancelsTheLink()
        {
            vccb.account.Logoff();
            vccb.account.Logon("alice", "5f4dcc3b");

            vccb.account.Logoff();

            Assert.NotEqual(Cynotor.Vccb.State.ConnectionStateEnum.Connecting, vccb.state.ConnectionState);
        }

        // A sign-out while the geo call waits for its answer ends the call as a lost connection.
        [Fact]
        public void AGeoCallEndsWhenTheAccountSignsOut()
        {
            var call = new GeoCall(vccb.connection, vccb.account);
            Assert.True(call.Start("31201234567", "31207654321", "Bob", 528));

            vccb.account.Logoff();

            Assert.Equal(GeoCall.StateEnum.Ended, call.CurrentState);
            Assert.Equal(GeoCall.ResponseErrorEnum.ConnectionLost, call.ResponseError);
        }

        private sealed class FeedbackResult : Cynotor.Vccb.Session.SendFeedback.ISendFeedback
        {
            public bool Succeeded;
            public void Success() { Succeeded = true; }
            public void Failed(string Error) { }
        }

        // A Cancel after the server's reply has ended the feedback request finds nothing to end.
        [Fact]
        public void AFeedbackCancelledAfterItsReplyEndsQuietly()
        {
            var result = new FeedbackResult();
            var feedback = new Cynotor.Vccb.Session.SendFeedback(vccb.connection);
            Assert.True(feedback.Start("alice", 0, "no sound on calls", result));
            var request = new VoipClientAndConnectionServerMessage();
            Assert.True(request.Decode(_Link.Sent[0], 0, _Link.Sent[0].Length));

            var m = new VoipClientAndConnectionServerMessage();
            m.ieUserAccountMessage.Present = true;
            var a = m.ieUserAccountMessage.Message.Value;
            a.ieMessageType.Present = true;
            a.ieMessageType.m_eMessageType = UserAccountMessage.EMessageType.V2_BE_FE_STORE_FEEDBACK_FORM_REQ;
            a.ieClientReference.Present = true;
            a.ieClientReference.m_uiRequestNr = request.ieUserAccountMessage.Message.Value.ieClientReference.m_uiRequestNr.Value;
            a.ieResult.Present = true;
            a.ieResult.m_bSuccess = true;
            Receive(m);

            Assert.True(result.Succeeded);
            feedback.Cancel();
        }

        private UserAccountMessage SentAccount(int index)
        {
            var m = new VoipClientAndConnectionServerMessage();
            Assert.True(m.Decode(_Link.Sent[index], 0, _Link.Sent[index].Length));
            Assert.True(m.ieUserAccountMessage.Present);
            return m.ieUserAccountMessage.Message.Value;
        }

        // A password sign-in after a cancelled social-network sign-in asks for the password
        // logon, not for the cancelled one's.
        [Fact]
        public void APasswordSignInAfterACancelledSocialSignInSendsThePasswordLogon()
        {
            vccb.account.Logoff();
            vccb.account.FacebookLogon("access-token", "user-id");
            vccb.account.CancelLogon();
            vccb.account.Logon("alice", "5f4dcc3b");
            _Link.Sent.Clear();

            LinkUpAndSignIn();

            Assert.Equal(UserAccountMessage.EMessageType.eLogRequest, SentAccount(0).ieMessageType.m_eMessageType.Value);
            Assert.False(SentAccount(0).ieFacebookAccessProperties.Present);
        }

        // A call ended before the remote end answered, while dialing or by a lost link while
        // ringing, leaves the shared count of started calls where it was, having counted the call
        // while it ran.
        [Fact]
        public void ACallEndedBeforeItsAnswerLeavesTheCountOfStartedCalls()
        {
            int before = Voip.NumberOfStartedCalls;

            var dialing = new Voip();
            Assert.True(dialing.Start("31201234567", null, null, null));
            Assert.Equal(before + 1, Voip.NumberOfStartedCalls);
            dialing.End();
            Assert.Equal(Voip.StateEnum.Ended, dialing.CurrentState);
            Assert.Equal(before, Voip.NumberOfStartedCalls);

            var ringing = new Voip();
            Assert.True(ringing.Start("31201234567", null, null, null));
            ReceiveCall(SimpleCallControlMessage.MessageType.EMessageType.CallRinging);
            ((IConnection)vccb.connection).Stopped(_Link, null, true, "reset");
            Assert.Equal(Voip.EndCauseEnum.ConnectionLost, ringing.EndCause);
            Assert.Equal(before, Voip.NumberOfStartedCalls);
        }

        // A VTP link that drops stops its VTP client before the sign-in starts a new one.
        [Fact]
        public void ADroppedVtpLinkCancelsItsVtpClient()
        {
            var vtp = new RecordingVtp();
            _Vtp.client = vtp;
            _Vtp.connectionserver = vtp;
            vccb.account.Logoff();
            vccb.connection.SetConnectionParameters(null, null, Connection.ConnectionTypeEnum.Vtp, null, null);
            vccb.account.Logon("alice", "5f4dcc3b");
            object client = vccb.connection.GetVtpClient();
            ((Cynotor.Ng.Connections.Vtp.IClient)vccb.connection).Connected(client, null);
            ((Cynotor.Ng.Connections.Vtp.IConnectionServer)vccb.connection).Connected(vtp, null);
            SignIn();

            ((Cynotor.Ng.Connections.Vtp.IConnectionServer)vccb.connection).Failed(vtp, null, "session lost");

            Assert.Equal(new[] { client }, vtp.CancelledClients);
            Assert.NotSame(client, vccb.connection.GetVtpClient());
        }
    }
}
