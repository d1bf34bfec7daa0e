// Stand-in for the app's native audio engine NativeAudio (a Windows Runtime component not in the
// repository): the static entry points 004 and 006 call. It drives no device: a start hands back a
// handle and succeeds, no callback is ever made, no sample is captured or played.
namespace NativeAudio
{
    /// <summary>Handle handed back by the Start calls.</summary>
    internal sealed class Handle
    {
        internal object Client;
        internal bool Muted;
    }

    public static class Environment
    {
        internal static IEnvironment Current;

        public static void Start(IEnvironment environment)
        {
            Start(environment, null);
        }

        public static void Start(IEnvironment environment, object clientReference)
        {
            Current = environment;
        }
    }

    public static class CCodecs
    {
        /// <summary>The G.711 pair at 20 ms, the codecs the core can handle itself.</summary>
        public static TCodec[] GetSupportedCodecs()
        {
            return new TCodec[]
            {
                new TCodec { Codec = 1, FrameTime = 20 },
                new TCodec { Codec = 2, FrameTime = 20 },
            };
        }
    }

    public static class Capture
    {
        public static bool Start(ICapture capture, object clientReference, out object systemReference, object options, int frameSamples)
        {
            systemReference = new Handle { Client = clientReference };
            return true;
        }

        public static bool Start(ICapture capture, object clientReference, out object systemReference, object options, int frameSamples, string deviceId)
        {
            return Start(capture, clientReference, out systemReference, options, frameSamples);
        }

        public static void SetCodec(object systemReference, int codec, uint frameSize, int options)
        {
        }

        public static void Cancel(object systemReference)
        {
        }

        public static bool IsMuted(object systemReference)
        {
            return ((Handle)systemReference).Muted;
        }

        public static void SetMuted(object systemReference, bool muted)
        {
            ((Handle)systemReference).Muted = muted;
        }

        public static EError GetLastError(object systemReference)
        {
            return EError.ErrorNone;
        }
    }

    public static class Render
    {
        public static bool Start(IRender render, object clientReference, out object systemReference)
        {
            systemReference = new Handle { Client = clientReference };
            return true;
        }

        public static bool Start(IRender render, object clientReference, out object systemReference, string deviceId)
        {
            return Start(render, clientReference, out systemReference);
        }

        public static void Cancel(object systemReference)
        {
        }

        public static void Play(object systemReference, byte[] data, int offset, ulong length)
        {
        }
    }

    public static class Playout
    {
        public static void Start(IPlayout playout, uint sampleRate, int codec, byte payloadType, uint frameSize, object clientReference, out object systemReference)
        {
            systemReference = new Handle { Client = clientReference };
        }

        public static void Cancel(object systemReference)
        {
        }

        public static void HandleStreamData(object systemReference, byte[] data, uint count, uint sequenceNumber)
        {
        }

        /// <summary>No samples are ever ready: samples is left as it is.</summary>
        public static void GetSamplesForPlayer(object systemReference, uint frames, ref short[] samples)
        {
        }
    }

    public static class EchoCanceller
    {
        public static void Start(out object systemReference)
        {
            systemReference = new Handle();
        }

        public static void Cancel(object systemReference)
        {
        }

        public static void CancelEcho(object systemReference, short[] samples)
        {
        }

        public static void Feed(object systemReference, short[] samples, int count)
        {
        }
    }
}
