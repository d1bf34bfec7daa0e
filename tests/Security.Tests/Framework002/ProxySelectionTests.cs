/*
 * Tests ProxySelection against an in-memory ISettings whose public fields the tests set beforehand
 * and read back afterwards, so they see what the selection stored. Tests build a list of numbered
 * proxies with WithProxies and draw names with Next. They move the clock (Time) or the time the
 * current group was entered (TimedStartTime) to reach slowdown and restart cases. Responses from
 * Response or DnsResponse are fed through savePasResponse. WithProxies and Response are internal
 * static so other test classes in the assembly, such as the transport tests, can build the same
 * settings and answer.
 */
using System.Collections.Generic;
using Cynotor.Ng.Connections.Vtp;
using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.Connections.Vtp.proxy;
using Xunit;

namespace Security.Tests.Framework002
{
    public class ProxySelectionTests
    {
        /// <summary>
        /// Each getter and setter reads or writes a public field. A value ProxySelection stores,
        /// such as a new proxy list or group start, can then be checked on the field right after
        /// the call.
        /// </summary>
        internal class Settings : ISettings
        {
            public List<VtpSettings.Proxy> Proxies = new List<VtpSettings.Proxy>();
            public List<VtpSettings.Proxy> Emergency;
            public Dictionary<string, string> Options;
            /// <summary>
            /// The clock is in milliseconds and is read through GetTime. Tests advance it by adding
            /// seconds times 1000, and nothing else moves it.
            /// </summary>
            public long Time = 1000000;
            /// <summary>
            /// Both times and the timed start position begin at -1, and the search position at 0.
            /// </summary>
            public long SearchPositionTime = -1, TimedStartTime = -1;
            public int TimedStartPosition = -1, Position;

            public List<VtpSettings.Proxy> GetEmergencyProxies() { return Emergency; }
            public void SetEmergencyProxies(List<VtpSettings.Proxy> emergencyProxies) { Emergency = emergencyProxies; }
            public List<VtpSettings.Proxy> GetProxies() { return Proxies; }
            public void SetProxies(List<VtpSettings.Proxy> proxies) { Proxies = proxies; }
            public Dictionary<string, string> GetOptions() { return Options; }
            public void SetOptions(Dictionary<string, string> dtOptions) { Options = dtOptions; }
            public long GetSearchPositionTime() { return SearchPositionTime; }
            public void ResetSearchPositionTime(long time) { SearchPositionTime = time; }
            public int GetTimedStartPosition() { return TimedStartPosition; }
            public void SetTimedStartPosition(int position) { TimedStartPosition = position; }
            public long GetTimedStartTime() { return TimedStartTime; }
            public void SetTimedStartTime(long time) { TimedStartTime = time; }
            public int GetPosition() { return Position; }
            public void SetPosition(int index) { Position = index; }
            public long GetTime() { return Time; }
            public string GetDeviceId() { return "device"; }
        }

        /// <summary>
        /// Proxy i gets the address 0x0A000000 + i and the name "p" + i. With count 3 that is p1 to
        /// p3 at 0x0A000001 to 0x0A000003. A count of 0 leaves the list empty.
        /// </summary>
        internal static Settings WithProxies(int count)
        {
            var settings = new Settings();
            for (uint i = 1; i <= count; i++)
            {
                settings.Proxies.Add(new VtpSettings.Proxy(0x0A000000u + i, "p" + i, false));
            }
            return settings;
        }

        /// <summary>
        /// A null pick maps to a null name, so a run of picks can be compared with one array that
        /// includes the empty pick.
        /// </summary>
        private static string Next(ProxySelection selection)
        {
            VtpSettings.Proxy proxy = selection.getProxy();
            return proxy == null ? null : proxy.ServiceName;
        }

        // With the default group size 2 two proxies of the group are tried; the next selection
        // waits for the slowdown time (14400 s) since the group was entered.
        [Fact]
        public void AGroupIsTriedThenBlockedUntilTheSlowdownHasPassed()
        {
            var selection = new ProxySelection(WithProxies(5));

            Assert.Equal(new[] { "p1", "p2", null }, new[] { Next(selection), Next(selection), Next(selection) });
            // TimeLimited being set marks the null third pick as a wait for the slowdown, unlike
            // the empty-list case below.
            Assert.True(selection.TimeLimited);
        }

        [Fact]
        public void AfterTheSlowdownTheSearchMovesToTheNextGroup()
        {
            var settings = WithProxies(5);
            // The group counts as entered exactly 14400 s ago, which is 1000000 - 14400000 ms on
            // this clock. The slowdown has therefore just run out.
            settings.TimedStartTime = settings.Time - 14400 * 1000L;
            var selection = new ProxySelection(settings);

            // The third selection still comes from the old position and enters the group at 2,
            // whose clock starts now.
            var picks = new[] { Next(selection), Next(selection), Next(selection), Next(selection), Next(selection), Next(selection) };
            // After p1 and p2, the group at index 2 yields p3 as it is entered and p3 again as its
            // first try. Then it yields p4, and then nothing until its own slowdown passes.
            Assert.Equal(new[] { "p1", "p2", "p3", "p3", "p4", null }, picks);
            Assert.Equal(2, settings.TimedStartPosition);
            Assert.True(selection.TimeLimited);
        }

        [Fact]
        public void TheSearchRestartsAfterTwoMinutesWithoutASelection()
        {
            var settings = WithProxies(5);
            var selection = new ProxySelection(settings);
            Assert.Equal("p1", Next(selection));
            // 119 s after a pick the search goes on to p2.
            settings.Time += 119 * 1000L;
            Assert.Equal("p2", Next(selection));
            // A further 120 s after that second pick makes two minutes without a selection, so the
            // search starts again at p1. The gap is measured from the last pick, not from the
            // first.
            settings.Time += 120 * 1000L;
            Assert.Equal("p1", Next(selection));
        }

        [Fact]
        public void NoKnownProxiesGivesNothingWithoutATimeLimit()
        {
            // An empty proxy list gives null, and TimeLimited stays false, which separates
            // "nothing known" from "waiting".
            var selection = new ProxySelection(new Settings());
            Assert.Null(selection.getProxy());
            Assert.False(selection.TimeLimited);
        }

        /// <summary>
        /// The answer is a PasInfoResponse with one proxy, one emergency proxy and the option
        /// Proxy_GroupSize = 1. Each list is filled at index 0, which the message provides before
        /// any element is set.
        /// </summary>
        internal static PasClientMessage Response()
        {
            var message = new PasClientMessage();
            message.ieMessageType.Present = true;
            message.ieMessageType.m_eMessageType = PasClientMessage.MessageType.EMessageType.PasInfoResponse;
            message.ieProxyList[0].Address = "10.9.9.1";
            message.ieProxyList[0].ServiceName = "new1";
            message.ieEmergencyList[0].Address = "10.9.9.9";
            message.ieEmergencyList[0].ServiceName = "emergency";
            message.ieOptionsList[0].Name = "Proxy_GroupSize";
            message.ieOptionsList[0].Value = "1";
            return message;
        }

        [Fact]
        public void APasResponseReplacesTheListsAndRestartsTheSearch()
        {
            var settings = WithProxies(3);
            var selection = new ProxySelection(settings);
            // The pick of p1 puts the search in progress, so the test also shows that the response
            // resets it.
            Next(selection);

            selection.savePasResponse(Response());

            Assert.Equal("new1", settings.Proxies[0].ServiceName);
            // The dotted address in the message is stored as an integer and converts back to the
            // same text.
            Assert.Equal("10.9.9.1", Cynotor.Ng.Connections.Vtp.Private.IpAddress.IntToString(settings.Proxies[0].Address));
            Assert.True(settings.Emergency[0].Emergency);
            Assert.Equal("1", settings.Options["Proxy_GroupSize"]);
            // Saving the response sets the group start to 0, so the next pick is the first new
            // proxy, not one after the consumed p1.
            Assert.Equal(0, settings.TimedStartPosition);
            Assert.Equal("new1", Next(selection));
        }

        [Fact]
        public void ARejectChangesNothing()
        {
            var settings = WithProxies(2);
            var selection = new ProxySelection(settings);
            var reject = Response();
            // The reject carries the same lists as the accepted answer, so nothing changing shows
            // the message type alone is checked.
            reject.ieMessageType.m_eMessageType = PasClientMessage.MessageType.EMessageType.PasReject;

            selection.savePasResponse(reject);

            Assert.Equal("p1", settings.Proxies[0].ServiceName);
            // Emergency was never set, so null means the reject did not store the emergency list.
            Assert.Null(settings.Emergency);
        }

        [Theory]
        [InlineData(65535, false)]
        [InlineData(443, true)]
        public void ADnsEntryIsKeptOnlyWithAValidPort(int port, bool kept)
        {
            var selection = new ProxySelection(new Settings());
            var message = new PasClientMessage();
            message.ieMessageType.Present = true;
            message.ieMessageType.m_eMessageType = PasClientMessage.MessageType.EMessageType.PasInfoResponse;
            message.ieDnsResponse[0].Present = true;
            message.ieDnsResponse[0].Name = "gw";
            message.ieDnsResponse[0].Addresses[0].IpAddress = "10.1.2.3";
            message.ieDnsResponse[0].Addresses[0].Port = port;

            selection.savePasResponse(message);

            // The record was saved as "gw" and is looked up as "GW", so the lookup ignores case.
            VtpSettings.Dns record = selection.getDnsRecord("GW");
            Assert.Equal(kept, record != null);
            // The stored endpoint port is unsigned, hence the cast of the int port.
            if (kept) Assert.Equal((uint)port, record.Endpoint.Port);
        }

        // A proxy found usable makes its own group the start of later searches: index 4 with
        // group size 2 starts the next search at 4, not at 0.
        [Fact]
        public void AUsableProxyMakesItsGroupTheSearchStart()
        {
            var settings = WithProxies(6);
            settings.TimedStartPosition = 4;
            var selection = new ProxySelection(settings);

            // The first pick from start 4 is p5. Reporting it usable keeps the start at 4, so the
            // next pick is p5 again, not p6.
            selection.proxyAppearsUsable(selection.getProxy());

            Assert.Equal(4, settings.TimedStartPosition);
            Assert.Equal("p5", Next(selection));
        }

        // The proxies reported as failed are the group size proxies just before the connected
        // one: index 5 reports indices 3 and 4, and the third pick of a search, taken as the
        // search enters the next group, reports the two tried before it.
        [Theory]
        [InlineData(4, false, 2, "p4 p5")]
        [InlineData(0, true, 3, "p1 p2")]
        public void TheProxiesTriedBeforeTheConnectedOneAreReportedFailed(int start, bool slowdownOver, int picks, string failed)
        {
            var settings = WithProxies(6);
            settings.TimedStartPosition = start;
            // With the slowdown over, the third pick enters the group at 2, giving p3, after p1
            // and p2 were tried.
            if (slowdownOver) settings.TimedStartTime = settings.Time - 14400 * 1000L;
            var selection = new ProxySelection(settings);
            VtpSettings.Proxy connected = null;
            // Only the last pick counts as the connected proxy.
            for (int i = 0; i < picks; i++) connected = selection.getProxy();

            selection.proxyAppearsUsable(connected);

            Assert.Equal(failed, string.Join(" ", selection.getFailedProxies().ConvertAll(p => p.ServiceName)));
        }

        /// <summary>
        /// Arguments alternate between name and address, and each entry gets port 443. A trailing
        /// odd argument is dropped by the integer division.
        /// </summary>
        private static PasClientMessage DnsResponse(params string[] namesAndAddresses)
        {
            var message = new PasClientMessage();
            message.ieMessageType.Present = true;
            message.ieMessageType.m_eMessageType = PasClientMessage.MessageType.EMessageType.PasInfoResponse;
            for (int i = 0; i < namesAndAddresses.Length / 2; i++)
            {
                message.ieDnsResponse[i].Present = true;
                message.ieDnsResponse[i].Name = namesAndAddresses[2 * i];
                message.ieDnsResponse[i].Addresses[0].IpAddress = namesAndAddresses[2 * i + 1];
                message.ieDnsResponse[i].Addresses[0].Port = 443;
            }
            return message;
        }

        // A later response replaces the records of the names it carries and keeps the others.
        [Fact]
        public void ALaterDnsRecordReplacesTheEarlierOneOfItsName()
        {
            var selection = new ProxySelection(new Settings());
            selection.savePasResponse(DnsResponse("gw", "10.1.2.3", "cs", "10.1.2.5"));

            // The second answer names only "gw", so "cs" must survive from the first.
            selection.savePasResponse(DnsResponse("gw", "10.1.2.4"));

            Assert.Equal("10.1.2.4", Cynotor.Ng.Connections.Vtp.Private.IpAddress.IntToString(selection.getDnsRecord("gw").Endpoint.Address));
            Assert.Equal("10.1.2.5", Cynotor.Ng.Connections.Vtp.Private.IpAddress.IntToString(selection.getDnsRecord("cs").Endpoint.Address));
            // Replacing the "gw" record leaves one entry for that name, not a second one appended.
            Assert.Single(selection.VtpSettings.lDns, d => d.Name == "gw");
        }
    }
}
