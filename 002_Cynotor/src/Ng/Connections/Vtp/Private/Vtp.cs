/*
 * Holds one shared object whose public fields point at the singleton Client, ConnectionServer,
 * WebGateway and Media implementations, reached through Vtp.Instance.
 */
namespace Cynotor.Ng.Connections.Vtp.Private {
    public class Vtp {
        internal static readonly Vtp Instance = new Vtp();

        private Vtp() { }

        public Client client = ClientImplementation.Instance;
        public ConnectionServer connectionserver = ConnectionServerImplementation.Instance;
        public WebGateway webgateway = WebGatewayImplementation.Instance;
        public Media media = MediaImplementation.Instance;
    }
}
