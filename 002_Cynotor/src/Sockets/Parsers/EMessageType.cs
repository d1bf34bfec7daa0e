/*
 * Numbers message types from 1, so the default value 0 matches no type.
 */
namespace Cynotor.Sockets.Parsers
{
	public enum EMessageType
	{
		WatchdogRequest=1,
		WatchdogResponse,
		Data,
		DisableWatchdog
	}
}
