/*
 * Lets the user pick the audio capture and render devices from lists built from
 * AudioDeviceManager, saves the choice in Settings and raises a change event. On Loaded both combo
 * boxes are filled and the control subscribes to the manager's collection-modified events; on
 * Unloaded it unsubscribes. Each list holds every device plus one extra entry that carries the
 * default device's Id under the fixed name "Default Communication Device". Picking that entry
 * stores null as the setting, and picking any other entry stores the device Id. The Loaded,
 * Unloaded and selection handlers, and the refills queued by the collection handlers, all run
 * under the shared cynotor.ng.synchronization lock.
 */
using System;
using Cynotor.Ng.LogTrace;
using System.Collections.ObjectModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using static Cynotor.Vccb.Session.Call.Voip;
using WinRTBase.Code;
using WinRTBase.Code.AudioHardware;

namespace WinRTBase.Controls
{
    public sealed partial class AudioDeviceControl : UserControl
    {
#region Events
        //EventArgs delegate declarations
        public delegate void SelectedRenderDeviceChangedEventHandler(object sender, EventArgs e);
        public delegate void SelectedCaptureDeviceChangedEventHandler(object sender, EventArgs e);

        //Events declarations
        public event SelectedRenderDeviceChangedEventHandler SelectedRenderDeviceChanged;
        /// <summary>
        /// Both events are raised with null EventArgs, both when the user changes the selection and
        /// when a refill restores a selection.
        /// </summary>
        public event SelectedCaptureDeviceChangedEventHandler SelectedCaptureDeviceChanged;
#endregion
#region Data members
        /// <summary>
        /// Each list is the ItemsSource of its combo box; the same instance is cleared and refilled
        /// instead of being replaced.
        /// </summary>
        private ObservableCollection<DeviceInfo> visibleRenderDevices;
        private ObservableCollection<DeviceInfo> visibleCaptureDevices;
#endregion
#region Constructors

        public AudioDeviceControl()
        {
            this.InitializeComponent();
            this.visibleRenderDevices = new ObservableCollection<DeviceInfo>();
            this.visibleCaptureDevices = new ObservableCollection<DeviceInfo>();
        }

#endregion
#region Event handlers

        /// <summary>
        /// Fills capture then render before subscribing, so the first collection change always
        /// lands on lists that are already built.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    this.SetCaptureDevice();
                    this.SetRenderDevice();
                    AudioDeviceManager.Instance.RenderDeviceCollectionModified +=
                        new AudioDeviceManager.RenderDeviceCollectionModifiedEventHandler(
                            AudioDeviceManager_RenderDeviceCollectionModified);
                    AudioDeviceManager.Instance.CaptureDeviceCollectionModified +=
                        new AudioDeviceManager.CaptureDeviceCollectionModifiedEventHandler(
                            AudioDeviceManager_CaptureDeviceCollectionModified);
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // A new delegate built from the same target and method still removes the
                    // earlier subscription, because delegates compare equal by target and method.
                    // Without this the singleton manager would keep this control reachable and
                    // keep refilling it after it leaves the tree.
                    AudioDeviceManager.Instance.RenderDeviceCollectionModified -=
                        new AudioDeviceManager.RenderDeviceCollectionModifiedEventHandler(
                            AudioDeviceManager_RenderDeviceCollectionModified);
                    AudioDeviceManager.Instance.CaptureDeviceCollectionModified -=
                        new AudioDeviceManager.CaptureDeviceCollectionModifiedEventHandler(
                            AudioDeviceManager_CaptureDeviceCollectionModified);
                }
            }
        }

#endregion
#region Methods

        /// <summary>
        /// Rebuilds the capture list and restores the selection: the saved device Id wins,
        /// otherwise the default alias is chosen. Callers hold the shared lock and run on the UI
        /// thread, because the combo box is touched here.
        /// </summary>
        private void SetCaptureDevice()
        {
            bool settingChanged;
            using (CLogTrace.FunctionEntry())
            {
                // When the device list is empty and a call is active, the call ends and the method
                // returns, leaving the combo box with its old items. With no active call and an
                // empty list, it goes on to build an empty list.
                if (AudioDeviceManager.Instance.CaptureDevices == null
                    || AudioDeviceManager.Instance.CaptureDevices.Count == 0)
                {
                    if (ActiveCalls.Instance.ActiveVoipCall != null)
                    {
                        ActiveCalls.Instance.ActiveVoipCall.End(EndCauseEnum.NoCaptureDeviceAvailable);
                        return;
                    }
                }

                //Create the visible list of capture devices

                this.visibleCaptureDevices.Clear();

                //Adds the whole list of devices
                foreach (DeviceInfo device in AudioDeviceManager.Instance.CaptureDevices)
                {
                    // Real devices are copied first, so the default alias always comes last in the
                    // list.
                    this.visibleCaptureDevices.Add(device);			    	
                }

                //Look for the device whose Id references the default device Id and adds it with the hard-coded name
                foreach (DeviceInfo device in AudioDeviceManager.Instance.CaptureDevices)
                {
                    // Matching is by Id, and the break allows at most one alias. Example: devices
                    // A and B with default B give the list A, B, then B named "Default
                    // Communication Device". Two entries now share Id B, and only their Name tells
                    // them apart.
                    if (device.Id == AudioDeviceManager.Instance.GetDefaultCaptureDeviceId())
                    {
                        this.visibleCaptureDevices.Add(new DeviceInfo(device.Id, "Default Communication Device", true));                        
                        break;
                    }
                }            
                
                //Set data source and selected item
                this.cbCapture.ItemsSource = this.visibleCaptureDevices;

                // This flag records whether the saved Id matched a real entry; it decides whether
                // the default fallback runs.
                settingChanged = false;

                // A null or empty setting means the user last picked the default alias, because
                // the selection handler stores null for it.
                if (string.IsNullOrEmpty(Settings.CaptureDeviceId) == false)
                {
                    foreach (DeviceInfo device in this.visibleCaptureDevices)
                    {
                        // The Name check skips the alias, so a saved specific device selects its
                        // real entry even when that device is also the current default.
                        if (device.Id.Equals(Settings.CaptureDeviceId)
                            && device.Name != "Default Communication Device")
                        {
                            this.cbCapture.SelectedItem = device;
                            if (this.SelectedCaptureDeviceChanged != null)
                            {
                                this.SelectedCaptureDeviceChanged(this, null);
                            }
                            settingChanged = true;
                            break;
                        }
                    }
                }

                // This fallback runs when no Id was saved or the saved device is gone. If no
                // device has the default Id, nothing is selected and no event is raised.
                if (settingChanged == false)
                {
                    foreach (DeviceInfo device in this.visibleCaptureDevices)
                    {
                        if (device.Id.Equals(AudioDeviceManager.Instance.GetDefaultCaptureDeviceId())
                            && device.Name == "Default Communication Device")
                        {
                            this.cbCapture.SelectedItem = device;
                            if (this.SelectedCaptureDeviceChanged != null)
                            {
                                this.SelectedCaptureDeviceChanged(this, null);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as SetCaptureDevice, but for render devices; it ends an active call
        /// with NoRenderDeviceAvailable when the list is empty.
        /// </summary>
        private void SetRenderDevice()
        {
            bool settingChanged;
            using (CLogTrace.FunctionEntry())
            {
                if (AudioDeviceManager.Instance.RenderDevices == null 
                    || AudioDeviceManager.Instance.RenderDevices.Count == 0)
                {
                    if (ActiveCalls.Instance.ActiveVoipCall != null)
                    {
                        ActiveCalls.Instance.ActiveVoipCall.End(EndCauseEnum.NoRenderDeviceAvailable);
                        return;
                    }
                }

                //Create the visible list of render devices

                this.visibleRenderDevices.Clear();

                //Adds the whole list of devices
                foreach (DeviceInfo device in AudioDeviceManager.Instance.RenderDevices)
                {
                    this.visibleRenderDevices.Add(device);
                }

                //Look for the device whose Id references the default device Id and adds it with the hard-coded name
                foreach (DeviceInfo device in AudioDeviceManager.Instance.RenderDevices)
                {
                    if (device.Id == AudioDeviceManager.Instance.GetDefaultRenderDeviceId())
                    {
                        this.visibleRenderDevices.Add(new DeviceInfo(device.Id, "Default Communication Device", true));
                        break;
                    }
                }

                //Set data source and selected item
                this.cbRender.ItemsSource = this.visibleRenderDevices;

                settingChanged = false;

                if (string.IsNullOrEmpty(Settings.RenderDeviceId) == false)
                {
                    foreach (DeviceInfo device in this.visibleRenderDevices)
                    {
                        if (device.Id.Equals(Settings.RenderDeviceId)
                            && device.Name != "Default Communication Device")
                        {
                            this.cbRender.SelectedItem = device;
                            if (this.SelectedRenderDeviceChanged != null)
                            {
                                this.SelectedRenderDeviceChanged(this, null);
                            }
                            settingChanged = true;
                            break;
                        }
                    }
                }

                if (settingChanged == false)
                {
                    foreach (DeviceInfo device in this.visibleRenderDevices)
                    {
                        if (device.Id.Equals(AudioDeviceManager.Instance.GetDefaultRenderDeviceId())
                            && device.Name == "Default Communication Device")
                        {
                            this.cbRender.SelectedItem = device;
                            if (this.SelectedRenderDeviceChanged != null)
                            {
                                this.SelectedRenderDeviceChanged(this, null);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on whatever thread the manager raises the event on. It does not touch the control
        /// itself; it passes the refill to UIDispatcher, and the lock is taken inside the queued
        /// action rather than here.
        /// </summary>
        private void AudioDeviceManager_CaptureDeviceCollectionModified(object sender, EventArgs e)
        {
            using (CLogTrace.FunctionEntry())
            {
                Action run = delegate()
                                 {
                                     lock (cynotor.ng.synchronization)
                                     {
                                         using (CLogTrace.FunctionEntry())
                                         {
                                             this.SetCaptureDevice();
                                         }
                                     }
                                 };

                UIDispatcher.ExecuteAsync(run);
            }
        }

        /// <summary>
        /// Works the same way as the capture handler, passing a render-list refill to the
        /// dispatcher.
        /// </summary>
        private void AudioDeviceManager_RenderDeviceCollectionModified(object sender, EventArgs e)
        {
            using (CLogTrace.FunctionEntry())
            {
                Action run = delegate()
                                 {
                                     lock (cynotor.ng.synchronization)
                                     {
                                         using (CLogTrace.FunctionEntry())
                                         {
                                             this.SetRenderDevice();
                                         }
                                     }
                                 };

                UIDispatcher.ExecuteAsync(run);
            }
        }

#endregion

        /// <summary>
        /// Saves the user's capture choice. Example: picking the alias for default B stores null,
        /// so the next refill selects the alias again and follows the default if it moves to
        /// another device. Picking B itself stores "B", so B stays selected while it exists, even
        /// if the default moves elsewhere.
        /// </summary>
        private void cbCapture_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // When nothing is selected, for example while the list is being emptied, the
                    // handler does nothing and keeps the stored setting as it was.
                    if (this.cbCapture.SelectedItem != null)
                    {
                        DeviceInfo selectedDevice = (DeviceInfo)this.cbCapture.SelectedItem;

                        //Save in settings the collection of devices selected
                        if (selectedDevice.Name.Equals("Default Communication Device"))
                        {
                            //If the device is the default, we will store null
                            Settings.CaptureDeviceId = null;
                        }
                        else
                        {
                            Settings.CaptureDeviceId = selectedDevice.Id;
                        }

                        //Fires the event for the selection changed
                        if (this.SelectedCaptureDeviceChanged != null)
                        {
                            this.SelectedCaptureDeviceChanged(this, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as the capture handler, saving to Settings.RenderDeviceId and raising
        /// SelectedRenderDeviceChanged.
        /// </summary>
        private void cbRender_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (this.cbRender.SelectedItem != null)
                    {
                        DeviceInfo selectedDevice = (DeviceInfo)this.cbRender.SelectedItem;

                        //Save in settings the collection of devices selected
                        if (selectedDevice.Name.Equals("Default Communication Device"))
                        {
                            //If the device is the default, we will store null
                            Settings.RenderDeviceId = null;
                        }
                        else
                        {
                            Settings.RenderDeviceId = selectedDevice.Id;
                        }

                        //Fires the event for the selection changed
                        if (this.SelectedRenderDeviceChanged != null)
                        {
                            this.SelectedRenderDeviceChanged(this, null);
                        }
                    }
                }
            }
        }
    }
}
