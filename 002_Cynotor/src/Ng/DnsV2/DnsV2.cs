/*
 * Declares the DNS query contract: Start takes a query type and query text and returns a system
 * reference. IDns receives the results as strings, or a failure description.
 */
using System.Collections.Generic;
namespace Cynotor.Ng.DnsV2
{
	public enum QueryTypeEnum
	{
		eDnsType_A,
		eDnsType_MX,
		eDnsType_PTR,
		eDnsType_TXT,
		// Host name lookup, which is the address (A) query.
		HOST = eDnsType_A,
	};

	public interface Dns
	{
		void Start(IDns interFace, object clientReference, out object systemReference, QueryTypeEnum queryType, string query);
		void Cancel(ref object systemReference);
	}
	public interface IDns
	{
		void Success(object systemReference, object clientReference, IEnumerable<string> result);
		void Failed(object systemReference, object clientReference, string description);
	}
}
