/*
 * Declares portal session contracts. ISessionAccepter receives each new session's references and a
 * message, and returns the session's ISession through an out parameter and its client reference
 * through a ref parameter. ISession receives failure text, messages and a stop message.
 */
using Cynotor.Ng.Messaging;
namespace Cynotor.Ng.PortalV2
{
	public enum EDistributionSpecifier { eUserServer, eMD5 };
	public enum EState { eDown, eUp };
	public interface ISession
	{
		void ISessionFailed(object SystemReference, object ClientReference, string sError);
		void ISessionStopped(object SystemReference, object ClientReference, CBinaryField Message);
		void ISessionMessage(object SystemReference, object ClientReference, CBinaryField Message);
	}
	public interface ISessionAccepter
	{
		void ISessionAccepterNewSession(object SystemReferencePortal, object ClientReferencePortal,
			object SystemReferenceSession, CBinaryField Message, out ISession ISession, ref object ClientReferenceSession);
	}
}
