/*
 * Keeps at most one outgoing call, either a VoIP call or a callback call, and shows a message box
 * when a call cannot be started. Each start method refuses while either slot is filled. It stores
 * the new call object before starting it so the end cause can be read on failure, and clears the
 * slot again if Start returns false. On success it subscribes to StateChanged, and the handler
 * empties the slot once the call reports Ended, which frees it for the next start.
 * EndAllActiveCalls ends and clears the VoIP slot directly.
 */
using System;
using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using Cynotor.Vccb.Session.Call;

namespace WinRTBase.Code
{
    public class ActiveCalls
    {
        /// <summary>
        /// The only instance, since the constructor is private, so the call slots below are shared
        /// by the whole app.
        /// </summary>
        public static readonly ActiveCalls Instance = new ActiveCalls();

        /// <summary>
        /// The start methods set at most one of these two fields, because each refuses to start
        /// while either is non-null; the public properties at the end can still assign them
        /// directly.
        /// </summary>
        Voip _VoipCall;
        Callback _CallBack;

        private ActiveCalls()
        {
        }

        public Voip StartVoipCall(Contact contact, string number)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Reset to -1 on every attempt, before the busy check, so it is reset even when
                // the request is refused.
                ExtensionInterfaceImplementor.Instance.CurrentQuality = -1;
                if (_VoipCall != null || _CallBack != null)
                {
                    Misc.MessageBoxRT("Call already in progress", "Please end the current call before starting a new call.");
                    return null;
                }
                // Stored before Start so the failure branch can read the end cause through
                // ActiveVoipCall, then cleared again so a failed start leaves the slot free.
                _VoipCall = new Voip();
                if (!_VoipCall.Start(number, contact, Settings.RenderDeviceId, Settings.CaptureDeviceId))
                {
                    switch (_VoipCall.EndCause)
                    {
                        case Voip.EndCauseEnum.FeatureNotSupported:
                            Misc.MessageBoxRT("The call could not be started", "This feature is not supported by your provider.");
                            break;
                        case Voip.EndCauseEnum.NoCaptureDeviceAvailable:
                        case Voip.EndCauseEnum.NoRenderDeviceAvailable:
                            Misc.MessageBoxRT("The call could not be started", "Make sure that your system has a suitable speaker and microphone built-in, or that you have plugged in a suitable headset.");
                            break;
                        case Voip.EndCauseEnum.Unknown:
                            Misc.MessageBoxRT("The call could not be started", "An unknown error occurred. Please restart the application. If the problems persist please contact the helpdesk.");
                            break;
                        default:
                            // Shows the numeric value of the end cause; for example, a member
                            // whose underlying value is 7 is shown as (7).
                            Misc.MessageBoxRT("The call could not be started", string.Format("An unknown error ({0}) occurred. Please restart the application. If the problems persist please contact the helpdesk.",
                                                                                               Convert.ToInt32(Instance.ActiveVoipCall.EndCause)));
                            break;
                    }
                    _VoipCall = null;
                    return null;
                }
                // Subscribed only after a successful start; this handler is what clears the slot
                // when the call ends, so without it no further call could be started.
                _VoipCall.StateChanged += _VoipCall_StateChanged;
                return _VoipCall;
            }
        }

        void _VoipCall_StateChanged(object sender, EventArgs e)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Voip call = sender as Voip;
                // Any other state change is ignored; on Ended the subscription is removed and the
                // slot emptied, so the next StartVoipCall is accepted.
                if (call.CurrentState == Voip.StateEnum.Ended)
                {
                    _VoipCall.StateChanged -= _VoipCall_StateChanged;
                    _VoipCall = null;
                }
            }
        }

        public Callback StartCallBackCall(string ANr, string BNr, object ClientReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (_VoipCall != null || _CallBack != null)
                {
                    Misc.MessageBoxRT("Call already in progress", "Please end the current call before starting a new call.");
                    return null;
                }
                _CallBack = new Callback(vccb.connection, vccb.account);
                if (!_CallBack.Start(ANr, BNr, ClientReference))
                {
                    // ActiveCallBackCall returns _CallBack, which still holds the failed call at
                    // this point.
                    switch (ActiveCallBackCall.EndCause)
                    {
                        case Callback.EndCauseEnum.ServiceNotAllowedForThisLabel:
                            Misc.MessageBoxRT("Not supported", "This feature is not supported by your provider.");
                            break;
                        default:
                            Misc.MessageBoxRT("Error", "The call could not be started");
                            break;
                    }
                    _CallBack = null;
                    return null;
                }
                _CallBack.StateChanged += _CallBack_StateChanged;
                return _CallBack;
            }
        }

        void _CallBack_StateChanged(object sender, EventArgs e)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Callback call = sender as Callback;
                if (call.CurrentState == Callback.StateEnum.Ended)
                {
                    _CallBack.StateChanged -= _CallBack_StateChanged;
                    _CallBack = null;
                }
            }
        }

        public void EndAllActiveCalls()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (_VoipCall != null)
                {
                    // Detaching before End means any state change raised while ending does not
                    // reach the handler, and the slot is cleared here instead; only the VoIP slot
                    // is handled.
                    _VoipCall.StateChanged -= _VoipCall_StateChanged;
                    _VoipCall.End(Voip.EndCauseEnum.NormalLocal);
                    _VoipCall = null;
                }
            }
        }

        public Voip ActiveVoipCall { get { return _VoipCall; } set { _VoipCall = value; } }

        public Callback ActiveCallBackCall { get { return _CallBack; } set { _CallBack = value; } }
    }
}
