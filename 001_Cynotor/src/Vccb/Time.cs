using System;


namespace Cynotor.Vccb
{
    /// <summary>
    /// This class is used to store elapsed time in an integer value
    /// It's stored in miliseconds. So one second is 1000.
    /// First instanciate a class and put the stop- and start watch Operators with the same class (by using Init)
    /// </summary>
    public class Time
    {
        private long _RelativeTime;

        // this is needed to get absolute time and is depended (hier) on the platform.
        // we have to do it this way because c# does not know about GetTickCount and equivalents. time is also needed by ddos, so this have to be in this base project.
        public DateTime _StartTime = new DateTime(1970, 1, 1); // we need a startDate value to calculate GetAbsoluteTime

        public Time()
        {
            _RelativeTime = 0;
        }

        /// <summary>
        /// The shared instance must get Init before any static call, or those calls throw because
        /// _iTime is null.
        /// </summary>
        static Time _instance = new Time();

        public static Time Instance
        {
            get { return _instance; }
        }
        
        private ITime _iTime;
        /// <summary>
        ///allows the initialisation of the class
        /// </summary>
        /// <param name="iTime">interface to get TickCounts from platform</param>
        public void Init(ITime iTime)
        {
            _iTime = iTime;
        }
        
        /// <summary>
        /// This function updates this class instance and returns the new relative time stamp
        /// </summary>
        /// <returns>A long containing the elapsed milliseconds since the class starting </returns>
        public static long GetRelativeTime()
        {
            Time self = _instance;
            // Each call adds the milliseconds since the previous call, so the value only grows as
            // often as this is called.
            self._RelativeTime += self._iTime.GetMilliSecondsSinceLastCall();
            return self._RelativeTime;
        }

        public static long GetElapsedTime()
        {
            Time self = _instance;
            // Passed straight through from the platform and not tied to _RelativeTime.
            return self._iTime.GetElapsedMilliSecondsSinceStart();
        }

        /// <summary>
        /// Check if the Timer is running
        /// </summary>
        /// <returns></returns>
        public static bool IsRunning()
        {
            Time self = _instance;
            return self._iTime.IsRunning();
        }
    }
}
