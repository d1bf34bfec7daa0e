namespace Cynotor.Ng.LogTrace
{
   /// <summary>
   /// Application trace activities the callers name; all are the application's activity 0 unless
   /// an activity enum type is configured.
   /// </summary>
   public enum CLogTypes
   {
      UI,
   }

   public enum TraceGroupEnum
   {
      SessionFunctionEntry,
   }

   public enum CLogLevel
   {
      ExtremeDebug,
   }

   public enum EDebugLevel
   {
      COMPONENT,
   }

   public enum EBTrace
   {
      Always,
   }

   /// <summary>
   /// Kind of a traced parameter, passed where the activity goes.
   /// </summary>
   public enum EParameterType
   {
      Normal,
   }
}

namespace Cynotor.Ng.LogTrace.TraceType
{
   public enum TraceLevel
   {
      Trace,
   }
}
