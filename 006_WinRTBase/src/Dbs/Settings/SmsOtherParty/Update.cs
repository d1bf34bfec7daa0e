/*
 * Renames one stored other party in a per-user SQLite database and reports the result through an
 * IUpdate callback. The static Start creates an Update instance, records the callback and the
 * client reference, hands the instance back as systemReference, and begins the async work. That
 * work opens the database file, makes sure the Record table exists, runs the UPDATE, and then
 * calls Success or Failed. Cancel can be called with the returned reference at any point; it
 * clears the callback so the outcome is dropped. The callbacks and tracing run under the shared
 * cynotor.ng.synchronization lock.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Threading.Tasks;
using Cynotor.Ng.LogTrace;
using System.IO;
using Windows.Storage;

namespace Dbs.Settings.SmsOtherParty
{
   internal class Update
   {
      object _ClientReference = null;
      IUpdate _Interface = null;
      SQLiteAsyncConnection _SQLite = null;
      /// <summary>
      /// Expects the object Start returned as systemReference. Each callback checks _Interface for
      /// null, so once it is cleared the pending work still runs but reports to nobody.
      /// </summary>
      public static void Cancel(
         object systemReference)
      {
         lock (cynotor.ng.synchronization)
         using (CLogTrace.FunctionEntry())
         {
            Update i_instance = systemReference as Update;
            i_instance._ClientReference = null;
            i_instance._Interface = null;
         }
      }
      /// <summary>
      /// Only drops this instance's reference to the connection.
      /// </summary>
      private void Close()
      {
         lock (cynotor.ng.synchronization)
         using (CLogTrace.FunctionEntry())
         {
            if (_SQLite != null)
            {
               _SQLite = null;
            }
         }
      }
      /// <summary>
      /// The two values fill the query's ? placeholders by position, so otherParty must stay first
      /// and otherPartyId second. The method can return before the database work finishes; the
      /// outcome arrives later through interFace.
      /// </summary>
      public static void Start(
         IUpdate interFace,
         Object clientReference,
         out Object systemReference,
         String otherParty,
         String otherPartyId)
      {
         using (CLogTrace.FunctionEntry())
         {
            cynotor.ng.logtrace.TraceFunctionParameter(0, "otherparty", otherParty);
            _Start(
               clientReference,
               interFace,
               out systemReference,
               "UPDATE Settings_OtherParty SET OtherParty = ? WHERE OtherPartyId = ?",
               new object[] { otherParty, otherPartyId });
         }
      }
      static void _Start(
         Object clientReference,
         IUpdate interFace,
         out Object systemReference,
         String query,
         params Object[] args)
      {
         using (CLogTrace.FunctionEntry())
         {
            cynotor.ng.logtrace.TraceFunctionParameter(0, "query", query);
            Update i_instance = new Update();
            i_instance._Interface = interFace;
            i_instance._ClientReference = clientReference;
            // systemReference is assigned before the async work begins, so the caller already
            // holds it and can pass it to Cancel.
            systemReference = i_instance;
            i_instance.Start(
               clientReference,
               query,
               args);
         }
      }
      private async Task<Boolean> Open()
      {
         String licenceNumber;
         String filePath;
         licenceNumber = WinRTBase.Code.Settings.Username;
         // The database file is named after the username with every '*' changed to '~'. For
         // example, "ab*1" gives "ab~1.sqlite" in the app's local folder.
         licenceNumber = licenceNumber.Replace('*', '~');
         try
         {
            filePath = Path.Combine(ApplicationData.Current.LocalFolder.Path, licenceNumber + ".sqlite");
            _SQLite = new SQLiteAsyncConnection(filePath, false);
            if (_SQLite != null)
            {
               // Creates the Record table if it is missing. Any exception here or in building the
               // path is traced, and Open returns false.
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
      /// An UPDATE returns no rows, so an empty result list counts as success. Any returned rows,
      /// or an exception, count as failure. The lock wraps only the tracing, because C# does not
      /// allow an await inside a lock.
      /// </summary>
      private async Task<Boolean> RunQuery(
         String query,
         params Object[] args)
      {
         lock (cynotor.ng.synchronization)
         using (CLogTrace.FunctionEntry())
         {
            cynotor.ng.logtrace.TraceFunctionParameter(0, "query", query);
         }
         try
         {
            List<Record> records = await _SQLite.QueryAsync<Record>(query, args);
            if (records.Count == 0)
            {
               return true;
            }
            return false;
         }
         catch (Exception e)
         {
            cynotor.ng.logtrace.TraceFunctionParameter(0, "Exception", e);
            return false;
         }
      }
      /// <summary>
      /// Steps run in order: Open, then RunQuery only if Open succeeded, then exactly one Success
      /// or Failed callback.
      /// </summary>
      private async void Start(
         Object clientReference,
         String query,
         params Object[] args)
      {
         if (await Open() == true)
         {
            if (await RunQuery(query, args) == true)
            {
               lock (cynotor.ng.synchronization)
               using (CLogTrace.FunctionEntry())
               {
                  cynotor.ng.logtrace.Trace("Updating OtherParty Success");
                  if (_Interface != null)
                  {
                     _Interface.Success(this, clientReference);
                  }
               }
            }
            else
            {
               lock (cynotor.ng.synchronization)
               using (CLogTrace.FunctionEntry())
               {
                  if (_Interface != null)
                  {
                     _Interface.Failed(this, clientReference, "Updating OtherParty Failed");
                  }
               }
            }
            // Close is reached only on the path where Open succeeded.
            Close();
         }
         else
         {
            lock (cynotor.ng.synchronization)
            using (CLogTrace.FunctionEntry())
            {
               if (_Interface != null)
               {
                  _Interface.Failed(this, clientReference, "Updating OtherParty Failed");
               }
            }
         }
      }
   }
}
