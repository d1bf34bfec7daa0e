/*
 * Forces on, while an instance lives, the global trace switch, the Framework part and its General
 * activity. It remembers which of them were off, so Dispose turns off only those.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.LogTrace
{
   public class TraceEnabler : System.IDisposable
   {
      private bool _TraceEnabled;
      private bool _ApplicationPartEnabled;
      private bool _ActivityEnabled;

      public TraceEnabler()
      {
         _TraceEnabled = cynotor.ng.logtrace.trace.Enabled;
         if (_TraceEnabled == false)
         {
            // Set through the property, so TraceStatusChanged fires when the switch changes.
            cynotor.ng.logtrace.TraceEnabled = true;
         }
         _ApplicationPartEnabled = Trace.Enabled(ApplicationPart.Framework);
         if (_ApplicationPartEnabled == false)
         {
            Trace.Enable(ApplicationPart.Framework, true);
         }
         _ActivityEnabled = Trace.Enabled(ApplicationPart.Framework, Activity.General);
         if (_ActivityEnabled == false)
         {
            Trace.Enable(ApplicationPart.Framework, Activity.General, true);
         }
      }
      public void Dispose()
      {
         if (_ApplicationPartEnabled == false)
         {
            Trace.Enable(ApplicationPart.Framework, false);
         }
         if (_TraceEnabled == false)
         {
            // Restored on the field directly, so no TraceStatusChanged event is raised for this
            // change.
            cynotor.ng.logtrace.trace.Enabled = false;
         }
         if (_ActivityEnabled == false)
         {
            Trace.Enable(ApplicationPart.Framework, Activity.General, false);
         }
         System.GC.SuppressFinalize(this);
      }
   }
}
