using Cynotor;
using Cynotor.Ng.LogTrace;
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;


namespace Cynotor.Ng.TimersV2
{
    /// <summary>
    /// Single background thread that serves every timer. Each list access happens under
    /// cynotor.ng.synchronization, and the thread only ever waits for the timer that expires first.
    /// </summary>
    public class CTimers
    {
        internal class TTimer
        {
            /// <summary>
            /// Only Start(null, ...) is ever called in this file, so this property is always null
            /// here.
            /// </summary>
            internal System.Type _CallingType { get; set; } // DEBUG ONLY
            
            public ITimers _Interface { get; set; }
            public object _ClientReference { get; set; }
            public uint _Timeout { get; set; }
            /// <summary>
            /// Absolute expiry time on the safetickcount clock, in ms. For example, TickCount 10000
            /// plus a Timeout of 250 gives an _End of 10250.
            /// </summary>
            public ulong _End { get; set; }
            public bool _Repeating { get; set; }            
        }
        
        

        // Implement singleton functionality        
        static readonly CTimers instance = new CTimers();
        public static CTimers Instance { get { return instance; } }


        /// <summary>
        /// Unordered list, so the earliest timer is found by a linear scan each time.
        /// </summary>
        List<TTimer> ActiveTimers = new List<TTimer>();

        // AutoResetEvent: When signaled, threather threat gets released if waiting
        AutoResetEvent ThreadTrigger = new AutoResetEvent(false);

        /// <summary>
        /// Read by the timer thread only after it wakes, so Exit must also signal ThreadTrigger.
        /// </summary>
        bool StopThread = false;


        CTimers()
        {
        }



        /// <summary>
        /// OldFirstExpiringTimer is the timer the current wait was sized for. A timeout only counts
        /// as an expiry if that same timer is still the first one, which stops a cancelled or
        /// restarted timer from firing.
        /// </summary>
        private void TimerThread()
        {
            // Calculate wait first time in - not used the first time since ThreadTrigger is not signaled 
            TimeSpan wait = TimeSpan.FromMilliseconds(-1); // Wait forever

            TTimer OldFirstExpiringTimer = null;
            TTimer NewFirstExpiringTimer = null;

            while (true)
            {                
                // A -1 ms wait blocks until Set is called. On a timeout the result is false, which
                // means the awaited timer is due.
                bool hasBeenSignaled = ThreadTrigger.WaitOne(wait);


                // requires lock!
                lock (cynotor.ng.synchronization)
                {
                    using (CLogTrace.FwFunctionEntry(Activity.Timers))
                    {
                        
                        // Stop thread and exit
                        if (StopThread)
                        {
                            cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Thread stopped");
                            // Breaking inside lock and using still releases the lock and disposes
                            // the trace scope.
                            break; // exits the while loop
                        }                       



                        // HasBeenSignaled = true: A timer may have been added or deleted - there is nothing to do here
                        if (hasBeenSignaled)
                        {
                            cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Thread was signaled");

                            // Find new "first to expire timer"
                            NewFirstExpiringTimer = GetFirstExpiringTimer();
                        }



                        // HasBeenSignaled = false: This should not happen during production - it means that a timer has expired:
                        // Or this thread was initially started and "wait" is set to 0, and if there are no active timers this thread
                        // will simply go on doing a new WaitOne which is ok.
                        else
                        {
                            // Find new "first to expire timer", there is none yet
                            NewFirstExpiringTimer = GetFirstExpiringTimer();


                            // Expire the timer
                            if (OldFirstExpiringTimer == NewFirstExpiringTimer)
                            {


                                if (OldFirstExpiringTimer._End == cynotor.ng.safetickcount.TickCount)
                                    cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Timer expired (exact)");
                                else
                                    if (OldFirstExpiringTimer._End < cynotor.ng.safetickcount.TickCount)
                                        cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Timer expired {0} ms. too early", cynotor.ng.safetickcount.TickCount - OldFirstExpiringTimer._End);
                                    else
                                        cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Timer expired {0} ms. too late", OldFirstExpiringTimer._End - cynotor.ng.safetickcount.TickCount);


                                // if this is a repeating timer, then calculate the new expire time from the current time
                                if (OldFirstExpiringTimer._Repeating)
                                {
                                    cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Repeating timer, update the endtime");
                                    // The next expiry is counted from now, not from the old _End,
                                    // so any lateness carries forward rather than catching up.
                                    OldFirstExpiringTimer._End = cynotor.ng.safetickcount.TickCount + OldFirstExpiringTimer._Timeout;
                                }
                                else
                                {
                                    cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "No repeating timer, remove it");
                                    // A one-shot timer is removed before its handler runs, so
                                    // Cancel called from inside the handler finds it gone.
                                    ActiveTimers.Remove(OldFirstExpiringTimer);
                                }






                                // Trigger the attached timer handler...
                                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Timers, "SystemReference", OldFirstExpiringTimer.GetHashCode());
                                // The handler runs on the timer thread while the lock is held, so
                                // it must not block on another thread that needs that lock.
                                OldFirstExpiringTimer._Interface.Expired(OldFirstExpiringTimer, OldFirstExpiringTimer._ClientReference);


                                // Find new "first to expire timer"
                                NewFirstExpiringTimer = GetFirstExpiringTimer();
                            }
                        }



                        // Calculate next timeout
                        if (NewFirstExpiringTimer == null)
                        {
                            wait = TimeSpan.FromMilliseconds(-1); // Wait forever                           
                            cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "No timers left");                           
                        }
                        else
                        {
                            ulong currentEnd = cynotor.ng.safetickcount.TickCount;

                            // An overdue timer gets a 0 ms wait, because the unsigned subtraction
                            // below would otherwise wrap around.
                            if (NewFirstExpiringTimer._End < currentEnd)
                            {
                                wait = TimeSpan.FromMilliseconds(0);
                                cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Expire immediately");
                            }
                            else
                            {
                                // For example, an _End of 10250 at a currentEnd of 10000 gives a
                                // wait of 250 ms.
                                wait = TimeSpan.FromMilliseconds(NewFirstExpiringTimer._End - currentEnd);
                                cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Next timer will expire in: {0} for {1}", wait.ToString(), NewFirstExpiringTimer._Interface != null ? NewFirstExpiringTimer._Interface.GetType().ToString() : "-");
                            }
                        }



                        // Overwrite the old with the new
                        OldFirstExpiringTimer = NewFirstExpiringTimer;

                    } // FwFunctionEntry
                } // lock
                
            } // while
        }



        CTimers.TTimer GetFirstExpiringTimer()
        {
            // requires lock!


            if (ActiveTimers.Count == 0)
                return null;

            // When several timers share the earliest _End, First picks the one added earliest.
            ulong iMinTime = ActiveTimers.Min(y => y._End);
            return ActiveTimers.First(x => x._End == iMinTime);
        }

        






        internal bool Init()
        {
            StopThread = false;
            // StopThread is cleared before the thread starts, so a restart after Exit does not
            // exit at once.
            cynotor.ng.threadpool.StartThread("TimersV2", () => TimerThread() );


            return true;
        }





        internal void Exit()
        {
            // The flag must be set before the signal, because the thread checks it right after
            // waking.
            StopThread = true;
            ThreadTrigger.Set();
        }




        // Do not use guard since the stack is used to figure out calling method (CLR)
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Start(uint Timeout, ITimers Interface, object ClientReference, out object SystemReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Timers))
            {
                Start(null, Timeout, false, Interface, ClientReference, out SystemReference);
            }                       
        }





        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Start(uint Timeout, bool Repeating, ITimers Interface, object ClientReference, out object SystemReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Timers))
            {
                Start(null, Timeout, Repeating, Interface, ClientReference, out SystemReference);
            }         
        }





        /// <summary>
        /// Callers must hold cynotor.ng.synchronization. A null Interface throws while tracing,
        /// before any timer is added.
        /// </summary>
        void Start(System.Type CallingType, uint Timeout, bool Repeating, ITimers Interface, object ClientReference, out object SystemReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Timers))
            {
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Timers, "CallingType    ", CallingType);
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Timers, "Timeout        ", Timeout);
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Timers, "Repeating      ", Repeating);
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Timers, "Interface      ", Interface.GetHashCode());



                TTimer Timer = new TTimer()
                {
                    _CallingType = CallingType,
                    _Interface = Interface,
                    _ClientReference = ClientReference,
                    _Timeout = Timeout,
                    _Repeating = Repeating
                };
                // A Timeout of 0 gives an _End equal to now, and the timer fires on the next pass
                // of the thread.
                Timer._End = cynotor.ng.safetickcount.TickCount + Timeout;
                // Taken before the Add, so the thread is woken only if the new timer expires
                // sooner than the current first one.
                var OldFirstExpiringTimer = GetFirstExpiringTimer();


                // Add expiring timer
                ActiveTimers.Add(Timer);




                
                // Notify timer thread
                if ((OldFirstExpiringTimer == null) || (Timer._End < OldFirstExpiringTimer._End))
                {
                    cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Timer thread triggered");
                    ThreadTrigger.Set();
                }


                // The TTimer itself serves as the handle; Cancel and Restart match it by
                // reference.
                SystemReference = Timer;
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Timers, "SystemReference", SystemReference.GetHashCode());
            }
        } // Start





        // SystemReference must be a valid (known reference) to trigger cancel timer - otherwise an error is reported from CALLER only
        public void Cancel(object SystemReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Timers))
            {
                // A null reference throws here, before the unknown-timer check is reached.
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Timers, "SystemReference", SystemReference.GetHashCode());
                var Timer = SystemReference as TTimer;



                // Stil a PROGRAMMERS error since changes may have been done in the code
                if (ActiveTimers.Contains(Timer) == false)
                {
                    // Cancelling an expired one-shot or an unknown timer only reports the problem;
                    // nothing else changes.
                    cynotor.ng.guard.SendMailToProgrammer("Canceling a timer that is not running is not a nice thing to do ({0})", SystemReference.GetHashCode());
                    return;
                }
               


                // Before it is removed.
                var OldFirstExpiringTimer = GetFirstExpiringTimer();


                
                // Removet the timer to be cancelled
                ActiveTimers.Remove(Timer);






                // Trigger the timer thread if the thread that was removed was the next one to expire
                if (OldFirstExpiringTimer == Timer)
                {
                    cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Timer thread triggered");
                    ThreadTrigger.Set();
                }
            }
        } // Cancel





        /// <summary>
        /// Clears the caller's handle so it cannot be cancelled twice.
        /// </summary>
        public void Cancel(ref object SystemReference)
        {
            Cancel(SystemReference);
            SystemReference = null;
        }









        public void Restart(object SystemReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Timers))
            {            
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Timers, "SystemReference", SystemReference.GetHashCode());
                var Timer = SystemReference as TTimer;



                // Stil a PROGRAMMERS error since changes may have been done in the code
                if (ActiveTimers.Contains(Timer) == false)
                {
                    cynotor.ng.guard.SendMailToProgrammer("Restarting a timer that is not running is not a nice thing to do");
                    return;
                }


                
                // Overwrite time to end with new time
                Timer._End = cynotor.ng.safetickcount.TickCount + Timer._Timeout;


                // Find new "first to expire timer"
                var NewFirstExpiringTimer = GetFirstExpiringTimer();


                
                // Trigger the timer thread if the restarted timer is now the next one to expire (just to recalculate)
                if (NewFirstExpiringTimer == Timer)
                {
                    cynotor.ng.logtrace.trace.FwTrace(Activity.Timers, "Timer thread triggered");
                    ThreadTrigger.Set();
                }
            }
        } // Restart








    }
}
