/*
 * Exposes the private generic MemQueue<T> through an untyped handle: Create returns the queue as
 * object, and Stop and the Reader and Writer singletons cast it back with as before calling the
 * queue. Writer appends at the tail. Reader takes the head or puts an element back there, counts,
 * and starts or cancels callback reads through IMemQueueReader<T>. The T given to each call must
 * match the one given to Create, because a mismatch makes the cast yield null and the following
 * member call throw NullReferenceException.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.MemQueue.Private;

namespace Cynotor.Ng.MemQueue
{
   public class MemQueue
   {
      private static readonly MemQueue instance = new MemQueue();
      internal static MemQueue Instance { get { return instance; } }

      public void Create<T>(out object SystemReference)
      {
         SystemReference = new MemQueue<T>();
      }
      public void Stop<T>(object SystemReference, object ClientReference = null)
      {
         MemQueue<T> MemQueueObject = SystemReference as MemQueue<T>;
         MemQueueObject.Stop(ClientReference);
      }

      /// <summary>
      /// Instance fields pointing at the Reader and Writer singletons.
      /// </summary>
      public Writer writer = Writer.Instance;
      public Reader reader = Reader.Instance;
   }

   public class Reader
   {
      private static readonly Reader _instance = new Reader();
      public static Reader Instance { get { return _instance; } }
      public EReadResult Read<T>(object SystemReference, out T Element)
      {
         MemQueue<T> MemQueueObject = SystemReference as MemQueue<T>;
         return MemQueueObject.ReadHead(out Element);
      }
      public void UnRead<T>(object SystemReference, T Element)
      {
         MemQueue<T> MemQueueObject = SystemReference as MemQueue<T>;
         // Puts the element back at the head, so the next Read returns it before any other
         // element.
         MemQueueObject.AddHead(Element);
      }
      public int Count<T>(object SystemReference)
      {
         MemQueue<T> MemQueueObject = SystemReference as MemQueue<T>;
         return MemQueueObject.Count;
      }
      public void StartRead<T>(object SystemReference, IMemQueueReader<T> Itf, object ClientReference, out object SystemReadReference)
      {
         MemQueue<T> MemQueueObject = SystemReference as MemQueue<T>;
         // The SystemReadReference returned here is the handle that CancelRead expects.
         MemQueueObject.StartRead(Itf, ClientReference, out SystemReadReference);
      }
      public void CancelRead<T>(object SystemReference, object SystemReadReference)
      {
         MemQueue<T> MemQueueObject = SystemReference as MemQueue<T>;
         MemQueueObject.CancelRead(SystemReadReference);
      }
   }

   public class Writer
   {
      private static readonly Writer _instance = new Writer();
      public static Writer Instance { get { return _instance; } }
      public int Count<T>(object SystemReference)
      {
         MemQueue<T> MemQueueObject = SystemReference as MemQueue<T>;
         return MemQueueObject.Count;
      }
      public void Write<T>(object SystemReference, T Element)
      {
         MemQueue<T> MemQueueObject = SystemReference as MemQueue<T>;
         MemQueueObject.AddTail(Element);
      }
   }
}
