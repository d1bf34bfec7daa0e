/*
 * Single callback signalling that a playout thread has stopped.
 */
namespace Cynotor.Vccb
{
    public interface IPlayout
    {
        void ThreadStopped();
    }
}
