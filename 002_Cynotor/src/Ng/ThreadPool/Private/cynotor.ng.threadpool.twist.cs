/*
 * Declares the start and stop contract a pool thread implementation provides.
 */
namespace Cynotor.Ng.ThreadPool.Private
{
    interface IThread
    {
        void Start(string Name, ThreadPool.Priority Priority, ThreadPool.ThreadFunction Worker);
    
        void Stop();
    }
}
