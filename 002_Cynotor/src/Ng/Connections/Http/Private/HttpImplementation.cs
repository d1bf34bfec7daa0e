/*
 * A singleton Http whose client property returns the shared ClientImplementation, which links HTTP
 * access to the GET implementation.
 */
using Cynotor.Ng.Connections.Http.Client;
using Cynotor.Ng.Connections.Http.Client.Private;

namespace Cynotor.Ng.Connections.Http.Private
{
    /// <summary>
    /// An implementation of "Http".
    /// </summary>
    internal class HttpImplementation : Http
    {
        public Client.Client client => ClientImplementation.Instance;
        public static readonly HttpImplementation Instance = new HttpImplementation();
    }
}
