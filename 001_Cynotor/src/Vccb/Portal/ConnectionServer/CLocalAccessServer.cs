/*
 * Wraps a LocalAccessMessage as the payload of a ConnectionServerMessage tagged LocalAccessServer,
 * starts it through CConnectionServer and relays the replies to an ILocalAccessServer handler.
 * Start builds the outer message in the shared ConnectionServerMessage.Instance and registers a
 * new CLocalAccessServer as the callback object for that exchange. IMessage and ISuccess decode
 * the payload into the shared LocalAccessMessage.Instance and pass it up as IMessage or IStopped.
 * A missing or undecodable element becomes IFailed with a fixed description, after which the
 * handler is cleared.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Misc;
using Cynotor.Ng.Messaging;
 
using Messages;

namespace Cynotor.Vccb.Portal.ConnectionServer
{
  internal class CLocalAccessServer : IConnectionServer
  {
    #region Instantiation
    
    /// <summary>
    /// Handler for this exchange. It is assigned only after CConnectionServer.Start accepts the
    /// request, and it is set to null once a failure is reported.
    /// </summary>
    private ILocalAccessServer _Interface = null;

    public static bool Start(ILocalAccessServer interFace, object clientReference, out object systemReference, LocalAccessMessage message)
    {
      using (CLogTrace.FunctionEntry(0))
      {  
        systemReference = null;

        CLocalAccessServer localAccessServer = new CLocalAccessServer();

        cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "LocalAccessMessage", message);

        // Clearing first keeps elements left in the shared instance by an earlier exchange out of
        // this request.
        ConnectionServerMessage.Instance.Clear();

        ConnectionServerMessage.Instance.ieMessageType.Present = true;
        ConnectionServerMessage.Instance.ieMessageType.m_eMessageType.Value = ConnectionServerMessage.MessageType.EMessageType.LocalAccessServer;

        ConnectionServerMessage.Instance.iePayload.Present = true;
        ConnectionServerMessage.Instance.iePayload.Data = message;

        // On false the new object is dropped with no handler, and systemReference holds whatever
        // CConnectionServer.Start wrote.
        if (CConnectionServer.Start(localAccessServer, clientReference, out systemReference, ConnectionServerMessage.Instance))
        {
          localAccessServer._Interface = interFace;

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
        _Interface.IFailed(systemReference, clientReference, description);
        _Interface = null;
      }
    }

    void IConnectionServer.IMessage(object systemReference, object clientReference, ConnectionServerMessage message)
    {
      using (CLogTrace.FunctionEntry(0))
      {
        // An intermediate message keeps the handler registered for more messages. A bad payload
        // here also cancels the connection before the handler is dropped.
        if (message.iePayload.Present)
        {
          if (LocalAccessMessage.Instance.Decode(message.iePayload.Data))
          {
            cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "LocalAccessMessage", LocalAccessMessage.Instance);

            // The handler gets the shared instance itself, so its contents last only until the
            // next Clear or Decode of it.
            _Interface.IMessage(systemReference, clientReference, LocalAccessMessage.Instance);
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
        // A final reply needs a present, successful Result and a decodable payload. A failed
        // Result passes its own description through, and none of these paths calls Cancel.
        if (message.ieResult.Present)
        {
          if (message.ieResult.m_bSuccess)
          {
            if (message.iePayload.Present)
            {
              if (LocalAccessMessage.Instance.Decode(message.iePayload.Data))
              {
                cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "LocalAccessMessage", LocalAccessMessage.Instance);
                _Interface.IStopped(systemReference, clientReference, LocalAccessMessage.Instance);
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
