/*
 * Opens client-to-agent portal sessions over a connection and keeps them findable. Start wraps the
 * caller's message in a portal message of type send-from-client-to-agent, with a sender-created id
 * taken from a static counter, and sends it on the connection. It then builds a Session holding
 * the connection, id, callback interface and client reference, and registers it in
 * SessionList.Instance. The Session is handed back as an opaque systemReference, which Cancel
 * takes to unregister the session and drop its references.
 */
using System;
using System.Collections.Generic;
using Messages;
using Cynotor.Ng.Messaging;

namespace Cynotor.Vccb.Portal
{
    public class Session
    {
        /// <summary>
        /// Shared by every Start call, whatever the connection: each call takes the current value
        /// and then increments it, so ids start at 0 and rise by one per started session.
        /// </summary>
        private static UInt32 _NextSessionId = 0;

        internal UInt32 _SessionId;
        internal ISession _Interface;
        internal object _ClientReference;
        internal object _SystemReferenceConnection;

        public static bool Start (object systemReferenceConnection, ISession interFace, object clientReference, out object systemReference, CMessage message)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start"))
            {
                VoipClientAndConnectionServerMessage PortalSessionMessage = new VoipClientAndConnectionServerMessage();
                PortalSessionMessage.iePortalMessage.Present = true;
                PortalSessionMessage.iePortalMessage.Message.Value.ieMessageType.Present = true;
                PortalSessionMessage.iePortalMessage.Message.Value.ieMessageType.m_eMessageType.Value = PortalMessage.MessageType.EMessageType.eSEND_FROM_CLIENT_TO_AGENT;
                PortalSessionMessage.iePortalMessage.Message.Value.ieSessionId.Present = true;
                PortalSessionMessage.iePortalMessage.Message.Value.ieSessionId.m_bIdCreatedBySender = true;
                PortalSessionMessage.iePortalMessage.Message.Value.ieSessionId.m_uiId = _NextSessionId++;
                PortalSessionMessage.iePortalMessage.Message.Value.iePayload.Present = true;
                PortalSessionMessage.iePortalMessage.Message.Value.iePayload.Data = message;

                // The connection reference must be a Connection. With the as cast, any other
                // object yields null, and Send below then throws a NullReferenceException.
                Connection _Connection = systemReferenceConnection as Connection;

                _Connection.Send(PortalSessionMessage);

                // The session is built only after Send, and it reuses the id written into the sent
                // message, so SessionList.Get finds it by the same connection and id pair.
                Session session = new Session(systemReferenceConnection, PortalSessionMessage.iePortalMessage.Message.Value.ieSessionId.m_uiId, interFace, clientReference);

                SessionList.Instance.Add(session);

                systemReference = session;

                // The shown path never returns false; a failure surfaces as an exception instead.
                return true;
            }
        }

        public static void Cancel (object systemReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Cancel"))
            {
                // A systemReference that is not a Session becomes null here, and Remove then
                // throws when it tries to clear it.
                Session session = systemReference as Session;

                SessionList.Instance.Remove(session);

                session.Clear();
            }
        }

        internal Session (object systemReferenceConnection, UInt32 sessionId, ISession interFace, object clientReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, ".ctor"))
            {
                _SystemReferenceConnection = systemReferenceConnection;
                _SessionId = sessionId;
                _Interface = interFace;
                _ClientReference = clientReference;
            }
        }

        internal void Clear()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Clear"))
            {
                _SystemReferenceConnection = null;
                _Interface = null;
                _ClientReference = null;
            }
        }
    }
}
