using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WinRTBase.Flyouts
{
    /// <summary>
    /// Content of the "About" entry of the Settings charm: the application's name and version.
    /// </summary>
    public sealed partial class AboutControl : UserControl
    {
        public AboutControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbApplicationName.Text = cynotor.ng.ApplicationName;
            tbApplicationVersion.Text = "Version " + cynotor.ng.ApplicationVersion;
        }
    }
}
