/*
 * Capture callback that receives captured bytes as a buffer slice, and a stop with its reason.
 */
namespace Cynotor.Vccb
{
    public interface ICapture
    {
        void Data(byte[] data, int offset, int dataSize);
        void Stopped(EStopReason stopReason, string description);
    }
}
