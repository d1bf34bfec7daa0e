/*
 * Deletes call-history rows from a per-user SQLite database in the background and reports the
 * outcome through an IDelete callback. Each public Start overload picks a DELETE statement and its
 * parameters. _Start then builds a Delete object, hands it back as systemReference and launches
 * the async instance Start. That method opens the database, runs the query, calls Success or
 * Failed under the shared cynotor.ng.synchronization lock, and finally clears its fields. Cancel
 * only nulls the callback under the same lock, so a pending run finishes without reporting.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Synchronization1;
using Windows.Storage;
using WinRTBase.Code;

namespace Dbs.History.Call
{
    class Delete
    {
        //Attributes
        private object _ClientReference = null;
        /// <summary>
        /// Callback target; Cancel or Clear sets it to null, and every report checks it under the
        /// lock, so a cancelled request produces no callback.
        /// </summary>
        private IDelete _Interface = null;

        private SQLiteAsyncConnection _SQLite = null;

		//Operations
        public static void Start(object clientReference, IDelete interFace, out object systemReference)
		{
            using (CLogTrace.FunctionEntry()) {
                // No WHERE clause, so every row of History_Calls is removed.
                _Start(clientReference, interFace, out systemReference, "DELETE FROM History_Calls");
            }
		}

		public static void Start(object clientReference, IDelete interFace, out object systemReference, string otherPartyId, short otherPartyType)
		{
            using (CLogTrace.FunctionEntry()) {
                CLogTrace.TraceFunctionParameter("otherPartyId", otherPartyId);
                CLogTrace.TraceFunctionParameter("otherPartyType", otherPartyType);

                // The arguments bind to the two ? placeholders in order: otherPartyId first, then
                // otherPartyType.
                _Start(clientReference, interFace, out systemReference, "DELETE FROM History_Calls WHERE OtherPartyId = ? AND otherPartyType = ?",
                    otherPartyId, otherPartyType);
            }
		}

        public static void Start(object clientReference, IDelete interFace, out object systemReference, int callId)
		{
            using (CLogTrace.FunctionEntry()) {
                CLogTrace.TraceFunctionParameter("callId", callId);
                _Start(clientReference, interFace, out systemReference, "Delete FROM History_Calls WHERE CallId = ?", callId);
            }
		}
		
		/// <summary>
		/// systemReference is expected to be the value handed out by Start; for any other object
		/// the as-cast gives null.
		/// </summary>
		public static void Cancel(object systemReference)
		{
            using (CLogTrace.FunctionEntry()) {
                Delete delete = systemReference as Delete;
                lock (cynotor.ng.synchronization) {
                    delete._Interface = null;
                }
            }
		}
		
		private static void _Start(object clientReference, IDelete interFace, out object systemReference, string query, params object[] args)
		{
            using (CLogTrace.FunctionEntry()) {
                CLogTrace.TraceFunctionParameter("query", query);
                Delete delete = new Delete();
                delete._ClientReference = clientReference;
                delete._Interface = interFace;
                // The handle is assigned before the work starts so the caller already holds it for
                // Cancel while the async run is in flight.
                systemReference = delete;
                delete.Start(query, args);
            }
		}
		
		/// <summary>
		/// Being async void, it returns no task to await; the caller learns the result only through
		/// _Interface.
		/// </summary>
		private async void Start(string query, params object[] args)
		{
            if (await Open()) {
                if (await RunQuery(query, args)) {
                    CSynchronization synchronization;
                    synchronization = cynotor.ng.synchronization;
                    lock (synchronization) {
                        using (CLogTrace.FunctionEntry()) {
                            cynotor.ng.logtrace.Trace("Delete Succes");
                            if (this._Interface != null) {
                                this._Interface.Success();
                            }
                        }
                    }
                }
                else {
                    CSynchronization synchronization;
                    synchronization = cynotor.ng.synchronization;
                    lock (synchronization) {
                        using (CLogTrace.FunctionEntry()) {
                            if (this._Interface != null) {
                                this._Interface.Failed("Unable to delete");
                            }
                        }
                    }
                }
            }
            else {
                CSynchronization synchronization;
                synchronization = cynotor.ng.synchronization;
                lock (synchronization) {
                    using (CLogTrace.FunctionEntry()) {
                        if (this._Interface != null) {
                            this._Interface.Failed("Unable to open database");
                        }
                    }
                }
            }
            // Runs after whichever report was made, dropping the callback and the connection
            // reference.
            this.Clear();
		}

        private async Task<bool> Open()
        {
            CSynchronization synchronization;
            synchronization = cynotor.ng.synchronization;
            lock (synchronization) {
                using (CLogTrace.FunctionEntry()) {
                    // The connection is built under the lock, but the awaits follow outside it,
                    // since C# does not allow await inside a lock block.
                    string username = WinRTBase.Code.Settings.Username;
                    // A '*' in the username becomes '~' before it is used in the file name, so
                    // "a*b" opens "a~b.sqlite" in the app's local folder.
                    username = username.Replace('*', '~');
                    string path = Path.Combine(ApplicationData.Current.LocalFolder.Path, username + ".sqlite");
                    this._SQLite = new SQLiteAsyncConnection(path, false);
                }
            }
            try {
                // Create the tables if they don't exist
                if (this._SQLite != null) {
                    // Makes sure the Record table exists, so a delete against a fresh database
                    // file does not fail on a missing table.
                    await this._SQLite.CreateTableAsync<Dbs.History.Call.Record>();
                    return true;
                }
            }
            catch (Exception exception) {
                cynotor.ng.logtrace.Trace(exception.Message);
            }
            // Any exception while opening or creating the table is traced and reported to the
            // caller as false.
            return false;
        }
		
		private async Task<bool> RunQuery(string query, params object[] args)
		{
            CSynchronization synchronization;
            synchronization = cynotor.ng.synchronization;
            lock (synchronization) {
                using (CLogTrace.FunctionEntry()) {
                    CLogTrace.TraceFunctionParameter("query", query);
                }
            }

            try {
                List<Record> records;
                // The DELETE runs through QueryAsync; a delete returns no rows, so an empty list
                // counts as success.
                records = await _SQLite.QueryAsync<Record>(query, args);
                if (records.Count == 0) {
                    return true;
                }
            }
            catch (Exception exception) {
                CLogTrace.TraceFunctionParameter("Exception", exception);
            }
            // Reached when the query threw or returned rows.
            return false;
        }
		
		private void Clear()
		{
            // Uses the same lock as Cancel and the reports, so the fields are not cleared while
            // another thread reads them.
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    _ClientReference = null;
                    _Interface = null;
                    _SQLite = null;
                }
            }
		}
	}
}
