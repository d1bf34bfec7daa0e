/*
 * A debug panel for overriding connection settings, kept in Code.Settings. When loaded it copies
 * the stored override flags and values into checkboxes, text boxes and a connection-type dropdown.
 * A preset dropdown can refill those controls while the panel is open. When unloaded it writes the
 * controls back to Code.Settings. It then sends only the overrides whose checkbox is ticked to the
 * connection through SetConnectionParameters, under the shared lock. Edits therefore take effect
 * only once the control unloads.
 */
using System;
using System.IO;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Cynotor.Ng;
using Cynotor.Ng.LogTrace;

namespace WinRTBase.Controls.Debug
{
    public sealed partial class ConnectionControl : UserControl
    {
        public ConnectionControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Fills every control from the settings, so the panel starts out showing the values that
        /// were last saved.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.cbConnectionServerAddress.IsChecked = Code.Settings.ConnectionServer.UseCustomAddress;
            this.cbConnectionServerPort.IsChecked = Code.Settings.ConnectionServer.UseCustomPort;
            this.cbConnectionType.IsChecked = Code.Settings.ConnectionServer.UseCustomType;
            this.cbVtpProxy.IsChecked = Code.Settings.UseCustomVTPProxy;
            this.cbServiceProcessor.IsChecked = Code.Settings.UseCustomServiceProcessor;

            this.tbConnectionServerAddress.Text = Code.Settings.ConnectionServer.Address;
            // The port is shown as text and is parsed back with Convert.ToInt32 on unload, so the
            // text box must stay numeric.
            this.tbConnectionServerPort.Text = Code.Settings.ConnectionServer.Port.ToString();
            this.tbVtpProxy.Text = Code.Settings.CustomVTPProxy;
            this.tbServiceProcessor.Text = Code.Settings.CustomServiceProcessor;

            // The dropdown order TCP, TCP SSL, VTP must match these indices and the switch in
            // UserControl_Unloaded; any other type throws here.
            switch (Code.Settings.ConnectionServer.Type)
            {
                case Cynotor.Vccb.Connection.ConnectionTypeEnum.Tcp:
                    this.ddConnectionType.SelectedIndex = 0;
                    break;
                case Cynotor.Vccb.Connection.ConnectionTypeEnum.Ssl:
                    this.ddConnectionType.SelectedIndex = 1;
                    break;
                case Cynotor.Vccb.Connection.ConnectionTypeEnum.Vtp:
                    this.ddConnectionType.SelectedIndex = 2;
                    break;
                default:
                    throw new InvalidDataException("This selected index is not valid");
            }
        }
        /// <summary>
        /// Mirrors UserControl_Loaded. The controls are saved first, and the stored settings are
        /// then pushed to the live connection.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each checkbox must be checked or unchecked rather than indeterminate, because
            // IsChecked is a bool? and reading .Value on a null state throws
            // InvalidOperationException.
            Code.Settings.ConnectionServer.UseCustomAddress = this.cbConnectionServerAddress.IsChecked.Value;
            Code.Settings.ConnectionServer.UseCustomPort = this.cbConnectionServerPort.IsChecked.Value;
            Code.Settings.ConnectionServer.UseCustomType = this.cbConnectionType.IsChecked.Value;
            Code.Settings.UseCustomVTPProxy = this.cbVtpProxy.IsChecked.Value;
            Code.Settings.UseCustomServiceProcessor = this.cbServiceProcessor.IsChecked.Value;

            Code.Settings.ConnectionServer.Address = this.tbConnectionServerAddress.Text;
            // Text such as "1722" becomes 1722, while non-numeric text throws FormatException. Any
            // settings written above this line stay saved if that happens.
            Code.Settings.ConnectionServer.Port = Convert.ToInt32(this.tbConnectionServerPort.Text);
            var index = this.ddConnectionType.SelectedIndex;
            // With no selection the index is -1, which reaches the default case and throws. By
            // then the flags, address and port have already been saved.
            switch (index)
            {
                case 0:
                    Code.Settings.ConnectionServer.Type = Cynotor.Vccb.Connection.ConnectionTypeEnum.Tcp;
                    break;
                case 1:
                    Code.Settings.ConnectionServer.Type = Cynotor.Vccb.Connection.ConnectionTypeEnum.Ssl;
                    break;
                case 2:
                    Code.Settings.ConnectionServer.Type = Cynotor.Vccb.Connection.ConnectionTypeEnum.Vtp;
                    break;
                default:
                    throw new InvalidDataException("This selected index is not valid");
            }

            Code.Settings.CustomVTPProxy = this.tbVtpProxy.Text;
            Code.Settings.CustomServiceProcessor = this.tbServiceProcessor.Text;
            // The shared synchronization lock is held for the whole apply step, and the using
            // block wraps it in a function-entry trace scope.
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry())
            {
                // Each parameter stays null unless its checkbox is ticked, and null means "no
                // override". For example, if UseCustomPort is false, server_port stays null even
                // though a Port value was saved.
                String  vtp_proxy = null;

                String server_address               = null;
                int?    server_port                 = null;
                Cynotor.Vccb.Connection.ConnectionTypeEnum?  server_type                = null;
                String service_processor            = null;
                if (Code.Settings.ConnectionServer.UseCustomAddress)   server_address = Code.Settings.ConnectionServer.Address;
                if (Code.Settings.ConnectionServer.UseCustomPort)      server_port    = Code.Settings.ConnectionServer.Port;
                if (Code.Settings.ConnectionServer.UseCustomType)      server_type    = Code.Settings.ConnectionServer.Type;

                if (Code.Settings.UseCustomVTPProxy)                    vtp_proxy = Code.Settings.CustomVTPProxy;
                if (Code.Settings.UseCustomServiceProcessor) service_processor = Code.Settings.CustomServiceProcessor;

                // Order: address, port, type, VTP proxy, service processor.
                Cynotor.Vccb.vccb.connection.SetConnectionParameters(server_address, server_port, server_type, vtp_proxy, service_processor);
            }
        }

        /// <summary>
        /// Applies a preset to the controls only; nothing reaches the settings until unload. None
        /// of the presets touch the service processor checkbox or its text.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry())
            {
                // Preset 0 unticks four override checkboxes and leaves their text as it is.
                // Presets 1 to 3 each tick address, port and type, pick dropdown index 0 (TCP) and
                // untick the VTP proxy. Any other index changes nothing.
                switch (this.cbPresets.SelectedIndex)
                {
                    case 0:
                        this.cbConnectionServerAddress.IsChecked = false;
                        this.cbConnectionServerPort.IsChecked = false;
                        this.cbConnectionType.IsChecked = false;
                        this.cbVtpProxy.IsChecked = false;
                        break;
                    case 1:
                        this.cbConnectionServerAddress.IsChecked = true;
                        this.tbConnectionServerAddress.Text = "203.0.113.10";
                        this.cbConnectionServerPort.IsChecked = true;
                        // The port is stored as text here and is parsed by Convert.ToInt32 when
                        // the control unloads.
                        this.tbConnectionServerPort.Text = "443";
                        this.cbConnectionType.IsChecked = true;
                        this.ddConnectionType.SelectedIndex = 0;
                        this.cbVtpProxy.IsChecked = false;
                        break;
                    case 2:
                        this.cbConnectionServerAddress.IsChecked = true;
                        this.tbConnectionServerAddress.Text = "203.0.113.20";
                        this.cbConnectionServerPort.IsChecked = true;
                        this.tbConnectionServerPort.Text = "443";
                        this.cbConnectionType.IsChecked = true;
                        this.ddConnectionType.SelectedIndex = 0;
                        this.cbVtpProxy.IsChecked = false;
                        break;
                    case 3:
                        // Recommended for Local
                        this.cbConnectionServerAddress.IsChecked = true;
                        this.tbConnectionServerAddress.Text = "local-server.example";
                        this.cbConnectionServerPort.IsChecked = true;
                        this.tbConnectionServerPort.Text = "1722";
                        this.cbConnectionType.IsChecked = true;
                        this.ddConnectionType.SelectedIndex = 0;
                        this.cbVtpProxy.IsChecked = false;
                        break;
                }
            }
        }
    }
}
