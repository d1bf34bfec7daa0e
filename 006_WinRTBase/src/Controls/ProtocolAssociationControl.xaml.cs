/*
 * Offers two buttons that open the system app picker for the sms: and tel: URI schemes, so the
 * user can choose an app to handle each one. Each click builds LauncherOptions with the picker
 * placed just below the clicked button. The button text is composed once in the constructor and
 * bound through DataContext.
 */
using System;
using static cynotor;
using Windows.Foundation;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace WinRTBase.Controls
{
	public sealed partial class ProtocolAssociationControl : UserControl
	{
		public string AssociateSms { get; set; }

		public string AssociateTel { get; set; }

		public ProtocolAssociationControl()
		{
			InitializeComponent();
			// The labels are built from ng.ApplicationName once at construction and do not change
			// afterwards.
			AssociateSms = "Associate (sms) link with " + ng.ApplicationName;
			AssociateTel = "Associate (tel) link with " + ng.ApplicationName;
			this.DataContext = this;
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		private async void btSmsProtocolAssociation_Click(object sender, RoutedEventArgs e)
		{
			var point = GetOpenWithPosition(btSmsProtocolAssociation);
			var o = new LauncherOptions();
			// Asks for the app chooser instead of launching a default handler directly.
			o.DisplayApplicationPicker = true;
			o.UI.InvocationPoint = point;
			o.UI.PreferredPlacement = Placement.Below;
			// Only the bare scheme is passed, and the launch result is not used.
			await Launcher.LaunchUriAsync(new Uri("sms:"), o);
		}

		private async void btTelProtocolAssociation_Click(object sender, RoutedEventArgs e)
		{
			var point = GetOpenWithPosition(btTelProtocolAssociation);
			var o = new LauncherOptions();
			o.DisplayApplicationPicker = true;
			o.UI.InvocationPoint = point;
			o.UI.PreferredPlacement = Placement.Below;
			await Launcher.LaunchUriAsync(new Uri("tel:"), o);
		}

		private Point GetOpenWithPosition(FrameworkElement element)
		{
			// Converts the button's top-left corner to window coordinates and moves it to the
			// bottom edge, e.g. a button at (100,50) that is 40 high gives (100,90).
			var p = element.TransformToVisual(null).TransformPoint(new Point());
			p.Y += element.ActualHeight;
			return p;
		}
	}
}
