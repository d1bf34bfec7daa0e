/*
 * Implements the process-wide lock behind the Synchronization helpers, all built on the monitor of
 * CSynchronization.Instance. LockObject enters the monitor and counts the nesting depth.
 * UnlockObject releases as many entries as that count records and takes the same number back on
 * Dispose, so synchronous work can run without the lock. The async guard and await marker
 * cooperate through two static values: each marker takes the monitor back after its await and
 * keeps it until the next marker or the guard's Dispose releases it. Misuse is reported through
 * SendMailToProgrammer, and execution carries on afterwards.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Cynotor.Ng.Synchronization1
{
    class LockObject : IDisposable
    {
        /// <summary>
        /// Nesting depth of Lock() scopes. Because the monitor is reentrant, a thread inside two
        /// nested Lock() scopes has entered it twice and the count is 2. UnlockObject reads this
        /// count to know how many times to exit.
        /// </summary>
        internal static int _RecursionCount;
        
        internal LockObject()
        {
            Monitor.Enter(CSynchronization.Instance);

            _RecursionCount++;
        }

        public void Dispose()
        {
            _RecursionCount--;
            Monitor.Exit(CSynchronization.Instance);
        }
    }

    class UnlockObject : IDisposable
    {
        /// <summary>
        /// ThreadStatic gives each thread its own marker, so the nested-unlock check only sees
        /// unlock scopes opened on the same thread.
        /// </summary>
        [ThreadStatic]
        static UnlockObject _CurrentlyActiveUnlockObject = null;

        /// <summary>
        /// Increased on each UnlockObject construction and only written to the trace. It starts at
        /// 10, so the first unlock logs 11.
        /// </summary>
        internal static uint _StackResumeId = 10;

        private Cynotor.Ng.LogTrace._Private.FunctionEntry    _AssociatedFunctionEntry;
        private int _RecursionCount;

        internal UnlockObject()
        {
            if (LockObject._RecursionCount == 0)
            {
                cynotor.ng    .guard.SendMailToProgrammer("Trying to unlock something that is not locked at all, please correct this");
            }

            if(_CurrentlyActiveUnlockObject != null)
            {
                cynotor.ng.guard.SendMailToProgrammer("Nested unlock's are not allowed, please correct this");
            }
            _CurrentlyActiveUnlockObject = this;
            // The current trace function entry is saved and cleared before the lock is released.
            // Dispose restores it and marks it ReEntering.
            _AssociatedFunctionEntry = Cynotor.Ng.LogTrace._Private.FunctionEntry._CurrentEntry;
            Cynotor.Ng.LogTrace._Private.FunctionEntry._CurrentEntry = null;

            using(Cynotor.Ng.LogTrace.CLogTrace.FwFunctionEntry(Cynotor.Ng.LogTrace.Activity.Synchronization, this)){

                _StackResumeId = _StackResumeId + 1;
                _RecursionCount = LockObject._RecursionCount;

                cynotor.ng.logtrace.FwTraceFunctionParameter(Cynotor.Ng.LogTrace.Activity.Synchronization, "StackResumeId  ", _StackResumeId);
                cynotor.ng.logtrace.FwTraceFunctionParameter(Cynotor.Ng.LogTrace.Activity.Synchronization, "_RecursionCount", _RecursionCount);

                cynotor.ng.logtrace.FwTrace(Cynotor.Ng.LogTrace.Activity.Synchronization, "Unlocking thread for synchronous work");
            }
            cynotor.ng.logtrace.indent.Level = 0;

            // The shared count is zeroed and the monitor exited once per recorded entry, leaving
            // it fully free. Inside two nested Lock() scopes the loop runs twice; with a count of
            // 0 (the warned case) it exits nothing.
            LockObject._RecursionCount = 0;
            for (var iii = 0; iii < _RecursionCount; iii++)
            {
                Monitor.Exit(CSynchronization.Instance);
            }
        }

        public void Dispose()
        {
            // Re-enters the monitor as many times as the constructor released it, blocking until
            // other threads let go. Only then does it restore the shared count, so the outer
            // Lock() scopes can later decrement it back to 0.
            for (var iii = 0; iii < _RecursionCount; iii++)
            {
                Monitor.Enter(CSynchronization.Instance);
            }
            LockObject._RecursionCount = _RecursionCount;

            _CurrentlyActiveUnlockObject = null;
            using(Cynotor.Ng.LogTrace.CLogTrace.FwFunctionEntry(Cynotor.Ng.LogTrace.Activity.Synchronization, this))
            {
                cynotor.ng.logtrace.FwTraceFunctionParameter(Cynotor.Ng.LogTrace.Activity.Synchronization, "StackResumeId  ", _StackResumeId);
                cynotor.ng.logtrace.FwTraceFunctionParameter(Cynotor.Ng.LogTrace.Activity.Synchronization, "_RecursionCount", _RecursionCount);

                cynotor.ng.logtrace.FwTrace(Cynotor.Ng.LogTrace.Activity.Synchronization, "Re-locked thread after synchronous work");

                if(_AssociatedFunctionEntry != null)
                {
                    cynotor.ng.logtrace.FwTrace(Cynotor.Ng.LogTrace.Activity.Synchronization, "Resuming {0}", _AssociatedFunctionEntry._text);
                }

                cynotor.ng.logtrace.indent.Push();

                _RecursionCount = 0;
                cynotor.ng.logtrace.indent.Push();
            }
            if(_AssociatedFunctionEntry != null)
            {
                _AssociatedFunctionEntry.ReEntering = true;
                Cynotor.Ng.LogTrace._Private.FunctionEntry._CurrentEntry = _AssociatedFunctionEntry;
            }
        }

        private static void TraceCurrentFunctionStack()
        {
        }
    }

    class AsyncAwaitWithinLockGuardObject : IDisposable
    {
        /// <summary>
        /// A single count for the whole process, not one per thread. AsyncAwaitWithinLockObject
        /// checks it both when it is created and after each await.
        /// </summary>
        internal static int _guardsActive = 0;

        internal AsyncAwaitWithinLockGuardObject()
        {
            using(Cynotor.Ng.LogTrace.CLogTrace.FwFunctionEntry(Cynotor.Ng.LogTrace.Activity.Synchronization, this)){
                _guardsActive++;
            }
        }

        void IDisposable.Dispose()
        {
            _guardsActive--;
            // When the last await marker left the monitor held, the guard's Dispose releases that
            // final entry; otherwise it only writes a trace entry.
            if (AsyncAwaitWithinLockObject._lockedByThisClass)
            {
                using(Cynotor.Ng.LogTrace.CLogTrace.FwFunctionEntry(Cynotor.Ng.LogTrace.Activity.Synchronization, this)){
                    AsyncAwaitWithinLockObject._lockedByThisClass = false;
                    cynotor.ng.logtrace.indent.Level = 0;
                    cynotor.ng.logtrace.FwTrace(Cynotor.Ng.LogTrace.Activity.Synchronization, "Unlock");
                }
                Monitor.Exit(CSynchronization.Instance);
            }
            else
            {
                using(Cynotor.Ng.LogTrace.CLogTrace.FwFunctionEntry(Cynotor.Ng.LogTrace.Activity.Synchronization, this)){
                }
            }
        }
    }

    class AsyncAwaitWithinLockObject : IDisposable
    {
        /// <summary>
        /// True while the monitor is held on behalf of an await marker whose await has completed.
        /// Trace within one guard: marker A releases nothing because the flag is false. After its
        /// await, A.Dispose enters the monitor and sets the flag. Marker B then clears the flag and
        /// exits, and B.Dispose enters and sets it again. Finally the guard's Dispose clears it and
        /// exits.
        /// </summary>
        internal static bool _lockedByThisClass = false;

        private Cynotor.Ng.LogTrace._Private.FunctionEntry   _AssociatedFunctionEntry;

        internal AsyncAwaitWithinLockObject()
        {
            if (AsyncAwaitWithinLockGuardObject._guardsActive == 0)
            {
                cynotor.ng.guard.SendMailToProgrammer("You are using an AsyncAwaitWithinLockObject without using the AsyncAwaitWithinLockGuardObject. Put a \"using (AsyncAwaitWithinLockGuard())\" scope around your async function");
            }
            if(_lockedByThisClass)
            {
                using(Cynotor.Ng.LogTrace.CLogTrace.FwFunctionEntry(Cynotor.Ng.LogTrace.Activity.Synchronization, this))
                {
                    cynotor.ng.logtrace.FwTrace(Cynotor.Ng.LogTrace.Activity.Synchronization, "Unlock");
                    _lockedByThisClass = false;
                }
                cynotor.ng.logtrace.indent.Level = 0;
                _AssociatedFunctionEntry = Cynotor.Ng.LogTrace._Private.FunctionEntry._CurrentEntry;
                Cynotor.Ng.LogTrace._Private.FunctionEntry._CurrentEntry = null;

                Monitor.Exit(CSynchronization.Instance);
            }
            else
            {
                using(Cynotor.Ng.LogTrace.CLogTrace.FwFunctionEntry(Cynotor.Ng.LogTrace.Activity.Synchronization, this))
                {
                }
                cynotor.ng.logtrace.indent.Level = 0;
                _AssociatedFunctionEntry = Cynotor.Ng.LogTrace._Private.FunctionEntry._CurrentEntry;
                Cynotor.Ng.LogTrace._Private.FunctionEntry._CurrentEntry = null;
            }
        }

        void IDisposable.Dispose()
        {
            // Wait for lock
            Monitor.Enter(CSynchronization.Instance);

            using(Cynotor.Ng.LogTrace.CLogTrace.FwFunctionEntry(Cynotor.Ng.LogTrace.Activity.Synchronization, this))
            {
                cynotor.ng.logtrace.FwTrace(Cynotor.Ng.LogTrace.Activity.Synchronization, "Locked");

                if(_AssociatedFunctionEntry != null)
                {
                    cynotor.ng.logtrace.FwTrace(Cynotor.Ng.LogTrace.Activity.Synchronization, "Resuming {0}", _AssociatedFunctionEntry._text);
                    _AssociatedFunctionEntry.ReEntering = true;
                }

                cynotor.ng.logtrace.indent.Push();
                cynotor.ng.logtrace.indent.Push();
                Cynotor.Ng.LogTrace._Private.FunctionEntry._CurrentEntry = _AssociatedFunctionEntry;

                // A flag that is already set means another marker's Dispose kept the monitor, so
                // this extra entry is released at once. With no guard open nothing would release
                // it later, so it is exited straight away too.
                if(_lockedByThisClass)
                {
                    cynotor.ng.guard.SendMailToProgrammer("You are using an AsyncAwaitWithinLockObject in a nested way");
                    Monitor.Exit(CSynchronization.Instance);
                }
                else
                {
                    if (AsyncAwaitWithinLockGuardObject._guardsActive == 0)
                    {
                        Monitor.Exit(CSynchronization.Instance);
                    }
                    else
                    {
                        _lockedByThisClass = true;
                    }
                }
                
            }
        }
    }
}
