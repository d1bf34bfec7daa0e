/*
 * A debug control whose button starts an auto-login while holding the shared synchronization lock.
 * The completion handler only writes a trace entry. A helper can show a dialog with a single OK
 * button.
 */
using System;
using Cynotor.Ng.Connections.AutoLogin;
using Cynotor.Ng.LogTrace;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WinRTBase.Controls.Debug
{
	public sealed partial class AutoLoginControl : UserControl
	{
        #region MessageBoxRT
        /// <summary>
        /// Async void, so callers continue before the dialog is dismissed; the OK handler only sets
        /// a local variable.
        /// </summary>
        private async void MessageBoxRT(String Title, String Content)
        {
            String OK = "OK";
            Boolean? result = null;

            MessageDialog dialog = new MessageDialog(Content, Title);

            dialog.Commands.Add(new UICommand(
                OK,
                new UICommandInvokedHandler((cmd) => result = true)
                )
            );

            await dialog.ShowAsync();
        }
        #endregion

		public AutoLoginControl()
		{
			this.InitializeComponent();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			lock ( cynotor.ng.synchronization )
			{
				using ( CLogTrace.FunctionEntry(0, null, "Button_Click") )
				{
					AutoLogin autologin = new AutoLogin("testuser", "3", 500);

					// Subscribes before Start so that an early completion still reaches the
					// handler.
					autologin.AutoLoginCompleted += new EventHandler<AutoLogin.AutoLoginEventArgs>(autologin_AutoLoginCompleted);

					autologin.Start();
				}
			}
		}

		void autologin_AutoLoginCompleted(object sender, AutoLogin.AutoLoginEventArgs e)
		{
			using ( CLogTrace.FunctionEntry( 0, null, "autologin_AutoLoginCompleted" ) )
			{
			}
		}
	}
}
