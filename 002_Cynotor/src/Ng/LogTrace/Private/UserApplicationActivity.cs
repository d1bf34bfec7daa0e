/*
 * Singleton for application trace switches. Only the global switch is stored, and it starts true.
 * The per-activity setter ignores its input, and TraceEnabled answers true for any activity
 * regardless of stored state.
 */
using System.Collections.Generic;

namespace Cynotor.Ng.LogTrace.Private
{
    internal class UserApplicationActivity
    {
        #region Public
	    #region Properties
        public static UserApplicationActivity Instance { get { return _instance; } }
        #endregion

        public void  SetTraceStatus(bool bTraceOn) { _bEnabled = bTraceOn;}
        public void  SetTraceStatus(uint Activity, bool  bTraceOn) { }
        public bool  TraceEnabled(uint Activity) { return true; } 
        #endregion
        #region Private
        /// <summary>
        /// Starts with tracing on and an empty disabled list.
        /// </summary>
        private UserApplicationActivity() { _bEnabled = true; _listDisabled = new List<uint>(); }
        private static UserApplicationActivity _instance = new UserApplicationActivity();
        private bool _bEnabled;
        private List<uint> _listDisabled;
        #endregion
    }
}
