/*
 * Platform media control: capture start and stop, audio playback, a pending speaker buffer count,
 * and sample output.
 */
namespace Cynotor.Vccb
{
    public interface IMedia
    {
        void StartCapture();
        void StopCapture();

        void PlayAudio();
        void StopAudio();
        int GetPendingSpeakerBuffers();

        void SamplesToSpeaker(byte[] samples);
    }
}
