
/*
 * Callback sets for the connection server and for a session; session messages and stops deliver
 * raw binary fields rather than typed messages.
 */
namespace Cynotor.Vccb.Portal
{
    internal interface IConnectionServer
    {
        void IFailed(object systemReference, object clientReference, string description);
        void IMessage(object systemReference, object clientReference, Messages.ConnectionServerMessage message);
        void ISuccess(object systemReference, object clientReference, Messages.ConnectionServerMessage message);
    }

    public interface ISession
    {
        void ISessionFailed(object systemReference, object clientReference, string description);
        void ISessionMessage(object systemReference, object clientReference, Cynotor.Ng.Messaging.CBinaryField data);
        /// <summary>
        /// A stop carries a final binary field, not just a description string.
        /// </summary>
        void ISessionStopped(object systemReference, object clientReference, Cynotor.Ng.Messaging.CBinaryField data);
    }
}
