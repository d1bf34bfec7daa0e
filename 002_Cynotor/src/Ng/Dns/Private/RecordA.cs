/*
 * Declares an empty internal RecordA class with no fields or members.
 */
using System.Net;
using System.Net.Sockets;

namespace Cynotor.Ng.Dns.Private
{
    class RecordA
    {
    }
}
