/*
 * A singleton Client whose get property returns the one shared HttpGetImplementation on every
 * read.
 */
using Cynotor.Ng.Connections.Http.Client.Get;
using Cynotor.Ng.Connections.Http.Client.Get.Private;

namespace Cynotor.Ng.Connections.Http.Client.Private
{
    internal class ClientImplementation : Client
    {
        public HttpGet get => HttpGetImplementation.Instance;
        public static readonly ClientImplementation Instance = new ClientImplementation();
    }
}
