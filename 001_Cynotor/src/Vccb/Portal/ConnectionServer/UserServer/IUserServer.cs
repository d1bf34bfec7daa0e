using Messages = cynotor.messages.WinRT;

namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer
{
    /// <summary>
    /// Outcome of adding a phone number; exactly one of the two methods reports the result.
    /// </summary>
    public interface IAddPhoneNr
    {
        /// <summary>
        /// The verified flag tells whether the added number counts as verified.
        /// </summary>
        void IAddPhoneNrSuccess(object systemReference, object clientReference, string phonenumber, bool verified);
        /// <summary>
        /// ierror carries a numeric error code next to the text description.
        /// </summary>
        void IAddPhoneNrFailed(object systemReference, object clientReference, string description, int ierror);
    }

    public interface IDeletePhoneNr
    {
        void IDeletePhoneNrSuccess(object systemReference, object clientReference);
        void IDeletePhoneNrFailed(object systemReference, object clientReference, string description);
    }

    /// <summary>
    /// Raw replies from the user server; every call carries the system and client references of the
    /// request it answers.
    /// </summary>
    internal interface IUserServer
    {
        void IFailed(object systemReference, object clientReference, string description);
        void IMessage(object systemReference, object clientReference, Messages.UserServerMessage message);
        void ISuccess(object systemReference, object clientReference, Messages.UserServerMessage message);
    }
}
