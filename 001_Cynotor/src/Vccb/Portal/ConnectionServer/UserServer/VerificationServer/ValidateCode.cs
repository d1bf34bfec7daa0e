/*
 * Builds a request asking the verification server to check a mobile verification code, starts it
 * through CVerificationServer and turns the server's answer into success or failure callbacks on
 * an IValidateCode client. Start fills the shared message instance and passes this object in as
 * the callback target. It keeps the client interface only when the start succeeds, and the server
 * later calls back through the explicit IVerificationServer members. Cancel forwards a system
 * reference obtained from Start to CVerificationServer.Cancel.
 */
using Cynotor.Ng;
using Cynotor.Ng.LogTrace;



namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer.VerificationServer
{
	public class ValidateCode : IVerificationServer
	{
		/// <summary>
		/// Failure kinds reported to the client: eInvalidCode only when the server's result says
		/// INVALID_CODE, and eUnspecified for every other failure.
		/// </summary>
		public enum EError
		{
			eUnspecified,
			eInvalidCode,
		}

		/// <summary>
		/// Client to notify; it is assigned only after CVerificationServer.Start returns true and
		/// is cleared in IFailed.
		/// </summary>
		private IValidateCode _Interface;
		
		/// <summary>
		/// Returns the result of CVerificationServer.Start; on true, systemReference identifies the
		/// request for Cancel and comes back in each callback, and clientReference is passed back
		/// unchanged.
		/// </summary>
		public static bool Start( IValidateCode	interFace
								, object			clientReference
								, out object        systemReference
								, string            userName
								, string            phoneNumber
								, int               wxxProductNumber
								, string			verificationCode )
		{

			using( cynotor.ng.logtrace.FunctionEntry() )
			{
				systemReference = null;

				ValidateCode instance = new ValidateCode();

				// The message object is shared across requests, so it is cleared first; each
				// element below is then marked present and filled.
				Messages.VerificationServerMessage.Instance.Clear();

            	Messages.VerificationServerMessage.Instance.m_ieMessageType.Present = true;
            	Messages.VerificationServerMessage.Instance.m_ieMessageType.m_eType = Messages.VerificationServerMessage.MessageType.EMessageType.VALIDATE_MOBILE_VERIFICATION_CODE;

            	Messages.VerificationServerMessage.Instance.m_iePhoneNumber.Present = true;
            	Messages.VerificationServerMessage.Instance.m_iePhoneNumber.m_sNumber = phoneNumber;

                Messages.VerificationServerMessage.Instance.m_ieVerificationCode.Present = true;
                Messages.VerificationServerMessage.Instance.m_ieVerificationCode.m_sCode = verificationCode;

            	Messages.VerificationServerMessage.Instance.m_ieUserName.Present = true;
				Messages.VerificationServerMessage.Instance.m_ieUserName.m_sUsername = userName;

            	Messages.VerificationServerMessage.Instance.m_ieLabel.Present = true;
            	Messages.VerificationServerMessage.Instance.m_ieLabel.m_iLabel = wxxProductNumber;

            	// Identifies the sender as the application with its major, minor and build
            	// numbers, each cast to uint.
            	Messages.VerificationServerMessage.Instance.m_ieProcessVersion.Present = true;
            	Messages.VerificationServerMessage.Instance.m_ieProcessVersion.m_eProcess = Messages.VerificationServerMessage.ProcessVersion.EProcess.APPLICATION;
            	Messages.VerificationServerMessage.Instance.m_ieProcessVersion.m_uiMajorVersion = (uint)vccb.ApplicationMajorVersion;
            	Messages.VerificationServerMessage.Instance.m_ieProcessVersion.m_uiMinorVersion = (uint)vccb.ApplicationMinorVersion;
            	Messages.VerificationServerMessage.Instance.m_ieProcessVersion.m_uiBuildVersion = (uint)vccb.ApplicationBuildNumber;

            	Messages.VerificationServerMessage.Instance.m_iePlatform.Present = true;
            	Messages.VerificationServerMessage.Instance.m_iePlatform.m_ePlatform = vccb._iMisc.Platform;

				// Start the VerificationServer
				if ( CVerificationServer.Start( instance
												, clientReference
												, out systemReference
												, Messages.VerificationServerMessage.Instance ) )
				{
					// Reference to Interface for callbacks to
					instance._Interface = interFace;

					return true;
				}
			}

			return false;
		}

		//===================================================================
		public static void Cancel(object systemReference)
		{
			using (CLogTrace.FunctionEntry(0, null, "Cancel"))
			{
				CVerificationServer.Cancel(systemReference);
			}
		}

		#region IVerificationServer Implementation

		//===================================================================
		void IVerificationServer.IFailed(object systemReference, object clientReference, string description)
		{
			using (cynotor.ng.logtrace.FunctionEntry())
			{
				// A transport-level failure carries only a description and is reported as
				// eUnspecified; the interface reference is then dropped.
				_Interface.IValidateCodeFailed(systemReference, clientReference, EError.eUnspecified, description);

                _Interface = null;
			}
		}

		//===================================================================
		void IVerificationServer.IMessage(object systemReference, object clientReference, Messages.VerificationServerMessage message)
		{
			using (cynotor.ng.logtrace.FunctionEntry())
			{
				// Messages arriving before the final result are only logged, and the client is not
				// told about them.
				cynotor.ng.logtrace.Log("Unexpected message received");
			}
		}
		
		//===================================================================
		void IVerificationServer.ISuccess(object systemReference, object clientReference, Messages.VerificationServerMessage message)
        {
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                // Without a result element the outcome can't be read, so the client gets
                // eUnspecified with a fixed description.
                if (message.m_ieResult.Present)
                {
                    if (message.m_ieResult.m_bSuccess)
                    {
                        _Interface.IValidateCodeSuccess(systemReference, clientReference);
                    }
                    else
                    {
						// Example: m_bSuccess false with INVALID_CODE gives eInvalidCode plus the
						// server's description, and any other result gives eUnspecified; unlike
						// the SMS sender, no result code is forwarded.
						switch( message.m_ieResult.m_eResult.Value )
						{
							case Messages.VerificationServerMessage.Result.EVerificationResult.INVALID_CODE:
								_Interface.IValidateCodeFailed( systemReference, clientReference, EError.eInvalidCode, message.m_ieResult.m_sDescription );
								break;
							default :
								_Interface.IValidateCodeFailed( systemReference, clientReference, EError.eUnspecified, message.m_ieResult.m_sDescription );
								break;
						}
                    }
                }
                else
                {
					_Interface.IValidateCodeFailed( systemReference, clientReference, EError.eUnspecified, "Missing IE Result in VerificationServerMessage" );
                }
            }
        }




		#endregion

	}
}
