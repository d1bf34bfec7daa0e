using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Cynotor.Ng; // CSynchronization
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.MemQueue.Private
{
    /// <summary>
    /// Queue object to queue up messages to a client bound queue.
    /// </summary>
    /// <typeparam name="T">Messages.</typeparam>
    internal class MemQueue<T>
    {
        /// <summary>
        /// Queue for request in order of request.
        /// </summary>      
        private Queue<ElementRequest<T>> _qRequest = new Queue<ElementRequest<T>>();

        /// <summary>
        /// Queue for disposing elements in order received.
        /// </summary>
        private LinkedList<T> _qElements = new LinkedList<T>();

        /// <summary>
        /// Flags the queue was stopped by upper level.
        /// </summary>
        private bool _bIsStopped;

        /// <summary>
        /// Flags the queue was stopped and did inform all the remaining item requests.
        /// </summary>
        private bool _bReadEnded;

        /// <summary>
        /// Internal event as a message for the reader thread.
        /// </summary>
        private ManualResetEvent _event = new ManualResetEvent(false);

        /// <summary>
        /// Object reference that is passed when queue was stopped.
        /// </summary>
        private Object _itfClientRef;

        public MemQueue()
        {
            // Without the reader thread no StartRead request is ever answered.
            cynotor.ng.threadpool.StartThread("MemQueue", () => ReadThread());
        }

        /// <summary>
        /// Instead of read last element of queue all remaining requests for messages will be informedd of
        /// stopped queue.
        /// Events might be placed events after call of this functions... The will be ignored.
        /// </summary>
        /// <param name="ClientReference">Refernce passed to queue consumer calls.</param>
        public void Stop(Object ClientReference)
        {
            // Store the reference before raising the flag, so a reader that sees the stop also
            // sees the reference to pass on.
            _itfClientRef = ClientReference;
            _bIsStopped = true;
            // Wakes the reader thread even with no new element, so it can tell pending requests
            // that the queue stopped.
            _event.Set();
        }
 
        /// <summary>
        /// Add messages to tail of queue. In case of message FIFO is on, otherwise its FILO messaging.
        /// Function can be called from multiple threads and not be blocked.
        /// </summary>
        /// <param name="element">Element to eb enqueued</param>
        public void AddTail(T element)
        {
            // Once stopped, no element may be added; the reader thread may already have ended and
            // released the event.
            if (_bIsStopped == true)
            {
                throw new Exception("Written to queue after is was stopped??");  
            }
            // Tail is where DeliverWhatIsPossible takes from, so elements added here are delivered
            // first (LIFO with respect to AddHead).
            _qElements.AddLast(element);
            _event.Set();
        }

        /// <summary>
        /// Add messages to head of queue. In case of message FIFO is on, otherwise its LIFO messaging.
        /// Function can be called from multiple threads and not be blocked.
        /// </summary>
        /// <param name="element">Element to eb enqueued</param>
        public void AddHead(T element)
        {
            if (_bIsStopped == true)
            {
                throw new Exception("Written to queue after is was stopped??");
            }
            // Head is the far end from delivery; elements added here wait behind everything
            // already queued.
            _qElements.AddFirst(element);
            _event.Set();
        }

        /// <summary>
        /// Number of elements in queue. 
        /// </summary>
        public int Count
        {
            get
            {
                return _qElements.Count;
            }
        }

        /// <summary>
        /// Read first entry from queue.
        /// No requst is queued.
        /// </summary>
        /// <param name="element">
        /// When function is executed in case of success the first queue entry.
        /// </param>
        /// <returns>
        /// Retruns status of message which is either:
        /// - EReadResult.ElementRead - Queue entry is available in out paramter
        /// - EReadResult.NoElements - Queue is empty
        /// - EReadResult.Stopped - Queue is stopped
        /// </returns>
        public EReadResult ReadHead(out T element)
        {
            // An empty queue returns NoElements while running and Stopped after Stop, with element
            // left at default(T).
            if (_qElements.Count == 0)
            {
                element = default(T);
                if (_bIsStopped == false)
	            {
                    return EReadResult.NoElements;
	            }
                else
                {
                    //Make sure the event will be signaled again if it was run oce already 
                    //and an event set after it was stopped was placed.
                    if (_bReadEnded == false)
                    {
                        // Re-signal so the reader thread runs once more and finishes, unless it
                        // already informed all requests.
                        _event.Set();
                    }
                    
                    return EReadResult.Stopped;
                }
            }
            // Takes from the head, the opposite end to the one DeliverWhatIsPossible delivers
            // from.
            element = _qElements.First();
            _qElements.RemoveFirst();
            return EReadResult.ElementRead;
        }

        /// <summary>
        /// Read last entry from queue.
        /// No requst is queued.
        /// </summary>
        /// <param name="element">
        /// When function is executed in case of success the last queue entry.
        /// </param>
        /// <returns>
        /// Retruns status of message which is either:
        /// - EReadResult.ElementRead - Queue entry is available in out paramter
        /// - EReadResult.NoElements - Queue is empty
        /// - EReadResult.Stopped - Queue is stopped
        /// </returns>
        public EReadResult ReadTail(out T element)
        {
            if (_qElements.Count == 0)
            {
                element = default(T);
                if (_bIsStopped == false)
                {
                    return EReadResult.NoElements;
                }
                else
                {
                    //Make sure the event will be signaled again if it was run oce already 
                    //and an event set after it was stopped was placed.
                    if (_bReadEnded == false)
                    {
                        _event.Set();
                    }

                    return EReadResult.Stopped;
                }
            }
            // Takes from the tail, the same end that DeliverWhatIsPossible delivers from.
            element = _qElements.Last();
            _qElements.RemoveLast();
            return EReadResult.ElementRead;
        }

        /// <summary>
        /// Read of a message in queue must not nessecarily be one, but can be more messages.
        /// There is placed a download in queue that a message is accepted by consumer. (similar to async-await)
        /// </summary>
        /// <param name="Itf">Interface funciton to call</param>
        /// <param name="ClientReference">Reference to a data object pased in to consumer</param>
        /// <param name="SystemReference">Reference identifying the pending request.</param>
        public void StartRead(IMemQueueReader<T> Itf,
                               Object ClientReference,
                               out Object SystemReference)
        {
            // The request object itself is the handle returned to the caller; CancelRead casts it
            // back.
            ElementRequest<T> elr = new ElementRequest<T>(Itf, ClientReference);
            SystemReference = elr;
            // Requests are served strictly in the order they were started.
            _qRequest.Enqueue(elr);
        }

        /// <summary>
        /// Cancels a one async read order, no resulting telegram will be generated.
        /// </summary>
        /// <param name="SystemReference">Reference identifying a pending request.</param>
        public void CancelRead(Object SystemReference)
        {
            // The handle must be the object returned by StartRead, otherwise the cast throws.
            ElementRequest<T> erReq = (ElementRequest<T>)SystemReference;
            // A cancelled request stays queued and is skipped and dropped when the reader reaches
            // it.
            erReq.Cancelled = true;
        }

        private void ReadThread()
        {
            while (true)
            {
                // Blocks until an add, a stop or a re-signal sets the event.
                _event.WaitOne();
                bool bLockTaken = false;
                Cynotor.Ng.Synchronization1.CSynchronization syncInstance = null;
                try
                {
                    syncInstance = cynotor.ng.synchronization;
                    System.Threading.Monitor.Enter(syncInstance, ref bLockTaken);

                    // Reset under the lock before delivering, so a Set from an add during delivery
                    // is not lost and triggers another pass.
                    _event.Reset();
                    DeliverWhatIsPossible();

                    // The thread ends only when stopped and fully drained, after
                    // DeliverWhatIsPossible has already informed all pending requests.
                    if (_bIsStopped == true &&
                        _qElements.Count == 0)
                    {
                        // Set before disposing so ReadHead and ReadTail stop calling Set on the
                        // disposed event.
                        _bReadEnded = true;
                        _event.Dispose();
                        break;
                    }
                }
                finally
                {
                    if (bLockTaken == true)
                    {
                        System.Threading.Monitor.Exit(syncInstance);
                    }
                }
                
            } //while(true)
        }


        /// <summary>
        /// The gecko of the reader Thread. It delivers data as long as everything is readable.
        /// When the queue was stopped and no messages are left, all pending requests are informed.
        /// </summary>
        private void DeliverWhatIsPossible()
        {
            while (true)
            {
                // With no elements left, wait for more unless stopped; a stopped queue answers
                // every remaining request with Stopped.
                if (_qElements.Count == 0)
                {
                    if (_bIsStopped == true)
                    {
                        //Inform consumer of queue that no more data radeable.
                        while (_qRequest.Count > 0)
                        {
                            ElementRequest<T> erReq = _qRequest.Dequeue();

                            if (erReq.Cancelled == false)
                            {
                                erReq.Itf.Stopped(this, erReq.ClientReference);

                                // Drop the references so the request holds neither the consumer
                                // nor its data after its one answer.
                                erReq.ClientReference = null;
                                erReq.Itf = null;
                            }
                        }
                    }
                    return;
                }
                if (_qRequest.Count > 0)
                {
                    ElementRequest<T> erReq;
                    Boolean bCanDeliver = false;
                    // Skip over cancelled requests until a live one is found or the request queue
                    // runs out.
                    do
                    {
                        erReq = _qRequest.Dequeue();
                        bCanDeliver = erReq.Cancelled == false;
                    }
                    while (bCanDeliver == false && _qRequest.Count > 0);

                    // If only cancelled requests were left, the loop continues and ends at the
                    // empty request queue.
                    if (bCanDeliver == true)
                    {
                        // Delivery takes from the tail, so AddTail elements go out first.
                        T message = _qElements.Last();
                        _qElements.RemoveLast();

                        erReq.Itf.Data(this, erReq.ClientReference, message);

                        erReq.ClientReference = null;
                        erReq.Itf = null;
                    }
                }
                else
                {
                    // Elements are waiting but no reader asked for one; they stay queued until
                    // StartRead and the next signal.
                    break;
                }
            } //while true
        }
    }
} //namespace
