/*
 * Adds one more layer on top of CUserServer: a VerificationServerMessage travels as the payload of
 * a UserServerMessage tagged Verification, and replies are unwrapped back to an
 * IVerificationServer handler. Start builds the outer message in the shared
 * UserServerMessage.Instance and registers a new CVerificationServer as the IUserServer callback
 * object. IMessage and ISuccess decode the payload into the shared
 * VerificationServerMessage.Instance and pass it up. A missing or undecodable payload, or a
 * missing or failed Result, becomes IFailed. On send, the caller's message is wrapped in a
 * UserServerMessage, which is wrapped in turn in a ConnectionServerMessage.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Misc;
using Cynotor.Ng.Messaging;

using Messages;

namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer.VerificationServer
{
  internal class CVerificationServer : IUserServer
  {
    #region Instantiation
    
    /// <summary>
    /// Handler for this exchange. It is assigned after CUserServer.Start accepts the request and
    /// set to null after each failure report.
    /// </summary>
    private IVerificationServer _Interface = null;

    public static bool Start(IVerificationServer interFace, object clientReference, out object systemReference, VerificationServerMessage message)
    {
      using (CLogTrace.FunctionEntry(0))
      {  
        systemReference = null;

        CVerificationServer verificationServer = new CVerificationServer();

        cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "VerificationServerMessage", message);

        // Clear first so fields such as a user name or phone number from an earlier request do not
        // travel with the verification payload.
        UserServerMessage.Instance.Clear();

        UserServerMessage.Instance.ieMessageType.Present = true;
        UserServerMessage.Instance.ieMessageType.eMessageType = UserServerMessage.EMessageType.CcVerification_Verification;

        UserServerMessage.Instance.iePayload.Present = true;
        UserServerMessage.Instance.iePayload.Data = message;

        // systemReference comes from CUserServer.Start and is what Cancel expects. On false the
        // new object has no handler.
        if (CUserServer.Start(verificationServer, clientReference, out systemReference, UserServerMessage.Instance))
        {
          verificationServer._Interface = interFace;

          return true;
        }
      }

      return false;
    }

    public static void Cancel(object systemReference)
    {
      using (CLogTrace.FunctionEntry(0))
      {
        CUserServer.Cancel(systemReference);
      }
    }
    #endregion
    #region Interface to CUserServer
    
    void IUserServer.IFailed(object systemReference, object clientReference, string description)
    {
      using (CLogTrace.FunctionEntry(0))
      {
        _Interface.IFailed(systemReference, clientReference, description);
        _Interface = null;
      }
    }

    void IUserServer.IMessage(object systemReference, object clientReference, UserServerMessage message)
    {
      using (CLogTrace.FunctionEntry(0))
      {
        // A decoded intermediate message leaves the handler registered. A missing or undecodable
        // payload reports IFailed, cancels through CUserServer and drops the handler.
        if (message.iePayload.Present)
        {
          if (VerificationServerMessage.Instance.Decode(message.iePayload.Data))
          {
            cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "VerificationServerMessage", VerificationServerMessage.Instance);

            // The shared VerificationServerMessage.Instance itself is passed, valid until it is
            // next decoded or cleared.
            _Interface.IMessage(systemReference, clientReference, VerificationServerMessage.Instance);
          }
          else
          {
            _Interface.IFailed(systemReference, clientReference, "Undecodable Payload in UserServerMessage");

            CUserServer.Cancel(systemReference);
            _Interface = null;
          }
        }
        else
        {
          _Interface.IFailed(systemReference, clientReference, "Missing IE Payload in UserServerMessage");

          CUserServer.Cancel(systemReference);
          _Interface = null;
        }
      }
    }

    void IUserServer.ISuccess(object systemReference, object clientReference, UserServerMessage message)
    {
      using (CLogTrace.FunctionEntry(0))
      {
        // On the final reply, success needs a present, successful Result plus a decodable payload.
        // The failure branches report without cancelling.
        if (message.ieResult.Present)
        {
          if (message.ieResult.bSuccess)
          {
            if (message.iePayload.Present)
            {
              if (VerificationServerMessage.Instance.Decode(message.iePayload.Data))
              {
                cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "VerificationServerMessage", VerificationServerMessage.Instance);
                _Interface.ISuccess(systemReference, clientReference, VerificationServerMessage.Instance);
              }
              else
              {
                _Interface.IFailed(systemReference, clientReference, "Undecodable Payload in UserServerMessage");
                _Interface = null;
              }
            }
            else
            {
              _Interface.IFailed(systemReference, clientReference, "Missing IE Payload in USerServerMessage");
              _Interface = null;
            }
          }
          else
          {
            _Interface.IFailed(systemReference, clientReference, (string)message.ieResult.sDescription);
            _Interface = null;
          }
        }
        else
        {
          _Interface.IFailed(systemReference, clientReference, "Missing IE Result in UserServerMessage");
          _Interface = null;
        }
      }
    }
    #endregion
  }
}
