/*
 * A debug panel that starts a UDP endpoint for a host and port the user types, keeping both in the
 * app's local settings between runs. The click handler starts the endpoint under the shared
 * synchronization lock and stores the returned handle. When the Up callback fires, it sends one
 * buffer through that handle; the Down and Data callbacks only trace their entry.
 */
using System;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Udp;
using Cynotor.Ng.Synchronization1;
using Windows.UI.Xaml;

namespace WinRTBase.Controls.Debug
{
	public sealed partial class UdpControl : IUdp
	{

		/// <summary>
		/// Handle filled by udp.Start and used by Up as the send target; no code here ever clears
		/// it.
		/// </summary>
		private object _SystemReferenceUdp;

		public UdpControl()
		{
			InitializeComponent();

			// Each key is checked for null because nothing is stored until the connect button has
			// been pressed once.
			if (Windows.Storage.ApplicationData.Current.LocalSettings.Values["UdpHost"] != null)
				tbHost.Text = Windows.Storage.ApplicationData.Current.LocalSettings.Values["UdpHost"].ToString();

			if (Windows.Storage.ApplicationData.Current.LocalSettings.Values["UdpPort"] != null)
				tbPort.Text = Windows.Storage.ApplicationData.Current.LocalSettings.Values["UdpPort"].ToString();
		}

		#region UI

		private void btnConnect_Click(object sender, RoutedEventArgs e)
		{
			lock (CSynchronization.Instance)
			{
				using (CLogTrace.FunctionEntry("btnConnect_Click"))
				{
					Windows.Storage.ApplicationData.Current.LocalSettings.Values["UdpHost"] = tbHost.Text;
					Windows.Storage.ApplicationData.Current.LocalSettings.Values["UdpPort"] = tbPort.Text;

					cynotor.ng.connections.udp.Start(this, null, out _SystemReferenceUdp,
						tbHost.Text, Convert.ToInt32(tbPort.Text));
				}
			}
		}

		#endregion

		#region Interface - IUdp

		void IUdp.Up(object systemReference, object clientReference)
		{
			using (CLogTrace.FunctionEntry("Up"))
			{
				// A new byte array is zero-filled, so each Up sends 20 zero bytes.
				byte[] Data= new byte[20];
				cynotor.ng.connections.udp.Send(_SystemReferenceUdp, Data, 20);
			}
		}

		void IUdp.Down(object systemReference, object clientReference, string description)
		{
			using (CLogTrace.FunctionEntry("Down"))
			{
			}
		}

		void IUdp.Data(object systemReference, object clientReference, byte[] Data, int DataSize)
		{
			using (CLogTrace.FunctionEntry("Data"))
			{
			}
		}

		#endregion
	}

}
