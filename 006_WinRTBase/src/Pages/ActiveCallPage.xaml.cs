/*
 * Shows one VoIP call on a page. The page either takes over a call passed in at navigation or
 * starts a new one from a contact and destination. It then mirrors the call's state, charges and
 * media quality onto the shared ActiveCallControl. Handlers for call events and timer ticks push
 * control updates through UIDispatcher.ExecuteAsync, while the page's own UI handlers take the
 * cynotor.ng.synchronization lock. LoadState records the navigation argument, pageRoot_Loaded
 * picks or starts the call and attaches handlers, a timer started on Connected refreshes the
 * elapsed time, and the Ended state detaches the handlers and stops the timer. Leaving the page
 * stops listening without ending the call, and SaveState hands an unfinished call to the popup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Cynotor.Vccb;
using Cynotor.Ng.LogTrace;
using Windows.UI.Core;
using Windows.UI.Popups;
using WinRTBase.Code;
using Cynotor.Ng.TimersV2;
using Windows.UI.ViewManagement;
using Windows.System.UserProfile;
using Windows.UI.Input;
using Windows.Graphics.Display;

namespace WinRTBase.Pages
{
    public sealed partial class ActiveCallPage : WinRTBase.Common.LayoutAwarePageNoGoBack, ITimers
    {
        /// <summary>
        /// Only builds the XAML tree; choosing or starting a call waits until LoadState and
        /// pageRoot_Loaded have run.
        /// </summary>
        public ActiveCallPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Navigation argument with two modes: when Call is set, the page attaches to that existing
        /// call; when Call is null, pageRoot_Loaded starts a new call from Contact and Destination.
        /// </summary>
        public class NavigationParameter
        {
            public Contact Contact { get; set; }
            public string Destination { get; set; }
            public Cynotor.Vccb.Session.Call.Voip Call { get; set; }
        }

        /// <summary>
        /// Set by LoadState when the page was opened with a NavigationParameter, otherwise null;
        /// pageRoot_Loaded uses this null to tell which kind of argument arrived.
        /// </summary>
        private NavigationParameter _NavigationParameter;
        /// <summary>
        /// The call this page displays and controls; null when no call was passed and starting one
        /// failed. Every handler checks it before use, except the switch in pageRoot_Loaded.
        /// </summary>
        private Cynotor.Vccb.Session.Call.Voip _theActiveCall;
        /// <summary>
        /// Handle returned by timersv2.Start and needed to cancel the timer; null means no timer is
        /// running, which lets StopCallTimer be called any number of times.
        /// </summary>
        private object _CallTimerSystemReference;

        protected override void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0, null))
                {
                    // Exactly one of these two as-casts can succeed, so after LoadState either the
                    // parameter object or the call itself is recorded and the other field is null.
                    _NavigationParameter = navigationParameter as NavigationParameter;

                    _theActiveCall = navigationParameter as Cynotor.Vccb.Session.Call.Voip;

                    // The page takes over showing the call, so the popup that SaveState may have
                    // opened when the user last left is closed here.
                    Controls.ActiveCallPopupControl.Instance.Close();

                    // Seeds the quality indicator now, because media_QualityChanged only reports
                    // later changes.
                    Controls.ActiveCallControl.TheActiveCallControl.Quality = ExtensionInterfaceImplementor.Instance.CurrentQuality;
                }
            }
        }

        /// <summary>
        /// When the user leaves the page while the call is still up, the popup keeps the call
        /// visible. A call that is already Ended, or no call at all, shows nothing.
        /// </summary>
        protected override void SaveState(Dictionary<String, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0, null))
                {
                    if (_theActiveCall != null)
                    {
                        if (_theActiveCall.CurrentState != Cynotor.Vccb.Session.Call.Voip.StateEnum.Ended)
                        {
                            Controls.ActiveCallPopupControl.Instance.Show(_theActiveCall);
                        }
                    }
                }
            }
        }

        #region Methods...

        private void pageRoot_Loaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0, null))
                {
                    // Clears any error look left on the shared control by a previous call before
                    // the new state is shown.
                    Controls.ActiveCallControl.TheActiveCallControl.Error = false;

                    // This branch covers a call handed over directly, where _NavigationParameter
                    // is null and LoadState has already set _theActiveCall, and a
                    // NavigationParameter that carries a Call. Only a parameter without a Call
                    // reaches the else branch, which dials.
                    if (_NavigationParameter == null || _NavigationParameter.Call != null)
                    {
                        // Keeps the call set by LoadState when a bare call was passed; otherwise
                        // takes the one inside the parameter.
                        _theActiveCall = (_NavigationParameter == null) ? _theActiveCall : _NavigationParameter.Call;

                        AttachEventHandlers(_theActiveCall);

                        switch (_theActiveCall.CurrentState)
                        {
                            case Cynotor.Vccb.Session.Call.Voip.StateEnum.Null:
                                // Do nothing 
                                break;
                            case Cynotor.Vccb.Session.Call.Voip.StateEnum.Connected:
                                // The call was already up when the page opened, so the duration
                                // display must start here: the Connected event that also starts
                                // the timer has already fired.
                                StartCallTimer();
                                break;
                            case Cynotor.Vccb.Session.Call.Voip.StateEnum.Ended:
                                {
                                    // A call that ended before the page loaded gets the ended
                                    // treatment at once, and its handlers are removed again right
                                    // after being added.
                                    PlayDisconnect();
                                    DetachEventHandlers(_theActiveCall);

                                    Controls.ActiveCallControl.TheActiveCallControl.Error = true;
                                    Controls.ActiveCallControl.TheActiveCallControl.Status = Code.Misc.CallStateToReadableString(_theActiveCall);
                                }
                                break;
                            case Cynotor.Vccb.Session.Call.Voip.StateEnum.Dialing:
                            case Cynotor.Vccb.Session.Call.Voip.StateEnum.Ringing:
                            default:
                                Controls.ActiveCallControl.TheActiveCallControl.Status = Code.Misc.CallStateToReadableString(_theActiveCall);
                                break;
                        }
                    }
                    else
                    {
                        // Starts a new call. A null result means the call could not be started,
                        // and the error status below is shown.
                        _theActiveCall = ActiveCalls.Instance.StartVoipCall(_NavigationParameter.Contact, _NavigationParameter.Destination);

                        if (_theActiveCall != null)
                        {
                            // The caption uses the contact stored as the call's ClientReference;
                            // with no reference it reads "Calling " followed by nothing.
                            tbCaption.Text = string.Format("Calling {0}", (_theActiveCall.ClientReference == null ? "" : ((Contact)_theActiveCall.ClientReference).Name));

                            Controls.ActiveCallControl.TheActiveCallControl.OtherPartyName = _theActiveCall.Number;
                            Controls.ActiveCallControl.TheActiveCallControl.Status = "Setting up call";

                            AttachEventHandlers(_theActiveCall);
                        }
                        else
                        {
                            Controls.ActiveCallControl.TheActiveCallControl.Error = true;
                            Controls.ActiveCallControl.TheActiveCallControl.Status = "Unable to start call";
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Stops only the duration timer; the call and its event handlers are left as they are.
        /// </summary>
        private void EndCall()
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                StopCallTimer();
            }
        }

        private void PlayDisconnect()
        {
            // Plays the disconnect sound; call_StateChanged runs it inside a dispatcher callback.
            DisconnectSound.Play();
        }

        /// <summary>
        /// Subscribes to the call's state and charge events and to the global quality event. Each
        /// call adds one more subscription, so every Attach needs exactly one matching Detach or
        /// the handlers would run once per subscription.
        /// </summary>
        private void AttachEventHandlers(Cynotor.Vccb.Session.Call.Voip call)
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                if (call != null)
                {
                    call.StateChanged += new EventHandler<Cynotor.Vccb.Session.Call.VoipCallStateChangedEventArgs>(call_StateChanged);
                    call.CCChargeInfo += new EventHandler<Cynotor.Vccb.Session.Call.VoipCallChargeInfoEventArgs>(call_CCChargeInfo);
                }

                // The quality subscription is added even when call is null, so a page without a
                // call still follows quality changes.
                ExtensionInterfaceImplementor.Instance.QualityChanged += new ExtensionInterfaceImplementor.QualityEventHandler(media_QualityChanged);
            }
        }
        private void DetachEventHandlers(Cynotor.Vccb.Session.Call.Voip call)
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                if (call != null)
                {
                    // Removing a newly built delegate works because delegates compare equal when
                    // target and method match, so this undoes the subscription made in
                    // AttachEventHandlers.
                    call.StateChanged -= new EventHandler<Cynotor.Vccb.Session.Call.VoipCallStateChangedEventArgs>(call_StateChanged);
                    call.CCChargeInfo -= new EventHandler<Cynotor.Vccb.Session.Call.VoipCallChargeInfoEventArgs>(call_CCChargeInfo);
                }

                ExtensionInterfaceImplementor.Instance.QualityChanged -= new ExtensionInterfaceImplementor.QualityEventHandler(media_QualityChanged);
            }
        }
        private void call_StateChanged(object sender, Cynotor.Vccb.Session.Call.VoipCallStateChangedEventArgs e)
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                Cynotor.Vccb.Session.Call.Voip call = sender as Cynotor.Vccb.Session.Call.Voip;
                // The readable text is computed here, at event time, and captured by the lambdas
                // below, so the status shows the state that raised this event even if the
                // dispatcher runs the update later.
                String sCallState = Misc.CallStateToReadableString(call);
                switch (call.CurrentState)
                {
                    case Cynotor.Vccb.Session.Call.Voip.StateEnum.Dialing:
                        {
                            UIDispatcher.ExecuteAsync(() =>
                            {
                                Controls.ActiveCallControl.TheActiveCallControl.Status = sCallState;
                            });
                        }
                        break;
                    case Cynotor.Vccb.Session.Call.Voip.StateEnum.Ringing:
                        {
                            UIDispatcher.ExecuteAsync(() =>
                            {
                                Controls.ActiveCallControl.TheActiveCallControl.Status = sCallState;
                            });
                        }
                        break;
                    case Cynotor.Vccb.Session.Call.Voip.StateEnum.Connected:
                        {
                            UIDispatcher.ExecuteAsync(() =>
                            {
                                Controls.ActiveCallControl.TheActiveCallControl.Status = sCallState;
                            });

                            // Starts the duration timer; ITimers.Expired then keeps replacing the
                            // status with "Connected: " plus the duration until the timer is
                            // stopped.
                            StartCallTimer();

                            break;
                        }
                    case Cynotor.Vccb.Session.Call.Voip.StateEnum.Ended:
                        {
                            UIDispatcher.ExecuteAsync(() =>
                            {
                                Controls.ActiveCallControl.TheActiveCallControl.Error = true;
                            });

                            // The call is finished, so its events are unsubscribed and the timer
                            // is cancelled right away, outside the dispatcher. The status and
                            // sound follow in a dispatched update.
                            DetachEventHandlers(call);

                            StopCallTimer();

                            // The end text is read after the state change, so it describes how the
                            // call ended, and is captured for the dispatched update.
                            string EndDescription = Misc.CallStateToReadableString(call);

                            UIDispatcher.ExecuteAsync(() =>
                            {
                                Controls.ActiveCallControl.TheActiveCallControl.Error = true;
                                Controls.ActiveCallControl.TheActiveCallControl.Status = EndDescription;

                                // The sound is played inside the dispatched block, together with
                                // the final status text.
                                PlayDisconnect();
                            });
                        }
                        break;
                    case Cynotor.Vccb.Session.Call.Voip.StateEnum.Null:
                    default:
                        {
                        }
                        break;
                }
            }
        }

        private void call_CCChargeInfo(object sender, Cynotor.Vccb.Session.Call.VoipCallChargeInfoEventArgs e)
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                UIDispatcher.ExecuteAsync(() =>
                {
                    lock (cynotor.ng.synchronization)
                    {
                        // Two lines of text: the tariff per minute on the first line and the setup
                        // charge on the second, each formatted by the account's currency formatter
                        // with the symbol from the event.
                        Controls.ActiveCallControl.TheActiveCallControl.Tariff = string.Format("{0} per min.\n{1} connection fee", Cynotor.Vccb.vccb.account.CurrencyToString(e.CurrencySymbol, e.Tariff, 4), Cynotor.Vccb.vccb.account.CurrencyToString(e.CurrencySymbol, e.SetupCharge, 4));

                    }
                });
            }
        }
        private void media_QualityChanged(object sender, EventArgs e)
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                UIDispatcher.ExecuteAsync(() =>
                {
                    lock (cynotor.ng.synchronization)
                    {
                        // The quality is read when the dispatcher runs, not when the event fired,
                        // so several quick changes all show the latest value.
                        Controls.ActiveCallControl.TheActiveCallControl.Quality = ExtensionInterfaceImplementor.Instance.CurrentQuality;
                    }
                });
            }
        }

        private void StartCallTimer()
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                // Registers this page as the ITimers callback with "CallTimer" as the client
                // reference, which ITimers.Expired switches on; the handle needed to cancel it is
                // stored in _CallTimerSystemReference.
                cynotor.ng.timersv2.Start(500, true, this, "CallTimer", out _CallTimerSystemReference);
            }
        }
        private void StopCallTimer()
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                // Cancels only when a handle is held and then clears it, so calls from the Ended
                // branch, the back paths and CloseThisPageWhenNoCallsActive can overlap without a
                // second cancel.
                if (_CallTimerSystemReference != null)
                {
                    cynotor.ng.timersv2.Cancel(_CallTimerSystemReference);
                    _CallTimerSystemReference = null;
                }
            }
        }

        /// <summary>
        /// Timer callback: only the "CallTimer" reference is handled, and any other client
        /// reference is ignored. The update is dispatched to the UI thread and runs under the
        /// shared lock.
        /// </summary>
        void ITimers.Expired(object SystemReference, object ClientReference)
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                string sClientReference = ClientReference.ToString();
                switch (sClientReference)
                {
                    case "CallTimer":
                        {
                            UIDispatcher.ExecuteAsync(() =>
                            {
                                lock (cynotor.ng.synchronization)
                                {
                                    using (CLogTrace.FunctionEntry(0, null))
                                    {
                                        UpdateCallTime();
                                    }
                                }
                            });
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the call's ConnectDuration as "Connected: &lt;duration&gt;", overwriting the state
        /// text; the value is read now and set on the control through another dispatch.
        /// </summary>
        public void UpdateCallTime()
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                if (_theActiveCall != null)
                {
                    var DurationString = _theActiveCall.ConnectDuration;
                    
                    UIDispatcher.ExecuteAsync(() =>
                    {
                        Controls.ActiveCallControl.TheActiveCallControl.Status = "Connected: " + DurationString;
                    });
                }
                
            }
        }
        #endregion

        #region Messagebox Windows Store Replacement...

        /// <summary>
        /// Shows a message dialog. Because the method is async void, callers cannot await the
        /// dialog or catch its errors.
        /// </summary>
        private async void MessageBoxRT(string Title, string Content)
        {
            var dialog = new MessageDialog(Content, Title);
            await dialog.ShowAsync();
        }

        #endregion

        /// <summary>
        /// For a live call this only requests the end. The page is then updated by the Ended
        /// branch of call_StateChanged. When the call is already over, or there is none, the button
        /// leaves the page instead.
        /// </summary>
        private void ctrlActiveCall_EndCall(object sender, EventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0, null))
                {
                    // Calling End again is avoided for a call that is already Ended.
                    if (_theActiveCall != null && (_theActiveCall.CurrentState != Cynotor.Vccb.Session.Call.Voip.StateEnum.Ended))
                    {
                        _theActiveCall.End(Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.NormalLocal);
                    }
                    else
                    {
                        // Reached with no call or with an Ended one; the page closes only when
                        // ActiveCalls reports no active VoIP or callback call.
                        CloseThisPageWhenNoCallsActive();
                    }
                }
            }
        }

        #region Page Button Events...

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0, null))
                {
                    // Navigates back only while this page is the frame's current page. Before
                    // leaving, it stops listening to the call and cancels the timer, but does not
                    // end the call.
                    if (base.Frame != null)
                    {
                        if (base.Frame.CurrentSourcePageType == typeof(ActiveCallPage))
                        {
                            if (_theActiveCall != null)
                            {
                                DetachEventHandlers(_theActiveCall);
                            }

                            StopCallTimer();

                            this.Frame.GoBack();
                        }
                    }
                }
            }
        }

        private void pageRoot_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0, null))
                {
                    PointerPoint ptrPt = e.GetCurrentPoint(null);
                    // The mouse's first extra button does what the back button does; the press is
                    // marked handled even when no navigation follows.
                    if (ptrPt.Properties.IsXButton1Pressed == true)
                    {
                        e.Handled = true;

                        if (base.Frame != null)
                        {
                            if (base.Frame.CurrentSourcePageType == typeof(ActiveCallPage))
                            {
                                if (_theActiveCall != null)
                                {
                                    DetachEventHandlers(_theActiveCall);
                                }

                                StopCallTimer();

                                this.Frame.GoBack();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        private void KeyPadControl_KeyClick(object sender, String key)
        {
            lock (cynotor.ng.synchronization)
            {

                using (CLogTrace.FunctionEntry(0, null))
                {
                    if (_theActiveCall != null)
                    {
                        // DTMF tones are sent only while Connected; keys pressed while dialing,
                        // ringing or after the end are dropped.
                        if (_theActiveCall.CurrentState == Cynotor.Vccb.Session.Call.Voip.StateEnum.Connected)
                        {
                            _theActiveCall.Dtmf(key, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holding a keypad key has no effect.
        /// </summary>
        private void KeyPadControl_KeyHold(object sender, string key)
        {
            // Not implemented
        }

        #region Misc. Methods...

        /// <summary>
        /// Goes back when the page has no call, or when ActiveCalls has neither an active VoIP call
        /// nor a callback call. For example, a page whose call ended while ActiveVoipCall is still
        /// set stays open.
        /// </summary>
        public void CloseThisPageWhenNoCallsActive()
        {
            if ((_theActiveCall == null) || (ActiveCalls.Instance.ActiveVoipCall == null && ActiveCalls.Instance.ActiveCallBackCall == null))
            {
                if (base.Frame != null)
                {
                    if (base.Frame.CurrentSourcePageType == typeof(ActiveCallPage))
                    {
                        // The timer is cancelled before navigating so no tick updates the control
                        // after the page is gone; unlike the back paths, event handlers are not
                        // detached here.
                        StopCallTimer();
                        this.Frame.GoBack();
                    }
                }
            }
        }
        #endregion

        private void ctrlActiveCall_Mute(object sender, WinRTBase.Controls.ActiveCallFunctionsControl.MuteEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0, null))
                {
                    // The requested mute state is written, then read back into the event args, so
                    // the control shows the mute value that is actually in effect rather than the
                    // one asked for.
                    Cynotor.Vccb.vccb.extensions.audio.Mute = e.Muted;
                    e.Muted = Cynotor.Vccb.vccb.extensions.audio.Mute;
                }
            }
        }

        /// <summary>
        /// Triggered if a new default could be found or the selected render device become unavailable
        /// When we've no device selected in the user settings - Switch to default
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveCallControl_RenderDeviceChanged(object sender, EventArgs e)
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                // The user's saved render device wins if set and different from the call's current
                // device; otherwise the system default is used if it is known and different. The
                // loops only write a trace line and do not choose anything.
                if (_theActiveCall != null)
                {
                    //switch to user selected render device, if available
                    if (!string.IsNullOrEmpty(Settings.RenderDeviceId) && Settings.RenderDeviceId != _theActiveCall.RenderDeviceId)
                    {
                        _theActiveCall.ChangeRenderDevice(Settings.RenderDeviceId);
                        foreach (var item in Code.AudioHardware.AudioDeviceManager.Instance.RenderDevices)
                        {
                            if (item.Id == Settings.RenderDeviceId)
                                cynotor.ng.logtrace.Trace(string.Format("RenderID found in settings switching to: {0} ID: {1}", item.Name, item.Id));
                        }
                    }
                        
                    //switch to default, if not identical
                    else if (!string.IsNullOrEmpty(Code.AudioHardware.AudioDeviceManager.Instance.GetDefaultRenderDeviceId()) && Code.AudioHardware.AudioDeviceManager.Instance.GetDefaultRenderDeviceId() != _theActiveCall.RenderDeviceId)
                    {
                        // The default id is read once more here, and this value is the one
                        // switched to and matched in the trace loop.
                        var currDeviceId = Code.AudioHardware.AudioDeviceManager.Instance.GetDefaultRenderDeviceId();
                        _theActiveCall.ChangeRenderDevice(currDeviceId);
                        foreach (var item in Code.AudioHardware.AudioDeviceManager.Instance.RenderDevices)
                        {
                            if (item.Id == currDeviceId)
                                cynotor.ng.logtrace.Trace(string.Format("RenderID not found in settings switching to default comm: {0} ID: {1}", item.Name, item.Id));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as RenderDeviceChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveCallControl_CaptureDeviceChanged(object sender, EventArgs e)
        {
            using (CLogTrace.FunctionEntry(0, null))
            {
                // Same choice as for rendering, for the microphone: the saved capture device
                // first, then the system default; the loops only trace the device name.
                if (_theActiveCall != null)
                {
                    //switch to user selected capture device, if available
                    if (!string.IsNullOrEmpty(WinRTBase.Code.Settings.CaptureDeviceId) && WinRTBase.Code.Settings.CaptureDeviceId != _theActiveCall.CaptureDeviceId)
                    {
                        _theActiveCall.ChangeCaptureDevice(WinRTBase.Code.Settings.CaptureDeviceId);
                        foreach (var item in Code.AudioHardware.AudioDeviceManager.Instance.CaptureDevices)
                        {
                            if (item.Id == WinRTBase.Code.Settings.CaptureDeviceId)
                                cynotor.ng.logtrace.Trace(string.Format("CaptureID found in settings switching: {0} ID: {1}", item.Name, item.Id));
                        }
                    }
                        
                    //switch to default, if not identical
                    else if (!string.IsNullOrEmpty(WinRTBase.Code.AudioHardware.AudioDeviceManager.Instance.GetDefaultCaptureDeviceId()) && WinRTBase.Code.AudioHardware.AudioDeviceManager.Instance.GetDefaultCaptureDeviceId() != _theActiveCall.CaptureDeviceId)
                    {
                        // As for rendering, this fresh read of the default id is what the call is
                        // switched to.
                        var currDeviceId = WinRTBase.Code.AudioHardware.AudioDeviceManager.Instance.GetDefaultCaptureDeviceId();
                        _theActiveCall.ChangeCaptureDevice(currDeviceId);
                        foreach (var item in Code.AudioHardware.AudioDeviceManager.Instance.CaptureDevices)
                        {
                            if (item.Id == currDeviceId)
                                cynotor.ng.logtrace.Trace(string.Format("CaptureID not found in settings switching to default comm: {0} ID: {1}", item.Name, item.Id));
                        }
                    }
                }
            }
        }
    }
}
