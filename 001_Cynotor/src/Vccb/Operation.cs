/*
 * Handle for an operation in progress that can be cancelled.
 */
namespace Cynotor.Vccb
{
    public interface Operation
    {
        void Cancel();
    }
}
