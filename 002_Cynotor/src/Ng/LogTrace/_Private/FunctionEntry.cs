/*
 * Disposable scope that marks entry into a traced method. Each constructor writes the method name,
 * optionally with a formatted description, and then pushes indentation. Dispose restores
 * _CurrentEntry to the parent and pops indentation. When ReEntering has been set, Dispose instead
 * writes a "Resuming" line naming the parent and pushes again, or resets indentation to zero if
 * there is no parent.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace Cynotor.Ng.LogTrace._Private
{
    class FunctionEntry : IDisposable
    {
        internal static FunctionEntry _CurrentEntry;

        private FunctionEntry _Parent;
        internal string _text;

        private bool _ReEntering;
        public bool ReEntering
        { 
            private get
            { return _ReEntering; }
            set
            {
                // Setting the flag marks this entry and every ancestor along the _Parent chain, so
                // each enclosing scope takes the resume path when it is disposed.
                for (var entry = this; entry != null; entry = entry._Parent) entry._ReEntering = value;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)] // To suppress tail calls
        internal FunctionEntry(ApplicationPart applicationPart, Activity activity, string callingMethod = null)
        { cynotor.ng.logtrace.Trace(callingMethod);  cynotor.ng.logtrace.indent.Push(); }
        [MethodImpl(MethodImplOptions.NoInlining)] // To suppress tail calls
        internal FunctionEntry(ApplicationPart applicationPart, Activity activity, string callingMethod, string Description, object[] args)
        {
            // When args is null, Description is inserted as it stands and is not used as a format
            // string.
            if( args != null )
            cynotor.ng.logtrace.Trace(string.Format("{0} ({1})", callingMethod, string.Format(Description, args)));
            else
            cynotor.ng.logtrace.Trace(string.Format("{0} ({1})", callingMethod, Description));
            cynotor.ng.logtrace.indent.Push(); 
        }

        public void Dispose()
        {
            _CurrentEntry = _Parent;
            System.GC.SuppressFinalize(this);
            if (!_ReEntering)
                cynotor.ng.logtrace.indent.Pop();
            else
            {
                // The push after "Resuming" keeps the parent's depth, so the resumed scope stays
                // indented under its new line.
                if (_Parent != null)
                {
                    cynotor.ng.logtrace.Trace(0, "Resuming {0}", _Parent._text);
                    cynotor.ng.logtrace.indent.Push();
                }
                else
                {
                    // With no parent left, indentation goes straight back to zero, which also sets
                    // PoppedToZero.
                    cynotor.ng.logtrace.indent.Level = 0;
                }
            }
        }
    }
}
