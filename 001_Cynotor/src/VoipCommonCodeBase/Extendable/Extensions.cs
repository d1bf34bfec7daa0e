/*
 * Holds one public Audio field, left at its default by the constructor.
 */
using System.Runtime;

using Windows.UI.Xaml.Resources;


namespace VoipCommonCodeBase.Extendable
{
    public class Extensions
    {
        public Audio audio;

        public Extensions()
        { }
    }
}
