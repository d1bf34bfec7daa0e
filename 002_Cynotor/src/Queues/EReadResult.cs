/*
 * Lists the three outcomes of a queue read: timeout, success or shutdown.
 */
namespace Cynotor.Queues
{
	public enum EReadResult
	{
		eTimeout,
		eOk,
		eShutdown
	}
}
