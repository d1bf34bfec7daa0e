/*
 * Shows a full-window sign-in popup and returns an IAsyncOperation<IUICommand> that completes when
 * the popup closes. ShowAsync sizes and opens the popup, sets focus and creates the nested
 * operation. The discard button, the sign-in button and Enter all set Result and then call Close,
 * which hides the popup and fires the operation's Completed callback. The outcome is kept in
 * Result, Username and Password rather than in the operation. The constructor subscribes to the
 * on-screen keyboard so the popup shrinks to the space above it.
 */
using System;
using Windows.Foundation;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.ViewManagement;
using Windows.Data.Xml.Dom;
using Windows.UI.Core;

namespace WinRTBase.Controls
{
    public sealed partial class ContentPopup : UserControl
    {
        /// <summary>
        /// Non-null only between ShowAsync and Close; both methods check it to reject a second
        /// show, or a close without a show.
        /// </summary>
        ContentPopupShowAsyncOperation _action;
        string _UserName = null;

        public string Username = null;
        public string Password = null;

        InputPane input;

        /// <summary>
        /// Stays -1 until a button closes the popup, then becomes 0 for discard or 1 for sign-in,
        /// always before Close runs.
        /// </summary>
        public int Result = -1;

        public ContentPopup(string username)
        {
            this.InitializeComponent();

            _UserName = username;

            DataContext = this;

            SubscribeToKeyboard(true);
        }

        public bool AutoClose { get; set; }

        public IAsyncOperation<IUICommand> ShowAsync()
        {
            // Only one pending operation is allowed per popup instance.
            if (_action != null)
            {
                throw new InvalidOperationException();
            }
            
            var window = Window.Current;

            Canvas.SetLeft(Popup, 0);
            Canvas.SetTop(Popup, 0);
            // Covers the whole window, e.g. 1366x768 bounds give a 1366x768 popup and grid.
            UpdateSize();

            Popup.IsOpen = true;

            tbUsername.Text = _UserName;

            // The constructor's username must not be null, since Equals is called on it. An empty
            // name focuses the username box and disables sign-in because both fields start empty;
            // otherwise the password box gets focus.
            if (_UserName.Equals(""))
            {
                tbUsername.Focus(FocusState.Programmatic);

                btSignInButton.IsEnabled = false;
            }
            else
            {
                tbPassword.Focus(FocusState.Programmatic);
            }

            if (ApplicationView.Value == ApplicationViewState.Snapped)
            {
                ApplicationView.TryUnsnap(); 
            }

            return (_action = new ContentPopupShowAsyncOperation());
        }

        public void Close()
        {
            if (_action == null)
            {
                throw new InvalidOperationException();
            }

            Window.Current.SizeChanged -= Current_SizeChanged;

            Popup.IsOpen = false;
            // Completed is invoked without a null check, so the caller must assign it first;
            // _action is cleared only after it returns.
            _action.Close();
            _action = null;
        }

        void UpdateSize()
        {
            Grid.Width = Popup.Width = Window.Current.Bounds.Width;
            Grid.Height = Popup.Height = Window.Current.Bounds.Height;
        }

        void Current_SizeChanged(object sender, Windows.UI.Core.WindowSizeChangedEventArgs e)
        {
            UpdateSize();
        }

        private void btDiscardButton_Click(object sender, RoutedEventArgs e)
        {
            Result = 0;
            Close();
        }

        private void btSignInButton_Click(object sender, RoutedEventArgs e)
        {
            Username = tbUsername.Text;
            Password = tbPassword.Password;

            Result = 1;
            Close();
        }

        private void Grid_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter)
            {
                // Calls the sign-in handler directly, so Enter closes with Result 1 even while the
                // sign-in button is disabled.
                btSignInButton_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Passing false detaches the same handlers; the InputPane's events keep referencing this
        /// control until that is done.
        /// </summary>
        public void SubscribeToKeyboard(bool subscribe)
        {
            input = InputPane.GetForCurrentView();

            if (subscribe)
            {
                input.Showing += ShowingHandler;
                input.Hiding += HidingHandler;
            }
            else
            {
                input.Showing -= ShowingHandler;
                input.Hiding -= HidingHandler;
            }
        }

        private void ShowingHandler(InputPane sender, InputPaneVisibilityEventArgs e)
        {
            // Leaves room above the keyboard, e.g. a 768 high window with a 300 high occluded rect
            // gives 468.
            Grid.Height = Popup.Height = Window.Current.Bounds.Height - input.OccludedRect.Height;
        }

        private void HidingHandler(InputPane sender, InputPaneVisibilityEventArgs e)
        {
            Grid.Height = Popup.Height = Window.Current.Bounds.Height;
        }

        private void tbUsername_TextChanged(object sender, RoutedEventArgs e)
        {
            // Sign-in is enabled only when both fields are non-empty; the password handler applies
            // the same rule, so typing order does not matter.
            if (tbUsername.Text != String.Empty && tbPassword.Password != String.Empty)
                btSignInButton.IsEnabled = true;
            else
                btSignInButton.IsEnabled = false;
        }

        private void tbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (tbPassword.Password != String.Empty && tbUsername.Text != String.Empty)
                btSignInButton.IsEnabled = true;
            else
                btSignInButton.IsEnabled = false;
        }

        /// <summary>
        /// A minimal IAsyncOperation: the popup never calls SetResult or sets Status, Id or
        /// ErrorCode, so GetResults returns null.
        /// </summary>
        private class ContentPopupShowAsyncOperation : IAsyncOperation<IUICommand>
        {
            public AsyncOperationCompletedHandler<IUICommand> Completed { get; set; }

            private IUICommand _result;

            internal void SetResult(IUICommand result)
            {
                _result = result;
            }

            public IUICommand GetResults()
            {
                return _result;
            }

            /// <summary>
            /// Reports Canceled to the handler but neither hides the popup nor clears its _action.
            /// </summary>
            public void Cancel()
            {
                Completed(this, AsyncStatus.Canceled);
            }

            public void Close()
            {
                Completed(this, AsyncStatus.Completed);
            }

            public Exception ErrorCode { get; set; }

            public uint Id { get; set; }

            public AsyncStatus Status { get; set; }
        }
    }
}
