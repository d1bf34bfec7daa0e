/*
 * Declares an internal thread that starts with a name, a priority and a worker function.
 */
namespace Cynotor.Ng.ThreadPool.Private
{
	interface IThread
	{
		void Start(string Name, ThreadPool.Priority Priority, ThreadPool.ThreadFunction Worker);
		void Stop();
	}
}
