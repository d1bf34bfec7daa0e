/*
 * Keeps a bounded list of address retrieval outcomes for the whole process and copies it into an
 * outgoing PasClientMessage. Callers record each attempt through ReportSuccess or ReportFailed.
 * Both go through CreateAndAddNewStatsRecord, which appends a record and drops the oldest once
 * more than MAX_RECORDS are held. AddAddStatsToMessageAndClearStats then copies the records in
 * order into the message's address retriever statistics element and empties the list, so each
 * record is sent at most once. All state lives in the single Instance shared by every caller.
 */
using System;
using System.Collections.Generic;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp.Private.Statistics
{
	/// <summary>
	/// Implements a singleton class used to store address retriever statistics 
	/// </summary>
	class AddressRetrieverStatistics
	{
        /// <summary>
        /// Upper bound on held records. Once 32 are held, the next report drops the oldest, so the
        /// list stays at 32 with the newest last.
        /// </summary>
        private const Int32 MAX_RECORDS = 32;

		#region < Singleton object >

            /// <summary>
            /// Created eagerly when the type is initialized. The private constructor makes this the
            /// only instance.
            /// </summary>
            private static readonly AddressRetrieverStatistics _Instance = new AddressRetrieverStatistics();

			public static AddressRetrieverStatistics Instance
			{
				get { return _Instance; }
			}

		#endregion

        /// <summary>
        /// One reported outcome. Description is set only by ReportFailed and stays null for
        /// successes.
        /// </summary>
        class Stats
        {
            public messages.PasClientMessage.AddressRetrieverStatisticsRecord.EType Type { get; set; }
            public messages.PasClientMessage.AddressRetrieverStatisticsRecord.EStatus Status { get; set; }
            public String Address { get; set; }
            public String Description { get; set; }

            /// <summary>
            /// Type and Status start as Unspecified and stay that way until a Report method
            /// overwrites them.
            /// </summary>
            public Stats()
            {
                Type = messages.PasClientMessage.AddressRetrieverStatisticsRecord.EType.Unspecified;
                Status = messages.PasClientMessage.AddressRetrieverStatisticsRecord.EStatus.Unspecified;
            }
        }

        /// <summary>
        /// Holds the oldest record at index 0 and the newest at the end. This order is kept when
        /// the records are copied into the message.
        /// </summary>
        List<Stats> Statistics = new List<Stats>();

		private AddressRetrieverStatistics ()
		{
		}

            public void Clear()
            {
                using (CLogTrace.FwFunctionEntry (Activity.Vtp)) {
                    Statistics.Clear ();
                }
            }

            public void ReportSuccess(messages.PasClientMessage.AddressRetrieverStatisticsRecord.EType Type, String Address)
            {
                using (CLogTrace.FwFunctionEntry (Activity.Vtp)) {
                    cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Vtp, "Type   ", Type);
                    cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Vtp, "Address", Address);
                    // The record is already in the list when its fields are filled in, so the
                    // values assigned below are the ones later sent.
                    Stats stats = CreateAndAddNewStatsRecord();
                    stats.Type = Type;
                    stats.Address = Address;
                    stats.Status = messages.PasClientMessage.AddressRetrieverStatisticsRecord.EStatus.Success;
                }
            }

            public void ReportFailed(messages.PasClientMessage.AddressRetrieverStatisticsRecord.EType Type, String Address, String Description)
            {
                using (CLogTrace.FwFunctionEntry (Activity.Vtp)) {
                    cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Vtp, "Type   ", Type);
                    cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Vtp, "Address", Address);
                    Stats stats = CreateAndAddNewStatsRecord();
                    stats.Type = Type;
                    stats.Address = Address;
                    stats.Description = Description;
                    stats.Status = messages.PasClientMessage.AddressRetrieverStatisticsRecord.EStatus.Failed;
                }
            }

            public void AddAddStatsToMessageAndClearStats(messages.PasClientMessage Message)
            {
                using (CLogTrace.FwFunctionEntry (Activity.Vtp)) {
                    // With no records, the statistics element is not marked Present, but the list
                    // is still cleared afterwards.
                    if (Statistics.Count > 0) {
                        Message.ieAddressRetrieverStatistics.Present = true;
                        // Record i of the message mirrors Statistics[i], so the message receives
                        // the oldest report first.
                        for (Int32 i = 0; i < Statistics.Count; i++) {
                            Message.ieAddressRetrieverStatistics.RecordList [i].Present = true;
                            Message.ieAddressRetrieverStatistics.RecordList [i].Type = Statistics [i].Type;
                            Message.ieAddressRetrieverStatistics.RecordList [i].Status = Statistics [i].Status;
                            Message.ieAddressRetrieverStatistics.RecordList [i].Address = Statistics [i].Address;
                            Message.ieAddressRetrieverStatistics.RecordList [i].Description = Statistics [i].Description;
                        }
                    }
                    // Clearing after copying means the next message carries only reports made
                    // after this call.
                    Clear ();
                }
            }

            private Stats CreateAndAddNewStatsRecord()
            {
                using (CLogTrace.FwFunctionEntry (Activity.Vtp)) {
                    Stats stats = new Stats ();
                    // add new stats
                    Statistics.Add (stats);
                    // limit size
                    if (Statistics.Count > MAX_RECORDS) {
                        // Example: with 32 records held, Add makes 33, and RemoveAt(0) drops the
                        // oldest, leaving 32.
                        Statistics.RemoveAt (0);
                    }
                    return stats;
                }
            }
	}
}
