/*
 * A keypad button that reports a short press as KeyClick and a press held for one second as
 * KeyHold. Pressing the pointer starts a 1000 ms timer, and releasing it cancels the timer. If the
 * timer expires first, the FromHold flag is set and KeyHold is raised on the UI thread. FromHold
 * then makes the next Button_Click return without raising KeyClick, and it keeps Button_Hold from
 * raising KeyHold a second time. The pointer handlers are attached with handledEventsToo, so they
 * still run after the button marks those events handled.
 */
using Windows.Media.Core;
using Windows.Media.Playback;
using Cynotor.Ng.LogTrace;
using WinRTBase.Code;
using Cynotor.Ng.TimersV2;
using Cynotor.Ng.Synchronization1;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml;

namespace WinRTBase.Controls
{
	public partial class KeyControl : ITimers
	{
		public delegate void KeyClickHandler(object sender, RoutedEventArgs e);
		public delegate void KeyHoldHandler(object sender, RoutedEventArgs e);

		public event KeyClickHandler KeyClick;
		public event KeyHoldHandler KeyHold;

		public KeyControl()
		{
			InitializeComponent();
		}

		#region Properties

		public string Digit
		{
			get => tbDigit.Text;
			set => tbDigit.Text = value;
		}

		public double DigitSize
		{
			get => tbDigit.FontSize;
			set => tbDigit.FontSize = value;
		}

		public Thickness DigitMargin
		{
			get => tbDigit.Margin;
			set => tbDigit.Margin = value;
		}

		public string Chars
		{
			get => tbChars.Text;
			set => tbChars.Text = value;
		}

		public bool PlayDTMFTones { get; set; }

		#endregion

		#region Private

		/// <summary>
		/// Set once a hold has been reported; only the next Button_Click clears it, and that click
		/// is swallowed.
		/// </summary>
		private bool FromHold = false;

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (FromHold)
			{
				FromHold = false;
				return;
			}

			if (KeyClick != null)
				this.KeyClick(this, e);
		}

		private void Button_Hold(object sender, RoutedEventArgs e)
		{
			if (KeyHold != null && !FromHold)
			{
				FromHold = true;
				this.KeyHold(this, e);
			}
		}

		public string KeySound { get; set; }
		#endregion

		private void btTheButton_PointerPressed(object sender, PointerRoutedEventArgs e)
		{
			lock (CSynchronization.Instance)
			{
				// 1 * 1000 ms is the hold threshold. The pointer event args go in as the timer's
				// client reference and come back in Expired.
				cynotor.ng.timersv2.Start(1 * 1000, this, e, out _TimerSystemReference);
			}
		}

		private void btTheButton_PointerReleased(object sender, PointerRoutedEventArgs e)
		{
			lock (CSynchronization.Instance)
			{
				if (_TimerSystemReference != null)
				{
					cynotor.ng.timersv2.Cancel(_TimerSystemReference);
					_TimerSystemReference = null;
				}
			}
		}

		object _TimerSystemReference;
		void ITimers.Expired(object SystemReference, object ClientReference)
		{
			// Cleared first so that a later pointer release does not try to cancel a timer that
			// has already fired.
			_TimerSystemReference = null;

			if (FromHold)
				return;
			FromHold = true;
			PointerRoutedEventArgs e = ClientReference as PointerRoutedEventArgs;
			// The timer callback does not raise KeyHold directly; it queues ExecuteKeyHold on
			// UIDispatcher.
			UIDispatcher.ExecuteAsync(() => { ExecuteKeyHold(e); });
		}

		public void ExecuteKeyHold(PointerRoutedEventArgs e)
		{
			if (KeyHold != null)
				this.KeyHold(this, e);
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			btTheButton.AddHandler(PointerPressedEvent, new PointerEventHandler(btTheButton_PointerPressed), true);
			btTheButton.AddHandler(PointerReleasedEvent, new PointerEventHandler(btTheButton_PointerReleased), true);
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			btTheButton.RemoveHandler(PointerPressedEvent, new PointerEventHandler(btTheButton_PointerPressed));
			btTheButton.RemoveHandler(PointerReleasedEvent, new PointerEventHandler(btTheButton_PointerReleased));
		}

	}
}
