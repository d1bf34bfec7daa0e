using System.Runtime;

using Windows.UI.Xaml.Resources;

using cynotor.framework.WinRT;
using cynotor.framework.WinRT.Extendable;
using cynotor.framework.WinRT.Extendable.Agents;

namespace VoipCommonCodeBase.Extendable
{
    /// <summary>
    /// Holds optional add-on components; currently only the audio slot.
    /// </summary>
    public class Extensions
    {
        /// <summary>
        /// Public field, null until other code assigns it.
        /// </summary>
        public Audio audio;

        public Extensions()
        { }
    }
}
