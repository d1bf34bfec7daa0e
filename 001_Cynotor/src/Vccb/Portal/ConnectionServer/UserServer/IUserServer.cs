
/*
 * User server callbacks: a failure with a description, a received message, or a success with a
 * message, each with both references.
 */
namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer
{
    internal interface IUserServer
    {
        void IFailed(object systemReference, object clientReference, string description);
        void IMessage(object systemReference, object clientReference, Messages.UserServerMessage message);
        void ISuccess(object systemReference, object clientReference, Messages.UserServerMessage message);
    }
}
