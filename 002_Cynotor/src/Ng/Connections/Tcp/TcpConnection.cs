/*
 * Declares the TCP client and connection contracts, which match the SSL ones except for
 * certificate options. Start returns a system reference through an out parameter. IClient.Success
 * receives that reference, the caller's client reference and the new connection's system
 * reference; it returns the IConnection for the connection through an out parameter and may
 * replace the connection's client reference by ref. Statistics.Get yields StatisticsRecord
 * entries.
 */
using System.Net.Sockets;
using System.Collections.Generic;
namespace Cynotor.Ng.Connections.Tcp
{
	public interface Client
	{
		void Start(IClient interfaceClient, object clientReference, out object systemReference,
						string endPoint, int port, DataProtocol dataprotocol, string displayName = "");
		void Cancel(object systemReference);
		void Cancel(ref object systemReference);
	}
	public interface Connection
	{
		void Send(object systemReference, byte[] data);
		void Send(object systemReference, byte[] data, int offset, int count);

		void Cancel(object systemReference);
		void Cancel(ref object systemReference);
		void Stop(object systemReference);
		void Stop(ref object systemReference);

		void DisableWatchdog(object systemReference);
		void SetInterface(object systemReference, IConnection interFace);
		string RemoteEndPoint(object systemReference);
	}
	public interface IClient
	{
		void Success(object systemReferenceClient, object clientReferenceClient, object systemReferenceConnection, out IConnection interfaceConnection, ref  object clientReferenceConnection);
		void Failed(object systemReferenceClient, object clientReferenceClient, string description);
	}
	public interface Statistics
	{
		IEnumerable<StatisticsRecord> Get();
	}
}
