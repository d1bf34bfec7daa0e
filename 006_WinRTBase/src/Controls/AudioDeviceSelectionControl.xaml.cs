/*
 * Lists the audio render devices and saves the one the user picks as Settings.RenderDeviceId. The
 * constructor starts an asynchronous enumeration that fills a bound collection, while item clicks,
 * radio-button checks and list selection changes all pass their item to StoreDevice, which writes
 * under a shared lock.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Windows.Devices.Enumeration;
using Windows.Media.Capture;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Cynotor.Ng.LogTrace;
using WinRTBase.Code;


namespace WinRTBase.Controls
{
    /// <summary>Lists the available audio render devices</summary>
    public sealed partial class AudioDeviceSelectionControl : UserControl
    {
        private DeviceInformationCollection devInfoCollectionCapture;
        private DeviceInformationCollection devInfoCollectionRender;

        /// <summary>
        /// The ObservableCollection tells bound views about each Add, so devices can be added after
        /// binding.
        /// </summary>
        ObservableCollection<DeviceInformation> devices = new ObservableCollection<DeviceInformation>();

        /// <summary>Constructor</summary>
        public AudioDeviceSelectionControl()
        {
            InitializeComponent();
            // SetDevices is async void, so the constructor returns before any device is listed.
            SetDevices();
        }

        private void ItemClick(object sender, ItemClickEventArgs e)
        {
            StoreDevice(e.ClickedItem as DeviceInformation);
        }

        private void rbPhoneNr_Checked(object sender, RoutedEventArgs e)
        {
            // Each radio button's DataContext is the device item it was generated for.
            StoreDevice((sender as RadioButton).DataContext as DeviceInformation);
        }

        private void lbPhoneNumbers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StoreDevice(lbPhoneNumbers.SelectedItem as DeviceInformation);
        }

        /// <summary>
        /// Saves the chosen render device in the settings, as AudioDeviceControl does; a cleared
        /// selection saves nothing.
        /// </summary>
        private void StoreDevice(DeviceInformation device)
        {
            // Locking the shared object keeps this settings write from running at the same time as
            // other code that locks it.
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // The "as" casts give null for a cleared selection or a non-device item, and
                    // null is skipped.
                    if (device != null)
                    {
                        Settings.RenderDeviceId = device.Id;
                    }
                }
            }
        }

        async private void SetDevices()
        {
            devInfoCollectionCapture = await DeviceInformation.FindAllAsync(DeviceClass.AudioCapture);
            devInfoCollectionRender = await DeviceInformation.FindAllAsync(DeviceClass.AudioRender);

            foreach (DeviceInformation deviceInformation in devInfoCollectionRender)
            {
                devices.Add(deviceInformation);
            }

            // The DataContext is set only after every render device has been added.
            DataContext = devices;
        }

    }
}
