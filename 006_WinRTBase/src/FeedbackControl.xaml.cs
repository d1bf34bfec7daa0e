using System;
using System.Net;
using Windows.System;
using Windows.UI.ApplicationSettings;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using WinRTBase.Code;

namespace WinRTBase
{
    namespace Flyouts
    {
        //****************************************************************************
        // FeedbackControl
        //****************************************************************************
        public sealed partial class FeedbackControl : UserControl, Cynotor.Vccb.Session.SendFeedback.ISendFeedback
        {
            //============================================================================
            private Cynotor.Vccb.Session.SendFeedback _FeedbackSession;

            //============================================================================
            // InputIsValid
            //==========================
            public bool InputIsValid
            {
                get { return (bool)GetValue(InputIsValidProperty); }
                set { SetValue(InputIsValidProperty, value); }
            }
            public static readonly DependencyProperty InputIsValidProperty = DependencyProperty.Register("InputIsValid",
                    typeof(bool), typeof(FeedbackControl),
                    new PropertyMetadata(false));
            //============================================================================
            // FeedbackControl
            //==================
            public FeedbackControl()
            {
                lock (cynotor.ng.synchronization)
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    InitializeComponent();
                    DataContext = this;
                }
            }
            //============================================================================
            // UserControl_Loaded
            //=====================
            private void UserControl_Loaded(object sender, RoutedEventArgs e)
            {
                lock (cynotor.ng.synchronization)
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (Settings.Username.Length > 0)
                    {
                        tbUsername.Text = Settings.Username;
                    }
                    VisualStateManager.GoToState(this, "StateNormal", true);
                }
            }
            //============================================================================
            // UserControl_Unloaded
            //=======================
            private void UserControl_Unloaded(object sender, RoutedEventArgs e)
            {
                lock (cynotor.ng.synchronization)
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (_FeedbackSession != null)
                    {
                        Clear();
                        _FeedbackSession.Cancel();
                        _FeedbackSession = null;
                        VisualStateManager.GoToState(this, "StateNormal", true);
                    }
                }
            }
            //============================================================================
            // Clear
            //========
            private void Clear()
            {
                tbDescription.Text = "";
                tbUsername.Text = "";
                cbIssueType.SelectedItem = null;
            }
            //============================================================================
            // EnableSendButtonIfDataIsValid
            //================================
            private void EnableSendButtonIfDataIsValid()
            {
                btnSend.IsEnabled = false;
                if (tbUsername.Text.Length == 0) { return; }
                if (cbIssueType.SelectedItem == null) { return; }
                if (tbDescription.Text.Length < 10) { return; }
                btnSend.IsEnabled = true;
            }
            //============================================================================
            // ButtonBack_Click
            //===================
            private void ButtonBack_Click(object sender, RoutedEventArgs e)
            {
                lock (cynotor.ng.synchronization)
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (_FeedbackSession != null)
                    {
                        Clear();
                        _FeedbackSession.Cancel();
                        _FeedbackSession = null;
                    }
                    SettingsPane.Show();
                }
            }
            //============================================================================
            // SendFeedbackButton_Click
            //===========================
            private void SendFeedbackButton_Click(object sender, RoutedEventArgs e)
            {
                lock (cynotor.ng.synchronization)
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    VisualStateManager.GoToState(this, "StateSending", true);
                    _FeedbackSession = new Cynotor.Vccb.Session.SendFeedback(Cynotor.Vccb.vccb.connection);
                    if (!_FeedbackSession.Start(tbUsername.Text, cbIssueType.SelectedIndex, tbDescription.Text, this))
                    {
                        _FeedbackSession = null;
                        VisualStateManager.GoToState(this, "StateFailed", true);
                    }
                }
            }
            //============================================================================
            // SendViaMailButton_Click
            //=========================
            private void SendViaMailButton_Click(object sender, RoutedEventArgs e)
            {
                SendMail();
            }
            //============================================================================
            // CancelButton_Click
            //=====================
            private void CancelButton_Click(object sender, RoutedEventArgs e)
            {
                Clear();
                Flyout.Instance.Hide();
            }
            //============================================================================
            private async void SendMail()
            {
                string A;
                Uri uri;
                switch (cynotor.ng.ApplicationName)
                {
                    case "MobileVoIP":
                    case "MobileVoip":
                        A = "1";
                        break;
                    case "SoftDialer":
                        A = "3";
                        break;
                    case "MobiCalls":
                        A = "6";
                        break;
                    default:
                        throw new Exception("Cannot send feedback form.");
                }

                string body = String.Format(@"# DO NOT EDIT THIS MAIL BY HAND #
[Platform]:({0})
[AppType]:({1})
[AppVersion]:""{2}.{3} build {4}""
[AppDesciption]:""{5}""
[DeviceModel]:""{6} {7}""
[DeviceVersion]:""{8}""
[Username]:""{9}""
[IssueType]:({10})
[Feedback]:{11}
# DO NOT EDIT THIS MAIL BY HAND #
",
                    10,
                    A,
                    cynotor.ng.ApplicationMajorVersion,
                    cynotor.ng.ApplicationMinorVersion,
                    cynotor.ng.ApplicationBuildNumber,
                    cynotor.ng.ApplicationName,
                    ((Cynotor.Vccb.IMisc)WinRTBase.Vccb.Implementation.Misc.Instance).GetDeviceManufacturer(),
                    ((Cynotor.Vccb.IMisc)WinRTBase.Vccb.Implementation.Misc.Instance).GetDeviceModel(),
                    ((Cynotor.Vccb.IMisc)WinRTBase.Vccb.Implementation.Misc.Instance).GetOsVersion(),
                    tbUsername.Text,                    
                    cbIssueType.SelectedIndex,
                    tbDescription.Text
                    );

                string IssueString = "Not listed";
                ComboBoxItem Item = cbIssueType.SelectedItem as ComboBoxItem;
                if (Item != null)
                {
                    IssueString = Item.Content.ToString();
                }

                string url = String.Format("mailto:?to={0}&subject={1}&body={2}",
                    (String)Application.Current.Resources["TechSupportTo"],
                    String.Format("User:{0}, Feedbackissue: {1}", tbUsername.Text, IssueString),
                    WebUtility.UrlEncode(body));

                uri = new Uri(url);

                await Launcher.LaunchUriAsync(uri);

                tbUsername.Text = "";
                tbDescription.Text = "";
                cbIssueType.SelectedItem = null;

                VisualStateManager.GoToState(this, "StateDone", true);
            }
            //============================================================================
            // SendFeedback.ISendFeedback.Success
            //====================================
            void Cynotor.Vccb.Session.SendFeedback.ISendFeedback.Success()
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    _FeedbackSession = null;
                    UIDispatcher.ExecuteAsync(() =>
                    {
                        VisualStateManager.GoToState(this, "StateDone", true);
                        Clear();
                    });
                }
            }
            //============================================================================
            // SendFeedback.ISendFeedback.Failed
            //===================================
            void Cynotor.Vccb.Session.SendFeedback.ISendFeedback.Failed(String Error)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    _FeedbackSession = null;
                    UIDispatcher.ExecuteAsync(() =>
                    {
                        VisualStateManager.GoToState(this, "StateFailed", true);
                    });
                }
            }
            //============================================================================
            private void SetFocusToButtonToHideOnScreenKeyboard(object sender, TappedRoutedEventArgs e)
            {
                btnBack.Focus(Windows.UI.Xaml.FocusState.Programmatic);
            }
            //============================================================================
            private void cbIssueType_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                EnableSendButtonIfDataIsValid();
            }
            //============================================================================
            private void tbUsername_TextChanged(object sender, TextChangedEventArgs e)
            {
                EnableSendButtonIfDataIsValid();
            }
            //============================================================================
            private void tbDescription_TextChanged(object sender, TextChangedEventArgs e)
            {
                EnableSendButtonIfDataIsValid();
            }
            //============================================================================
        }
    }
}
