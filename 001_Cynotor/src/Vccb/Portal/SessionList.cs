/*
 * Holds the process-wide list of Session objects created by Session.Start, reached through the
 * single Instance, and lets callers add, remove and look up sessions by connection and id.
 */
namespace Cynotor.Vccb.Portal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Cynotor.Ng.Messaging;

    internal class SessionList
    {
        private static readonly SessionList _instance = new SessionList();
        internal static SessionList Instance
        {
            get
            {
                return _instance;
            }
        }

        public void Add(Session session)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Add"))
            {
                // No duplicate check is made, so the same session or the same connection and id
                // pair can be added twice.
                _OutboundSessionList.Add(session);
            }
        }

        public void Remove (Session session)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Remove"))
            {
                // Session does not override Equals, so List.Remove matches by reference and still
                // finds the session after Clear has nulled its connection; removing a session that
                // is not listed does nothing.
                session.Clear();

                _OutboundSessionList.Remove(session);
            }
        }

        public Session Get(object systemReferenceConnection, UInt32 sessionId)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Get"))
            {
                // The connection is compared by reference. Returns null when nothing matches, and
                // SingleOrDefault throws InvalidOperationException when two listed sessions share
                // the connection and id.
                return _OutboundSessionList.SingleOrDefault(x => x._SystemReferenceConnection == systemReferenceConnection && x._SessionId == sessionId);
            }
        }

        private List<Session> _OutboundSessionList = new List<Session>();
    }
}
