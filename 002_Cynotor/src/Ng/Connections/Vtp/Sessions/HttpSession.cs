/*
 * Runs one HTTP request through the VTP web gateway. The constructor builds a WebGatewayMessage
 * holding the URL and key/value parameters. createSession opens a TCP session to the
 * "vtpwebgateway" DNS entry, and once connected the message is sent encrypted. Each reply is
 * decoded into the same message object and checked for an HTTP result code in the 2xx range and
 * for binary data. Data chunks are held back by one step, so the client learns which chunk is the
 * last only when the session ends. Any check that fails reports Failed once and drops the client
 * interface.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Messaging;
using Cynotor.Ng.Connections.Vtp.proxy;

namespace Cynotor.Ng.Connections.Vtp.Sessions
{
    public class HttpSession : VtpSession
    {
        private VtpPrivate _vtpPrivate;
        private object _ClientReference;
        private IWebGateway _Interface;
        /// <summary>
        /// Latest chunk of response data not yet delivered to the client. It is delivered with the
        /// last flag false when a newer chunk arrives, or with true when the session ends.
        /// </summary>
        private object _PreviousReceivedData;

        /// <summary>
        /// Built once as the outgoing request and then reused as the decode target for each reply.
        /// </summary>
        private WebGatewayMessage _WebGatewayMessage = new WebGatewayMessage();

        internal HttpSession (
        VtpPrivate vtpPrivate,
            IVtpSession vtpSessionItf,
            string url,
            Dictionary<string, string> Params,
            IWebGateway interFace,
            object clientReference )
            : base( vtpPrivate, vtpSessionItf, false )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, ".ctor" ) )
            {
                _Interface = interFace;
                _ClientReference = clientReference;

                _WebGatewayMessage.Clear ();
                _WebGatewayMessage.ieMessageType.Present = true;
                _WebGatewayMessage.ieMessageType.m_eMessageType = WebGatewayMessage.MessageType.EMessageType.WebRequestData;
                _WebGatewayMessage.ieUrl.Present = true;
                _WebGatewayMessage.ieUrl.url = url;
                _vtpPrivate = vtpPrivate;

                if (Params != null)
                {
                    // Keys and values are read at the same index, and a Dictionary enumerates both
                    // in matching order, so pair i holds the i-th key with its own value. For
                    // example, {"a":"1","b":"2"} fills pair 0 with a/1 and pair 1 with b/2. A null
                    // dictionary sends only the URL.
                    for (int i = 0; i < Params.Keys.Count; i++)
                    {
                        _WebGatewayMessage.ieKeyValuePair[i].key = Params.Keys.ElementAt(i);
                        _WebGatewayMessage.ieKeyValuePair[i].value = Params.Values.ElementAt(i);
                    }
                }    
            }
        }

        //--------------------------------------------------------------------------------
        protected override ChannelInfo createSession ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "createSession" ) )
            {
                // Same lookup as the connection server session, under the gateway name. No record
                // or no endpoint gives null, and createVtpSession then fails.
                VtpSettings.Dns dnsRecord = _vtpPrivate.getDnsRecord("vtpwebgateway");
                if (dnsRecord != null)
                {
                    VtpSettings.Dns.EndPoint destination = dnsRecord.Endpoint;
                    if (destination != null)
                    {
                        return VtpClientProtocol.txSessionStart ( ConnectionReference, IpAddress.IntToString ( destination.Address ), destination.Port, ChannelInfo.ChannelTypeEnum.TYPE_TCP );
                    }
                }
                return null;
            }
        }

        //--------------------------------------------------------------------------------
        public override void cancelVtpSession ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "cancelVtpSession" ) )
            {
                _Interface = null;
                base.cancelVtpSession ();
            }
        }

        //--------------------------------------------------------------------------------
        public override void vtpSessionConnected ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionConnected" ) )
            {
                // The request is sent as soon as the channel is up; true forces encryption
                // regardless of the flag given to the base.
                VtpClientProtocol.sendSessionMessage ( Channel, _WebGatewayMessage, true );
            }
        }

        //--------------------------------------------------------------------------------
        public override void handleData ( Byte [] buffer, int length )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "handleData" ) )
            {
                cynotor.ng.logtrace.FwTraceFunctionParameter ( Activity.Vtp, "length           ", length );
                // After a cancel or an earlier failure the interface is null, and the reply is
                // ignored.
                if ( _Interface == null )
                {
                    cynotor.ng.logtrace.FwTrace ( Activity.Vtp, "WebGateway session already canceled... no need for further processing" );
                    return;
                }
                // Each failing check below makes one Failed call and clears the interface, so
                // later replies on this session are dropped by the check above.
                if ( !_WebGatewayMessage.Decode ( buffer, length ) )
                {
                    _Interface.Failed ( this, _ClientReference, "Unable to decode WebGatewayMessage" );
                    _Interface = null;
                    return;
                }

                cynotor.ng.logtrace.FwTraceMultiLineFunctionParameter ( Activity.Vtp, "WebGatewayMessage", _WebGatewayMessage.ToString () );
                if ( !_WebGatewayMessage.ieHttpResultCode.Present )
                {
                    _Interface.Failed ( this, _ClientReference, "No http resultcode available" );
                    _Interface = null;
                    return;
                }
                // Only 200 to 299 counts as success. For example, 204 passes, while 301 or 404
                // fail with the code included in the message.
                if ( _WebGatewayMessage.ieHttpResultCode.resultCode < 200 || _WebGatewayMessage.ieHttpResultCode.resultCode >= 300 )
                {
                    _Interface.Failed ( this, _ClientReference, String.Format ( "Http request failed, http resultcode is {0}", _WebGatewayMessage.ieHttpResultCode.resultCode.Value ) );
                    _Interface = null;
                    return;
                }
                if ( !_WebGatewayMessage.ieBinaryData.Present )
                {
                    _Interface.Failed ( this, _ClientReference, "No data returned by webserver" );
                    _Interface = null;
                    return;
                }
                // Worked order for chunks A, B and C: the first reply stores A; the second
                // delivers A with false and stores B; the third delivers B with false and stores
                // C; vtpSessionEnded then delivers C with true.
                if ( _PreviousReceivedData != null )
                {
                    _Interface.Data ( this, _ClientReference, _PreviousReceivedData, false );
                }
                // Copied so that the held chunk is its own array, independent of the reused
                // message object that the next Decode fills.
                byte[] dataCopy = new byte[_WebGatewayMessage.ieBinaryData.data.Value.Length];
                Buffer.BlockCopy( _WebGatewayMessage.ieBinaryData.data.Value, 0, dataCopy, 0, _WebGatewayMessage.ieBinaryData.data.Value.Length );
                _PreviousReceivedData = dataCopy;
            }
        }

        //--------------------------------------------------------------------------------
        public override void vtpSessionConnectRefused()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionConnectRefused" ) )
            {
                if (_Interface != null)
                {
                    _Interface.Failed(this, _ClientReference, "The VTP session was refused");
                    _Interface = null;
                }
            }
        }

        //--------------------------------------------------------------------------------
        public override void vtpSessionConnectError ( string error )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionConnectError" ) )
            {
                if (_Interface != null)
                {
                    // The error text from the protocol is not passed on; the client gets a fixed
                    // message instead.
                    _Interface.Failed(this, _ClientReference, "Unable to connect the VTP session");
                    _Interface = null;
                }
            }
        }

        //--------------------------------------------------------------------------------
        public override void vtpSessionEnded(string reason)
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionEnded" ) )
            {
                // Replaces the base forwarding to the session interface, so the end is reported
                // only as the final chunk. If no chunk was received, or after a cancel or failure,
                // nothing is reported.
                if (_Interface != null && _PreviousReceivedData != null)
                {
                    _Interface.Data( this, _ClientReference, _PreviousReceivedData, true );
                }
            }
        }

    }
}
