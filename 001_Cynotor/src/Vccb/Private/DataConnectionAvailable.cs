/*
 * Polls a connection selector until it reports a data connection, then tells the listener Ok, or
 * tells it Timeout once the retries run out. Start stores both interfaces, resets the counters and
 * arms a timer of 10 with this object as the callback. Each expiry either finishes or arms a new
 * timer of 500. Cancel stops a pending timer.
 */
using Cynotor.Ng.TimersV2;

namespace Cynotor.Vccb.Private
{
    public class DataConnectionAvailable : ITimers
    {
        bool _bIsTimerRunning;
        object _SystemReference;
        int _iRetryCount;
        int _iMaxRetries;

        IDataConnectionAvailable _iDataConnectionAvailable;
        IVtpConnectionSelector _iConnectionSelector;

        public void Start(IVtpConnectionSelector iConnectionSelector, IDataConnectionAvailable iDataConnectionAvailable)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start"))
            {
                _iDataConnectionAvailable = iDataConnectionAvailable;
                _iConnectionSelector = iConnectionSelector;
                _bIsTimerRunning = true;
                // Starting at -1 makes the first expiry count 0, so checks run at counts 0 through
                // 6. The eighth expiry, with count 7, reports Timeout without checking, after one
                // timer of 10 plus seven of 500.
                _iRetryCount = -1;
                _iMaxRetries = 6;
                Cynotor.Ng.TimersV2.CTimers.Instance.Start(10, this, this, out _SystemReference);
            }
        }

        public void Cancel()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Cancel"))
            {
                if (_bIsTimerRunning)
                {
                    CTimers.Instance.Cancel(_SystemReference);
                    _SystemReference = null;
                }
            }
        }

        void ITimers.Expired(object systemReference, object clientReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Expired"))
            {
                // Cleared on entry because this timer has just fired. It is set again only when a
                // new timer is armed, and Cancel looks at it to decide whether there is anything
                // to cancel.
                _bIsTimerRunning = false;

                _iRetryCount++;

                if (_iRetryCount > _iMaxRetries)
                {
                    _iDataConnectionAvailable.IDataConnectionAvailable_Timeout();
                }
                else if (_iConnectionSelector.IConnectionsIsDataConnectionAvailable())
                {
                    _iDataConnectionAvailable.IDataConnectionAvailable_Ok();
                }
                else
                {
                    Cynotor.Ng.TimersV2.CTimers.Instance.Start(500, this, this, out _SystemReference);
                    _bIsTimerRunning = true;
                }
            }
        }
    }
}
