/*
 * Singleton offering a global framework trace switch and a per-activity one; both overloads keep
 * no state, so calls change nothing.
 */
namespace Cynotor.Ng.LogTrace.Private
{
    internal class FrameWorkActivity
    {
        #region Public
        #region Properties
        public static FrameWorkActivity Instance { get { return _instance; } }
        #endregion
        public void SetTraceStatus(bool bTraceOn) { }
        public void SetTraceStatus(EFrameworkActivity eFrameworkActivity, bool bTraceOn) { }
        #endregion
        #region Private
        private static FrameWorkActivity _instance = new FrameWorkActivity();
        #endregion
    }
}
