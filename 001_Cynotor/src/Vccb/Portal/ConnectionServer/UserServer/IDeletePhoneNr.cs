/*
 * Sends a Phonenumbers_Delete request for a user name and phone number through the user server and
 * reports success or failure to an IDeletePhoneNr handler. Start builds the request in the shared
 * UserServerMessage.Instance and passes it to CUserServer.Start, with a new DeletePhoneNr as the
 * callback object. The reply arrives through ISuccess or IFailed, and intermediate messages are
 * only logged.
 */
using Messages;
using Cynotor.Ng.Messaging;

namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer
{
  #region Interface IDeletePhoneNr

  public interface IDeletePhoneNr
  {
    void IDeletePhoneNrSuccess(object systemReference, object clientReference);
    /// <summary>
    /// description is either the lower layer's text, the reply's Result description, or a fixed
    /// text when the Result element is missing.
    /// </summary>
    void IDeletePhoneNrFailed(object systemReference, object clientReference, string description);
  }
  #endregion

  public class DeletePhoneNr : IUserServer
  {
    #region Instantiation

    /// <summary>
    /// Handler for this request; set only after CUserServer.Start accepts it.
    /// </summary>
    private IDeletePhoneNr _Interface = null;

    public static bool Start(IDeletePhoneNr interFace, object clientReference, out object systemReference, string username, string phonenumber)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        systemReference = null;

        DeletePhoneNr addPhoneNr = new DeletePhoneNr();

        // Clear first so elements from an earlier request, such as a number type or platform, are
        // not sent with the delete.
        UserServerMessage.Instance.Clear();

        UserServerMessage.Instance.ieMessageType.Present = true;
        UserServerMessage.Instance.ieMessageType.eMessageType = UserServerMessage.EMessageType.CcPhonenumbers_Delete;

        UserServerMessage.Instance.ieUserName.Present = true;
        UserServerMessage.Instance.ieUserName.sUserName = username;

        UserServerMessage.Instance.iePhoneNumber.Present = true;
        UserServerMessage.Instance.iePhoneNumber.Number = phonenumber;


        if (CUserServer.Start(addPhoneNr, clientReference, out systemReference, UserServerMessage.Instance))
        {
          addPhoneNr._Interface = interFace;

          return true;
        }
      }

      return false;
    }

    public static void Cancel(object systemReference)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        CConnectionServer.Cancel(systemReference);
      }
    }
    #endregion
    #region IServer_User interface

    void IUserServer.IFailed(object systemReference, object clientReference, string description)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        _Interface.IDeletePhoneNrFailed(systemReference, clientReference, description);
      }
    }

    void IUserServer.IMessage(object systemReference, object clientReference, UserServerMessage message)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        cynotor.ng.logtrace.Log("Unexpected message received");
      }
    }

    void IUserServer.ISuccess(object systemReference, object clientReference, UserServerMessage message)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        // A successful delete needs only a present, successful Result; no other element of the
        // reply is checked or passed on.
        if (message.ieResult.Present)
        {
          if (message.ieResult.bSuccess)
          {
              _Interface.IDeletePhoneNrSuccess(systemReference, clientReference);
          }
          else
          {
            _Interface.IDeletePhoneNrFailed(systemReference, clientReference, (string)message.ieResult.sDescription);
          }
        }
        else
        {
          _Interface.IDeletePhoneNrFailed(systemReference, clientReference, "Missing IE Result in UserServerMessage");
        }
      }
    }
    #endregion
  }
}
