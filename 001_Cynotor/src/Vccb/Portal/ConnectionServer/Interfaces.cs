
/*
 * Callback sets for the error server and the local access server, which differ only in message
 * type: a failure with a description, a received message, and a stop carrying a final message.
 */
namespace Cynotor.Vccb.Portal.ConnectionServer
{
    internal interface IErrorServer
    {
        void IFailed(object systemReference, object clientReference, string description);
        void IMessage(object systemReference, object clientReference, Messages.ErrorServerMessage message);

        void IStopped(object systemReference, object clientReference, Messages.ErrorServerMessage message);
    }

    internal interface ILocalAccessServer
    {
        void IFailed(object systemReference, object clientReference, string description);
        void IMessage(object systemReference, object clientReference, Messages.LocalAccessMessage message);

        void IStopped(object systemReference, object clientReference, Messages.LocalAccessMessage message);
    }
}
