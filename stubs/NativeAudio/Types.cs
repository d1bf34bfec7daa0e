// Stand-in for the app's native audio engine NativeAudio (a Windows Runtime component not in the
// repository): the value types it hands out. It does no audio.
namespace NativeAudio
{
    /// <summary>A codec the engine supports; Codec is numbered as Cynotor.Ng.Codecs.ECodec.</summary>
    public struct TCodec
    {
        public int Codec;
        public uint FrameTime;
    }

    /// <summary>Last error of a capture.</summary>
    public enum EError
    {
        ErrorNone,
        ErrorCaptureDenied,
        ErrorCaptureDeviceUnavailable,
        ErrorUnknown,
    }
}
