/*
 * Runs one outgoing VoIP call as a state machine: public methods, capture callbacks,
 * media-connection events and messages from the shared signalling connection are all passed to the
 * current State object, which changes the call's fields and picks the next state. Start moves the
 * call from Null to Dialing. It starts the devices, hooks the connection events and sends a
 * call-start message that offers every supported codec. Replies then choose a codec, open the
 * media link, and move the call through Ringing and Connected to Ended. A local hang-up from
 * Connected first waits for a call summary. Entering Ended unhooks the connection events, lowers
 * the shared started-call counter and stores the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynotor.Ng.Codecs;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Messaging;

namespace Cynotor.Vccb.Session.Call
{
    /// <summary>
    /// Implements ICapture because StartMicrophone passes this object to the audio extension, which
    /// then delivers microphone buffers through ICapture.Data and stop reasons through
    /// ICapture.Stopped.
    /// </summary>
    public class Voip : ICapture
    {
        /// <summary>
        /// Shared by all calls. Every Voip instance changes it: it goes up when the start message
        /// has been sent and down on each path into StateEnded from Dialing, Ringing, Connected or
        /// waiting for the summary.
        /// </summary>
        public static int NumberOfStartedCalls = 0;

        /// <summary>
        /// Static, so one subscription sees every call; it is raised only after a successful start,
        /// when the call is already in Dialing and the counter has been raised, and its args carry
        /// the Voip instance.
        /// </summary>
        public static event EventHandler<VoipCallEventArgs> CallStarted;

        /// <summary>
        /// Raised from the state setter on every real transition, including Ended to Ended when the
        /// call leaves the wait-for-summary state, because that state also reports as Ended.
        /// </summary>
        public event EventHandler<VoipCallStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Public view of the private state objects; Convert(State) maps both the wait-for-summary
        /// state and the final state to Ended, so callers can't tell them apart.
        /// </summary>
        public enum StateEnum
        {
            Null = 0,
            Dialing = 1,
            Ringing = 2,
            Connected = 3,
            Ended = 4
        }

        /// <summary>
        /// Local is passed by End and ICapture.Stopped, Remote by received CallEnd messages; only
        /// Local makes the states send a call-end message, and in Connected it also decides whether
        /// to wait for a summary.
        /// </summary>
        public enum EndLocationEnum
        {
            Local = 0,
            Remote = 1
        }

        /// <summary>
        /// Values are set by StateNull.OnStart (FeatureNotSupported), by disconnect handlers
        /// (ConnectionLost), by ICapture.Stopped (NoAccessToCaptureDevice, Unknown) and by the two
        /// Convert methods for remote ends; anything else comes straight from the caller of End.
        /// </summary>
        public enum EndCauseEnum
        {
            Unknown = 0,
            NormalLocal = 1,
            NormalRemote = 2,
            Busy = 3,
            NoAnswer = 4,
            ConnectionLost = 5,
            BalanceTooLow = 6,
            InvalidNumber = 7,
            NoAccessToCaptureDevice = 8,
            NoCaptureDeviceAvailable = 9,
            NoRenderDeviceAvailable = 10,
            FeatureNotSupported = 11
        }

        /// <summary>
        /// Each concrete state is a stateless singleton and all per-call data lives on the Voip
        /// passed as context, so one instance can serve every call. An event that a state does not
        /// override reaches these base methods and throws NotImplementedException carrying the
        /// state's name; for example, calling Start on a call that has left Null throws.
        /// </summary>
        private abstract class State
        {
            public abstract string Name();

            internal virtual Boolean OnStart(Voip context, string Number, Object ClientReference, string renderDeviceId, string captureDeviceId)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnEnd(Voip context, EndLocationEnum EndLocation, EndCauseEnum EndCause)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnRemoteRinging(Voip context)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnRemoteConnected(Voip context)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnMediaCodecInfo(Voip context, ECodec codec, byte payloadType, uint frameSize)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnMediaStreamInfo(Voip context, string host, int port)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnMediaDataReceived(Voip context, byte[] data, int offset, int count, int sequencenumber)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnMicrophoneData(Voip context, byte[] data, int offset, int count)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnCallSummary(Voip context, UInt32 TotalDuration, Int64 TotalCharge)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnDisconnected(Voip context)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnDtmf(Voip context, string Dtmf, Boolean PlayOnASide)
            {
                throw new NotImplementedException(Name());
            }

            internal virtual void OnChangeDevice(Voip context, MediaConnection mediaContext, string renderDeviceId, string captureDeviceId)
            {
                throw new NotImplementedException(Name());
            }
        }

        /// <summary>
        /// The state before Start. Only start, codec info, device changes and a few ignored events
        /// are accepted here; a failed start leaves the call in this state, so Start can be called
        /// again.
        /// </summary>
        private class StateNull : State
        {
            internal static StateNull Instance { get { return _instance; } }

            /// <summary>
            /// Uses the default object.ToString, which returns the type's full name; that name ends
            /// up in the NotImplementedException messages thrown by the base class.
            /// </summary>
            public override string Name()
            {
                return ToString();
            }

            internal override Boolean OnStart(Voip context, string Number, Object ClientReference, string renderDeviceId, string captureDeviceId)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // These fields are set before the feature check, so even a call rejected with
                    // FeatureNotSupported reports a start time and number.
                    context._CallStart = DateTime.UtcNow;
                    context.Number = Number;
                    context.RenderDeviceId = renderDeviceId;
                    context.CaptureDeviceId = captureDeviceId;

                    // On this return the state stays Null and nothing has been started, so there
                    // is nothing to cancel and no handlers to remove.
                    if (!vccb.account.SupportedFeatures.VoipCall)
                    {
                        context.EndCause = EndCauseEnum.FeatureNotSupported;
                        return false;
                    }

                    // The microphone starts before the speaker. If the speaker then fails,
                    // CancelEverythingThatHasBeenStarted stops the microphone because its started
                    // flag is set. EndCause is not changed on these paths.
                    if (!context.StartMicrophone())
                    {
                        context.CancelEverythingThatHasBeenStarted();
                        return false;
                    }

                    if (!context.StartSpeaker())
                    {
                        context.CancelEverythingThatHasBeenStarted();
                        return false;
                    }

                    // Connection handlers are added before the start message is sent, so replies
                    // to it reach connection_Message; from here on every path into StateEnded
                    // removes them again.
                    context._ClientReference = ClientReference;
                    context.AddConnectionEventHandlers();
                    context.SendCallStartMessage();
                    // The state changes only after the message has been sent, and the counter goes
                    // up only here, so each decrement on a path into StateEnded matches this
                    // increment.
                    context.state = StateDialing.Instance;
                    NumberOfStartedCalls++;
                    if (Voip.CallStarted != null)
                        Voip.CallStarted(this, new VoipCallEventArgs(context));
                    return true;
                }
            }

            /// <summary>
            /// Same handling as in Dialing and Ringing: the chosen codec is written into
            /// AudioParameters, and IsValid set to true stops connection_Message from choosing a
            /// codec again; SetCodec then passes the values to the media connection and the audio
            /// extension.
            /// </summary>
            internal override void OnMediaCodecInfo(Voip context, ECodec codec, byte payloadType, uint frameSize)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.AudioParameters.IsValid = true;
                    context.AudioParameters.Codec = codec;
                    context.AudioParameters.PayloadType = payloadType;
                    context.AudioParameters.FrameSize = frameSize;
                    // The sample rate is always 8000 here, whatever codec was chosen; SetCodec
                    // passes it unchanged to StartAudio.
                    context.AudioParameters.SampleRate = 8000;
                    context.SetCodec();
                }
            }

            /// <summary>
            /// Media addresses are ignored before the call has started; only Dialing and Ringing
            /// open the media link.
            /// </summary>
            internal override void OnMediaStreamInfo(Voip context, string host, int port)
            {
                using (CLogTrace.FunctionEntry())
                {
                }
            }


            /// <summary>
            /// Microphone buffers are dropped in this state instead of reaching the throwing base
            /// method.
            /// </summary>
            internal override void OnMicrophoneData(Voip context, byte[] data, int offset, int count)
            {
                using (CLogTrace.FunctionEntry())
                {
                }
            }

            /// <summary>
            /// Ending a call that never started does nothing: no message, no counter change, no
            /// state change.
            /// </summary>
            internal override void OnEnd(Voip context, EndLocationEnum EndLocation, EndCauseEnum EndCause)
            {
                using (CLogTrace.FunctionEntry())
                {
                }
            }

            /// <summary>
            /// Applies only the ids that are non-empty. If the media link is up, the running device
            /// is stopped, the id is replaced and the device is restarted; otherwise only the id is
            /// stored and is used the next time StartSpeaker or StartMicrophone runs. The result of
            /// the restart is not checked.
            /// </summary>
            internal override void OnChangeDevice(Voip context, MediaConnection mediaContext, string renderDeviceId, string captureDeviceId)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (!String.IsNullOrEmpty(renderDeviceId))
                    {
                        // MediaConnectionUp is read again before the restart; if it changes
                        // between the two reads, a device can be stopped and not started again, or
                        // started without having been stopped.
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopSpeaker();
                        }
                        context.RenderDeviceId = renderDeviceId;
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartSpeaker();
                        }
                    }
                    if (!String.IsNullOrEmpty(captureDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopMicrophone();
                        }

                        context.CaptureDeviceId = captureDeviceId;

                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartMicrophone();
                        }
                    }
                }
            }

            /// <summary>
            /// Created once when the type is initialised; the state setter and Convert(State)
            /// compare states by reference against these instances.
            /// </summary>
            private static StateNull _instance = new StateNull();
        }

        /// <summary>
        /// Entered after the call-start message is sent. Ringing and Connected replies move the
        /// call forward, and codec and media-address replies may arrive here before either of them.
        /// </summary>
        private class StateDialing : State
        {
            internal static StateDialing Instance { get { return _instance; } }
            public override string Name()
            {
                return ToString();
            }

            /// <summary>
            /// DTMF is only traced here; only StateConnected sends it.
            /// </summary>
            internal override void OnDtmf(Voip context, string Dtmf, Boolean PlayOnASide)
            {
                using (CLogTrace.FunctionEntry())
                {
                    cynotor.ng.logtrace.Trace("Dtmf ignored in this state");
                }
            }

            /// <summary>
            /// Ends the call. A call-end message is sent only for a local end; for a remote end the
            /// other side already cleared it. Devices and the media link are stopped, connection
            /// handlers are removed, the state becomes Ended (which stores the call) and the shared
            /// counter goes down.
            /// </summary>
            internal override void OnEnd(Voip context, EndLocationEnum EndLocation, EndCauseEnum EndCause)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (EndLocation == EndLocationEnum.Local)
                    {
                        context.SendCallEndMessage();
                    }
                    context.EndCause = EndCause;
                    // Cancelling runs before the state change, so the StateChanged subscribers and
                    // the storage call in the setter already see the devices stopped.
                    context.CancelEverythingThatHasBeenStarted();
                    context.RemoveConnectionEventHandlers();
                    context.state = StateEnded.Instance;
                    NumberOfStartedCalls--;
                }
            }

            /// <summary>
            /// A lost signalling or media connection ends the call with ConnectionLost and sends no
            /// message, because the link may already be gone.
            /// </summary>
            internal override void OnDisconnected(Voip context)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.EndCause = EndCauseEnum.ConnectionLost;
                    context.CancelEverythingThatHasBeenStarted();
                    context.RemoveConnectionEventHandlers();
                    context.state = StateEnded.Instance;
                    NumberOfStartedCalls--;
                }
            }

            /// <summary>
            /// Only a change of state; the media setup chosen so far is kept.
            /// </summary>
            internal override void OnRemoteRinging(Voip context)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.state = StateRemoteRinging.Instance;
                }
            }

            /// <summary>
            /// The connect time is taken in local time, and ConnectDuration subtracts it from
            /// DateTime.Now.
            /// </summary>
            internal override void OnRemoteConnected(Voip context)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context._ConnectStart = DateTime.Now;
                    context.state = StateConnected.Instance;
                }
            }

            /// <summary>
            /// Same codec handling as in StateNull; connection_Message calls it at most once per
            /// call, because it skips codec choice once IsValid is true.
            /// </summary>
            internal override void OnMediaCodecInfo(Voip context, ECodec codec, byte payloadType, uint frameSize)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.AudioParameters.IsValid = true;
                    context.AudioParameters.Codec = codec;
                    context.AudioParameters.PayloadType = payloadType;
                    context.AudioParameters.FrameSize = frameSize;
                    context.AudioParameters.SampleRate = 8000;
                    context.SetCodec();
                }
            }                   

            /// <summary>
            /// Unlike Ringing, the media link is opened here even if no codec has been chosen yet.
            /// </summary>
            internal override void OnMediaStreamInfo(Voip context, string host, int port)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.StartMediaLink(host, port);
                }
            }                   

            /// <summary>
            /// Incoming audio goes straight to the audio extension with its sequence number, so
            /// early media is played while dialing.
            /// </summary>
            internal override void OnMediaDataReceived(Voip context, byte[] data, int offset, int count, int sequencenumber)
            {                   
                using (CLogTrace.FunctionEntry())
                {
                    vccb.extensions.audio.HandleStreamData(data, offset, count, sequencenumber);
                }
            }                   

            /// <summary>
            /// Microphone audio is sent over the media connection as soon as the call is dialing.
            /// </summary>
            internal override void OnMicrophoneData(Voip context, byte[] data, int offset, int count)
            {                   
                using (CLogTrace.FunctionEntry())
                {
                    context.SendMediaData(data, offset, count);
                }
            }

            /// <summary>
            /// Same device change as in StateNull.
            /// </summary>
            internal override void OnChangeDevice(Voip context, MediaConnection mediaContext, string renderDeviceId, string captureDeviceId)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (!String.IsNullOrEmpty(renderDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopSpeaker();
                        }
                        context.RenderDeviceId = renderDeviceId;
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartSpeaker();
                        }
                    }
                    if (!String.IsNullOrEmpty(captureDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopMicrophone();
                        }

                        context.CaptureDeviceId = captureDeviceId;

                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartMicrophone();
                        }
                    }
                }
            }

            private static StateDialing _instance = new StateDialing();
        }

        /// <summary>
        /// Reached from Dialing when the remote side rings; it takes the same events as Dialing,
        /// with ringing repeated as a no-op.
        /// </summary>
        private class StateRemoteRinging : State
        {
            internal static StateRemoteRinging Instance { get { return _instance; } }
            public override string Name()
            {
                return ToString();
            }

            internal override void OnDtmf(Voip context, string Dtmf, Boolean PlayOnASide)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // DTMF is only traced here; only StateConnected sends it.
                    cynotor.ng.logtrace.Trace("Dtmf ignored in this state");
                }
            }

            /// <summary>
            /// Same ending as in Dialing.
            /// </summary>
            internal override void OnEnd(Voip context, EndLocationEnum EndLocation, EndCauseEnum EndCause)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (EndLocation == EndLocationEnum.Local)
                    {
                        context.SendCallEndMessage();
                    }
                    context.EndCause = EndCause;
                    context.CancelEverythingThatHasBeenStarted();
                    context.RemoveConnectionEventHandlers();
                    context.state = StateEnded.Instance;
                    NumberOfStartedCalls--;
                }
            }

            /// <summary>
            /// Same as the disconnect handling in Dialing.
            /// </summary>
            internal override void OnDisconnected(Voip context)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.EndCause = EndCauseEnum.ConnectionLost;
                    context.CancelEverythingThatHasBeenStarted();
                    context.RemoveConnectionEventHandlers();
                    context.state = StateEnded.Instance;
                    NumberOfStartedCalls--;
                }
            }

            /// <summary>
            /// Left empty on purpose of the setter's rule: assigning this state again would make
            /// the state setter throw, so a repeated ringing message is simply ignored.
            /// </summary>
            internal override void OnRemoteRinging(Voip context)
            {
                using (CLogTrace.FunctionEntry())
                {
                }
            }

            internal override void OnRemoteConnected(Voip context)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // Same as in Dialing: local connect time, then Connected.
                    context._ConnectStart = DateTime.Now;
                    context.state = StateConnected.Instance;
                }
            }

            /// <summary>
            /// Same codec handling as in StateNull.
            /// </summary>
            internal override void OnMediaCodecInfo(Voip context, ECodec codec, byte payloadType, uint frameSize)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.AudioParameters.IsValid = true;
                    context.AudioParameters.Codec = codec;
                    context.AudioParameters.PayloadType = payloadType;
                    context.AudioParameters.FrameSize = frameSize;
                    context.AudioParameters.SampleRate = 8000;
                    context.SetCodec();
                }
            }

            /// <summary>
            /// Here the media link opens only once a codec has been chosen, so an address that
            /// arrives before or without a matching codec opens nothing.
            /// </summary>
            internal override void OnMediaStreamInfo(Voip context, string host, int port)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if(context.AudioParameters.IsValid)
                        context.StartMediaLink(host, port);
                }
            }

            /// <summary>
            /// As in Dialing, incoming audio is passed to the audio extension.
            /// </summary>
            internal override void OnMediaDataReceived(Voip context, byte[] data, int offset, int count, int sequencenumber)
            {
                using (CLogTrace.FunctionEntry())
                {
                    vccb.extensions.audio.HandleStreamData(data, offset, count, sequencenumber);
                }
            }

            /// <summary>
            /// As in Dialing, microphone audio is sent over the media connection.
            /// </summary>
            internal override void OnMicrophoneData(Voip context, byte[] data, int offset, int count)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.SendMediaData(data, offset, count);
                }
            }

            /// <summary>
            /// Same device change as in StateNull.
            /// </summary>
            internal override void OnChangeDevice(Voip context, MediaConnection mediaContext, string renderDeviceId, string captureDeviceId)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (!String.IsNullOrEmpty(renderDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopSpeaker();
                        }
                        context.RenderDeviceId = renderDeviceId;
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartSpeaker();
                        }
                    }
                    if (!String.IsNullOrEmpty(captureDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopMicrophone();
                        }

                        context.CaptureDeviceId = captureDeviceId;

                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartMicrophone();
                        }
                    }
                }
            }

            private static StateRemoteRinging _instance = new StateRemoteRinging();
        }

        /// <summary>
        /// The talking state: DTMF is sent and audio flows both ways. Ringing, connected, codec and
        /// media-address events are not overridden, so if they arrive here they reach the throwing
        /// base methods.
        /// </summary>
        private class StateConnected : State
        {
            internal static StateConnected Instance { get { return _instance; } }
            public override string Name()
            {
                return ToString();
            }

            /// <summary>
            /// Only this state sends DTMF; SendDtmfMessage checks the state again.
            /// </summary>
            internal override void OnDtmf(Voip context, string Dtmf, Boolean PlayOnASide)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.SendDtmfMessage(Dtmf, PlayOnASide);
                }
            }

            /// <summary>
            /// Devices and the media link are always stopped. A remote end goes straight to Ended.
            /// A local end sends the call-end message and keeps the connection handlers, so that
            /// the call summary can still arrive in StateWaitForCallSummary; there the handlers are
            /// removed and the counter goes down.
            /// </summary>
            internal override void OnEnd(Voip context, Voip.EndLocationEnum EndLocation, Voip.EndCauseEnum EndCause)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (EndLocation == EndLocationEnum.Local)
                    {
                        context.SendCallEndMessage();
                    }
                    context.EndCause = EndCause;
                    context.CancelEverythingThatHasBeenStarted();
                    if (EndLocation == EndLocationEnum.Remote)
                    {
                        context.RemoveConnectionEventHandlers();
                        context.state = StateEnded.Instance;
                        NumberOfStartedCalls--;
                    }
                    else
                    {
                        context.state = StateWaitForCallSummary.Instance;
                    }
                }
            }

            /// <summary>
            /// Ends with ConnectionLost; any earlier summary totals are kept.
            /// </summary>
            internal override void OnDisconnected(Voip context)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.EndCause = EndCauseEnum.ConnectionLost;
                    context.CancelEverythingThatHasBeenStarted();
                    context.RemoveConnectionEventHandlers();
                    context.state = StateEnded.Instance;
                    NumberOfStartedCalls--;
                }
            }

            /// <summary>
            /// Incoming audio is passed to the audio extension.
            /// </summary>
            internal override void OnMediaDataReceived(Voip context, byte[] data, int offset, int count, int sequencenumber)
            {
                using (CLogTrace.FunctionEntry())
                {
                    vccb.extensions.audio.HandleStreamData(data, offset, count, sequencenumber);
                }
            }

            /// <summary>
            /// No trace wrapper here, unlike the other handlers; this runs once per microphone
            /// buffer.
            /// </summary>
            internal override void OnMicrophoneData(Voip context, byte[] data, int offset, int count)
            {
                context.SendMediaData(data, offset, count);
            }

            /// <summary>
            /// Stores the totals but keeps the call Connected; only StateWaitForCallSummary treats
            /// a summary as the end of the call.
            /// </summary>
            internal override void OnCallSummary(Voip context, UInt32 TotalDuration, Int64 TotalCharge)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context._TotalDuration = TotalDuration;
                    context._TotalCharge = TotalCharge;
                }
            }

            /// <summary>
            /// Same device change as in StateNull.
            /// </summary>
            internal override void OnChangeDevice(Voip context, MediaConnection mediaContext, string renderDeviceId, string captureDeviceId)
            {
                using (CLogTrace.FunctionEntry())
                using (CLogTrace.FunctionEntry())
                {
                    if (!String.IsNullOrEmpty(renderDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopSpeaker();
                        }
                        context.RenderDeviceId = renderDeviceId;
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartSpeaker();
                        }
                    }
                    if (!String.IsNullOrEmpty(captureDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopMicrophone();
                        }

                        context.CaptureDeviceId = captureDeviceId;

                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartMicrophone();
                        }
                    }
                }
            }

            private static StateConnected _instance = new StateConnected();
        }

        /// <summary>
        /// Entered only from a local end in Connected. Devices are already stopped and the
        /// connection handlers are still attached, so that the totals can arrive; it reports as
        /// Ended through CurrentState.
        /// </summary>
        private class StateWaitForCallSummary : State
        {
            internal static StateWaitForCallSummary Instance { get { return _instance; } }
            public override string Name()
            {
                return ToString();
            }

            internal override void OnDtmf(Voip context, string Dtmf, Boolean PlayOnASide)
            {
                using (CLogTrace.FunctionEntry())
                {
                    cynotor.ng.logtrace.Trace("Dtmf ignored in this state");
                }
            }

            /// <summary>
            /// The expected way out: totals are stored, handlers are removed, then Ended, which
            /// stores the call with its totals, and the counter goes down.
            /// </summary>
            internal override void OnCallSummary(Voip context, UInt32 TotalDuration, Int64 TotalCharge)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context._TotalDuration = TotalDuration;
                    context._TotalCharge = TotalCharge;
                    context.RemoveConnectionEventHandlers();
                    context.state = StateEnded.Instance;
                    NumberOfStartedCalls--;
                }
            }

            /// <summary>
            /// Ends without totals, which keep their old values (zero unless a summary came while
            /// Connected); EndCause keeps the cause given to the local end.
            /// </summary>
            internal override void OnDisconnected(Voip context)
            {
                using (CLogTrace.FunctionEntry())
                {
                    context.RemoveConnectionEventHandlers();
                    context.state = StateEnded.Instance;
                    NumberOfStartedCalls--;
                }
            }
            /// <summary>
            /// A second End is ignored; the call-end message was already sent.
            /// </summary>
            internal override void OnEnd(Voip context, EndLocationEnum EndLocation, EndCauseEnum EndCause)
            {
                using (CLogTrace.FunctionEntry())
                {

                }
            }

            /// <summary>
            /// Device ids can still be changed; with the media link cancelled, they are normally
            /// only stored.
            /// </summary>
            internal override void OnChangeDevice(Voip context, MediaConnection mediaContext, string renderDeviceId, string captureDeviceId)
            {
                using (CLogTrace.FunctionEntry())
                using (CLogTrace.FunctionEntry())
                {
                    if (!String.IsNullOrEmpty(renderDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopSpeaker();
                        }
                        context.RenderDeviceId = renderDeviceId;
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartSpeaker();
                        }
                    }
                    if (!String.IsNullOrEmpty(captureDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopMicrophone();
                        }

                        context.CaptureDeviceId = captureDeviceId;

                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartMicrophone();
                        }
                    }
                }
            }
            private static StateWaitForCallSummary _instance = new StateWaitForCallSummary();
        }

        /// <summary>
        /// Final state; End is ignored and device ids can still be stored. Other events are not
        /// overridden and reach the throwing base methods.
        /// </summary>
        private class StateEnded : State
        {
            internal static StateEnded Instance { get { return _instance; } }
            public override string Name()
            {
                return ToString();
            }

            internal override void OnEnd(Voip context, EndLocationEnum EndLocation, EndCauseEnum EndCause)
            {
                using (CLogTrace.FunctionEntry())
                {

                }
            }

            /// <summary>
            /// Same device change as in StateNull.
            /// </summary>
            internal override void OnChangeDevice(Voip context, MediaConnection mediaContext, string renderDeviceId, string captureDeviceId)
            {
                using (CLogTrace.FunctionEntry())
                using (CLogTrace.FunctionEntry())
                {
                    if (!String.IsNullOrEmpty(renderDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopSpeaker();
                        }
                        context.RenderDeviceId = renderDeviceId;
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartSpeaker();
                        }
                    }
                    if (!String.IsNullOrEmpty(captureDeviceId))
                    {
                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StopMicrophone();
                        }

                        context.CaptureDeviceId = captureDeviceId;

                        if (mediaContext.MediaConnectionUp)
                        {
                            context.StartMicrophone();
                        }
                    }
                }
            }
            private static StateEnded _instance = new StateEnded();
        }

        /// <summary>
        /// Set only by the state setter through Convert(State); starts as the default Null.
        /// </summary>
        public StateEnum CurrentState { get; private set; }
        public string Number { get; private set; }

        public EndCauseEnum EndCause { get; private set; }

        /// <summary>
        /// Reading this before Start throws InvalidOperationException, because _CallStart is still
        /// null. The value is in UTC.
        /// </summary>
        public DateTime CallStart { get { return _CallStart.Value; } }
        /// <summary>
        /// Null until the remote side connects; the value is in local time.
        /// </summary>
        public DateTime? CallConnectTime { get { return _ConnectStart; } }
        /// <summary>
        /// Both totals come from a call-summary message and stay at zero if none arrives.
        /// </summary>
        public UInt32 TotalDuration { get { return _TotalDuration; } }
        public Int64 TotalCharge { get { return _TotalCharge; } }

        public object ClientReference { get { return _ClientReference; } }
        /// <summary>
        /// Public and settable; nothing in this class reads or assigns it.
        /// </summary>
        public UInt32 CallId { get; set; }

        /// <summary>
        /// Passed to the audio extension when the speaker or microphone starts; null or empty
        /// values are handed over as they are.
        /// </summary>
        public string RenderDeviceId { get; set; }
        public string CaptureDeviceId { get; set; }

        /// <summary>
        /// Time since connect as text, or 00:00 before connect. For example, 75 seconds gives 01:15
        /// and 3725 seconds gives 01:02:05. hh is only the hours part of a TimeSpan, so a day or
        /// more drops the days.
        /// </summary>
        public string ConnectDuration
        {
            get
            {
                _sbDuration.Clear();
                if (_ConnectStart != null)
                {
                    _ts = DateTime.Now - _ConnectStart.Value;
                    // Reads TotalHours, not Hours, so 59:59 is the last value shown in the short
                    // format.
                    if (_ts.TotalHours < 1)
                    {
                        _sbDuration.Append(_ts.ToString(@"mm\:ss"));
                    }
                    else
                    {
                        _sbDuration.Append(_ts.ToString(@"hh\:mm\:ss"));
                    }
                }
                else
                {
                    _sbDuration.Append("00:00");
                }

                return _sbDuration.ToString();
            }
        }

        /// <summary>
        /// Snapshot from the latest ChargeInfo message; both amounts are already multiplied by the
        /// currency conversion rate.
        /// </summary>
        public class CChargeInfo
        {
            public string CurrencySymbol;
            public decimal SetupCharge;
            public decimal Tariff;
        }

        /// <summary>
        /// Null until the first ChargeInfo message; replaced by a new object on each later one.
        /// </summary>
        public CChargeInfo ChargeInfo { get; private set; }
        /// <summary>
        /// Scratch values used only by the ConnectDuration getter.
        /// </summary>
        TimeSpan _ts;
        StringBuilder _sbDuration = new StringBuilder();

        /// <summary>
        /// Negotiated audio settings. IsValid is false until a codec is chosen and is never reset
        /// in this class.
        /// </summary>
        public struct TAudio
        {
            public Boolean IsValid;
            public ECodec Codec;
            public byte PayloadType;
            public uint FrameSize;
            public uint SampleRate;
        }
        /// <summary>
        /// A public field, not a property, so the states can assign the struct's members in place;
        /// with a property they would change a copy.
        /// </summary>
        public TAudio AudioParameters;

        /// <summary>
        /// The media connection is created once per call, and its events are wired for the object's
        /// life, so media data and disconnects always reach the current state.
        /// </summary>
        public Voip()
        {
            using (CLogTrace.FunctionEntry())
            {
                _MediaConnection = new MediaConnection();
                _MediaConnection.Disconnected += _MediaConnection_Disconnected;
                _MediaConnection.MediaDataReceived += _MediaConnection_MediaDataReceived;
            }
        }

        /// <summary>
        /// Passes the packet with its offset, size and sequence number; only Dialing, Ringing and
        /// Connected accept it, and other states throw from the base class.
        /// </summary>
        void _MediaConnection_MediaDataReceived(object sender, MediaConnection.MediaDataReceivedEventArgs e)
        {
            state.OnMediaDataReceived(this, e.Payload, e.offset, e.dataSize, e.sequenceNumber);
        }

        /// <summary>
        /// A media-link drop is handled like a signalling disconnect.
        /// </summary>
        void _MediaConnection_Disconnected(object sender, EventArgs e)
        {
            state.OnDisconnected(this);
        }

        /// <summary>
        /// Stores the device ids and starts with no client reference; StateNull.OnStart writes the
        /// same ids again.
        /// </summary>
        public Boolean Start(string number, string renderDeviceId=null, string captureDeviceId=null)
        {
            using (CLogTrace.FunctionEntry())
            {
                RenderDeviceId = renderDeviceId;
                CaptureDeviceId = captureDeviceId;
                return Start(number, null, renderDeviceId, captureDeviceId);
            }
        }

        /// <summary>
        /// Returns false when the feature is off or a device fails to start, and throws if the call
        /// has already left Null.
        /// </summary>
        public Boolean Start(string Number, Object ClientReference, string renderDeviceId = null, string captureDeviceId = null)
        {
            using (CLogTrace.FunctionEntry())
            {
                // A new reference is taken on each attempt. The start message sends it, and
                // incoming messages that carry a different reference from the other side are
                // dropped.
                CallReference = CallReferenceGenerator.Instance.GetCallReference();
                return state.OnStart(this, Number, ClientReference, renderDeviceId, captureDeviceId);
            }
        }

        /// <summary>
        /// Passes Local, so Dialing, Ringing and Connected send a call-end message; in Null, the
        /// wait-for-summary state and Ended, it does nothing.
        /// </summary>
        public void End(EndCauseEnum endCause = EndCauseEnum.NormalLocal)
        {
            using (CLogTrace.FunctionEntry())
            {
                CLogTrace.TraceFunctionParameter("endCause", endCause);
                state.OnEnd(this, EndLocationEnum.Local, endCause);
            }
        }

        /// <summary>
        /// Sent only when Connected; traced and ignored in Dialing, Ringing and the
        /// wait-for-summary state; it throws in Null and Ended.
        /// </summary>
        public void Dtmf(string Dtmf, Boolean PlayOnASide)
        {
            using (CLogTrace.FunctionEntry())
            {
                state.OnDtmf(this, Dtmf, PlayOnASide);
            }
        }

        /// <summary>
        /// Null for the capture id, so OnChangeDevice leaves the capture device alone.
        /// </summary>
        public void ChangeRenderDevice(string deviceId)
        {
            using (CLogTrace.FunctionEntry())
            {
                state.OnChangeDevice(this, _MediaConnection, deviceId, null);
            }
        }

        /// <summary>
        /// Null for the render id, so only the capture device changes.
        /// </summary>
        public void ChangeCaptureDevice(string deviceId)
        {
            using (CLogTrace.FunctionEntry())
            {
                state.OnChangeDevice(this, _MediaConnection, null, deviceId);
            }
        }

        private event EventHandler<VoipCallChargeInfoEventArgs> _CCChargeInfo;
        /// <summary>
        /// Custom accessors so that a new subscriber gets the latest charge info at once, if both
        /// setup charge and tariff are known. Only the added handler is called; other subscribers
        /// are not notified again.
        /// </summary>
        public event EventHandler<VoipCallChargeInfoEventArgs> CCChargeInfo
        {
            add
            {
                _CCChargeInfo += value;
                // Uses the same symbol and conversion as connection_Message, so the first event a
                // late subscriber gets matches one raised on arrival.
                if ((_SetupCharge != null) && (_Tariff != null))
                    value(this, new VoipCallChargeInfoEventArgs(this, vccb.account.CurrencySymbol, _SetupCharge.Value * _CurrencyConversionRate, _Tariff.Value * _CurrencyConversionRate));
            }
            remove
            {
                _CCChargeInfo -= value;
            }
        }

        /// <summary>
        /// Every transition goes through this setter, which traces it, updates CurrentState and
        /// raises StateChanged.
        /// </summary>
        private State state
        {
            get { return _State; }
            set
            {
                using (CLogTrace.FunctionEntry())
                {
                    CLogTrace.TraceFunctionParameter("Old state", _State);
                    CLogTrace.TraceFunctionParameter("New state", value);
                    // Assigning the current state throws. That is why handlers that must not
                    // change state, such as ringing while already ringing, are empty rather than
                    // assigning their own state.
                    if (_State != value)
                    {
                        // The old value is converted before _State is replaced, so the event gets
                        // the real previous state.
                        StateEnum OldState = Convert(_State);
                        _State = value;
                        this.CurrentState = Convert(value);

                        if (this.StateChanged != null)
                            this.StateChanged(this, new VoipCallStateChangedEventArgs(this, OldState, this.CurrentState));

                        // The call is stored once, when StateEnded is entered, after StateChanged
                        // has been raised; by then the end cause and any totals are already set.
                        if (value == StateEnded.Instance)
                        {
                            vccb._iStorage.Store(this);
                        }
                    }
                    else
                    {
                        throw new Exception("Huh, a statechange without a change...");
                    }
                }
            }
        }

        /// <summary>
        /// Microphone buffers from the audio extension go to the current state; Null drops them,
        /// Dialing, Ringing and Connected send them, and other states throw.
        /// </summary>
        void ICapture.Data(byte[] data, int offset, int count)
        {
            state.OnMicrophoneData(this, data, offset, count);
        }

        /// <summary>
        /// Ends the call as a local end, so a call-end message is sent if it was active. NoAccess
        /// gives NoAccessToCaptureDevice; UnAvailable is ignored and the call goes on; any other
        /// reason gives Unknown.
        /// </summary>
        void ICapture.Stopped(EStopReason stopReason, string description)
        {
            using (CLogTrace.FunctionEntry())
            {
                switch (stopReason)
                {
                    case EStopReason.NoAccess:
                        state.OnEnd(this, Voip.EndLocationEnum.Local, Voip.EndCauseEnum.NoAccessToCaptureDevice);
                        break;
                    case EStopReason.UnAvailable:
                        break;
                    default:
                        state.OnEnd(this, Voip.EndLocationEnum.Local, Voip.EndCauseEnum.Unknown);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles one signalling event, which may carry three message parts, in a fixed order: the
        /// extra signalling part (reference filter, summary, charges), then simple call control
        /// (end, ringing, connected), then the bearer part (codec choice, media address). A return
        /// at the filter or after a failed codec choice skips everything after it.
        /// </summary>
        void connection_Message(object sender, MessageEventArgs e)
        {
            using (CLogTrace.FunctionEntry())
            {
                if (e.AdditionalCynotorVoipSignalingMessage != null)
                {
                    // A reference counts as foreign only if it is present, not owned by this side
                    // and different from CallReference. A message without a reference, or one
                    // marked as owned, passes the filter.
                    if (e.AdditionalCynotorVoipSignalingMessage.ieReference.Present && (e.AdditionalCynotorVoipSignalingMessage.ieReference.m_bReferenceOwner == false) && (e.AdditionalCynotorVoipSignalingMessage.ieReference.m_uiReference != CallReference))
                    {
                        cynotor.ng.logtrace.Trace("Received reference {0} is not for this call with reference {1}, message will be ignored", e.AdditionalCynotorVoipSignalingMessage.ieReference.m_uiReference.Value, CallReference);
                        return;
                    }

                    // A signalling part without a message type is skipped, and the other parts are
                    // still handled; an unknown type throws.
                    if (e.AdditionalCynotorVoipSignalingMessage.ieMessageType.Present)
                    {
                        switch (e.AdditionalCynotorVoipSignalingMessage.ieMessageType.m_eMessageType.Value)
                        {
                            case Messages.AdditionalCynotorVoipSignalingMessage.MessageType.EMessageType.CallSummary:
                                state.OnCallSummary(this, e.AdditionalCynotorVoipSignalingMessage.ieTotalChargeForCall.m_uiCallDuration, e.AdditionalCynotorVoipSignalingMessage.ieTotalChargeForCall.m_i64Charge);
                                break;
                            case Messages.AdditionalCynotorVoipSignalingMessage.MessageType.EMessageType.ChargeInfo:
                                // Wire amounts are in millionths, for example 2500000 gives 2.5.
                                // The Value reads assume both values are present.
                                _SetupCharge = (decimal)e.AdditionalCynotorVoipSignalingMessage.ieChargeInfo.m_i64SetupCharge.Value / 1000000;
                                _Tariff = (decimal)e.AdditionalCynotorVoipSignalingMessage.ieChargeInfo.m_i64Tariff.Value / 1000000;

                                // Without currency details, the conversion rate keeps its earlier
                                // value, which starts at 1, so amounts are then passed on
                                // unscaled.
                                if (e.AdditionalCynotorVoipSignalingMessage.ieCurrencyDetails.Present)
                                {
                                    _CurrencySymbol = e.AdditionalCynotorVoipSignalingMessage.ieCurrencyDetails.m_sCurrency.Value;
                                    // Conversion rate in hundred-thousandths: 110000 gives 1.1, so
                                    // a setup charge of 2.5 is reported as 2.75.
                                    _CurrencyConversionRate = (decimal)e.AdditionalCynotorVoipSignalingMessage.ieCurrencyDetails.m_i64CurrencyConversion.Value / 100000;

                                    // Only these three currency codes are turned into symbols; any
                                    // other text stays as it is.
                                    _CurrencySymbol = _CurrencySymbol.Replace("EUR", "€");
                                    _CurrencySymbol = _CurrencySymbol.Replace("USD", "$");
                                    _CurrencySymbol = _CurrencySymbol.Replace("GBP", "£");
                                }

                                // Both ChargeInfo and the event take their symbol from the
                                // account, not from the converted _CurrencySymbol.
                                ChargeInfo = new CChargeInfo();
                                ChargeInfo.CurrencySymbol = vccb.account.CurrencySymbol;
                                ChargeInfo.SetupCharge = _SetupCharge.Value * _CurrencyConversionRate;
                                ChargeInfo.Tariff = _Tariff.Value * _CurrencyConversionRate;

                                // Raised for every ChargeInfo message in any state; the
                                // subscribers' handlers run on the thread that raised the
                                // connection event.
                                if((_CCChargeInfo!=null))
                                    _CCChargeInfo(this, new VoipCallChargeInfoEventArgs(this, vccb.account.CurrencySymbol, _SetupCharge.Value * _CurrencyConversionRate, _Tariff.Value * _CurrencyConversionRate));
                                break;
                            default:
                                // Throws for any signalling message type other than summary and
                                // charge info, so the simple-call-control and bearer parts of the
                                // same event are not handled.
                                throw new Exception("Unexpected message received");
                        }
                    }
                }

                // Unlike the signalling part, a call-control part without a message type throws.
                if (e.SimpleCallControlMessage != null)
                {
                    if (e.SimpleCallControlMessage.ieMessageType.Present)
                    {
                        switch (e.SimpleCallControlMessage.ieMessageType.m_eMessageType.Value)
                        {
                            case Messages.SimpleCallControlMessage.MessageType.EMessageType.CallEnd:
                                // A generic Unknown cause is refined from the extra signalling
                                // part when it has an end cause, for example a wrong number there
                                // gives InvalidNumber; without one, the remote end is Unknown.
                                if (e.SimpleCallControlMessage.ieEndCause.m_eEndCause.Value == Messages.SimpleCallControlMessage.EndCause.EEndCause.Unknown)
                                {
                                    if ((e.AdditionalCynotorVoipSignalingMessage != null) && e.AdditionalCynotorVoipSignalingMessage.ieEndCause.Present)
                                       state.OnEnd(this, EndLocationEnum.Remote, Convert(e.AdditionalCynotorVoipSignalingMessage.ieEndCause.m_eValue));
                                    else
                                        state.OnEnd(this, EndLocationEnum.Remote, EndCauseEnum.Unknown);
                                }
                                else
                                {
                                    // A specific cause is mapped directly: Busy to Busy,
                                    // NormalClearing to NormalRemote, and so on.
                                    state.OnEnd(this, EndLocationEnum.Remote, Convert(e.SimpleCallControlMessage.ieEndCause.m_eEndCause.Value));
                                }
                                break;
                            case Messages.SimpleCallControlMessage.MessageType.EMessageType.CallRinging:
                                state.OnRemoteRinging(this);
                                break;
                            case Messages.SimpleCallControlMessage.MessageType.EMessageType.CallConnected:
                                state.OnRemoteConnected(this);
                                break;
                            default:
                                throw new Exception(string.Format("Unknown messagetype {0} received in simplecallcontrolmessage", e.SimpleCallControlMessage.ieMessageType.m_eMessageType.Value));
                        }
                    }
                    else
                    {
                        throw new Exception("No messagetype received in simplecallcontrolmessage");
                    }
                }

                // Codec choice is skipped once a codec has been chosen, but a media address is
                // still handled on every bearer part.
                if (e.AdditionalCallControlVoipBearerMessage != null)
                {
                    if (!AudioParameters.IsValid)
                    {
                        // An empty payload list neither chooses a codec nor ends the call;
                        // handling goes on to the media address.
                        if (e.AdditionalCallControlVoipBearerMessage.iePayLoadInfo.Count > 0)
                        {
                            Boolean AudioSupported = false;

                            for (int i = 0; i < e.AdditionalCallControlVoipBearerMessage.iePayLoadInfo.Count; i++)
                            {
                                try
                                {
                                    // Offers are tried in the remote order, and the first one
                                    // whose codec and frame size both match a supported codec
                                    // wins. First throws InvalidOperationException when nothing
                                    // matches, and the catch moves on to the next offer. This
                                    // needs _SupportedCodecs, which SendCallStartMessage fills.
                                    var choosenCodec = this._SupportedCodecs.Where(c => c.Codec == e.AdditionalCallControlVoipBearerMessage.iePayLoadInfo[i].m_eCodec.Value && c.FrameSize == e.AdditionalCallControlVoipBearerMessage.iePayLoadInfo[i].m_uiFrameSize.Value).First();
                                    AudioSupported = true;
                                    // The state handler stores the codec and starts audio; in
                                    // Null, Dialing and Ringing this sets IsValid.
                                    state.OnMediaCodecInfo(this, (ECodec)e.AdditionalCallControlVoipBearerMessage.iePayLoadInfo[i].m_eCodec.Value, (byte)e.AdditionalCallControlVoipBearerMessage.iePayLoadInfo[i].m_btPayloadType, (uint)e.AdditionalCallControlVoipBearerMessage.iePayLoadInfo[i].m_uiFrameSize);
                                    break;
                                }
                                catch (InvalidOperationException)
                                {
                                }
                            }
                            // When nothing offered is supported, the call is ended as a lost
                            // connection, and the media address in the same message is ignored.
                            if (!AudioSupported)
                            {
                                state.OnDisconnected(this);
                                return;
                            }
                        }
                    }

                    // The address is sent to the state as text and a port number; Dialing opens
                    // the link at once, Ringing only if a codec is set, Null ignores it.
                    if (e.AdditionalCallControlVoipBearerMessage.ieMediaAddress.Present)
                    {
                        state.OnMediaStreamInfo(this, e.AdditionalCallControlVoipBearerMessage.ieMediaAddress.m_cIPAddress.ToString(), (int)e.AdditionalCallControlVoipBearerMessage.ieMediaAddress.m_uiPort.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Loss of the shared signalling connection ends the call through the current state.
        /// </summary>
        void connection_Disconnected(object sender, EventArgs e)
        {
            using (CLogTrace.FunctionEntry())
            {
                state.OnDisconnected(this);
            }
        }

        /// <summary>
        /// Maps call-control end causes; any cause not listed, including Unknown, gives
        /// EndCauseEnum.Unknown.
        /// </summary>
        private static EndCauseEnum Convert(Messages.SimpleCallControlMessage.EndCause.EEndCause endcause)
        {
            switch (endcause)
            {
                case Messages.SimpleCallControlMessage.EndCause.EEndCause.Busy:
                    return Voip.EndCauseEnum.Busy;
                case Messages.SimpleCallControlMessage.EndCause.EEndCause.NoAnswer:
                    return Voip.EndCauseEnum.NoAnswer;
                case Messages.SimpleCallControlMessage.EndCause.EEndCause.NormalClearing:
                    return Voip.EndCauseEnum.NormalRemote;
                case Messages.SimpleCallControlMessage.EndCause.EEndCause.TooLowBalance:
                    return Voip.EndCauseEnum.BalanceTooLow;
                default:
                    return Voip.EndCauseEnum.Unknown;
            }
        }

        /// <summary>
        /// Maps the extra signalling end cause used when call control only says Unknown; unlisted
        /// values give Unknown.
        /// </summary>
        private static EndCauseEnum Convert(Messages.AdditionalCynotorVoipSignalingMessage.EndCause.EEndCause endcause)
        {
            switch (endcause)
            {
                case Messages.AdditionalCynotorVoipSignalingMessage.EndCause.EEndCause.TooLowBalance:
                    return Voip.EndCauseEnum.BalanceTooLow;
                case Messages.AdditionalCynotorVoipSignalingMessage.EndCause.EEndCause.WrongNumber:
                    return Voip.EndCauseEnum.InvalidNumber;
                default:
                    return Voip.EndCauseEnum.Unknown;
            }
        }

        /// <summary>
        /// Compares by reference against the singleton instances; any other State object throws.
        /// </summary>
        private static StateEnum Convert(State state)
        {
            if (state == StateNull.Instance)
            {
                return Voip.StateEnum.Null;
            }
            else if (state == StateDialing.Instance)
            {
                return Voip.StateEnum.Dialing;
            }
            else if (state == StateRemoteRinging.Instance)
            {
                return Voip.StateEnum.Ringing;
            }
            else if (state == StateConnected.Instance)
            {
                return Voip.StateEnum.Connected;
            }
            else if (state == StateWaitForCallSummary.Instance)
            {
                return Voip.StateEnum.Ended;
            }
            else if (state == StateEnded.Instance)
            {
                return Voip.StateEnum.Ended;
            }
            throw new Exception(string.Format("No conversion from state {0} to StateEnum", state));
        }

        /// <summary>
        /// Subscribes to the shared connection, which serves all calls; the reference check in
        /// connection_Message separates this call's messages from others.
        /// </summary>
        private void AddConnectionEventHandlers()
        {
            using (CLogTrace.FunctionEntry())
            {
                vccb.connection.MessageEvent += connection_Message;
                vccb.connection.DisconnectedEvent += connection_Disconnected;
            }
        }

        /// <summary>
        /// Run on every path into StateEnded. A local end from Connected leaves the handlers
        /// attached until the summary or a disconnect arrives.
        /// </summary>
        private void RemoveConnectionEventHandlers()
        {
            using (CLogTrace.FunctionEntry())
            {
                vccb.connection.MessageEvent -= connection_Message;
                vccb.connection.DisconnectedEvent -= connection_Disconnected;
            }
        }

        /// <summary>
        /// Builds and sends the start request from the shared message instances. The call-control
        /// part is cleared first and gets type, caller number and called number. The bearer part
        /// gets the codec offers. The signalling part gets an optional service processor and this
        /// call's reference.
        /// </summary>
        private void SendCallStartMessage()
        {
            using (CLogTrace.FunctionEntry())
            {
                // The message objects are shared singletons, so the fields of an earlier message
                // would leak into this one without the clear.
                Messages.SimpleCallControlMessage.Instance.Clear();

                Messages.SimpleCallControlMessage.Instance.ieMessageType.Present = true;
                Messages.SimpleCallControlMessage.Instance.ieMessageType.m_eMessageType.Value = Messages.SimpleCallControlMessage.MessageType.EMessageType.CallStart;

                Messages.SimpleCallControlMessage.Instance.ieANumber.Present = true;
                Messages.SimpleCallControlMessage.Instance.ieANumber.m_sNumber = vccb.account.CallerId;
                // When the account has no caller id, the presentation-not-allowed element is sent.
                Messages.SimpleCallControlMessage.Instance.ieANumberPresentationNotAllowed.Present = String.IsNullOrEmpty(vccb.account.CallerId);

                Messages.SimpleCallControlMessage.Instance.ieBNumber.Present = true;
                Messages.SimpleCallControlMessage.Instance.ieBNumber.m_sNumber = this.Number;

                // Offers are rebuilt from scratch each time, so a retried start does not repeat
                // codecs.
                Messages.AdditionalCallControlVoipBearerMessage.Instance.iePayLoadInfo.Clear();
                
                // Kept on the call because connection_Message matches the remote offers against
                // this same list.
                _SupportedCodecs = vccb.extensions.audio.GetSupportedCodecs();
                foreach (var c in _SupportedCodecs)
                {
                    Messages.AdditionalCallControlVoipBearerMessage.PayLoadInfo pli = new Messages.AdditionalCallControlVoipBearerMessage.PayLoadInfo();
                    pli.Present = true;
                    pli.m_eCodec.Value = c.Codec;
                    // The RTP payload type comes from the codec library, not from the audio
                    // extension's list.
                    pli.m_btPayloadType = Cynotor.Ng.Codecs.Codecs.GetRtpPayloadType(pli.m_eCodec.Value);
                    pli.m_uiFrameSize = c.FrameSize;
                    Messages.AdditionalCallControlVoipBearerMessage.Instance.iePayLoadInfo.Add(pli);
                }

                if (!String.IsNullOrWhiteSpace(Connection.ServiceProcessor))
                {
                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieServiceProcessor.Present = true;
                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieServiceProcessor.m_sServiceProcessor = Connection.ServiceProcessor;
                }

                // Owner true marks the reference as this side's; the filter in connection_Message
                // acts only on references the other side marked as not owned.
                Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieReference.Present = true;
                Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieReference.m_bReferenceOwner = true;
                Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieReference.m_uiReference = CallReference;
                
                
                // The three parts go out in one send: signalling, call control, then bearer.
                vccb.connection.Send(Messages.AdditionalCynotorVoipSignalingMessage.Instance, Messages.SimpleCallControlMessage.Instance, Messages.AdditionalCallControlVoipBearerMessage.Instance);
            }
        }

        /// <summary>
        /// Always sends NormalClearing, whatever EndCause the local end was given; the cause is
        /// kept only on this object.
        /// </summary>
        private void SendCallEndMessage()
        {
            using (CLogTrace.FunctionEntry())
            {
                Messages.SimpleCallControlMessage.Instance.Clear();

                Messages.SimpleCallControlMessage.Instance.ieMessageType.Present = true;
                Messages.SimpleCallControlMessage.Instance.ieMessageType.m_eMessageType.Value = Messages.SimpleCallControlMessage.MessageType.EMessageType.CallEnd;

                Messages.SimpleCallControlMessage.Instance.ieEndCause.Present = true;
                Messages.SimpleCallControlMessage.Instance.ieEndCause.m_eEndCause.Value = Messages.SimpleCallControlMessage.EndCause.EEndCause.NormalClearing;

                Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieReference.Present = true;
                Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieReference.m_bReferenceOwner = true;
                Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieReference.m_uiReference = CallReference;

                vccb.connection.Send(Messages.AdditionalCynotorVoipSignalingMessage.Instance, Messages.SimpleCallControlMessage.Instance);
            }
        }

        /// <summary>
        /// The state check here is a second guard; in the code shown, only StateConnected calls
        /// this.
        /// </summary>
        private void SendDtmfMessage(string Dtmf, Boolean PlayOnASide)
        {
            using (CLogTrace.FunctionEntry())
            {
                if ((state != StateNull.Instance) && (state != StateEnded.Instance))
                {
                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.Clear();
                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieMessageType.Present = true;
                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieMessageType.m_eMessageType = Messages.AdditionalCynotorVoipSignalingMessage.MessageType.EMessageType.Dtmf;

                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieDtmf.Present = true;
                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieDtmf.m_sDtmf = Dtmf;

                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieReference.Present = true;
                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieReference.m_bReferenceOwner = true;
                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieReference.m_uiReference = CallReference;

                    // When the tone should not play on the caller's side, the B-side-only element
                    // is sent.
                    Messages.AdditionalCynotorVoipSignalingMessage.Instance.ieDtmfGenerationBSideOnly.Present = !PlayOnASide;
                    vccb.connection.Send(Messages.AdditionalCynotorVoipSignalingMessage.Instance);
                }
            }
        }

        /// <summary>
        /// Opens the media link to the address taken from the bearer message.
        /// </summary>
        private void StartMediaLink(string host, int port)
        {
            using (CLogTrace.FunctionEntry())
            {
                _MediaConnection.StartMediaLink(host, port);
            }
        }

        /// <summary>
        /// Sends one microphone buffer over the media link; this is on the per-buffer path and has
        /// no trace wrapper.
        /// </summary>
        private void SendMediaData(byte[] data, int offset, int count)
        {
            _MediaConnection.SendMediaData(data, offset, count);
        }

        /// <summary>
        /// The media connection gets the codec before the audio extension starts with the same
        /// values, so both sides of the audio path use the same codec.
        /// </summary>
        private void SetCodec()
        {
            using (CLogTrace.FunctionEntry())
            {
                _MediaConnection.Codec = AudioParameters.Codec;
                vccb.extensions.audio.StartAudio(
                    AudioParameters.Codec,
                    AudioParameters.PayloadType,
                    AudioParameters.FrameSize,
                    AudioParameters.SampleRate);
            }
        }

        /// <summary>
        /// The flag is set only on success, so CancelEverythingThatHasBeenStarted stops only the
        /// devices that actually started.
        /// </summary>
        private Boolean StartSpeaker()
        {
            using (CLogTrace.FunctionEntry())
            {
                if (vccb.extensions.audio.StartRender(RenderDeviceId))
                {
                    _SpeakerStarted = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Registers this object as the capture sink, which is how buffers reach ICapture.Data.
        /// </summary>
        private Boolean StartMicrophone()
        {
            using (CLogTrace.FunctionEntry())
            {
                if (vccb.extensions.audio.StartCapture(this, CaptureDeviceId))
                {
                    _MicrophoneStarted = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stops the speaker and clears the flag without checking it, unlike the cancel path; used
        /// when a device is changed.
        /// </summary>
        private void StopSpeaker()
        {
            using (CLogTrace.FunctionEntry())
            {
                vccb.extensions.audio.StopRender();
                _SpeakerStarted = false;
            }
        }

        /// <summary>
        /// Stops the microphone and clears the flag without checking it, as above.
        /// </summary>
        private void StopMicrophone()
        {
            using (CLogTrace.FunctionEntry())
            {
                vccb.extensions.audio.StopCapture();
                _MicrophoneStarted = false;
            }
        }

        /// <summary>
        /// Used on every end path and on a failed start. Each device is stopped only if its flag is
        /// set, so calling this twice is harmless for the devices. The media link is always
        /// cancelled, because _MediaConnection is created in the constructor and never replaced.
        /// </summary>
        private void CancelEverythingThatHasBeenStarted()
        {
            using (CLogTrace.FunctionEntry())
            {
                if (_SpeakerStarted)
                {
                    vccb.extensions.audio.StopRender();
                    _SpeakerStarted = false;
                }
                else
                {
                    cynotor.ng.logtrace.Trace("Speaker was not started");
                }
                
                if (_MicrophoneStarted)
                {
                    vccb.extensions.audio.StopCapture();
                    _MicrophoneStarted = false;
                }
                else
                {
                    cynotor.ng.logtrace.Trace("Microphone was not started");
                }

                if(_MediaConnection != null)
                {
                    _MediaConnection.CancelMediaLink();
                }
                else
                {
                    cynotor.ng.logtrace.Trace("The medialink was not started");
                }
            }
        }

        private void SendDummyData()
        {
            using (CLogTrace.FunctionEntry())
            {
                string str = "test";
                byte[] data = new byte[20];
                for (int i = 0; i < str.Length; i++)
                {
                    data[i] = (byte)str[i];
                }
                SendMediaData(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Written from charge messages; the events and ChargeInfo use the account's symbol
        /// instead.
        /// </summary>
        string _CurrencySymbol = "€";
        /// <summary>
        /// Starts at 1, so charges without currency details are passed on unscaled.
        /// </summary>
        decimal _CurrencyConversionRate = 1;

        /// <summary>
        /// Every call starts in StateNull; only the state setter replaces this.
        /// </summary>
        private State _State = StateNull.Instance;
        /// <summary>
        /// Null until StateNull.OnStart runs; the CallStart property depends on this.
        /// </summary>
        private DateTime? _CallStart = null;
        DateTime? _ConnectStart=null;
        private byte[] _MediaBuffer = new byte[160];
        /// <summary>
        /// Zero until Start takes one from the generator; it is sent in every outgoing message and
        /// checked against incoming ones.
        /// </summary>
        UInt32 CallReference;

        private object _ClientReference;
        private MediaConnection _MediaConnection;
        UInt32 _TotalDuration = 0;
        Int64 _TotalCharge = 0;

        /// <summary>
        /// Both stay null until the first ChargeInfo message; CCChargeInfo replays to new
        /// subscribers only when both are set.
        /// </summary>
        decimal? _SetupCharge=null;
        decimal? _Tariff=null;

        /// <summary>
        /// Tracks which devices StartSpeaker and StartMicrophone actually opened.
        /// </summary>
        Boolean _SpeakerStarted = false;
        Boolean _MicrophoneStarted = false;

        /// <summary>
        /// Null until SendCallStartMessage fills it; codec choice in connection_Message depends on
        /// this.
        /// </summary>
        IEnumerable<VoipCommonCodeBase.Extendable.TCodec> _SupportedCodecs;
    }
}
