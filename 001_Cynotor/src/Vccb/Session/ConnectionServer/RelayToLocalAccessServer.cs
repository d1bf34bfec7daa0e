/*
 * Relays a LocalAccessMessage to the connection server and hands the decoded reply back through an
 * IRelayToLocalAccessServer callback. Start encodes the message, wraps it as a relay request in
 * the shared ConnectionServerMessage instance and passes it to CConnectionServer.Start, with this
 * object as the IConnectionServer that receives the outcome. A small state machine runs one relay
 * per object: StateNull accepts Start, StateRelayingMessage turns ISuccess, IFailed or a
 * connection disconnect into exactly one callback, and then StateEnded is entered. Connection
 * event handlers are attached on Start and detached on each of those three exits.
 */
using Cynotor.Ng.LogTrace;

using System;

namespace Cynotor.Vccb.Session.ConnectionServer
{
	public class RelayToLocalAccessServer : Cynotor.Vccb.Portal.IConnectionServer
	{
		public RelayToLocalAccessServer(Connection connection)
		{
			using (CLogTrace.FunctionEntry(0))
			{
				_Connection = connection;
			}
		}

		/// <summary>
		/// Dispatches to the current state; only StateNull overrides Start (returning true), so a
		/// second call on the same object reaches the base method, which throws
		/// NotImplementedException.
		/// </summary>
		public bool Start(Messages.LocalAccessMessage lam, IRelayToLocalAccessServer irelaytolocalaccessserver)
		{
			using (CLogTrace.FunctionEntry(0))
			{
				return _State.Start(this, lam, irelaytolocalaccessserver);
			}
		}

		/// <summary>
		/// From StateRelayingMessage, exactly one of these is called per relay, before the state
		/// moves to StateEnded.
		/// </summary>
		public interface IRelayToLocalAccessServer
		{
			void Success(Messages.LocalAccessMessage lam);
			void Failed(string error);
		}

		/// <summary>
		/// Every event defaults to throwing, so each subclass overrides only the events it expects
		/// while it is current.
		/// </summary>
		private abstract class State
		{
			internal virtual bool Start(RelayToLocalAccessServer context, Messages.LocalAccessMessage lam, IRelayToLocalAccessServer irelaytolocalaccessserver)
			{
				throw new NotImplementedException();
			}
			internal virtual void RelaySuccess(RelayToLocalAccessServer context, Messages.ConnectionServerMessage csm)
			{
				throw new NotImplementedException();
			}
			internal virtual void RelayFailed(RelayToLocalAccessServer context, string error)
			{
				throw new NotImplementedException();
			}
			internal virtual void Disconnected(RelayToLocalAccessServer context)
			{
				throw new NotImplementedException();
			}
		}

		private class StateNull : State
		{
			internal static StateNull Instance { get { return _instance; } }
			/// <summary>
			/// One stateless instance is shared by every relay object; all per-relay data lives on
			/// the context passed in.
			/// </summary>
			private static StateNull _instance = new StateNull();
			internal override bool Start(RelayToLocalAccessServer context, Messages.LocalAccessMessage lam, IRelayToLocalAccessServer irelaytolocalaccessserver)
			{
				using (CLogTrace.FunctionEntry(0))
				{
					context.AddEventHandlers();
					// The callback is stored here, before the state switch, because every exit
					// path of StateRelayingMessage calls it without a null check.
					context._IRelayToLocalAccessServer = irelaytolocalaccessserver;
					context.SendToConnectionServer(lam);
					context.state = StateRelayingMessage.Instance;
					return true;
				}
			}
		}
		private class StateRelayingMessage : State
		{
			internal static StateRelayingMessage Instance { get { return _instance; } }
			private static StateRelayingMessage _instance = new StateRelayingMessage();
			internal override void RelaySuccess(RelayToLocalAccessServer context, Messages.ConnectionServerMessage csm)
			{
				Messages.LocalAccessMessage lamResult = new Messages.LocalAccessMessage();
				// The reply payload bytes are decoded into a fresh LocalAccessMessage; only a
				// successful decode counts as Success, otherwise the caller gets Failed with a
				// fixed text.
				if (lamResult.Decode(csm.iePayload.Data.Value, csm.iePayload.Data.BufferLength))
				{
					context._IRelayToLocalAccessServer.Success(lamResult);
				}
				else
				{
					context._IRelayToLocalAccessServer.Failed("Error decoding LocalAccessMessage");
				}
				// Handlers are detached after the callback, and the state change comes last, so
				// each reply path ends in StateEnded.
				context.RemoveEventHandlers();
				context.state = StateEnded.Instance;
			}
			internal override void RelayFailed(RelayToLocalAccessServer context, string error)
			{
				context._IRelayToLocalAccessServer.Failed(error);
				context.RemoveEventHandlers();
				context.state = StateEnded.Instance;
			}
			internal override void Disconnected(RelayToLocalAccessServer context)
			{
				using (CLogTrace.FunctionEntry(0))
				{
					context._IRelayToLocalAccessServer.Failed("Disconnected");
					context.RemoveEventHandlers();
					context.state = StateEnded.Instance;
				}
			}
		}
		private class StateEnded : State
		{
			internal static StateEnded Instance { get { return _instance; } }
			private static StateEnded _instance = new StateEnded();
		}

		/// <summary>
		/// Logs the old and new state; assigning the current instance again throws, so every
		/// transition must move to a different state.
		/// </summary>
		private State state
		{
			get
			{
				return _State;
			}
			set
			{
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

		private void _Connection_Disconnected(object sender, EventArgs e)
		{
			using (CLogTrace.FunctionEntry(0))
			{
				_State.Disconnected(this);
			}
		}

		private void _Connection_Message(object sender, MessageEventArgs e)
		{
			using (CLogTrace.FunctionEntry(0))
			{
			}
		}

		private void AddEventHandlers()
		{
			using (CLogTrace.FunctionEntry(0))
			{
				_Connection.MessageEvent += new MessageEventHandler(_Connection_Message);
				_Connection.DisconnectedEvent += new EventHandler(_Connection_Disconnected);
			}
		}

		/// <summary>
		/// Removal with newly built delegates still matches the ones added in AddEventHandlers,
		/// because delegate equality compares target and method.
		/// </summary>
		private void RemoveEventHandlers()
		{
			using (CLogTrace.FunctionEntry(0))
			{
				_Connection.MessageEvent -= new MessageEventHandler(_Connection_Message);
				_Connection.DisconnectedEvent -= new EventHandler(_Connection_Disconnected);
			}
		}

		private void SendToConnectionServer(Messages.LocalAccessMessage lam)
		{
			using (CLogTrace.FunctionEntry(0))
			{
				// Encode fills EncodedBuffer and EncodedBufferSize, which are copied into the
				// payload below.
				lam.Encode();
				// ConnectionServerMessage.Instance is a single shared object, so it is cleared
				// first to drop fields left over from any earlier message.
				Messages.ConnectionServerMessage.Instance.Clear();
				Messages.ConnectionServerMessage.Instance.ieMessageType.Present = true;
				Messages.ConnectionServerMessage.Instance.ieMessageType.m_eMessageType = Messages.ConnectionServerMessage.MessageType.EMessageType.MESSAGE_RELAY_REQUEST;
				Messages.ConnectionServerMessage.Instance.iePayload.Present = true;
				Messages.ConnectionServerMessage.Instance.iePayload.Data.Set(lam.EncodedBuffer, lam.EncodedBufferSize);
				Cynotor.Vccb.Portal.CConnectionServer.Start(this, null, out _SystemReferenceConnectionServer, Messages.ConnectionServerMessage.Instance);
			}
		}

		/// <summary>
		/// Routes the server's failure description into the current state's RelayFailed.
		/// </summary>
		void Cynotor.Vccb.Portal.IConnectionServer.IFailed(object systemReference, object clientReference, string description)
		{
			_State.RelayFailed(this, description);
		}

		void Cynotor.Vccb.Portal.IConnectionServer.IMessage(object systemReference, object clientReference, Messages.ConnectionServerMessage message)
		{
		}

		void Cynotor.Vccb.Portal.IConnectionServer.ISuccess(object systemReference, object clientReference, Messages.ConnectionServerMessage message)
		{
			_State.RelaySuccess(this, message);
		}

		/// <summary>
		/// Filled through the out parameter of CConnectionServer.Start.
		/// </summary>
		private object _SystemReferenceConnectionServer;

		private State _State = StateNull.Instance;
		private IRelayToLocalAccessServer _IRelayToLocalAccessServer;
		private Connection _Connection;
	}
}
