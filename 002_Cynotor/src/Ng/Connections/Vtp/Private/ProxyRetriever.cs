using System.Collections.Generic;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp.proxy;
using Cynotor.Ng.Connections.Vtp.Private.Statistics;
using EType = Cynotor.Ng.Connections.Vtp.messages.PasClientMessage.AddressRetrieverStatisticsRecord.EType;

namespace Cynotor.Ng.Connections.Vtp.Private
{
    /// <summary>
    /// Finds emergency proxies for VtpPrivate, one per attempt: first the emergency proxies kept in
    /// the settings (FixedRetriever), then the addresses DNS gives for their service names
    /// (DnsRetriever). An attempt ends in Success with one proxy, or in Finished when no source has
    /// one left. Results never come inside the call that asked for them (the caller changes state
    /// after asking), but later from the framework timer or DNS, under cynotor.ng.synchronization.
    /// </summary>
    public class ProxyRetriever : IFixedRetriever, IDnsRetriever
    {
        internal static readonly ProxyRetriever Instance = new ProxyRetriever();

        /// <summary>
        /// One search, handed to the caller as its system reference.
        /// </summary>
        private class Search
        {
            internal IProxyRetrieverInterface Interface;
            internal object ClientReference;
            internal ISettings Settings;
            internal Queue<VtpSettings.Proxy> Proxies = new Queue<VtpSettings.Proxy>();
            internal Queue<string> Names = new Queue<string>();
            internal object FixedAttempt;
            internal object DnsLookup;
            /// <summary>
            /// True from an attempt's start until its proxy (or the end) is reported.
            /// </summary>
            internal bool Waiting;
        }

        private ProxyRetriever()
        {
        }

        public void Start(IProxyRetrieverInterface itf, object clientReference, out object systemReference, ISettings settings)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "Start"))
            {
                Search search = new Search() { Interface = itf, ClientReference = clientReference, Settings = settings };
                Fill(search);
                systemReference = search;
                NextAttempt(search);
            }
        }

        public void StartNextAttempt(object systemReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "StartNextAttempt"))
            {
                NextAttempt((Search)systemReference);
            }
        }

        public void Cancel(ref object systemReference)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "Cancel"))
            {
                Search search = systemReference as Search;
                if (search != null)
                {
                    if (search.FixedAttempt != null)
                    {
                        FixedRetriever.Instance.Cancel(ref search.FixedAttempt);
                    }
                    if (search.DnsLookup != null)
                    {
                        DnsRetriever.Instance.Cancel(ref search.DnsLookup);
                    }
                    search.Waiting = false;
                }
                systemReference = null;
            }
        }

        /// <summary>
        /// Queues the emergency proxies of the settings and their service names, each name once.
        /// </summary>
        private static void Fill(Search search)
        {
            List<VtpSettings.Proxy> emergencyProxies = search.Settings.GetEmergencyProxies();
            if (emergencyProxies != null)
            {
                foreach (VtpSettings.Proxy proxy in emergencyProxies)
                {
                    search.Proxies.Enqueue(proxy);
                    if (!string.IsNullOrEmpty(proxy.ServiceName) && !search.Names.Contains(proxy.ServiceName))
                    {
                        search.Names.Enqueue(proxy.ServiceName);
                    }
                }
            }
        }

        private void NextAttempt(Search search)
        {
            search.Waiting = true;
            if (search.Proxies.Count > 0)
            {
                FixedRetriever.Instance.Start(this, search, out search.FixedAttempt, search.Proxies.Dequeue());
            }
            else if (search.Names.Count > 0)
            {
                DnsRetriever.Instance.Start(this, search, out search.DnsLookup, search.Names.Dequeue());
            }
            else
            {
                // Nothing left: the end is reported the same deferred way as a proxy.
                FixedRetriever.Instance.Start(this, search, out search.FixedAttempt, null);
            }
        }

        void IFixedRetriever.Success(object systemReference, object clientReference, VtpSettings.Proxy address)
        {
            Search search = (Search)clientReference;
            search.FixedAttempt = null;
            search.Waiting = false;
            AddressRetrieverStatistics.Instance.ReportSuccess(EType.Fixed, address.toString());
            search.Interface.Success(search, search.ClientReference, address);
        }

        void IFixedRetriever.Error(object systemReference, object clientReference, string description)
        {
            Search search = (Search)clientReference;
            search.FixedAttempt = null;
            search.Waiting = false;
            cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Emergency proxy search finished: {0}", description);
            // A further attempt on this search starts again from the settings.
            Fill(search);
            search.Interface.Finished(search, search.ClientReference);
        }

        void IDnsRetriever.Success(object systemReference, object clientReference, string proxy)
        {
            Search search = (Search)clientReference;
            search.DnsLookup = null;
            AddressRetrieverStatistics.Instance.ReportSuccess(EType.Dns, proxy);
            VtpSettings.Proxy found = new VtpSettings.Proxy(proxy, true);
            if (search.Waiting)
            {
                search.Waiting = false;
                search.Interface.Success(search, search.ClientReference, found);
            }
            else
            {
                // Further addresses of the same name wait for the next attempts.
                search.Proxies.Enqueue(found);
            }
        }

        void IDnsRetriever.Error(object systemReference, object clientReference, string description)
        {
            Search search = (Search)clientReference;
            search.DnsLookup = null;
            AddressRetrieverStatistics.Instance.ReportFailed(EType.Dns, DnsRetriever.Instance.Name(systemReference), description);
            if (search.Waiting)
            {
                NextAttempt(search);
            }
        }
    }

    /// <summary>
    /// Hands over one proxy taken from the settings (or, given none, the error that none is left)
    /// through a framework timer of 0 ms, so that it arrives after the current call.
    /// </summary>
    internal class FixedRetriever : TimersV2.ITimers
    {
        internal static readonly FixedRetriever Instance = new FixedRetriever();

        private class Attempt
        {
            internal IFixedRetriever Interface;
            internal object ClientReference;
            internal VtpSettings.Proxy Proxy;
            internal object Timer;
        }

        private FixedRetriever()
        {
        }

        internal void Start(IFixedRetriever itf, object clientReference, out object systemReference, VtpSettings.Proxy proxy)
        {
            Attempt attempt = new Attempt() { Interface = itf, ClientReference = clientReference, Proxy = proxy };
            cynotor.ng.timersv2.Start(0, this, attempt, out attempt.Timer);
            systemReference = attempt;
        }

        internal void Cancel(ref object systemReference)
        {
            Attempt attempt = systemReference as Attempt;
            if (attempt != null && attempt.Timer != null)
            {
                cynotor.ng.timersv2.Cancel(ref attempt.Timer);
            }
            systemReference = null;
        }

        void TimersV2.ITimers.Expired(object systemReference, object clientReference)
        {
            Attempt attempt = (Attempt)clientReference;
            attempt.Timer = null;
            if (attempt.Proxy != null)
            {
                attempt.Interface.Success(attempt, attempt.ClientReference, attempt.Proxy);
            }
            else
            {
                attempt.Interface.Error(attempt, attempt.ClientReference, "No emergency proxies left to connect to");
            }
        }
    }

    /// <summary>
    /// Looks a proxy's service name up in DNS (cynotor.ng.dnsV2) and reports each IPv4 address as a
    /// proxy string "Address[a.b.c.d] ServiceName[name]", the form VtpSettings.Proxy reads.
    /// </summary>
    internal class DnsRetriever : DnsV2.IDns
    {
        internal static readonly DnsRetriever Instance = new DnsRetriever();

        private class Lookup
        {
            internal IDnsRetriever Interface;
            internal object ClientReference;
            internal string Name;
            internal object Query;
        }

        private DnsRetriever()
        {
        }

        internal void Start(IDnsRetriever itf, object clientReference, out object systemReference, string name)
        {
            Lookup lookup = new Lookup() { Interface = itf, ClientReference = clientReference, Name = name };
            systemReference = lookup;
            cynotor.ng.dnsV2.Start(this, lookup, out lookup.Query, DnsV2.QueryTypeEnum.HOST, name);
        }

        internal void Cancel(ref object systemReference)
        {
            Lookup lookup = systemReference as Lookup;
            if (lookup != null && lookup.Query != null)
            {
                cynotor.ng.dnsV2.Cancel(ref lookup.Query);
            }
            systemReference = null;
        }

        internal string Name(object systemReference)
        {
            Lookup lookup = systemReference as Lookup;
            return (lookup != null) ? lookup.Name : null;
        }

        void DnsV2.IDns.Success(object systemReference, object clientReference, IEnumerable<string> result)
        {
            Lookup lookup = (Lookup)clientReference;
            lookup.Query = null;
            int count = 0;
            foreach (string address in result)
            {
                count++;
                VtpSettings.Proxy proxy = new VtpSettings.Proxy(IpAddress.StringToInt(address), lookup.Name, true);
                lookup.Interface.Success(lookup, lookup.ClientReference, proxy.toString());
            }
            if (count == 0)
            {
                lookup.Interface.Error(lookup, lookup.ClientReference, "No IPv4 address");
            }
        }

        void DnsV2.IDns.Failed(object systemReference, object clientReference, string description)
        {
            Lookup lookup = (Lookup)clientReference;
            lookup.Query = null;
            lookup.Interface.Error(lookup, lookup.ClientReference, description);
        }
    }
}
