/*
 * Declares the internal notice of a connection stopping, normally or abnormally with a reason.
 */
namespace Cynotor.Ng.Connections.Private
{
	interface IConnectionStopped
	{
		void Stopped(object systemReferenceConnection, bool bAbnormal, string abnormalReason);
	}
}
