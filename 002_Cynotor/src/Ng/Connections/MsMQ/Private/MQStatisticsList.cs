using System.Collections.Generic;
#if !NETFX_CORE && !NETFRAMEWORK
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
