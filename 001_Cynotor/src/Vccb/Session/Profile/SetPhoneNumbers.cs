/*
 * Sends the signed-in client's phone number list to the backend and reports the outcome through an
 * ISetPhoneNumbers callback. Start hands the call to the current state object. The idle state
 * subscribes to account and connection events, sends the request only when the cached account
 * state is SignedIn, and moves to the sending state. In the sending state, a backend reply or a
 * sign-out calls the callback once, clears it, unsubscribes and returns to idle, and only then can
 * a new Start succeed. Both states are shared singletons, so all per-request data lives on the
 * SetPhoneNumbers instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cynotor.Ng.LogTrace;
using Messages;
using Cynotor.Vccb.Account.Profile;

namespace Cynotor.Vccb.Session.Profile
{
    /// <summary>
    /// This class will set the phonenumbers of the logged in client in the backend.
    /// </summary>
    public class SetPhoneNumbers
    {
        #region ISetPhoneNumbers

        // This iface will be used to communicate the results of this class to the caller.
        public interface ISetPhoneNumbers
        {
            /// <summary>
            /// Receives the list the backend sent back, which has already been stored on the
            /// account as PhoneNrs before this call.
            /// </summary>
            void Success(PhonenumberList phonenumberlist);
            void Failed(string Error);
        }

        #endregion

        #region Global state management

        // This is the psc part that will take care of the state
        abstract private class State
        {
            /// <summary>
            /// Each event defaults to throwing NotImplementedException, so an event that a state
            /// does not override throws. The idle state overrides only Start and SignedOut; the
            /// sending state overrides only the two reply events and SignedOut.
            /// </summary>
            internal virtual bool Start( SetPhoneNumbers context, PhonenumberList phonenumberlist, ISetPhoneNumbers iSetPhoneNumbers )
            {
                throw new System.NotImplementedException();
            }

            internal virtual void StorageSuccess(SetPhoneNumbers context, PhonenumberList phonenumberlist)
            {
                throw new System.NotImplementedException();
            }

            internal virtual void StorageFailed(SetPhoneNumbers context, string Error)
            {
                throw new System.NotImplementedException();
            }

            internal virtual void SignedOut(SetPhoneNumbers context)
            {
                throw new System.NotImplementedException();
            }
        }

        #region StateNull

        private class StateNull : State
        {
            /// <summary>
            /// There is one shared instance: the states hold no fields and act only on the context
            /// passed in, so this instance serves every SetPhoneNumbers object.
            /// </summary>
            static private readonly StateNull _instance = new StateNull();
            static internal StateNull Instance { get { return _instance; } }

            internal override bool Start(SetPhoneNumbers context, PhonenumberList phonenumberlist, ISetPhoneNumbers iSetPhoneNumbers)
            {
                using (new CLogTrace())
                {
                    // Handlers are attached before the check. AccountState is written only by the
                    // StateChanged handler, so it reflects only events seen while subscribed. If
                    // the account is not signed in, the handlers are removed again and Start
                    // returns false, leaving the callback and state untouched.
                    context.AddEventHandlers();

                    if (context.AccountState == CAccount.StateChangedEventArgs.StateEnum.SignedIn)
                    {
                        // The callback is stored before the request goes out, because every
                        // sending-state handler dereferences it without a null check.
                        context._iSetPhoneNumbers = iSetPhoneNumbers;
                        context.SendSetPhoneNumbersRequest(phonenumberlist);
                        // The state changes after the send. The setter throws if the new state
                        // equals the current one, so this transition is valid only from StateNull.
                        context.state = StateSendingRequest.Instance;
                        return true;
                    }
                    context.RemoveEventHandlers();
                    return false;
                }
            }

            /// <summary>
            /// Overridden as a no-op so that a sign-out event seen while idle does not fall through
            /// to the throwing base method.
            /// </summary>
            internal override void SignedOut(SetPhoneNumbers context)
            {
                using (new CLogTrace())
                {
                    // We don't need to do anything here
                    // do not change state here
                }
            }
        }

        #endregion

        #region StateSendingRequest

        private class StateSendingRequest : State
        {
            static private readonly StateSendingRequest _instance = new StateSendingRequest();
            static internal StateSendingRequest Instance { get { return _instance; } }

            internal override void StorageFailed(SetPhoneNumbers context, string Error)
            {
                using (new CLogTrace())
                {
                    // The callback runs first, while the object is still in StateSendingRequest,
                    // so a Start call made from inside it reaches the base Start and throws. Only
                    // after the callback are the field cleared, the handlers removed and the state
                    // returned to idle.
                    context._iSetPhoneNumbers.Failed(Error);
                    context._iSetPhoneNumbers = null;

                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }

            internal override void StorageSuccess(SetPhoneNumbers context, PhonenumberList phonenumberlist)
            {
                using (new CLogTrace())
                {
                    if (phonenumberlist.Count >= 0)
                    {
                        // The account's list is replaced before Success is called, so the callback
                        // already sees the updated account.
                        context._Account.PhoneNrs = phonenumberlist;
                        context._iSetPhoneNumbers.Success(phonenumberlist);
                    }
                    else
                    {
                        context._iSetPhoneNumbers.Failed("The number could not be added, did you forget the international access code?");
                    }

                    context._iSetPhoneNumbers = null;

                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }

            internal override void SignedOut(SetPhoneNumbers context)
            {
                using (new CLogTrace())
                {
                    // A sign-out ends the pending request as a failure. A reply arriving later is
                    // not seen, because the handlers are removed here.
                    context._iSetPhoneNumbers.Failed("You where signed out while storing the numbers, please sign in again");
                    context._iSetPhoneNumbers = null;

                    context.RemoveEventHandlers();
                    context.state = StateNull.Instance;
                }
            }
        }

        #endregion

        #endregion

        #region Callbacks

        /// <summary>
        /// Caches every reported state for StateNull.Start. Only the Null state is passed on as a
        /// sign-out, so other transitions do not end a pending request.
        /// </summary>
        void _Account_StateChanged(object sender, CAccount.StateChangedEventArgs e)
        {
            AccountState = e.NewState;
            if (e.NewState == CAccount.StateChangedEventArgs.StateEnum.Null)
            {
                _State.SignedOut(this);
            }
        }

        /// <summary>
        /// Handles only V2_BE_FE_SET_PHONE_NR_REQ replies; other types, and messages without a
        /// user-account part, are ignored. Replies are not matched to a request number, so any such
        /// message arriving while subscribed is taken as the reply.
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
                            case UserAccountMessage.EMessageType.V2_BE_FE_SET_PHONE_NR_REQ:
                                {
                                    // Option not present when the device is delete as a whole
                                    if (e.UserAccountMessage.ieResult.Present)
                                    {
                                        if ((bool)e.UserAccountMessage.ieResult.m_bSuccess)
                                        {
                                            _State.StorageSuccess(this, e.UserAccountMessage.iePhoneNrInfo);
                                        }
                                        else
                                        {
                                            // The error enum is shown as its integer value; for
                                            // example, an error value of 4 yields "Unable to store
                                            // the number (error 4)".
                                            _State.StorageFailed(this, string.Format("Unable to store the number (error {0})", Convert.ToInt32(e.UserAccountMessage.ieResult.m_eError.Value)));
                                        }
                                    }
                                    else
                                    {
                                        // A reply without a result is handled as success, using
                                        // whatever phone list the message carries.
                                        _State.StorageSuccess(this, e.UserAccountMessage.iePhoneNrInfo);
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
                // Each subscription wraps the same instance method in a new delegate. The -= in
                // RemoveEventHandlers matches delegates by target and method, so the pair cancels
                // out.
                _Account.StateChanged += new CAccount.StateChangedEventHandler(_Account_StateChanged);
                _Connection.MessageEvent += new MessageEventHandler(_Connection_Message);
            }
        }

        void RemoveEventHandlers()
        {
            using (new CLogTrace())
            {
                _Account.StateChanged -= new CAccount.StateChangedEventHandler(_Account_StateChanged);
                _Connection.MessageEvent -= new MessageEventHandler(_Connection_Message);
            }
        }

        #endregion

        #region Methods

        #region SendRequest

        /// <summary>
        /// SendSetPhoneNumberRequest, sends a request to the backend and wait for the result.
        /// </summary>
        void SendSetPhoneNumbersRequest(List<PhoneNrInfo> phonenrs)
        {
            using (new CLogTrace())
            {
                int i = 0;

                // UserAccountMessage.Instance is one shared message object. Clearing it first
                // ensures fields set by an earlier request are not sent again.
                UserAccountMessage.Instance.Clear();
                UserAccountMessage.Instance.ieMessageType.Present = true;
                UserAccountMessage.Instance.ieMessageType.m_eMessageType.Value = UserAccountMessage.EMessageType.V2_BE_FE_SET_PHONE_NR_REQ;

                // Entries go into slots 0 upward in list order, and the loop after this one blanks
                // the rest up to slot 4. For example, two numbers fill slots 0 and 1, and slots 2
                // to 4 get an empty number with type Unspecified.
                foreach(PhoneNrInfo phonenr in phonenrs)
                {
                    UserAccountMessage.Instance.iePhoneNrs[i].m_sPhoneNr = phonenr.PhoneNr;
                    UserAccountMessage.Instance.iePhoneNrs[i].m_ePhoneNrType = phonenr.PhoneNrType.Convert();
                    i++;
                }

                // Set unused ones to empty
                for (int y = i; y < 5; y++)
                {
                    UserAccountMessage.Instance.iePhoneNrs[y].m_sPhoneNr = "";
                    UserAccountMessage.Instance.iePhoneNrs[y].m_ePhoneNrType = UserAccountMessage.VoipClientContact.EPhoneNrType.Unspecified;
                }

                // Only the request is sent here; the result arrives later through
                // _Connection_Message and the current state.
                _Connection.Send(UserAccountMessage.Instance);
            }
        }

        #endregion

        #endregion

        #region CTor

        /// <summary>
        /// Only stores the collaborators; no events are subscribed until Start.
        /// </summary>
        public SetPhoneNumbers(Connection connection, Cynotor.Vccb.CAccount account)
        {
            using (new CLogTrace())
            {
                _Connection = connection;
                _Account = account;
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// The last account state seen by _Account_StateChanged. It holds the enum default until a
        /// StateChanged event arrives while subscribed.
        /// </summary>
        private Cynotor.Vccb.CAccount.StateChangedEventArgs.StateEnum AccountState;
        private Connection _Connection;
        private Cynotor.Vccb.CAccount _Account;
        private ISetPhoneNumbers _iSetPhoneNumbers;
        private State _State = StateNull.Instance;
        #endregion

        #region Interface to owner

        /// <summary>
        /// Returns false when the account is not signed in. Calling it while a request is pending
        /// reaches the base Start and throws NotImplementedException.
        /// </summary>
        public bool Start(PhonenumberList phonenumberlist, ISetPhoneNumbers iSetPhoneNumbers)
        {
            using (new CLogTrace())
            {
                return _State.Start(this, phonenumberlist, iSetPhoneNumbers);
            }
        }

        #endregion

        // To get nice trace logging of state changes
        private State state
        {
            // Every transition is logged, and assigning the current state again throws, so each
            // handler must move to a different state.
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
