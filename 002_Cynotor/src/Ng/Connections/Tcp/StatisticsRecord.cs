/*
 * Holds per-connection TCP statistics: state, endpoints, display name and byte totals that are set
 * within the assembly, plus send and receive rates computed on demand. Each rate getter recomputes
 * only when at least one second has passed since its last computation and otherwise returns the
 * cached value.
 */
using System;

namespace Cynotor.Ng.Connections.Tcp
{
    public class StatisticsRecord
    {
        public enum EState
        {
            OutboundConfigured,
            OutboundConnected,
            InboundConnected,
            Disconnected
        }

        /// <summary>
        /// Start of the current send-rate window; as a default DateTime, it makes the first read
        /// see a huge gap and yield a rate near zero.
        /// </summary>
        private DateTime LastCalculationTx;
        private int LastBytesPerSecondTx = 0;
        private Int64 LastNrOfBytesTx = 0;

        private DateTime LastCalculationRx;
        private int LastBytesPerSecondRx = 0;
        private Int64 LastNrOfBytesRx = 0;

        public DateTime UtcCreateTime { get; internal set; }
        public StatisticsRecord.EState State { get; internal set; }
        public string DisplayName { get; internal set; }
        public string SourceEP { get; internal set; }
        public string TargetEP { get; internal set; }
        public Int64 BytesTX { get; internal set; }
        public Int64 BytesRX { get; internal set; }

        public int BytesSecTx
        {
            get
            {
                DateTime ttTimeNow = DateTime.Now;
                TimeSpan nTimeBetweenLastCalculation = ttTimeNow - LastCalculationTx;
                if(nTimeBetweenLastCalculation.TotalMilliseconds >= 1000)
                {
                    // Example: 5000 more bytes than last time over 2000 ms gives 5000 / 2.0 = 2500
                    // bytes per second, after which the window restarts from now.
                    LastBytesPerSecondTx = (int)((this.BytesTX - LastNrOfBytesTx) / (nTimeBetweenLastCalculation.TotalMilliseconds / 1000.0));
                    LastCalculationTx = ttTimeNow;
                    LastNrOfBytesTx = this.BytesTX;
                }
                return LastBytesPerSecondTx;
            }
        }

        public int BytesSecRx
        {
            get
            {
                DateTime ttTimeNow = DateTime.Now;
                TimeSpan nTimeBetweenLastCalculation = ttTimeNow - LastCalculationRx;
                // Same windowed computation as BytesSecTx, using the receive counters.
                if(nTimeBetweenLastCalculation.TotalMilliseconds >= 1000)
                {
                    LastBytesPerSecondRx = (int)((this.BytesRX - LastNrOfBytesRx) / (nTimeBetweenLastCalculation.TotalMilliseconds / 1000.0));
                    LastCalculationRx = ttTimeNow;
                    LastNrOfBytesRx = this.BytesRX;
                }

                return LastBytesPerSecondRx;
            }
        }
    }
}
