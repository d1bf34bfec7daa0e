/*
 * Runs one phone-number verification round: it sends a code for the stored phone number over the
 * connection and reports the outcome to an IVerifyCode listener. A nested state pattern drives it.
 * StateNull accepts Start, and StateVerifyingCode waits for the result message, a sign-out or
 * Cancel; any event a state does not override throws InvalidOperationException from the base
 * State. Account and connection handlers are attached only while a round is starting or running,
 * and every exit back to StateNull detaches them. On success the account also records the number
 * as verified.
 */
using System;
using System.Text;
using Messages;
using Cynotor.Vccb.Account.Profile;

namespace Cynotor.Vccb.Session.Verification
{
    public class VerifyCode
    {
        /// <summary>
        /// Only stores the collaborators; nothing is subscribed or sent until Start.
        /// </summary>
        public VerifyCode (Connection connection, CAccount account, Cynotor.Vccb.Account.Profile.PhoneNrInfo phonenrinfo)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, ".ctor"))
            {
                _Connection = connection;
                _Account = account;
                _PhoneNrInfo = phonenrinfo;
            }
        }

        private class StateNull : State
        {
            private static StateNull _instance = new StateNull();
            internal static StateNull Instance { get { return _instance; } }

            internal override bool Start (VerifyCode context, Cynotor.Vccb.Account.Profile.PhoneNrInfo phonenrinfo, string code, IVerifyCode iverifycode)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start"))
                {
                    // Handlers are attached before the state check, so the object is already
                    // listening for the result and for a sign-out before the request goes out.
                    context.AddEventHandlers();
                    // AccountState is written only by account_StateChanged. It therefore holds the
                    // last state reported while this object was subscribed, or the enum default if
                    // nothing was ever reported.
                    if (context.AccountState == CAccount.StateChangedEventArgs.StateEnum.SignedIn)
                    {
                        context._IVerifyCode = iverifycode;
                        context.SendVerifyCode(phonenrinfo.PhoneNr, phonenrinfo.PhoneNrType, code);
                        context.state = StateVerifyingCode.Instance;
                        return true;
                    }
                    else
                    {
                        context.RemoveEventHandlers();
                        return false;
                    }
                }
            }

            // A sign-out reported while Start adds the handlers to a signed-out account is
            // ignored; Start then returns false.
            internal override void SignedOut(VerifyCode context)
            {
            }
        }

        private class StateVerifyingCode : State
        {
            private static StateVerifyingCode _instance = new StateVerifyingCode();
            internal static StateVerifyingCode Instance { get { return _instance; } }

            internal override void SignedOut(VerifyCode context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "SignedOut"))
                {
                    // Reports a lost connection with a fixed text, then does the same teardown as
                    // the other exits.
                    context._IVerifyCode.Failed("connection lost");
                    context._IVerifyCode = null;
                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }

            internal override void VerifyCodeSuccess (VerifyCode context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "VerifyCodeSuccess"))
                {
                    // The phone number is marked verified on the account before the listener hears
                    // of the success.
                    context._Account.SetVerified(context._PhoneNrInfo.PhoneNr);
                    // The listener is called before the state returns to StateNull. A Start made
                    // from inside Success or Failed therefore still meets StateVerifyingCode and
                    // throws InvalidOperationException.
                    context._IVerifyCode.Success();
                    context._IVerifyCode = null;
                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }

            internal override void VerifyCodeFailed (VerifyCode context, string error)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "VerifyCodeFailed"))
                {
                    context._IVerifyCode.Failed(error);
                    context._IVerifyCode = null;
                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }

            internal override void Cancel (VerifyCode context)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Cancel"))
                {
                    // Clears the listener without calling it, so a cancelled round reports
                    // nothing.
                    context._IVerifyCode = null;
                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }
        }

        private CAccount.StateChangedEventArgs.StateEnum AccountState;

        private State _State = StateNull.Instance;
        private State state {
            get { return _State; }
            // Setting the state it already has throws, so every transition must move to a
            // different state. StateNull and StateVerifyingCode only ever switch to each other.
            set {
                cynotor.ng.logtrace.TraceFunctionParameter(0, "Old state", _State);
                cynotor.ng.logtrace.TraceFunctionParameter(0, "New state", value);
                if (_State != value)
                {
                    _State = value;
                }
                else
                {
                    throw new Exception("Huh, a statechange without a change...");
                }
            }
        }

        public bool Start (string code, IVerifyCode iverifycode)
        {
            bool s;
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start"))
            {
                // The result depends on the current state. StateNull returns whether the request
                // was sent; StateVerifyingCode throws InvalidOperationException because a round is
                // already running.
                s = _State.Start(this, _PhoneNrInfo, code, iverifycode);
            }
            return s;
        }

        public void Cancel()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Cancel"))
            {
                // Throws InvalidOperationException in StateNull, where no round is running.
                _State.Cancel(this);
            }
        }

        private void account_StateChanged (object sender, CAccount.StateChangedEventArgs e)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "account_StateChanged"))
            {
                // Only the Null account state counts as a sign-out; any other change is just
                // recorded for the next Start.
                AccountState = e.NewState;
                if (e.NewState == CAccount.StateChangedEventArgs.StateEnum.Null)
                {
                    _State.SignedOut(this);
                }
            }
        }

        private void _Connection_Message (object sender, MessageEventArgs e)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "_Connection_Message"))
            {
                // Messages that are not user account messages, that lack a type, or that have
                // another type are ignored.
                if (e.UserAccountMessage != null)
                {
                    if (e.UserAccountMessage.ieMessageType.Present)
                    {
                        switch (e.UserAccountMessage.ieMessageType.m_eMessageType.Value)
                        {
                            case UserAccountMessage.EMessageType.eVERIFY_CURRENT_PHONE_NR_RESULT:
                            {
                                if (e.UserAccountMessage.ieResult.Present)
                                {
                                    if (e.UserAccountMessage.ieResult.m_bSuccess)
                                    {
                                        _State.VerifyCodeSuccess(this);
                                    }
                                    else
                                    {
                                        _State.VerifyCodeFailed(this, Convert(e.UserAccountMessage.ieResult.m_eError));
                                    }
                                }
                                else
                                {
                                    // A result message without its result element is thrown as an
                                    // exception rather than reported to the listener.
                                    throw new Exception("Result is not present");
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void AddEventHandlers()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "AddEventHandlers"))
            {
                _Account.StateChanged += new CAccount.StateChangedEventHandler(account_StateChanged);
                _Connection.MessageEvent += new MessageEventHandler(_Connection_Message);
            }
        }

        private void RemoveEventHandlers()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "RemoveEventHandlers"))
            {
                // The new delegates equal the ones that were added, because delegates with the
                // same target and method compare equal, so these lines detach them.
                _Account.StateChanged -= new CAccount.StateChangedEventHandler(account_StateChanged);
                _Connection.MessageEvent -= new MessageEventHandler(_Connection_Message);
            }
        }

        private void SendVerifyCode (string phonenr, Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType phonenrtype, string code)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "SendVerifyCode"))
            {
                // UserAccountMessage.Instance is shared, so it is cleared first to drop fields
                // left over from any earlier message.
                UserAccountMessage.Instance.Clear();
                UserAccountMessage.Instance.ieMessageType.Present = true;
                UserAccountMessage.Instance.ieMessageType.m_eMessageType.Value = UserAccountMessage.EMessageType.eVERIFY_CURRENT_PHONE_NR;
                UserAccountMessage.Instance.iePhoneNrs[0].m_sPhoneNr = phonenr;
                UserAccountMessage.Instance.iePhoneNrs[0].m_ePhoneNrType = phonenrtype.Convert();
                UserAccountMessage.Instance.ieVerificationCode.Present = true;
                UserAccountMessage.Instance.ieVerificationCode.m_sVerificationCode = code;
                _Connection.Send(UserAccountMessage.Instance);
            }
        }

        private string Convert (UserAccountMessage.EError error)
        {
            // Only an incorrect code gets its own text; every other error maps to the generic
            // text.
            switch (error)
            {
                case UserAccountMessage.EError.eVERIFICATION_CODE_INCORRECT: return "verification code incorrect";
                default: return "an unknown error occured";
            }
        }

        public Cynotor.Vccb.Account.Profile.PhoneNrInfo _PhoneNrInfo {
            get;
            private set;
        }

        private IVerifyCode _IVerifyCode;
        private Connection _Connection;
        private CAccount _Account;

        private abstract class State
        {
            internal virtual bool Start (VerifyCode context, Cynotor.Vccb.Account.Profile.PhoneNrInfo phonenrinfo, string code, IVerifyCode iverifycode) { throw new InvalidOperationException(); }
            internal virtual void Cancel (VerifyCode context) { throw new InvalidOperationException(); }
            internal virtual void SignedOut (VerifyCode context) { throw new InvalidOperationException(); }
            internal virtual void VerifyCodeSuccess (VerifyCode context) { throw new InvalidOperationException(); }
            internal virtual void VerifyCodeFailed (VerifyCode context, string error) { throw new InvalidOperationException(); }
        }

        public interface IVerifyCode
        {
            void Success();
            void Failed (string error);
        }
    }
}
