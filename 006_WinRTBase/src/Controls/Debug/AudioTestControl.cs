using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Cynotor.Ng;

// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkId=234236

namespace WinRTBase.Controls.Debug
{
    public sealed partial class AudioTestControl : UserControl
    {
        public AudioTestControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Shows a single OK dialog without blocking the caller; being async void, the caller
        /// cannot await it and an exception from ShowAsync is not returned to the caller.
        /// </summary>
        async private void MessageBoxRT(string Title, string Content)
        {
            bool result = false;
            MessageDialog md = new MessageDialog(Content, Title);
            md.Commands.Add(new UICommand("OK", cmd => { result = true; }));
            await md.ShowAsync();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Takes the shared cynotor.ng lock before tracing, matching the other debug handlers, so
            // this click runs serialized with any other code holding the same lock.
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                }
            }
        }
    }
}
