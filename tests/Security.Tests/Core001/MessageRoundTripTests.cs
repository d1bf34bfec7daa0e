/*
 * Builds the messages the core sends, encodes each one inside the client-to-connection-server
 * envelope, decodes it into a fresh envelope and checks field by field that the set values come
 * back and unset IEs stay absent. RoundTrip is the one shared path: Encode, copy the encoded bytes
 * out, then Decode. Nested payloads are checked one layer at a time, each payload decoded into a
 * new message of the next type. The collection attribute makes these tests run one after another
 * with the other classes that encode into the same buffer.
 */
using System;
using Cynotor.Ng.Codecs;
using Messages;
using Xunit;

namespace Security.Tests.Core001
{
    /// <summary>
    /// Each message the core sends, filled as the core fills it and wrapped as Connection.Send wraps it,
    /// is encoded and decoded back into a fresh envelope, as the receiving side does.
    /// </summary>
    // Every message encodes into one process-wide buffer by default: message tests run one at a time.
    [Collection("SharedEncodeBuffer")]
    public class MessageRoundTripTests
    {
        /// <summary>
        /// Encodes the envelope, copies the wire bytes into a private array and decodes them into a
        /// new envelope, as the receiver would; Decode's result is asserted, so a parse that fails
        /// anywhere fails the test.
        /// </summary>
        private static VoipClientAndConnectionServerMessage RoundTrip(VoipClientAndConnectionServerMessage sent)
        {
            sent.Encode();
            // EncodedBuffer can be longer than the message, so only its first EncodedBufferSize
            // bytes are the wire; the private copy also keeps them apart from the buffer the next
            // Encode writes.
            byte[] wire = new byte[sent.EncodedBufferSize];
            Buffer.BlockCopy(sent.EncodedBuffer, 0, wire, 0, wire.Length);
            var received = new VoipClientAndConnectionServerMessage();
            Assert.True(received.Decode(wire, 0, wire.Length));
            return received;
        }

        [Fact]
        public void LogonRequest()
        {
            // The logon response as the client sends it: message type, password nonce, user info
            // and version info in one UserAccountMessage inside the envelope.
            var m = new UserAccountMessage();
            m.ieMessageType.Present = true;
            m.ieMessageType.m_eMessageType.Value = UserAccountMessage.EMessageType.eLoginAndPasswordResponse;
            m.iePasswordNonce.Present = true;
            m.iePasswordNonce.m_cNonceValue = "nonce-1";
            // Eight distinct bytes, so a swapped byte order or a cut to 32 bits would change the
            // value compared after decoding.
            m.iePasswordNonce.m_uc64TimerTick = 0x0102030405060708UL;
            m.ieUserInfo.Present = true;
            m.ieUserInfo.m_cUserName = "alice";
            m.ieUserInfo.m_cPassword = "5f4dcc3b";
            m.ieVersionInformation.Present = true;
            m.ieVersionInformation.m_uiMajor = 2u;
            m.ieVersionInformation.m_ePlatform.Value = UserAccountMessage.VersionInformation.EPlatform.WinRT;
            var envelope = new VoipClientAndConnectionServerMessage();
            envelope.ieUserAccountMessage.Present = true;
            envelope.ieUserAccountMessage.Message = m;

            var r = RoundTrip(envelope);

            Assert.True(r.ieUserAccountMessage.Present);
            // Only the user account IE was set, so the other choices of the envelope must come
            // back absent.
            Assert.False(r.ieSmsMessage.Present);
            UserAccountMessage got = r.ieUserAccountMessage.Message.Value;
            Assert.Equal(UserAccountMessage.EMessageType.eLoginAndPasswordResponse, got.ieMessageType.m_eMessageType.Value);
            Assert.Equal("nonce-1", got.iePasswordNonce.m_cNonceValue.Value);
            Assert.Equal(0x0102030405060708UL, got.iePasswordNonce.m_uc64TimerTick.Value);
            Assert.Equal("alice", got.ieUserInfo.m_cUserName.Value);
            Assert.Equal("5f4dcc3b", got.ieUserInfo.m_cPassword.Value);
            Assert.Equal(2u, got.ieVersionInformation.m_uiMajor.Value);
            Assert.Equal(UserAccountMessage.VersionInformation.EPlatform.WinRT, got.ieVersionInformation.m_ePlatform.Value);
            // Feedback was never set in this message and must not appear after decoding.
            Assert.False(got.ieFeedback.Present);
        }

        [Fact]
        public void FeedbackCarriesItsRequestNumber()
        {
            var m = new UserAccountMessage();
            m.ieMessageType.Present = true;
            m.ieMessageType.m_eMessageType.Value = UserAccountMessage.EMessageType.V2_BE_FE_STORE_FEEDBACK_FORM_REQ;
            m.ieClientReference.Present = true;
            m.ieClientReference.m_uiRequestNr.Value = 77u;
            m.ieFeedback.Present = true;
            m.ieFeedback.m_eApplicationType = UserAccountMessage.Feedback.EApplicationType.V2_MOBICALLS;
            // An issue type given only by its number; it is read back as an int, so no named
            // member is needed.
            m.ieFeedback.m_eIssueType = (UserAccountMessage.Feedback.EIssueType)3;
            m.ieFeedback.m_sUserName = "bob";
            // The CR LF inside the text checks that line breaks pass through the string encoding
            // unchanged.
            m.ieFeedback.m_sUserFeedBack = "Echo on calls\r\nsince update";
            var envelope = new VoipClientAndConnectionServerMessage();
            envelope.ieUserAccountMessage.Present = true;
            envelope.ieUserAccountMessage.Message = m;

            UserAccountMessage got = RoundTrip(envelope).ieUserAccountMessage.Message.Value;

            Assert.True(got.ieClientReference.Present);
            Assert.Equal(77u, got.ieClientReference.m_uiRequestNr.Value);
            Assert.Equal(UserAccountMessage.Feedback.EApplicationType.V2_MOBICALLS, got.ieFeedback.m_eApplicationType.Value);
            Assert.Equal(3, (int)got.ieFeedback.m_eIssueType.Value);
            Assert.Equal("bob", got.ieFeedback.m_sUserName.Value);
            Assert.Equal("Echo on calls\r\nsince update", got.ieFeedback.m_sUserFeedBack.Value);
        }

        [Fact]
        public void SmsRequest()
        {
            var m = new SmsMessage();
            m.ieMessageType.Present = true;
            m.ieMessageType.m_eMessageType.Value = SmsMessage.MessageType.EMessageType.MESSAGE_SEND_SMS_REQUEST;
            m.ieANr.Present = true;
            m.ieANr.m_sNumber = "+4930123";
            m.ieBNr.Present = true;
            m.ieBNr.m_sNumber = "+4940456";
            m.ieText.Present = true;
            // Non-ASCII letters check that text survives the string encoding as sent.
            m.ieText.m_sText = "Grüße";
            m.ieCharacterCount.Present = true;
            // The count is the number of UTF-16 chars: "Grüße" has 5, the value asserted after
            // decoding.
            m.ieCharacterCount.m_uiCharacterCount = (uint)"Grüße".Length;
            m.ieGuid.Present = true;
            m.ieGuid.m_sGuid = "12345";
            var envelope = new VoipClientAndConnectionServerMessage();
            envelope.ieSmsMessage.Present = true;
            envelope.ieSmsMessage.Message = m;

            SmsMessage got = RoundTrip(envelope).ieSmsMessage.Message.Value;

            Assert.Equal(SmsMessage.MessageType.EMessageType.MESSAGE_SEND_SMS_REQUEST, got.ieMessageType.m_eMessageType.Value);
            // A and B numbers are separate IEs of the same shape and must not mix.
            Assert.Equal("+4930123", got.ieANr.m_sNumber.Value);
            Assert.Equal("+4940456", got.ieBNr.m_sNumber.Value);
            Assert.Equal("Grüße", got.ieText.m_sText.Value);
            Assert.Equal(5u, got.ieCharacterCount.m_uiCharacterCount.Value);
            Assert.Equal("12345", got.ieGuid.m_sGuid.Value);
            // Result was not set by the sender, so it stays absent.
            Assert.False(got.ieResult.Present);
        }

        [Fact]
        public void NarratorVerificationNestedInPortalSession()
        {
            // Narrator -> CVerificationServer -> CUserServer -> CConnectionServer -> Portal.Session
            var v = new VerificationServerMessage();
            v.m_ieMessageType.Present = true;
            v.m_ieMessageType.m_eType = VerificationServerMessage.MessageType.EMessageType.CcNarrator_PhonenumberVerification;
            v.m_ieUserName.Present = true;
            v.m_ieUserName.m_sUsername = "carol";
            v.m_iePhoneNumber.Present = true;
            v.m_iePhoneNumber.m_sNumber = "+3312345";
            v.m_ieLabel.Present = true;
            v.m_ieLabel.m_iLabel = 42;
            v.m_iePlatform.Present = true;
            v.m_iePlatform.m_ePlatform = UserAccountMessage.VersionInformation.EPlatform.WinRT;
            // Each layer is wrapped in the next by assigning it to iePayload.Data, innermost
            // first: verification, user server, connection server, then the portal message in the
            // envelope.
            var u = new UserServerMessage();
            u.ieMessageType.Present = true;
            u.ieMessageType.eMessageType = UserServerMessage.EMessageType.CcVerification_Verification;
            u.iePayload.Present = true;
            u.iePayload.Data = v;
            var c = new ConnectionServerMessage();
            c.ieMessageType.Present = true;
            c.ieMessageType.m_eMessageType.Value = ConnectionServerMessage.MessageType.EMessageType.UserServer;
            c.iePayload.Present = true;
            c.iePayload.Data = u;
            var envelope = new VoipClientAndConnectionServerMessage();
            envelope.iePortalMessage.Present = true;
            // The portal message is filled in place through Message.Value instead of being built
            // separately and assigned.
            envelope.iePortalMessage.Message.Value.ieMessageType.Present = true;
            envelope.iePortalMessage.Message.Value.ieMessageType.m_eMessageType.Value = PortalMessage.MessageType.EMessageType.eSEND_FROM_CLIENT_TO_AGENT;
            envelope.iePortalMessage.Message.Value.ieSessionId.Present = true;
            envelope.iePortalMessage.Message.Value.ieSessionId.m_bIdCreatedBySender = true;
            envelope.iePortalMessage.Message.Value.ieSessionId.m_uiId = 9u;
            envelope.iePortalMessage.Message.Value.iePayload.Present = true;
            envelope.iePortalMessage.Message.Value.iePayload.Data = c;

            PortalMessage p = RoundTrip(envelope).iePortalMessage.Message.Value;

            Assert.Equal(PortalMessage.MessageType.EMessageType.eSEND_FROM_CLIENT_TO_AGENT, p.ieMessageType.m_eMessageType.Value);
            Assert.True(p.ieSessionId.m_bIdCreatedBySender);
            Assert.Equal(9u, p.ieSessionId.m_uiId.Value);
            var c2 = new ConnectionServerMessage();
            // The payloads come back as bytes, so each layer is decoded into a fresh message of
            // the next type, and each decode must succeed before the next layer is read.
            Assert.True(c2.Decode(p.iePayload.Data));
            Assert.Equal(ConnectionServerMessage.MessageType.EMessageType.UserServer, c2.ieMessageType.m_eMessageType.Value);
            var u2 = new UserServerMessage();
            Assert.True(u2.Decode(c2.iePayload.Data));
            Assert.Equal(UserServerMessage.EMessageType.CcVerification_Verification, u2.ieMessageType.eMessageType.Value);
            var v2 = new VerificationServerMessage();
            Assert.True(v2.Decode(u2.iePayload.Data));
            Assert.Equal(VerificationServerMessage.MessageType.EMessageType.CcNarrator_PhonenumberVerification, v2.m_ieMessageType.m_eType.Value);
            Assert.Equal("carol", v2.m_ieUserName.m_sUsername.Value);
            Assert.Equal("+3312345", v2.m_iePhoneNumber.m_sNumber.Value);
            Assert.Equal(42, v2.m_ieLabel.m_iLabel.Value);
            Assert.Equal(UserAccountMessage.VersionInformation.EPlatform.WinRT, v2.m_iePlatform.m_ePlatform.Value);
            // The verification code was never set and stays absent after all three decode layers.
            Assert.False(v2.m_ieVerificationCode.Present);
        }

        [Fact]
        public void CallStartWithSignalingAndCodecOffer()
        {
            // Voip.SendCallStart through Connection.Send(signaling, simple, bearer)
            var simple = new SimpleCallControlMessage();
            simple.ieMessageType.Present = true;
            simple.ieMessageType.m_eMessageType.Value = SimpleCallControlMessage.MessageType.EMessageType.CallStart;
            simple.ieANumber.Present = true;
            simple.ieANumber.m_sNumber = "+111";
            simple.ieBNumber.Present = true;
            simple.ieBNumber.m_sNumber = "+222";
            var signaling = new AdditionalCynotorVoipSignalingMessage();
            signaling.ieReference.Present = true;
            signaling.ieReference.m_bReferenceOwner = true;
            signaling.ieReference.m_uiReference = 0xABCDu;
            var bearer = new AdditionalCallControlVoipBearerMessage();
            // Two codecs in offer order; the receiving side must keep this order, which the
            // indexed checks below rely on.
            foreach (var codec in new[] { ECodec.G711A, ECodec.G711U })
            {
                var pli = new AdditionalCallControlVoipBearerMessage.PayLoadInfo();
                pli.m_eCodec = codec;
                // 8 and 0 are the static RTP payload types for G.711 A-law and µ-law.
                pli.m_btPayloadType = (byte)(codec == ECodec.G711A ? 8 : 0);
                pli.m_uiFrameSize = 20u;
                bearer.iePayLoadInfo.Add(pli);
            }
            var envelope = new VoipClientAndConnectionServerMessage();
            envelope.ieCallControlMessage.Present = true;
            // All three sub-messages sit side by side in one call control message, each with its
            // own Present flag.
            envelope.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Present = true;
            envelope.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Message = signaling;
            envelope.ieCallControlMessage.Message.Value.ieSimpleCallControlMessage.Present = true;
            envelope.ieCallControlMessage.Message.Value.ieSimpleCallControlMessage.Message = simple;
            envelope.ieCallControlMessage.Message.Value.ieAdditionalCallControlVoipBearerMessage.Present = true;
            envelope.ieCallControlMessage.Message.Value.ieAdditionalCallControlVoipBearerMessage.Message = bearer;

            CallControlMessage cc = RoundTrip(envelope).ieCallControlMessage.Message.Value;

            var s = cc.ieSimpleCallControlMessage.Message.Value;
            Assert.Equal(SimpleCallControlMessage.MessageType.EMessageType.CallStart, s.ieMessageType.m_eMessageType.Value);
            Assert.Equal("+111", s.ieANumber.m_sNumber.Value);
            Assert.Equal("+222", s.ieBNumber.m_sNumber.Value);
            // Presentation restriction was not set, so it stays absent.
            Assert.False(s.ieANumberPresentationNotAllowed.Present);
            var g = cc.ieAdditionalCynotorVoipSignalingMessage.Message.Value;
            Assert.True(g.ieReference.m_bReferenceOwner);
            Assert.Equal(0xABCDu, g.ieReference.m_uiReference.Value);
            var b = cc.ieAdditionalCallControlVoipBearerMessage.Message.Value;
            // Both entries arrive in the order added: index 1 is the second codec, index 0 the
            // first.
            Assert.Equal(2, b.iePayLoadInfo.Count);
            Assert.Equal(ECodec.G711U, b.iePayLoadInfo[1].m_eCodec.Value);
            Assert.Equal(0, b.iePayLoadInfo[1].m_btPayloadType.Value);
            Assert.Equal(20u, b.iePayLoadInfo[0].m_uiFrameSize.Value);
        }
    }
}
