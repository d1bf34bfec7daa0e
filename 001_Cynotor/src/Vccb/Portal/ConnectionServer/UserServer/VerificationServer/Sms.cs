using Cynotor.Ng;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Vccb.Portal.ConnectionServer.UserServer.VerificationServer {
    ///-------------------------------------------------------------------
    /// <summary>
    ///             Class to manage the sending of an SMS containing a
    ///             mobile verification code.
    /// </summary>
    ///-------------------------------------------------------------------
    public class Sms : IVerificationServer
	{
        /// <summary>
        /// Failure reasons passed to ISms.ISmsFailed; only a server NOT_MOBILE_NUMBER result maps
        /// to eNotMobileNumber, every other failure is eUnspecified.
        /// </summary>
        public enum EError
        {
            eUnspecified,
            eNotMobileNumber,
        }
        
        /// <summary>
        /// Set only after CVerificationServer.Start returns true, so callbacks rely on the start
        /// having succeeded before they arrive.
        /// </summary>
        private ISms _Interface;

        ///-------------------------------------------------------------------
        /// <summary>
        ///         Interface to operate the Sms Related Services
        /// </summary>
        ///
        /// <param name="interFace">            The inter face. </param>
        /// <param name="clientReference">              The client reference. </param>
        /// <param name="systemReference">  [in,out] If non-null, the system reference. </param>
        /// <param name="userName">             Name of the user. </param>
        /// <param name="phoneNumber">          The phone number. </param>
        /// <param name="wxxProductNumber">     The wx x product number. </param>
        ///
        /// <returns>   True if it succeeds, false if it fails. </returns>
        ///-------------------------------------------------------------------
        public static bool Start( ISms interFace
								, object clientReference
								, out object systemReference
								, string userName
								, string phoneNumber
								, int wxxProductNumber )
		{
			using( CLogTrace.FunctionEntry( 0, null, "Start" ) )
			{
				// A fresh message per request, so concurrent Sms starts do not share fields.
				Messages.VerificationServerMessage	outgoingMessage = new Messages.VerificationServerMessage();

				// Each field is sent only when its Present flag is set, so every value below is
				// paired with its flag.
				outgoingMessage.m_ieMessageType.Present = true;
				outgoingMessage.m_ieMessageType.m_eType = Messages.VerificationServerMessage.MessageType.EMessageType.SEND_MOBILE_VERIFICATION_CODE;

				outgoingMessage.m_ieUserName.Present = true;
				outgoingMessage.m_ieUserName.m_sUsername = userName;

				outgoingMessage.m_iePhoneNumber.Present = true;
				outgoingMessage.m_iePhoneNumber.m_sNumber = phoneNumber;

				outgoingMessage.m_ieLabel.Present = true;
				// The product number travels in the label field.
				outgoingMessage.m_ieLabel.m_iLabel = wxxProductNumber;

				outgoingMessage.m_ieProcessVersion.Present = true;
				// Identifies the sender as the application and reports its version, read from vccb
				// at the time of the call.
				outgoingMessage.m_ieProcessVersion.m_eProcess = Messages.VerificationServerMessage.ProcessVersion.EProcess.APPLICATION;
				outgoingMessage.m_ieProcessVersion.m_uiMajorVersion = (uint)vccb.ApplicationMajorVersion;
				outgoingMessage.m_ieProcessVersion.m_uiMinorVersion = (uint)vccb.ApplicationMinorVersion;
				outgoingMessage.m_ieProcessVersion.m_uiBuildVersion = (uint)vccb.ApplicationBuildNumber;

				outgoingMessage.m_iePlatform.Present = true;
				outgoingMessage.m_iePlatform.m_ePlatform.Value = vccb._iMisc.Platform;


				// One instance per request; it receives the IVerificationServer callbacks for that
				// request only.
				Sms instance = new Sms();

				// systemReference is assigned by CVerificationServer.Start and is the handle later
				// passed to Cancel.
				if( CVerificationServer.Start( instance, clientReference, out systemReference, outgoingMessage ) )
				{
					// Reference to Interface for callbacks to
					instance._Interface = interFace;

					return true;
				}
			}

			// False when the request could not be started; no callback is expected then.
			return false;
    }

        ///-------------------------------------------------------------------
        /// <summary>
        ///         Cancel the Start Request
        /// </summary>
        ///
        /// <param name="systemReference">  [in,out] If non-null, the request to cancel. </param>
        ///-------------------------------------------------------------------
        public static void Cancel(object systemReference)
		{
			using (CLogTrace.FunctionEntry(0, null, "Cancel"))
			{
				using (CLogTrace.FunctionEntry(0, null, "Cancel"))
				{
					// Cancels the request identified by the reference returned from Start.
					CVerificationServer.Cancel(systemReference);
				}
			}
		}

        ///-------------------------------------------------------------------
        /// <summary>
        ///     Interface Callback
        /// </summary>
        ///
        /// <param name="systemReference">  The system reference. </param>
        /// <param name="clientReference">  The client reference. </param>
        /// <param name="description">      The description. </param>
        ///-------------------------------------------------------------------
        void IVerificationServer.IFailed(object systemReference, object clientReference, string description)
		{
			using (cynotor.ng.logtrace.FunctionEntry())
            {
				// Transport-level failure: no server result exists, so the result code is reported
				// as 0.
				_Interface.ISmsFailed(systemReference, clientReference, EError.eUnspecified, 0, description);
            }
		}
        ///-------------------------------------------------------------------
        /// <summary>
        ///         Interface Callback.
        /// </summary>
        ///
        /// <param name="systemReference">  The system reference. </param>
        /// <param name="clientReference">  The client reference. </param>
        /// <param name="message">          The message. </param>
        ///-------------------------------------------------------------------
		void IVerificationServer.IMessage( object systemReference, object clientReference, Messages.VerificationServerMessage message )
		{
			using( cynotor.ng.logtrace.FunctionEntry() )
			{
				// This request expects a single reply through ISuccess; any other message is only
				// logged.
				cynotor.ng.logtrace.Log( "Unexpected message received" );
			}
		}
        ///-------------------------------------------------------------------
        /// <summary>
        ///     Interface Callback
        /// </summary>
        ///
        /// <param name="systemReference">  The system reference. </param>
        /// <param name="clientReference">  The client reference. </param>
        /// <param name="message">          The message. </param>
        ///-------------------------------------------------------------------
        void IVerificationServer.ISuccess(object systemReference, object clientReference, Messages.VerificationServerMessage message)
        {
			using (cynotor.ng.logtrace.FunctionEntry())
			{
				// A reply without a result element is reported as a failure rather than treated as
				// success.
				if (message.m_ieResult.Present)
				{
					if (message.m_ieResult.m_bSuccess)
					{
						_Interface.ISmsSuccess(systemReference, clientReference);
					}
					else
					{
						switch (message.m_ieResult.m_eResult.Value)
						{
							case Messages.VerificationServerMessage.Result.EVerificationResult.NOT_MOBILE_NUMBER:
								// The server's result code and description are forwarded unchanged
								// for the caller to show or log.
								_Interface.ISmsFailed(systemReference, clientReference, EError.eNotMobileNumber, message.m_ieResult.m_eResultCode.Value, message.m_ieResult.m_sDescription);
								break;
							default:
								_Interface.ISmsFailed(systemReference, clientReference, EError.eUnspecified, message.m_ieResult.m_eResultCode.Value, message.m_ieResult.m_sDescription);
								break;
						}
					}
				}
				else
				{
					// Result code 0 and a fixed description mark a reply missing its result
					// element.
					_Interface.ISmsFailed(systemReference, clientReference, EError.eUnspecified, 0, "Missing IE Result in VerificationServerMessage");
				}
			}
        }

    }
}
