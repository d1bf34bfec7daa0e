/*
 * Holds one shared Dns object reached through Instance. Init reports success with true, while Exit
 * and ResolveHost return without doing anything.
 */
using Cynotor.Ng.Dns.Private;

namespace Cynotor.Ng.Dns
{
    public class Dns
    {
        static Dns _instance = new Dns();
        internal static Dns Instance { get { return _instance; } }

        internal bool Init()
        {
            return true;
        }


        internal void Exit()
        {
        }

        #region Public

        public void ResolveHost(string sHostToResolve, object UserRef, IDns Itf)
        {
        }

        #endregion
    }
}
