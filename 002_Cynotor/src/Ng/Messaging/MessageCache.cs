/*
 * Pools CMessage objects by concrete type, so callers can claim a message and later release it for
 * reuse instead of allocating a new one. Claim looks up or creates the per-type list for
 * typeof(T), then pops a free container or creates a new one. Release finds the list by the
 * message's runtime type, marks the container free, pushes it and clears the message. Every public
 * method and each list operation locks the shared cynotor.ng.synchronization object; Monitor is
 * reentrant, so the nested locks on one thread do not block. Each cache enters itself in
 * MessageCacheList on construction and leaves it in its finalizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cynotor.Ng;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Messaging
{
    /// <summary>
    /// Container class to store cached pointer for 
    /// Message Cache.
    /// </summary>
    public class MessageCache
    {
        /// <summary>
        /// Holds one pool per message type. AllObjects keeps every container ever created for that
        /// type, and FreeObjectStack keeps the released ones, with the most recent on top.
        /// </summary>
        private class CachedMessageContainerList
        {
            public System.Type MessageType { get; set; }
            private System.Collections.Generic.Stack<CachedMessageContainer> FreeObjectStack = new System.Collections.Generic.Stack<CachedMessageContainer>();
            private System.Collections.Generic.List<CachedMessageContainer> AllObjects = new System.Collections.Generic.List<CachedMessageContainer>();

            public T Claim<T>() where T : CMessage ,new()
            {
                bool bLockTaken = false;
                Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
                try
                {
                    syncInstance = cynotor.ng.synchronization;
                    System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);

                    // With nothing free, a new container is made and handed out directly, so it
                    // never passes through the stack while claimed.
                    if (this.FreeObjectStack.Count == 0)
                    {
                        MessageCache.CachedMessageContainer item = new MessageCache.CachedMessageContainer();
                        item.cachedobject = new T() as CMessage;
                        item.LastClaimTime = System.DateTime.Now;
                        // The Id is the count before the add, so containers are numbered 0, 1, 2
                        // in creation order.
                        item.Id = AllObjects.Count;
                        this.AllObjects.Add(item);
                        // The cast holds because the list is keyed by typeof(T) and its objects
                        // are made with new T().
                        return item.cachedobject as T;
                    }

                    // Reuse is last in, first out: the message released most recently is claimed
                    // first.
                    CachedMessageContainer stackElement = this.FreeObjectStack.Pop();
                    stackElement.Claimed = true;
                    stackElement.LastClaimTime = System.DateTime.Now;
 
                    return stackElement.cachedobject as T;
                }
                finally
                {
                    if (bLockTaken == true)
                    {
                        System.Threading.Monitor.Exit(syncInstance);
                    }
                }
            }

            public void Release(CMessage message)
            {
                bool bLockTaken = false;
                Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
                try
                {
                    syncInstance = cynotor.ng.synchronization;
                    System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);

                    // Single needs exactly one container holding this exact object, so a message
                    // not claimed from this list makes it throw InvalidOperationException.
                    MessageCache.CachedMessageContainer element = this.AllObjects.Single(x => x.cachedobject == message);
                    element.Claimed = false;
                    this.FreeObjectStack.Push(element);
                    // The message is cleared while the lock is still held, so a later Claim, which
                    // takes the same lock, gets it already cleared.
                    element.cachedobject.Clear();
                }
                finally
                {
                    if (bLockTaken == true)
                    {
                        System.Threading.Monitor.Exit(syncInstance);
                    }
                }
            }

            public void Trace()
            {
                using (CLogTrace.FwFunctionEntry(Activity.General, this))
                {
                    cynotor.ng.logtrace.FwTrace(Activity.General, "Total number of items   = {0}", this.AllObjects.Count);
                    // Claimed and free counts together add up to the total, since each container
                    // is one or the other.
                    cynotor.ng.logtrace.FwTrace(Activity.General, "Number of claimed items = {0}", this.AllObjects.Count(x => x.Claimed == true));
                    cynotor.ng.logtrace.FwTrace(Activity.General, "Number of free    items = {0}", this.AllObjects.Count(x => x.Claimed == false));

                    foreach (MessageCache.CachedMessageContainer cmc in AllObjects)
                    {
                        cmc.Trace();
                    }
                }
            }

            /// <summary>
            /// Forgets every container, including claimed ones, so releasing a message claimed
            /// before this call makes Single throw in Release.
            /// </summary>
            internal void Clear()
            {
                bool bLockTaken = false;
                Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
                try
                {
                    syncInstance = cynotor.ng.synchronization;
                    System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);
                    this.FreeObjectStack.Clear();
                    this.AllObjects.Clear();
                }
                finally
                {
                    if (bLockTaken == true)
                    {
                        System.Threading.Monitor.Exit(syncInstance);
                    }
                }
            }
        }
        
        private class CachedMessageContainer
        {
            /// <summary>
            /// Starts as true because a container is created only at the moment its message is
            /// claimed.
            /// </summary>
            public bool Claimed = true;
            public System.DateTime LastClaimTime;
            public CMessage cachedobject;
            public int Id;
            public void Trace()
            {
                using (CLogTrace.FwFunctionEntry(Activity.General, this))
                {
                    cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.General, "Id                 ", Id);
                    cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.General, "Claimed            ", Claimed);
                    cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.General, "LastClaimTime      ", LastClaimTime);
                    cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.General, "Hashcode of message", cachedobject.GetHashCode());

                }
            }
        }
         
        /// <summary>
        /// Holds one entry per message type and is searched linearly by type in
        /// GetCachedMessageContainerList.
        /// </summary>
        private List<CachedMessageContainerList> _CachedMessageContainerLists = new List<CachedMessageContainerList>();

        public MessageCache()
        {
            // Registration lets TraceAll reach this cache through the shared registry.
            MessageCacheList.Instance.Add(this);
        }

        public static void TraceAll()
        {
            using (CLogTrace.FwFunctionEntry(Activity.General, null))
            {
                MessageCacheList.Instance.Trace();
            }

        }
        public void Trace()
        {
            using (CLogTrace.FwFunctionEntry(Activity.General, this))
            {
                foreach (CachedMessageContainerList cmcl in _CachedMessageContainerLists)
                {
                    cmcl.Trace();
                }
            }
        }
        /// <summary>
        /// Runs on the finalizer thread and takes the shared lock through Clear before leaving the
        /// registry.
        /// </summary>
        ~MessageCache()
        {
            Clear();
            MessageCacheList.Instance.Remove(this);
        }

        /// <summary>
        /// Return a claimed (owning) message.
        /// Dependent on wether enough objects are inside the cache the objects will either comes from
        /// cache or will be created on the fly.
        /// </summary>
        /// <returns>
        /// The claimed message.
        /// </returns>
        public T Claim<T>() where T : CMessage, new()
        {
            bool bLockTaken = false;
            T retVal;
            Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
            try
            {
                syncInstance = cynotor.ng.synchronization;
                System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);

                 // The lock is held across both the type lookup and the pop, and each takes the
                 // same lock again on this thread.
                 retVal = GetCachedMessageContainerList(typeof(T)).Claim<T>();
            }
            finally
            {
                if (bLockTaken == true)
                {
                    System.Threading.Monitor.Exit(syncInstance);
                }
            }
            return retVal;
        }

        public void Release(CMessage message)
        {
            bool bLockTaken = false;
            Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
            try
            {
                syncInstance = cynotor.ng.synchronization;
                System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);

                // Claim creates objects with new T(), whose runtime type is T, so GetType finds
                // the same list Claim used.
                GetCachedMessageContainerList(message.GetType()).Release(message);
            }
            finally
            {
                if (bLockTaken == true)
                {
                    System.Threading.Monitor.Exit(syncInstance);
                }
            }
        }

        public void Release(ref CMessage message)
        {
            bool bLockTaken = false;
            Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
            try
            {
                syncInstance = cynotor.ng.synchronization;
                System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);

                Release(message);
                // Setting the caller's variable to null stops it from using the message after it
                // goes back to the pool.
                message = null;
            }
            finally
            {
                if (bLockTaken == true)
                {
                    System.Threading.Monitor.Exit(syncInstance);
                }
            }
        }

        public void Clear()
        {
            bool bLockTaken = false;
            Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
            try
            {
                syncInstance = cynotor.ng.synchronization;
                System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);
                
                foreach (CachedMessageContainerList cmcl in _CachedMessageContainerLists)
                {
                    cmcl.Clear();
                }
            }
            finally
            {
                if (bLockTaken == true)
                {
                    System.Threading.Monitor.Exit(syncInstance);
                }
            }
        }

        private CachedMessageContainerList GetCachedMessageContainerList(Type messageType)
        {
            bool bLockTaken = false;
            CachedMessageContainerList retVal;
            Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
            try
            {
                syncInstance = cynotor.ng.synchronization;
                System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);

                // SingleOrDefault relies on at most one list per type, which holds because lists
                // are added only here, under the lock, after a miss.
                CachedMessageContainerList cmcl = _CachedMessageContainerLists.SingleOrDefault(x => x.MessageType == messageType);
                if (cmcl == null)
                {
                    cmcl = new CachedMessageContainerList();
                    cmcl.MessageType = messageType;
                    _CachedMessageContainerLists.Add(cmcl);
                }
                retVal = cmcl;
            }
            finally
            {
                if (bLockTaken == true)
                {
                    System.Threading.Monitor.Exit(syncInstance);
                }
            }
            return retVal;
        }

        public List<Statistics> GetStatistics()
        {
            List<Statistics> result = new List<Statistics>();
            bool bLockTaken = false;
            Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
            try
            {
                syncInstance = cynotor.ng.synchronization;
                System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);
            }
            finally
            {
                if (bLockTaken == true)
                {
                    System.Threading.Monitor.Exit(syncInstance);
                }
            }
            return result;
        }
        
        /// <summary>
        /// A per-container snapshot whose setters are internal to the assembly.
        /// </summary>
        public class Statistics
        {
          public Int32 Id { get; internal set; }
          public Boolean Claimed { get; internal set; }
          public DateTime LastClaimed { get; internal set; }
        }
    }
}
