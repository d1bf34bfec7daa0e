using System.Collections.Generic;
#if !NETFX_CORE && !NETFRAMEWORK
using System.Messaging;
#endif

namespace Cynotor.Ng.Connections.MsMQ.Private
{
    public class MQStatisticsList : List<MQStatistics>
    {
        public MQStatisticsList() : base()
        {
        }
    }
}
