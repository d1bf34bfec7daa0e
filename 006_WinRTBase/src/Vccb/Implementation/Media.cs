using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;
using Windows.Media.Render;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using WinRTBase.Code;
using Cynotor.Ng.LogTrace;
using Windows.System.Threading;
using Windows.UI.Core;
using Windows.ApplicationModel;

namespace WinRTBase.Vccb.Implementation
{
	/// <summary>
	/// Both media interfaces are no-ops here: nothing is captured or played, and the pending buffer
	/// count is always zero.
	/// </summary>
	class Media : Cynotor.Vccb.IMedia, Cynotor.Vccb.IPlayout
	{
        /// <summary>
        /// This is the single shared instance; the private constructor stops any others from being
        /// created.
        /// </summary>
        internal static readonly Media Instance = new Media();

		private Media() { }

        /// <summary>
        /// Incoming speaker samples are dropped without being buffered.
        /// </summary>
        void Cynotor.Vccb.IMedia.SamplesToSpeaker(byte[] samples) { }

        /// <summary>
        /// No cleanup is needed when playout stops, because nothing is ever started.
        /// </summary>
        void Cynotor.Vccb.IPlayout.ThreadStopped() { }

        /// <summary>
        /// Start microphone's sampling
        /// </summary>
        public void StartCapture() { }

        /// <summary>
        /// Stop microphone's sampling
        /// </summary>
        public void StopCapture() { }

        /// <summary>
        /// Start audio player
        /// </summary>
        public void PlayAudio() { }

        /// <summary>
		/// Stop audio player
		/// </summary>
		public void StopAudio() {}

        /// <summary>
		/// Get Pending Buffers Length
		/// </summary>
		public int GetPendingSpeakerBuffers() { return 0; }
    }
}
