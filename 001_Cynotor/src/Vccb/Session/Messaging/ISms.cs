/*
 * SMS send outcome callback; failure and success both carry the client reference and an
 * SmsResultEnum.
 */
namespace Cynotor.Vccb.Session.Messaging
{
    public interface ISms
    {
        void Failed(object clientReference, string description, Cynotor.Vccb.Session.Messaging.Sms.SmsResultEnum smsResult);
        void Success(object clientReference, Cynotor.Vccb.Session.Messaging.Sms.SmsResultEnum smsResult);
    }
}
