// Stand-in for the app's native audio engine NativeAudio (a Windows Runtime component not in the
// repository): the callback interfaces that the engine calls on its clients. It does no audio.
namespace NativeAudio
{
    /// <summary>Services the engine takes from its host: the shared lock and tracing.</summary>
    public interface IEnvironment
    {
        void Lock();
        void Unlock();
        void PushIndent();
        void PopIndent();
        void Trace(string format, object[] args);
    }

    /// <summary>Callbacks of a running capture.</summary>
    public interface ICapture
    {
        void CancelEcho(object systemReference, object clientReference, short[] samplesIn, out short[] samplesOut);
        void Data(object systemReference, object clientReference, byte[] data, int dataSize);
        void Stopped(object systemReference, object clientReference, string description);
    }

    /// <summary>Callbacks of a running render.</summary>
    public interface IRender
    {
        void DataNeeded(object clientReference, object systemReference, uint bufferFrameCount);
        void Stopped(object clientReference, object systemReference, string description);
    }

    /// <summary>Callbacks of a playout scheduler.</summary>
    public interface IPlayout
    {
        void QualityChanged(uint overallQuality);
    }
}
