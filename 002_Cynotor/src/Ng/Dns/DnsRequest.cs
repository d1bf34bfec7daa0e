namespace Cynotor.Ng.Dns
{
    /// <summary>
    /// A pending resolve request that can be cancelled by its owner.
    /// </summary>
    public class DnsRequest
    {
        private IDns _pItf;

        public DnsRequest(IDns pItf)
        {
            _pItf = pItf;
        }

        /// <summary>
        /// Cancel the request, the interface will not be called anymore.
        /// </summary>
        public void Cancel()
        {
            // Cancel and the readers lock the same object, so a reader sees either the interface
            // or null.
            lock (cynotor.ng.synchronization)
            {
                _pItf = null;
            }
        }

        internal bool IsNotCancelled()
        {
            lock (cynotor.ng.synchronization)
            {
                return _pItf != null;
            }
        }

        /// <summary>
        /// Returns null after Cancel. Read it once and test that value, because a Cancel can land
        /// between IsNotCancelled and GetItf.
        /// </summary>
        internal IDns GetItf
        {
            get
            {
                lock (cynotor.ng.synchronization)
                {
                    return _pItf;
                }
            }
        }
    }
}
