/*
 * Carries one call's audio either over a plain UDP link, when the signalling connection is Tcp or
 * Ssl, or over a Vtp media channel, choosing by the shared Connection.ConnectionType when starting
 * and when sending. Set Codec before StartMediaLink, because the payload type, frame size and
 * samples per frame it fills are passed to the Vtp start and written into every UDP header; if
 * Codec is not set they stay zero. StartMediaLink opens a link, or cancels it and reopens it when
 * the host or port changes. Outgoing frames pass a throttle that sends only every 50th frame until
 * the first media arrives. On UDP each frame gets a 12-byte RTP header. Transport callbacks for
 * up, down, data and failure become the MediaLinkConnected, Disconnected and MediaDataReceived
 * events.
 */
using System;
using Cynotor.Ng.Connections.Udp;
using Cynotor.Ng.Connections.Vtp;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Codecs;

namespace Cynotor.Vccb
{
    class MediaConnection : IUdp, Cynotor.Ng.Connections.Vtp.IMedia
    {
        /// <summary>
        /// On the UDP path Payload is the reused receive buffer, and on the Vtp path it is the
        /// array the transport passed in. A handler that keeps the bytes past the event must copy
        /// them.
        /// </summary>
        internal class MediaDataReceivedEventArgs : EventArgs
        {
            public MediaDataReceivedEventArgs(byte[] Payload, int offset, int dataSize, int sequenceNumber)
                {
                    this.Payload = Payload;
                    this.offset = offset;
                    this.dataSize = dataSize;
                    this.sequenceNumber = sequenceNumber;
                }
            public byte[] Payload { get; private set; }
            public int offset { get; private set; }
            public int dataSize { get; private set; }
            public int sequenceNumber { get; private set; }
                
        }
        internal delegate void MediaDataReceivedEventHandler(object sender, MediaDataReceivedEventArgs e);

        public bool MediaConnectionUp { get; private set; }
        internal event EventHandler Disconnected;
        internal event EventHandler MediaLinkConnected;
        internal event MediaDataReceivedEventHandler MediaDataReceived;

        private object _SystemReferenceUdp;
        private object _SystemReferenceVtp;

        /// <summary>
        /// Counts frames offered while the throttle is active. Because the modulo is 50, offered
        /// frames 0, 50, 100 and so on are sent.
        /// </summary>
        private uint _DdosDetectionPreventionFrameCounter = 0;
        /// <summary>
        /// Becomes false on the first incoming media and never becomes true again, not even after
        /// CancelMediaLink or a restart.
        /// </summary>
        private bool _DdosDetectionPreventionActive = true;
        /// <summary>
        /// Receive buffer for the UDP path, reused across packets and only grown, so it can be
        /// longer than the current payload.
        /// </summary>
        private byte[] _Payload;
        /// <summary>
        /// Outgoing buffer holding the 12 header bytes plus the payload, only grown.
        /// </summary>
        private byte[] _SendBuffer;

        /// <summary>
        /// The setter only writes these values. SamplesPerFrame is 160 for every codec, and that is
        /// the RTP timestamp step per frame.
        /// </summary>
        public ECodec Codec
        {
            set
            {
                PayloadType = Codecs.GetRtpPayloadType(value);
                PayloadSize = (int)Codecs.GetCodecPayloadSize20msFrame(value);
                //Assume RTP frames for UDP so 8 kHz times 20 ms
                SamplesPerFrame = 8 * 20;
            }
        }
        private string Host;
        private int Port;
        private byte PayloadType;
        private int PayloadSize;
        /// <summary>
        /// _Timestamp and _Sequence are the RTP counters for UDP. Nothing resets them, so a
        /// restarted link continues the earlier numbering.
        /// </summary>
        private int _Timestamp = 0;
        private int _Sequence = 0;
        private int SamplesPerFrame;

        /// <summary>
        /// Start a native Medialink
        /// </summary>
        public void StartMediaLink(string host, int port)
        {
            using (CLogTrace.FunctionEntry())
            {
                switch (Connection.ConnectionType)
                {
                    case (Connection.ConnectionTypeEnum.Tcp):
                    case (Connection.ConnectionTypeEnum.Ssl):
                        // After a first UDP start MediaConnectionUp stays false until the
                        // transport calls IUdp.Up.
                        if (_SystemReferenceUdp == null)
                        {
                            cynotor.ng.connections.udp.Start(this, null, out _SystemReferenceUdp, host, port);
                            cynotor.ng.connections.udp.DisableTraceOnData(_SystemReferenceUdp, true);
                            Host = host;
                            Port = port;
                        }
                        else if ((Host != host) || (Port != port))
                        {
                            //we have to call ourselv to cancel first (to ignore the Down information) , to be sure that the new proper stream gets not canceled
                            cynotor.ng.logtrace.Log("Medialink already started, change to new Medialink");

                            // CancelMediaLink sets MediaConnectionUp to false, which is why the
                            // flag is set to true again below once the new link is started.
                            CancelMediaLink();

                            cynotor.ng.connections.udp.Start(this, null, out _SystemReferenceUdp, host, port);
                            cynotor.ng.connections.udp.DisableTraceOnData(_SystemReferenceUdp, true);
                            Host = host;
                            Port = port;

                            //make sendMediaData work
                            MediaConnectionUp = true;
                        }
                        break;
                    case (Connection.ConnectionTypeEnum.Vtp):
                        if (_SystemReferenceVtp == null)
                        {
                            // Unlike the UDP start, the Vtp start marks the link up at once,
                            // without waiting for a callback.
                            cynotor.ng.connections.vtp.media.Start(vccb.connection.GetVtpClient(), this, null, out _SystemReferenceVtp, host, port, PayloadType, SamplesPerFrame, PayloadSize);
                            Host = host;
                            Port = port;

                            MediaConnectionUp = true;
                        }
                        else if ((Host != host) || (Port != port))
                        {
                            //we have to call ourselv to cancel first (to ignore the Down information) , to be sure that the new proper stream gets not canceled
                            cynotor.ng.logtrace.Log("Medialink already started, change to new Medialink");

                            //cancel current connection
                            CancelMediaLink();

                            // and start a new one with new ip and port
                            cynotor.ng.connections.vtp.media.Start(vccb.connection.GetVtpClient(), this, null, out _SystemReferenceVtp, host, port, PayloadType, SamplesPerFrame, PayloadSize);
                            Host = host;
                            Port = port;

                            //make sendMediaData work
                            MediaConnectionUp = true;
                        }
                        break;
                    // With an unknown type nothing is started and all state stays as it was.
                    default://we have a unkown or undefined connectiontype
                        cynotor.ng.logtrace.Log("Unknown connectiontype");
                        break;

                }
            }

        }
        /// <summary>
        /// Cancel media 
        /// </summary>
        public void CancelMediaLink()
        {
            using (CLogTrace.FunctionEntry())
            {
                // Both references are passed by ref, so the transport may reset them.
                // StartMediaLink tells a first start from a restart by whether the reference is
                // null.
                if (_SystemReferenceUdp != null)
                {
                    cynotor.ng.connections.udp.Cancel(ref _SystemReferenceUdp);
                }

                if (_SystemReferenceVtp != null)
                {
                    cynotor.ng.connections.vtp.media.Cancel(ref _SystemReferenceVtp);
                }
                // Cleared even when nothing was open, which makes SendMediaData drop frames from
                // now on.
                MediaConnectionUp = false;
            }
        }

        /// <summary>
        /// Send mediadata
        /// </summary>
        public void SendMediaData(byte[] data, int offset, int count)
        {
            // do nothing if we are not Up
            if (!MediaConnectionUp) return;

            // DDoS prevention section
            if (_DdosDetectionPreventionActive)
            {
                // Allow sending each 50 frames
                // Smaller numbers could cause excessive load on network due to ddos prevention at the nat as we are slow at detecting replies from the nat
                if ((_DdosDetectionPreventionFrameCounter++ % 50) != 0)
                {
                    // The counter is post-incremented. Call 1 sees 0 and sends, calls 2 to 50 see
                    // 1 to 49 and return here, and call 51 sees 50 and sends.
                    return;
                }
            }

            // Vtp frames are handed over as given, with no header added here. The channel received
            // the codec parameters at start.
            if (Connection.ConnectionType == Connection.ConnectionTypeEnum.Vtp)
            {
                if (_SystemReferenceVtp != null)
                {
                    cynotor.ng.connections.vtp.media.Send(_SystemReferenceVtp, data, offset, count);
                }
            }
            else
            {
                // The buffer only grows. A smaller frame reuses a larger buffer, and exactly count
                // + 12 bytes are sent.
                if ((_SendBuffer == null) || (_SendBuffer.Length < (count + 12)))
                {
                    _SendBuffer = new byte[count + 12];
                }

                Array.Copy(data, offset, _SendBuffer, 12, count);

                // RTP version 2, with no padding, no extension and no CSRC entries.
                _SendBuffer[0] = 0x80;
                // Marker bit cleared, and the low 7 bits hold the payload type.
                _SendBuffer[1] = (byte)(PayloadType & 0x7F);
                // Sequence number, big-endian. Only the low 16 bits of _Sequence go on the wire,
                // so it wraps after 65535.
                _SendBuffer[2] = (byte)(_Sequence >> 8);
                _SendBuffer[3] = (byte)(_Sequence);
                for (int i = 0; i < 4; i++)
                {
                    // The shift is by 8 * i, so i = 0 puts the lowest timestamp byte into byte 7,
                    // filling bytes 4 to 7 big-endian.
                    _SendBuffer[7 - i] = (byte)(_Timestamp >> 8 * i);
                }
                for (int i = 0; i < 4; i++)
                {
                    // The SSRC is the constant 1: i = 0 writes 1 into byte 11, and larger shifts
                    // write 0 into bytes 8 to 10.
                    _SendBuffer[11 - i] = (byte)(1 >> 8 * i);
                }
                // Throttled frames returned earlier, so the counters advance only for frames that
                // reach this point. Frame 51 carries sequence +1 and timestamp +160 relative to
                // frame 1.
                _Sequence++;
                _Timestamp += SamplesPerFrame;

                // The counters have already advanced even if the reference is null and nothing is
                // sent.
                if (_SystemReferenceUdp != null)
                {
                    cynotor.ng.connections.udp.Send(_SystemReferenceUdp, _SendBuffer, count + 12);
                }
            }
        }

        void IUdp.Up(object systemReference, object clientReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                // Set here, so SendMediaData starts sending. The event is raised with null
                // arguments.
                MediaConnectionUp = true;
                if (MediaLinkConnected != null)
                    MediaLinkConnected(this, null);
            }
        }

        void IUdp.Down(object systemReference, object clientReference, string description)
        {
            using (CLogTrace.FunctionEntry())
            {
                // Cleared first, so frames are dropped before Disconnected handlers run.
                MediaConnectionUp = false;
                if (Disconnected != null)
                    Disconnected(this, null);
            }
        }

        void IUdp.Data(object systemReference, object clientReference, byte[] Data, int DataSize)
        {
            using (CLogTrace.FunctionEntry())
            {
                // The payload is taken to start right after the fixed 12-byte header. A 12-byte
                // packet still raises the event, with dataSize 0.
                if (DataSize >= 12)
                {
                    int sequenceNumber;
                    //disable ddos
                    if (_DdosDetectionPreventionActive)
                    {
                        // The first received packet ends the send throttle, whether or not anyone
                        // listens.
                        _DdosDetectionPreventionActive = false;
                    }
                    // Big-endian: bytes 0x01 and 0x2C give 300.
                    sequenceNumber = ((Data[2] << 8) & 0xFF00) + ((Data[3]) & 0x00FF);
                    if (_Payload == null)
                    {
                        _Payload = new byte[DataSize - 12];
                    }
                    else if (_Payload.Length < (DataSize - 12))
                    {
                        // Array.Resize keeps the old bytes, but the copy below overwrites them.
                        Array.Resize(ref _Payload, DataSize - 12);
                    }

                    Array.Copy(Data, 12, _Payload, 0, DataSize - 12);

                    // Raised synchronously. The arguments point into _Payload, which the next
                    // packet overwrites.
                    if (MediaDataReceived != null)
                        MediaDataReceived(this, new MediaDataReceivedEventArgs(_Payload, 0, DataSize - 12, sequenceNumber));
                }
            }
        }

        /// <summary>
        /// The sequence number arrives as a short, so 40000 on the wire shows up as -25536 after
        /// widening to int. Here the throttle ends only when a handler is attached.
        /// </summary>
        void Cynotor.Ng.Connections.Vtp.IMedia.RtpData(object systemReference, object clientReference, byte[] data, int offset, int count, short sequenceNumber, int timestamp)
        {
            using (CLogTrace.FunctionEntry())
            {
                if (MediaDataReceived != null)
                {
                    //disable ddos
                    if (_DdosDetectionPreventionActive)
                    {
                        _DdosDetectionPreventionActive = false;
                    }
                    MediaDataReceived(this, new MediaDataReceivedEventArgs(data, offset, count, sequenceNumber));
                }
            }
        }

        /// <summary>
        /// The up flag is cleared only when a Disconnected handler exists. Without a subscriber
        /// MediaConnectionUp stays true.
        /// </summary>
        void Cynotor.Ng.Connections.Vtp.IMedia.Failed(object systemReference, object clientReference, string description)
        {
            using (CLogTrace.FunctionEntry())
            {
                if (Disconnected != null)
                {
                    MediaConnectionUp = false;
                    Disconnected(this, null);
                }
            }
        }
    }
}
