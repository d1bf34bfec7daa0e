/*
 * Wraps either a call-history record or an SMS-history record so that both kinds can be read
 * through one timestamp and one other-party view.
 */
using System;

namespace WinRTBase.Code
{
    /// <summary>
    /// Each constructor sets just one of the two records, so a single instance always stands for
    /// either a call or an SMS.
    /// </summary>
    public class RecentlyContacted
    {
        private Dbs.History.Call.Record _call;
        private Dbs.History.Sms.Record _sms;

        public RecentlyContacted(Dbs.History.Call.Record call)
        {
            _call = call;
        }

        public RecentlyContacted(Dbs.History.Sms.Record sms)
        {
            _sms = sms;
        }

        /// <summary>
        /// For calls this is the call start and for messages the sent time; each getter throws if
        /// the wrapped record was null.
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                if (_call != null)
                    return _call.CallStart;

                if (_sms != null)
                    return _sms.Sent;

                throw new Exception("All objects are null");
            }
        }

        public string OtherPartyId
        {
            get
            {
                if (_call != null)
                    return _call.OtherPartyId;
                    
                if (_sms != null)
                    return _sms.OtherPartyId;

                throw new Exception("All objects are null");
            }
        }

        public short OtherPartyType
        {
            get
            {
                if (_call != null)
                    return _call.OtherPartyType;

                if (_sms != null)
                    return _sms.OtherPartyType;

                throw new Exception("All objects are null");
            }
        }
    }
}
