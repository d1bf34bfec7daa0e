/*
 * Provides the one process-wide object whose monitor every lock helper enters, and reports whether
 * the calling thread currently holds that monitor.
 */
using System.Threading;
using System.Runtime.CompilerServices;

namespace Cynotor.Ng.Synchronization1
{
    public sealed class CSynchronization
    {
        static readonly CSynchronization instance = new CSynchronization();

        public static CSynchronization Instance {get {return instance;}}

        public bool IsLocked
        {
            get
            {
                return Monitor.IsEntered(this);
            }
        }
    }
}
