/*
 * Saves one other party and its id as a Record row in the per-user SQLite database and reports the
 * outcome through an IInsert callback. Start fills the record, returns the instance as an opaque
 * systemReference, and launches the async work without waiting for it. That work opens the
 * database, creates the Record table if needed, inserts the row and then calls Success or Failed,
 * each under the lock on cynotor.ng.synchronization and only while _Interface is set. Cancel
 * clears _Interface and _ClientReference under that same lock, so later callbacks are suppressed.
 * Close drops the connection reference only after a successful open.
 */
using System;
using System.Threading.Tasks;
using SQLite;
using WinRTBase.Code;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Synchronization1;

//
// Abstract:
// Insert SMS other party into database
//

namespace Dbs.Settings.SmsOtherParty
{
    /// <summary>
    /// Logic to save SMS other party into database
    /// </summary>
    class Insert
    {
        /// <summary>
        /// Filled by Start before any database work begins, so the row that gets written is fixed
        /// at the time of the call.
        /// </summary>
        private Record _OtherPartyRecord = new Record();
        private object _ClientReference;
        private IInsert _Interface;
        private SQLiteAsyncConnection _SQLite;

        //
        // Public static methods
        //

        /// <summary>
        /// Start other party save
        /// </summary>
        public static void Start(IInsert interFace, object clientReference, out object systemReference, string otherParty, string otherPartyId)
        {
            using (CLogTrace.FunctionEntry())
            {
                Insert insert       = new Insert();

                insert._ClientReference = clientReference;
                insert._Interface   = interFace;
                insert._OtherPartyRecord.OtherParty = otherParty;
                insert._OtherPartyRecord.OtherPartyId = otherPartyId;
                
                // Handed back before the async work starts, so the caller already holds the value
                // Cancel needs when any callback arrives.
                systemReference     = insert;

                // Start is async void, so this call returns at its first await and nothing waits
                // for the insert to finish.
                insert.Start();
            }
        }

        /// <summary>
        /// Cancel insert
        /// </summary>
        public static void Cancel(object systemReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                // systemReference must be the object returned by Start; any other object gives
                // null here, and the assignment below throws.
                Insert insert = systemReference as Insert;

                // Disable interface
                lock (cynotor.ng.synchronization)
                {
                    insert._Interface       = null;
                    // The client reference is cleared too, so a cancelled request does not keep
                    // the caller's object alive.
                    insert._ClientReference = null;
                }
            }
        }
        //
        // Private methods
        //

        /// <summary>
        /// Start save
        /// </summary>
        private async void Start()
        {
            //
            // Open message database
            //
            if (await Open() == true)
            {
                //
                // Insert other party
                //
                if (await InsertOtherParty() == true)
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            cynotor.ng.logtrace.Trace("Insert OtherParty Success");

                            if (_Interface != null)
                            {
                                // The caller's own reference comes back unchanged alongside this
                                // instance, so the caller can match the result to its request.
                                _Interface.Success(this, _ClientReference, 0);
                            }
                        }
                    }
                }
                //
                // Failed
                //
                else
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            if (_Interface != null)
                            {
                                // Reached when InsertOtherParty returns false, either because the
                                // connection was null or because InsertAsync threw.
                                _Interface.Failed(this, _ClientReference, "Insert OtherParty Failed");
                            }
                        }
                    }
                }

                //
                // Close database
                //
                Close();
            }
            //
            // Failed to open
            //
            else
            {
                lock (cynotor.ng.synchronization)
                {
                    using (CLogTrace.FunctionEntry())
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
        /// Open database
        /// </summary>
        private async Task<bool> Open()
        {
            String username = WinRTBase.Code.Settings.Username;

            // Same file naming as the Get lookup, so both classes reach the same per-user
            // database, e.g. "a*b" becomes "a~b.sqlite".
            username = username.Replace('*', '~');

            try
            {
                String filename = System.IO.Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, username + ".sqlite");

                // Path building and connection creation sit inside the try, so an exception here
                // also returns false, just as a failure in table creation does.
                _SQLite = new SQLiteAsyncConnection(filename, false);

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
        /// Insert other party
        /// </summary>
        private async Task<bool> InsertOtherParty()
        {
            try
            {
                if (_SQLite != null)
                {
                    // Writes _OtherPartyRecord as a new row in the Record table that Open ensured
                    // exists.
                    await _SQLite.InsertAsync(_OtherPartyRecord);

                    return true;
                }
            }
            catch (Exception)
            {
                // Here the exception is discarded without tracing, unlike in Open; the caller sees
                // only the generic failure message.
                return false;
            }

            return false;
        }

        /// <summary>
        /// Close database
        /// </summary>
        private void Close()
        {
            // Only the connection reference is dropped; the record and the client reference remain
            // set on the instance.
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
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
