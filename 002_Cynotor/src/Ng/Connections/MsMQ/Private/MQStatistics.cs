using System;
#if !NETFX_CORE
#endif

namespace Cynotor.Ng.Connections.MsMQ.Private
{
    public class MQStatistics
    {
        public MQStatistics()
        {
            this.SystemReference = null;
            this.DestinationName = string.Empty;
            this.LoadBalanceGroup = string.Empty;
            this.Path = string.Empty;
            this.Open = false;
            this.MemQueueInMemory = 0;
            this.MemQueueMaxInMemory = 0;
            this.MemQueueProcessed = 0;
            this.MessagesSend = 0;
        }
       
        public object SystemReference { get; set; }

        public string DestinationName { get; set; }
        public string LoadBalanceGroup { get; set; }
        public string Path { get; set; }
        public bool Open { get; set; }

        /// <summary>
        /// Amount of items stored in memory
        /// </summary>
        public UInt64 MemQueueInMemory { get; set; }

        public UInt64 MemQueueMaxInMemory { get; set; }

        /// <summary>
        /// Amount of messages already processed
        /// </summary>
        public UInt64 MemQueueProcessed { get; set; }
        public UInt64 MessagesSend { get; set; }
    }
}
