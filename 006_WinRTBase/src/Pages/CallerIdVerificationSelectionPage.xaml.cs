/*
 * Page that lets the user choose how a phone number's caller ID is verified. LoadState keeps the
 * phone info passed in navigation, and each of the three buttons sends that info plus its chosen
 * verification type to the in-progress page. While the page is loaded, it also blocks
 * forward-history navigation to that page. The handlers that touch page state take the shared
 * synchronization lock and wrap their work in a disposable trace scope.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

using WinRTBase.Code;
using WinRTBase.Common;

namespace WinRTBase.Pages
{
    public sealed partial class CallerIdVerificationSelectionPage : LayoutAwarePage
    {
        public CallerIdVerificationSelectionPage()
        {
            this.InitializeComponent();
        }

        protected override void LoadState(Object navigationParameter, Dictionary<string, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "LoadState"))
                {
                    // The `as` cast leaves _pni null if the parameter is not a PhoneNrInfo, and
                    // the buttons would then pass that null on.
                    _pni = navigationParameter as Cynotor.Vccb.Account.Profile.PhoneNrInfo;
                }
            }
        }

        protected override void SaveState(Dictionary<String, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                // Nothing is written to pageState, so _pni comes back only through the navigation
                // parameter.
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "SaveState"))
                {
                }
            }
        }

        Cynotor.Vccb.Account.Profile.PhoneNrInfo _pni;

        private void btn_RequestCodeBySms_Click(object sender, RoutedEventArgs e)
        {
            List<Object> li;

            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "btn_RequestCodeBySms_Click"))
                {
                    // The parameter is a two-item list, phone info first and verification type
                    // second; the target page gets these positions from the three button handlers.
                    li = new List<Object>();

                    li.Add(_pni);
                    li.Add(Misc.EVerificationType.eVerifySMS);

                    Misc.Navigate(typeof(Pages.CallerIdVerificationInProgressPage), li);
                }
            }
        }

        private void btn_RequestCodeByPhone_Click(object sender, RoutedEventArgs e)
        {
            List<Object> li;

            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "btn_RequestCodeByPhone_Click"))
                {
                    li = new List<Object>();

                    li.Add(_pni);
                    li.Add(Misc.EVerificationType.eVerifyNarrator);

                    Misc.Navigate(typeof(Pages.CallerIdVerificationInProgressPage), li);
                }
            }
        }

        private void btn_HaveCode_Click(object sender, RoutedEventArgs e)
        {
            List<Object> li;

            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "btn_HaveCode_Click"))
                {
                    li = new List<Object>();

                    li.Add(_pni);
                    li.Add(Misc.EVerificationType.eVerifyHaveCode);

                    Misc.Navigate(typeof(Pages.CallerIdVerificationInProgressPage), li);
                }
            }
        }

        private void pageRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // The subscription to the shared Frame is paired with removal in Unloaded, so the
            // handler is attached only while this page is loaded.
            Frame.Navigating += Frame_Navigating;
        }

        private void pageRoot_Unloaded(object sender, RoutedEventArgs e)
        {
            Frame.Navigating -= Frame_Navigating;
        }

        private void Frame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Only Forward mode is cancelled, so the in-progress page cannot be re-entered from
            // forward history. Other navigation modes to it are let through.
            if (e.NavigationMode == NavigationMode.Forward && e.SourcePageType == System.Type.GetType("WinRTBase.Pages.CallerIdVerificationInProgressPage"))
                e.Cancel = true;
        }


    }
}
