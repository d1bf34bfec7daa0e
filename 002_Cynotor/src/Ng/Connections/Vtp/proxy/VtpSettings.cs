/*
 * Plain data holders for VTP settings: proxy statistics, emergency and normal proxy lists, string
 * options and named DNS endpoints. The constructor creates every collection empty, so callers can
 * add to them without null checks. A Proxy can be written to text and read back from it. A
 * Statistics entry can be returned to its unset values with reset.
 */
using System.Collections.Generic;
using System.Text;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp.Private;

namespace Cynotor.Ng.Connections.Vtp.proxy
{
    public class VtpSettings
    {
        public List<Statistics> lStatistics;
        public List<Proxy> lEmergencyProxies;
        public List<Proxy> lNormalProxies;
        public Dictionary<string, string> lOptions;
        /// <summary>
        /// Named endpoint records. The sessions ask VtpPrivate.getDnsRecord for entries by names
        /// such as "connectionserver" and "vtpwebgateway".
        /// </summary>
        public List<Dns> lDns;

        //--------------------------------------------------------------------------------
        public VtpSettings ()
        {
            lStatistics = new List<Statistics>();
            lEmergencyProxies = new List<Proxy>();
            lNormalProxies = new List<Proxy>();
            lOptions = new Dictionary<string, string>();
            lDns = new List<Dns>();
        }

        //--------------------------------------------------------------------------------
        public class Proxy
        {
            public bool Emergency { get; set; }
            /// <summary>
            /// Address kept as an unsigned integer; IpAddress converts it to and from text.
            /// </summary>
            public uint Address { get; set; }
            public string ServiceName { get; set; }



            //--------------------------------------------------------------------------------
            public Proxy () {}

            //--------------------------------------------------------------------------------
            public Proxy ( uint address, string serviceName, bool emergency )
            {
                Address = address;
                ServiceName = serviceName;
                Emergency = emergency;
            }

            //--------------------------------------------------------------------------------
            public Proxy ( string proxy, bool emergency )
            {
                string[] ipAndName = proxy.Split ( new string[]{ "Address[", "] ServiceName[", "]" }, System.StringSplitOptions.RemoveEmptyEntries );
                Address = IpAddress.StringToInt ( ipAndName[ 0 ] );
                ServiceName = ipAndName [ 1 ];
                Emergency = emergency;
            }

            //--------------------------------------------------------------------------------
            public string toString()
            {
                using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "toString" ) )
                {
                    // The output matches what the string constructor parses, so a proxy can be
                    // stored as text and restored. Emergency is not part of the text and must be
                    // passed back in separately.
                    StringBuilder lSb = new StringBuilder ();
                    lSb.Append ( "Address[" );
                    lSb.Append ( IpAddress.IntToString ( Address ) );
                    lSb.Append ( "] ServiceName[" );
                    lSb.Append ( ServiceName );
                    lSb.Append ( "]" );
                    return lSb.ToString ();
                }
            }
        }

        //--------------------------------------------------------------------------------
        public class Dns
        {
            public EndPoint Endpoint { get; private set; }
            public string Name { get; private set; }

            //--------------------------------------------------------------------------------
            public Dns(string name, EndPoint endpoint)
            {
                this.Name = name;
                this.Endpoint = endpoint;
            }

            //--------------------------------------------------------------------------------
            public class EndPoint
            {
                public uint Address { get; private set; }
                /// <summary>
                /// Also held as a uint, and handed to txSessionStart as is.
                /// </summary>
                public uint Port { get; private set; }

                //--------------------------------------------------------------------------------
                public EndPoint ( uint address, uint port )
                {
                    Address = address;
                    Port = port;
                }
            }
        }

        //--------------------------------------------------------------------------------
        public class Statistics
        {
            /// <summary>
            /// Per-proxy result fields, with no behavior beyond reset.
            /// </summary>
            public bool inUse;
            public uint address;
            public string serviceName;
            public int status;
            public string additionalInfo;
            public int socketError;

            public int appliedMaxRoundtripThresholdMs;
            public int appliedMaxDelayThresholdMs;
            public int appliedNrOfProbePackets;
            public int appliedPayloadSizeBytes;

            public int measuredRoundtripMs;
            public int measuredDelayMs;

            /// <summary>
            /// Clears the status and error fields and sets every threshold and measurement to -1.
            /// address and serviceName are left unchanged.
            /// </summary>
            public void reset ()
            {
                inUse = false;
                status = 0;
                additionalInfo = "";
                socketError = 0;

                appliedMaxRoundtripThresholdMs = -1;
                appliedMaxDelayThresholdMs = -1;
                appliedNrOfProbePackets = -1;
                appliedPayloadSizeBytes = -1;

                measuredRoundtripMs = -1;
                measuredDelayMs = -1;
            }
        }
    }
}
