using Windows.UI.Xaml.Controls;

namespace WinRTBase.Controls
{
    /// <summary>
    /// Empty control kept for the XAML type table (XamlTypeInfo.g.cs) that names it; no markup uses
    /// it, and it has no content or members of its own.
    /// </summary>
    public sealed partial class MainControl : UserControl
    {
        public MainControl()
        {
            this.InitializeComponent();
        }
    }
}
