/*
 * Base class for one VTP session carried over a shared VtpPrivate connection. A subclass supplies
 * createSession, which opens a channel through VtpClientProtocol. createVtpSession stores that
 * channel, registers the session with VtpPrivate, and for RTP channel types reports the session
 * connected at once. The connect, refuse, error, data and end callbacks are then invoked on the
 * session, and each subclass turns them into calls on its own client interface. Outgoing data and
 * messages, stop and cancel all go through the stored Channel, so createVtpSession must have
 * succeeded before they are used.
 */
using System;
using Cynotor.Ng.Messaging;
using Cynotor.Ng.Connections.Vtp.Sessions;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp.Private
{
    public abstract class VtpSession
    {
        /// <summary>
        /// Null until createVtpSession gets a channel from createSession, and it stays null if that
        /// fails.
        /// </summary>
        public ChannelInfo Channel { get; private set; }
        public VtpPrivate VtpPrivate { get; private set; }
        public VtpClientProtocol VtpClientProtocol
        {
            get { return VtpPrivate.VtpClientProtocol; }
        }
        public  Object ConnectionReference
        {
            get { return VtpPrivate.ConnectionReference; }
        }

        /// <summary>
        /// Receives the end notification in the base vtpSessionEnded; when it is null the end is
        /// not forwarded.
        /// </summary>
        private IVtpSession _VtpSessionItf;
        /// <summary>
        /// Passed to the TCP send path and to sendMessage; the RTP send path does not take it.
        /// </summary>
        private Boolean _EncryptionRequired;

        //--------------------------------------------------------------------------------
        protected VtpSession ( VtpPrivate vtpPrivate, IVtpSession vtpSessionItf, Boolean encryptionRequired )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, ".ctor" ) )
            {
                VtpPrivate = vtpPrivate;
                _VtpSessionItf = vtpSessionItf;
                _EncryptionRequired = encryptionRequired;
                Channel = null;
            }
        }

        //--------------------------------------------------------------------------------
        public Boolean createVtpSession ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "createVtpSession" ) )
            {
                // A null result means the subclass could not open a channel, for example because
                // there is no DNS record or endpoint. The method then returns false without
                // registering anything.
                Channel = createSession ();
                if ( Channel != null )
                {
                    // Registration comes before the connected callback, so the session is already
                    // known to VtpPrivate under its channel when vtpSessionConnected runs.
                    VtpPrivate.vtpSessionCreated ( Channel, this );
                    // RTP channels are treated as connected as soon as they are created. For any
                    // other type, such as TCP, vtpSessionConnected is not called from this method.
                    if ( Channel.Type == ChannelInfo.ChannelTypeEnum.TYPE_RTP ||
                        Channel.Type == ChannelInfo.ChannelTypeEnum.TYPE_RTP_VAR_PAYLOAD )
                    {
                        vtpSessionConnected ();
                    }
                    return true;
                }
                return false;
            }
        }

        //--------------------------------------------------------------------------------
        protected abstract ChannelInfo createSession ();

        //--------------------------------------------------------------------------------
        public void disconnectVtpSession ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "disconnectVtpSession" ) )
            {
                // Before createVtpSession succeeds there is no channel, and nothing is sent.
                if ( Channel != null )
                {
                    VtpClientProtocol.txStopSession ( Channel );
                }
            }
        }

        //--------------------------------------------------------------------------------
        public virtual void cancelVtpSession ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "cancelVtpSession" ) )
            {
                // Same guard as in disconnectVtpSession, but this sends a cancel request for the
                // channel rather than a stop request.
                if ( Channel != null )
                {
                    VtpClientProtocol.txCancelSession ( Channel );
                }
            }
        }

        //--------------------------------------------------------------------------------
        public abstract void vtpSessionConnected ();

        //--------------------------------------------------------------------------------
        public abstract void vtpSessionConnectRefused ();

        //--------------------------------------------------------------------------------
        public abstract void vtpSessionConnectError ( String error );

        //--------------------------------------------------------------------------------
        public virtual void handleData ( Byte [] buffer, int length )
        {
            // Default for sessions that take no plain data: it only logs the channel number and
            // drops the buffer. Channel must be set, since its number is read.
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "handleData" ) )
            {
                cynotor.ng.logtrace.Log ( "handleData not implemented for session on channel {0}", Channel.Channel );
            }
        }

        //--------------------------------------------------------------------------------
        public virtual void handleRtpData ( Byte [] buffer, int offset, int length, short sequenceNumber, int timestamp )
        {
            // Default for sessions without RTP input: it logs and drops the packet in the same way
            // as handleData.
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "handleRtpData" ) )
            {
                cynotor.ng.logtrace.Log ( "handleRtpData not implemented for session on channel {0}", Channel.Channel );
            }
        }

        //--------------------------------------------------------------------------------
        public void sendData ( Byte [] buffer, int length )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "sendData" ) )
            {
                // TCP channels carry session data with the encryption flag. Every other type takes
                // the RTP path, which sends length bytes from offset 0 and does not use the flag.
                // Channel must be non-null here.
                if ( Channel.Type == ChannelInfo.ChannelTypeEnum.TYPE_TCP )
                {
                    VtpClientProtocol.sendSessionData ( Channel, buffer, length, _EncryptionRequired );
                }
                else
                {
                    VtpClientProtocol.txRtpSendData ( Channel, buffer, 0, length );
                }
            }
        }

        //--------------------------------------------------------------------------------
        public void sendMessage ( CMessage message )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "sendMessage" ) )
            {
                // Sent with the session's encryption flag, like TCP sendData.
                VtpClientProtocol.sendSessionMessage ( Channel, message, _EncryptionRequired );
            }
        }

        //--------------------------------------------------------------------------------
        public virtual void vtpSessionEnded ( String reason )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionEnded" ) )
            {
                if ( _VtpSessionItf != null )
                {
                    // Passes this session's channel along with the reason. Subclasses that
                    // override this method decide their own reporting instead.
                    _VtpSessionItf.vtpSessionEnded ( Channel, reason );
                }
            }
        }
    }
}
