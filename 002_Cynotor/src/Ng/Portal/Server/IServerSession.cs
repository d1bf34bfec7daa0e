/*
 * Declares the session interface that receives messages and the stop message as CMessage.
 */
using Cynotor.Ng.Messaging;
namespace Cynotor.Ng.Portal.Server
{
	public interface IServerSession
	{
		void SessionStopped(CMessage mes);
		void Message(CMessage mes);
	}
}
