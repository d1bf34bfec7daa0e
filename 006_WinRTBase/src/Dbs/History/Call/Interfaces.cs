namespace Dbs.History.Call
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
    /// Result of Delete.Start.
    /// </summary>
    public interface IDelete
    {
        void Failed(string error);
        void Success();
    }
}
