/*
 * One call entry in the history list. It adds start time, duration, charge and end cause to the
 * shared HistoryItem fields, and overrides Details to show the start time relative to today.
 */
using System;

namespace WinRTBase.History
{
   public class Call : HistoryItem
   {
      public enum EEndCause
      {
         Undefined = 0,
         Normal = 1,
         Busy = 2,
         NoAnswer = 3
      }
      public DateTime CallStart
      {
         get;
         set;
      }
      public UInt32 Duration
      {
         get;
         set;
      }
      public Int64 Charge
      {
         get;
         set;
      }
      public EEndCause EndCause
      {
         get;
         set;
      }
      public override String Details
      {
         get
         {
            DateTime dt = DateTime.Now;
            // Only calendar dates are compared, so the time of day is ignored. A call at 23:59
            // yesterday, viewed at 00:01, gives days = 1 and shows "Yesterday". A future start
            // gives a negative count, which takes the < 7 branch.
            double days = (dt.Date - CallStart.Date).TotalDays;
            String result = "";
            if (days == 0)
            {
               result = String.Format("Today {0}", CallStart.ToString("HH:mm:ss"));
            }
            else if (days == 1)
            {
               result = String.Format("Yesterday {0}", CallStart.ToString("HH:mm:ss"));
            }
            else if (days < 7)
            {
               // "ddd" gives the abbreviated weekday name of the current culture, followed by the
               // time.
               result = String.Format("{0} {1}", CallStart.ToString("ddd"), CallStart.ToString("HH:mm:ss"));
            }
            else
            {
               // Calls seven or more days back show only the date, with colons between year, month
               // and day.
               result = CallStart.ToString("yyyy:MM:dd");
            }
            return result;
         }
      }
   }
}
