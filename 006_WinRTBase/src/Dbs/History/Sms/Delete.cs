/*
 * Deletes SMS history rows from a per-user SQLite database asynchronously and reports the outcome
 * through a callback interface. Each public Start overload chooses a DELETE statement (every row,
 * the rows for one other party, or one sms id) and passes it to _Start. _Start builds a Delete
 * instance, hands it back as systemReference and launches the async run. The run opens the
 * database, ensures the Record table exists, executes the statement, then calls Success or Failed
 * under the shared lock and clears its fields. Cancel nulls the interface under the same lock, so
 * no callback fires after it returns.
 */
using SQLite;
using System;
using System.Threading.Tasks;

namespace Dbs.History.Sms
{
    class Delete
    {

        private object _ClientReference = null;
        /// <summary>
        /// Callback target; every use checks it for null under the shared lock, so once Cancel or
        /// Clear sets it to null the outcome is silently dropped.
        /// </summary>
        private IDelete _Interface = null;

        /// <summary>
        /// Created in Open and dropped in Clear; RunQuery relies on Open having succeeded first.
        /// </summary>
        private SQLiteAsyncConnection _SQLite = null;


        // PUBLIC FOR INTERFACES

        static public void Start(object clientReference, IDelete interFace, out object systemReference)
        {
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                // No arguments are bound, so every row of History_Messages is removed.
                _Start(clientReference, interFace, out systemReference, "DELETE FROM History_Messages");
            }
        }

        static public void Start(object clientReference, IDelete interFace, out object systemReference, string otherPartyId, Int16 otherPartyType)
        {
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("otherPartyId", otherPartyId);
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("otherPartyType", otherPartyType);

                // The two values bind to the ? placeholders in order: otherPartyId first, then
                // otherPartyType.
                _Start(clientReference, interFace, out systemReference, "DELETE FROM History_Messages WHERE OtherPartyId = ? AND OtherPartyType = ?", otherPartyId, otherPartyType);
            }
        }

        static public void Start(object clientReference, IDelete interFace, out object systemReference, int smsId)
        {
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("smsId", smsId);

                _Start(clientReference, interFace, out systemReference, "Delete FROM History_Messages WHERE smsId = ?", smsId);
            }
        }

        static public void Cancel(object systemReference)
        {
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                // systemReference must be the object that a Start overload returned.
                var _this = systemReference as Delete;

                lock (cynotor.ng.synchronization)
                {
                    // The running delete is not stopped; it still completes, but the null check in
                    // Start skips the callback.
                    _this._Interface = null;
                }
            }
        }


        // PRIVATE STATIC

        static private void _Start(object clientReference, IDelete interFace, out object systemReference, string query, params object[] args)
        {
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("query", query);

                var _this = new Delete();

                _this._ClientReference = clientReference;
                _this._Interface = interFace;

                // Assigned before the run starts, so the caller holds the handle needed for Cancel
                // even while the work is still pending.
                systemReference = _this;

                // Not awaited: the async void method runs until its first await, then _Start
                // returns while the delete continues in the background.
                _this.Start(query, args);
            }
        }


        // PRIVATE METHODS
        
        async private void Start(string query, params object[] args)
        {
            var open = await Open();

            // If the database cannot be opened, the query is never attempted and Failed reports
            // the open error instead.
            if (open == true)
            {
                var run = await RunQuery(query, args);

                if (run == true)
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (cynotor.ng.logtrace.FunctionEntry())
                        {
                            cynotor.ng.logtrace.Trace("Delete Succes");

                            if (this._Interface != null) this._Interface.Success();
                        }
                    }
                }
                else
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (cynotor.ng.logtrace.FunctionEntry())
                        {
                            if (this._Interface != null) this._Interface.Failed("Unable to delete");
                        }
                    }
                }
            }
            else
            {
                lock (cynotor.ng.synchronization)
                {
                    using (cynotor.ng.logtrace.FunctionEntry())
                    {
                        if (this._Interface != null) this._Interface.Failed("Unable to open database");
                    }
                }
            }

            // Reached on every path, so the instance drops its client, callback and connection
            // after reporting once.
            Clear();
        }

        async private Task<bool> Open()
        {
            lock (cynotor.ng.synchronization)
            {
                using (cynotor.ng.logtrace.FunctionEntry())
                {
                    var username = WinRTBase.Code.Settings.Username;

                    // For example, a username of "a*b" gives the file "a~b.sqlite" in the app's
                    // local folder.
                    username = username.Replace('*', '~');

                    var filename = System.IO.Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, username + ".sqlite");

                    this._SQLite = new SQLiteAsyncConnection(filename, false);
                }
            }

            try
            {
                if (this._SQLite != null)
                {
                    // CreateTableAsync creates the table only when it is missing, so a delete
                    // against a fresh file still succeeds instead of failing on an unknown table.
                    await _SQLite.CreateTableAsync<Dbs.History.Sms.Record>();

                    return true;

                }
            }
            catch(Exception ex)
            {
                cynotor.ng.logtrace.Trace(ex.Message);
            }

            return false;
        }

        async private Task<bool> RunQuery(string query, params object[] args)
        {
            lock (cynotor.ng.synchronization)
            {
                using (cynotor.ng.logtrace.FunctionEntry())
                {
                    Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("query", query);
                }
            }

            try
            {
                var records = await this._SQLite.QueryAsync<Dbs.History.Sms.Record>(query, args);

                if (records != null)
                {
                    // A DELETE returns no rows, so an empty list means success; any returned row
                    // is treated as failure.
                    if (records.Count == 0) return true;
                    else return false;
                }
            }
            catch(Exception ex)
            {
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("Exception", ex);
            }

            // Reached when the query throws or returns null, which the caller reports as "Unable
            // to delete".
            return false;
        }

        private void Clear()
        {
            // Taken under the same lock as the callbacks, so clearing cannot interleave with a
            // Cancel or a notification.
            lock (cynotor.ng.synchronization)
            {
                using (cynotor.ng.logtrace.FunctionEntry())
                {
                    this._ClientReference = null;
                    this._Interface = null;

                    this._SQLite = null;
                }
            }
        }
    }
}
