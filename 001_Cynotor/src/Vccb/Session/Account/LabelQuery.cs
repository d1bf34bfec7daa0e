/*
 * Fetches the list of labels from the server. Start connects first if needed, then sends a
 * LABEL_INFO_REQUEST and waits for the reply on the connection's message event. The label info
 * elements in the reply are converted into a LabelList, which is passed to ILabelQuery.Success. A
 * reply without label info, a connect error or a disconnect goes to Failed instead. Handlers are
 * attached in Start and detached with every success or failure report, which also returns the
 * machine to idle.
 */
namespace Cynotor.Vccb.Session.Account
{
  using Cynotor.Ng.LogTrace;
  using System;
  using Cynotor.Vccb.Labels;

  public class LabelQuery
  {
    /// <summary>
    /// Only StateNull overrides Start, so calling it while a query is under way throws from the
    /// base State. From idle it returns true, and the result arrives through iLabelQuery.
    /// </summary>
    public bool Start(ILabelQuery iLabelQuery)
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        return _State.Start(this, iLabelQuery);
      }
    }

    private State _State = StateNull.Instance;

    /// <summary>
    /// Traces both states and throws if the new state is the current one, so every transition must
    /// move to a different state.
    /// </summary>
    private State state { get { return _State; } set { cynotor.ng.logtrace.TraceFunctionParameter((int)TraceGroupEnum.SessionFunctionEntry, "Old state", _State); cynotor.ng.logtrace.TraceFunctionParameter((int)TraceGroupEnum.SessionFunctionEntry, "New state", value); if (_State != value) { _State = value; } else { throw new System.Exception("Huh, a statechange without a change..."); }; } }

    public interface ILabelQuery
    {
      void Success(LabelList labelList);
      void Failed(string Error);
    }

    private ILabelQuery _iLabelQuery = null;

    public LabelQuery()
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
      }
    }

    /// <summary>
    /// Handlers that a state does not override throw NotImplementedException. The states are
    /// data-free singletons that act only on the context passed in.
    /// </summary>
    private abstract class State
    {
      internal virtual bool Start(LabelQuery context, ILabelQuery iLabelQuery)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void ConnectionSuccess(LabelQuery context)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void ConnectionFailed(LabelQuery context, string Error)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void LabelQuerySuccess(LabelQuery context, LabelList labelList)
      {
        throw new System.NotImplementedException();
      }
      internal virtual void LabelQueryFailed(LabelQuery context, string Error)
      {
        throw new System.NotImplementedException();
      }
    }

    private class StateNull : State
    {
      internal static StateNull Instance { get { return _instance; } }
      private static StateNull _instance = new StateNull();
      /// <summary>
      /// Both branches store the callback. When already connected the request is sent now;
      /// otherwise Connect runs and the machine waits in StateConnection.
      /// </summary>
      internal override bool Start(LabelQuery context, ILabelQuery iLabelQuery)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context.AddEventHandlers();
          if (vccb.connection.IsConnected) {
            context._iLabelQuery = iLabelQuery;
            context.Query();
            context.state = StateLabelQuery.Instance;
            return true;
          } else {
            context._iLabelQuery = iLabelQuery;
            context.Connect();
            context.state = StateConnection.Instance;
            return true;
          }
        }
      }
    }

    private class StateConnection : State
    {
      internal static StateConnection Instance { get { return _instance; } }
      private static StateConnection _instance = new StateConnection();
      /// <summary>
      /// A connect error or disconnect before the request was sent fails the query and returns to
      /// idle.
      /// </summary>
      internal override void ConnectionFailed(LabelQuery context, string Error)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context._iLabelQuery.Failed(Error);
          context._iLabelQuery = null;
          context.RemoveEventHandlers();
          context.state = StateNull.Instance;
        }
      }
      /// <summary>
      /// Once connected, the request is sent and the machine waits for the reply.
      /// </summary>
      internal override void ConnectionSuccess(LabelQuery context)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context.Query();
          context.state = StateLabelQuery.Instance;
        }
      }
    }

    /// <summary>
    /// Waits for the label reply; a connection error or disconnect here also fails the query.
    /// </summary>
    private class StateLabelQuery : State
    {
      internal static StateLabelQuery Instance { get { return _instance; } }
      private static StateLabelQuery _instance = new StateLabelQuery();
      internal override void LabelQueryFailed(LabelQuery context, string Error)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context._iLabelQuery.Failed(Error);
          context._iLabelQuery = null;
          context.RemoveEventHandlers();
          context.state = StateNull.Instance;
        }
      }
      /// <summary>
      /// The list goes to the callback before the handlers are detached and the state is reset.
      /// </summary>
      internal override void LabelQuerySuccess(LabelQuery context, LabelList labelList)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context._iLabelQuery.Success(labelList);
          context._iLabelQuery = null;
          context.RemoveEventHandlers();
          context.state = StateNull.Instance;
        }
      }
      internal override void ConnectionFailed(LabelQuery context, string Error)
      {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          context._iLabelQuery.Failed(Error);
          context._iLabelQuery = null;
          context.RemoveEventHandlers();
          context.state = StateNull.Instance;
        }
      }
    }

    /// <summary>
    /// Connect errors pass the socket error text as the reason; disconnects use the fixed reason
    /// "Disconnected".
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
        _State.ConnectionFailed(this, "Disconnected");
      }
    }

    private void Connection_Message(object sender, MessageEventArgs e)
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        // The reply is recognised by LABEL_INFO_REQUEST, the same type Query sends; other types
        // are ignored.
        if ((e.UserAccountMessage != null) && e.UserAccountMessage.ieMessageType.Present) {
          switch (e.UserAccountMessage.ieMessageType.m_eMessageType.Value) {
            case Messages.UserAccountMessage.EMessageType.LABEL_INFO_REQUEST: {
                // Each LabelInfo element is converted in turn and added to a new LabelList; an
                // absent element fails with a fixed message.
                if (e.UserAccountMessage.ieLabelInfo.Present) {
                  LabelList LabelList = new Cynotor.Vccb.Labels.LabelList();
                  foreach (Messages.UserAccountMessage.LabelInfo LabelInfo in e.UserAccountMessage.ieLabelInfo) {
                    LabelList.Add(LabelInfo.Convert());
                  }
                  _State.LabelQuerySuccess(this, LabelList);
                } else {
                  _State.LabelQueryFailed(this, "Label info is not present");
                }
              }
              break;
          }
        }
      }
    }

    /// <summary>
    /// Detached at each terminal transition; -= removes the matching handlers because delegates for
    /// the same method and instance compare equal.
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

    private void Connect()
    {
      lock (cynotor.ng.synchronization) {
        using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
          vccb.connection.Start();
        }
      }
    }

    /// <summary>
    /// Sends a request that holds only the message type. The shared Instance is cleared first
    /// because CreateNewUser.Create fills the same object. Nothing is sent when the connection is
    /// down.
    /// </summary>
    private void Query()
    {
      using (CLogTrace.FunctionEntry((int)TraceGroupEnum.SessionFunctionEntry)) {
        if (vccb.connection.IsConnected) {
          Messages.UserAccountMessage.Instance.Clear();
          Messages.UserAccountMessage.Instance.ieMessageType.Present = true;
          Messages.UserAccountMessage.Instance.ieMessageType.m_eMessageType.Value = Messages.UserAccountMessage.EMessageType.LABEL_INFO_REQUEST;
          lock (cynotor.ng.synchronization) {
            vccb.connection.Send(Messages.UserAccountMessage.Instance);
          }
        }
      }
    }
  }
}
