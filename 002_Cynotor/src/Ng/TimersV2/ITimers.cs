/*
 * Declares the second timers' expiry call, which receives both references.
 */
namespace Cynotor.Ng.TimersV2
{
	public interface ITimers
	{
		void Expired(object systemReference, object clientReference);
	}
}
