/*
 * Shows the state of an active call: the other party's name, a status line, the tariff and the
 * network quality. The Error flag switches the status line between error and normal colours taken
 * from the application resources. Changes of audio capture or render device, reported by a child
 * device control, are raised again as this control's own events. The constructor stores each new
 * instance in a static field so other code can reach the control without holding a reference.
 */
using System;
using Cynotor.Ng.LogTrace;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace WinRTBase.Controls
{
    public sealed partial class ActiveCallControl : UserControl
    {
        public delegate void RenderDeviceChangedEventHandler(object sender, EventArgs e);
        public event RenderDeviceChangedEventHandler RenderDeviceChanged;

        public delegate void CaptureDeviceChangedEventHandler(object sender, EventArgs e);
        public event CaptureDeviceChangedEventHandler CaptureDeviceChanged;



        /// <summary>
        /// Overwritten by every constructor call, so it refers to the most recently created
        /// instance and is never cleared here.
        /// </summary>
        public static ActiveCallControl TheActiveCallControl;

        public string OtherPartyName
        {
            get { return tbName.Text; }
            set { tbName.Text = value; }
        }
        public string Status
        {
            get { return tbStatus.Text; }
            set { tbStatus.Text = value; }
        }

        /// <summary>
        /// Write-only. True paints the status text and its grid with the error colour and brush,
        /// and false restores the normal ones; each resource lookup is cast, so the resource types
        /// must match.
        /// </summary>
        public bool Error
        {
            set
            {
                if (value)
                {
                    tbStatus.Foreground
                        = new SolidColorBrush((Color)Application.Current.Resources["CynotorErrorTextColor"]);
                    gStatus.Background = (Brush)Application.Current.Resources["CynotorErrorBackgroundBrush"];
                }
                else
                {
                    tbStatus.Foreground
                        = new SolidColorBrush((Color)Application.Current.Resources["CynotorButtonBackgroundColor"]);
                    gStatus.Background = (Brush)Application.Current.Resources["CynotorBackgroundBrush"];
                }
            }
        }

        public string Tariff
        {
            get { return tbTariff.Text; }
            set { tbTariff.Text = value; }
        }

        /// <summary>
        /// Write-only; the value is passed straight to the embedded network quality control.
        /// </summary>
        public int Quality
        {
            set { NetworkQualityControl.Quality = value; }
        }

        public ActiveCallControl()
        {
            this.InitializeComponent();
            TheActiveCallControl = this;
        }

        private void AudioDeviceControl_SelectedCaptureDeviceChanged(object sender, EventArgs e)
        {
            // Raises CaptureDeviceChanged with null EventArgs, so subscribers must not read e; the
            // null check skips raising when nobody has subscribed.
            using (CLogTrace.FunctionEntry(EDebugLevel.COMPONENT, null, "AudioDeviceControl_SelectedCaptureDeviceChanged"))
            {
                if (CaptureDeviceChanged != null)
                {
                    CaptureDeviceChanged(this, null);
                }
            }
        }

        private void AudioDeviceControl_SelectedRenderDeviceChanged(object sender, EventArgs e)
        {
            // Same relay as the capture handler, for RenderDeviceChanged, also with null
            // EventArgs.
            using (CLogTrace.FunctionEntry(EDebugLevel.COMPONENT, null, "AudioDeviceControl_SelectedRenderDeviceChanged"))
            {
                if (RenderDeviceChanged != null)
                {
                    RenderDeviceChanged(this, null);
                }
            }
        }
    }
}
