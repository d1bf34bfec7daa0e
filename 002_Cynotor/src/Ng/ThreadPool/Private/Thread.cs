using System;
using Windows.System.Threading;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.ThreadPool.Private
{
    class Thread : IThread
    {
        /// <summary>
        /// Because this is async void, the caller returns at the first await and cannot observe
        /// completion or exceptions of the work item.
        /// </summary>
        public async void Start(string Name, ThreadPool.Priority Priority, ThreadPool.ThreadFunction Worker)
        {
            WorkItemPriority pri = WorkItemPriority.Normal;
            using (CLogTrace.FwFunctionEntry(Activity.ThreadPool, this))
            {
                // Until WP 8.0 System.Threading.ThreadPool(s) for background threads do not exist, they can
                // only run on the main thread. When they run async on the main thread real multi threading
                // is not present. This explains why Windows code often runs synchronously on a background thread!
                // See also: https://social.msdn.microsoft.com/Forums/en-US/f21e41a3-3650-4a5c-8b82-e96375ec2bbb/threadpool-getnextthread-bug-wp7?forum=wpdevelop


                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.ThreadPool, "Name    ", Name);
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.ThreadPool, "Priority", Priority);


                // WinRT work items only have Low, Normal and High, so Lowest and Highest are
                // mapped to their nearest value and logged.
                switch (Priority)
                {
                    case ThreadPool.Priority.Lowest:    pri = WorkItemPriority.Low;
                        cynotor.ng.logtrace.Log("Priority {0} does not exist for WinRT, switching to {1}", Priority, pri);
                        break;
                    case ThreadPool.Priority.Low:       pri = WorkItemPriority.Low;
                        break;
                    case ThreadPool.Priority.Normal:    pri = WorkItemPriority.Normal;
                        break;
                    case ThreadPool.Priority.High:      pri = WorkItemPriority.High;
                        break;
                    case ThreadPool.Priority.Highest:   pri = WorkItemPriority.High;
                        cynotor.ng.logtrace.Log("Priority {0} does not exist for WinRT, switching to {1}", Priority, pri);
                        break;
                }
            }
            // The work item is queued after the trace scope has ended. Worker runs on a WinRT pool
            // thread, not on the caller's thread.
            await global::Windows.System.Threading.ThreadPool.RunAsync(
                delegate { Worker(); },
                pri);
        }

        public void Stop()
        {
        }

    }
}
