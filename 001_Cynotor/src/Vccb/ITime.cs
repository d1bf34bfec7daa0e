
/*
 * Timing source: milliseconds since the last call, elapsed since start, and running state.
 */
namespace Cynotor.Vccb
{
    public interface ITime
    {
        int GetMilliSecondsSinceLastCall();
        int GetElapsedMilliSecondsSinceStart();
        bool IsRunning();
    }
}
