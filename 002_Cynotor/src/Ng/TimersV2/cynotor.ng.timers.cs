/*
 * Adapts a delegate to the ITimers callback: an ExpiredAction stores the given two-argument
 * action, and Expired passes both references straight to it.
 */
using System;
using Cynotor.Ng.Safetickcount;
using Cynotor.Ng.Timers;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng;

namespace Cynotor.Ng.TimersV2
{
    public class ExpiredAction : ITimers
    {
        System.Action<object, object> expiredAction;

        public ExpiredAction(System.Action<object, object> expiredAction)
        {
            this.expiredAction = expiredAction;
        }

        public void Expired(object systemReference, object clientReference)
        {
            expiredAction.Invoke(systemReference, clientReference);
        }
    }
}
