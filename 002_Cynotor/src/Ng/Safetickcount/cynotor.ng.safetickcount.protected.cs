using System;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Cynotor.Ng.Safetickcount
{
    public class SafeTickCount
    {
        static readonly SafeTickCount instance = new SafeTickCount();

        /// <summary>
        /// The counter starts from the tick count at instance creation, so TickCount counts
        /// milliseconds since then, not since boot.
        /// </summary>
        UInt32 _uiLastTickCount = (uint)Environment.TickCount;
        UInt64 _ui64LastRelativeTime = 0;

        public static SafeTickCount Instance { get { return instance; } }
         
        public UInt64   TickCount
        {
            get
            {
                UInt32 ui32TickCount;
                UInt64 ui64RelativeTime;
                lock (cynotor.ng.synchronization)
                {
                    ui32TickCount = (uint)Environment.TickCount;
                    //
                    // Handle the common case by far: the current tick count is larger
                    // than the previous value, then use the delta to advance the counter.
                    //
                    // If the current tick count is smaller than the previous value, the 32 bit
                    // counter wrapped around after 49 days. The unsigned delta still gives the time
                    // expired since the previous call, as long as consecutive calls are less than
                    // half the counter range apart. A larger delta only updates the reference value.
                    //
                    if (ui32TickCount - _uiLastTickCount < ((uint)UInt32.MaxValue / 2) + 1)
                    {
                        // Example: with the last value 4294967290 and the current value 10, the
                        // unsigned difference is 16, so 16 ms are added despite the wrap.
                        _ui64LastRelativeTime += (System.Convert.ToUInt64(ui32TickCount - _uiLastTickCount));
                    }

                    // The reference is updated even when the delta is skipped, so a too-large jump
                    // is dropped rather than added on a later call.
                    _uiLastTickCount = ui32TickCount;
                    ui64RelativeTime = _ui64LastRelativeTime;
                }
                return ui64RelativeTime;
            }
        }
    }
}
