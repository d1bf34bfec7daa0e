/*
 * Declares queue read outcomes and a reader interface that receives typed elements and a stop
 * notice.
 */
namespace Cynotor.Ng.MemQueue
{
	public enum EReadResult
	{
		ElementRead,
		NoElements,
		Stopped
	}
	public interface IMemQueueReader<T>
	{
		void Data(object SystemReference, object ClientReference, T element);
		void Stopped(object SystemReference, object ClientReference);
	}
}
