/*
 * Shows one callback call on a page and keeps its controls in step with that call's events. The
 * call either arrives ready-made through navigation or is started from the A and B numbers and the
 * contact when the page loads. pageRoot_Loaded then draws the call's current state and subscribes
 * to its StateChanged and ChargeInfo events. Those handlers, and the expiry of a repeating timer
 * started once the B side connects, push text into theCallBackControl through
 * UIDispatcher.ExecuteAsync. The call is held in a static field shared by every instance of the
 * page. The back paths detach the handlers and stop the timer, while SaveState hands an unfinished
 * call to the popup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using WinRTBase.Code;
using WinRTBase.Controls;
using WinRTBase.Common;
using Cynotor.Ng.Synchronization1;
using Windows.UI.Input;
using _lf = Cynotor.Ng.LogTrace;
using Cynotor.Ng.TimersV2;
using Cynotor.Ng.LogTrace;
using Cynotor.Vccb.Session.Call;

namespace WinRTBase.Pages
{
    /// <summary>
    /// Page that shows an active callback call.
    /// </summary>
    public sealed partial class ActiveCallBackPage : LayoutAwarePageNoGoBack, ITimers
    {
        /// <summary>
        /// Navigation data for the page. When Call is set, the page shows that call. When Call is
        /// null, pageRoot_Loaded starts a new callback from ANr, BNr and contact.
        /// </summary>
        public class NavigationParameter
        {
            public string ANr { get; set; }
            public string BNr { get; set; }
            public Contact contact { get; set; }
            /// <summary>
            /// pageRoot_Loaded checks this first, and a non-null value leaves ANr, BNr and contact
            /// unused.
            /// </summary>
            public Cynotor.Vccb.Session.Call.Callback Call { get; set; }
        }

        /// <summary>
        /// Set in LoadState and read in pageRoot_Loaded. Its Call is read there without a null
        /// check, so this has to be set before the page's Loaded event fires.
        /// </summary>
        NavigationParameter _NavigationParameter;
        /// <summary>
        /// Static, so the call survives navigation and is seen by any instance of this page.
        /// SaveState, UpdateCallTime, the end-call handler and the back paths all act on whatever
        /// call was stored here last.
        /// </summary>
        static Cynotor.Vccb.Session.Call.Callback _theActiveCall = null; //Keep callback call
        /// <summary>
        /// Handle returned by timersv2.Start and passed back to Cancel. Null means no timer is
        /// held, which lets StopCallTimer be called any number of times.
        /// </summary>
        object _CallTimerSystemReference = null;

        public ActiveCallBackPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// </summary>
        protected override void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {

            lock (cynotor.ng.synchronization)
            {
                using (_lf.CLogTrace.FunctionEntry(0))
                {

                    // Only one of these two casts can succeed. If the page is given a
                    // NavigationParameter, _theActiveCall is cleared here and set again in
                    // pageRoot_Loaded from NavigationParameter.Call or a new call. If it is given
                    // a Callback directly, it is wrapped in a NavigationParameter with Call set.
                    _NavigationParameter = navigationParameter as NavigationParameter;

                    //And also the callback
                    _theActiveCall = navigationParameter as Cynotor.Vccb.Session.Call.Callback;
                    if (_NavigationParameter == null && _theActiveCall != null)
                        _NavigationParameter = new NavigationParameter { Call = _theActiveCall };

                    //Close Active call popup
                    ActiveCallPopupControl.Instance.Close();
                }
            }
        }

        /// <summary>
        /// When the page is left while the call is not Ended, the call is handed to the
        /// popup so it stays visible. LoadState closes that popup again when the page is shown.
        /// </summary>
        protected override void SaveState(Dictionary<String, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                using (_lf.CLogTrace.FunctionEntry(0))
                {
                    // Only a call that exists and has not Ended is handed on, so the popup is not
                    // shown again for a finished call.
                    if (_theActiveCall != null)
                        if (_theActiveCall.CurrentState != Cynotor.Vccb.Session.Call.Callback.StateEnum.Ended)
                        {
                            ActiveCallPopupControl.Instance.Show(_theActiveCall);
                        }
                }
            }
        }

        /// <summary>
        /// Runs each time the Loaded event fires. It either draws a call passed in through
        /// navigation according to its current state, or starts a new call. Each attach done here
        /// has to be matched by a detach when the page is left; otherwise later events would run
        /// the handlers more than once.
        /// </summary>
        private void pageRoot_Loaded(object sender, RoutedEventArgs e)
        {
        
            lock (cynotor.ng.synchronization)
            {
                using (_lf.CLogTrace.FunctionEntry(0))
                {
                    
                    // The error flag is reset first so that a state shown for an earlier call does
                    // not carry over. Only the Ended case sets it again.
                    theCallBackControl.Error = false;

                    // The current state of a call passed in is drawn once here. Later changes
                    // arrive only through cbCall_StateChanged.
                    if (_NavigationParameter.Call != null)
                    {
                        _theActiveCall = _NavigationParameter.Call;
                        if (_theActiveCall != null)
                        {
                            AttachEventHandlers(_theActiveCall);
                            cynotor.ng.logtrace.TraceFunctionParameter(0, "APhoneNumber", _theActiveCall.ANr);
                            cynotor.ng.logtrace.TraceFunctionParameter(0, "BPhoneNumber", _theActiveCall.BNr);
                            theCallBackControl.ANr = _theActiveCall.ANr;
                            theCallBackControl.BNr = _theActiveCall.BNr;

                            switch (_theActiveCall.CurrentState)
                            {
                                // Only the A side is marked as setting up, and the B side text
                                // keeps whatever it showed.
                                case Cynotor.Vccb.Session.Call.Callback.StateEnum.SessionStarted:
                                    theCallBackControl.Status = "Setting up phone 2 phone call...";
                                    theCallBackControl.CallStateASide = "Setting up call";
                                    break;
                                // The call timer is not started here. Only a BSideConnected
                                // StateChanged event starts it.
                                case Cynotor.Vccb.Session.Call.Callback.StateEnum.BSideConnected: //then text must be changed
                                    theCallBackControl.CallStateASide = Misc.CallBackCallStateToReadableString(_theActiveCall);
                                    break;
                                // A call that ended before the page loaded keeps no handlers and
                                // never starts the timer. It shows the end text and plays the
                                // disconnect sound at once.
                                case Cynotor.Vccb.Session.Call.Callback.StateEnum.Ended:
                                    theCallBackControl.Error = true;
                                    DetachEventHandlers(_theActiveCall);
                                    //Play an annoying sound ...
                                    PlayDisconnect();
                                    theCallBackControl.Status = Misc.CallBackCallStateToReadableString(_theActiveCall);
                                    break;
                                // States not listed above, such as ASideDialing or ASideRinging,
                                // show the same readable text on both sides.
                                default:
                                    theCallBackControl.Status = "Setting up callback call...";
                                    theCallBackControl.CallStateASide = Misc.CallBackCallStateToReadableString(_theActiveCall);
                                    theCallBackControl.CallStateBSide = Misc.CallBackCallStateToReadableString(_theActiveCall);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // No call was given, so a new callback is started from the navigation
                        // numbers and contact. If StartCallBackCall returns null, nothing is
                        // attached and only the cleared Error flag changes on the control.
                        _theActiveCall = ActiveCalls.Instance.StartCallBackCall(_NavigationParameter.ANr, 
                                                                                _NavigationParameter.BNr, 
                                                                                _NavigationParameter.contact);
                
                        if (_theActiveCall != null)
                        {
                            theCallBackControl.Status = "Setting up callback call...";
                            theCallBackControl.CallStateASide = Misc.CallBackCallStateToReadableString(_theActiveCall);
                            theCallBackControl.CallStateBSide = Misc.CallBackCallStateToReadableString(_theActiveCall);
                            AttachEventHandlers(_theActiveCall);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ending here means only stopping the call timer; the call itself is not touched.
        /// </summary>
        void EndCall()
        {
            using (_lf.CLogTrace.FunctionEntry(0))
            {
                StopCallTimer();
            }
        }

        /// <summary>
        /// Plays the DisconnectSound element. It is reached both from pageRoot_Loaded for an
        /// already ended call and from the Ended state event.
        /// </summary>
        void PlayDisconnect()
        {
            DisconnectSound.Play();
             
        }

        /// <summary>
        /// Subscribes this page's two handlers to the call, and null input is ignored. Attaching
        /// twice to the same call makes each handler run twice per event.
        /// </summary>
        void AttachEventHandlers(Cynotor.Vccb.Session.Call.Callback cbCall)
        {
            using (_lf.CLogTrace.FunctionEntry(0))
            {
                if (cbCall != null)
                {
                    cbCall.StateChanged += new EventHandler<CallbackStateChangedEventArgs>(cbCall_StateChanged);
                    cbCall.ChargeInfo += new EventHandler<Cynotor.Vccb.Session.Call.CallbackChargeInfoEventArgs>(cbCall_ChargeInfo);
                }
            }
        }

       /// <summary>
       /// Removing a newly created delegate works because C# delegate equality compares target and
       /// method, so this undoes AttachEventHandlers for the same page instance and call. Null
       /// input is ignored, and removing a handler that was never added does nothing.
       /// </summary>
       void DetachEventHandlers(Cynotor.Vccb.Session.Call.Callback cbCall)
        {
            using (_lf.CLogTrace.FunctionEntry(0))
            {
                if (cbCall != null)
                {
                    cbCall.StateChanged -= new EventHandler<CallbackStateChangedEventArgs>(cbCall_StateChanged);
                    cbCall.ChargeInfo -= new EventHandler<Cynotor.Vccb.Session.Call.CallbackChargeInfoEventArgs>(cbCall_ChargeInfo);
                }
            }
        }

        /// <summary>
        /// Control changes here are queued through UIDispatcher.ExecuteAsync rather than set
        /// directly. Unlike the other handlers, this method takes no lock.
        /// </summary>
        void cbCall_StateChanged(object sender, Cynotor.Vccb.Session.Call.CallbackStateChangedEventArgs e)
        {
            using (_lf.CLogTrace.FunctionEntry(0))
            {
                var callCb = sender as Cynotor.Vccb.Session.Call.Callback;

                // The text is computed before dispatching, so each queued lambda shows the state
                // as it was when the event fired, even if the call has moved on by the time the
                // lambda runs.
                string sCbCallState = Misc.CallBackCallStateToReadableString(callCb);

                // The ASide states update the A side and the BSide states the B side. Other states
                // change nothing.
                switch (callCb.CurrentState)
                {
                    case Cynotor.Vccb.Session.Call.Callback.StateEnum.ASideDialing:
                        UIDispatcher.ExecuteAsync(() => { CallBackControl.TheCallBackControl.CallStateASide = sCbCallState; });
                        break;
                    case Cynotor.Vccb.Session.Call.Callback.StateEnum.BSideDialing:
                        UIDispatcher.ExecuteAsync(() => { CallBackControl.TheCallBackControl.CallStateBSide = sCbCallState; });
                        break;
                    case Cynotor.Vccb.Session.Call.Callback.StateEnum.ASideRinging:
                        UIDispatcher.ExecuteAsync(() => { CallBackControl.TheCallBackControl.CallStateASide = sCbCallState; });
                        break;
                    case Cynotor.Vccb.Session.Call.Callback.StateEnum.BSideRinging:
                        UIDispatcher.ExecuteAsync(() => { CallBackControl.TheCallBackControl.CallStateBSide = sCbCallState; });
                        break;
                    case Cynotor.Vccb.Session.Call.Callback.StateEnum.ASideConnected:
                        UIDispatcher.ExecuteAsync(() => { CallBackControl.TheCallBackControl.CallStateASide = sCbCallState; });
                        break;
                    // The call timer starts only here, so the displayed time begins at B-side
                    // connection. Each later expiry rewrites Status with ConnectDuration.
                    case Cynotor.Vccb.Session.Call.Callback.StateEnum.BSideConnected:
                        UIDispatcher.ExecuteAsync(() => { CallBackControl.TheCallBackControl.CallStateBSide = sCbCallState; });
                        StartCallTimer();
                        break;
                    // Handlers are detached and the timer is cancelled right here, outside the
                    // dispatched work, so this page stops receiving events for the call. The end
                    // text is computed first and captured for the UI lambda.
                    case Cynotor.Vccb.Session.Call.Callback.StateEnum.Ended:
                        UIDispatcher.ExecuteAsync(() => { theCallBackControl.Error = true; });
                        DetachEventHandlers(callCb);
                        StopCallTimer();
                        //now show end description
                        string EndDescription = Misc.CallBackCallStateToReadableString(callCb);
                        UIDispatcher.ExecuteAsync(() => 
                        {
                            theCallBackControl.Error = true;
                            theCallBackControl.Status = EndDescription;
                           //Play an annoying sound ...
                            PlayDisconnect(); 
                        });
                        break;
                }
            }
        }
        

        /// <summary>
        /// Both sides get the same five-line layout: tariff, "per min.", a blank line, setup
        /// charge, "connection fee". The formatting runs inside the dispatched lambda, so the event
        /// data is read when the lambda runs, not when the event fires.
        /// </summary>
        void cbCall_ChargeInfo(object sender, Cynotor.Vccb.Session.Call.CallbackChargeInfoEventArgs e)
        {
           UIDispatcher.ExecuteAsync(() =>
           {
                lock (cynotor.ng.synchronization)
                {
                    using (_lf.CLogTrace.FunctionEntry(0))
                    {
                        theCallBackControl.ChargeInfoASide = string.Format("{0}\nper min.\n\n{1}\nconnection fee", 
                                                                            Cynotor.Vccb.vccb.account.CurrencyToString
                                                                                   (Cynotor.Vccb.vccb.account.CurrencySymbol, 
                                                                                    e.ASide.Tariff, 4),
                                                                            Cynotor.Vccb.vccb.account.CurrencyToString
                                                                                   (Cynotor.Vccb.vccb.account.CurrencySymbol, 
                                                                                    e.ASide.SetupCharge, 4));

                        theCallBackControl.ChargeInfoBSide = string.Format("{0}\nper min.\n\n{1}\nconnection fee",
                                                                            Cynotor.Vccb.vccb.account.CurrencyToString
                                                                                   (Cynotor.Vccb.vccb.account.CurrencySymbol,
                                                                                    e.BSide.Tariff, 4),
                                                                            Cynotor.Vccb.vccb.account.CurrencyToString
                                                                                   (Cynotor.Vccb.vccb.account.CurrencySymbol, 
                                                                                    e.BSide.SetupCharge, 4));
                    }
                }
            });
        }

        #region Call Timer handling
        /// <summary>
        /// Starts a timer tagged "CallBackTimer". ITimers.Expired routes that tag to
        /// UpdateCallTime, and the returned handle is kept in _CallTimerSystemReference for
        /// StopCallTimer.
        /// </summary>
        void StartCallTimer()
        {
            using (_lf.CLogTrace.FunctionEntry(0))
            {
                cynotor.ng.timersv2.Start(500, true, this, "CallBackTimer", out _CallTimerSystemReference);
            }
        }
        /// <summary>
        /// Cancels and clears the handle, so a second call finds null and does nothing.
        /// </summary>
        void StopCallTimer()
        {
            using (_lf.CLogTrace.FunctionEntry(0))
            {
                if (_CallTimerSystemReference != null)
                {
                    cynotor.ng.timersv2.Cancel(_CallTimerSystemReference);
                    _CallTimerSystemReference = null;
                }
            }
        }

        /// <summary>
        /// Called by the timer system with the client tag given to Start. Only "CallBackTimer" is
        /// handled and other tags are ignored. The update is queued through UIDispatcher and done
        /// under the shared lock.
        /// </summary>
        void ITimers.Expired(object SystemReference, object ClientReference)
        {
           using (_lf.CLogTrace.FunctionEntry(0))
            {
                switch (ClientReference.ToString())
                {
                    case "CallBackTimer":
                        UIDispatcher.ExecuteAsync(() => 
                        {
                            lock (cynotor.ng.synchronization)
                            {
                                using (_lf.CLogTrace.FunctionEntry(0))
                                {
                                    UpdateCallTime();
                                }
                            }
                        });
                        break;
                }
            }
        }


        /// <summary>
        /// Status becomes "time: " followed by ConnectDuration's ToString text. It reads the static
        /// call, so it shows whichever call was stored last, and nothing changes when that field is
        /// null.
        /// </summary>
        public void UpdateCallTime()
        {
            using (_lf.CLogTrace.FunctionEntry(0))
            {
                if (_theActiveCall != null)
                {
                    theCallBackControl.Status = string.Format("time: {0}", _theActiveCall.ConnectDuration);
                }
            }
        }

        #endregion
        #region Show userdefined message 

        // Show a message to the user. 
        // Specify a title for the dialog and the message to display.

        async void MessageBoxRT(string Title, string Content)
        {
            // As an async void method, this returns to its caller at the first await. The caller
            // cannot wait for the dialog to close, and an exception from ShowAsync is not returned
            // to the caller.
            var dialog = new Windows.UI.Popups.MessageDialog(Content, Title);
            await dialog.ShowAsync();
        }

        #endregion

        private void theCallBackControl_EndCallEvent(object sender, EventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (_lf.CLogTrace.FunctionEntry(0))
                {
                    // For a live call this only requests the end. The page then updates when the
                    // Ended StateChanged event arrives. Otherwise there is nothing left to
                    // end, so the page tries to close.
                    if (_theActiveCall != null && _theActiveCall.CurrentState != Cynotor.Vccb.Session.Call.Callback.StateEnum.Ended)
                        _theActiveCall.End();
                    else
                        CloseThisPageWhenNoCallsActive(); //if currentSTate shows error
                }
            }
        }

        /// <summary>
        /// Acts only while this page is the Frame's current page, so a late click after navigation
        /// does not pop another page. Detaching before GoBack stops the call's events from updating
        /// a page that has been left. The call itself keeps running.
        /// </summary>
        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (_lf.CLogTrace.FunctionEntry(0))
                {
                    if (this.Frame != null && this.Frame.CurrentSourcePageType == typeof(ActiveCallBackPage))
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

        private void pageRoot_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (_lf.CLogTrace.FunctionEntry(0))
                {
                    PointerPoint pp = e.GetCurrentPoint(null);
                    // XButton1, usually the mouse back button, runs the same steps as
                    // backButton_Click. Setting e.Handled stops the routed press from bubbling
                    // further.
                    if (pp.Properties.IsXButton1Pressed)
                    {
                        e.Handled = true;
                        if (this.Frame != null && this.Frame.CurrentSourcePageType == typeof(ActiveCallBackPage))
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
        
        /// <summary>
        /// Goes back if this page holds no call, or if ActiveCalls reports neither a VoIP nor a
        /// callback call active. For example, once ActiveCallBackCall is null and no VoIP call
        /// exists, the page closes. If a VoIP call is still active while _theActiveCall is set, it
        /// stays. Handlers are not detached on this path.
        /// </summary>
        public void CloseThisPageWhenNoCallsActive()
        {
            using (_lf.CLogTrace.FunctionEntry(0))
            {
                if (_theActiveCall == null || (ActiveCalls.Instance.ActiveVoipCall == null && ActiveCalls.Instance.ActiveCallBackCall == null))
                {
                    if (this.Frame != null && this.Frame.CurrentSourcePageType == typeof(ActiveCallBackPage))
                    {
                        StopCallTimer();
                        this.Frame.GoBack();
                    }
                }
            }
        }
    }
}
