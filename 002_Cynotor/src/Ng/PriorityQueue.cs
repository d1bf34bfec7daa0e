using System.Collections.Generic;

namespace Cynotor.Ng
{
	/// <summary>A very simple priority queue class.  They are set up as a sorted dictionary, containing queues (first-in-first-out collections).  When items are queued, specify the queue priority.  This allows a relatively easy way to have different priority message queues for delivery.</summary>
	public class PriorityQueue<T> : IComparer<int>
	{
		private readonly SortedDictionary<int, Queue<T>> Queues;

		/// <summary>Returns number of objects in all queues</summary>
		/// <returns>The count of queued objects</returns>
		/// <value>none</value>
		/// <remarks>none</remarks>
		public int Count { get; private set; }

		/// <summary>constructor for priorityqueue, dictionary is generic</summary>
		public PriorityQueue()
		{
			#pragma warning disable
			// The dictionary uses this instance as its comparer, so keys are ordered from the
			// highest priority down.
			Queues = new SortedDictionary<int, Queue<T>>( this );
			#pragma warning restore
		}

		/// <summary>Clears all queues.</summary>
		public void Clear()
		{
			// All members lock on this instance, so outside code that locks on the queue can block
			// them.
			lock( this )
			{
				foreach ( var Kvp in Queues )
					Kvp.Value.Clear();

				// Count is reset here, so after Clear it reports zero.
				Queues.Clear();
				Count = 0;
			}
		}

		/// <summary>Determines whether a queue contains the specified item. The equality operator compares method compares the item to all items in all queues, so care should be taken that a unique item is used for comparison.</summary>
		/// <param name="item">The requested item</param>
		/// <returns><c>true</c> if a queue contains the specified item</returns>
		/// <remarks>none</remarks>
		/// <value>none</value>
		public bool Contains( T item )
		{
			lock( this )
			{
				foreach ( var Kvp in Queues )
					if ( Kvp.Value.Contains( item ) ) return true;

				return false;
			}
		}

		/// <summary>Dequeues the highest priority item. If a lower priority queue is to be dequeued, all higher priority queues must be empty.  This method follows the same threading rules of Queue.Dequeue().</summary>
		/// <returns></returns>
		/// <remarks>none</remarks>
		/// <value>none</value>
		public T Dequeue()
		{
			lock( this )
			{
				// Enumeration follows the descending key order, so the first non-empty queue has
				// the highest priority. Emptied queues stay in the dictionary.
				foreach ( var Kvp in Queues )
				{
					if ( Kvp.Value.Count > 0 )
					{
						Count--;
						return Kvp.Value.Dequeue();
					}
				}

				throw new System.InvalidOperationException( "The queue is empty" );
			}
		}

		/// <summary>Enqueues an item for the specified priority.  A priority queue will automatically be created if none exists.</summary>
		/// <param name="Priority">priority of item that should be queued</param>
		/// <param name="item">item for queuing</param>
		/// <returns></returns>
		/// <remarks>none</remarks>
		/// <value>none</value>
		public void Enqueue( int Priority, T item )
		{
			lock( this )
			{
				Queue<T> q;

				if( !Queues.TryGetValue( Priority, out q ) )
				{
					q = new Queue<T>();
					Queues.Add( Priority, q );
				}

				q.Enqueue( item );
				Count += 1;
			}
		}

		/// <summary>Returns the next item to be dequeued, without dequeuing it.</summary>
		/// <returns>The next item in the queue</returns>
		/// <remarks>You should check before pooling if the queue is empty</remarks>
		/// <value>none</value>
		public T Peek()
		{
			lock( this )
			{
				foreach ( var Kvp in Queues )
					if ( Kvp.Value.Count > 0 )
						return (T)Kvp.Value.Peek();

				throw new System.InvalidOperationException( "The queue is empty" );
			}
		}

		int IComparer<int>.Compare( int x, int y )
		{
			// we want higher priority objects at the top
			return y - x;
		}
	}

}
