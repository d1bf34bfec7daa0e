/*
 * Static switches read by TestRtp and VtpConnectionSelector to force VTP or alter DNS and UDP
 * targets.
 */
namespace Cynotor.Vccb
{
    public class VtpTestParameters
    {
        public static bool bIsDataConnectionAvailableOverwrite;
        public static bool forceVtp;
        public static bool failDNS;
        public static bool failUDP;
    }
}
