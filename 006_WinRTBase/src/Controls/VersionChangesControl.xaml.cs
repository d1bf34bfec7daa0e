/*
 * Downloads a version-history XML document over HTTP when the control loads, turns it into a
 * VersionInfo1 of releases and their items, and binds that as the DataContext. If the download
 * fails, a dialog offers OK or Retry: Retry fetches again and OK raises CloseClick. A checkbox
 * mirrors Settings.ShowVersionInfoOnStartUp, which is read on load and written by the checked
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using WinRTBase.Code;
using static cynotor;
using System.Net.Http;

namespace WinRTBase.Controls
{
    public partial class VersionChangesControl : UserControl
    {
        public delegate void CloseClickHandler(object sender, RoutedEventArgs e);
        public event CloseClickHandler CloseClick;

        public VersionInfo1 versionChanges = new VersionInfo1();

        public VersionChangesControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh();
            this.VersionInfo.IsChecked = Settings.ShowVersionInfoOnStartUp;
        }

        private async void Refresh()
        {
            string error = null;
            // Only the OK command's callback sets this to true, so choosing Retry leaves it false
            // and causes another attempt.
            bool? OkButton = false;
            // The list is replaced on each Refresh so entries from an earlier call are not
            // appended to, and retries jump back to askAgain below this line.
            versionChanges.Releases = new List<Release>();
            askAgain:
            _LoadingControls.Visibility = Visibility.Visible;
            MessageDialog md = null;
            try
            {
                HttpClient httpClient = new HttpClient();
                var vP = await httpClient.GetAsync(string.Format("http://client.{0}.example/VersionInfo", ng.ApplicationName));
                // The spinner is hidden as soon as a response arrives, before the status check, so
                // a non-success status also hides it.
                _LoadingControls.Visibility = Visibility.Collapsed;
                vP.EnsureSuccessStatusCode();
                error = await vP.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                md = new MessageDialog(ex.Message, "Unable to get version info");

                md.Commands.Add(new UICommand("OK", (x) => OkButton = true));
                md.Commands.Add(new UICommand("Retry", null));
            }
            // The dialog is shown only while the control is visible; if the download failed while
            // hidden, no dialog is shown and nothing is parsed.
            if (md != null && (this.Visibility == Visibility.Visible))
            {
                await md.ShowAsync();
                // After Retry, control returns to askAgain, which shows the spinner again and
                // repeats the request.
                if (OkButton == false) goto askAgain;
                this.CloseClick.Invoke(this, null);
                return;
            }
            if (md != null) return;

            // The root's DisclaimerText child fills General, and every other child holds release
            // elements. For example, a release holding Version "2.1" and Fix "Crash" becomes a
            // Release with Version "2.1" and one item with Type "Fix" and Value "Crash".
            // XElement.Parse throws on malformed text.
            XElement v1 = XElement.Parse(error);
            foreach (XElement item in v1.Elements())
            {
                if (item.Name == "DisclaimerText")
                    versionChanges.General = item.Value;
                else
                {
                    foreach (XElement subItem in item.Elements())
                    {
                        Release x = new Release();
                        x.ReleaseItems = new List<ReleaseItem>();
                        foreach (XElement subItem2 in subItem.Elements())
                        {
                            if (subItem2.Name == "Version")
                                x.Version = subItem2.Value;
                            else
                            {

                                ReleaseItem r = new ReleaseItem();
                                r.Type = subItem2.Name.ToString();
                                r.Value = subItem2.Value;
                                x.ReleaseItems.Add(r);
                            }
                        }
                        versionChanges.Releases.Add(x);
                    }
                }
            }

            // The DataContext is assigned only after the lists are filled, so bindings see the
            // complete data.
            this.DataContext = versionChanges;
        }

        private void VersionInfo_Checked(object sender, RoutedEventArgs e)
        {
            WinRTBase.Code.Settings.ShowVersionInfoOnStartUp = this.VersionInfo.IsChecked.Value;
        }
    }
}
