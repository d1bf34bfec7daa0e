/*
 * Sends one usage report to the error server. Start marks the caller's message as type
 * ReportUsage, blanks the error-info texts, drops the rule-processor part, and starts a
 * CErrorServer exchange with a fresh instance as the callback target. The reference that exchange
 * returns is stored in that instance.
 */
namespace Cynotor.Vccb.Portal.ConnectionServer.ErrorServer
{
	using Cynotor.Vccb.Portal.ConnectionServer;

	public class ReportUsage : IErrorServer
	{
		public static void Start(Messages.ErrorServerMessage Message)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start")) {
				ReportUsage statemachine = new ReportUsage();

				Message.ieMessageType.Present = true;
				Message.ieMessageType.eType = Messages.ErrorServerMessage.MessageType.EMessageType.ReportUsage;

				// Header and short text become empty, while medium text, long text and the
				// rule-processor part are marked absent. All other fields keep the caller's
				// values.
				Message.ieErrorInfo.sHeader = string.Empty;
				Message.ieErrorInfo.sShortText = string.Empty;
				Message.ieErrorInfo.ieMediumText.Present = false;
				Message.ieErrorInfo.ieLongText.Present = false;

				Message.ieRuleProcessorMessage.Present = false;

				// The bool result is not checked, and if the start fails, SystemReferenceSession
				// stays null.
				CErrorServer.Start(statemachine, null, out statemachine.SystemReferenceSession, Message);
			}
		}

		private ReportUsage() {}

		private object SystemReferenceSession;

		void IErrorServer.IFailed(object systemReference, object clientReference, string description)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "IFailed")) {
			}
		}

		void IErrorServer.IMessage(object systemReference, object clientReference, Messages.ErrorServerMessage message)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "IMessage")) {
			}
		}

		void IErrorServer.IStopped(object systemReference, object clientReference, Messages.ErrorServerMessage message)
		{
			using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "IStopped")) {
			}
		}
	}
}
