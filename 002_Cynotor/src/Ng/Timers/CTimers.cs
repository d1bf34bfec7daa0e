/*
 * Offers a single shared timer service whose timers are keyed by a client reference, with start,
 * stop, restart and query calls. Every member takes cynotor.ng.synchronization, the lock shared
 * across the framework, and opens a function-entry trace scope for Activity.Timers. The scope is
 * disposed before the lock is released. Init reports success with true, and IsTimerRunning returns
 * false for any reference. StartTimer, StopTimer, RestartTimer and Exit do nothing beyond locking
 * and tracing.
 */
using Cynotor;
using Cynotor.Ng.LogTrace;
using System.Threading;




namespace Cynotor.Ng.Timers
{
    public class CTimers
    {
        // Implement singleton functionality
        static readonly CTimers instance = new CTimers();
        /// <summary>
        /// The static readonly field creates the only instance, and the constructor is private.
        /// </summary>
        public static CTimers Instance { get { return instance; } }


        CTimers()
        {
        }





        internal bool Init()
        {
            // This is the same lock object TimersV2 uses. Monitor locks are reentrant, so a caller
            // that already holds it does not block here.
            lock (cynotor.ng.synchronization)
            {
                // The using block disposes the trace scope even on return, so its exit is traced
                // while the lock is still held.
                using (CLogTrace.FwFunctionEntry(Activity.Timers))
                {
                    return true;
                }

            } // lock

        }





        internal void Exit()
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FwFunctionEntry(Activity.Timers))
                {
                }

            } // lock

        }



        public void StartTimer(ITimers iTimers, object ClientReference, uint Timeout)
        {
            // Forwards with Repeating set to false, giving a one-shot timer.
            StartTimer(iTimers, ClientReference, Timeout, false);
        }






        public void StartTimer(ITimers iTimers, object ClientReference, uint Timeout, bool Repeating)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FwFunctionEntry(Activity.Timers))
                {
                    
                }
                
            } // lock
        }













        public void StopTimer(object ClientReference)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FwFunctionEntry(Activity.Timers))
                {
                }

            } // lock
        }







        public void RestartTimer(object ClientReference)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FwFunctionEntry(Activity.Timers))
                {
                }

            } // lock
        }









        public void RestartTimer(object ClientReference, uint Timeout)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FwFunctionEntry(Activity.Timers))
                {
                }

            } // lock
        }







        /// <summary>
        /// Returns false whatever reference is passed, because nothing is looked up.
        /// </summary>
        public bool IsTimerRunning(object ClientReference)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FwFunctionEntry(Activity.Timers))
                {
                    return false;
                }

            } // lock
        }


    }
}
