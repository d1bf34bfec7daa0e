/*
 * Shows a full-window popup with Ok and Cancel buttons and hands the caller a hand-built
 * IAsyncOperation that completes when either button closes the popup. ShowAsync and Close must
 * alternate: ShowAsync throws if an operation is already pending, and Close throws if none is.
 * While the popup is open, the control follows window resizes and the on-screen keyboard,
 * shrinking the height by the keyboard's covered area. The chosen button is stored in Result
 * before Close raises Completed, so a completion handler can read it.
 */
using System;
using Windows.Foundation;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace WinRTBase.Controls
{
	public sealed partial class OkCancelPopupControl : UserControl
	{
		public enum EResult
		{
			Cancel = 0x0,
			Ok = 0x1,
		}

		public string Title { get; set; }

		public string Message { get; set; }

		/// <summary>
		/// Non-null exactly between ShowAsync and Close, which is how both methods detect a call
		/// made out of order.
		/// </summary>
		OkCancelPopupControl.ContentPopupShowAsyncOperation _Action;
		
		/// <summary>
		/// Set by the button handlers before Close raises Completed, so read it inside the
		/// completion handler rather than through GetResults.
		/// </summary>
		public OkCancelPopupControl.EResult Result;

		public OkCancelPopupControl(string title, string message)
		{
			this.InitializeComponent();
			this.Title = title;
			this.Message = message;
			// Lets the XAML bind Title and Message to this instance.
			this.DataContext = this;
		}

		/// <summary>
		/// Kept from the last SubscribeToInputPane call so ShowingHandler can read OccludedRect.
		/// </summary>
		InputPane input;

		public IAsyncOperation<IUICommand> ShowAsync()
		{
			if (this._Action != null)
			{
				throw new InvalidOperationException();
			}

			// Pins the popup to the top-left corner so that sizing it to the window bounds covers
			// the whole window.
			Canvas.SetLeft(this.Popup, 0);
			Canvas.SetTop(this.Popup, 0);

			Window.Current.SizeChanged += this.Current_SizeChanged;

			this.SubscribeToInputPane(true);

			this.UpdateSize();

			this.Popup.IsOpen = true;
			// Cancel gets the initial focus.
			btnCancel.Focus(Windows.UI.Xaml.FocusState.Programmatic);

			if (ApplicationView.Value == ApplicationViewState.Snapped) { ApplicationView.TryUnsnap(); };
			return this._Action = new OkCancelPopupControl.ContentPopupShowAsyncOperation();
		}

		public void Close()
		{
			if (this._Action == null)
			{
				throw new InvalidOperationException();
			}

			// Handlers are detached in reverse of ShowAsync so a later ShowAsync does not attach
			// them twice.
			Window.Current.SizeChanged -= this.Current_SizeChanged;

			this.SubscribeToInputPane(false);

			this.Popup.IsOpen = false;
			// Completed fires while _Action is still set, so a handler that calls ShowAsync again
			// here gets InvalidOperationException.
			this._Action.Close();
			this._Action = null;
		}

		void UpdateSize()
		{
			this.Popup.Width = this.Grid.Width = Window.Current.Bounds.Width;
			this.Popup.Height = this.Grid.Height = Window.Current.Bounds.Height;
		}

		void Current_SizeChanged(object sender, Windows.UI.Core.WindowSizeChangedEventArgs e)
		{
			this.UpdateSize();
		}

		void Grid_KeyDown(object sender, Windows.UI.Xaml.Input.KeyRoutedEventArgs e)
		{
			// Enter picks Cancel and is marked handled so it does not reach other handlers.
			if (e.Key == Windows.System.VirtualKey.Enter)
			{
				this.btnCancel_Click(sender, e);
				e.Handled = true;
			}
		}

		public void SubscribeToInputPane(bool subscribe)
		{
			//more info//http://msdn.microsoft.com/en-us/library/windows/apps/jj663214.aspx
			input = InputPane.GetForCurrentView();

			if (subscribe)
			{
				input.Showing += this.ShowingHandler;
				input.Hiding += this.HidingHandler;
			}
			else
			{
				input.Showing -= this.ShowingHandler;
				input.Hiding -= this.HidingHandler;
			}
		}

		/// <summary>
		/// Example: a 768-high window with a keyboard covering 300 leaves 468 for the popup and
		/// grid.
		/// </summary>
		private void ShowingHandler(InputPane sender, InputPaneVisibilityEventArgs e)
		{
			// Adjust content
			this.Popup.Height = this.Grid.Height = Window.Current.Bounds.Height - input.OccludedRect.Height;
		}

		private void HidingHandler(InputPane sender, InputPaneVisibilityEventArgs e)
		{
			// Adjust content
			this.Popup.Height = this.Grid.Height = Window.Current.Bounds.Height;
		}


		/// <summary>
		/// Status, Id and ErrorCode are not set by this control, so the Completed callback is the
		/// only completion signal a caller gets.
		/// </summary>
		class ContentPopupShowAsyncOperation : IAsyncOperation<IUICommand>
		{
			private IUICommand _result;

			public AsyncOperationCompletedHandler<IUICommand> Completed { get; set; }

			internal void SetResult(IUICommand result)
			{
				this._result = result;
			}

			public IUICommand GetResults()
			{
				return this._result;
			}

			/// <summary>
			/// Cancel reports Canceled through the same Completed callback that Close uses.
			/// </summary>
			public void Cancel()
			{
				this.Completed(this, AsyncStatus.Canceled);
			}

			public void Close()
			{
				this.Completed(this, AsyncStatus.Completed);
			}

			public Exception ErrorCode { get; set; }

			public uint Id { get; set; }

			public AsyncStatus Status { get; set; }
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			Result = EResult.Ok;
			this.Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Result = EResult.Cancel;
			this.Close();
		}
	}
}
