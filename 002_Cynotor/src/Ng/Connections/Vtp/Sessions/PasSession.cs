/*
 * Runs the client side of a PAS exchange over a VTP session and hands its results to VtpPrivate.
 * createSession opens the session with a PAS server session start. Once the session is connected,
 * VtpPrivate is told through pasConnected and can call sendPasInfoRequest. That method fills the
 * reused txMessage with the client key, version, failed proxies and both statistics singletons
 * before sending it. Incoming data is decoded into the reused rxMessage and routed by message type
 * to pasResponse or pasReject, while refusals and connect errors map to pasReject and
 * pasConnectFailed.
 */
using System.Collections.Generic;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.Connections.Vtp.proxy;
using Cynotor.Ng.Connections.Vtp.messages;
namespace Cynotor.Ng.Connections.Vtp.Sessions
{
    public class PasSession : VtpSession
    {
        VtpPrivate vtp;
        ProxySelection proxySelection;
        /// <summary>
        /// Both messages are reused across calls. txMessage is cleared at the start of each
        /// request, and rxMessage receives every decode.
        /// </summary>
        PasClientMessage txMessage = new PasClientMessage();
        PasClientMessage rxMessage = new PasClientMessage();

        /// <summary>
        /// The base gets the session interface and false in the same position where TcpSession
        /// forwards its encryptionRequired argument.
        /// </summary>
        public PasSession(IVtpSession vtpSessionItf, VtpPrivate vtpPrivate, ProxySelection proxySelection) 
            : base(vtpPrivate, vtpSessionItf, false) 
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                vtp = vtpPrivate;
                this.proxySelection = proxySelection;
            }
        }

        protected override ChannelInfo createSession ()
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                return VtpClientProtocol.txPasServerSessionStart (ConnectionReference);
            }
        }

        public override void handleData (byte[] buffer, int length)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // Data that fails to decode is dropped. So is a decoded message with no type, or
                // with a type other than the two handled below.
                if (rxMessage.Decode (buffer, length)) {
                    cynotor.ng.logtrace.FwTraceMultiLineFunctionParameter (Activity.Vtp, "PasClientMessage", rxMessage.ToString());

                    if (rxMessage.ieMessageType.Present) {
                        switch (rxMessage.ieMessageType.m_eMessageType.Value) {
                        case PasClientMessage.MessageType.EMessageType.PasInfoResponse:
                            // pasResponse receives the shared rxMessage object itself, which the
                            // next handleData decodes into again.
                            vtp.pasResponse (rxMessage);
                            break;

                        case PasClientMessage.MessageType.EMessageType.PasReject:
                            // A reject without a reason element is reported with the text Unknown.
                            vtp.pasReject (rxMessage.ieRejectReason.Present ? rxMessage.ieRejectReason.Reason.Value : "Unknown");
                            break;

                        default:
                            break;
                        }
                    }
                }
            }
        }

        public void sendPasInfoRequest(string uniqueKey, int majorVersion, int minorVersion, int build, string description, VtpSettings.Proxy currentProxy)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // Clearing first keeps elements set by an earlier request out of this one.
                txMessage.Clear();
                // message type
                txMessage.ieMessageType.Present = true;
                txMessage.ieMessageType.m_eMessageType = PasClientMessage.MessageType.EMessageType.PasInfoRequest;
                // unique client key
                txMessage.ieClientInfo.Present = true;
                txMessage.ieClientInfo.UniqueKey = uniqueKey;
                // vtp client identification 
                txMessage.ieClientIdentification.Present = true;
                txMessage.ieClientIdentification.MajorVersion = majorVersion;
                txMessage.ieClientIdentification.MinorVersion = minorVersion;
                txMessage.ieClientIdentification.Build = build;
                txMessage.ieClientIdentification.Description = description;
                // failed proxies
                List<VtpSettings.Proxy> failed = proxySelection.getFailedProxies ();
                for (int i = 0; i < failed.Count; i++) {
                    txMessage.ieFailedList [i].Address = IpAddress.IntToString(failed[i].Address);
                    txMessage.ieFailedList [i].ServiceName = failed [i].ServiceName;
                }
                // Address Retriever Statistics
                Private.Statistics.AddressRetrieverStatistics.Instance.AddAddStatsToMessageAndClearStats(txMessage);
                // Proxy Statistics
                Private.Statistics.ProxyStatistics.Instance.AddAddStatsToMessageAndClearStats(txMessage);
                // Send it
                sendMessage(txMessage);
            }
        }

        public override void vtpSessionConnected ()
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                vtp.pasConnected ();
            }
        }

        public override void vtpSessionConnectRefused ()
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // A refused connection is reported as a rejection with an empty reason, unlike the
                // Unknown used when a reject message lacks its reason.
                vtp.pasReject ("");
            }
        }

        public override void vtpSessionConnectError (string error)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                vtp.pasConnectFailed (error);
            }
        }
    }
}
