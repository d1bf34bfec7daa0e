/*
 * Lets the user pick which of the account's phone numbers is sent as caller ID, or none, where an
 * empty string in vccb.account.CallerId means no caller ID. Each handler that changes the choice
 * writes it to both the account and Settings while holding the shared cynotor.ng.synchronization
 * lock. ReDraw then rebinds the list and the "none" radio button from the account. The field state
 * links SelectionChanged and ItemClick so that PhoneNumberTap and PhoneNumberTapClosed are raised
 * in step with taps. Other buttons navigate to pages for adding or verifying a number.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using Cynotor.Vccb.Account.Profile;
using WinRTBase.Pages;
using WinRTBase.Code;

namespace WinRTBase.Controls {
    public sealed partial class CallerIdControl : UserControl {

        #region Publics
        public delegate void PhoneNumberTapHandler(object sender, RoutedEventArgs e);

        public delegate void PhoneNumberTapClosedHandler(object sender, RoutedEventArgs e);

        public int ItemCount {
            get { return lbPhoneNumbers.Items.Count; }
            set { itemcount = value; }
        }

        public int SelectedIndex {
            get { return lbPhoneNumbers.SelectedIndex; }
            set { selectedindex = value; }
        }
        #endregion;

        #region Private Stuff
        private int itemcount;

        private int selectedindex;

        /// <summary>
        /// Tap-tracking state: 0 means no number is tapped open, 1 means one is, and 2 means
        /// ItemClick has just closed it so the next selection change is absorbed.
        /// </summary>
        private int state = 0;
        #endregion;

        public CallerIdControl() {
            this.InitializeComponent();

            // The account is read under the same lock the handlers take when they write CallerId.
            lock (cynotor.ng.synchronization) { 
                lbPhoneNumbers.DataContext = vccb.account.PhoneNrs;
                rbNoCallerId.IsChecked = vccb.account.CallerId == "";
            }
        }

        /// <summary>
        /// Dropping the DataContext detaches the list from the account's collection once the
        /// control leaves the tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {

            lbPhoneNumbers.DataContext = null;
        }

        private void pnlPhoneInfo_PointerPressed(object sender, PointerRoutedEventArgs e) {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry(0, null, "pnlPhoneInfo_PointerPressed")) { 

                StackPanel sp = sender as StackPanel;
                PhoneNrInfo pnr = sp.DataContext as PhoneNrInfo;
                // Only a verified number becomes caller ID. ReDraw runs either way, so tapping an
                // unverified number redraws from the unchanged account choice.
                if (pnr.Verified) {
                    vccb.account.CallerId = pnr.PhoneNr;
                    Settings.CallerId = vccb.account.CallerId;
                }

                ReDraw();
            }

        }

        private void rbPhoneNr_Checked(object sender, RoutedEventArgs e) {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry(0, null, "rbPhoneNr_Checked")) { 

                RadioButton rb = sender as RadioButton;

                PhoneNrInfo pnr = rb.DataContext as PhoneNrInfo;

                vccb.account.CallerId = pnr.PhoneNr;
                Settings.CallerId = vccb.account.CallerId;
            }
        }

        /// <summary>
        /// Setting ItemsSource to null first forces the list to rebuild its items. Assigning the
        /// same collection again alone would not count as a change, and edited Verified or CallerId
        /// values would not show.
        /// </summary>
        public void ReDraw() {
            lbPhoneNumbers.ItemsSource = null;
            lbPhoneNumbers.ItemsSource = vccb.account.PhoneNrs;

            rbNoCallerId.IsChecked = vccb.account.CallerId == "";
        }

        private void rbNoCallerId_Checked(object sender, RoutedEventArgs e) {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry(0, null, "rbNoCallerId_Checked")) { 


                vccb.account.CallerId = "";
                Settings.CallerId = vccb.account.CallerId;
            }
        }

        /// <summary>
        /// A press on the grid clears the caller ID, which is the same result as checking the
        /// "none" radio button.
        /// </summary>
        private void Grid_PointerPressed(object sender, PointerRoutedEventArgs e) {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry(0, null, "Grid_PointerPressed")) { 

                vccb.account.CallerId = "";
                Settings.CallerId = vccb.account.CallerId;
                rbNoCallerId.IsChecked = true;

                ReDraw();
            }
        }

        private void AddCallerId_Click(object sender, RoutedEventArgs e) {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry(0, null, "AddCallerId_Click")) { 

                Misc.Navigate(typeof(AddCallerIdPage), null);
            }
        }

        public event PhoneNumberTapHandler PhoneNumberTap;
        public event PhoneNumberTapClosedHandler PhoneNumberTapClosed;

        /// <summary>
        /// The sender is used as a GridView, and SelectedItem is null when the selection is
        /// cleared. For example, the first change in state 0 raises PhoneNumberTap and moves to 1.
        /// A cleared selection in state 1 raises PhoneNumberTapClosed and returns to 0.
        /// </summary>
        private void lbPhoneNumbers_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            GridView gv = sender as GridView;
            PhoneNrInfo nri = gv.SelectedItem as PhoneNrInfo;

            bool hasvalue = true;
            if (gv.SelectedItem == null) {
                hasvalue = false;
            }

            switch (state) {
                case 0: {
                     FireNumberTapEvent(nri, e);
                    state = 1;
                    break;
                }

                case 1: {
                    if (hasvalue) {
                        FireNumberTapEvent(nri, e);
                        state = 1;
                    } else {
                        if (PhoneNumberTapClosed != null) PhoneNumberTapClosed(nri, e);
                        state = 0;
                    }
                    break;
                }

                // State 2 was set by ItemClick. This change is swallowed without raising an event,
                // and tracking restarts at 0.
                case 2: {
                    state = 0;
                    break;
                }
            }

            return;

        }

        /// <summary>
        /// In state 1 a click raises PhoneNumberTapClosed with a null sender and moves to 2. In
        /// every state the clicked number is then applied through SelectRadioButton.
        /// </summary>
        private void ItemClick(object sender, ItemClickEventArgs e) {
            switch (state) { 
                case 0:
                {
                    state = 0; 
                    break;
                }

                case 1:
                {
                    if (PhoneNumberTapClosed != null) PhoneNumberTapClosed(null, e);
                    state = 2;
                    break;
                }
            }
            SelectRadioButton(e);
        }

        public void SelectRadioButton( ItemClickEventArgs e) {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry(0, null, "SelectRadioButton")) { 

                // ClickedItem is the bound data item, so it is cast directly to PhoneNrInfo. As
                // with a panel press, only verified numbers are stored.
                PhoneNrInfo ri = e.ClickedItem as PhoneNrInfo;

                if(ri.Verified) {
                    vccb.account.CallerId = ri.PhoneNr;
                    Settings.CallerId = vccb.account.CallerId;
                }
                ReDraw();
            }
        }


        /// <summary>
        /// The PhoneNrInfo is passed as the event sender, and it may be null when the selection has
        /// been cleared.
        /// </summary>
        public void FireNumberTapEvent(PhoneNrInfo pni, SelectionChangedEventArgs e) {
            if (PhoneNumberTap != null) {
                PhoneNumberTap(pni, e);
            }
        }

        private void btnVerifyNumber_Click(object sender, RoutedEventArgs e) {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry(0, null, "btnVerifyNumber_Click")) { 

                Button btn = sender as Button;

                // The button's DataContext is the row's PhoneNrInfo, which is handed to the
                // verification page as its navigation parameter.
                PhoneNrInfo pnr = btn.DataContext as PhoneNrInfo;

                Misc.Navigate(typeof(CallerIdVerificationSelectionPage), pnr);
            }
        }
    }
}
