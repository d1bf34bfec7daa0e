/*
 * Round-trips framework messages through Encode and Decode and checks the field values that come
 * back. It also checks the wire layout of one enum IE, refusal of a truncated buffer, re-encoding
 * of an IE the receiver does not know, and decoding of an IE cut off at a nested present flag.
 * RoundTrip decodes a copy of the encoded bytes, and every test reads EncodedBuffer only up to
 * EncodedBufferSize.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Cynotor.Ng.Configuration.Private;
using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.Messaging;
using Xunit;

namespace Security.Tests.Framework002
{
    // Every message encodes into one process-wide buffer by default: message tests run one at a time.
    [Collection("SharedEncodeBuffer")]
    public class MessagingTests
    {
        /// <summary>
        /// Encodes the message, copies exactly EncodedBufferSize bytes out, then decodes the copy
        /// into a fresh T. The copy keeps the bytes apart from the shared buffer that a later
        /// Encode writes to. A failed decode fails the test.
        /// </summary>
        private static T RoundTrip<T>(CMessage message) where T : CMessage, new()
        {
            message.Encode();
            byte[] copy = new byte[message.EncodedBufferSize];
            Buffer.BlockCopy(message.EncodedBuffer, 0, copy, 0, copy.Length);
            T decoded = new T();
            Assert.True(decoded.Decode(copy, copy.Length));
            return decoded;
        }

        [Fact]
        public void ManagementServiceMessageComesBackWithEnumBoolStringAndIntFields()
        {
            var message = new ManagementServiceMessage();
            message.CMessageType.Present = true;
            message.CMessageType.eMessageType = ManagementServiceMessage.EMessageType.eMT_SET_CONFIG;
            message.arrStringData[1].Present = true;
            message.arrStringData[1].eOperation = ManagementServiceMessage.EOperation.eO_DELETE;
            message.arrStringData[1].sKey = "vtp";
            message.arrStringData[1].sValueName = "proxy";
            // The CR LF pair inside the string must come back unchanged.
            message.arrStringData[1].sData = "line 1\r\nline 2";
            message.arrStringData[1].bHideFromTrace = true;
            // A negative value checks that the int field keeps its sign.
            message.ieLevelCount.Present = true;
            message.ieLevelCount.iValue = -3;

            var decoded = RoundTrip<ManagementServiceMessage>(message);

            Assert.Equal(ManagementServiceMessage.EMessageType.eMT_SET_CONFIG, decoded.CMessageType.eMessageType.Value);
            // Writing index 1 grows the array; every element travels, as present.
            Assert.Equal(2, decoded.arrStringData.Count);
            Assert.True(decoded.arrStringData[0].Present);
            Assert.Equal(ManagementServiceMessage.EOperation.eO_DELETE, decoded.arrStringData[1].eOperation.Value);
            Assert.Equal("line 1\r\nline 2", decoded.arrStringData[1].sData.Value);
            Assert.True(decoded.arrStringData[1].bHideFromTrace);
            // bEncrypt was never set, so it decodes as false next to the bHideFromTrace that was
            // set.
            Assert.False(decoded.arrStringData[1].bEncrypt);
            Assert.Equal(-3, (int)decoded.ieLevelCount.iValue);
            // ieResult was never made present, so it must stay absent after decoding.
            Assert.False(decoded.ieResult.Present);
        }

        // An IE goes out as the first 8 bytes of the MD5 of its class name, a 4-byte length, the
        // present flag and its fields; an enum field is its value in 4 bytes big-endian.
        [Fact]
        public void AnEnumIeIsWrittenAsNameHashLengthFlagAndValue()
        {
            var message = new ManagementServiceMessage();
            message.CMessageType.Present = true;
            message.CMessageType.eMessageType = ManagementServiceMessage.EMessageType.eMT_SET_CONFIG;
            message.Encode();

            // The 17 bytes are laid out as follows: the hash at 0-7, then length 5 at 8-11
            // big-endian (the flag plus the 4-byte value), then present flag 1 at 12, then the
            // enum value at 13-16 with only its low byte non-zero.
            byte[] expected = new byte[17];
            Buffer.BlockCopy(MD5.HashData(Encoding.UTF8.GetBytes("MessageType")), 0, expected, 0, 8);
            expected[11] = 5;
            expected[12] = 1;
            expected[16] = 101;
            // Only the first EncodedBufferSize bytes are compared, so the message must encode to
            // exactly this one IE.
            Assert.Equal(expected, message.EncodedBuffer.AsSpan(0, message.EncodedBufferSize).ToArray());
        }

        [Fact]
        public void PasResponseComesBackWithNestedListsDecimalsAndEnums()
        {
            var message = new PasClientMessage();
            message.ieMessageType.Present = true;
            message.ieMessageType.m_eMessageType = PasClientMessage.MessageType.EMessageType.PasInfoResponse;
            message.ieDnsResponse[0].Present = true;
            message.ieDnsResponse[0].Name = "gw.example";
            message.ieDnsResponse[0].Addresses[0].Present = true;
            message.ieDnsResponse[0].Addresses[0].IpAddress = "10.1.2.3";
            message.ieDnsResponse[0].Addresses[0].Port = 443;
            message.ieProxyStatistics.Present = true;
            message.ieProxyStatistics.Truncated = true;
            var record = message.ieProxyStatistics.RecordList[0];
            record.Present = true;
            record.ConnectStatus = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.ProbeFailed;
            // A negative int and negative fractional decimals check that sign and scale survive
            // the round trip.
            record.SocketError = -10060;
            record.AverageDelayMs.Value = 12.5m;
            record.DelayStdDeviation.Value = -0.25m;

            var decoded = RoundTrip<PasClientMessage>(message);

            Assert.Equal(PasClientMessage.MessageType.EMessageType.PasInfoResponse, decoded.ieMessageType.m_eMessageType.Value);
            Assert.Equal("gw.example", decoded.ieDnsResponse[0].Name.Value);
            Assert.Equal("10.1.2.3", decoded.ieDnsResponse[0].Addresses[0].IpAddress.Value);
            Assert.Equal(443, decoded.ieDnsResponse[0].Addresses[0].Port.Value);
            Assert.True(decoded.ieProxyStatistics.Truncated.Value);
            var back = decoded.ieProxyStatistics.RecordList[0];
            Assert.Equal(PasClientMessage.ProxyStatisticsRecord.EConnectStatus.ProbeFailed, back.ConnectStatus.Value);
            Assert.Equal(-10060, back.SocketError.Value);
            Assert.Equal(12.5m, back.AverageDelayMs.Value);
            Assert.Equal(-0.25m, back.DelayStdDeviation.Value);
            // ieRejectReason was never set and must stay absent.
            Assert.False(decoded.ieRejectReason.Present);
        }

        [Fact]
        public void BinaryFieldCarriesOnlyTheGivenLength()
        {
            var message = new VtpClientMessage();
            message.ieEchoData.Present = true;
            // Set is given five bytes but a length of 3. The decoded BufferLength and Value must
            // both show only 1, 2, 3.
            message.ieEchoData.payload.Set(new byte[] { 1, 2, 3, 4, 5 }, 3);

            var decoded = RoundTrip<VtpClientMessage>(message);

            Assert.Equal(3, decoded.ieEchoData.payload.BufferLength);
            Assert.Equal(new byte[] { 1, 2, 3 }, decoded.ieEchoData.payload.Value);
        }

        [Fact]
        public void SixtyFourBitIdsKeepSignAndTopBit()
        {
            // The two PortalMessage types come from different namespaces: one id is a signed
            // 64-bit value, the other unsigned.
            var v1 = new Cynotor.Ng.Portal.Private.PortalMessage();
            v1.CQuery.Present = true;
            // -2 has every bit but the lowest set, so a dropped sign would change it.
            v1.CQuery.i64QueryId = -2L;
            var v2 = new Cynotor.Ng.PortalV2.Private.PortalMessage();
            v2.m_cRequest.Present = true;
            // Only the top and bottom bits are set, so any loss of the top bit or any sign
            // extension would change the value.
            v2.m_cRequest.m_uiId = 0x8000000000000001UL;
            v2.m_cRequest.m_bIdCreatedBySender = true;

            Assert.Equal(-2L, RoundTrip<Cynotor.Ng.Portal.Private.PortalMessage>(v1).CQuery.i64QueryId.Value);
            var back = RoundTrip<Cynotor.Ng.PortalV2.Private.PortalMessage>(v2).m_cRequest;
            Assert.Equal(0x8000000000000001UL, back.m_uiId.Value);
            Assert.True(back.m_bIdCreatedBySender);
        }

        [Fact]
        public void ATruncatedBufferIsRefused()
        {
            var message = new WebGatewayMessage();
            message.ieUrl.Present = true;
            message.ieUrl.url = "http://example/x";
            message.ieHttpResultCode.Present = true;
            message.ieHttpResultCode.resultCode = 200;
            message.Encode();

            // One byte short must fail while the full size succeeds on the same buffer, so the
            // refusal comes from the missing byte alone.
            Assert.False(new WebGatewayMessage().Decode(message.EncodedBuffer, message.EncodedBufferSize - 1));
            Assert.True(new WebGatewayMessage().Decode(message.EncodedBuffer, message.EncodedBufferSize));
        }

        // An IE the receiving message does not know is kept and goes out again when that message
        // is encoded, byte for byte.
        [Fact]
        public void AnUnknownIeIsEncodedAgain()
        {
            var message = new WebGatewayMessage();
            message.ieUrl.Present = true;
            message.ieUrl.url = "http://example/x";
            message.Encode();
            // The wire bytes are copied out because other.Encode below writes to the shared
            // buffer.
            byte[] wire = message.EncodedBuffer.AsSpan(0, message.EncodedBufferSize).ToArray();

            var other = new ManagementServiceMessage();
            // The receiving message has no ieUrl, yet decoding still succeeds.
            Assert.True(other.Decode(wire, wire.Length));
            other.Encode();

            // The re-encoded bytes must equal the original exactly, hash and length included.
            Assert.Equal(wire, other.EncodedBuffer.AsSpan(0, other.EncodedBufferSize).ToArray());
        }

        // An IE that ends right after the present flag of an IE nested in it has no room for the
        // nested length; decoding must not read past the buffer.
        [Fact]
        public void AnIeEndingAtANestedPresentFlagDoesNotThrow()
        {
            var message = new PasClientMessage();
            message.ieAddressRetrieverStatistics.Present = true;
            message.ieAddressRetrieverStatistics.RecordList[0].Present = true;
            message.Encode();
            // The 8-byte hash, a length of 2, the IE's present flag and its list's present flag.
            byte[] cut = message.EncodedBuffer.AsSpan(0, 14).ToArray();
            // Rewriting the length to 2 makes the IE cover only bytes 12 and 13, the two flags.
            // The nested length that would follow lies outside both the IE and the buffer.
            cut[8] = 0; cut[9] = 0; cut[10] = 0; cut[11] = 2;

            // Only the absence of an exception is checked, not Decode's return value.
            Assert.Null(Record.Exception(() => new PasClientMessage().Decode(cut, cut.Length)));
        }
    }
}
