using System;

namespace Cynotor.Vccb
{
    /// <summary>
    /// A way to interconnect this internal connection to the VCCBs external extension API.
    /// </summary>
    public class ExtensionInterfaceImplementor
    {
        public delegate void QualityEventHandler(object sender, EventArgs e);
        // We do this to show the simplicity of the singleton pattern. Can be done simply using a static initializer.
        public static readonly ExtensionInterfaceImplementor Instance = new ExtensionInterfaceImplementor();

        private ExtensionInterfaceImplementor()
        { }

        /// <summary>
        /// This is an event that the extensions API client can listen to that gives them 
        /// the ability to be notified when the quality of the call is changed contunuisly "on-the-fly".
        /// </summary>
        public event QualityEventHandler QualityChanged;
        
        /// <summary>
        /// Plain stored value; setting it does not raise QualityChanged, so callers fire that
        /// themselves.
        /// </summary>
        public int CurrentQuality
        {
            get;
            set;
        }

        /// <summary>
        /// Call this method to fire this event, all clients subscribing to this event in the Extensions interface will get notified.
        /// </summary>
        public void FireQualityChanged()
        {
            // Reads the event once per check; a handler removed on another thread between the test
            // and the call is not guarded against.
            if (QualityChanged != null)
                QualityChanged(this, new EventArgs()); 
        }


        /// <summary>
        /// The byte and short arrays below are sized for one 20 ms frame of 160 samples, 320 bytes
        /// as 16-bit PCM and 160 bytes once A-law encoded.
        /// </summary>
        byte[] _SampledData = new byte[320];
        byte[] sampleData = new byte[320];
        byte[] _readyToSend = new byte[160];
        short[] _part = new short[160];
    }
}
