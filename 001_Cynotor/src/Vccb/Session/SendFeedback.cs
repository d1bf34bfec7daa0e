/*
 * Sends a user feedback form, together with device and application details, to the backend and
 * reports the result through an ISendFeedback callback. Start takes a fresh request number from a
 * static counter and hands off to the idle state. Only when the connection is up does the idle
 * state subscribe to message and disconnect events, send the form and move to the sending state.
 * Replies are matched by that request number. A matching reply or a disconnect calls the callback
 * if it is still set, then unsubscribes and returns to idle. Cancel only drops the callback, so
 * the request still runs silently until its reply.
 */
using System;
using Messages;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Vccb.Session
{
    public class SendFeedback
    {
        #region ISendFeedback
        public interface ISendFeedback
        {
            void Success();
            /// <summary>
            /// Receives a user-facing text; the backend's error code is not passed on.
            /// </summary>
            void Failed(string Error);
        }

        #endregion

        #region StaticMembers
        /// <summary>
        /// Shared by every SendFeedback instance. It starts at 0 and advances on each Start call,
        /// including calls that return false or throw.
        /// </summary>
        static uint _NextRequestId;
        #endregion

        #region Global state management

        // This is the psc part that will take care of the state
        abstract private class State
        {
            /// <summary>
            /// Unoverridden events throw NotImplementedException. The idle state handles only Start
            /// and Cancel; the sending state handles every event except Start.
            /// </summary>
            internal virtual bool Start(SendFeedback feedbackContext, string username, UserAccountMessage.Feedback.EIssueType issuetype, string description, SendFeedback.ISendFeedback iSendFeedback)
            {
                throw new System.NotImplementedException();
            }
            internal virtual void Cancel(SendFeedback feedbackContext)
            {
                throw new System.NotImplementedException();
            }

            internal virtual void StoreFeedbackSuccess(SendFeedback feedbackContext)
            {
                throw new System.NotImplementedException();
            }
            internal virtual void StoreFeedbackFailed(SendFeedback feedbackContext, string Error)
            {
                throw new System.NotImplementedException();
            }
            internal virtual void Disconnected(SendFeedback feedbackContext)
            {
                throw new System.NotImplementedException();
            }
        }

        #region StateNull

        /// <summary>
        /// Idle state. Cancel has nothing to end here; a disconnect while idle throws through the
        /// base class.
        /// </summary>
        private class StateNull : State
        {
            static private readonly StateNull _instance = new StateNull();
            static internal StateNull Instance { get { return _instance; } }

            internal override bool Start(SendFeedback feedbackContext, string username, UserAccountMessage.Feedback.EIssueType issuetype, string description, SendFeedback.ISendFeedback iSendFeedback)
            {
                using (new CLogTrace())
                {
                    // Readiness is judged by the connection alone, not by an account state. When
                    // disconnected, nothing is subscribed and false is returned.
                    if (feedbackContext._Connection.IsConnected)
                    {
                        feedbackContext.AddEventHandlers();

                        feedbackContext._iSendFeedback = iSendFeedback;
                        feedbackContext.SendFeedbackRequest(username, issuetype, description);
                        // Reached only if building and sending the request did not throw. Because
                        // the setter throws on a same-state assignment, this transition is valid
                        // only from StateNull.
                        feedbackContext.state = StateSendingRequest.Instance;
                        return true;
                    }
                    return false;
                }
            }
            
            internal override void Cancel(SendFeedback feedbackContext)
            {
                using (new CLogTrace())
                {
                }
            }
        }

        #endregion

        #region StateSendingRequest

        private class StateSendingRequest : State
        {
            static private readonly StateSendingRequest _instance = new StateSendingRequest();
            static internal StateSendingRequest Instance { get { return _instance; } }

            /// <summary>
            /// Only the callback is dropped; the handlers and state stay. The eventual reply or a
            /// disconnect still returns the object to idle, and the null checks in the handlers
            /// below keep that silent.
            /// </summary>
            internal override void Cancel(SendFeedback feedbackContext)
            {
                using (new CLogTrace())
                {
                    feedbackContext._iSendFeedback = null;
                }
            }

            internal override void StoreFeedbackFailed(SendFeedback feedbackContext, string Error)
            {
                using (new CLogTrace())
                {
                    if (feedbackContext._iSendFeedback != null)
                    {
                        feedbackContext._iSendFeedback.Failed(Error);
                        feedbackContext._iSendFeedback = null;
                    }

                    // Cleanup runs even when the callback was cancelled; this is what finally ends
                    // a cancelled request.
                    feedbackContext.RemoveEventHandlers();
                    feedbackContext.state = StateNull.Instance;
                }
            }

            internal override void StoreFeedbackSuccess(SendFeedback feedbackContext)
            {
                using (new CLogTrace())
                {
                    if (feedbackContext._iSendFeedback != null)
                    {
                        feedbackContext._iSendFeedback.Success();
                        feedbackContext._iSendFeedback = null;
                    }

                    feedbackContext.RemoveEventHandlers();
                    feedbackContext.state = StateNull.Instance;
                }
            }

            /// <summary>
            /// Any disconnect while a request is pending fails it, and removing the handlers means
            /// a later reply is not seen.
            /// </summary>
            internal override void Disconnected(SendFeedback feedbackContext)
            {
                using (new CLogTrace())
                {
                    if (feedbackContext._iSendFeedback != null)
                    {
                        feedbackContext._iSendFeedback.Failed("You where disconnected while sending the feedback, please sign in again");
                        feedbackContext._iSendFeedback = null;
                    }

                    feedbackContext.RemoveEventHandlers();
                    feedbackContext.state = StateNull.Instance;
                }
            }
        }

        #endregion

        #endregion

        #region Callbacks

        void _Connection_Message(object sender, MessageEventArgs e)
        {
            using (new CLogTrace())
            {
                if (e.UserAccountMessage != null)
                {
                    // Only replies that carry this instance's current request number are handled.
                    // For example, if this instance holds 0 and another instance took 1, a reply
                    // tagged 1 is skipped here.
                    if (e.UserAccountMessage.ieClientReference.Present && e.UserAccountMessage.ieClientReference.m_uiRequestNr.Value == _RequestId)
                    {
                        if (e.UserAccountMessage.ieMessageType.Present)
                        {
                            switch (e.UserAccountMessage.ieMessageType.m_eMessageType.Value)
                            {
                                case UserAccountMessage.EMessageType.V2_BE_FE_STORE_FEEDBACK_FORM_REQ:
                                    {
                                        if (e.UserAccountMessage.ieResult.Present)
                                        {
                                            if ((bool)e.UserAccountMessage.ieResult.m_bSuccess)
                                            {
                                                _State.StoreFeedbackSuccess(this);
                                            }
                                            else
                                            {
                                                // The backend's error code is dropped; the user sees
                                                // only a fixed text.
                                                _State.StoreFeedbackFailed(this, string.Format("Unable to store the feedback form"));
                                            }
                                        }
                                        else
                                        {
                                            // A reply without a result part counts as a failure
                                            // here, whereas SetPhoneNumbers treats the same case
                                            // as success.
                                            _State.StoreFeedbackFailed(this, "System Error, please try again later (1)");
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Routed to the current state. It is normally reached only in the sending state, since the
        /// handlers are attached only there.
        /// </summary>
        void _Connection_Disconnected(object sender, EventArgs e)
        {
            using (new CLogTrace())
            {
                _State.Disconnected(this);
            }
        }

        #endregion

        #region RegisterClient

        void AddEventHandlers()
        {
            using (new CLogTrace())
            {
                // Subscribed only while a request is pending, and removed on every transition out
                // of the sending state.
                _Connection.MessageEvent += new MessageEventHandler(_Connection_Message);
                _Connection.DisconnectedEvent += new EventHandler(_Connection_Disconnected);
            }
        }

        void RemoveEventHandlers()
        {
            using (new CLogTrace())
            {
                _Connection.MessageEvent -= new MessageEventHandler(_Connection_Message);
                _Connection.DisconnectedEvent -= new EventHandler(_Connection_Disconnected);
            }
        }

        #endregion

        #region Methods

        #region SendRequest

        /// <summary>
        /// SendFeedbackRequest, sends a request to the backend and wait for the result.
        /// </summary>
        void SendFeedbackRequest(string username, UserAccountMessage.Feedback.EIssueType issuetype, string description)
        {
            using (new CLogTrace())
            {
                // Builds the request in the shared UserAccountMessage.Instance; Clear removes any
                // earlier request's fields before the new ones are set.
                Messages.UserAccountMessage.Instance.Clear();
                Messages.UserAccountMessage.Instance.ieMessageType.Present = true;
                Messages.UserAccountMessage.Instance.ieMessageType.m_eMessageType.Value = UserAccountMessage.EMessageType.V2_BE_FE_STORE_FEEDBACK_FORM_REQ;
                Messages.UserAccountMessage.Instance.ieClientReference.Present = true;
                // Tags the request with _RequestId so that _Connection_Message can pick out the
                // matching reply.
                Messages.UserAccountMessage.Instance.ieClientReference.m_uiRequestNr.Value = _RequestId;
                Messages.UserAccountMessage.Instance.ieFeedback.Present = true;
                // The application name is compared in lower case; for example, "SoftDialer"
                // becomes "softdialer" and selects V2_SOFTDIALER. Any other name throws before
                // anything is sent, so the exception leaves Start with the state still idle.
                switch (vccb.ApplicationName.ToLower())
                {
                    case "mobilevoip":
                        Messages.UserAccountMessage.Instance.ieFeedback.m_eApplicationType = Messages.UserAccountMessage.Feedback.EApplicationType.V2_MOBILEVOIP_CHINESE;
                        break;
                    case "softdialer":
                        Messages.UserAccountMessage.Instance.ieFeedback.m_eApplicationType = Messages.UserAccountMessage.Feedback.EApplicationType.V2_SOFTDIALER;
                        break;
                    case "mobicalls":
                        Messages.UserAccountMessage.Instance.ieFeedback.m_eApplicationType = Messages.UserAccountMessage.Feedback.EApplicationType.V2_MOBICALLS;
                        break;
                    default:
                        throw new Exception("Cannot send feedback form.");
                }
                Messages.UserAccountMessage.Instance.ieFeedback.m_sUserName = username;
                Messages.UserAccountMessage.Instance.ieFeedback.m_sUserFeedBack = description;
                Messages.UserAccountMessage.Instance.ieFeedback.m_eIssueType = issuetype;
                Messages.UserAccountMessage.Instance.ieDeviceIdentifier.Present = true;
                Messages.UserAccountMessage.Instance.ieDeviceIdentifier.m_sDeviceIdentifier = vccb._iMisc.GetDeviceId();
                Messages.UserAccountMessage.Instance.ieDevicePlatformInformation.Present = true;
                Messages.UserAccountMessage.Instance.ieDevicePlatformInformation.m_sVersion = vccb._iMisc.GetOsVersion();
                Messages.UserAccountMessage.Instance.ieDeviceModelInformation.Present = true;
                // Manufacturer and model are joined with a single space into one model string.
                Messages.UserAccountMessage.Instance.ieDeviceModelInformation.m_sModel = vccb._iMisc.GetDeviceManufacturer() + " " + vccb._iMisc.GetDeviceModel();
                Messages.UserAccountMessage.Instance.ieVersionInformation.Present = true;
                Messages.UserAccountMessage.Instance.ieVersionInformation.m_ePlatform = vccb._iMisc.Platform;
                Messages.UserAccountMessage.Instance.ieVersionInformation.m_uiMajor = (uint)vccb.ApplicationMajorVersion;
                Messages.UserAccountMessage.Instance.ieVersionInformation.m_uiMinor = (uint)vccb.ApplicationMinorVersion;
                Messages.UserAccountMessage.Instance.ieVersionInformation.m_uiBuild = (uint)vccb.ApplicationBuildNumber;
                // The application name is sent as the application id exactly as stored, not in the
                // lowered form used by the switch.
                Messages.UserAccountMessage.Instance.ieVersionInformation.m_sApplicationId = vccb.ApplicationName;

                _Connection.Send(Messages.UserAccountMessage.Instance);
            }
        }

        #endregion

        #endregion

        Connection _Connection;
        /// <summary>
        /// Request number of the most recent Start, used to filter replies.
        /// </summary>
        private uint _RequestId;
        /// <summary>
        /// Null when idle or after Cancel; the sending-state handlers check it before calling back.
        /// </summary>
        private ISendFeedback _iSendFeedback;
        private State _State = StateNull.Instance;

        #region Interface to owner

        /// <summary>
        /// The int issue type is cast directly to EIssueType. The request number is taken before
        /// the state is consulted, so every call advances the shared counter. Calling Start while a
        /// request is pending reaches the base Start and throws.
        /// </summary>
        public bool Start(string username, int issuetype, string description, ISendFeedback iSendFeedback)
        {
            using (new CLogTrace())
            {
                _RequestId = _NextRequestId++;
                return _State.Start(this, username, (UserAccountMessage.Feedback.EIssueType)issuetype, description, iSendFeedback);
            }
        }

        /// <summary>
        /// Does nothing while idle; while sending, it only detaches the callback.
        /// </summary>
        public void Cancel()
        {
            using (new CLogTrace())
            {
                _State.Cancel(this);
            }
        }

        #endregion

        // To get nice trace logging of state changes
        private State state
        {
            // Logs old and new state. Assigning the current state again throws, so every
            // transition must go to the other state.
            set
            {
                CLogTrace.TraceFunctionParameter("Old state", _State);
                CLogTrace.TraceFunctionParameter("New state", value);
                if (_State != value)
                {
                    _State = value;
                }
                else
                {
                    throw new Exception("Huh, a statechange without a change...");
                }
            }
            get
            {
                return _State;
            }
        }

        #region CTor

        /// <summary>
        /// Nothing is subscribed here; event handlers are attached per request in StateNull.Start.
        /// </summary>
        public SendFeedback(Connection connection)
        {
            using (new CLogTrace())
            {
                _Connection = connection;
            }
        }

        #endregion
    }
}
