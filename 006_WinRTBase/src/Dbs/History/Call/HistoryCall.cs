/*
 * Reads and writes a per-user call history table kept in a SQLite file in the app's local folder.
 * Get runs one of three fixed queries and reports the rows back through an IGet callback. Insert
 * adds one call record and only traces the outcome. Both follow the same pattern: a static Start
 * builds an instance, hands it back as an opaque systemReference, then starts an async void chain.
 * That chain opens the database, ensures the table exists, runs the statement and drops its
 * connection reference. Shared fields are read and written under the CSynchronization.Instance
 * lock, which is also how Cancel stops a pending Get from calling back.
 */
namespace Dbs.History.Call
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;

    using SQLite;

    using Cynotor.Ng.LogTrace;
    using Cynotor.Ng.Synchronization1;

    /// <summary>
    /// Maps to the History_Calls table; CreateTableAsync&lt;Record&gt; in both Open methods creates
    /// it from these properties when absent.
    /// </summary>
    [Table("History_Calls")]
    public class Record
    {
        /// <summary>
        /// Insert leaves CallId at its default, so SQLite assigns the next id on insert.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int CallId { get; set; }
        public DateTime CallStart { get; set; }
        public string OtherParty { get; set; }
        public string OtherPartyId { get; set; }
        public short OtherPartyType { get; set; }
        public int CallType { get; set; }
        public int EndCause { get; set; }
        public uint Duration { get; set; }
        public long Charge { get; set; }
        public string ANumber { get; set; }

        /// <summary>
        /// Label and value dump used for tracing; CallId is not part of it.
        /// </summary>
        public override string ToString()
        {
            string text = string.Format(
                "CallStart        : {0}\r\n" +
                "OtherParty     : {1}\r\n" +
                "OtherPartyId   : {2}\r\n" +
                "OtherPartyType : {3}\r\n" +
                "CallType       : {4}\r\n" +
                "EndCause       : {5}\r\n" +
                "Duration       : {6}\r\n" +
                "Charge\t\t\t: {7}\r\n" +
                "ANumber\t\t: {8}\r\n",
                this.CallStart,
                this.OtherParty,
                this.OtherPartyId,
                this.OtherPartyType,
                this.CallType,
                this.EndCause,
                this.Duration,
                this.Charge,
                this.ANumber);

            return (text);
        }
    }

    /// <summary>
    /// One instance per query: it holds the caller's callback and context until the query ends, and
    /// the instance itself is the handle given back as systemReference.
    /// </summary>
    class Get
    {
        private object _ClientReference = null;
        /// <summary>
        /// Null here means cancelled or finished; every result path checks it under the lock before
        /// calling back.
        /// </summary>
        private IGet _Interface = null;
        private SQLiteAsyncConnection _SQLite = null;

        /// <summary>
        /// Returns at most the 100 most recent calls, newest first.
        /// </summary>
        public static void Start(IGet interFace, object clientReference, out object systemReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                string query;
                query = "SELECT otherParty, otherPartyId, otherPartyType, callstart, callid, calltype, endcause, duration, charge, aNumber " +
                        "FROM History_Calls " +
                        "ORDER BY callstart DESC " +
                        "LIMIT 100";

                _Start(interFace, clientReference, out systemReference, query);
            }
        }

        /// <summary>
        /// All calls with one party, matched on both id and type, newest first and without a limit;
        /// the two arguments bind in order to the two ? placeholders.
        /// </summary>
        public static void Start(IGet interFace, object clientReference, out object systemReference, string otherPartyId, short otherPartyType)
        {
            using (CLogTrace.FunctionEntry())
            {
                CLogTrace.Instance.TraceFunctionParameter(0, "otherPartyId", otherPartyId);

                string query;
                query = "SELECT CallId, CallStart, OtherParty, OtherPartyId, OtherPartyType, CallType, EndCause, Duration, Charge, aNumber " +
                        "FROM History_Calls " +
                        "WHERE OtherPartyId = ? AND OtherPartyType = ? " +
                        "ORDER BY callstart DESC";

                _Start(interFace, clientReference, out systemReference, query, otherPartyId, otherPartyType);
            }
        }

        /// <summary>
        /// One row per OtherPartyId for at most maxCount parties. In SQLite, a bare max() in a
        /// GROUP BY makes the other plain columns come from the row holding that maximum, so each
        /// party's latest call is returned.
        /// </summary>
        public static void Start(IGet interFace, object clientReference, out object systemReference, int maxCount)
        {
            using (CLogTrace.FunctionEntry())
            {
                CLogTrace.Instance.TraceFunctionParameter(0, "maxCount", maxCount);

                string query;
                query = "SELECT otherParty, otherPartyId, otherPartyType, max(callstart) AS maxCall, callstart, callid, calltype, endcause, duration, charge, aNumber " +
                        "FROM History_Calls " +
                        "GROUP BY otherPartyId " +
                        "ORDER BY callstart DESC " +
                        "LIMIT ?";

                _Start(interFace, clientReference, out systemReference, query, maxCount);
            }
        }

        /// <summary>
        /// Clears the callback under the same lock the result paths take, so once this returns no
        /// Success or Failed is delivered; the query itself still runs to completion.
        /// </summary>
        public static void Cancel(object systemReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                Get owner = systemReference as Get;
                lock (CSynchronization.Instance)
                {
                    owner._Interface = null;
                }
            }
        }

        private static void _Start(IGet interFace, object clientReference, out object systemReference, string query, params object[] args)
        {
            using (CLogTrace.FunctionEntry())
            {
                CLogTrace.Instance.TraceFunctionParameter(0, "query", query);

                Get owner = new Get();

                owner._ClientReference = clientReference;
                owner._Interface = interFace;

                // Set before the async chain starts, so the caller already holds the handle it
                // needs for Cancel.
                systemReference = owner;
                // Start is async void, so this returns once the first await yields; results arrive
                // later through the callbacks.
                owner.Start(query, args);
            }
        }

        /// <summary>
        /// Three outcomes: Success with the rows (possibly an empty list), Failed when the query
        /// threw, and Failed when opening threw. Clear runs after each of them.
        /// </summary>
        async private void Start(string query, params object[] args)
        {
            if (await Open() == true)
            {
                // Null from RunQuery marks a failed query, which is distinct from an empty list of
                // matches.
                List<Record> rowList = await RunQuery(query, args);
                if (rowList != null)
                {
                    lock (CSynchronization.Instance)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            CLogTrace.Instance.TraceFunctionParameter(0,
                                "recordcount", rowList.Count);

                            if (this._Interface != null)
                            {
                                this._Interface.Success(this, this._ClientReference, rowList);
                            }
                        }
                    }
                }
                else
                {
                    lock (CSynchronization.Instance)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            if (this._Interface != null)
                            {
                                this._Interface.Failed(this, this._ClientReference, "Unable to retrieve call history");
                            }
                        }
                    }
                }
            }
            else
            {
                lock (CSynchronization.Instance)
                {
                    using (CLogTrace.FunctionEntry())
                    {
                        if (this._Interface != null)
                        {
                            this._Interface.Failed(this, this._ClientReference, "Unable to open database");
                        }
                    }
                }
            }

            // Drops the callback, context and connection so this instance no longer refers to the
            // caller's objects.
            this.Clear();
        }

        async private Task<bool> Open()
        {
            lock (CSynchronization.Instance)
            {
                using (CLogTrace.FunctionEntry())
                {
                    string userName = WinRTBase.Code.Settings.Username;
                    // The user name becomes the file name with '*' swapped for '~'; for example,
                    // user "a*b" uses "a~b.sqlite" in the local folder.
                    userName = userName.Replace('*', '~');

                    string path = System.IO.Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, userName + ".sqlite");
                    // Get and Insert both pass false as the second argument, so CallStart is
                    // stored and read the same way by each.
                    this._SQLite = new SQLiteAsyncConnection(path, false);
                }
            }
            try
            {
                if (this._SQLite != null)
                {
                    // Ensures the table exists first, so a new user's file yields an empty result
                    // instead of a missing-table error.
                    await this._SQLite.CreateTableAsync<Dbs.History.Call.Record>();

                    return (true);
                }
            }
            catch (Exception exception)
            {
                // Only traced; Start then sees false and reports "Unable to open database".
                CLogTrace.Instance.Trace(exception.Message);
            }

            return (false);
        }

        /// <summary>
        /// Converts any query exception into a null result after tracing it.
        /// </summary>
        async private Task<List<Record>> RunQuery(string query, params object[] args)
        {
            lock (CSynchronization.Instance)
            {
                using (CLogTrace.FunctionEntry())
                {
                    CLogTrace.Instance.TraceFunctionParameter(0, "query", query);
                }
            }

            try
            {
                List<Record> result = await this._SQLite.QueryAsync<Record>(query, args);

                return result;
            }
            catch (Exception exception)
            {
                CLogTrace.Instance.TraceFunctionParameter(0, "Exception", exception);
            }

            return (null);
        }

        private void Clear()
        {
            lock (CSynchronization.Instance)
            {
                using (CLogTrace.FunctionEntry())
                {
                    this._ClientReference = null;
                    this._Interface = null;
                    this._SQLite = null;
                }
            }
        }
    }

    /// <summary>
    /// Adds one call record without a callback: the client reference is stored, but the outcome
    /// only goes to the trace log.
    /// </summary>
    class Insert
    {
        Record _CallRecord = new Record();
        object _ClientReference = null;
        SQLiteAsyncConnection _SQLite = null;

        public static void Start(object clientReference, out object systemReference,
            DateTime callStart, string otherParty, string otherPartyId, short otherPartyType, int callType, int endCause, uint duration, long charge, string aNumber)
        {
            using (CLogTrace.FunctionEntry())
            {
                Insert me = new Insert();

                me._ClientReference = clientReference;

                me._CallRecord.CallStart = callStart;
                me._CallRecord.OtherParty = otherParty;
                me._CallRecord.OtherPartyId = otherPartyId;
                me._CallRecord.OtherPartyType = otherPartyType;
                me._CallRecord.CallType = callType;
                me._CallRecord.EndCause = endCause;
                me._CallRecord.Duration = duration;
                me._CallRecord.Charge = charge;
                me._CallRecord.ANumber = aNumber;

                systemReference = me;
                me.Start();
            }
        }

        public static void Cancel(object systemReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                Insert me = systemReference as Insert;
                me._ClientReference = null;     // don't want to send result back
                                                // can't cancel
            }
        }

        /// <summary>
        /// Success and failure are only traced.
        /// </summary>
        async private void Start()
        {
            if (await Open() == true)
            {
                if (await InsertCall() == true)
                {
                    lock (CSynchronization.Instance)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            CLogTrace.Instance.Trace("Insert Call Success");
                        }
                    }
                }
                else
                {
                    lock (CSynchronization.Instance)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            CLogTrace.Instance.Trace("Insert Call Failed");
                        }
                    }
                }

                // Runs whenever opening succeeded, whatever the insert result.
                Close();
            }
            else
            {
                lock (CSynchronization.Instance)
                {
                    using (CLogTrace.FunctionEntry())
                    {
                        CLogTrace.Instance.Trace("Unable to open database");
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same per-user path as Get.Open, but without taking the lock.
        /// </summary>
        async private Task<bool> Open()
        {
            string userName = WinRTBase.Code.Settings.Username;
            userName = userName.Replace('*', '~');

            try
            {
                string path = System.IO.Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, userName + ".sqlite");
                this._SQLite = new SQLiteAsyncConnection(path, false);

                if (this._SQLite != null)
                {
                    await this._SQLite.CreateTableAsync<Dbs.History.Call.Record>();

                    return (true);
                }
            }
            catch (Exception exception)
            {
                CLogTrace.Instance.Trace(exception.Message);
            }

            return (false);
        }

        /// <summary>
        /// Counts as success whenever InsertAsync completes without throwing; the returned count in
        /// rows is not examined.
        /// </summary>
        async private Task<bool> InsertCall()
        {
            if (this._SQLite != null)
            {
                try
                {
                    int rows = await this._SQLite.InsertAsync(this._CallRecord);

                    return (true);
                }
                catch (Exception)
                {
                }
            }

            return (false);
        }

        private void Close()
        {
            lock (CSynchronization.Instance)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (this._SQLite != null)
                    {
                        this._SQLite = null;
                    }
                }
            }
        }
    }
}
