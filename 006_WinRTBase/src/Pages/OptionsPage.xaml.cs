using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using Cynotor.Ng.LogTrace;
using WinRTBase.Code;
using WinRTBase.Common;

namespace WinRTBase.Pages
{
    /// <summary>
    /// The settings of the app, opened from the Settings charm, the dialer and the account
    /// overview: caller id, audio devices, protocol links and the version changes.
    /// </summary>
    public sealed partial class OptionsPage : LayoutAwarePage
    {
        public OptionsPage()
        {
            this.InitializeComponent();
        }

        protected override void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    // The numbers may have changed (added or verified) since the control was made.
                    TheCallerIdControl.ReDraw();
                }
            }
        }

        /// <summary>
        /// Both taps need nothing here; choosing the caller id is done inside the control.
        /// </summary>
        private void TheCallerIdControl_PhoneNumberTap(object sender, RoutedEventArgs e)
        {
            using (CLogTrace.FunctionEntry(0))
            {
            }
        }

        private void TheCallerIdControl_PhoneNumberTapClosed(object sender, RoutedEventArgs e)
        {
            using (CLogTrace.FunctionEntry(0))
            {
            }
        }

        private void btnAddCallerId_Click(object sender, RoutedEventArgs e)
        {
            Misc.Navigate(typeof(AddCallerIdPage), null);
        }

        /// <summary>
        /// The version changes could not be loaded and the user gave up: nothing more to show here.
        /// </summary>
        private void TheVersionChangesControl_CloseClick(object sender, RoutedEventArgs e)
        {
            TheVersionChangesControl.Visibility = Visibility.Collapsed;
        }

        private void btnDebug_Click(object sender, RoutedEventArgs e)
        {
            Misc.Navigate(typeof(DebugPage), null);
        }
    }
}
