/*
 * Lists the data framings a connection can use, the interface that receives connection data and
 * stop notices, and the internal processor's watchdog, error and data calls.
 */
namespace Cynotor.Ng.Connections
{
	public enum DataProtocol
	{
		Cynotor,
		Tpkt,
		Raw,
		TwoByteLength,
		ThreeByteLength
	}

	public interface IConnection
	{
		void Data(object systemReference, object clientReference, byte[] data, int offset, int count);
		void Stopped(object systemReference, object clientReference, bool bAbnormal, string abnormalReason);
	}
	interface IDataProcessor
	{
		void WatchdogDisable();
		void WatchdogRequest();
		void WatchdogResponse();
		void Error(string description);
		void Data(byte[] Data, int Offset, int Count);
	}

}
