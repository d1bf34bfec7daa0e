/*
 * Looks up a host name and reports its IPv4 addresses through IDns. Dns.Start creates one
 * DnsInstance per query; that instance stores the callback interface and client reference and runs
 * DnsWorker on a pool thread. Only A queries are accepted; any other type throws
 * NotSupportedException before a thread starts, and the exception reaches the caller. DnsWorker
 * awaits GetEndpointPairsAsync, then reports Success or Failed while holding
 * cynotor.ng.synchronization. Cancel clears the stored callback, so a result that arrives
 * afterwards is dropped.
 */
using System;
using System.Collections.Generic;
using Cynotor.Ng.ThreadPool;
using Cynotor.Ng.LogTrace;

using System.Threading.Tasks;


using Windows.Storage;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Windows.Networking;
using Windows.ApplicationModel;

namespace Cynotor.Ng.DnsV2
{
    public class DnsImplementation : Dns
    {
        private DnsImplementation() { }

        /// <summary>
        /// The DnsInstance handed back as systemReference is the same object passed as the first
        /// argument of Success and Failed, so callers can match a callback to its query.
        /// </summary>
        void Dns.Start(IDns interFace, object clientReference, out object systemReference, QueryTypeEnum queryType, string query)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dns, null, "Start"))
            {
                DnsInstance dnsInstance = new DnsInstance();
                dnsInstance.Start(interFace, clientReference, queryType, query);
                systemReference = dnsInstance;
            }
        }

        void Dns.Cancel(ref object systemReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dns, null, "Cancel"))
            {
                // The reference must be the one Start returned; the instance's own Cancel does the
                // work.
                DnsInstance dnsInstance = systemReference as DnsInstance;
                dnsInstance.Cancel();
                systemReference = null;
            }
        }

        public static readonly DnsImplementation Instance = new DnsImplementation();
    }

    internal class DnsInstance
    {
        IDns _interFace;
        object _ClienReference;

        internal void Start(IDns interFace, object clientReference, QueryTypeEnum queryType, String query)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dns, null, "Start"))
            {
                _interFace = interFace;
                _ClienReference = clientReference;
                switch (queryType)
                {
                    case QueryTypeEnum.eDnsType_A:
                        // Only A queries reach a worker thread; the lambda starts the asynchronous
                        // DnsWorker.
                        cynotor.ng.threadpool.StartThread("DNS Query", ThreadPool.ThreadPool.Priority.Normal, () => DnsWorker(query));
                        break;
                    default:
                        throw new NotSupportedException(String.Format("Querytype {0} is not (yet) supported", queryType));
                }
            }
        }

        /// <summary>
        /// The lookup itself keeps running. DnsWorker checks _interFace inside the global lock, so
        /// once the fields are cleared no callback is made.
        /// </summary>
        public void Cancel()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dns, null, "Cancel"))
            {
                _interFace = null;
                _ClienReference = null;
            }
        }

        private async Task DnsWorker(String remoteHostName)
        {
            try
            {
                IReadOnlyList<EndpointPair> endpointPairs = await DatagramSocket.GetEndpointPairsAsync(new HostName(remoteHostName), "0");
                lock(cynotor.ng.synchronization)
                { 
                    using (CLogTrace.FwFunctionEntry(Activity.Dns, null, "DnsWorker"))
                    {
                        // A cancelled query ends here without calling Success or Failed.
                        if (_interFace == null)
                            return;
                        // An empty answer is reported as failed.
                        if (endpointPairs == null || endpointPairs.Count <= 0)
                        {
                            _interFace.Failed(this, _ClienReference, "Empty answer");
                            return;
                        }

                        // Only IPv4 host names are kept. A non-empty answer that holds only IPv6
                        // entries still calls Success, with an empty list.
                        List<string> _resultList = new List<string>();
                        foreach (EndpointPair endpointPair in endpointPairs)
                        {
                            if (endpointPair != null)
                            {
                                if (endpointPair.RemoteHostName != null && endpointPair.RemoteHostName.Type == HostNameType.Ipv4)
                                {
                                    _resultList.Add(endpointPair.RemoteHostName.CanonicalName);
                                }
                            }
                        }
                        _interFace.Success(this, _ClienReference, _resultList);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the lookup, and any exception thrown by the Success callback inside
                // the try, are reported as Failed with the exception's message, unless the query
                // was cancelled.
                lock (cynotor.ng.synchronization)
                {
                    using (CLogTrace.FwFunctionEntry(Activity.Dns, null, "DnsWorker"))
                    {
                        if (_interFace != null)
                            _interFace.Failed(this, _ClienReference, ex.Message);
                    }
                }
            }
        }
    }
}
