/*
 * Creates a user account on the server using a small state machine. Start, called from idle, first
 * logs off any logged-on account and connects if needed, then sends a CREATE_USER_REQUEST.
 * Connection events and server messages reach handlers attached in Start, which forward them to
 * the current state object; that object does the next step and picks the next state. A reported
 * failure calls Failed on the caller's ICreateNewUser. A positive response calls Success and then
 * logs the new user on. Both outcomes detach the handlers and return to StateNull, ready for
 * another Start.
 */
namespace Cynotor.Vccb.Session.Account
{
  using Cynotor.Ng.LogTrace;
  using System;

  public class CreateNewUser
  {
    /// <summary>
    /// Delegates to the current state. Only StateNull overrides Start, so calling it again before
    /// the flow returns to idle throws NotImplementedException from the base State. From idle it
    /// returns true in all three branches, and the outcome arrives later through iCreateNewUser.
    /// </summary>
    public bool Start(NewUser newuser, ICreateNewUser iCreateNewUser)
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        return _State.Start(this, newuser, iCreateNewUser);
      }
    }

    /// <summary>
    /// Starts at the shared StateNull singleton. Event handlers dispatch on this field directly,
    /// while transitions go through the state property.
    /// </summary>
    private State _State = StateNull.Instance;

    /// <summary>
    /// Each transition is traced with the old and new state, and assigning the state that is
    /// already current throws, so every transition must name a different state. Example:
    /// StateNull.Start sets StateAccountLogoff, and AccountLogoffSuccess then sets
    /// StateCreateNewUser or StateConnection, which are two distinct assignments.
    /// </summary>
    private State state { get { return _State; } set { cynotor.ng.logtrace.TraceFunctionParameter((int)TraceGroupEnum.SessionFunctionEntry, "Old state", _State); cynotor.ng.logtrace.TraceFunctionParameter((int)TraceGroupEnum.SessionFunctionEntry, "New state", value); if (_State != value) { _State = value; } else { throw new System.Exception("Huh, a statechange without a change..."); }; } }

    /// <summary>
    /// Outcome callback: a terminal transition calls Success or Failed on it once, then clears the
    /// reference.
    /// </summary>
    public interface ICreateNewUser
    {
      void Success();
      void Failed(string Error);
    }

    private ICreateNewUser _iCreateNewUser = null;

    /// <summary>
    /// Stored by Start; read by Create to fill the request and, after success, by Logon.
    /// </summary>
    private NewUser _NewUser;

    public CreateNewUser()
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
      }
    }

    /// <summary>
    /// Base for the singleton states. A handler that a concrete state does not override throws
    /// NotImplementedException, so an event arriving in a state that does not handle it surfaces as
    /// an exception. States hold no data of their own; everything they change lives on the context
    /// passed in.
    /// </summary>
    private abstract class State
    {
      internal virtual bool Start(CreateNewUser context, NewUser newuser, ICreateNewUser iCreateNewUser)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void ConnectionSuccess(CreateNewUser context)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void ConnectionFailed(CreateNewUser context, string Error)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void AccountLogoffSuccess(CreateNewUser context)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void AccountLogoffFailed(CreateNewUser context, string Error)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void CreateNewUserSuccess(CreateNewUser context)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void CreateNewUserFailed(CreateNewUser context, string Error)
      {
        throw new System.NotImplementedException();
      }
    }

    /// <summary>
    /// Idle state and the end state of every completed flow.
    /// </summary>
    private class StateNull : State
    {
      internal static StateNull Instance { get { return _instance; } }
      private static StateNull _instance = new StateNull();
      /// <summary>
      /// Handlers are attached first. The user and callback are stored before any branch, because
      /// Create reads _NewUser.
      /// </summary>
      internal override bool Start(CreateNewUser context, NewUser newuser, ICreateNewUser iCreateNewUser)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context.AddEventHandlers();
          context._NewUser = newuser;
          context._iCreateNewUser = iCreateNewUser;
          // A logged-on account is logged off before the new user is created.
          if (vccb.account.IsLoggedOn) {
            context.Logoff();
            // The state is set before the call so that the call dispatches to StateAccountLogoff
            // rather than to the throwing base method.
            context.state = StateAccountLogoff.Instance;
            // The account has logged off (and dropped the connection) when Logoff returns.
            context._State.AccountLogoffSuccess(context);
            return true;
          } else if (vccb.connection.IsConnected) {
            // Connected but not logged on: the request goes out now, and the state waits for
            // CREATE_USER_RESPONSE.
            context.Create();
            context.state = StateCreateNewUser.Instance;
            return true;
          } else {
            // No connection: one is started, and Connection_Connected or a connect error drives
            // StateConnection.
            context.Connect();
            context.state = StateConnection.Instance;
            return true;
          }
        }
      }
    }

    /// <summary>
    /// Waits for the connection started by Connect.
    /// </summary>
    private class StateConnection : State
    {
      internal static StateConnection Instance { get { return _instance; } }
      private static StateConnection _instance = new StateConnection();
      /// <summary>
      /// A connect error or disconnect ends the flow: report Failed, clear the callback, detach
      /// handlers, return to idle.
      /// </summary>
      internal override void ConnectionFailed(CreateNewUser context, string Error)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context._iCreateNewUser.Failed(Error);
          context._iCreateNewUser = null;
          context.RemoveEventHandlers();
          context.state = StateNull.Instance;
        }
      }
      /// <summary>
      /// Once connected, a logged-on account is logged off first, the same path as in
      /// StateNull.Start; otherwise the create request is sent.
      /// </summary>
      internal override void ConnectionSuccess(CreateNewUser context)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          if (vccb.account.IsLoggedOn) {
            context.Logoff();
            context.state = StateAccountLogoff.Instance;
            context._State.AccountLogoffSuccess(context);
          } else {
            context.Create();
            context.state = StateCreateNewUser.Instance;
          }
        }
      }
    }

    /// <summary>
    /// Passed through at once: both places that enter it call AccountLogoffSuccess immediately
    /// after setting it.
    /// </summary>
    private class StateAccountLogoff : State
    {
      internal static StateAccountLogoff Instance { get { return _instance; } }
      private static StateAccountLogoff _instance = new StateAccountLogoff();
      internal override void AccountLogoffFailed(CreateNewUser context, string Error)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context._iCreateNewUser.Failed(Error);
          context._iCreateNewUser = null;
          context.RemoveEventHandlers();
          context.state = StateNull.Instance;
        }
      }
      internal override void AccountLogoffSuccess(CreateNewUser context)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          // The connection is checked again after the logoff. If it is still up, the request is
          // sent directly; otherwise the flow reconnects and continues through StateConnection.
          if (vccb.connection.IsConnected) {
            context.Create();
            context.state = StateCreateNewUser.Instance;
          } else {
            context.Connect();
            context.state = StateConnection.Instance;
          }
        }
      }
    }

    /// <summary>
    /// Waits for CREATE_USER_RESPONSE after Create has sent the request.
    /// </summary>
    private class StateCreateNewUser : State
    {
      internal static StateCreateNewUser Instance { get { return _instance; } }
      private static StateCreateNewUser _instance = new StateCreateNewUser();
      internal override void CreateNewUserFailed(CreateNewUser context, string Error)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context._iCreateNewUser.Failed(Error);
          context._iCreateNewUser = null;
          context.RemoveEventHandlers();
          context.state = StateNull.Instance;
        }
      }
      /// <summary>
      /// Success is reported and the handlers detached before Logon, so events raised by the logon
      /// are not routed into this machine. The state then returns to idle.
      /// </summary>
      internal override void CreateNewUserSuccess(CreateNewUser context)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context._iCreateNewUser.Success();
          context._iCreateNewUser = null;
          context.RemoveEventHandlers();
          // Logon new user...
          context.Logon();
          context.state = StateNull.Instance;
        }
      }
      /// <summary>
      /// A connect error or disconnect while the state waits for the response fails the flow the
      /// same way a negative response does.
      /// </summary>
      internal override void ConnectionFailed(CreateNewUser context, string Error)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context._iCreateNewUser.Failed(Error);
          context._iCreateNewUser = null;
          context.RemoveEventHandlers();
          context.state = StateNull.Instance;
        }
      }
    }

    /// <summary>
    /// Passes the socket error text from the event as the failure reason.
    /// </summary>
    private void Connection_ConnectError(object sender, Connection.ConnectErrorEventArgs e)
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        _State.ConnectionFailed(this, e.SocketError);
      }
    }

    private void Connection_Connected(object sender, EventArgs e)
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        _State.ConnectionSuccess(this);
      }
    }

    private void Connection_Disconnected(object sender, EventArgs e)
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        // A disconnect counts as a failure with the fixed reason "Disconnected".
        _State.ConnectionFailed(this, "Disconnected");
      }
    }

    /// <summary>
    /// Only CREATE_USER_RESPONSE is acted on. Messages with no user account part, or of any other
    /// type, are ignored.
    /// </summary>
    private void Connection_Message(object sender, MessageEventArgs e)
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        if ((e.UserAccountMessage != null) && e.UserAccountMessage.ieMessageType.Present) {
          switch (e.UserAccountMessage.ieMessageType.m_eMessageType.Value) {
            case Messages.UserAccountMessage.EMessageType.CREATE_USER_RESPONSE: {
                // Success requires the response element to be present and equal to eOk.
                if (e.UserAccountMessage.ieUserResponse.Present &&
                    (e.UserAccountMessage.ieUserResponse.m_eResponse.Value == Messages.UserAccountMessage.UserResponse.EResponse.eOk)) {
                  _State.CreateNewUserSuccess(this);
                } else {
                  // Anything else fails with the numeric response value, e.g. a response whose
                  // enum value is 3 gives "error 3".
                  _State.CreateNewUserFailed(this, string.Format("error {0}", Convert.ToInt32(e.UserAccountMessage.ieUserResponse.m_eResponse.Value)));
                }
              }
              break;
          }
        }
      }
    }

    /// <summary>
    /// Attached in Start and detached at each terminal transition. The -= calls remove the matching
    /// handlers because delegates for the same method on the same instance compare equal.
    /// </summary>
    private void AddEventHandlers()
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        vccb.connection.ConnectErrorEvent += new Connection.ConnectErrorEventHandler(Connection_ConnectError);
        vccb.connection.ConnectedEvent += new EventHandler(Connection_Connected);
        vccb.connection.DisconnectedEvent += new EventHandler(Connection_Disconnected);
        vccb.connection.MessageEvent += new MessageEventHandler(Connection_Message);
      }
    }

    private void RemoveEventHandlers()
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        vccb.connection.ConnectErrorEvent -= new Connection.ConnectErrorEventHandler(Connection_ConnectError);
        vccb.connection.ConnectedEvent -= new EventHandler(Connection_Connected);
        vccb.connection.DisconnectedEvent -= new EventHandler(Connection_Disconnected);
        vccb.connection.MessageEvent -= new MessageEventHandler(Connection_Message);
      }
    }

    /// <summary>
    /// Connection start, logoff, logon and sends all run under the shared synchronization lock.
    /// </summary>
    private void Connect()
    {
      lock (cynotor.ng.synchronization) {
        vccb.connection.Start();
      }
    }

    private void Logoff()
    {
      lock (cynotor.ng.synchronization) {
        vccb.account.Logoff();
      }
    }

    private void Logon()
    {
      lock (cynotor.ng.synchronization) {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          // With an empty username or password no logon is attempted.
          if ((_NewUser._Username != string.Empty) && (_NewUser._Password != string.Empty)) {
            // The password goes to Logon as its MD5 Hash string, lowercased.
            vccb.account.Logon(_NewUser._Username, cynotor.ng.encryption.md5.Get(_NewUser._Password).Hash.ToLower());
          }
        }
      }
    }

    /// <summary>
    /// Builds the CREATE_USER_REQUEST and sends it. Nothing is built or sent unless the username
    /// and password are non-empty, the country is positive and the connection is up.
    /// </summary>
    private void Create()
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        if ((_NewUser._Username != string.Empty) && (_NewUser._Password != string.Empty) && (_NewUser._Country > 0) &&
            vccb.connection.IsConnected) {
          // Cleared first because LabelQuery.Query fills and sends the same shared Instance
          // object.
          Messages.UserAccountMessage.Instance.Clear();
          Messages.UserAccountMessage.Instance.ieMessageType.Present = true;
          Messages.UserAccountMessage.Instance.ieMessageType.m_eMessageType.Value = Messages.UserAccountMessage.EMessageType.CREATE_USER_REQUEST;
          Messages.UserAccountMessage.Instance.ieUserInfo.Present = true;
          Messages.UserAccountMessage.Instance.ieUserInfo.m_cUserName.Value = _NewUser._Username;
          Messages.UserAccountMessage.Instance.ieUserInfo.m_cPassword.Value = _NewUser._Password;
          Messages.UserAccountMessage.Instance.ieCountry.Present = true;
          Messages.UserAccountMessage.Instance.ieCountry.m_iCountry.Value = _NewUser._Country;
          // One LabelInfo built from the NewUser fields is added to the list element.
          Messages.UserAccountMessage.LabelInfo LabelInfo = new Messages.UserAccountMessage.LabelInfo();
          LabelInfo.Present = true;
          LabelInfo.m_sDescription = _NewUser._Description;
          LabelInfo.m_uiBrand = _NewUser._Brand;
          LabelInfo.m_uiProduct = _NewUser._Product;
          LabelInfo.m_uiWxxProduct = _NewUser._WxxProduct;
          Messages.UserAccountMessage.Instance.ieLabelInfo.Add(LabelInfo);
          Messages.UserAccountMessage.Instance.ieEmailAddress.Present = true;
          Messages.UserAccountMessage.Instance.ieEmailAddress.m_sEmailAddress.Value = _NewUser._EmailAddress;
          Messages.UserAccountMessage.Instance.ieVersionInformation.Present = true;
          // Version fields come from the vccb application values, cast to uint.
          Messages.UserAccountMessage.Instance.ieVersionInformation.m_sApplicationId = vccb.ApplicationName;
          Messages.UserAccountMessage.Instance.ieVersionInformation.m_uiMajor = (uint)vccb.ApplicationMajorVersion;
          Messages.UserAccountMessage.Instance.ieVersionInformation.m_uiMinor = (uint)vccb.ApplicationMinorVersion;
          Messages.UserAccountMessage.Instance.ieVersionInformation.m_uiBuild = (uint)vccb.ApplicationBuildNumber;
          Messages.UserAccountMessage.Instance.ieVersionInformation.m_ePlatform.Value = Messages.UserAccountMessage.VersionInformation.EPlatform.WINDOWS_PHONE_8;
          Messages.UserAccountMessage.Instance.ieConnectionType.Present = true;
          string sDescription;
          // GetConnectionType returns the type and, through the out parameter, a description that
          // is sent alongside it.
          Messages.UserAccountMessage.Instance.ieConnectionType.m_eConnectionType.Value = vccb._iMisc.GetConnectionType(out sDescription);
          Messages.UserAccountMessage.Instance.ieConnectionType.m_sDescription.Value = sDescription;
          Messages.UserAccountMessage.Instance.ieDeviceIdentifier.Present = true;
          Messages.UserAccountMessage.Instance.ieDeviceIdentifier.m_sDeviceIdentifier = vccb._iMisc.GetDeviceId();
          Messages.UserAccountMessage.Instance.ieDevicePlatformInformation.Present = true;
          Messages.UserAccountMessage.Instance.ieDevicePlatformInformation.m_sVersion = vccb._iMisc.GetOsVersion();
          Messages.UserAccountMessage.Instance.ieDeviceModelInformation.Present = true;
          // Manufacturer and model are joined with one space, e.g. "Maker" and "One" give "Maker
          // One".
          Messages.UserAccountMessage.Instance.ieDeviceModelInformation.m_sModel = string.Format("{0} {1}", vccb._iMisc.GetDeviceManufacturer(), vccb._iMisc.GetDeviceModel());
          lock (cynotor.ng.synchronization) {
            vccb.connection.Send(Messages.UserAccountMessage.Instance);
          }
        }
      }
    }
  }
}
