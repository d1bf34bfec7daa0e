using System;

namespace WinRTBase.Code.Tasks
{
    /// <summary>
    /// Result of SendSms.Start. Failed hands back the history record of the message that was not
    /// sent.
    /// </summary>
    public interface ISendSms
    {
        void Failed(Object systemReference, Object clientReference, string description, Dbs.History.Sms.Record smsRecord);
        void Success(Object systemReference, Object clientReference);
    }
}
