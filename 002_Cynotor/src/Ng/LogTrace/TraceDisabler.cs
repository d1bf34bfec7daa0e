/*
 * Switches tracing off for the span of the outermost of nested disabler scopes, counted in a
 * static reference count. It switches tracing back on at the last Dispose only if a disabler
 * turned it off.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.LogTrace
{
   public class TraceDisabler : System.IDisposable
   {
      private static int _refcount;
      private static bool _Active;

      public static bool Active
      {
         get { return _Active; }
         private set { _Active = value; }
      }

      public TraceDisabler()
      {
         if (_refcount++ == 0)
         {
            if (cynotor.ng.logtrace.TraceEnabled)
            {
               cynotor.ng.logtrace.TraceEnabled = false;
               Active = true;
            }
         }
      }
      public TraceDisabler(bool DisableCondition)
      {
         // DisableCondition matters only for the outermost instance; inner instances just add to
         // the count.
         if (_refcount++ == 0)
         {
            if (DisableCondition)
            {
               if (cynotor.ng.logtrace.TraceEnabled)
               {
                  cynotor.ng.logtrace.TraceEnabled = false;
                  Active = true;
               }
            }
         }
      }

      public void Dispose()
      {
         if (--_refcount == 0)
         {
            // Active ensures that tracing which was already off before the first disabler is not
            // switched on.
            if (Active)
            {
               cynotor.ng.logtrace.TraceEnabled = true;
               Active = false;
            }
         }
         System.GC.SuppressFinalize(this);
      }
   }
}
