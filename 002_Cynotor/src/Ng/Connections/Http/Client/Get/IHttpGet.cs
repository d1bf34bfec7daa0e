/*
 * Declares the outcome of a GET: body bytes with headers on success, or reason text on failure.
 */
using System.Net;
namespace Cynotor.Ng.Connections.Http.Client.Get
{
	public interface IHttpGet
	{
		void IHttpGet_Success(object systemRefHttpGet,
								object clientReference,
								byte[] contentResponse,
								WebHeaderCollection responseHeaders);

		void IHttpGet_Fail(object systemRefHttpGet, object clientReference, string failReason);
	}
}
