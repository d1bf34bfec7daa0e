/*
 * Requests phone number verification for a user through the verification server and reports the
 * outcome to an INarrator handler. Unlike the other request types, it builds a new
 * VerificationServerMessage instead of using the shared instance. It fills in the user name, the
 * number, a label from wxxProductNumber, the process and version numbers read from vccb, and the
 * platform. CVerificationServer.Start carries the message down through CUserServer and
 * CConnectionServer. The answer comes back through ISuccess or IFailed, and intermediate messages
 * are only logged.
 */
using System;
using Messages;

namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer.VerificationServer
{
  public class Narrator : IVerificationServer
  {
    #region Instantiation

    /// <summary>
    /// Handler for this request, assigned only after CVerificationServer.Start accepts it.
    /// </summary>
    private INarrator _Interface = null;

    public static bool Start(INarrator interFace, object clientReference, out object systemReference, string userName, string phoneNumber, int wxxProductNumber)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        systemReference = null;

        // A fresh object rather than VerificationServerMessage.Instance, so the request stays
        // separate from the shared instance that replies are decoded into.
        VerificationServerMessage message = new VerificationServerMessage();

        // MessageType
        message.m_ieMessageType.Present = true;
        message.m_ieMessageType.m_eType = VerificationServerMessage.MessageType.EMessageType.CcNarrator_PhonenumberVerification;

        // UserName
        message.m_ieUserName.Present = true;
        message.m_ieUserName.m_sUsername = userName;

        // PhoneNumber
        message.m_iePhoneNumber.Present = true;
        message.m_iePhoneNumber.m_sNumber = phoneNumber;

        // IE Label
        message.m_ieLabel.Present = true;
        message.m_ieLabel.m_iLabel = wxxProductNumber;

        // Process Version
        message.m_ieProcessVersion.Present = true;
        message.m_ieProcessVersion.m_eProcess = VerificationServerMessage.ProcessVersion.EProcess.CcNarrator;
        message.m_ieProcessVersion.m_uiMajorVersion = (uint)vccb.ApplicationMajorVersion;
        message.m_ieProcessVersion.m_uiMinorVersion = (uint)vccb.ApplicationMinorVersion;
        message.m_ieProcessVersion.m_uiBuildVersion = (uint)vccb.ApplicationBuildNumber;

        // Platform
        message.m_iePlatform.Present = true;
        message.m_iePlatform.m_ePlatform = vccb._iMisc.Platform;


        Narrator narrator = new Narrator();
        // The Narrator object is created only after the message is complete, and it becomes the
        // IVerificationServer callback for this exchange.
        if (CVerificationServer.Start(narrator, clientReference, out systemReference, message))
        {
          narrator._Interface = interFace;

          return true;
        }
      }

      return false;
    }

    public static void Cancel(object systemReference)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
        {
          CVerificationServer.Cancel(systemReference);
        }
      }
    }
    #endregion
    #region VerificationServer interface

    void IVerificationServer.IFailed(object systemReference, object clientReference, string description)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        // Failures from lower layers carry no server result code, so _e_None is reported with the
        // lower layer's description.
        _Interface.INarratorFailed(systemReference, clientReference, VerificationServerMessage.Result.EResultCode._e_None, description);
      }
    }

    void IVerificationServer.IMessage(object systemReference, object clientReference, VerificationServerMessage message)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        cynotor.ng.logtrace.Log("Unexpected message received");
      }
    }

    void IVerificationServer.ISuccess(object systemReference, object clientReference, VerificationServerMessage message)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        // Only a present Result is checked. On failure its own result code and description go to
        // the handler, and a missing Result is reported with _e_None.
        if (message.m_ieResult.Present)
        {
          if (message.m_ieResult.m_bSuccess)
          {
            _Interface.INarratorSuccess(systemReference, clientReference);
          }
          else
          {
            _Interface.INarratorFailed(systemReference, clientReference, message.m_ieResult.m_eResultCode.Value, (string)message.m_ieResult.m_sDescription);
          }
        }
        else
        {
          _Interface.INarratorFailed(systemReference, clientReference, VerificationServerMessage.Result.EResultCode._e_None, "Missing IE Result in VerificationServerMessage");
        }
      }
    }
    #endregion
  }
}
