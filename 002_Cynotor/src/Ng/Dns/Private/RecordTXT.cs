/*
 * Decodes the data of a TXT resource record by reading one string from a RecordReader into TXT
 * when it is constructed.
 */
using System.Net;
using System.Net.Sockets;

namespace Cynotor.Ng.Dns.Private
{
    class RecordTXT
    {
        public string TXT;

        /// <summary>
        /// https://tools.ietf.org/html/rfc1035#page-12
        /// </summary>
        /// <param name="rr">Lowel level decoder</param>
        public RecordTXT(RecordReader rr)
        {
            TXT = rr.ReadString();
        }
    }
}
