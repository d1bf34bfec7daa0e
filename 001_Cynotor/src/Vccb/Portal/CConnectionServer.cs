/*
 * Adapts a generic messaging session to connection-server messages. Start opens a session on
 * vccb.connection with the new state machine as its ISession callback target, and returns that
 * state machine as the opaque systemReference only when the session starts. Session events decode
 * their data into the shared ConnectionServerMessage.Instance and forward it to the
 * IConnectionServer owner. Intermediate data goes through IMessage; a stop goes through ISuccess
 * or IFailed, depending on ieResult. Every terminal report clears _Interface and _Session
 * afterwards.
 */
namespace Cynotor.Vccb.Portal
{
	using Cynotor.Ng.Messaging;

	internal class CConnectionServer : ISession
	{
		/// <summary>
		/// This holds the handle produced by Session.Start, which is later handed back to
		/// Session.Cancel.
		/// </summary>
		private object _Session;
		private IConnectionServer _Interface;

		public static bool Start(IConnectionServer interFace, object clientReference, out object systemReference, Messages.ConnectionServerMessage message)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start")) {
				cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "ConnectionServerMessage", message);

				systemReference = null;

				CConnectionServer statemachine = new CConnectionServer();
				// _Interface is set only after the session starts, and systemReference stays null
				// when Start returns false.
				if (Session.Start(vccb.connection, statemachine, clientReference, out statemachine._Session, message)) {
					statemachine._Interface = interFace;

					systemReference = statemachine;

					return true;
				}
				return false;
			}
		}

		public static void Cancel(object systemReference)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Cancel")) {
				// systemReference must be the object returned by Start.
				CConnectionServer statemachine = systemReference as CConnectionServer;

				Session.Cancel(statemachine._Session);

				statemachine._Session = null;
			}
		}

		void ISession.ISessionFailed(object systemReference, object clientReference, string description)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "ISessionFailed")) {
				_Interface.IFailed(this, clientReference, description);
				_Interface = null;
				_Session = null;
			}
		}

		void ISession.ISessionMessage(object systemReference, object clientReference, CBinaryField data)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "ISessionMessage")) {
				// Decoding overwrites the shared singleton, so the owner must use the message
				// before the next event arrives.
				if (Messages.ConnectionServerMessage.Instance.Decode(data)) {
					cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "ConnectionServerMessage", Messages.ConnectionServerMessage.Instance);

					_Interface.IMessage(this, clientReference, Messages.ConnectionServerMessage.Instance);
				} else {
					// An undecodable message during a running session cancels the session before
					// reporting failure. The stopped path does not cancel, because that session
					// has already ended.
					Session.Cancel(_Session);
					_Interface.IFailed(this, clientReference, "Undecodable ConnectionServerMessage received");
					_Interface = null;
					_Session = null;
				}
			}
		}

		void ISession.ISessionStopped(object systemReference, object clientReference, CBinaryField data)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "ISessionStopped")) {
				if (Messages.ConnectionServerMessage.Instance.Decode(data)) {
					cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "ConnectionServerMessage", Messages.ConnectionServerMessage.Instance);

					// If ieResult is present with m_bSuccess true, the message goes to ISuccess;
					// if false, to IFailed with m_sDescription; if ieResult is absent, to IFailed
					// with a fixed text.
					if (Messages.ConnectionServerMessage.Instance.ieResult.Present) {
						if ((bool)Messages.ConnectionServerMessage.Instance.ieResult.m_bSuccess) {
							_Interface.ISuccess(this, clientReference, Messages.ConnectionServerMessage.Instance);
							_Interface = null;
							_Session = null;
						} else {
							_Interface.IFailed(this, clientReference, (string)Messages.ConnectionServerMessage.Instance.ieResult.m_sDescription);
							_Interface = null;
							_Session = null;
						}
					} else {
						_Interface.IFailed(this, clientReference, "Missing IE Result in ConnectionServerMessage");
						_Interface = null;
						_Session = null;
					}
				} else {
					_Interface.IFailed(this, clientReference, "Undecodable ConnectionServerMessage received");
					_Interface = null;
					_Session = null;
				}
			}
		}
	}
}
