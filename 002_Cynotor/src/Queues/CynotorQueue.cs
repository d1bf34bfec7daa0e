using System;
using System.Collections.Generic;
using System.Threading;

namespace Cynotor.Queues
{

	/// <summary>Queue class that supports synchronization and AutoDequeue for new Cynotor.Framework, C# 3.0</summary>
	public class CynotorQueue<T>
	{
		private Queue<T> myqueue;
		private bool bShutdown;

		private ManualResetEvent qEvent = new ManualResetEvent( false ); // dont forget that manual reset events are disposable

		/// <summary>Constructor for queue with given max capacity</summary>
		/// <param name="capacity">The queing capacity</param>
		/// <returns>none</returns>
		/// <value>none</value>
		public CynotorQueue( int capacity )
		{
			myqueue = new Queue<T>( capacity );
			bShutdown = false;
		}

		/// <summary>Delegate for dequeue callback</summary>
		public delegate void DequeuedCallback( T tItem );

		private DequeuedCallback be;

		/// <summary>Asyncronous callback event for AutoDequeue</summary>
		public event DequeuedCallback Dequeued
		{
			add
			{
				// Lock-free add: retry the combine until no other thread has changed the delegate
				// in between.
				DequeuedCallback dCopy = be;
				DequeuedCallback dPrevious;
				do
				{
					dPrevious = dCopy;
					var dTemp = (DequeuedCallback) System.Delegate.Combine( dPrevious, value );
					dCopy = System.Threading.Interlocked.CompareExchange(ref be, dTemp, dPrevious );
				} while( dCopy != dPrevious );
			}

			remove
			{
				DequeuedCallback dCopy = be;
				DequeuedCallback dPrevious;
				do
				{
					dPrevious = dCopy;
					var dTemp = (DequeuedCallback) System.Delegate.Remove( dPrevious, value );
					dCopy = System.Threading.Interlocked.CompareExchange(ref be, dTemp, dPrevious );
				} while( dCopy != dPrevious );
			}
		}

		/// <summary>Activates a queue for automatic dequeue.</summary>
		/// <returns>none</returns>
		/// <value>none</value>
		public void StartAutoDequeue()
		{
			lock( myqueue )
			{
				// The worker ends when Read returns eShutdown, which happens after SignalEnd once
				// the queue is empty.
				cynotor.ng.threadpool.StartThread( "Framework CynotorQueue for " + typeof( T ), () => readQueue() );
			}
		}

		private void readQueue()
		{
			T tObject = default( T );

			EReadResult eResult;
			while( ( eResult = Read( out tObject ) ) != EReadResult.eShutdown )
			{
				// The field is read once into a local, so a handler removed concurrently cannot
				// leave a null invocation.
				DequeuedCallback bCopy = be;
				if( eResult == EReadResult.eOk && bCopy != null )
				{
					bCopy.Invoke( tObject );
				}
			}
		}

		/// <summary>Reads an Object from the queue. Blocks if the queue is empty.</summary>
		/// <param name="tObject">The read object</param>
		/// <returns><c>eShutdown</c> if the EndQueue was called, else <c>eOk</c></returns>
		/// <remarks>none</remarks>
		/// <value>none</value>
		public EReadResult Read( out T tObject )
		{
			return Read( out tObject, -1 );
		}

		/// <summary>Reads an Object from the queue</summary>
		/// <param name="tObject">The read object</param>
		/// <param name="iWaitTime">Time to wait in ms. 0 = do not wait, -1 = wait forever</param>
		/// <returns><c>eOk</c> if object was lagen off, <c>eTimeout</c> if no data is lagen off, <c>eShutdown</c> if end queue was called</returns>
		/// <remarks>none</remarks>
		/// <value>none</value>
		public EReadResult Read( out T tObject, int iWaitTime )
		{
			tObject = default( T );

			lock( myqueue )
			{
				if( myqueue.Count > 0 )
				{
					tObject =  (T) myqueue.Dequeue();
					return EReadResult.eOk;

				}
				else if( bShutdown == true )
				{
					return EReadResult.eShutdown;
				}
                else if( iWaitTime == 0 )
                {
                    return EReadResult.eTimeout;
                }
				else
				{
					// The event is reset while the lock is held, so a Write after this point sets
					// it again and the wake-up is not lost.
					qEvent.Reset();
				}
			}

			


			// A wait of -1 blocks until Write or SignalEnd. After a wake-up another reader may
			// already have taken the item, which gives eTimeout.
			if( qEvent.WaitOne( iWaitTime ) == false )
				return EReadResult.eTimeout;

			lock( myqueue )
			{
				if( myqueue.Count > 0 )
				{
					tObject = (T) myqueue.Dequeue();
					return EReadResult.eOk;

				}
				else if( bShutdown == true )
				{
					return EReadResult.eShutdown;
				}

				return EReadResult.eTimeout;
			}
		}

		/// <summary>Add an object into the queue</summary>
		/// <param name="tObject">The object which lates into the queue</param>
		/// <returns>bool false if shutdown</returns>
		/// <remarks>none</remarks>
		/// <value>none</value>
		public bool Write( T tObject )
		{
			lock( myqueue )
			{
				if( bShutdown == true )
				{
					return false;
				}

				myqueue.Enqueue( (T) tObject );
				// The event stays set until a reader finds the queue empty and resets it.
				qEvent.Set();
			}

			return true;
		}

		/// <summary>Signals the end of the queue. Readers get <c>eShutdown</c> once the queue is empty.</summary>
		/// <remarks>none</remarks>
		/// <value>none</value>
		public void SignalEnd()
		{
			lock( myqueue )
			{
				bShutdown = true;
				// Setting the event wakes blocked readers so they can return eShutdown.
				qEvent.Set();
			}
		}

		/// <summary>Resets the queue to read</summary>
		/// <remarks>none</remarks>
		/// <value>none</value>
		public void Reset( )
		{
			lock( myqueue )
			{
				// Clears the shutdown flag but does not reset the event, so the next Read rechecks
				// the queue.
				bShutdown = false;
				myqueue.Clear();
			}
		}

		/// <summary>Returs the actual count of elements in the queue.</summary>
		public int Count
		{
			get
			{
				lock( myqueue )
				{
					return myqueue.Count;
				}
			}
		}

		/// <summary>Clears all the stuff in the queue.</summary>
		public void Clear()
		{
			lock( myqueue )
			{
				myqueue.Clear();
			}
		}

		/// <summary>Clears the queue and releases the wait event.</summary>
		public void Close()
		{
			Clear();
			// After Dispose, any later Read or Write that touches the event throws.
			qEvent.Dispose();
		}
	}
}
