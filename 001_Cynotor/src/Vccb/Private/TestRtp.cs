/*
 * Checks whether UDP traffic in RTP form gets through. It resolves a fixed host name by DNS, opens
 * a UDP connection to the first resolved address on port 8192, sends a short burst of 36-byte
 * packets and waits for four of them to be received. DNS lookups are repeated on an interval
 * timer, with each attempt kept in a slot of _pDnsQueryInfoList, and the first answer cancels the
 * rest. All progress is driven by callbacks from the timer, DNS and UDP services, which Expired
 * tells apart by comparing the returned system reference with the stored timer handles. Start must
 * run before any callback, and the outcome goes to ITestRtp_Ok or ITestRtp_Failed while counters
 * are copied into VtpReasonMeasurement.
 */
using System;
using Windows.ApplicationModel;
using System.Collections.Generic;
using System.Linq;


namespace Cynotor.Vccb.Private
{
    /// <summary>
    /// Implements the timer, UDP and DNS callback interfaces itself and passes this as the callback
    /// target to every service call.
    /// </summary>
    public class TestRtp : Cynotor.Ng.TimersV2.ITimers, Cynotor.Ng.Connections.Udp.IUdp, Cynotor.Ng.DnsV2.IDns
    {

        /// <summary>
        /// Delay in ms between DNS attempts. With 5 attempts, queries go out roughly 0, 1, 2, 3 and
        /// 4 s after Start, while the 5000 ms total limit runs alongside.
        /// </summary>
        private static uint paramDnsAttemptInterval = 1000;
        private static uint paramTotalDnsTimeoutMs = 5000;
        /// <summary>
        /// Also sizes _pDnsQueryInfoList, so it caps how many slots StartTest can fill before it
        /// returns false.
        /// </summary>
        private static int paramDnsNumberOfAttempts = 5;
        /// <summary>
        /// Overall time in ms allowed for the UDP exchange, counted from the Up callback.
        /// </summary>
        private static uint paramUdpTestTimeout = 3000;
        /// <summary>
        /// Spacing in ms between sent packets; the send timer is re-armed until six packets have
        /// gone out.
        /// </summary>
        private static uint paramUdpSendTimeoutMs = 20;

        /// <summary>
        /// Per-attempt record: whether the query is still pending, the DNS service handle needed to
        /// cancel it, and the attempt's index.
        /// </summary>
        private struct TDnsQueryInfo
        {
            public bool bActive;
            public object pSystemReference;
            public int iAttemptNumber;
        }


        /// <summary>
        /// Shared by all packets. StartTest seeds its sequence number randomly for each DNS
        /// attempt, and SendBuffer advances it.
        /// </summary>
        private RtpHeader m_cRtpHeader = new RtpHeader();

        private ITestRtp _iTestRtp;
        private System.Random rnd;

        private IVtpConnectionSelector _iConnectionSelector;

        /// <summary>
        /// Index of the host name in use; SelectNext advances it after a UDP connection drops.
        /// </summary>
        private int _iIcmpNr;

        /// <summary>
        /// Replaced in Start before any query is made.
        /// </summary>
        private string _sIcmp = "icmp.echotest.example";
        /// <summary>
        /// Number of accepted echoed packets; four of them mean success.
        /// </summary>
        private uint _uiRxCount;
        /// <summary>
        /// Number of packets sent; its low byte is written into each packet.
        /// </summary>
        private uint _uiTxCount;

        /// <summary>
        /// Number of DNS queries issued so far, which is also the next free slot in
        /// _pDnsQueryInfoList; every loop over the list stops here.
        /// </summary>
        private int _iNumberOfDnsQueryAttempts;

        /// <summary>
        /// Each timer handle is set to null once its timer is cancelled or has fired, so null means
        /// no timer of that kind is running.
        /// </summary>
        private object _SystemReferenceTimerDnsAttemptInterval;
        private object _SystemReferenceTimerTotalDnsTimeout;

        private object _SystemReferenceTimerUdpTestTimeout;
        private object _SystemReferenceTimerUdpSendTimeout;

        /// <summary>
        /// Handle of the UDP connection, filled by the UDP service Start call in the DNS Success
        /// callback.
        /// </summary>
        private object _SystemReferenceUdpConnection;

        private TDnsQueryInfo[] _pDnsQueryInfoList;

        public TestRtp()
        {
            // One slot per allowed attempt. After a UDP Down resets the counter, the slots are
            // reused from index 0.
            _pDnsQueryInfoList = new TDnsQueryInfo[paramDnsNumberOfAttempts];
        }

        /// <summary>
        /// Stores the result sink, picks the host name, starts both DNS timers and issues the first
        /// query.
        /// </summary>
        public void Start(IVtpConnectionSelector iVtpConnectionSelector, ITestRtp iTestRtp)
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _iTestRtp = iTestRtp;
                _iConnectionSelector = iVtpConnectionSelector;

                // Seeds from the low 16 bits of the current tick count; the same generator later
                // supplies the starting sequence numbers.
                rnd = new System.Random((int)DateTime.Now.Ticks & 0xffff);
                _iIcmpNr = rnd.Next(1);
                if (_iIcmpNr == 0)
                {
                    _sIcmp = "icmp1.echotest.example";
                }
                else
                {
                    _sIcmp = "icmp2.echotest.example";
                }
                cynotor.ng.logtrace.Trace("Random selection = {0} => {1}", _iIcmpNr, _sIcmp);

                // Both DNS timers start before the first query, so the 5000 ms limit covers all
                // attempts.
                Cynotor.Ng.TimersV2.CTimers.Instance.Start(paramDnsAttemptInterval, this, null, out _SystemReferenceTimerDnsAttemptInterval);
                Cynotor.Ng.TimersV2.CTimers.Instance.Start(paramTotalDnsTimeoutMs, this, null, out _SystemReferenceTimerTotalDnsTimeout);

                // Reset so StartTest fills slot 0 first.
                _iNumberOfDnsQueryAttempts = 0;
                _uiRxCount = 0;
                StartTest();
            }
        }

        /// <summary>
        /// Stops everything in progress: pending DNS queries, all four timers and the UDP
        /// connection. Counters are left as they are, and no result is reported.
        /// </summary>
        public void Cancel()
        {
           
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Only slots below the attempt count have been used, so the loop stops there.
                for (int i = 0; i < _iNumberOfDnsQueryAttempts; i++)
                {
                    if (_pDnsQueryInfoList[i].bActive)
                    {
                        cynotor.ng.dnsV2.Cancel(ref _pDnsQueryInfoList[i].pSystemReference);
                        _pDnsQueryInfoList[i].bActive = false;
                    }
                }
                if (_SystemReferenceTimerDnsAttemptInterval != null)
                {
                    Cynotor.Ng.TimersV2.CTimers.Instance.Cancel(_SystemReferenceTimerDnsAttemptInterval);
                    _SystemReferenceTimerDnsAttemptInterval = null;
                }
                if (_SystemReferenceTimerTotalDnsTimeout != null)
                {
                    Cynotor.Ng.TimersV2.CTimers.Instance.Cancel(_SystemReferenceTimerTotalDnsTimeout);
                    _SystemReferenceTimerTotalDnsTimeout = null;
                }
                if (_SystemReferenceTimerUdpTestTimeout != null)
                {
                    Cynotor.Ng.TimersV2.CTimers.Instance.Cancel(_SystemReferenceTimerUdpTestTimeout);
                    _SystemReferenceTimerUdpTestTimeout = null;
                }
                if (_SystemReferenceTimerUdpSendTimeout != null)
                {
                    Cynotor.Ng.TimersV2.CTimers.Instance.Cancel(_SystemReferenceTimerUdpSendTimeout);
                    _SystemReferenceTimerUdpSendTimeout = null;
                }

                if (_SystemReferenceUdpConnection != null)
                {
                    cynotor.ng.connections.udp.Cancel(ref _SystemReferenceUdpConnection);
                }
            }
        }


        /// <summary>
        /// Issues the next DNS query and returns true while fewer than 5 have been made; otherwise
        /// it returns false, which Expired uses to stop the interval timer. Each attempt also picks
        /// a new random starting sequence number and resets the timestamp to 0.
        /// </summary>
        private bool StartTest()
        {
            object udpConnectionReference;

            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (_iNumberOfDnsQueryAttempts < paramDnsNumberOfAttempts)
                {
                    cynotor.ng.logtrace.Trace("=========================");
                    cynotor.ng.logtrace.Trace("==     TESTING RTP     ==");
                    cynotor.ng.logtrace.Trace("=========================");
                    cynotor.ng.logtrace.Trace("DNS query attempt {0}, [{1}] => [{2}]", _iNumberOfDnsQueryAttempts+1, _iIcmpNr, _sIcmp);
                    m_cRtpHeader.m_usSequenceNumber = (ushort)rnd.Next(0xFFFF);
                    m_cRtpHeader.m_uiTimestamp = 0;

                    // The suffix is appended to the stored name, so while the flag is set it
                    // builds up once per attempt.
                    if (VtpTestParameters.failDNS)
                    {
                        _sIcmp += "fdgdfg";
                    }

                    // The slot is passed by value after its attempt number is filled, so the client
                    // reference seen in callbacks identifies this attempt.
                    _pDnsQueryInfoList[_iNumberOfDnsQueryAttempts].bActive = true;
                    _pDnsQueryInfoList[_iNumberOfDnsQueryAttempts].iAttemptNumber = _iNumberOfDnsQueryAttempts;
                    cynotor.ng.dnsV2.Start(this, _pDnsQueryInfoList[_iNumberOfDnsQueryAttempts], out udpConnectionReference, Cynotor.Ng.DnsV2.QueryTypeEnum.HOST, _sIcmp);
                    // The handle is stored only after Start returns, so the boxed copy handed to
                    // the DNS service holds no handle.
                    _pDnsQueryInfoList[_iNumberOfDnsQueryAttempts].pSystemReference = udpConnectionReference;
                    _iNumberOfDnsQueryAttempts++;
                    // Copied out for diagnostics after every attempt.
                    VtpReasonMeasurement.dnsNumberOfQueryAttempts = _iNumberOfDnsQueryAttempts;

                    return true;
                }

                cynotor.ng.logtrace.Trace("Maximum number of attempts reached");
                return false;

            }
        }

        /// <summary>
        /// Runs after the UDP connection goes down. It moves from the first host name to the second
        /// and retries DNS, and any later call cancels everything and reports failure. Example:
        /// _iIcmpNr 0 becomes 1, so the second name is queried; from 1 it becomes 2 and the test
        /// fails.
        /// </summary>
        private void SelectNext()
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _iIcmpNr++;
                if (_iIcmpNr == 1)
                {
                    _sIcmp = "icmp2.echotest.example";
                }
                else
                {
                    Cancel();

                    if (_iTestRtp != null)
                    {
                        _iTestRtp.ITestRtp_Failed();
                    }
                    return;
                }

                StartTest();
            }
        }

        /// <summary>
        /// Acts only once all 5 attempts have been issued and no slot is still marked active.
        /// Before the fifth attempt it does nothing, because later attempts may still answer.
        /// </summary>
        private void CheckIfAllDnsQueryAttemptsFailed()
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (_iNumberOfDnsQueryAttempts == paramDnsNumberOfAttempts)
                {
                    bool bAllActiveQueryAttemptsFailed = true;
                    for (int i = 0; i < _iNumberOfDnsQueryAttempts; i++)
                    {
                        if (_pDnsQueryInfoList[i].bActive)
                        {
                            bAllActiveQueryAttemptsFailed = false;
                            break;
                        }
                    }

                    if (bAllActiveQueryAttemptsFailed)
                    {
                        Cancel();

                        if (_iTestRtp != null)
                        {
                            _iTestRtp.ITestRtp_Failed();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds one 36-byte packet from the RTP header, then advances the header by 1 in sequence
        /// number and 160 in timestamp. Example: a seed of 1000 gives packets with sequence 1000
        /// and timestamp 0, then 1001 and 160, then 1002 and 320.
        /// </summary>
        private void SendBuffer()
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                byte[] header = new byte[36];
                m_cRtpHeader.EncodeHeader(header);
                m_cRtpHeader.m_usSequenceNumber++;
                m_cRtpHeader.m_uiTimestamp += 160;

                // Takes the send count before incrementing it. Data later reads a 32-bit value
                // from this offset in echoed packets.
                header[12] = (byte)_uiTxCount++;

                cynotor.ng.connections.udp.Send(_SystemReferenceUdpConnection, header, 36);
            }
        }

        // IDns
        void Cynotor.Ng.DnsV2.IDns.Success(object systemReference, object clientReference, IEnumerable<string> QueryResult)
        {
            // Runs on the first DNS answer. Every still-active slot is marked inactive and the
            // other queries are cancelled, both DNS timers are stopped, the counters are reset,
            // and a UDP connection is opened to the first returned address on port 8192.
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // The client reference unboxes to a copy of the slot, so only its attempt number
                // is used to recognise which query answered.
                TDnsQueryInfo queryInfo = (TDnsQueryInfo)clientReference;
                cynotor.ng.logtrace.Trace("_iNumberOfDnsQueryAttempts: {0}", _iNumberOfDnsQueryAttempts);

                for (int i = 0; i < _iNumberOfDnsQueryAttempts; i++)
                {
                    if (_pDnsQueryInfoList[i].bActive)
                    {
                        _pDnsQueryInfoList[i].bActive = false;
                        // The query that answered is only marked inactive, not cancelled.
                        if (_pDnsQueryInfoList[i].iAttemptNumber != queryInfo.iAttemptNumber)
                        {
                            cynotor.ng.dnsV2.Cancel(ref _pDnsQueryInfoList[i].pSystemReference);
                        }
                    }
                }

                if (_SystemReferenceTimerDnsAttemptInterval != null)
                {
                    Cynotor.Ng.TimersV2.CTimers.Instance.Cancel(_SystemReferenceTimerDnsAttemptInterval);
                    _SystemReferenceTimerDnsAttemptInterval = null;
                }
                if (_SystemReferenceTimerTotalDnsTimeout != null)
                {
                    Cynotor.Ng.TimersV2.CTimers.Instance.Cancel(_SystemReferenceTimerTotalDnsTimeout);
                    _SystemReferenceTimerTotalDnsTimeout = null;
                }

                _uiRxCount = 0;
                _uiTxCount = 0;
                // First throws if the result is empty. Only the first address is used.
                cynotor.ng.logtrace.Trace("Address={0}, Port=8192", QueryResult.First());
                string add = QueryResult.First();
                // The suffix makes the address passed to the UDP service differ from the resolved
                // one.
                if (VtpTestParameters.failUDP)
                {
                    add += "dsfsfdsfd";
                }
                cynotor.ng.connections.udp.Start(this, null, out _SystemReferenceUdpConnection, add, 8192);
            }
        }

        // IDns
        void Cynotor.Ng.DnsV2.IDns.Failed(object systemReference, object clientReference, string description)
        {
            // Records the failure for diagnostics, then lets CheckIfAllDnsQueryAttemptsFailed
            // decide whether to report failure.
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                TDnsQueryInfo queryInfo = (TDnsQueryInfo)clientReference;
                VtpReasonMeasurement.dnsQueryFailed = true;
                VtpReasonMeasurement.dnsNumberOfQueryAttemptsFailedThroughInterface++;

                CheckIfAllDnsQueryAttemptsFailed();
            }
        }


        // IUdp
        void Cynotor.Ng.Connections.Udp.IUdp.Up(object systemReference, object clientReference)
        {
            // Starts the 3000 ms overall limit and the 20 ms send timer, then sends packet 0 right
            // away without waiting for the timer.
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Cynotor.Ng.TimersV2.CTimers.Instance.Start(paramUdpTestTimeout, this, null, out _SystemReferenceTimerUdpTestTimeout);
                Cynotor.Ng.TimersV2.CTimers.Instance.Start(paramUdpSendTimeoutMs, this, null, out _SystemReferenceTimerUdpSendTimeout);

                SendBuffer();
            }
        }

        // IUdp
        void Cynotor.Ng.Connections.Udp.IUdp.Down(object systemReference, object clientReference, string description)
        {
            // Restarts the DNS phase from slot 0 with fresh timers, then SelectNext either queries
            // the second host name or ends the test. If SelectNext gives up, its Cancel stops the
            // timers just started.
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _iNumberOfDnsQueryAttempts = 0;
                Cynotor.Ng.TimersV2.CTimers.Instance.Start(paramDnsAttemptInterval, this, null, out _SystemReferenceTimerDnsAttemptInterval);
                Cynotor.Ng.TimersV2.CTimers.Instance.Start(paramTotalDnsTimeoutMs, this, null, out _SystemReferenceTimerTotalDnsTimeout);
                SelectNext();
            }
        }

        // IUdp
        void Cynotor.Ng.Connections.Udp.IUdp.Data(object systemReference, object clientReference, byte[] Data, int DataSize)
        {
            // Counts packets that are exactly 36 bytes long and whose 32-bit value at offset 12,
            // read by BitConverter, is below 50; other packets are ignored. On the fourth accepted
            // packet the UDP timers and connection are cancelled and success is reported.
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (DataSize == 36 && BitConverter.ToUInt32(Data, 12) < 50)
                {
                    cynotor.ng.logtrace.Trace("IConnectionResultUdpConnectionData rx'd packet {0}", _uiRxCount);
                    _uiRxCount++;
                }
                // Compared with ==, so success is reported only at the moment the count reaches
                // exactly 4.
                if (_uiRxCount == 4)
                {
                    cynotor.ng.logtrace.Trace("4 UDP packets received! UDP test succes, cancel other UDP sessions");
                    if (_SystemReferenceTimerUdpTestTimeout != null)
                    {
                        Cynotor.Ng.TimersV2.CTimers.Instance.Cancel(_SystemReferenceTimerUdpTestTimeout);
                        _SystemReferenceTimerUdpTestTimeout = null;
                    }
                    if (_SystemReferenceTimerUdpSendTimeout != null)
                    {
                        Cynotor.Ng.TimersV2.CTimers.Instance.Cancel(_SystemReferenceTimerUdpSendTimeout);
                        _SystemReferenceTimerUdpSendTimeout = null;
                    }
                    cynotor.ng.connections.udp.Cancel(ref _SystemReferenceUdpConnection);

                    if (_iTestRtp != null)
                    {
                        _iTestRtp.ITestRtp_Ok();
                    }
                }
            }
        }

        /// <summary>
        /// Identifies the fired timer by reference equality with each stored handle. A handle set
        /// to null earlier no longer matches, so an expiry from a stopped timer takes no branch.
        /// </summary>
        void Cynotor.Ng.TimersV2.ITimers.Expired(object systemReference, object clientReference)
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (systemReference == _SystemReferenceTimerDnsAttemptInterval)
                {
                    cynotor.ng.logtrace.Trace("Timer: DnsAttemptIntervalTimer fired");
                    // Makes another attempt and re-arms the interval timer until StartTest refuses
                    // at the limit of 5; after that the handle is cleared.
                    if (StartTest())
                    {
                        Cynotor.Ng.TimersV2.CTimers.Instance.Start(paramDnsAttemptInterval, this, null, out _SystemReferenceTimerDnsAttemptInterval);
                    }
                    else
                    {
                        _SystemReferenceTimerDnsAttemptInterval = null;
                    }
                }
                else if (systemReference == _SystemReferenceTimerTotalDnsTimeout)
                {
                    cynotor.ng.logtrace.Trace("Timer: TotalDnsTimeoutTimer fired");

                    // Reaching the total limit cancels every pending query and reports failure,
                    // whatever attempts remain.
                    VtpReasonMeasurement.dnsQueryTimedOut = true;
                    for (int i = 0; i < _iNumberOfDnsQueryAttempts; i++)
                    {
                        if (_pDnsQueryInfoList[i].bActive)
                        {
                            cynotor.ng.dnsV2.Cancel(ref _pDnsQueryInfoList[i].pSystemReference);
                            _pDnsQueryInfoList[i].bActive = false;
                        }
                    }

                    if (_iTestRtp != null)
                    {

                        _iTestRtp.ITestRtp_Failed();
                    }
                }
                else if (systemReference == _SystemReferenceTimerUdpSendTimeout)
                {
                    cynotor.ng.logtrace.Trace("Timer: UdpSendTimer fired");
                    // Cleared before sending so the handle never refers to a timer that has
                    // already fired.
                    _SystemReferenceTimerUdpSendTimeout = null;
                    SendBuffer();
                    // _uiTxCount is 1 after the send in Up. Each expiry sends one more packet and
                    // re-arms while the count is below 6, so six packets go out in all, about 20
                    // ms apart.
                    if (_uiTxCount < 6)
                    {
                        Cynotor.Ng.TimersV2.CTimers.Instance.Start(paramUdpSendTimeoutMs, this, null, out _SystemReferenceTimerUdpSendTimeout);
                    }

                }
                else if (systemReference == _SystemReferenceTimerUdpTestTimeout)
                {
                    cynotor.ng.logtrace.Trace("Timer: UdpTimer fired");
                    _SystemReferenceTimerUdpTestTimeout = null;
                    // Records the failure and how many packets came back before the limit.
                    VtpReasonMeasurement.udpTestFailed = true;
                    VtpReasonMeasurement.udpTestRxCount = (int)_uiRxCount;
                    _SystemReferenceTimerUdpSendTimeout = null;
                    cynotor.ng.connections.udp.Cancel(ref _SystemReferenceUdpConnection);

                    if (_iTestRtp != null)
                    {
                        _iTestRtp.ITestRtp_Failed();
                    }
                }
            }
        }
    }
}
