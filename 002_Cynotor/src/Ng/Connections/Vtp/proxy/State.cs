/*
 * Drives one proxy connection through connecting, PAS exchange, retry and operational phases by
 * means of singleton state objects derived from this class. Each event a context can receive is a
 * virtual method here that throws an Exception naming the method and the current state. A derived
 * state therefore overrides only the events it accepts, and any other event is rejected with an
 * exception. Transitions go through setState, which hands the next state to Context. The derived
 * states then call further Context methods to start timers, send requests or report results.
 */
using System;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp.messages;
namespace Cynotor.Ng.Connections.Vtp.proxy
{
	public abstract class State
	{
	    /// <summary>
	    /// Set once from GetType().Name in the constructor, so it holds the runtime class name of
	    /// the derived state (for example "StateProxyOperational"), not "State". It is appended to
	    /// every IllegalState message.
	    /// </summary>
	    public string Name { get; private set; }

		/// <summary>
		/// Derived states are static singletons, so this property is shared by every user of that
		/// instance. It must be assigned before any handler runs, or setState and the Context calls
		/// throw NullReferenceException.
		/// </summary>
		public Private.VtpPrivate Context { get; set; }

		protected State()
		{
		    using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, ".ctor"))
		    {
		        Name = GetType().Name;
		    }
		}


		/// <summary>
		/// Stores nothing here and hands the transition to Context. Derived states call it before
		/// the Context calls that may raise follow-up events, so those events reach the new state
		/// instead of the old one.
		/// </summary>
		protected void setState(State state)
		{
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "setState"))
			{
				Context.setState(state);
			}
		}


		///
		///<summary>
		///* Client API calls
		///</summary>

		public virtual void start(string vtpProxy)
		{
			// The state name is appended with no separator. For example, calling start on
			// StateProxyOperational throws "IllegalState: start()StateProxyOperational".
			throw new Exception("IllegalState: start()" + Name);
		}

		public virtual void EmergencyProxyRetrieved(VtpSettings.Proxy proxy)
		{
			throw new Exception("IllegalState: EmergencyProxyRetrieved(VtpSettings.Proxy proxy)" + Name);
		}

        public virtual void EmergencyProxyRetrieveFinished()
        {
            throw new Exception("IllegalState: EmergencyProxyRetrieveFinished()" + Name);
        }

		///
		///<summary>
		///* Proxy message received
		///</summary>

		public virtual void echoResponse(int packetNr)
		{
			throw new Exception("IllegalState: echoResponse(int packetNr)" + Name);
		}


		///
		///<summary>
		///* Timer fired event
		///</summary>

		public virtual void echoTimerFired()
		{
			throw new Exception("IllegalState: echoTimerFired()" + Name);
		}


		public virtual void pasResponseTimerFired()
		{
			throw new Exception("IllegalState: pasResponseTimerFired()" + Name);
		}


		///
		///<summary>
		///* PAS Events
		///</summary>

		public virtual void pasConnected()
		{
			throw new Exception("IllegalState: pasConnected()" + Name);
		}


		public virtual void pasConnectError(string reason)
		{
			throw new Exception("IllegalState: pasConnectError(String reason)" + Name);
		}


		public virtual void pasConnectRefused()
		{
			throw new Exception("IllegalState: pasConnectRefused()" + Name);
		}


		public virtual void idleReportTimerFired(string reason)
		{
			throw new Exception("IllegalState: idleReportTimerFired(String reason)" + Name);
		}


		///
		///<summary>
		///* Client internal events
		///</summary>

		public virtual void sessionRetryTimerFired()
		{
			throw new Exception("IllegalState: sessionRetryTimerFired()" + Name);
		}


		///
		///<summary>
		///* Connection events
		///</summary>

		public virtual void connectTimerFired()
		{
			throw new Exception("IllegalState: connectTimerFired()" + Name);
		}


		public virtual void connectError(int error, string reason)
		{
			throw new Exception("IllegalState: connectError(int error, String reason)" + Name);
		}


		public virtual void connected()
		{
			throw new Exception("IllegalState: connected()" + Name);
		}


		public virtual void disconnected(int error, string reason)
		{
			throw new Exception("IllegalState: disconnected(int error, String reason)" + Name);
		}


		///
		///<summary>
		///* PAS Response events
		///</summary>

		public virtual void pasResponse(PasClientMessage message)
		{
			throw new Exception("IllegalState: pasResponse(PasClientMessage message)" + Name);
		}


		public virtual void pasReject(string reason)
		{
			throw new Exception("IllegalState: pasReject(String reason)" + Name);
		}


		public virtual void pasSessionEnded()
		{
			throw new Exception("IllegalState: pasSessionEnded()" + Name);
		}


		///
		///<summary>
		///* Proxy events
		///</summary>

		public virtual void shutdownRequestFromProxy()
		{
			throw new Exception("IllegalState: shutdownRequestFromProxy()" + Name);
		}


		///
		///<summary>
		///* Cancel request from user
		///</summary>

		public virtual void cancel()
		{
			throw new Exception("IllegalState: cancel()" + Name);
		}


		public virtual void noMoreActiveSessions()
		{
			throw new Exception("IllegalState: noMoreActiveSessions()" + Name);
		}
	}
}
