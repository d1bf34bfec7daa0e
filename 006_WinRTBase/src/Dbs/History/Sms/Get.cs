/*
 * Reads SMS history rows from a per-user SQLite database asynchronously and reports them through a
 * callback interface. Each public Start overload picks a SQL query and passes it to _Start, which
 * creates a Get instance, hands it back as the systemReference handle and launches the async
 * instance Start. That instance opens the database file, makes sure the Record table exists and
 * runs the query. It then calls Success with the list or Failed with a message while holding the
 * shared synchronization lock. Cancel nulls the callback through the handle so nothing is
 * reported, and Clear drops all references after any outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using System.IO;

using SQLite;

namespace Dbs.History.Sms
{
    class Get
    {
        /// <summary>
        /// Opaque caller value, passed back unchanged in every Success or Failed callback.
        /// </summary>
        private object _ClientReference = null;
        /// <summary>
        /// Callback target, checked for null under the shared lock before each callback, so once
        /// Cancel or Clear has nulled it no result is delivered.
        /// </summary>
        private IGet _Interface = null;
        private SQLiteAsyncConnection _SQLite = null;

        //recent
        public static void Start(object clientReference, IGet interFace, out object systemReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Recent conversations: GROUP BY otherpartyId gives one row per other party,
                // ordered by sent newest first and capped at 100 rows.
                _Start(clientReference, interFace, out systemReference, "SELECT otherParty, otherPartyId, otherPartyType, sent, smsid, calltype, status, text FROM History_Messages GROUP BY otherpartyId ORDER BY sent DESC LIMIT 100");
            }
        }

        //by id
        public static void Start(object clientReference, IGet interFace, out object systemReference, string otherPartyId, short otherPartyType)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("otherPartyId", otherPartyId);
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("otherPartyType", otherPartyType);

                // Every message with one party, newest first; the two ? placeholders bind in order
                // to otherPartyId and otherPartyType, which reach the query through the params
                // args array.
                _Start(clientReference, interFace, out systemReference, "SELECT otherParty, otherPartyId, otherPartyType, sent, smsid, calltype, status, text FROM History_Messages WHERE OtherPartyId = ? AND OtherPartyType = ? ORDER BY sent DESC", 
                                                                                                                        
                                                                                                                        otherPartyId, otherPartyType);
            }
        }

        public static void Start(object clientReference, IGet interFace, out object systemReference, int maxCount)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("maxCount", maxCount);

                // Same grouping as the recent overload, but the LIMIT is bound from maxCount, so
                // maxCount 20 yields at most 20 parties.
                _Start(clientReference, interFace, out systemReference, "SELECT otherParty, otherPartyId, otherPartyType, sent, smsid, calltype, status, text FROM History_Messages GROUP BY otherPartyId ORDER BY sent DESC LIMIT ?", 
                                                                                                                        
                                                                                                                        maxCount);
            }
        }


        /// <summary>
        /// Takes the handle returned by Start. It nulls _Interface under the same lock that the
        /// completion path holds, so a result that arrives later finds null and skips the callback.
        /// The query itself keeps running to completion.
        /// </summary>
        public static void Cancel(object systemReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Get iGet = systemReference as Get;
                lock (cynotor.ng.synchronization)
                {
                    iGet._Interface = null;
                }
            }
        }

        /// <summary>
        /// systemReference is assigned before the instance Start is launched, so the handle already
        /// refers to the same object that later passes itself as the first callback argument.
        /// </summary>
        private static void _Start(object clientReference, IGet interFace, out object systemReference, string query, params object[] args)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("query", query);

                Get iGet = new Get();

                iGet._ClientReference = clientReference;
                iGet._Interface = interFace;

                systemReference = iGet;

                iGet.Start(query, args);
            }
        }

        /// <summary>
        /// Async void, so the caller cannot await it and learns the outcome only through the
        /// callbacks. A null list from RunQuery means the query threw and is reported as Failed,
        /// while an empty list still goes to Success with zero records.
        /// </summary>
        private async void Start(string query, params object[] args)
        {
            if (await Open())
            {
                List<Record> list = await RunQuery(query, args);

                if (list != null)
                {
                    lock (cynotor.ng.synchronization)
                    {
                        using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                        {
                            Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("recordcount", list.Count);

                            if (_Interface != null)
                            {
                                _Interface.Success(this, _ClientReference, list);
                            }
                        };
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
                                _Interface.Failed(this, _ClientReference, "Unable to retrieve sms history");
                            }
                        };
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
                            _Interface.Failed(this, _ClientReference, "Unable to open database");
                        }
                    };
                }
            }
            // Runs after every branch, releasing the connection and callback so the finished
            // instance holds no references.
            Clear();
        }

        /// <summary>
        /// The database path is the app's local folder plus the username with each '*' replaced by
        /// '~' and ".sqlite" appended, so user a*b maps to a~b.sqlite. CreateTableAsync creates the
        /// Record table when it is absent, so a new database yields an empty result rather than a
        /// query error. Any exception is traced and returns false.
        /// </summary>
        private async Task<bool> Open()
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    string username = WinRTBase.Code.Settings.Username; 

                    username = username.Replace('*', '~');

                    string databasePath = Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, username + ".sqlite");

                    _SQLite = new SQLiteAsyncConnection(databasePath, false);
                }
            }

            try
            {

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
        /// Rows are mapped onto Record by column name. Any exception is traced and turned into
        /// null, which Start treats as a failure.
        /// </summary>
        private async Task<List<Record>> RunQuery(string query, params object[] args)
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("query", query);
                }
            }

            try
            {
                return await _SQLite.QueryAsync<Record>(query, args);
            }
            catch (Exception e)
            {
                Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("Exception", e);
            }

            return null;
        }

        private void Clear()
        {
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    _ClientReference = null;
                    _Interface = null;
                    _SQLite = null;
                }
            }
        }
    }
}
