/*
 * Holds the SSL client and connection singletons as public fields, reachable only through the
 * internal Instance.
 */
namespace Cynotor.Ng.Connections.Ssl.Private
{
    public class Ssl
    {
        public Client client = ClientImplementation.Instance;

        public Connection connection = ConnectionImplementation.Instance;

        internal static readonly Ssl Instance = new Ssl();
        private Ssl()
        {
        }
    }
}
