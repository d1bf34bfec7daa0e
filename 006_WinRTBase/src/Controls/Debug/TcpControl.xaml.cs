/*
 * A debug panel that opens a TCP client connection to a host and port the user types, keeping both
 * in the app's local settings between runs. The click handler starts the client under the shared
 * synchronization lock and keeps the handle it returns. The client callbacks clear that handle
 * once the attempt succeeds or fails. On success they hand back this same object as the connection
 * callback target, whose Data and Stopped members only trace their entry.
 */
using System;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections;
using Cynotor.Ng.Connections.Tcp;
using Cynotor.Ng.Connections.Udp;
using Windows.UI.Xaml;
using Cynotor.Ng.Synchronization1;

namespace WinRTBase.Controls.Debug
{
	public sealed partial class TcpControl : IClient, IConnection
	{

		/// <summary>
		/// Handle set by the client Start call; Success or Failed sets it back to null once the
		/// attempt ends.
		/// </summary>
		private object _SystemReferenceTcpClient;

		public TcpControl()
		{
			InitializeComponent();

			// Restores the host and port saved by the connect button, checking each key for null
			// because nothing is stored before the first connect.
			if (Windows.Storage.ApplicationData.Current.LocalSettings.Values["TcpHost"] != null)
				tbHost.Text = Windows.Storage.ApplicationData.Current.LocalSettings.Values["TcpHost"].ToString();

			if (Windows.Storage.ApplicationData.Current.LocalSettings.Values["TcpPort"] != null)
				tbPort.Text = Windows.Storage.ApplicationData.Current.LocalSettings.Values["TcpPort"].ToString();
		}

		#region UI

		private void btnConnect_Click(object sender, RoutedEventArgs e)
		{
			lock (CSynchronization.Instance)
			{
				using (CLogTrace.FunctionEntry("btnConnect_Click"))
				{
					// Both values are saved before the port is parsed, so port text that
					// Convert.ToInt32 rejects is still stored, and the resulting FormatException
					// stops Start from being called.
					Windows.Storage.ApplicationData.Current.LocalSettings.Values["TcpHost"] = tbHost.Text;
					Windows.Storage.ApplicationData.Current.LocalSettings.Values["TcpPort"] = tbPort.Text;

					cynotor.ng.connections.tcp.client.Start(this, null, out _SystemReferenceTcpClient,
						tbHost.Text, Convert.ToInt32(tbPort.Text), DataProtocol.Raw, "");
				}
			}
		}

		#endregion

		#region Interface - IClient

		void IClient.Success(object systemReferenceClient, object clientReferenceClient, object systemReferenceConnection, out IConnection interfaceConnection, ref object clientReferenceConnection)
		{
			using (CLogTrace.FunctionEntry("Success"))
			{
				_SystemReferenceTcpClient = null;
				// Returning this sends the connection's later Data and Stopped callbacks to this
				// control's IConnection members.
				interfaceConnection = this;
			}
		}

		void IClient.Failed(object systemReferenceClient, object clientReferenceSender, string description)
		{
			using (CLogTrace.FunctionEntry("Failed"))
			{
				_SystemReferenceTcpClient = null;
			}
		}

		#endregion
		#region Interface - IConnection

		void IConnection.Data(object systemReference, object clientReference, byte[] data, int offset, int count)
		{
			using (CLogTrace.FunctionEntry("Data"))
			{
			}
		}

		void IConnection.Stopped(object systemReference, object clientReference, bool abnormal, string reason)
		{
			using (CLogTrace.FunctionEntry("Stopped"))
			{
			}
		}

		#endregion
	}

}
