/*
 * Runs an asynchronous SQLite update of a stored message's status in the per-user history database
 * and reports the outcome through an IUpdate callback. The static Start builds the query and hands
 * the caller a systemReference before any work begins. That object opens the database, makes sure
 * the History_Messages table exists, runs the statement, calls Success or Failed and drops the
 * connection. Callbacks and Cancel take the same cynotor.ng.synchronization lock, so once Cancel
 * has cleared the interface no callback follows. Record maps one row of History_Messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Cynotor.Ng.LogTrace;
using WinRTBase.Code;
using Windows.Storage;
using SQLite;


namespace Dbs.History.Sms
{
    #region Update
    class Update
    {
        static public void Start(IUpdate interFace, object clientReference, out object systemReference, int smsId, int status)
        {
            using (CLogTrace.FunctionEntry(0, null, "Start"))
            {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "status", status);
                // Arguments follow the placeholder order: status fills Status and smsId fills the
                // WHERE clause.
                _Start(clientReference, interFace, out systemReference, "UPDATE History_Messages SET Status = ? WHERE smsId = ?", status, smsId);
            }
        }

        /// <summary>
        /// Clears the stored client reference and the interface. The query keeps running, but no
        /// callback follows.
        /// </summary>
        static public void Cancel(object systemReference)
        {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry(0, null, "Cancel"))
            {
                // systemReference must be the object that Start handed out.
                Update upd = systemReference as Update;
                upd._ClientReference = null;
                upd._Interface = null;
            }
        }

        static private void _Start(object clientReference, IUpdate interFace, out object systemReference, string query, params object[] args)
        {
            using (CLogTrace.FunctionEntry(0, null, "_Start"))
            {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "query", query);

                Update upd = new Update();
                upd._Interface = interFace;
                upd._ClientReference = clientReference;
                // Set before the asynchronous work starts, so the caller can pass it to Cancel
                // while the update is still running.
                systemReference = upd;

                // The instance Start is async void and returns at its first await, so both static
                // methods come back before the update finishes.
                upd.Start(clientReference, query, args);
            }
        }

        private async void Start(object clientReference, string query, params object[] args)
        {
            // If Open fails, the query and Close are skipped and Failed is reported directly.
            if (await Open())
            {
                if (await RunQuery(query, args))
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (CLogTrace.FunctionEntry(0, null, "Start"))
                        {
                            cynotor.ng.logtrace.Trace("Updating Sms Success");
                            // Checked under the lock that Cancel also takes, so a cancelled update
                            // skips the callback.
                            if (_Interface != null)
                            {
                                // Passes the clientReference given at start rather than the field,
                                // which Cancel may have cleared.
                                _Interface.Success(this, clientReference);
                            }
                        }
                    }
                }
                else
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (CLogTrace.FunctionEntry(0, null, "Start"))
                        {
                            if (_Interface != null)
                            {
                                _Interface.Failed(this, clientReference, "Updating Sms Failed");
                            }
                        }
                    }
                }
                Close();
            }
            else
            {
                lock (cynotor.ng.synchronization)
                {
                    using (CLogTrace.FunctionEntry(0, null, "Start"))
                    {
                        if (_Interface != null)
                        {
                            _Interface.Failed(this, clientReference, "Updating Sms Failed");
                        }
                    }
                }
            }
        }

        private async Task<bool> Open()
        {
            string user = WinRTBase.Code.Settings.Username;
            // Each user gets their own file in the app's local folder, with '*' replaced by '~';
            // for example, user a*b uses a~b.sqlite.
            user = user.Replace('*', '~');
            try
            {
                string databasefile = Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, user + ".sqlite");
                _SQLite = new SQLiteAsyncConnection(databasefile, false);
                if (_SQLite != null)
                {
                    // Creates the History_Messages table from Record if it does not exist yet, so
                    // the update has a table to run against.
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

        private async Task<bool> RunQuery(string query, params object[] args)
        {
            try
            {
                lock (cynotor.ng.synchronization)
                {
                    using (CLogTrace.FunctionEntry(0, null, "RunQuery"))
                    {
                        cynotor.ng.logtrace.TraceFunctionParameter(0, "query", query);
                    }
                }
                // An UPDATE returns no rows, so an empty result counts as success. A non-empty
                // result or any exception counts as failure.
                List<Record> res = await _SQLite.QueryAsync<Record>(query, args);
                if (res.Count == 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "Exception", e);
            }
            return false;
        }

        private void Close()
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0, null, "Close"))
                {
                    if (_SQLite != null)
                    {
                        // Only drops the reference; no other call is made on the connection here.
                        _SQLite = null;
                    }
                }
            }
        }

        private object _ClientReference;
        private IUpdate _Interface;
        private SQLiteAsyncConnection _SQLite;
    }
    #endregion

    #region Record
    /// <summary>
    /// SQLite column names are case-insensitive, so the update query's smsId matches SmsId.
    /// </summary>
    [Table("History_Messages")]
    public class Record
    {
        /// <summary>
        /// SQLite assigns this value on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int SmsId { get; set; }

        public DateTime Sent { get; set; }

        public string OtherParty { get; set; }

        public string OtherPartyId { get; set; }

        public short OtherPartyType { get; set; }

        public int CallType { get; set; }

        public int Status { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            // Writes one labelled line per field, leaving out SmsId.
            string str = String.Format("Sent           : {0}\r\nOtherParty     : {1}\r\nOtherPartyId   : {2}\r\nOtherPartyType : {3}\r\n" +
                "CallType       : {4}\r\nStatus         : {5}\r\nText           : {6}", Sent, OtherParty, OtherPartyId, OtherPartyType, CallType, Status, Text);
            return str;
        }
    }
    #endregion
}
