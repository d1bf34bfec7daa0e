/*
 * Collects a bounded log of proxy connection and probe outcomes in one shared instance and hands
 * it off in batches to an outgoing client message. Each Report method appends a record through
 * CreateAndAddNewStatsRecord, which keeps only the newest 32 and marks the log as truncated once
 * older ones are dropped. AddAddStatsToMessageAndClearStats copies the records, oldest first, into
 * the message's proxy statistics element and then empties the log, so that method copies a record
 * into only one message. Fields that a report does not set keep the defaults from Stats.Clear.
 */
using System;
using System.Collections.Generic;

using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp.messages;

namespace Cynotor.Ng.Connections.Vtp.Private.Statistics
{
    internal class ProxyStatistics {
        
	    /// <summary>
	    /// Reads the static field on each access, so it returns the single object built by the
	    /// field initializer below.
	    /// </summary>
	    public static ProxyStatistics Instance => _Instance;

	    /// <summary>
	    /// Private, so _Instance is the only object and every caller shares one record list.
	    /// </summary>
	    private ProxyStatistics() {
	    }

        
        /// <summary>
        /// Records in report order, with the oldest at index 0; CreateAndAddNewStatsRecord keeps
        /// the count at MAX_RECORDS or below.
        /// </summary>
        private List<Stats> Statistics = new List<Stats>();
        /// <summary>
        /// Set once any record has been dropped for overflow and reset only by Clear, so it covers
        /// the whole span since the last hand-off.
        /// </summary>
        private bool Truncated = false;
        
        
        /// <summary>
        /// Cap on kept records: the 33rd report removes the oldest, so the list stays at 32.
        /// </summary>
        private const int MAX_RECORDS = 32;
        
        private static readonly ProxyStatistics _Instance = new ProxyStatistics();
        
        
        /// <summary>
        /// Empties the log and resets the truncation flag; it also runs at the end of every
        /// hand-off.
        /// </summary>
        public void Clear() {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                this.Statistics.Clear();
                this.Truncated = false;
            }
        }

        /// <summary>
        /// Leaves the message element untouched when there are no records, but still clears
        /// afterwards. Log record i fills RecordList[i], so RecordList must already hold at least
        /// Count entries (up to 32), and entries past Count are not written. For example, after 35
        /// reports the message gets the last 32 with Truncated true.
        /// </summary>
        public void AddAddStatsToMessageAndClearStats(PasClientMessage Message) {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                if (this.Statistics.Count > 0) {
                    Message.ieProxyStatistics.Present = true;
                    Message.ieProxyStatistics.Truncated = this.Truncated;
                    for (int i = 0; i < this.Statistics.Count; i++) {
                        Message.ieProxyStatistics.RecordList[i].Present = true;
                        Message.ieProxyStatistics.RecordList[i].Address = this.Statistics[i].Proxy;
                        Message.ieProxyStatistics.RecordList[i].ServiceName = this.Statistics[i].ServiceName;
                        Message.ieProxyStatistics.RecordList[i].ConnectStatus = this.Statistics[i].Status;
                        Message.ieProxyStatistics.RecordList[i].AdditionalInfo = this.Statistics[i].AdditionalInfo;
                        Message.ieProxyStatistics.RecordList[i].SocketError = this.Statistics[i].SocketError;
                        Message.ieProxyStatistics.RecordList[i].AppliedMaxRoundtripThresholdMs = this.Statistics[i].AppliedMaxRoundtripThresholdMs;
                        Message.ieProxyStatistics.RecordList[i].AppliedMaxDelayThresholdMs = this.Statistics[i].AppliedMaxDelayThresholdMs;
                        Message.ieProxyStatistics.RecordList[i].AppliedNrOfProbePackets = this.Statistics[i].AppliedNrOfProbePackets;
                        Message.ieProxyStatistics.RecordList[i].AppliedPayloadSizeBytes = this.Statistics[i].AppliedPayloadSizeBytes;
                        Message.ieProxyStatistics.RecordList[i].MeasuredRoundtripMs = this.Statistics[i].MeasuredRoundtripMs;
                        Message.ieProxyStatistics.RecordList[i].MeasuredDelayMs = this.Statistics[i].MeasuredDelayMs;
                        // NaN has no decimal form, so it is sent as Decimal.MinValue and other
                        // values are cast. Records from non-probe reports carry the default 0
                        // here, not NaN.
                        Message.ieProxyStatistics.RecordList[i].AverageDelayMs.Value = Double.IsNaN(this.Statistics[i].AverageDelayMs) ? Decimal.MinValue : (decimal)this.Statistics[i].AverageDelayMs;
                        Message.ieProxyStatistics.RecordList[i].DelayStdDeviation.Value = Double.IsNaN(this.Statistics[i].StandardDeviation) ? Decimal.MinValue : (decimal)this.Statistics[i].StandardDeviation;

                    }
                }
                // Runs whether or not records were copied, so the next message starts from an
                // empty log and an unset truncation flag.
                this.Clear();
            }
        }

        /// <summary>
        /// Sets CannotConnect status; the socket error and probe fields keep their defaults of 0
        /// and -1.
        /// </summary>
        public void ReportCannotConnect(string Proxy, string ServiceName, string AdditionalInfo) {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                // The record is already in the list, so the assignments below change the stored
                // entry.
                Stats Record = this.CreateAndAddNewStatsRecord();
                Record.Status = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.CannotConnect;
                Record.Proxy = Proxy;
                Record.ServiceName = ServiceName;
                Record.AdditionalInfo = AdditionalInfo;
            }
        }

        /// <summary>
        /// Works like ReportCannotConnect, but with ConnectError status and the given socket error.
        /// </summary>
        public void ReportConnectionFailed(string Proxy, string ServiceName, string AdditionalInfo, int SocketError) {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                Stats Record = this.CreateAndAddNewStatsRecord();
                Record.Status = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.ConnectError;
                Record.Proxy = Proxy;
                Record.ServiceName = ServiceName;
                Record.AdditionalInfo = AdditionalInfo;
                Record.SocketError = SocketError;
            }
        }

        /// <summary>
        /// Sets DisconnectedByClient status with no socket error, so SocketError stays 0.
        /// </summary>
        public void ReportDisconnectedByClient(string Proxy, string ServiceName, string AdditionalInfo) {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                Stats Record = this.CreateAndAddNewStatsRecord();
                Record.Status = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.DisconnectedByClient;
                Record.Proxy = Proxy;
                Record.ServiceName = ServiceName;
                Record.AdditionalInfo = AdditionalInfo;
            }
        }

        /// <summary>
        /// Sets the same fields as ReportConnectionFailed, under DisconnectedInPasSession status.
        /// </summary>
        public void ReportDisconnectedInPasSession(string Proxy, string ServiceName, string AdditionalInfo, int SocketError) {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                Stats Record = this.CreateAndAddNewStatsRecord();
                Record.Status = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.DisconnectedInPasSession;
                Record.Proxy = Proxy;
                Record.ServiceName = ServiceName;
                Record.AdditionalInfo = AdditionalInfo;
                Record.SocketError = SocketError;
            }
        }

        /// <summary>
        /// Keeps the packet count and payload size of the interrupted probe; the thresholds and
        /// measured values stay -1 and the averages stay 0.
        /// </summary>
        public void ReportDisconnectedWhileProbing(string Proxy, string ServiceName, string AdditionalInfo, int AppliedNrOfProbePackets, int AppliedPayloadSizeBytes, int SocketError) {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                Stats Record = this.CreateAndAddNewStatsRecord();
                Record.Status = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.DisconnectedWhileProbing;
                Record.Proxy = Proxy;
                Record.ServiceName = ServiceName;
                Record.AdditionalInfo = AdditionalInfo;
                Record.AppliedNrOfProbePackets = AppliedNrOfProbePackets;
                Record.AppliedPayloadSizeBytes = AppliedPayloadSizeBytes;
                Record.SocketError = SocketError;
            }
        }

        /// <summary>
        /// Stores every probe setting and measurement. AverageDelay and StandardDeviation may be
        /// NaN, which the hand-off maps to Decimal.MinValue.
        /// </summary>
        public void ReportFailedProbe(string Proxy, string ServiceName, int AppliedNrOfProbePackets, int AppliedPayloadSizeBytes, int AppliedMaxRoundtripThresholdMs, int AppliedMaxDelayThresholdMs,
                                      int MeasuredRoundtripMs, int MeasuredDelayMs, double AverageDelay, double StandardDeviation) {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                Stats Record = this.CreateAndAddNewStatsRecord();
                Record.Status = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.ProbeFailed;
                Record.Proxy = Proxy;
                Record.ServiceName = ServiceName;
                Record.AppliedNrOfProbePackets = AppliedNrOfProbePackets;
                Record.AppliedPayloadSizeBytes = AppliedPayloadSizeBytes;
                Record.AppliedMaxRoundtripThresholdMs = AppliedMaxRoundtripThresholdMs;
                Record.AppliedMaxDelayThresholdMs = AppliedMaxDelayThresholdMs;
                Record.MeasuredRoundtripMs = MeasuredRoundtripMs;
                Record.MeasuredDelayMs = MeasuredDelayMs;
                Record.AverageDelayMs = AverageDelay;
                Record.StandardDeviation = StandardDeviation;
            }
        }

        /// <summary>
        /// Sets only the proxy, the service name and EmergencyConnect status; every other field
        /// keeps its default.
        /// </summary>
        public void ReportConnectedEmergency(string Proxy, string ServiceName) {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                Stats Record = this.CreateAndAddNewStatsRecord();
                Record.Status = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.EmergencyConnect;
                Record.Proxy = Proxy;
                Record.ServiceName = ServiceName;
            }
        }

        /// <summary>
        /// Sets the same fields as ReportFailedProbe, with ProbedAndConnected status.
        /// </summary>
        public void ReportPassedProbe(string Proxy, string ServiceName, int AppliedNrOfProbePackets, int AppliedPayloadSizeBytes, int AppliedMaxRoundtripThresholdMs, int AppliedMaxDelayThresholdMs,
                                      int MeasuredRoundtripMs, int MeasuredDelayMs, double AverageDelay, double StandardDeviation) {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                Stats Record = this.CreateAndAddNewStatsRecord();
                Record.Status = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.ProbedAndConnected;
                Record.Proxy = Proxy;
                Record.ServiceName = ServiceName;
                Record.AppliedNrOfProbePackets = AppliedNrOfProbePackets;
                Record.AppliedPayloadSizeBytes = AppliedPayloadSizeBytes;
                Record.AppliedMaxRoundtripThresholdMs = AppliedMaxRoundtripThresholdMs;
                Record.AppliedMaxDelayThresholdMs = AppliedMaxDelayThresholdMs;
                Record.MeasuredRoundtripMs = MeasuredRoundtripMs;
                Record.MeasuredDelayMs = MeasuredDelayMs;
                Record.AverageDelayMs = AverageDelay;
                Record.StandardDeviation = StandardDeviation;
            }
        }

        
        /// <summary>
        /// Appends first, then trims. The list briefly holds 33 entries, index 0 (the oldest) is
        /// removed, and the new record, now last, is returned for the caller to fill. Trimming from
        /// the front means the new record is never the one dropped.
        /// </summary>
        private Stats CreateAndAddNewStatsRecord() {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, null)) {
                Stats Record = new Stats();
                this.Statistics.Add(Record);
                if (this.Statistics.Count > MAX_RECORDS) {
                    this.Statistics.RemoveAt(0);
                    this.Truncated = true;
                }
                return Record;
            }
        }
        
        /// <summary>
        /// Holds one reported outcome, with fields that match a ProxyStatisticsRecord so the
        /// hand-off can copy them one to one.
        /// </summary>
        private class Stats {
            public string Proxy { get; set; }
            public string ServiceName { get; set; }
            public PasClientMessage.ProxyStatisticsRecord.EConnectStatus Status { get; set; }
            public string AdditionalInfo { get; set; }
            public int SocketError { get; set; }
            public int AppliedMaxRoundtripThresholdMs { get; set; }
            public int AppliedMaxDelayThresholdMs { get; set; }
            public int AppliedNrOfProbePackets { get; set; }
            public int AppliedPayloadSizeBytes { get; set; }
            public int MeasuredRoundtripMs { get; set; }
            public int MeasuredDelayMs { get; set; }
            public double AverageDelayMs { get; set; }
            public double StandardDeviation { get; set; }

            /// <summary>
            /// Calls Clear so every new record starts from the same defaults.
            /// </summary>
            public Stats() {
                this.Clear();
            }
            
            /// <summary>
            /// -1 marks probe settings and measurements that were not reported. SocketError and the
            /// averages default to 0, and every Report method replaces the NeverUsed status.
            /// </summary>
            public void Clear() {
                this.Proxy = "";
                this.ServiceName = "";
                this.Status = PasClientMessage.ProxyStatisticsRecord.EConnectStatus.NeverUsed;
                this.AdditionalInfo = "";
                this.SocketError = 0;
                this.AppliedMaxRoundtripThresholdMs = -1;
                this.AppliedMaxDelayThresholdMs = -1;
                this.AppliedNrOfProbePackets = -1;
                this.AppliedPayloadSizeBytes = -1;
                this.MeasuredRoundtripMs = -1;
                this.MeasuredDelayMs = -1;
                this.AverageDelayMs = 0;
                this.StandardDeviation = 0;
            }
        }
    }
}
