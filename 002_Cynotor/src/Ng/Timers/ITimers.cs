/*
 * Declares the first timers' expiry call, which receives only the client reference.
 */
namespace Cynotor.Ng.Timers
{
	public interface ITimers
	{
		void ITimersExpiry(object ClientReference);
	}
}
