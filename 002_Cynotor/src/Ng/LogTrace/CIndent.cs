/*
 * Pushes the shared private indent level on construction and pops it on Dispose, indenting trace
 * lines written inside a using block.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.LogTrace.Private;

namespace Cynotor.Ng.LogTrace
{
   public class CIndent : System.IDisposable
   {
      public CIndent()
      {
         Cynotor.Ng.LogTrace.Private.CIndent.Instance.Push();
      }

      public void Dispose()
      {
         Cynotor.Ng.LogTrace.Private.CIndent.Instance.Pop();
         System.GC.SuppressFinalize(this);
      }
   }
}
