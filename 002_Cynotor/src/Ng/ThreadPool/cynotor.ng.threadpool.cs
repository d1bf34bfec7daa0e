/*
 * Runs worker delegates through a single internal ThreadPool instance that keeps pool threads in
 * two linked lists, available and running. StartThread reuses the most recently added available
 * Thread or creates a new one, then hands it the name, priority and worker; the two-argument
 * overload uses Normal priority. The lists change only through SetBusy, SetAvailable,
 * ThreadStarted and ThreadStopped. Exit stops every thread found in either list.
 */
using System.Collections.Generic;
using Cynotor.Ng;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.ThreadPool.Private;

namespace Cynotor.Ng.ThreadPool
{
    /// <summary>
    /// Implements the thread-pool.
    /// </summary>
    public class ThreadPool
    {
        public delegate void ThreadFunction();

        public enum Priority
        {
            Lowest,
            Low,
            Normal,
            High,
            Highest
        };

        readonly LinkedList<Thread> AvailableThreads;
        readonly LinkedList<Thread> RunningThreads;

        internal static readonly ThreadPool Instance = new ThreadPool();

        internal bool Init()
        {
            return true;
        }

        internal void Exit()
        {
            // Both lists are copied before any Stop call, so a Stop that reports back through
            // ThreadStopped would not change a list that is still being enumerated.
            var Threads = new List<Thread>();
            lock (cynotor.ng.synchronization)
            {
                foreach (var Thread in AvailableThreads)
                {
                    Threads.Add(Thread);
                }
                foreach (var Thread in RunningThreads)
                {
                    Threads.Add(Thread);
                }
                foreach (var Thread in Threads)
                {
                    Thread.Stop();
                }
            }
        }

        private ThreadPool()
        {
            AvailableThreads = new LinkedList<Thread>();
            RunningThreads = new LinkedList<Thread>();
        }

        public void StartThread(string name, ThreadFunction worker)
        {
            StartThread(name, Priority.Normal, worker);
        }

        public void StartThread(string name, Priority priority, ThreadFunction worker)
        {
            using (CLogTrace.FwFunctionEntry(Activity.ThreadPool))
            {
                Thread Thread = null;
                if (AvailableThreads.Count > 0)
                {
                    // The reused thread is read, not removed, so it stays in AvailableThreads
                    // until SetBusy moves it.
                    Thread = AvailableThreads.Last.Value;
                }
                else
                {
                    Thread = new Thread();
                }
                Thread.Start(name, priority, worker);
            }
        }

        internal void SetBusy(Thread Thread)
        {
            // Remove returns false for a thread that is not in the list, so only a thread found
            // among the available ones is moved to running.
            if (AvailableThreads.Remove(Thread))
            {
                RunningThreads.AddLast(Thread);
            }
        }

        internal void SetAvailable(Thread Thread)
        {
            if (RunningThreads.Remove(Thread))
            {
                AvailableThreads.AddLast(Thread);
            }
        }

        internal void ThreadStarted(Thread Thread)
        {
            AvailableThreads.AddLast(Thread);
        }

        internal void ThreadStopped(Thread Thread)
        {
            AvailableThreads.Remove(Thread);
            RunningThreads.Remove(Thread);
        }

    }

}
