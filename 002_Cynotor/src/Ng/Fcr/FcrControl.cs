/*
 * Keeps one FcrControl object in a static field, reached internally through Instance. Init always
 * returns true and Exit does nothing.
 */
namespace Cynotor.Ng.Fcr
{
    /// <summary>
    /// Flow control communication class.
    /// </summary>
    public class FcrControl
    {
        #region Singleton.
        static FcrControl _instance = new FcrControl();
        internal static FcrControl Instance { get { return _instance; } }

        internal bool Init()
        {
            return true;
        }                

        internal void Exit()
        {
        }
        #endregion
    }
}
