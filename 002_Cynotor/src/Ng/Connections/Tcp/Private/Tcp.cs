/*
 * Single shared holder exposing the TCP connection and client implementations through public
 * fields.
 */
namespace Cynotor.Ng.Connections.Tcp.Private
{
	public class Tcp
	{
        public Connection connection = ConnectionImplementation.Instance;
        public Client client = ClientImplementation.Instance;

        private Tcp() {}

        internal static readonly Tcp Instance = new Tcp();
	}
}
