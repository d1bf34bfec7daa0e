/*
 * A debug control that drives a GoogleDocsRetriever from three buttons and keeps the reference it
 * hands back in one field. Start and Cancel get that field by ref, while StartNext only reads it.
 * A 250 ms timer re-enables the buttons from whether the field is null. The tick and every click
 * handler run under Synchronization.Lock, so the field is never read mid-write. The Success and
 * Error callbacks only trace their string argument.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using cynotor.ng;
using Cynotor.Ng;
using Cynotor.Ng.Connections.Vtp;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.LogTrace.TraceType;
using Windows.Foundation;
using Windows.Globalization;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WinRTBase.Controls.Debug
{
    public sealed partial class VtpRetrieverControl : UserControl, IGoogleDocsRetriever
    {
        /// <summary>
        /// Null until Start sets it; its nullness alone decides which buttons are enabled.
        /// </summary>
        object _SystemReferenceGoogleDocsRetriever=null;
        public VtpRetrieverControl()
        {
            this.InitializeComponent();
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += timer_Tick;
            // Button state can lag a change to the field by up to 250 ms.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            timer.Start();
        }

        void timer_Tick(object sender, object e)
        {
            // Same lock as the click handlers, so UpdateGui never sees the field while Start or
            // Cancel is writing it through ref.
            using (Synchronization.Lock())
            {
                UpdateGui();
            }
        }

        void UpdateGui()
        {
            // The buttons split in two: Start is on only while no reference is held, and StartNext
            // and Cancel only while one is.
            btnVtpGoogleDocsStart.IsEnabled = _SystemReferenceGoogleDocsRetriever == null;
            btnVtpGoogleDocsStartNext.IsEnabled = _SystemReferenceGoogleDocsRetriever != null;
            btnVtpGoogleDocsCancel.IsEnabled = _SystemReferenceGoogleDocsRetriever != null;
        }

        private void btnVtpGoogleDocsStart_Click(object sender, RoutedEventArgs e)
        {
            using (Synchronization.Lock())
            using (CLogTrace.FunctionEntry(TraceLevel.Trace, null, "btnVtpGoogleDocsStart_Click"))
            {
                // Start receives the field by ref and can set it, which switches the buttons on
                // the next tick; non-numeric text or an empty string starts nothing, and an empty
                // string is not read as zero.
                int index;
                if (!int.TryParse(tbIndex.Text, out index))
                    return;
                GoogleDocsRetriever.Start(this, null,ref _SystemReferenceGoogleDocsRetriever, index);
            }
        }

        private void btnVtpGoogleDocsStartNext_Click(object sender, RoutedEventArgs e)
        {
            using (Synchronization.Lock())
            using (CLogTrace.FunctionEntry(TraceLevel.Trace, null, "btnVtpGoogleDocsStartNext_Click"))
            {
                // Passed by value, so this call cannot change the field and the buttons stay as
                // they are.
                GoogleDocsRetriever.StartNextAttempt(_SystemReferenceGoogleDocsRetriever);
            }
        }

        private void btnVtpGoogleDocsCancel_Click(object sender, RoutedEventArgs e)
        {
            using (Synchronization.Lock())
            using (CLogTrace.FunctionEntry(TraceLevel.Trace, null, "btnVtpGoogleDocsCancel_Click"))
            {
                // By ref, so Cancel can replace the held reference, and the next tick switches the
                // buttons to match.
                GoogleDocsRetriever.Cancel(ref _SystemReferenceGoogleDocsRetriever);
            }
        }
        /// <summary>
        /// Takes no lock and leaves the field alone; it only traces the proxy string, as Error does
        /// with its description.
        /// </summary>
        void IGoogleDocsRetriever.Success(Object systemReference, Object clientReference, string proxy)
        {
            using (CLogTrace.FunctionEntry(TraceLevel.Trace, null, "Success"))
            {
                logtrace.TraceFunctionParameter(TraceLevel.Trace, "proxy", proxy);
            }
        }
        void IGoogleDocsRetriever.Error(Object systemReference, Object clientReference, string description)
        {
            using (CLogTrace.FunctionEntry(TraceLevel.Trace, null, "Error"))
            {
                logtrace.TraceFunctionParameter(TraceLevel.Trace, "description", description);
            }
        }
    }
}
