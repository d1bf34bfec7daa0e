/*
 * Writes one SMS record asynchronously to the same per-user SQLite database that the history
 * reader uses, and reports the outcome through a callback interface. The static Start copies the
 * message fields into a Record owned by a new Insert instance, returns that instance as the handle
 * and launches the async instance Start. The instance opens the database, makes sure the table
 * exists and inserts the record. It then calls Success with the record's SmsId or Failed with a
 * message. Cancel clears the callback and client reference under the shared lock so no callback
 * fires.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using System.IO;

using SQLite;

namespace Dbs.History.Sms
{
    class Insert
    {
        /// <summary>
        /// Filled by the static Start and written by InsertAsync; its SmsId is read after the
        /// insert and passed to Success.
        /// </summary>
        Record _SmsRecord = new Record();
        private object _ClientReference = null;
        private IInsert _Interface = null;
        private SQLiteAsyncConnection _SQLite = null;

        /// <summary>
        /// Unlike the reader, the callback interface comes before the client reference here. The
        /// fields are copied into _SmsRecord before the async work begins, so the insert uses the
        /// values as they were at the time of the call.
        /// </summary>
        public static void Start(IInsert interFace, object clientReference, out object systemReference, DateTime sent, string otherParty, string otherPartyId, short otherPartyType, int callType, int status, string text)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Insert iInsert = new Insert();

                iInsert._ClientReference = clientReference;
                iInsert._Interface = interFace;

                iInsert._SmsRecord.Sent = sent;
                iInsert._SmsRecord.OtherParty = otherParty;
                iInsert._SmsRecord.OtherPartyId = otherPartyId;
                iInsert._SmsRecord.OtherPartyType = otherPartyType;

                iInsert._SmsRecord.CallType = callType;
                iInsert._SmsRecord.Status = status;

                iInsert._SmsRecord.Text = text;

                systemReference = iInsert;

                iInsert.Start();
            }
        }

        /// <summary>
        /// Nulls both the callback and the client reference under the shared lock, so a later
        /// completion skips the callback. The insert itself still runs.
        /// </summary>
        public static void Cancel(object systemReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Insert iInsert = systemReference as Insert;
                lock (cynotor.ng.synchronization)
                {
                    iInsert._Interface = null;
                    iInsert._ClientReference = null;
                }
            }
        }

        /// <summary>
        /// Async void, so outcomes reach the caller only through the callbacks. Open and insert
        /// failures are reported with different messages so the caller can tell them apart.
        /// </summary>
        private async void Start()
        {
            if (await Open())
            {
                if (await InsertSms())
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                        {
                            cynotor.ng.logtrace.Trace("Insert Sms Success");

                            if (_Interface != null)
                            {
                                _Interface.Success(this, _ClientReference, _SmsRecord.SmsId);
                            }
                        }
                    }
                }
                else
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                        {
                            if (_Interface != null)
                            {
                                _Interface.Failed(this, _ClientReference, "Insert Sms Failed");
                            }
                        }
                    }
                }

                // Reached only after a successful open, whichever way the insert went.
                Close();
            }
            else
            {
                lock (cynotor.ng.synchronization)
                {
                    using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                    {
                        if (_Interface != null)
                        {
                            _Interface.Failed(this, _ClientReference, "Unable to open database");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same path rule as the reader: each '*' in the username becomes '~' and
        /// ".sqlite" is appended in the app's local folder, so both classes open the same file for
        /// a given user. CreateTableAsync creates the Record table when it is absent.
        /// </summary>
        private async Task<bool> Open()
        {
            string username = WinRTBase.Code.Settings.Username;
            username = username.Replace('*', '~');

            try
            {
                string[] paths = { Windows.Storage.ApplicationData.Current.LocalFolder.Path, username+".sqlite" };
                string databasePath = System.IO.Path.Combine(paths);

                _SQLite = new SQLiteAsyncConnection(databasePath, false);

                if (_SQLite != null)
                {
                    await _SQLite.CreateTableAsync<Record>();

                    return true;
                }
            }
            catch (Exception e)
            {
                cynotor.ng.logtrace.Trace(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Any exception from InsertAsync is caught and turned into false, which Start reports as
        /// "Insert Sms Failed".
        /// </summary>
        private async Task<bool> InsertSms()
        {
            if (_SQLite != null)
            {
                try
                {
                    await _SQLite.InsertAsync(_SmsRecord);

                    return true;
                }
                catch (Exception)
                {
                }

            }

            return false;
        }

        /// <summary>
        /// Drops the connection reference under the shared lock. The callback and client reference
        /// are left as they are.
        /// </summary>
        private void Close()
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (_SQLite != null)
                    {
                        _SQLite = null;
                    }
                }
            }
        }
    }
}
