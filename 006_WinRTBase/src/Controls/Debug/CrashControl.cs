/*
 * Raises exceptions on purpose from two places, directly in a UI click handler and inside a
 * delegate handed to the cynotor.ng thread pool, so the program's crash handling can be tried on
 * each path.
 */
using System;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Cynotor.Ng;
using Cynotor.Ng.ThreadPool; 

// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkId=234236

namespace WinRTBase.Controls.Debug
{
    public sealed partial class CrashControl : UserControl
    {
        public CrashControl()
        {
            this.InitializeComponent();
        }
        private void btnCrashUI_Click_1(object sender, RoutedEventArgs e)
        {
            // Nothing catches this here, so it leaves the click handler on the UI thread.
            throw new Exception("Exception thrown from UI");
        }

        private void btnCrashThread_Click_1(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // Only the call that starts the thread is locked and traced; the throw itself
                    // sits in the lambda given to the pool under the name Crash thread.
                    cynotor.ng.threadpool.StartThread(
                        "Crash thread",
                        () =>
                        {
                            throw new Exception("Exception thrown from thread");
                        });
                }
            }
        }
    }
}
