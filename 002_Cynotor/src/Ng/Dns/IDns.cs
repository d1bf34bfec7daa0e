/*
 * Declares the result of a host lookup: an IP address string, or failure.
 */
namespace Cynotor.Ng.Dns
{
	public interface IDns
	{
		void HostResolved(string IPAddress, object UserRef);
		void Failed(object UserRef);
	}
}
