/*
 * Opens two kinds of portal session on vccb.connection, one carrying an ENABLE_CONNECTION request
 * and one a TEST_CONNECTION request, and only traces what comes back. Each class's static Start
 * builds a ConnectionServerMessage with just the message type set, creates an instance as the
 * ISession callback target and passes a null client reference. Session replies and stop notices
 * are decoded and traced when decoding succeeds. Failures are marked only by the function-entry
 * trace.
 */
using Cynotor.Ng.LogTrace;


namespace Cynotor.Vccb.Session.Outbound.ConnectionServer
{
	public class RelayToUserServer : Cynotor.Vccb.Portal.ISession
	{
		/// <summary>
		/// System reference of the open session, set by Session.Start through its out argument.
		/// </summary>
		private object _SystemReferenceSession = null;

		//===================================================================
		public static bool Start()
		{
			using (CLogTrace.FunctionEntry(0, null, "Start"))
			{
				RelayToUserServer instance = new RelayToUserServer();

				Messages.ConnectionServerMessage incomingMessage = new Messages.ConnectionServerMessage();

				incomingMessage.ieMessageType.Present = true;
				// The message type is the only element set here, so it alone says what this
				// session asks for.
				incomingMessage.ieMessageType.m_eMessageType.Value = Messages.ConnectionServerMessage.MessageType.EMessageType.ENABLE_CONNECTION;

				// The instance passed in receives the ISession callbacks, and the boolean result
				// of Session.Start is returned as is.
				return Cynotor.Vccb.Portal.Session.Start(vccb.connection, instance, null, out instance._SystemReferenceSession, incomingMessage);
			}
		}



		//===================================================================
		void Cynotor.Vccb.Portal.ISession.ISessionFailed( object systemReference, object clientReference, string description )
		{
			// A failure is only recorded by the function-entry trace; nothing else happens.
			using( CLogTrace.FunctionEntry() )
			{

			}
		}

		//===================================================================
		void Cynotor.Vccb.Portal.ISession.ISessionMessage(object systemReference, object clientReference, Cynotor.Ng.Messaging.CBinaryField data)
		{
			using( CLogTrace.FunctionEntry() )
			{
				// A null payload is skipped, and a payload that fails to decode is dropped without
				// any trace.
				if( data != null )
				{
					var	message = new Messages.ConnectionServerMessage();

					if( message.Decode(data) )
					{
						cynotor.ng.logtrace.TraceMultiLineFunctionParameter( 0, "ConnectionServerMessage", message );
					}
				}
			}
		}

		//===================================================================
		void Cynotor.Vccb.Portal.ISession.ISessionStopped(object systemReference, object clientReference, Cynotor.Ng.Messaging.CBinaryField data)
		{
			using( CLogTrace.FunctionEntry() )
			{
				// Stop notices are handled like ordinary session messages: decoded when present
				// and then traced.
				if( data != null )
				{
					var	message = new Messages.ConnectionServerMessage();

					if( message.Decode(data) )
					{
						cynotor.ng.logtrace.TraceMultiLineFunctionParameter( 0, "ConnectionServerMessage", message );
					}
				}
			}
		}
	}

	
	/// <summary>
	/// Same flow as RelayToUserServer, but the request type is TEST_CONNECTION.
	/// </summary>
	public class Test: Cynotor.Vccb.Portal.ISession
	{

		private object _SystemReferenceSession = null;

		//===================================================================
		public static bool Start()
		{
			using (CLogTrace.FunctionEntry(0, null, "Start"))
			{
				Test instance = new Test();

				Messages.ConnectionServerMessage incomingMessage = new Messages.ConnectionServerMessage();

				incomingMessage.ieMessageType.Present = true;
				incomingMessage.ieMessageType.m_eMessageType.Value = Messages.ConnectionServerMessage.MessageType.EMessageType.TEST_CONNECTION;

				return Cynotor.Vccb.Portal.Session.Start( vccb.connection, instance, null, out instance._SystemReferenceSession, incomingMessage);
			}
		}



		//===================================================================
		void Cynotor.Vccb.Portal.ISession.ISessionFailed( object systemReference, object clientReference, string description )
		{
			using( CLogTrace.FunctionEntry() )
			{

			}
		}

		//===================================================================
		void Cynotor.Vccb.Portal.ISession.ISessionMessage(object systemReference, object clientReference, Cynotor.Ng.Messaging.CBinaryField data)
		{
			using( CLogTrace.FunctionEntry() )
			{
				// As in RelayToUserServer, a null or undecodable payload produces no trace output.
				if( data != null )
				{
					var	message = new Messages.ConnectionServerMessage();

					if( message.Decode(data) )
					{
						cynotor.ng.logtrace.TraceMultiLineFunctionParameter( 0, "ConnectionServerMessage", message );
					}
				}
			}
		}

		//===================================================================
		void Cynotor.Vccb.Portal.ISession.ISessionStopped(object systemReference, object clientReference, Cynotor.Ng.Messaging.CBinaryField data)
		{
			using( CLogTrace.FunctionEntry() )
			{
				if( data != null )
				{
					var	message = new Messages.ConnectionServerMessage();

					if( message.Decode(data) )
					{
						cynotor.ng.logtrace.TraceMultiLineFunctionParameter( 0, "ConnectionServerMessage", message );
					}
				}
			}
		}
	}
}
