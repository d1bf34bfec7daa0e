using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Cynotor.Ng
{
    public class Synchronization
    {
        /// <summary>
        /// Set a lock around the following code block
        /// </summary>
        public static IDisposable Lock()
        {
            return new Cynotor.Ng.Synchronization1.LockObject();
        }

        /// <summary>
        /// Set a unlock around the following code block
        /// </summary>
        public static IDisposable Unlock()
        {
            return new Cynotor.Ng.Synchronization1.UnlockObject();
        }

        /// <summary>
        /// Indication if already locked, internal use only!!
        /// </summary>
        public static bool IsLocked { get { return Cynotor.Ng.Synchronization1.CSynchronization.Instance.IsLocked; }  }


        /// <summary>
        /// Set a marker for async functions, this one must always precede AsyncAwaitWithinLock. 
        /// Every async function must have this function immediatly around the scope
        /// </summary>
        public static IDisposable AsyncAwaitWithinLockGuard()   
        {   
            return new Cynotor.Ng.Synchronization1.AsyncAwaitWithinLockGuardObject();    
        }

        /// <summary>
        /// Set a marker immediatly before every await in an async function.
        /// This one must be preceded with an AsyncAwaitWithinLockGuard
        /// This marker signals that the lock temporarily looses control over what is going on in this function.
        /// The function will emit a logtrace for the duration that the marker is claiming control over the scope.
        /// </summary>
        public static IDisposable AsyncAwaitWithinLock()       
        {   
            return new Cynotor.Ng.Synchronization1.AsyncAwaitWithinLockObject();    
        }
    }
}
