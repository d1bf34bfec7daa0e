namespace Dbs.History.Sms
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Result of Get.Start: exactly one of the two is called, with the handle Start returned and
    /// the caller's clientReference.
    /// </summary>
    public interface IGet
    {
        void Failed(object systemReference, object clientReference, string error);
        void Success(object systemReference, object clientReference, List<Record> historyRecords);
    }

    /// <summary>
    /// Result of Insert.Start; on success smsId is the key SQLite gave the new row.
    /// </summary>
    public interface IInsert
    {
        void Failed(object systemReference, object clientReference, string error);
        void Success(object systemReference, object clientReference, int smsId);
    }

    /// <summary>
    /// Result of Update.Start.
    /// </summary>
    public interface IUpdate
    {
        void Failed(object systemReference, object clientReference, string error);
        void Success(object systemReference, object clientReference);
    }

    /// <summary>
    /// Result of Delete.Start.
    /// </summary>
    public interface IDelete
    {
        void Failed(string error);
        void Success();
    }
}
