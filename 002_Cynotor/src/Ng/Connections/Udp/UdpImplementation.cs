/*
 * Implements the Udp interface by creating one UdpInstance per Start and handing it back as the
 * opaque system reference. Every later call casts that reference back to UdpInstance and forwards
 * to it, and Cancel clears the caller's reference after cancelling so it cannot be reused.
 */
using Cynotor.Ng;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Udp
{
    internal class UdpImplementation : Udp
    {
        internal static readonly UdpImplementation Instance = new UdpImplementation();
        private UdpImplementation() { }

        void Udp.Start(IUdp interFace, object clientReference, out object systemReference, string host, int port)
        {
            using(CLogTrace.FwFunctionEntry(Activity.Udp, this, "Start"))
            {
                UdpInstance udpInstance = new UdpInstance();
                udpInstance.Start(host, port, interFace, clientReference);
                systemReference = udpInstance;
            }
        }

        void Udp.Cancel(ref object systemReference)
        {
            using(CLogTrace.FwFunctionEntry(Activity.Udp, this, "Cancel"))
            {
                // A reference that is not a UdpInstance casts to null, and the call on it then
                // throws.
                UdpInstance udpInstance = systemReference as UdpInstance;
                udpInstance.Cancel();
                systemReference = null;
            }
        }

        void Udp.Send(object systemReference, byte[] data, int count)
        {
            UdpInstance udpInstance = systemReference as UdpInstance;
            udpInstance.Send(data, count);
        }

        void Udp.DisableTraceOnData(object systemReference, bool Enable)
        {
            using(CLogTrace.FwFunctionEntry(Activity.Udp, this, "DisableTraceOnData"))
            {
                UdpInstance udpInstance = systemReference as UdpInstance;
                // The value is assigned unchanged, so passing true sets DisableTraceOnData to
                // true.
                udpInstance.DisableTraceOnData = Enable;
            }
        }
    }
}
