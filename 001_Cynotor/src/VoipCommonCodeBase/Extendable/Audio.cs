/*
 * Defines the contract a platform audio layer implements: codec start and stop, capture and render
 * on chosen devices, speaker buffering, stream data input and output routing. It also holds the
 * codec, output and playout types the contract uses.
 */
using System;
using System.Collections.Generic;
using Cynotor.Ng.Codecs;
using Cynotor.Vccb;

namespace VoipCommonCodeBase.Extendable
{
    /// <summary>
    /// Values are set explicitly, so they stay the same if members are reordered.
    /// </summary>
    public enum AudioOutput
    {
        Unknown = 0,
        Bluetooth = 1,
        BluetoothWithNoiseAndEchoCancellation = 2,
        Default = 3,
        Earpiece = 4,
        Speakerphone = 5,
        WiredHeadset = 6,
        WiredHeadsetSpeakerOnly = 7
    }

    /// <summary>
    /// One entry of GetSupportedCodecs, pairing a codec with its frame size.
    /// </summary>
    public struct TCodec
    {
        public ECodec Codec;
        public uint FrameSize;
    }

    public struct TPlayoutStatistics
    {
        public long lastReportTime;
        public int[] dropoutCountWindow;
    }

    public struct TPlayoutQuality
    {
        public int dropout0Value;
        public int dropout10Value;
        public int shrinkStretch0Value;
        public int shrinkStretch10Value;
        public int conceal0Value;
        public int conceal10Value;
    }

    public interface Audio
    {
        void Init();

        /// <summary>
        /// The payload type, frame size and sample rate are given alongside the codec rather than
        /// looked up from it.
        /// </summary>
        void StartAudio(ECodec codec, byte payloadType, uint frameSize, uint sampleRate);

        void StopAudio();

        IEnumerable<TCodec> GetSupportedCodecs();

        Boolean Mute { get; set; }

        Boolean StartCapture(ICapture captureInterface, String sCaptureDeviceId);

        void StopCapture();

        Boolean StartRender(String sRenderDeviceId);

        void StopRender();

        Int32 GetPendingSpeakerBuffers();

        void SamplesToSpeaker(byte[] samples);

        /// <summary>
        /// Each chunk arrives as a slice of a larger buffer together with its sequence number.
        /// </summary>
        void HandleStreamData(byte[] data, int offset, int count, int sequencenumber);

        void GetSamplesForPlayer(Int32 numberOfSamples, out byte[] samples);

        AudioOutput GetAudioOutput();

        /// <summary>
        /// Switch the audio HAL audio output and returns true if the operation was successful. 
        /// The application must reset relative hardware settings.
        /// 
        /// </summary>
        /// <param name="Output"></param>
        /// <returns>true if successful.</returns>
        Boolean SwitchAudioOutput(AudioOutput Output, out String Description);
    }
}
