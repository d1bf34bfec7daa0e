/*
 * Debug panel that drives the Dbs.History.Call store: it inserts a call, reads the history either
 * plainly or with an extra argument of 5, and deletes either by id, with no filter, or by contact
 * name. Each click handler takes the cynotor.ng.synchronization lock and a FunctionEntry trace
 * scope before starting its operation. Reads and deletes hand this control over as their IGet or
 * IDelete receiver, and its explicit interface methods report the outcome in a MessageDialog,
 * while the insert passes no such receiver. The one text box tbDeleteCallText supplies the number,
 * the id and the contact name.
 */
using Dbs.History;
using System;
using System.Collections.Generic;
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
    public sealed partial class DatabaseControl : UserControl, Dbs.History.Call.IGet, Dbs.History.Call.IDelete
    {
        /// <summary>
        /// Receives the out handle of every Start call below, so it holds only the handle of the
        /// most recent operation; the callbacks get their own systemReference parameter instead.
        /// </summary>
        private object systemReference; 
        public DatabaseControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Being async void, it returns to its caller once ShowAsync is awaited, so callers never
        /// wait for the user to close the dialog.
        /// </summary>
        async private void MessageBoxRT(string Title, string Content)
        {
            bool result = false;
            MessageDialog md = new MessageDialog(Content, Title);
            md.Commands.Add(new UICommand("OK", cmd => { result = true; }));
            await md.ShowAsync();
        }

        private void btnInsertCall_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // A VoIP call to the number in the text box, stored as Storage stores one
                    // without a contact.
                    Dbs.History.Call.Insert.Start(null, out systemReference, DateTime.Now, tbDeleteCallText.Text, tbDeleteCallText.Text, Convert.ToInt16(Code.EContactType.Unknown), Convert.ToInt32(VoipCommonCodeBase.Extendable.ECallType.VoipCall), 0, 0, 0, "0");
                }
            }
        }

        private void btnGetCallHistory_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // Passes this control, which implements IGet, so the result comes back through
                    // IGet.Success or IGet.Failed below.
                    Dbs.History.Call.Get.Start(this, null, out systemReference);
                }
            }
        }

        private void btnGetRecentlyCalledContactsHistory_Click(object sender,RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // Same query with an extra argument of 5.
                    Dbs.History.Call.Get.Start(this, null, out systemReference, 5);
                }
            }
        }

        void Dbs.History.Call.IGet.Failed(
            Object systemReference,
            Object clientReference,
            String error)
        {
            MessageBoxRT(
                "Failed",
                error.ToString());
        }

        /// <summary>
        /// Callbacks run without the synchronization lock that the click handlers take.
        /// </summary>
        void Dbs.History.Call.IGet.Success(
            Object systemReference,
            Object clientReference, 
            List<Dbs.History.Call.Record> historyRecords)
        {
            string CallsAsString; 

            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                CallsAsString = ""; 
                // Appends each record's ToString followed by a newline, so two records A and B
                // give "A\nB\n" and an empty list shows an empty dialog.
                foreach( Dbs.History.Call.Record Call in historyRecords)
                    {
                    CallsAsString = CallsAsString + Call.ToString(); 
                    CallsAsString = CallsAsString + "\n"; 
                }
                
                MessageBoxRT(
                    "Success",
                    CallsAsString);
            }
        }

        private void btnDeleteCall_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // The text box must hold an integer: Convert.ToInt32 throws FormatException on
                    // other text before the delete is started.
                    Dbs.History.Call.Delete.Start(null, this, out systemReference, Convert.ToInt32(tbDeleteCallText.Text));
                }
            }
        }

        void Dbs.History.Call.IDelete.Failed(string error)
        {
            MessageBoxRT("Failed",error.ToString());
        }

        void Dbs.History.Call.IDelete.Success()
        {
            MessageBoxRT("Succes", "Succes");
        }

        private void btnDeleteCallHistory_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // The same delete with no filter argument.
                    Dbs.History.Call.Delete.Start(null, this, out systemReference);
                }
            }
        }

        private void btnDeleteCallsFromContact_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // The contact's name, as the contact pages read its calls.
                    Dbs.History.Call.Delete.Start(null, this, out systemReference, tbDeleteCallText.Text, Convert.ToInt16(Code.EContactType.VoipContact));
                }
            }
        }
    }
}
