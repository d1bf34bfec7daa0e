/*
 * Asks the backend to start verification of one phone number and relays progress, success or
 * failure to an IRequestCode callback. The number is fixed at construction, and Start passes it to
 * the idle state. The idle state subscribes to account and connection events and, only when the
 * cached account state is SignedIn, sends a verify-start request and moves to the requesting
 * state. Start indications report progress without ending the request. A stop indication, a
 * sign-out or Cancel ends it, clears the callback, unsubscribes and returns to idle. Convert turns
 * the error code of a failed stop indication into a short text.
 */
using System;
using System.Text;
using Messages;
using Cynotor.Ng.LogTrace;
using Cynotor.Vccb.Account.Profile;

namespace Cynotor.Vccb.Session.Verification
{
    /// <summary>
    /// This class communicates with the backend to request a verification code for the provided
    /// telephone number.
    /// Used by the application to register itself at the server.
    /// </summary>
    public class RequestCode
    {
        #region Global state management

        // This is the psc part that will take care of the state
        private abstract class State
        {
            /// <summary>
            /// Unoverridden events throw NotImplementedException. The idle state overrides only
            /// Start and SignedOut, so calling Cancel while idle throws.
            /// </summary>
            internal virtual bool Start( RequestCode context, PhoneNrInfo phonenrinfo, IRequestCode irequestcode )
            {
                throw new System.NotImplementedException();
            }

            internal virtual void Cancel(RequestCode context)
            {
                throw new System.NotImplementedException();
            }

            internal virtual void SignedOut(RequestCode context)
            {
                throw new System.NotImplementedException();
            }

            internal virtual void RequestCodeProgress(RequestCode context)
            {
                throw new System.NotImplementedException();
            }

            internal virtual void RequestCodeSuccess(RequestCode context)
            {
                throw new System.NotImplementedException();
            }

            internal virtual void RequestCodeFailed(RequestCode context, string error)
            {
                throw new System.NotImplementedException();
            }
        }

        #region StateNull

        private class StateNull : State
        {
            static private readonly StateNull _instance = new StateNull();
            static internal StateNull Instance { get { return _instance; } }

            internal override bool Start( RequestCode context, PhoneNrInfo phonenrinfo, IRequestCode irequestcode )
            {
                using (new CLogTrace())
                {
                    // Handlers are attached first. AccountState is written only by
                    // account_StateChanged, so it reflects only events seen while subscribed. When
                    // the account is not signed in, the handlers are removed again and false is
                    // returned.
                    context.AddEventHandlers();

                    if (context.AccountState == CAccount.StateChangedEventArgs.StateEnum.SignedIn)
                    {
                        // The callback is set before the send, because the requesting-state
                        // handlers use it without null checks.
                        context._IRequestCode = irequestcode;
                        // Only the number and its type are taken from the PhoneNrInfo.
                        context.SendVerifyRequest(phonenrinfo.PhoneNr, phonenrinfo.PhoneNrType);
                        // The setter throws on a same-state assignment, so this transition is
                        // valid only from StateNull.
                        context.state = StateRequestingCode.Instance;
                        return true;
                    }
                    context.RemoveEventHandlers();
                    return false;
                }
            }

            // A sign-out reported while Start adds the handlers to a signed-out account is
            // ignored; Start then returns false.
            internal override void SignedOut(RequestCode context)
            {
            }
        }

        #endregion

        #region StateRequestingCode

        private class StateRequestingCode : State
        {
            static private readonly StateRequestingCode _instance = new StateRequestingCode();
            static internal StateRequestingCode Instance { get { return _instance; } }

            /// <summary>
            /// A sign-out while waiting is reported to the caller as "connection lost" and ends the
            /// request.
            /// </summary>
            internal override void SignedOut(RequestCode context)
            {
                using (new CLogTrace())
                {
                    using (new CLogTrace())
                    {
                        context._IRequestCode.Failed("connection lost");
                        context._IRequestCode = null;

                        context.RemoveEventHandlers();
                        context.state = StateNull.Instance;
                    }
                }
            }

            /// <summary>
            /// Progress leaves the callback and state in place, so it can repeat for each start
            /// indication before the final stop indication.
            /// </summary>
            internal override void RequestCodeProgress(RequestCode context)
            {
                using (new CLogTrace())
                {
                    context._IRequestCode.Progress();
                }
            }

            internal override void RequestCodeSuccess(RequestCode context)
            {
                using (new CLogTrace())
                {
                    context._IRequestCode.Success();
                    context._IRequestCode = null;

                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }

            internal override void RequestCodeFailed(RequestCode context, string error)
            {
                using (new CLogTrace())
                {
                    // The text comes from Convert; for example, V2_VERIFY_NO_ANSWER arrives here
                    // as "no answer".
                    context._IRequestCode.Failed(error);
                    context._IRequestCode = null;

                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }

            /// <summary>
            /// Cancel fully ends the request: no callback is made, and a later stop indication is
            /// not seen because the handlers are removed.
            /// </summary>
            internal override void Cancel(RequestCode context)
            {
                using (new CLogTrace())
                {
                    context._IRequestCode = null;

                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }
        }

        #endregion

        #endregion

        #region Callbacks

        /// <summary>
        /// Caches each reported state for StateNull.Start; only a change to Null is treated as a
        /// sign-out.
        /// </summary>
        void account_StateChanged(object sender, CAccount.StateChangedEventArgs e)
        {
            using (new CLogTrace())
            {
                AccountState = e.NewState;
                if (e.NewState == CAccount.StateChangedEventArgs.StateEnum.Null)
                {
                    _State.SignedOut(this);
                }
            }
        }

        /// <summary>
        /// Messages are not matched to a request number, so any verify start or stop indication
        /// arriving while subscribed is taken as belonging to this request.
        /// </summary>
        void _Connection_Message(object sender, MessageEventArgs e)
        {
            using (new CLogTrace())
            {
                if (e.UserAccountMessage != null)
                {
                    if (e.UserAccountMessage.ieMessageType.Present)
                    {
                        switch (e.UserAccountMessage.ieMessageType.m_eMessageType.Value)
                        {
                            case UserAccountMessage.EMessageType.V2_BE_FE_VERIFY_START_IND:
                                {
                                    if (e.UserAccountMessage.ieResult.Present)
                                    {
                                        _State.RequestCodeProgress(this);
                                    }
                                    else
                                    {
                                        // A start indication without a result throws out of the
                                        // event handler instead of reaching the state.
                                        throw new Exception("Result is not present");
                                    }
                                    break;
                                }
                            case UserAccountMessage.EMessageType.V2_BE_FE_VERIFY_STOP_IND:
                                {
                                    if (e.UserAccountMessage.ieResult.Present)
                                    {
                                        if ((bool)e.UserAccountMessage.ieResult.m_bSuccess)
                                        {
                                            _State.RequestCodeSuccess(this);
                                        }
                                        else
                                        {
                                            _State.RequestCodeFailed(this, Convert(e.UserAccountMessage.ieResult.m_eError));
                                        }
                                    }
                                    else
                                    {
                                        // The same applies to a stop indication without a result:
                                        // nothing is reported to the callback, and the request
                                        // stays pending.
                                        throw new Exception("Result is not present");
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
        }

        #endregion

        #region RegisterClient

        void AddEventHandlers()
        {
            using (new CLogTrace())
            {
                // Paired with RemoveEventHandlers. Both build delegates over the same methods, so
                // -= removes what += added.
                _Account.StateChanged += new CAccount.StateChangedEventHandler(account_StateChanged);
                _Connection.MessageEvent += new MessageEventHandler(_Connection_Message);
            }
        }

        void RemoveEventHandlers()
        {
            using (new CLogTrace())
            {
                _Account.StateChanged -= new CAccount.StateChangedEventHandler(account_StateChanged);
                _Connection.MessageEvent -= new MessageEventHandler(_Connection_Message);
            }
        }

        #endregion

        #region Methods

        #region SendRequest

        /// <summary>
        /// SendVerifyRequest, sends a request to the backend and wait for the result.
        /// </summary>
        void SendVerifyRequest(string phonenr, PhoneNrInfo.EPhoneNrType phonenrtype)
        {
            using (new CLogTrace())
            {
                // Uses the shared UserAccountMessage.Instance. Clear drops fields from any earlier
                // request, so only slot 0 of the phone list carries data.
                Messages.UserAccountMessage.Instance.Clear();
                Messages.UserAccountMessage.Instance.ieMessageType.Present = true;
                Messages.UserAccountMessage.Instance.ieMessageType.m_eMessageType.Value = UserAccountMessage.EMessageType.V2_BE_FE_VERIFY_START_REQ;
                Messages.UserAccountMessage.Instance.iePhoneNrs[0].m_sPhoneNr = phonenr;
                // This Convert is called on the phone number type value, not the private
                // error-text Convert below.
                Messages.UserAccountMessage.Instance.iePhoneNrs[0].m_ePhoneNrType = phonenrtype.Convert();

                _Connection.Send(Messages.UserAccountMessage.Instance);
            }
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Maps verify and SMS error codes to short lower-case texts; any code not listed becomes
        /// "an unknown error occured".
        /// </summary>
        private string Convert(UserAccountMessage.EError error)
        {
            switch (error)
            {
                case UserAccountMessage.EError.V2_VERIFY_FAILED:
                    return "dialing failed";
                case UserAccountMessage.EError.V2_VERIFY_NO_ANSWER:
                    return "no answer";
                case UserAccountMessage.EError.V2_VERIFY_NUMBER_BUSY:
                    return "the number was busy";
                case UserAccountMessage.EError.V2_VERIFY_TOO_MANY_ATTEMPTS:
                    return "too many attempts";
                case UserAccountMessage.EError.V2_VERIFY_MOBILE_ONLY:
                    return "invalid telephone number";
                case UserAccountMessage.EError.V2_SMS_SENDING_FAILED:
                    return "sending SMS failed";
                case UserAccountMessage.EError.V2_VERIFY_HANGUP:
                    return "you hung up prematurely";
                default:
                    return "an unknown error occured";
            }
        }
        #endregion

        #endregion

        #region CTor

        /// <summary>
        /// Stores the number to verify; nothing is sent or subscribed until Start.
        /// </summary>
        public RequestCode(Connection connection, CAccount account, PhoneNrInfo phonenrinfo)
        {
            using (new CLogTrace())
            {
                _Connection = connection;
                _Account = account;
                _PhoneNrInfo = phonenrinfo;
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// _PhonenrInfo contains the phonenr to verify.
        /// </summary>
        public PhoneNrInfo _PhoneNrInfo { get; private set; }

        /// <summary>
        /// Holds the enum default until a StateChanged event arrives while subscribed.
        /// </summary>
        private CAccount.StateChangedEventArgs.StateEnum AccountState;
        private IRequestCode _IRequestCode;
        private Connection _Connection;
        private Cynotor.Vccb.CAccount _Account;
        private State _State = StateNull.Instance;

        /// <summary>
        /// Returns false when the account is not signed in. While a request is pending, it reaches
        /// the base Start and throws.
        /// </summary>
        public bool Start(IRequestCode irequestcode)
        {
            using (new CLogTrace())
            {
                return _State.Start(this, _PhoneNrInfo, irequestcode);
            }
        }

        /// <summary>
        /// Ends a pending request silently; while idle, it throws NotImplementedException from the
        /// base state.
        /// </summary>
        public void Cancel()
        {
            using (new CLogTrace())
            {
                _State.Cancel(this);
            }
        }

        #endregion

        public interface IRequestCode
        {
            /// <summary>
            /// Called for each start indication that carries a result, possibly several times
            /// before Success or Failed.
            /// </summary>
            void Progress();
            void Success();
            void Failed(string error);
        }

        // To get nice trace logging of state changes
        private State state
        {
            // Logs each transition. Assigning the current state again throws, so each handler must
            // switch between the two states.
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
    }
}
