/*
 * Declares an internal class that has only an empty constructor.
 */
using System.Net.Sockets;

namespace Cynotor.Ng._Private
{
	class IPAddressRange
	{
		public IPAddressRange() { }
	}
}
