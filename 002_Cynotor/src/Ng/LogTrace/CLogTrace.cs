/*
 * Front end for tracing: a singleton that holds the private trace, log and indent singletons and
 * forwards formatted lines to CTrace.Trace, which filters and queues them. Public methods trace
 * the application part and the internal Fw methods trace the framework part. Enum and
 * parameterless overloads reduce to an int activity, which is 0 by default. FunctionEntry returns
 * null when its activity is disabled, and otherwise a _Private.FunctionEntry object that the
 * caller disposes at the end of its block; the public constructor wraps the same call for a using
 * statement. Init starts trace then log, and Exit ends them in the same order. WhiteSpaces
 * supplies cached runs of spaces for indenting multi-line parameters.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.LogTrace.Private;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Cynotor.Ng.LogTrace
{
   public class CLogTrace : IDisposable
   {
      /// <summary>
      /// Built with the private constructor, so the shared instance starts with
      /// AddEmptyLineAfterEventInTrace set to true.
      /// </summary>
      private static readonly CLogTrace instance = new CLogTrace();

      public static CLogTrace Instance { get { return instance; } }

      #region EXPORTED

      public bool AddEmptyLineAfterEventInTrace { get; set; }
      public string TraceFilename { get; private set; }
      public string LogFilename { get; private set; }
      #endregion

      #region internal

      /// <summary>
      /// Public reference to the private indent singleton. CTrace reads Level and PoppedToZero
      /// through cynotor.ng.logtrace.indent, and clears PoppedToZero after it queues a block
      /// separator.
      /// </summary>
      public Cynotor.Ng.LogTrace.Private.CIndent indent = Cynotor.Ng.LogTrace.Private.CIndent.Instance;
      internal Cynotor.Ng.LogTrace.Private.CTrace trace = Cynotor.Ng.LogTrace.Private.CTrace.Instance;
      internal Cynotor.Ng.LogTrace.Private.CLog log = Cynotor.Ng.LogTrace.Private.CLog.Instance;

      internal class TraceStatusChangedEventArgs : EventArgs
      {
         internal bool Enabled { get; private set; }
         internal TraceStatusChangedEventArgs(bool Enabled)
         {
            this.Enabled = Enabled;
         }
      }
      #endregion

      /// <summary>
      /// Raised only by the TraceEnabled setter, and it carries the new state.
      /// </summary>
      internal event EventHandler<TraceStatusChangedEventArgs> TraceStatusChanged;

      public bool TraceEnabled
      {
         get
         {
            return trace.Enabled;
         }
         set
         {
            // Compared before assigning, so TraceStatusChanged fires only on a real transition;
            // setting true when tracing is already on raises nothing.
            bool Changed = (trace.Enabled != value);
            trace.Enabled = value;
            if ((Changed) && (TraceStatusChanged != null))
            {
               TraceStatusChanged(this, new TraceStatusChangedEventArgs(trace.Enabled));
            }
         }
      }

      private CLogTrace()
      {
         this.AddEmptyLineAfterEventInTrace = true;
      }

      /// <summary>
      /// Scope object created by the instance constructor. It is null when activity 0 of the
      /// application part is disabled, and after Dispose.
      /// </summary>
      private IDisposable _FunctionEntry;

      /// <summary>
      /// Function scope: using (new CLogTrace()) traces the calling method and indents until the
      /// end of the block, as FunctionEntry() does.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public CLogTrace([CallerMemberName] string callingMethod = null)
      {
         // Uses activity 0 and no hash object; the compiler fills in the caller's member name
         // unless one is passed explicitly.
         _FunctionEntry = FunctionEntry(0, null, callingMethod);
      }

      public void Dispose()
      {
         // The null check and the reset make a second Dispose do nothing, as does a Dispose after
         // a disabled entry.
         if (_FunctionEntry != null)
         {
            _FunctionEntry.Dispose();
            _FunctionEntry = null;
         }
      }

      /// <summary>
      /// Trace levels, reached through the instance: cynotor.ng.logtrace.eTraceLevels.Method.
      /// </summary>
      public sealed class TraceLevels
      {
         /// <summary>
         /// Value 0 is the activity that the overloads without an activity argument use.
         /// </summary>
         public readonly int Method = 0;
      }
      public readonly TraceLevels eTraceLevels = new TraceLevels();

      ~CLogTrace()
      {
      }

      #region INTERNAL

      internal bool Init()
      {
         // The non-short-circuit &= still runs log.Init when trace.Init fails; the result is true
         // only if both return true.
         bool Ok = this.trace.Init();
         Ok &= this.log.Init();
         return Ok;
      }

      internal void StartConfiguration()
      {

      }

      internal void Exit()
      {
         this.trace.Exit();
         this.log.Exit();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public static IDisposable FunctionEntry(int activity, object hashcodeObject = null, [CallerMemberName] string callingMethod = null)
      {
         // A disabled activity yields null, and a using statement accepts null, so callers can
         // wrap their code unconditionally.
         if (Cynotor.Ng.LogTrace.Trace.Enabled(ApplicationPart.Application, activity) == false) return null;

         if (hashcodeObject == null)
         {
            return new Cynotor.Ng.LogTrace._Private.FunctionEntry(ApplicationPart.Application, (Activity)activity, callingMethod);
         }
         else
         {
            // The object's hash code, formatted as a decimal string, becomes the entry's
            // description; an object that hashes to 42 gives "42".
            return new Cynotor.Ng.LogTrace._Private.FunctionEntry(ApplicationPart.Application, (Activity)activity, callingMethod, string.Format("{0}", hashcodeObject.GetHashCode()), null);
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public static IDisposable FunctionEntry(Enum activity, object hashcodeObject = null, [CallerMemberName] string callingMethod = null)
      {
         // The enum's numeric value becomes the activity, so any enum type can name activities.
         return FunctionEntry(System.Convert.ToInt32(activity), hashcodeObject, callingMethod);
      }

      /// <summary>
      /// Without an activity: the application's activity 0. A string argument names the method.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public static IDisposable FunctionEntry([CallerMemberName] string callingMethod = null)
      {
         return FunctionEntry(0, null, callingMethod);
      }

      /// <summary>
      /// The same through the instance: cynotor.ng.logtrace.FunctionEntry().
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public IDisposable FunctionEntry(object hashcodeObject = null, [CallerMemberName] string callingMethod = null)
      {
         return FunctionEntry(0, hashcodeObject, callingMethod);
      }

      /// <summary>
      /// Framework counterpart: both the enabled check and the entry use ApplicationPart.Framework
      /// and take the Activity enum directly.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static IDisposable FwFunctionEntry(Activity activity, object hashcodeObject = null, [CallerMemberName] string callingMethod = null)
      {
         if (Cynotor.Ng.LogTrace.Trace.Enabled(ApplicationPart.Framework, activity) == false) return null;

         if (hashcodeObject == null)
         {
            return new Cynotor.Ng.LogTrace._Private.FunctionEntry(ApplicationPart.Framework, activity, callingMethod);
         }
         else
         {
            return new Cynotor.Ng.LogTrace._Private.FunctionEntry(ApplicationPart.Framework, activity, callingMethod, string.Format("{0}", hashcodeObject.GetHashCode()), null);
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static IDisposable FwFunctionEntry(Activity activity, string description, [CallerMemberName] string callingMethod = null)
      {
         if (Cynotor.Ng.LogTrace.Trace.Enabled(ApplicationPart.Framework, activity) == false) return null;

         // A given description goes to the entry unchanged, in place of a hash code.
         if (description == null)
         {
            return new Cynotor.Ng.LogTrace._Private.FunctionEntry(ApplicationPart.Framework, activity, callingMethod);
         }
         else
         {
            return new Cynotor.Ng.LogTrace._Private.FunctionEntry(ApplicationPart.Framework, activity, callingMethod, description, null);
         }
      }

      internal void FwTrace(Activity activity, string format, params object[] Args)
      {
         // Checked here before calling CTrace.Trace, which checks the same part and activity
         // again, together with its own switch and flow limiter.
         if (!Cynotor.Ng.LogTrace.Trace.Enabled(ApplicationPart.Framework, activity)) return;

         trace.Trace(ApplicationPart.Framework, (int)activity, format, Args);
      }

      public void Trace(string format, params object[] Args)
      {
         // The public Trace overloads leave all filtering to CTrace.Trace; this one uses activity
         // 0.
         trace.Trace(ApplicationPart.Application, 0, format, Args);
      }

      public void Trace(Enum Activity, string format, params object[] Args)
      {
         trace.Trace(ApplicationPart.Application, System.Convert.ToInt32(Activity), format, Args);
      }
      public void Trace(int Activity, string format, params object[] Args)
      {
         trace.Trace(ApplicationPart.Application, Activity, format, Args);
      }
      internal void Trace(ApplicationPart ApplicationPart, int Activity, string format, params object[] Args)
      {
         trace.Trace(ApplicationPart, Activity, format, Args);
      }

      public static void TraceFunctionParameter(string Name, object Value)
      {
         // Static shortcut through the singleton, at activity 0.
         instance.TraceFunctionParameter(0, Name, Value);
      }
      public void TraceFunctionParameter(Enum activity, string Name, object Value)
      {
         TraceFunctionParameter(System.Convert.ToInt32(activity), Name, Value);
      }
      public void TraceFunctionParameter(int Activity, string Name, object Value)
      {
         // Only string values are quoted: name "id" with "abc" traces parameter:id="abc", and with
         // 7 it traces parameter:id= 7. A null value takes the unquoted branch, and string.Format
         // renders it as empty.
         if ((Value != null) && (Value.GetType() == typeof(string)))
         {
            trace.Trace(ApplicationPart.Application, Activity, "parameter:{0}=\"{1}\"", new object[] { Name, Value });
         }
         else
         {
            trace.Trace(ApplicationPart.Application, Activity, "parameter:{0}= {1}", new object[] { Name, Value });
         }
      }
      internal void FwTraceFunctionParameter(Activity activity, string Name, object Value)
      {
         if (!Cynotor.Ng.LogTrace.Trace.Enabled(ApplicationPart.Framework, activity)) return;

         if ((Value != null) && (Value.GetType() == typeof(string)))
         {
            trace.Trace(ApplicationPart.Framework, (int)activity, "parameter:{0}=\"{1}\"", new object[] { Name, Value });
         }
         else
         {
            trace.Trace(ApplicationPart.Framework, (int)activity, "parameter:{0}= {1}", new object[] { Name, Value });
         }
      }
      public void TraceMultiLineFunctionParameter(Enum activity, string Name, object Value)
      {
         TraceMultiLineFunctionParameter(System.Convert.ToInt32(activity), Name, Value);
      }
      public void TraceMultiLineFunctionParameter(int Activity, string Name, object Value)
      {
         if (Value != null)
         {
            string s = Value.ToString();
            // Continuation lines are indented to sit under the value's first character. The prefix
            // parameter: is 10 characters and =" adds 2, so Name "xml" gives 15 spaces.
            string IndentString = "\r\n" + WhiteSpaces.Instance.Get(12 + Name.Length);
            // Only CRLF breaks are re-indented. If the text ends with CRLF, the indentation added
            // after it is removed again by the TrimEnd below.
            s = s.Replace("\r\n", IndentString);
            s = s.TrimEnd(); // remove not needed line breaks etc.
            trace.Trace(ApplicationPart.Application, Activity, "parameter:{0}=\"{1}\"", new string[] { Name, s });
         }
         else
         {
            // A null value is traced as the bare word null, unquoted, which sets it apart from a
            // string.
            trace.Trace(ApplicationPart.Application, Activity, "parameter:{0}=null", new string[] { Name });
         }
      }
      internal void FwTraceMultiLineFunctionParameter(Activity activity, string Name, object Value)
      {
         // Framework variant: it checks its part and activity first, and otherwise formats exactly
         // as the application version does.
         if (!Cynotor.Ng.LogTrace.Trace.Enabled(ApplicationPart.Framework, activity)) return;

         if (Value != null)
         {
            string s = Value.ToString();
            string IndentString = "\r\n" + WhiteSpaces.Instance.Get(12 + Name.Length);
            s = s.Replace("\r\n", IndentString);
            s = s.TrimEnd(); // remove not needed line breaks etc.
            trace.Trace(ApplicationPart.Framework, (int)activity, "parameter:{0}=\"{1}\"", new string[] { Name, s });
         }
         else
         {
            trace.Trace(ApplicationPart.Framework, (int)activity, "parameter:{0}=null", new string[] { Name });
         }
      }
      public void TraceFunctionReturnValue(Enum activity, object Value)
      {
         TraceFunctionReturnValue(System.Convert.ToInt32(activity), Value);
      }
      public void TraceFunctionReturnValue(int Activity, object Value)
      {
         // A leading > marks the line as a return value; strings are quoted as they are for
         // parameters.
         if ((Value != null) && (Value.GetType() == typeof(string)))
         {
            trace.Trace(ApplicationPart.Application, Activity, ">\"{0}\"", new object[] { Value });
         }
         else
         {
            trace.Trace(ApplicationPart.Application, Activity, ">{0}", new object[] { Value });
         }
      }

      internal void CheckCallingApplicationPart()
      {
      }

      public void Log(string Text)
      {
         // Log writes to the trace queue at activity 0, not to the log member. Because args is
         // null, the element is never formatted, so braces in Text appear literally.
         trace.Trace(ApplicationPart.Application, (int)0, Text, null);
      }
      public void Log(string format, params object[] Args)
      {
         // Same path as Trace(string, ...): Args are substituted into format only when the worker
         // renders the element.
         trace.Trace(ApplicationPart.Application, (int)0, format, Args);
      }
      #endregion
   }


   /// <summary>
   /// Cache of space-only strings in which entry n holds n spaces. It grows on demand, and the
   /// constructor fills entries 0 to 19.
   /// </summary>
   internal class WhiteSpaces
   {
      private static readonly WhiteSpaces instance = new WhiteSpaces();
      public static WhiteSpaces Instance { get { return instance; } }

      System.Collections.Generic.List<string> _WhiteSpaces = new System.Collections.Generic.List<string>();
      private WhiteSpaces()
      {
         ExpandTo(20);
      }

      private void ExpandTo(int Number)
      {
         // Each new entry gets as many spaces as the list already has entries, so an entry's index
         // and its length always match.
         while (_WhiteSpaces.Count < Number)
         {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < _WhiteSpaces.Count; i++)
            {
               sb.Append(" ");
            }
            _WhiteSpaces.Add(sb.ToString());
         }
      }
      public string Get(int Number)
      {
         // Growing the list to Number + 1 entries makes index Number exist; Get(15) extends the
         // list to 16 entries when needed.
         ExpandTo(Number + 1);
         return _WhiteSpaces[Number];
      }
   }
}
