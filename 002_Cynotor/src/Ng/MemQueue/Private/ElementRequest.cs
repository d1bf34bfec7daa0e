/*
 * Holds one pending read request: the reader callback interface, the caller's reference, and a
 * Cancelled flag that starts false.
 */
namespace Cynotor.Ng.MemQueue.Private
{
   internal class ElementRequest<T>
   {
      public ElementRequest(IMemQueueReader<T> itf, object ClientReference)
      {
         this.Itf = itf;
         this.Cancelled = false;
         this.ClientReference = ClientReference;
      }

      public IMemQueueReader<T> Itf { get; set; }
      public bool Cancelled { get; set; }
      public object ClientReference { get; set; }
   }
}
