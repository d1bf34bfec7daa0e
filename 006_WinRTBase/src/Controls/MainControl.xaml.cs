using Windows.UI.Xaml.Controls;

namespace WinRTBase.Controls
{
    /// <summary>
    /// Empty control kept for the markup that names it; it has no content or members of its own.
    /// </summary>
    public sealed partial class MainControl : UserControl
    {
        public MainControl()
        {
            this.InitializeComponent();
        }
    }
}
