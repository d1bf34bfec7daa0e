using WinRTBase.Common;

namespace WinRTBase.Pages
{
    /// <summary>
    /// The developer panels (connection, VTP, TCP and UDP, database, verification, audio, crash,
    /// auto login), opened from the options page. Each panel works on its own.
    /// </summary>
    public sealed partial class DebugPage : LayoutAwarePage
    {
        public DebugPage()
        {
            this.InitializeComponent();
        }
    }
}
