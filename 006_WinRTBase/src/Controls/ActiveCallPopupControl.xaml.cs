/*
 * Shows the live status of one VoIP call or call-back in a single shared popup, and switches to an
 * error look with an end description once the call ends. Show attaches to the call's StateChanged
 * event and starts a 500 ms timer whose Expired callback builds the status text and posts it to
 * the UI. The StateChanged handlers act only on Ended: they detach, cancel the timer, show the end
 * text and clear _Call. A tap on the grid then either just closes the popup or opens the matching
 * active-call page. Close detaches, cancels and clears the same state, and Show calls it first
 * whenever the popup is already open.
 */
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.UI;
using Cynotor.Vccb.Session.Call;
using Windows.UI.Core;
using WinRTBase.Code;
using Cynotor.Ng.TimersV2;
using Cynotor.Ng.LogTrace;

namespace WinRTBase.Controls
{
    public sealed partial class ActiveCallPopupControl : UserControl, ITimers
    {
        /// <summary>
        /// The single shared instance, created eagerly; the private constructor leaves this field
        /// as the only way to reach the control.
        /// </summary>
        public static readonly ActiveCallPopupControl Instance = new ActiveCallPopupControl();
        /// <summary>
        /// Set only in the constructor, as window width minus grid width minus both horizontal
        /// border thicknesses (for example 1366 - 300 - 1 - 1 = 1064), so it is not recomputed if
        /// the window is resized later.
        /// </summary>
        public double PopupHorizontalOffset { get; private set; }
        /// <summary>
        /// The tracked Voip or Callback, or null once that call has ended or the popup was closed;
        /// Grid_Tapped uses null to choose between just closing and navigating.
        /// </summary>
        private Object _Call = null;
        /// <summary>
        /// Timer handle written by Start and passed by ref to Cancel.
        /// </summary>
        private Object _SystemReferenceTimer = null;

        private ActiveCallPopupControl()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because Grid and Border are elements created from
            // the XAML.
            PopupHorizontalOffset = Window.Current.Bounds.Width - Grid.Width - Border.BorderThickness.Left - Border.BorderThickness.Right;

            this.DataContext = this;
        }

        public void Show(Object call)
        {
            using (CLogTrace.FunctionEntry(0, null, "Show"))
            {
                // Closing first detaches the handlers of the previous call and cancels its timer
                // before the new call replaces _Call.
                if (Popup.IsOpen)
                {
                    this.Close();
                }

                // Resets the colours, since a previously ended call leaves the error look set.
                this.Error = false;

                this._Call = call;
                Voip voip = this._Call as Voip;
                Callback callback = this._Call as Callback;

                if (voip != null)
                {
                    voip.StateChanged += this.VoipCall_StateChanged;
                }

                if (callback != null)
                {
                    callback.StateChanged += this.CallBackCall_StateChanged;
                }

                // Passes this as the ITimers receiver, so expiries arrive in ITimers.Expired.
                cynotor.ng.timersv2.Start(500, true, this, null, out this._SystemReferenceTimer);

                Popup.IsOpen = true;
            }
        }

        /// <summary>
        /// Write-only: true applies the error text colour and error background from application
        /// resources, false the normal ones.
        /// </summary>
        public Boolean Error
        {
            set
            {
                if (value)
                {
                    this.tbStatus.Foreground = new SolidColorBrush((Windows.UI.Color)Application.Current.Resources["CynotorErrorTextColor"]);
                    this.Grid.Background = (Brush)Application.Current.Resources["CynotorErrorBackgroundBrush"];
                }
                else
                {
                    this.tbStatus.Foreground = new SolidColorBrush((Windows.UI.Color)Application.Current.Resources["CynotorButtonBackgroundColor"]);
                    this.Grid.Background = (Brush)Application.Current.Resources["CynotorBackgroundBrush"];
                }
            }
        }

        private void CallBackCall_StateChanged(object sender, EventArgs e)
        {
            using (CLogTrace.FunctionEntry(0, null, "CallBackCall_StateChanged"))
            {
                Callback call = sender as Callback;

                // Only Ended is treated as the end of a call-back; other states are shown by the
                // timer.
                if (call.CurrentState == Callback.StateEnum.Ended)
                {
                    call.StateChanged -= this.CallBackCall_StateChanged;

                    // The end text is computed here and captured by the lambda, so it does not
                    // depend on _Call, which is cleared below.
                    String EndDescription = Misc.CallBackCallStateToReadableString(call);

                    // Cancelled so a later Expired cannot overwrite the end text with a status
                    // line.
                    cynotor.ng.timersv2.Cancel(ref this._SystemReferenceTimer);

                    UIDispatcher.ExecuteAsync(() =>
                    {
                        this.Error = true;
                        this.tbStatus.Text = EndDescription;
                    });

                    // With _Call null a tap only closes the popup instead of navigating to a
                    // finished call.
                    this._Call = null;
                }
            }
        }

        private void VoipCall_StateChanged(object sender, EventArgs e)
        {
            using (CLogTrace.FunctionEntry(0, null, "VoipCall_StateChanged"))
            {
                Voip voipCall = sender as Voip;

                // For a call only Ended switches to the error look; other states are shown by the
                // timer.
                if (voipCall.CurrentState == Voip.StateEnum.Ended)
                {
                    // Detaching here means Close later finds no handler to remove for this call,
                    // which is harmless.
                    voipCall.StateChanged -= this.VoipCall_StateChanged;

                    String EndDescription = Misc.CallStateToReadableString(voipCall);

                    cynotor.ng.timersv2.Cancel(ref this._SystemReferenceTimer);

                    UIDispatcher.ExecuteAsync(() =>
                    {
                        this.Error = true;
                        this.tbStatus.Text = EndDescription;
                    });

                    this._Call = null;
                }
            }
        }

        public void Close()
        {
            using (CLogTrace.FunctionEntry(0, null, "Close"))
            {
                // When the popup is not open this does nothing, so handlers and timer are left
                // untouched.
                if (Popup.IsOpen)
                {
                    Voip voipCall = this._Call as Voip;
                    Callback callbackCall = this._Call as Callback;

                    if (voipCall != null)
                    {
                        voipCall.StateChanged -= this.VoipCall_StateChanged;
                    }

                    if (callbackCall != null)
                    {
                        callbackCall.StateChanged -= this.CallBackCall_StateChanged;
                    }

                    // The handle may already be cleared when a StateChanged handler cancelled the
                    // timer on Ended.
                    if (this._SystemReferenceTimer != null)
                    {
                        cynotor.ng.timersv2.Cancel(ref this._SystemReferenceTimer);
                    }

                    Popup.IsOpen = false;

                    this._Call = null;
                }
            }
        }


        private void Grid_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Holds the shared synchronization lock for the whole tap, including Close or the
            // navigation dispatch.
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0, null, "Grid_Tapped"))
                {
                    if (this._Call == null)
                    {
                        this.Close();
                    }
                    else
                    {
                        this.CloseAndGoToActiveCallPage();
                    }
                }
            }
        }

        /// <summary>
        /// Empty handler; taps are handled in Grid_Tapped.
        /// </summary>
        private void Grid_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
        }

        private void CloseAndGoToActiveCallPage()
        {
            using (CLogTrace.FunctionEntry(0, null, "CloseAndGoToActiveCallPage"))
            {
                // Exact type comparison: a type derived from Voip or Callback matches neither
                // branch and the popup is only closed. _Call is non-null here because Grid_Tapped
                // checks it.
                if (this._Call.GetType() == typeof(Voip))
                {
                    Voip voipCall = this._Call as Voip;
                    UIDispatcher.ExecuteAsync(() =>
                    {
                        // The lambda uses the call captured above, since Close below sets _Call
                        // to null before the lambda runs.
                        Misc.Navigate(typeof(Pages.ActiveCallPage), new Pages.ActiveCallPage.NavigationParameter() { Call = voipCall });
                    });
                }
                else if (this._Call.GetType() == typeof(Callback))
                {
                    Callback callbackCall = this._Call as Callback;
                    UIDispatcher.ExecuteAsync(() =>
                    {
                        Misc.Navigate(typeof(Pages.ActiveCallBackPage), new Pages.ActiveCallBackPage.NavigationParameter() { Call = callbackCall });
                    });
                }

                // Runs after the navigation is queued but usually before it executes, which is why
                // the lambdas use the locally captured calls.
                Close();
            }
        }

        void ITimers.Expired(object SystemReference, object ClientReference)
        {
            using (CLogTrace.FunctionEntry(0, null, "Expired"))
            {
                Voip voipCall = this._Call as Voip;
                Callback callbackCall = this._Call as Callback;
                // Stays empty when no call is tracked.
                String Status = "";

                if (voipCall != null)
                {
                    switch (voipCall.CurrentState)
                    {
                        // Only the Connected state shows a running duration; every other state
                        // uses the readable state text.
                        case Voip.StateEnum.Connected:
                            {
                                Status = "Connected: " + voipCall.ConnectDuration;
                                break;
                            }

                        default:
                            {
                                Status = Misc.CallStateToReadableString(voipCall);
                                break;
                            }
                    }
                }

                if (callbackCall != null)
                {
                    switch (callbackCall.CurrentState)
                    {
                        // For a call-back only BSideConnected counts as connected for showing the
                        // duration.
                        case Callback.StateEnum.BSideConnected:
                            {
                                Status = "Connected: " + callbackCall.ConnectDuration;
                                break;
                            }

                        default:
                            {
                                Status = Misc.CallBackCallStateToReadableString(callbackCall);
                                break;
                            }
                    }
                }

                // The text is computed on the timer's thread and only the assignment to tbStatus
                // is posted to the UI dispatcher.
                UIDispatcher.ExecuteAsync(() =>
                {
                    this.tbStatus.Text = Status;
                });
            }
        }
    }
}
