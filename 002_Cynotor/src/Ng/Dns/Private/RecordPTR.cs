/*
 * Decodes the data of a PTR resource record by reading one domain name from a RecordReader into
 * PTRDNAME when it is constructed.
 */
using System.Net;
using System.Net.Sockets;

namespace Cynotor.Ng.Dns.Private
{
    class RecordPTR
    {
        public string PTRDNAME;

        /// <summary>
        /// https://tools.ietf.org/html/rfc1035#page-12
        /// </summary>
        /// <param name="rr">Lowel level decoder</param>
        public RecordPTR(RecordReader rr)
        {
            PTRDNAME = rr.ReadDomainName();
        }
    }
}
