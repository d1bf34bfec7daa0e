/*
 * Sends a Phonenumbers_Add request, carrying a user name, number, number type and platform,
 * through the user server and reports the outcome to an IAddPhoneNr handler. Start fills the
 * shared UserServerMessage.Instance and hands it to CUserServer.Start, with a new AddPhoneNr as
 * the callback object. Only ISuccess and IFailed produce a result; intermediate messages are just
 * logged.
 */
using System;
using Messages;
using Cynotor.Ng.Messaging;

namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer
{
  #region Interface IAddPhoneNr

  public interface IAddPhoneNr
  {
    /// <summary>
    /// needsVerification is true when the reply carries a VerifyType element, whatever its value.
    /// </summary>
    void IAddPhoneNrSuccess(object systemReference, object clientReference, string phoneNumber, bool needsVerification);
    /// <summary>
    /// resultCode is the reply's Result code when one was received. It is 0 when the Result element
    /// is missing or the failure came from a lower layer.
    /// </summary>
    void IAddPhoneNrFailed(object systemReference, object clientReference, string description, int resultCode);
  }
  #endregion

  public class AddPhoneNr : IUserServer
  {
    #region Instantiation

    /// <summary>
    /// Handler for this request, assigned only after CUserServer.Start accepts it.
    /// </summary>
    private IAddPhoneNr _Interface = null;

    public static bool Start(IAddPhoneNr interFace, object clientReference, out object systemReference, string username, string phonenumber, UserServerMessage.EPhoneNrType phonenumberType, UserServerMessage.EPlatform platform)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        systemReference = null;

        AddPhoneNr addPhoneNr = new AddPhoneNr();

        // The request is built in the shared instance, so it must be complete before
        // CUserServer.Start embeds it as the outer payload.
        UserServerMessage.Instance.Clear();

        UserServerMessage.Instance.ieMessageType.Present = true;
        UserServerMessage.Instance.ieMessageType.eMessageType = UserServerMessage.EMessageType.CcPhonenumbers_Add;

        UserServerMessage.Instance.ieUserName.Present = true;
        UserServerMessage.Instance.ieUserName.sUserName = username;

        UserServerMessage.Instance.iePhoneNumber.Present = true;
        UserServerMessage.Instance.iePhoneNumber.Number = phonenumber;

        UserServerMessage.Instance.iePhoneNumberType.Present = true;
        UserServerMessage.Instance.iePhoneNumberType.Type = phonenumberType;

        UserServerMessage.Instance.iePlatform.Present = true;
        UserServerMessage.Instance.iePlatform.ePlatform = platform;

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
        // Lower-layer failures carry no server result code, so 0 is reported.
        _Interface.IAddPhoneNrFailed(systemReference, clientReference, description, 0);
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
        // Success needs a present, successful Result and the PhoneNumber element. The number
        // reported back is taken from the reply, not from the request.
        if (message.ieResult.Present)
        {
          if (message.ieResult.bSuccess)
          {
            if (message.iePhoneNumber.Present)
            {
              _Interface.IAddPhoneNrSuccess(systemReference, clientReference, message.iePhoneNumber.Number.Value, message.ieVerifyType.Present);
            }
            else
            {
              _Interface.IAddPhoneNrFailed(systemReference, clientReference, "The IE PhoneNumber is missing from the message", (int)message.ieResult.iResult);
            }
          }
          else
          {
            _Interface.IAddPhoneNrFailed(systemReference, clientReference, (string)message.ieResult.sDescription, (int)message.ieResult.iResult);
          }
        }
        else
        {
          _Interface.IAddPhoneNrFailed(systemReference, clientReference, "Missing IE Result in UserServerMessage", 0);
        }
      }
    }
    #endregion
  }
}
