using Windows.UI.Xaml;
using WinRTBase.Common;

namespace WinRTBase.Pages
{
    /// <summary>
    /// The changes of the releases, shown by the start page after an update.
    /// </summary>
    public sealed partial class VersionInfoPage : LayoutAwarePage
    {
        public VersionInfoPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The changes could not be loaded and the user gave up: back to where we came from.
        /// </summary>
        private void TheVersionChangesControl_CloseClick(object sender, RoutedEventArgs e)
        {
            GoBack(sender, e);
        }
    }
}
