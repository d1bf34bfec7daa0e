/*
 * Looks up the other party stored for a given other party id in the per-user SQLite database and
 * reports the result through an IGet callback. The static Start builds an instance, hands it back
 * to the caller as an opaque systemReference, and launches the async query without waiting for it,
 * so the caller learns the outcome only through Success or Failed. Every callback is made while
 * holding the lock on cynotor.ng.synchronization, and only if _Interface is still set, so Cancel,
 * which nulls _Interface under the same lock, suppresses any later callback. When the query
 * finishes, whatever the outcome, Clear drops every reference the instance holds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using WinRTBase.Code;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Synchronization1;

//
// Abstract:
// Get SMS other party against other party id
//

namespace Dbs.Settings.SmsOtherParty
{
    class Get
    {
        /// <summary>
        /// Only stored here and released by Clear; nothing in this class reads it or passes it on.
        /// </summary>
        private object _ClientReference;
        /// <summary>
        /// Callback target; it is null once cancelled or cleared, and every result path checks it
        /// so that it stays silent then.
        /// </summary>
        private IGet _Interface;
        /// <summary>
        /// Created by Open, used by RunQuery and set back to null by Clear.
        /// </summary>
        private SQLiteAsyncConnection _SQLite;

        //
        // Public static methods
        //
        public static void Start(object clientReference, IGet interFace, out object systemReference, string otherPartyId)
        {
            using (CLogTrace.FunctionEntry())
            {
                CLogTrace.TraceFunctionParameter("otherPartyId", otherPartyId);

                // Only the otherParty column is selected, so only the OtherParty property of the
                // returned records is relied on; the id is bound as a parameter rather than
                // spliced into the SQL text.
                _Start(clientReference, interFace, out systemReference, "SELECT otherParty FROM Settings_OtherParty WHERE OtherPartyId = ?", otherPartyId);
            }
        }

        /// <summary>
        /// Cancel get
        /// </summary>
        public static void Cancel(object systemReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                // systemReference must be the object handed out by Start; anything else yields
                // null here and the assignment below throws.
                Get get = systemReference as Get;

                // Disable interface
                lock (cynotor.ng.synchronization)
                {
                    // Because the callbacks take the same lock, a result is either delivered
                    // before this line or not at all; cancelling after completion does nothing,
                    // because Clear has already nulled the field.
                    get._Interface = null;
                }
            }
        }

        //
        // Private static methods
        //

        /// <summary>
        /// Start async
        /// </summary>
        private static void _Start(object clientReference, IGet interFace, out object systemReference, string query, params object[] args)
        {
            using (CLogTrace.FunctionEntry())
            {
                CLogTrace.TraceFunctionParameter("query", query);

                Get get = new Get();

                get._ClientReference = clientReference;
                get._Interface = interFace;
                // Assigned before the query is launched, so the caller already holds the value
                // Cancel needs when any callback fires.
                systemReference = get;

                // Start is async void, so this call returns at its first await and nothing waits
                // for the lookup to complete.
                get.Start(query, args);
            }
        }

        //
        // Private methods
        //

        /// <summary>
        /// Start query
        /// </summary>
        private async void Start(string query, params object[] args)
        {
            //
            // Open database
            //
            if (await Open() == true)
            {
                //
                // Run select query
                //
                List<Record> messageRecord = await RunQuery(query, args);

                // A null list means RunQuery caught an exception, which is distinct from an empty
                // list, meaning no row matched the id.
                if (messageRecord != null)
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            if (_Interface != null)
                            {
                                if (messageRecord.Count > 0)
                                {
                                    // When several rows match, only the first is reported; for
                                    // example, two rows with id "7" yield the OtherParty of the
                                    // first one returned.
                                    _Interface.Success(messageRecord[0].OtherParty);
                                }
                                else
                                {
                                    _Interface.Failed("No other party number");
                                }
                            }
                        }
                    }
                }
                //
                // Failed to get sms history
                //
                else
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            if (_Interface != null)
                            {
                                _Interface.Failed("Unable to retrieve sms history");
                            }
                        }
                    }
                }
            }
            //
            // Open failed
            //
            else
            {
                lock (cynotor.ng.synchronization)
                {
                    using (CLogTrace.FunctionEntry())
                    {
                        if (_Interface != null)
                        {
                            _Interface.Failed("Unable to open database");
                        }
                    }
                }
            }

            //
            // Clear all states
            //
            Clear();
        }

        /// <summary>
        /// Open database async
        /// </summary>
        private async Task<bool> Open()
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // The database file is per user: every '*' in the username becomes '~', so
                    // user "a*b" maps to "a~b.sqlite" in the app's local folder.
                    String username = WinRTBase.Code.Settings.Username;

                    username = username.Replace('*', '~');

                    String filename = System.IO.Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, username + ".sqlite");

                    // Created under the lock so the field cannot change while Clear is resetting
                    // it.
                    _SQLite = new SQLiteAsyncConnection(filename, false);
                }
            }

            // Any exception from table creation is traced and turned into false, which sends Start
            // down its "Unable to open database" path.
            try
            {
                // CreateTableAsync makes sure the Record table exists, so a brand-new database
                // file can still be queried and simply returns no rows.
                if (_SQLite != null)
                {
                    // Create table
                    await _SQLite.CreateTableAsync<Record>();

                    return true;
                }
            }
            catch (Exception ex)
            {
                cynotor.ng.logtrace.Trace(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Execute select query
        /// </summary>
        private async Task<List<Record>> RunQuery(string query, params object[] args)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    CLogTrace.TraceFunctionParameter("query", query);
                }
            }

            try
            {
                // sqlite-net maps each result column onto the Record property with the matching
                // name.
                List<Record> contactRecord = await _SQLite.QueryAsync<Record>(query, args);
                return contactRecord;
            }
            catch (Exception ex)
            {
                CLogTrace.TraceFunctionParameter("Exception", ex);
                // Returning null rather than an empty list lets Start tell a failed query apart
                // from an id with no match.
                return null;
            }
        }

        /// <summary>
        /// Synchronizely clear all states
        /// </summary>
        private void Clear()
        {
            // Runs under the lock so that nulling _Interface cannot interleave with a callback
            // already in progress.
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // Reset values
                    _ClientReference = null;
                    _Interface = null;
                    _SQLite = null;
                }
            }
        }
    }
}
