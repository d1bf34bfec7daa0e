/*
 * Declares the SSL client and connection contracts. Client.Start takes an IClient and a client
 * reference, plus certificate options, and returns a system reference through an out parameter.
 * IClient.Success receives that pair and the new connection's system reference; it hands back the
 * IConnection for the connection through an out parameter and may change the connection's client
 * reference by ref. Every Connection call takes that connection's system reference.
 */
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Collections.Generic;
namespace Cynotor.Ng.Connections.Ssl
{
	public interface Client
	{
		void Start(IClient interfaceClient, object clientReference, out object systemReference,
				   string endpoint, int port, DataProtocol dataProtocol, bool allowUntrustedServerCertificate,
					string displayName="", string useClientCertificateWithName="");
		void Cancel(object systemReference);
		void Cancel(ref object systemReference);
	}
	public interface Connection
	{
		void Send(object SystemReference, byte[] data);
		void Send(object SystemReference, byte[] data, int offset, int count);

		void Stop(object SystemReference);
		void Stop(ref object SystemReference);

		void DisableWatchdog(object SystemReference);
		void SetInterface(object systemReference, IConnection interFace);
		void Cancel(object SystemReference);
		void Cancel(ref object SystemReference);
		string RemoteEndPoint(object systemReference);
	}
	public interface IClient
	{
		void Success(object systemReferenceClient, object clientReferenceClient,
					object systemReferenceConnection, out IConnection interfaceConnection, ref object clientReferenceConnection);
		void Failed(object systemReferenceClient, object clientReferenceClient, string description);
	}
	public interface Statistics
	{
		IEnumerable<StatisticsRecord> Get();
	}
}
