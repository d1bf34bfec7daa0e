/*
 * Gathers the shared SSL, TCP, UDP, HTTP and VTP connection objects into public fields of one
 * internal singleton. Init always reports success and Exit does nothing.
 */
using Cynotor.Ng.Connections.Tcp;
using Cynotor.Ng.Connections.Tcp.Private;
using Cynotor.Ng.Connections.Ssl;
using Cynotor.Ng.Connections.Ssl.Private;
using Cynotor.Ng.Connections.Udp;
using Cynotor.Ng.Connections.Vtp;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.Connections.Http;
using Cynotor.Ng.Connections.Http.Private;

namespace Cynotor.Ng.Connections
{
    public class Connections
    {
        #region Framework startup/shutdown
        internal bool Init()
        {
            return true;
        }
        internal void Exit()
        {
        }
        #endregion


        public Ssl.Private.Ssl ssl = Ssl.Private.Ssl.Instance;
        public Tcp.Private.Tcp tcp = Tcp.Private.Tcp.Instance;
        public Udp.Udp udp = Udp.UdpImplementation.Instance;
        public Http.Http http = Http.Private.HttpImplementation.Instance;
        public Vtp.Private.Vtp vtp = Vtp.Private.Vtp.Instance;
 
        /// <summary>
        /// Each field copies the other class's Instance when this singleton is built, so every
        /// reader gets the same shared objects.
        /// </summary>
        internal static readonly Connections Instance = new Connections();
    }
}
