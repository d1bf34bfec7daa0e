/*
 * Carries error-server messages inside connection-server messages. Start stores the encoded
 * ErrorServerMessage as the payload of a ConnectionServerMessage of type ErrorServer and starts a
 * CConnectionServer with itself as the callback target. Callbacks take the payload, decode it into
 * the shared ErrorServerMessage.Instance and forward it to the IErrorServer owner: IMessage for
 * intermediate data and IStopped for the successful end. A missing or undecodable part becomes
 * IFailed. The systemReference from CConnectionServer passes through unchanged, so Cancel and
 * every callback use the same object.
 */
namespace Cynotor.Vccb.Portal.ConnectionServer
{
	using Cynotor.Ng.Messaging;

	internal class CErrorServer : IConnectionServer
	{
		private IErrorServer _Interface;

		public static bool Start(IErrorServer interFace, object clientReference, out object systemReference, Messages.ErrorServerMessage message)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start")) {
				systemReference = null;

				CErrorServer statemachine = new CErrorServer();

				cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "ErrorServerMessage", message);

				// The shared outgoing instance is reused between requests, so it is cleared before
				// only this request's type and payload are set.
				Messages.ConnectionServerMessage.Instance.Clear();

				Messages.ConnectionServerMessage.Instance.ieMessageType.Present = true;
				Messages.ConnectionServerMessage.Instance.ieMessageType.m_eMessageType.Value = Messages.ConnectionServerMessage.MessageType.EMessageType.ErrorServer;

				Messages.ConnectionServerMessage.Instance.iePayload.Present = true;
				// The message is stored through its CBinaryField conversion, and the receiving
				// callbacks reverse this with Decode.
				Messages.ConnectionServerMessage.Instance.iePayload.Data = (CBinaryField)message;

				// The systemReference filled in here by CConnectionServer is what the caller later
				// passes to Cancel.
				if (CConnectionServer.Start(statemachine, clientReference, out systemReference, Messages.ConnectionServerMessage.Instance)) {
					statemachine._Interface = interFace;

					return true;
				}
				return false;
			}
		}

		public static void Cancel(object systemReference)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Cancel")) {
				CConnectionServer.Cancel(systemReference);
			}
		}

		void IConnectionServer.IFailed(object systemReference, object clientReference, string description)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "IFailed")) {
				_Interface.IFailed(systemReference, clientReference, description);
				_Interface = null;
			}
		}

		void IConnectionServer.IMessage(object systemReference, object clientReference, Messages.ConnectionServerMessage message)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "IMessage")) {
				// Failures here also cancel the connection session, because it is still running.
				// ISuccess does not cancel, since it runs after the session stopped.
				if (message.iePayload.Present) {
					if (Messages.ErrorServerMessage.Instance.Decode(message.iePayload.Data)) {
						cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "ErrorServerMessage", Messages.ErrorServerMessage.Instance);

						_Interface.IMessage(systemReference, clientReference, Messages.ErrorServerMessage.Instance);
					} else {
						_Interface.IFailed(systemReference, clientReference, "Undecodable Payload in ConnectionServerMessage");
						CConnectionServer.Cancel(systemReference);
						_Interface = null;
					}
				} else {
					_Interface.IFailed(systemReference, clientReference, "Missing IE Payload in ConnectionServerMessage");
					CConnectionServer.Cancel(systemReference);
					_Interface = null;
				}
			}
		}

		void IConnectionServer.ISuccess(object systemReference, object clientReference, Messages.ConnectionServerMessage message)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "ISuccess")) {
				// CConnectionServer calls this only when ieResult is present with m_bSuccess true,
				// so on that path the payload decides between IStopped and IFailed. IStopped
				// leaves _Interface set.
				if (message.ieResult.Present) {
					if ((bool)message.ieResult.m_bSuccess) {
						if (message.iePayload.Present) {
							if (Messages.ErrorServerMessage.Instance.Decode(message.iePayload.Data)) {
								cynotor.ng.logtrace.TraceMultiLineFunctionParameter(0, "ErrorServerMessage", Messages.ErrorServerMessage.Instance);

								_Interface.IStopped(systemReference, clientReference, Messages.ErrorServerMessage.Instance);
							} else {
								_Interface.IFailed(systemReference, clientReference, "Undecodable Payload in ConnectionServerMessage");
								_Interface = null;
							}
						} else {
							_Interface.IFailed(systemReference, clientReference, "Missing IE Payload in ConnectionServerMessage");
							_Interface = null;
						}
					} else {
						_Interface.IFailed(systemReference, clientReference, (string)message.ieResult.m_sDescription);
						_Interface = null;
					}
				} else {
					_Interface.IFailed(systemReference, clientReference, "Missing IE Result in ConnectionServerMessage");
					_Interface = null;
				}
			}
		}
	}
}
