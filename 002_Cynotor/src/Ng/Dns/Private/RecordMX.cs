/*
 * Decodes the data of an MX resource record from a RecordReader. The constructor reads the 16-bit
 * Preference first and then the Exchange domain name, which is the order RFC 1035 defines for MX
 * data.
 */
using System.Net;
using System.Net.Sockets;

namespace Cynotor.Ng.Dns.Private
{
    class RecordMX
    {
        public ushort Preference;
        public string Exchange; // domain-name

        /// <summary>
        /// https://tools.ietf.org/html/rfc1035#page-12
        /// </summary>
        /// <param name="rr">Lowel level decoder</param>
        public RecordMX(RecordReader rr)
        {
            Preference = rr.ReadUInt16();
            Exchange = rr.ReadDomainName();
        }
    }
}
