using System;

namespace Cynotor.Ng.Connections.Ssl
{
    /// <summary>
    /// A class gathering information of SSL connection.
    /// </summary>
    public class StatisticsRecord
    {
        /// <summary>
        /// Flag to indicate connection status
        /// </summary>
        public enum EState
        {
            /// <summary>
            /// Outbound connection is just configured
            /// </summary>
            OutboundConfigured,
            /// <summary>
            /// Outbound connection is active
            /// </summary>
            OutboundConnected,
            /// <summary>
            /// The connection is inbound and active
            /// </summary>
            InboundConnected,
            /// <summary>
            /// Connection is disconnected
            /// </summary>
            Disconnected,

        }

        #region Generated properties
        /// <summary>
        /// Get the flag to indicate if the connection is outbound or inbound and if it is active or disconnected
        /// </summary>
        public EState State { get; internal set; }
        /// <summary>
        /// Get the text to be used in displaying the connection properties
        /// </summary>
        public string DisplayName { get; internal set; }
        /// <summary>
        /// Get the name of the client certificate used or nnull if no client certificate was used
        /// </summary>
        public string CertificateName { get; internal set; }
        /// <summary>
        /// Get the utc time when the connection became active
        /// </summary>
        public DateTime UtcCreateTime { get; internal set; }
        /// <summary>
        /// Get the source endpoint of the connection binding
        /// </summary>
        public string SourceEP { get; internal set; }
        /// <summary>
        /// Get the target endpoint of the connection binding
        /// </summary>
        public string TargetEP { get; internal set; }
        /// <summary>
        /// Get the total nr of bytes sent on the connection since start
        /// </summary>
        public long BytesTX { get; internal set; }
        /// <summary>
        /// Get the total nr of bytes received on the connection since start
        /// </summary>
        public long BytesRX { get; internal set; }
        #endregion

        /// <summary>
        /// Get the average nr of bytes sent per second, calculated over the time elapsed since the last calculation.
        /// If less than a second has elapsed since then, the last calculated value is returned.
        /// </summary>
        public int BytesSecTx
        {
            get
            {
                DateTime now = DateTime.Now;
                // Rates are averaged over the time since the last calculation and refreshed at
                // most once a second. E.g. 5000 bytes over 2500 ms gives 2000 bytes per second.
                var t = now - LastCalculationTx;

                if (t.TotalMilliseconds >= 1000)
                {
                    // Multiplies by 1.0 to force floating-point division; the result is truncated
                    // to int.
                    LastBytesPerSecondTx = (int)((BytesTX - LastNrOfBytesTx) / ((1.0 * t.TotalMilliseconds) / 1000.0));
                    LastCalculationTx = now;
                    LastNrOfBytesTx = BytesTX;
                }

                return LastBytesPerSecondTx;
            }
        }
        /// <summary>
        /// Get the average nr of bytes received per second, calculated over the time elapsed since the last calculation.
        /// If less than a second has elapsed since then, the last calculated value is returned.
        /// </summary>
        public int BytesSecRx
        {
            get
            {
                DateTime now = DateTime.Now;
                // Same windowed averaging as the send rate, using its own receive counters.
                var t = now - LastCalculationRx;

                if (t.TotalMilliseconds >= 1000)
                {
                    LastBytesPerSecondRx = (int)((BytesRX - LastNrOfBytesRx) / ((1.0 * t.TotalMilliseconds) / 1000.0));
                    LastCalculationRx = now;
                    LastNrOfBytesRx = BytesRX;
                }

                return LastBytesPerSecondRx;
            }
        }


        #region Properties used to calculate averages
        /// <summary>
        /// Starting at construction time makes the first window measure from when the record was
        /// created.
        /// </summary>
        private DateTime LastCalculationTx = System.DateTime.Now;
        private int LastBytesPerSecondTx = 0;
        private Int64 LastNrOfBytesTx = 0;

        private DateTime LastCalculationRx = System.DateTime.Now;
        private int LastBytesPerSecondRx = 0;
        private Int64 LastNrOfBytesRx = 0;
        #endregion
    }
}
