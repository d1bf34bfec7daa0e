/*
 * Holds one subscriber's callback target, its own copy of the dependency names, the client
 * reference and its notification state, which starts at NotCreated and is advanced by
 * DependencyImplementation's notify methods.
 */
using System;

namespace Cynotor.Ng.DependencyV2.Private
{
    internal class DependencySubscription
    {
        internal enum State
        {
            NotCreated,
            Created,
            Up,
            Down,
            EnforcedDown
        }

        public IDependency InterfaceDependency;
        public String[] Dependencies;
        public Object ClientReference;
        public State MyState;

        public DependencySubscription(IDependency interfaceDependency, String[] dependencies, Object clientReference)
        {
            ClientReference = clientReference;
            InterfaceDependency = interfaceDependency;
            Dependencies = new String[dependencies.Length];
            // Because the names are copied, later changes to the caller's params array do not
            // change which dependencies are tracked.
            Array.Copy(dependencies, Dependencies, dependencies.Length);
            MyState = State.NotCreated;
        }
    }
}
