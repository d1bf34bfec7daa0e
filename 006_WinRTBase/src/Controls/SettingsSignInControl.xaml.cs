/*
 * A settings panel that signs the user in or out of the account, either with a username and
 * password or through Facebook, and mirrors the account's sign-in state. Loaded fills the boxes
 * from Settings, with the stored password hash standing in for the password, and attaches the
 * account and input change handlers. The state handler moves work onto the UI thread to update the
 * status text, the SignIn/Cancel buttons and the "Busy"/"Normal" visual state. A flag records
 * whether the password box still holds the stored hash, so signing in reuses that hash instead of
 * hashing it again. Most handlers take the shared synchronization lock first.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using WinRTBase.Code;
using System;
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
using Windows.UI.Popups;
using Windows.ApplicationModel.Resources;
using Windows.System;
using Windows.Networking.PushNotifications;



namespace WinRTBase.Controls
{
	public sealed partial class SettingsSignInControl : UserControl
	{
		/// <summary>
		/// Raised with null event args just before a username/password logon, and only on that
		/// path; the Facebook path does not raise it.
		/// </summary>
		public delegate void LoginAttemptedHandler(Object sender, RoutedEventArgs e);
		public event LoginAttemptedHandler LoginAttempted;

		/// <summary>
		/// True while the password box holds Settings.PasswordHash rather than text the user typed.
		/// Loaded sets it and any password edit clears it.
		/// </summary>
		private bool _PasswordBoxIsFilledWithPasswordHash = false;
		/// <summary>
		/// Points at whichever instance ran Loaded most recently.
		/// </summary>
		public static SettingsSignInControl settingsSignInControl;

		public SettingsSignInControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Reads and writes the password box directly. Once the box has been filled from the stored
		/// hash, reading this returns that hash, not the user's password.
		/// </summary>
		public string UserPassword
		{
			get { return tbPassword.Password; }
			set { tbPassword.Password = value; }
		}

		/// <summary>
		/// Gates SetFocus. As an auto property it starts false, so SetFocus moves no focus until a
		/// caller sets it.
		/// </summary>
		public bool FocusAllowed
		{
			get;
			set;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(CLogLevel.ExtremeDebug))
				{
					SettingsSignInControl.settingsSignInControl = this;
					this.tbUsername.Text = Settings.Username;
					// A non-empty stored hash is shown in the password box so the user need not
					// retype the password; the flag marks it as already hashed.
					if (Settings.PasswordHash != string.Empty)
					{
						tbPassword.Password = Settings.PasswordHash;
						_PasswordBoxIsFilledWithPasswordHash = true;
					}
					else
					{
						_PasswordBoxIsFilledWithPasswordHash = false;
					}
					// The change handlers are attached only after the boxes are filled, so filling
					// them here cannot run those handlers and clear the flag.
					vccb.account.StateChanged += account_StateChanged;
					this.tbUsername.TextChanged += this.tbUsername_TextChanged;
					this.tbPassword.PasswordChanged += this.tbPassword_PasswordChanged;
					SetFocus();
				}
			}
		}

		/// <summary>
		/// Handles the account's state change events
		/// </summary>
		void account_StateChanged(object sender, CAccount.StateChangedEventArgs e)
		{
			// Picked by the switch below and applied as the visual state name by the second
			// dispatched call.
			String newState = "";
			using (CLogTrace.FunctionEntry(CLogLevel.ExtremeDebug))
			{
				// Run it on the UI thread and return immediately
				UIDispatcher.ExecuteAsync(() =>
				{
					// The lock is taken inside the dispatched lambda, so it is held on the UI
					// thread while the controls change, not on the thread that raised the event.
					lock (cynotor.ng.synchronization)
					{
						using (CLogTrace.FunctionEntry(CLogLevel.ExtremeDebug))
						{
							switch (e.NewState)
							{
								case CAccount.StateChangedEventArgs.StateEnum.SigningIn:
									this.tblLogonStatus.Text = "Signing in";
									newState = "Busy";
									this.Cancel.IsEnabled = true;
									this.SignIn.IsEnabled = false;
									CLogTrace.Instance.Trace("State changed into signingIn");
									break;
								case CAccount.StateChangedEventArgs.StateEnum.SignedIn:
									this.tblLogonStatus.Text = "Signed in";
									newState = "Busy";
									this.Cancel.IsEnabled = false;
									this.SignIn.IsEnabled = true;
									// Once signed in, the caller id from Settings is pushed to the
									// account.
									vccb.account.CallerId = Settings.CallerId;

									CLogTrace.Instance.Trace("State changed into signedIn");
									break;
								case CAccount.StateChangedEventArgs.StateEnum.Null:
									this.tblLogonStatus.Text = "";
									newState = "Normal";
									this.Cancel.IsEnabled = false;
									// In the Null state SignIn follows the same rule as the text
									// change handlers: enabled only when both boxes are non-empty.
									if ((this.tbUsername.Text != String.Empty) && (this.tbPassword.Password != String.Empty))
									{
										this.SignIn.IsEnabled = true;
									}
									else
									{
										this.SignIn.IsEnabled = false;
									}
									CLogTrace.Instance.Trace("State changed into NULL");
									break;
								default:
									this.tblLogonStatus.Text = "";
									newState = "Normal";
									this.Cancel.IsEnabled = false;
									this.SignIn.IsEnabled = true;
									CLogTrace.Instance.Trace("State changed into unknown");
									break;
							}
						}
					}
				});
			}

			// Moves the control into the visual state chosen in the switch, on the UI thread.
			UIDispatcher.ExecuteAsync(() =>
			{
				VisualStateManager.GoToState(this, newState, true);
			});
		}

		private void btnLogon_Click(Object sender, RoutedEventArgs e)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(CLogLevel.ExtremeDebug))
				{
					// Neither signing in nor signed in means this click starts a logon. Otherwise
					// it signs off, but only if the account reports it is logged on.
					if (vccb.state.AccountState != Cynotor.Vccb.State.AccountStateEnum.SigningIn &&
						vccb.state.AccountState != Cynotor.Vccb.State.AccountStateEnum.SignedIn)
					{
						// Not connected/connecting
						this.SignIn.IsEnabled = true;
						if (String.IsNullOrEmpty(this.tbUsername.Text) || String.IsNullOrEmpty(this.tbPassword.Password))
						{
							this.tblLogonStatus.Text = "Wrong username/password";
							cynotor.ng.logtrace.Trace("Wrong username/password");
						}
						else
						{
							LoginAttempted(this, null);
							Settings.Username = this.tbUsername.Text;
							// Only update the PasswordHash value if the PasswordBox password was changed
							if (!_PasswordBoxIsFilledWithPasswordHash)
							{
								// Stored as the lowercase MD5 hash of the typed password. If the
								// box still holds the stored hash, the flag is true and that hash
								// is sent to Logon unchanged.
								Settings.PasswordHash = cynotor.ng.encryption.md5.Get(this.tbPassword.Password).Hash.ToLower();
							}
							vccb.account.Logon(Settings.Username, Settings.PasswordHash);
							VisualStateManager.GoToState(this, "Busy", true);
							cynotor.ng.logtrace.Trace("Connecting...");
						}
					}
					else if (vccb.account.IsLoggedOn)
					{
						// Logging off/in
						this.tblLogonStatus.Text = "Logging off...";
						vccb.account.Logoff();
						cynotor.ng.logtrace.Trace("Logging off...");
					}
					// Runs after either branch, so the stored hash is refreshed from typed text
					// even when the click only signed off.
					if (!_PasswordBoxIsFilledWithPasswordHash)
					{
						Settings.PasswordHash = cynotor.ng.encryption.md5.Get(this.tbPassword.Password).Hash.ToLower();
					}
				}
			}
		}

		private void btnFacebookLogon_Click(Object sender, RoutedEventArgs e)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(CLogLevel.ExtremeDebug))
				{
					if (vccb.state.AccountState != Cynotor.Vccb.State.AccountStateEnum.SigningIn &&
						vccb.state.AccountState != Cynotor.Vccb.State.AccountStateEnum.SignedIn)
					{
						// Not connected/connecting
						this.SignIn.IsEnabled = true;
						// Starts the Facebook logon instead of Logon. Neither the username nor the
						// hash is touched.
						CSocialMedia.Instance.FacebookLogon();
						VisualStateManager.GoToState(this, "Busy", true);
						cynotor.ng.logtrace.Trace("Connecting...");
					}
					else if (vccb.account.IsLoggedOn)
					{
						// Logging off/in
						this.tblLogonStatus.Text = "Logging off...";
						vccb.account.Logoff();
						cynotor.ng.logtrace.Trace("Logging off...");
					}
				}
			}
		}

		private void Cancel_Click(Object sender, RoutedEventArgs e)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(CLogLevel.ExtremeDebug))
				{
					// Asks the account to stop an ongoing logon. The StateChanged handler then
					// updates the buttons.
					vccb.account.CancelLogon();
				}
			}
		}

		private void tbUsername_TextChanged(Object sender, TextChangedEventArgs e)
		{
			if ((this.tbUsername.Text != String.Empty) && (this.tbPassword.Password != String.Empty))
			{
				this.SignIn.IsEnabled = true;
			}
			else
			{
				this.SignIn.IsEnabled = false;
			}
			// Clearing the username also clears the password box, so a password is never kept
			// without a username.
			if ((this.tbUsername.Text == String.Empty) && (this.tbPassword.Password != String.Empty))
			{
				this.tbPassword.Password = String.Empty;
			}
		}

		private void tbPassword_PasswordChanged(Object sender, RoutedEventArgs e)
		{
			// Any edit means the box no longer holds the stored hash, so the next sign-in hashes
			// the new text.
			_PasswordBoxIsFilledWithPasswordHash = false;
			if ((this.tbUsername.Text != String.Empty) && (this.tbPassword.Password != String.Empty))
			{
				this.SignIn.IsEnabled = true;
			}
			else
			{
				this.SignIn.IsEnabled = false;
			}
		}

		private void LayoutRoot_KeyDown(object sender, KeyRoutedEventArgs e)
		{
			// Enter anywhere inside the layout root acts like the sign-in button. Marking it
			// Handled stops the key from routing further.
			if (e.Key == VirtualKey.Enter)
			{
				btnLogon_Click(sender, e);
				e.Handled = true;
			}
			// Re-checks Caps Lock on every key, since a key press may have toggled it.
			CapsLockToolTip();
		}

		private void tbPassword_Focus(Object sender, RoutedEventArgs e)
		{
			CapsLockToolTip();
		}

		private void CapsLockToolTip()
		{
			// The tooltip opens only when the Caps Lock toggle bit (Locked) is set and the
			// password box has focus of any kind.
			if ((Window.Current.CoreWindow.GetKeyState(VirtualKey.CapitalLock) & Windows.UI.Core.CoreVirtualKeyStates.Locked) == Windows.UI.Core.CoreVirtualKeyStates.Locked &&
				tbPassword.FocusState != FocusState.Unfocused)
			{
				CapsLockIsOn.IsEnabled = true;
				CapsLockIsOn.IsOpen = true;
			}
			else
			{
				if ((Window.Current.CoreWindow.GetKeyState(VirtualKey.CapitalLock) & Windows.UI.Core.CoreVirtualKeyStates.Locked) != Windows.UI.Core.CoreVirtualKeyStates.Locked ||
					tbPassword.FocusState == FocusState.Unfocused)
				{
					CapsLockIsOn.IsEnabled = false;
					CapsLockIsOn.IsOpen = false;
				}
			}
		}

		private async void btnSignup_Click(Object sender, RoutedEventArgs e)
		{
			Uri uri;
			lock (cynotor.ng.synchronization)
			{
				// The sign-up address is built by formatting the application name into a web URL.
				uri = new Uri(String.Format("http://www.{0}.com", cynotor.ng.ApplicationName));
			}
			var success = await Windows.System.Launcher.LaunchUriAsync(uri);
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(CLogLevel.ExtremeDebug))
				{
					// Detaches from the account so it stops calling into this control once it is
					// unloaded.
					vccb.account.StateChanged -= this.account_StateChanged;
					this.tbPassword.PasswordChanged -= this.tbPassword_PasswordChanged;
				}
			}
		}

		public void SetFocus()
		{
			using (CLogTrace.FunctionEntry(CLogLevel.ExtremeDebug))
			{
				if (this.FocusAllowed == true)
				{
					// Focus goes to the username box when no username is saved, to the password
					// box when a username but no hash is saved, and nowhere when both are saved.
					if (WinRTBase.Code.Settings.Username == String.Empty)
					{
						this.tbUsername.Focus(FocusState.Keyboard);
					}
					else
					{
						if (WinRTBase.Code.Settings.PasswordHash == String.Empty)
						{
							this.tbPassword.Focus(FocusState.Keyboard);
						}
					}
				}
			}
		}



	}
}
