/*
 * Keeps one shared Dependency for internal use, though the public constructor still permits
 * others.
 */
namespace Cynotor.Ng.Dependency {

    public sealed class Dependency {

        private static readonly Dependency _instance = new Dependency();

        internal static Dependency Instance { get { return _instance; } }
        
        public Dependency() {}
    }
}
