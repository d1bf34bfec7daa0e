
/*
 * Result callbacks for narration, SMS sending and code validation, each with a success and a
 * failed method, plus the internal verification server callback set.
 */
namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer.VerificationServer
{
    public interface INarrator
    {
        void INarratorSuccess(object systemReference, object clientReference);
        void INarratorFailed(object systemReference, object clientReference, Messages.VerificationServerMessage.Result.EResultCode eResultCode, string description);
    }

    public interface ISms
    {
        void ISmsSuccess(object systemReference, object clientReference);
        /// <summary>
        /// Failure carries an Sms.EError together with a server result code and a description.
        /// </summary>
        void ISmsFailed(object systemReference, object clientReference, Sms.EError eError, Messages.VerificationServerMessage.Result.EResultCode eResultCode, string description);
    }

    public interface IValidateCode
    {
        void IValidateCodeSuccess(object systemReference, object clientReference);
        /// <summary>
        /// Unlike SMS failure, validation failure carries a ValidateCode.EError but no server
        /// result code.
        /// </summary>
        void IValidateCodeFailed(object systemReference, object clientReference, ValidateCode.EError eError, string description);
    }

    internal interface IVerificationServer
    {
        void IFailed(object systemReference, object clientReference, string description);
        void IMessage(object systemReference, object clientReference, Messages.VerificationServerMessage message);
        void ISuccess(object systemReference, object clientReference, Messages.VerificationServerMessage message);
    }
}
