/*
 * Shows modal WinRT message dialogs on the UI dispatcher for the Cynotor.Vccb IVisual interface,
 * through one shared instance. A static flag shared by both dialog methods keeps a second dialog
 * from opening while one is showing, so a request made meanwhile is dropped. The connect-error
 * dialog offers OK and Cancel, and on OK logs on again with the stored username and password hash.
 */
using Windows.UI.Popups;
using System;
using Cynotor.Vccb.Session.Call;
using Cynotor.Ng.LogTrace;

namespace WinRTBase.Vccb.Implementation
{
    internal class Visual : Cynotor.Vccb.IVisual
    {
        /// <summary>
        /// The private constructor makes this the only instance.
        /// </summary>
        internal static readonly Visual Instance = new Visual();
        
        private Visual() { }
        
        void Cynotor.Vccb.IVisual.MessageBox(string Title, string Content)
        {
            // Hands the dialog to the UI dispatcher and returns without waiting for it to close.
            Code.UIDispatcher.ExecuteAsync(() => MessageBoxRT(Title, Content));
        }
        /// <summary>
        /// Static, so one open dialog of either kind blocks the other.
        /// </summary>
        private static bool isVisible = false;
        private async void MessageBoxRT(string Title, string Content)
        {
            if (isVisible == true) 
                return;

            try
            {
                isVisible = true;

                var dialog = new MessageDialog(Content, Title);
                bool? result = null;

                dialog.Commands.Add(new UICommand("OK", (cmd) => { result = true; }));

                await dialog.ShowAsync();
            }
            catch (Exception ex)
            {
            }
            // Cleared once the dialog closes or fails, so the next message can show.
            isVisible = false;
        }

        async void Cynotor.Vccb.IVisual.ConnectErrorMessageBox(string Title, string Content)
        {
            await Code.UIDispatcher.dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, async () =>
            {
                if (isVisible == true) 
                    return;

                // Stays null if the dialog is dismissed without a command, which counts as not
                // reconnecting.
                bool? reconnect = null;

                try
                {
                    isVisible = true;

                    var dialog = new MessageDialog(Content, Title);

                    dialog.Commands.Add(new UICommand("OK", (cmd) => { reconnect = true; }));
                    dialog.Commands.Add(new UICommand("Cancel", (cmd) => { reconnect = false; }));

                    await dialog.ShowAsync();
                }
                catch (Exception)
                {
                    // Cleared here too, or a failed dialog would block every later one.
                    isVisible = false;
                    return;
                }

                // Only an explicit OK logs on; Cancel (false) or dismissal (null) skip it.
                if (reconnect == true)
                {
                    // The logon is made while holding cynotor.ng.synchronization.
                    lock (cynotor.ng.synchronization)
                    {
                        using (CLogTrace.FunctionEntry(0, null, "ConnectErrorMessageBox"))
                        {
                            Cynotor.Vccb.vccb.account.Logon(Code.Settings.Username, Code.Settings.PasswordHash);
                        }
                    }
                }
                isVisible = false;
            });
        }

        void Cynotor.Vccb.IVisual.ShowMainScreen()
        {
            throw new NotImplementedException();
        }

        void Cynotor.Vccb.IVisual.ShowActiveCallScreen(Voip call)
        {
            throw new NotImplementedException();
        }

        void Cynotor.Vccb.IVisual.ShowActiveCallScreen(Callback call)
        {
            throw new NotImplementedException();
        }
    }
}
