/*
 * Pairs an IDependency callback target with the caller's client reference; both are set once in
 * the constructor and are read-only outside it.
 */
using Cynotor.Ng.ThreadPool;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Dependency
{
    internal class SubscriptionReference
    {
        public IDependency IDependency { get; private set; }

        public object ClientReference { get; private set; }

        public SubscriptionReference(IDependency IDependency, object ClientReference)
        {
            this.IDependency = IDependency;
            this.ClientReference = ClientReference;
        }
    }
}
