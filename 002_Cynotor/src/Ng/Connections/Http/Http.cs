/*
 * Exposes the HTTP client through the client property.
 */
namespace Cynotor.Ng.Connections.Http
{
    public interface Http
    {
        Client.Client client { get; }
    }
}
