/*
 * Wraps a UserServerMessage as the payload of a ConnectionServerMessage tagged UserServer, starts
 * it through CConnectionServer and relays the replies to an IUserServer handler. Start fills the
 * shared ConnectionServerMessage.Instance and registers a new CUserServer as the callback object;
 * AddPhoneNr, DeletePhoneNr and CVerificationServer start through it. Incoming payloads are
 * decoded into the shared UserServerMessage.Instance and passed up as IMessage or ISuccess. A
 * missing or undecodable element, or a failed Result, becomes IFailed.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Misc;
using Cynotor.Ng.Messaging;
 
using Messages;

using Cynotor.Vccb.Portal.ConnectionServer;

namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer
{
  internal class CUserServer : IConnectionServer
  {
    #region Instantiation
    
    /// <summary>
    /// Handler for this exchange. It is assigned only after CConnectionServer.Start accepts the
    /// request and set to null after each failure report.
    /// </summary>
    private IUserServer _Interface = null;

    public static bool Start(IUserServer interFace, object clientReference, out object systemReference, UserServerMessage message)
    {
      using (CLogTrace.FunctionEntry(0))
      {  
        systemReference = null;

        CUserServer userServer = new CUserServer();

        cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "UserServerMessage", message);

        // Clearing the shared outer message first keeps elements from an earlier request from
        // being sent with this one.
        ConnectionServerMessage.Instance.Clear();

        ConnectionServerMessage.Instance.ieMessageType.Present = true;
        ConnectionServerMessage.Instance.ieMessageType.m_eMessageType.Value = ConnectionServerMessage.MessageType.EMessageType.UserServer;

        ConnectionServerMessage.Instance.iePayload.Present = true;
        ConnectionServerMessage.Instance.iePayload.Data = message;

        // systemReference is the handle later given to Cancel. On false the new object is dropped
        // without a handler.
        if (CConnectionServer.Start(userServer, clientReference, out systemReference, ConnectionServerMessage.Instance))
        {
          userServer._Interface = interFace;

          return true;
        }
      }

      return false;
    }

    public static void Cancel(object systemReference)
    {
      using (CLogTrace.FunctionEntry(0))
      {
        CConnectionServer.Cancel(systemReference);
      }
    }
    #endregion
    #region Interface to CConnectionServer
    
    void IConnectionServer.IFailed(object systemReference, object clientReference, string description)
    {
      using (CLogTrace.FunctionEntry(0))
      {
        // A failure from the connection layer is forwarded with its description unchanged.
        _Interface.IFailed(systemReference, clientReference, description);
        _Interface = null;
      }
    }

    void IConnectionServer.IMessage(object systemReference, object clientReference, ConnectionServerMessage message)
    {
      using (CLogTrace.FunctionEntry(0))
      {
        // An intermediate message leaves the handler in place for later ones. A bad payload
        // reports IFailed, then cancels the connection, then drops the handler.
        if (message.iePayload.Present)
        {
          if (UserServerMessage.Instance.Decode(message.iePayload.Data))
          {
            cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "UserServerMessage", UserServerMessage.Instance);

            // The shared UserServerMessage.Instance itself is passed, so its contents last only
            // until the next Decode or Clear on it.
            _Interface.IMessage(systemReference, clientReference, UserServerMessage.Instance);
          }
          else
          {
            _Interface.IFailed(systemReference, clientReference, "Undecodable Payload in ConnectionServerMessage");

            CConnectionServer.Cancel(systemReference);
            _Interface = null;
          }
        }
        else
        {
          _Interface.IFailed(systemReference, clientReference, "Missing IE Payload in ConnectionServerMessage");

          CConnectionServer.Cancel(systemReference);
          _Interface = null;
        }
      }
    }

    void IConnectionServer.ISuccess(object systemReference, object clientReference, ConnectionServerMessage message)
    {
      using (CLogTrace.FunctionEntry(0))
      {
        // ISuccess is the final reply. It needs a present, successful Result and a decodable
        // payload, and the failure branches report without calling Cancel.
        if (message.ieResult.Present)
        {
          if (message.ieResult.m_bSuccess)
          {
            if (message.iePayload.Present)
            {
              if (UserServerMessage.Instance.Decode(message.iePayload.Data))
              {
                cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "UserServerMessage", UserServerMessage.Instance);
                _Interface.ISuccess(systemReference, clientReference, UserServerMessage.Instance);
              }
              else
              {
                _Interface.IFailed(systemReference, clientReference, "Undecodable Payload in ConnectionServerMessage");
                _Interface = null;
              }
            }
            else
            {
              _Interface.IFailed(systemReference, clientReference, "Missing IE Payload in ConnectionServerMessage");
              _Interface = null;
            }
          }
          else
          {
            _Interface.IFailed(systemReference, clientReference, (string)message.ieResult.m_sDescription);
            _Interface = null;
          }
        }
        else
        {
          _Interface.IFailed(systemReference, clientReference, "Missing IE Result in ConnectionServerMessage");
          _Interface = null;
        }
      }
    }
    #endregion
  }
}
