/*
 * Holds trace switches in two tiers: one flag per ApplicationPart, and for each part a list of
 * flags indexed by the activity's integer value. Enabled checks the global logtrace flag first,
 * then the part flag, then the activity flag. Enable grows lists on demand and raises
 * TracingChanged with what changed. A part with no entry reads as off. Activities not yet set read
 * as off for Framework, and for Application when an activity enum type is configured; for other
 * parts they read as on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Cynotor.Ng.LogTrace
{
    public static class Trace
    {
        #region api
        public static bool Enabled(ApplicationPart applicationPart)
        {
            // Global state trumps everthing
            if (!cynotor.ng.logtrace.TraceEnabled)
                return false;

            // For example, with part flags [true, false], part 1 yields false, and part 2 also
            // yields false because it is out of range.
            return ApplicationPartTracestatus != null && (int)applicationPart < ApplicationPartTracestatus.Count ? ApplicationPartTracestatus[(int)applicationPart] : false;
        }
        internal static bool FwEnabled(Activity activity)
        { return Enabled(ApplicationPart.Framework, (int)activity); }
        public static bool Enabled(ApplicationPart applicationPart, Cynotor.Ng.LogTrace.Activity activity)
        { return Enabled(applicationPart, (int)activity); }
        /// <summary>
        /// Any enum is reduced to its integer value, so different enum types with equal values
        /// share one slot.
        /// </summary>
        public static bool Enabled(ApplicationPart applicationPart, Enum activity)
        { return Enabled(applicationPart, Convert.ToInt32(activity)); }
        public static bool Enabled(ApplicationPart applicationPart, int activity)
        {
            if (!cynotor.ng.logtrace.TraceEnabled)
                return false;

            if (!Enabled(applicationPart))
                return false;

                // For these default-off parts, a missing list or an activity past its end means
                // disabled.
                if (applicationPart == ApplicationPart.Framework || (applicationPart == ApplicationPart.Application && cynotor.InitParameters.ApplicationTraceActivityEnumType != null))
                {
                    if (TraceStatus[(int)applicationPart] == null || TraceStatus[(int)applicationPart].Count <= activity) return false;
                }
                else
                {
                    // For other parts, activities never set default to enabled.
                    if (
                         (TraceStatus[(int)applicationPart] == null) ||
                         (TraceStatus[(int)applicationPart].Count <= activity)
                        ) return true;
                }

            // Reached only when the activity lies within the list, since shorter lists returned
            // above.
            return TraceStatus[(int)applicationPart][activity];
        }
        public static void Enable(ApplicationPart applicationPart, bool enable)
        {
            // Create the enable array if it hasn't been yet
            if (ApplicationPartTracestatus == null) ApplicationPartTracestatus = new List<bool>();

            // Make sure the array is at least big enough
            while (ApplicationPartTracestatus.Count <= (int)applicationPart) ApplicationPartTracestatus.Add(true);

            // Set our enabled status
            ApplicationPartTracestatus[(int)applicationPart] = enable;
            // Copying the event to a local before the null check keeps a concurrent unsubscribe
            // from causing a null call.
            var TracingChanged = Trace.TracingChanged;
            if (TracingChanged != null)
            { TracingChanged(cynotor.ng.logtrace, new TraceChangedEventArgs(applicationPart, enable)); }
        }
        public static void Enable(ApplicationPart applicationPart, Activity activity, bool enable)
        { Enable(applicationPart, (int)activity, enable); }
        public static void Enable(ApplicationPart applicationPart, Enum activity, bool enable)
        { Enable(applicationPart, Convert.ToInt32(activity), enable); }
        /// <summary>
        /// TraceStatus has three slots, so the part value must be 0 to 2 or the array index throws.
        /// </summary>
        public static void Enable(ApplicationPart applicationPart, int activity, bool enable)
        {
            // Create the array if it hasen't been yet
            if (TraceStatus[(int)applicationPart] == null) TraceStatus[(int)applicationPart] = new List<bool>();
            // Make sure the array is at least big enough 
            while (TraceStatus[(int)applicationPart].Count <= activity) 
            { TraceStatus[(int)applicationPart].Add(!(applicationPart == ApplicationPart.Framework || (applicationPart == ApplicationPart.Application && cynotor.InitParameters.ApplicationTraceActivityEnumType != null))); } 
            // Set our enabled status for the requested activity
            TraceStatus[(int)applicationPart][activity] = enable;
            // Finally tell any interested state that tracing has changed
            var TracingChanged = Trace.TracingChanged;
            if (TracingChanged != null)
            { TracingChanged(cynotor.ng.logtrace, new TraceChangedEventArgs(applicationPart, activity, enable)); }
        }
        #endregion
        #region internal events
        /// <summary>
        /// Raised by both Enable overloads with the logtrace object as sender.
        /// </summary>
        internal static event EventHandler<TraceChangedEventArgs> TracingChanged;
        #endregion
        #region internal
        /// <summary>
        /// One activity list per part, indexed by the part's value; each starts null.
        /// </summary>
        private static List<bool>[] TraceStatus = new List<bool>[3];
        /// <summary>
        /// Null until the first part-level Enable call.
        /// </summary>
        private static List<bool> ApplicationPartTracestatus = null;
        #endregion
    }
    internal class TraceChangedEventArgs: EventArgs
    {
        internal TraceChangedEventArgs(ApplicationPart ApplicationPart, bool Enabled)
        { this.ApplicationPart = ApplicationPart; this.Enabled = Enabled; }
        internal TraceChangedEventArgs(ApplicationPart ApplicationPart, int Activity, bool Enabled)
        { this.ApplicationPart = ApplicationPart; this.Activity = Activity; this.Enabled = Enabled; }
        public readonly ApplicationPart ApplicationPart;
        /// <summary>
        /// Null when a whole part was switched rather than a single activity.
        /// </summary>
        public readonly int? Activity;
        public readonly bool Enabled;
    }
}
