/*
 * Holds the one process-wide registry of MessageCache objects, reached through the static
 * Instance; the private constructor stops any other copy. Caches add and remove themselves, and
 * Trace forwards to each registered cache in the order they were added.
 */
using System.Collections.Generic;

using Cynotor.Ng.LogTrace;


namespace Cynotor.Ng.Messaging
{
    internal class MessageCacheList
    {
        public static readonly MessageCacheList Instance = new MessageCacheList();
        private MessageCacheList(){}
        
        private List<MessageCache> _MessageCaches = new List<MessageCache>();

        internal void Add(MessageCache mc)
        {
            _MessageCaches.Add(mc);
        }

        internal void Remove(MessageCache mc)
        {
            _MessageCaches.Remove(mc);
        }

        internal void Trace()
        {
            using (CLogTrace.FwFunctionEntry(Activity.General, null))
            {
                foreach (MessageCache mc in _MessageCaches)
                {
                    mc.Trace();
                }
            }
        }

        
    }
}
