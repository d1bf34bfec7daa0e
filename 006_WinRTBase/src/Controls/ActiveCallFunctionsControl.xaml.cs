/*
 * Turns the end-call and mute buttons of a call screen into EndCallEvent and MuteEvent for outside
 * handlers. Each new instance is stored in a static field for global access.
 */
using System;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;


namespace WinRTBase.Controls
{
    public sealed partial class ActiveCallFunctionsControl : UserControl
    {
        public delegate void EndCallEventHandler(object sender, EventArgs e);
        public event EndCallEventHandler EndCallEvent;

        public class MuteEventArgs : EventArgs
        {
            public bool Muted { get; set; }
        }
        public delegate void MuteEventHandler(object sender, MuteEventArgs e);
        public event MuteEventHandler MuteEvent;

        public static ActiveCallFunctionsControl TheActiveCallFunctionsControl;

        public ActiveCallFunctionsControl()
        {
            this.InitializeComponent();

            TheActiveCallFunctionsControl = this;
            
        }

        private void EndCall_Click(object sender, RoutedEventArgs e)
        {
            if (EndCallEvent != null)
            {
                EndCallEvent(this, new EventArgs());
            }
        }

        private void Mute_Click(object sender, RoutedEventArgs e)
        {
            if (MuteEvent != null)
            {
                // An unset toggle (null) counts as not muted. The handler may change args.Muted,
                // and the next lines write it back, so a handler that sets false unchecks the
                // toggle again; with no subscriber, the toggle keeps the state the click gave it.
                MuteEventArgs args = new MuteEventArgs() { Muted = Mute.IsChecked ?? false };
                MuteEvent(this, args);
                Mute.IsChecked = args.Muted;
            }
        }
    }
}
