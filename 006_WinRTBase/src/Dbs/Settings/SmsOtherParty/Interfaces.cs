namespace Dbs.Settings.SmsOtherParty
{
    using System;

    /// <summary>
    /// Result of Get.Start: the number last used to message the contact, or why there is none.
    /// </summary>
    public interface IGet
    {
        void Failed(string error);
        void Success(string otherParty);
    }

    /// <summary>
    /// Result of Insert.Start.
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
}
