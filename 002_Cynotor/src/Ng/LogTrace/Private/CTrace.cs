/*
 * Queues trace lines from any thread and writes them on a background worker to a .trc file named
 * after the application in its temporary folder, sending each line to NetworkTrace as well while
 * that is connected. Trace decides whether a line is accepted (global switch, part and activity,
 * flow limiter), may first queue a blank end-of-block element, and writes TraceQueueElement
 * objects into a CynotorQueue. Init must run to start the worker, and Exit signals the end to the
 * queue. Each element captures its timestamp, thread and indent level when created and formats
 * itself lazily in ToString, caching the text.
 */
using Cynotor.Ng;
using Cynotor.Ng.LogTrace.Private;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Cynotor.Queues;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.LogTrace.Private
{

   internal class CTrace
   {
      private static readonly CTrace _Instance = new CTrace();
      public static CTrace Instance { get { return _Instance; } }

      /// <summary>
      /// Flow limiter thresholds. The limiter engages when the queue holds at least both
      /// QUEUE_SIZE_FCR_ERROR and QUEUE_SIZE_DROPPING elements, that is 100000. It releases once a
      /// later call sees fewer than QUEUE_SIZE_FCR_OK, which is 40000.
      /// </summary>
      private const int QUEUE_SIZE_DROPPING = 100000;
      private const int QUEUE_SIZE_FCR_ERROR = 50000; // FlowControlReduction_Error
      private const int QUEUE_SIZE_FCR_OK = 40000;    // FlowControlReduction_Ok
      public int QueueSize { get { if (_queue != null) return _queue.Count; return 0; } }
      /// <summary>
      /// Time the limiter last engaged; null until it first does.
      /// </summary>
      public DateTime? LastFlowLimiterAction { get; private set; }

      private CynotorQueue<TraceQueueElement> _queue;

      public bool Enabled { get; set; }
      /// <summary>
      /// While this is set, Trace queues nothing. It is cleared only at the start of a Trace call,
      /// once the queue has drained.
      /// </summary>
      private bool LimitActive;
      /// <summary>
      /// Set when an event line is queued and cleared when a block separator is queued, so two
      /// separators never follow each other without a line between them.
      /// </summary>
      private bool HadTraceSinceLastEmptyElement;

      private CTrace()
      {
         Enabled = true;
         LimitActive = false;
         HadTraceSinceLastEmptyElement = false;
         _queue = new CynotorQueue<TraceQueueElement>(1000);
      }

      ~CTrace()
      {
         _queue.Close();
         _queue = null;
      }

      public bool Init()
      {
         // Until Init starts the worker, elements only accumulate in the queue.
         cynotor.ng.threadpool.StartThread("Framework Trace", ThreadPool.ThreadPool.Priority.Lowest, () => { WorkerThread(); });

         return true;
      }

      public void Exit()
      {
         // The worker closes its writer and returns when Read reports eShutdown.
         _queue.SignalEnd();
      }

      internal void FwTrace(Activity activity, string format, params object[] args)
      {
         Trace(ApplicationPart.Framework, (int)activity, format, args);
      }

      internal void Trace(ApplicationPart applicationPart, int activity, string format, object[] args)
      {

         bool traceEmptyLine = false;
         bool traceEventLine = false;

         if ((LimitActive) && (_queue.Count < QUEUE_SIZE_FCR_OK))
         {
            LimitActive = false;
         }
         // The limit is released first and then checked, so while the limiter stays active neither
         // the event nor a separator is queued.
         traceEventLine = !LimitActive && Enabled && Cynotor.Ng.LogTrace.Trace.Enabled(applicationPart, activity);



         if (traceEmptyLine || traceEventLine)
         {
            TraceQueueElement qe_emptyline = null;
            TraceQueueElement qe_event = null;

            // A separator is added only when the option is on and indentation has popped back to
            // level 0. Clearing PoppedToZero allows one separator per return to zero.
            if ((cynotor.ng.logtrace.AddEmptyLineAfterEventInTrace) && (cynotor.ng.logtrace.indent.Level == 0) && (cynotor.ng.logtrace.indent.PoppedToZero))
            {
               cynotor.ng.logtrace.indent.PoppedToZero = false;
               // Null text marked EndOfBlock renders as a bare timestamp and thread, or as an
               // empty line when TraceNothingOnEndOfEventBlock is set.
               qe_emptyline = new TraceQueueElement(null);
               qe_emptyline.EndOfBlock = true;
            }

            // Elements without arguments are never passed to string.Format, so braces in their
            // text stay literal.
            if ((args != null) && (args.Length > 0))
            {
               qe_event = new TraceQueueElement(format, args);
            }
            else
            {
               qe_event = new TraceQueueElement(format);
            }

            if (qe_emptyline != null)
            {
               if (HadTraceSinceLastEmptyElement)
               {
                  HadTraceSinceLastEmptyElement = false;
                  _queue.Write(qe_emptyline);
               }
            }

            if (traceEventLine)
            {
               // FlowLimit-Handling
               if ((_queue.Count >= QUEUE_SIZE_FCR_ERROR) && (_queue.Count >= QUEUE_SIZE_DROPPING))
               {
                  this.LimitActive = true;
                  this.LastFlowLimiterAction = DateTime.Now;
               }
               // The limiter can only be active here if it engaged in this same call. The marker
               // line therefore replaces the event exactly once, when the queue reaches 100000,
               // and later calls drop their lines until the limiter releases.
               if (this.LimitActive)
               {
                  qe_event = new TraceQueueElement("#### FLOWCONTROL LIMIT ####");
               }


               HadTraceSinceLastEmptyElement = true;
               _queue.Write(qe_event);
            }
         }
      }

      /// <summary>
      /// Disposes the writer and nulls the caller's variable through ref, which tells the worker to
      /// open the file again for the next element.
      /// </summary>
      private void CloseStream(ref StreamWriter sw)
      {
         if (sw != null)
         {
            try
            {
            }
            finally
            {
               sw.Dispose();
               sw = null;
            }
         }
      }

      /// <summary>
      /// Loops until shutdown on the thread that Init starts. Each Read waits with a timeout of
      /// 100, and the file is opened on demand. A timeout closes the file, so it stays closed while
      /// the queue is idle.
      /// </summary>
      async void WorkerThread()
      {
         StreamWriter sw = null;
         int RecsInFile = 0;

         while (true)
         {
            TraceQueueElement qe;

            switch (_queue.Read(out qe, 100))
            {
               case EReadResult.eOk:
                  if (sw == null)
                  {
                     // Open a Trace File
                     try
                     {
                        // The file is opened if it exists and appended to by seeking to its end.
                        // If anything here throws, sw stays null, and the element just read is
                        // neither written nor sent.
                        var TraceFile = await Windows.Storage.ApplicationData.Current.TemporaryFolder.CreateFileAsync(cynotor.ng.ApplicationName+".trc", Windows.Storage.CreationCollisionOption.OpenIfExists);

                        var teststreamtask = System.IO.WindowsRuntimeStorageExtensions.OpenStreamForWriteAsync(TraceFile);
                        System.IO.Stream teststream = await teststreamtask;

                        teststream.Seek(0, SeekOrigin.End);
                        sw = new StreamWriter(teststream);
                     }
                     catch (Exception) { }

                     RecsInFile = 0;
                  }
                  break;


               case EReadResult.eShutdown:
                  CloseStream(ref sw);
                  return;


               case EReadResult.eTimeout:
                  if (sw != null)
                  {
                     CloseStream(ref sw);
                  }
                  break;

               default:
                  continue;
            }

            if (sw != null)
            {
               // Lines are sent over the network only while a file writer is open.
               if (NetworkTrace.Connected)
               {
                  NetworkTrace.Instance.Send(qe.ToString());
               }
               try
               {
                  sw.WriteLine(qe.ToString());
                  RecsInFile++;
               }
               catch (Exception)
               {
                  // After a write error the writer is dropped, and the loop goes on to the next
                  // element, which reopens the file.
                  CloseStream(ref sw);
                  continue; // worker loop
               }

               // Drains, with zero wait, the elements already queued minus one: with Count 5 the
               // loop runs for 4, 3, 2 and 1, so it reads four elements.
               int Count = _queue.Count;
               while (--Count > 0)
               {
                  if (_queue.Read(out qe, (int)0) != EReadResult.eOk)
                  {
                     break;
                  }
                  if (NetworkTrace.Connected)
                  {
                     NetworkTrace.Instance.Send(qe.ToString());
                  }
                  try
                  {
                     sw.WriteLine(qe.ToString());
                     RecsInFile++;
                  }
                  catch (Exception)
                  {
                     CloseStream(ref sw);
                     break;
                  }
               }

               // After more than 1000 records the writer is closed. The next element reopens the
               // same file and appends to it, and RecsInFile starts again at 0.
               if ((RecsInFile > 1000) && (sw != null))
               {
                  CloseStream(ref sw);
               }
            }
         }
      }


      internal class TraceQueueElement
      {
         public bool EndOfBlock;
         private DateTime _TimeStamp;
         private string _sText;
         private object[] _oParams;
         private int _ThreadId;
         private string _sTraceString;

         public TraceQueueElement(string sText)
         {
            this._sTraceString = null;
            this._sText = sText;
            // Time, indent level and thread are captured on the calling thread, because the line
            // is formatted later on the worker.
            this._TimeStamp = DateTime.Now;
            this.IndentLevel = cynotor.ng.logtrace.indent.Level;
            this._ThreadId = System.Environment.CurrentManagedThreadId;
         }

         public TraceQueueElement(string sText, object[] oParams) : this(sText)
         {
            if (oParams != null)
            {
               _oParams = new object[oParams.Length];
               for (int i = 0; i < oParams.Length; i++)
               {
                  // Arguments become strings at once, so later changes to the objects do not alter
                  // the traced text; a null argument stays null.
                  _oParams[i] = oParams[i] == null ? null : oParams[i].ToString();
               }
            }
         }

         static Indenter indenter = new Indenter();

         public int IndentLevel { get; set; }

         public override string ToString()
         {
            // Formatted once and cached, because the worker calls ToString twice when network
            // trace is connected.
            if (_sTraceString == null)
            {
               StringBuilder sb = new StringBuilder();

               if (string.IsNullOrEmpty(_sText))
               {
                  if (EndOfBlock == false)
                  {
                     sb.Append(_TimeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                     sb.Append(" [").Append(_ThreadId.ToString().PadLeft(5)).Append("]");
                  }
                  else if (cynotor.InitParameters.TraceNothingOnEndOfEventBlock == false)
                  {
                     sb.Append(_TimeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                     sb.Append(" [").Append(_ThreadId.ToString().PadLeft(5)).Append("]");
                  }
               }
               else
               {
                  if ((_oParams != null) && (_oParams.Length > 0))
                  {
                     // If the format string and the arguments do not match, the unformatted text
                     // is traced; this runs on the worker thread.
                     try
                     {
                        _sText = string.Format(_sText, _oParams);
                     }
                     catch (FormatException) { }
                     // Cleared so that the already formatted _sText is not treated as a format
                     // string again.
                     _oParams = null;
                  }

                  string s;
                  string thstr = _ThreadId.ToString().PadLeft(5);
                  string timestamp = _TimeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff");

                  // Each line of multi-line text gets its own timestamp, thread and indent prefix.
                  // Text "a\nb" at level 2 gives two lines, one ending in "]   a" and the other in
                  // "]   b".
                  using (StringReader sr = new StringReader(_sText))
                  {
                     while ((s = sr.ReadLine()) != null)
                     {
                        sb.Append(timestamp);
                        sb.Append(" [").Append(thstr).Append("] ");
                        sb.Append(indenter.Get(this.IndentLevel));
                        sb.Append(s).AppendLine();
                     }
                  }
               }
               // TrimEnd drops the final line break that AppendLine added.
               _sTraceString = sb.ToString().TrimEnd();
            }
            return _sTraceString;
         }



         /// <summary>
         /// Shared cache in which entry n holds n spaces, each built from the previous entry. The
         /// lock guards the list against concurrent Get calls.
         /// </summary>
         internal class Indenter
         {
            object Protector = new Object();
            List<string> Indents = new List<string>();

            public Indenter()
            {
               Indents.Add("");
            }

            public string Get(int Level)
            {
               lock (Protector)
               {
                  while (Indents.Count <= Level)
                  {
                     Indents.Add(Indents.Last() + " ");
                  }

                  return Indents[Level];
               }
            }
         }
      }
   }
}
