/*
 * Declares a UDP endpoint: Start takes an IUdp and a client reference and returns a system
 * reference. IUdp receives Up, Down with a description, and Data with a byte count.
 */
using System.Net.Sockets;
namespace Cynotor.Ng.Connections.Udp
{
	public interface IUdp
	{
		void Up(object systemReference, object clientReference);
		void Down(object systemReference, object clientReference, string description);
		void Data(object systemReference, object clientReference, byte[] Data, int DataSize);
	}
	public interface Udp
	{
		void Start(IUdp interFace, object clientReference, out object systemReference,
					string host, int port);
		void Cancel(ref object systemReference);
		void Send(object systemReference, byte[] data, int count);
		void DisableTraceOnData(object systemReference, bool enable);
	}
}
