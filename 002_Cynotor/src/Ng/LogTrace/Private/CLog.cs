/*
 * Singleton log sink whose members do nothing: Init always reports true, and Log discards its
 * text.
 */
namespace Cynotor.Ng.LogTrace.Private
{
    class CLog
    {
        public static CLog Instance { get { return instance; } }
        private CLog() { }
        ~CLog() { }

        public   bool Init() { return true; }
        public   void Exit() { }
        
        internal void Log(string Text) { }
        private static readonly CLog instance = new CLog();
    }
}
