/*
 * Exposes an HTTP client's GET operation through the get property.
 */
namespace Cynotor.Ng.Connections.Http.Client
{
    public interface Client
    {
        Get.HttpGet get { get; }
    }
}
