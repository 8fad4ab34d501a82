/*
 * Bounded FIFO queue where Enqueue waits while the queue holds m_maxCount items and Dequeue waits
 * while it is empty, all under one Locker. Two conditions made from that Locker carry the wakeups.
 * A consumer sets m_isEmpty before it waits, so the next Enqueue signals m_empty. A producer sets
 * m_isFull before it waits, so the next Dequeue signals m_full. A timed-out Enqueue throws
 * TimeoutException, while a timed-out Dequeue returns default(T).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using RentaRel.Framework.Exceptions;
using RentaRel.Framework.Threading;

namespace RentaRel.Framework.Collections
{
    public class BlockingQueue<T>
    {
        #region Private Data Members

        private readonly Queue<T> m_queue;
        private readonly int m_maxCount;
        private bool m_isEmpty;
        private bool m_isFull;
        private readonly Locker m_locker;
        private readonly ICondition m_empty;
        private readonly ICondition m_full;
        /// <summary>
        /// Wait limit passed to Await by Enqueue and the parameterless Dequeue; the shorter
        /// constructors set it to -1.
        /// </summary>
        private readonly int m_operationTimeout;

        #endregion

        #region Public Properties

        public int Count
        {
            get
            {
                // Count locks on m_queue, not on m_locker, so it is not serialized
                // against Enqueue or Dequeue.
                lock (m_queue)
                {
                    return m_queue.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int OperationTimeout
        {
            get { return m_operationTimeout; }
        }

        #endregion

        #region Constructors

        public BlockingQueue(int a_maxCount)
            : this(a_maxCount, new Locker())
        {
        }

        public BlockingQueue(int a_maxCount, Locker a_locker)
            : this(a_maxCount, a_locker, -1)
        {
        }

        public BlockingQueue(int a_maxCount, Locker a_locker,int a_operationTimeout)
        {
            Throw.IfOutOfRange(a_maxCount, "a_maxCount", 0, Int32.MaxValue);
            Throw.IfNull(a_locker, "a_locker");
            m_maxCount = a_maxCount;
            m_queue = new Queue<T>(m_maxCount);
            // Starts true, so the first Enqueue always signals m_empty.
            m_isEmpty = true;
            m_locker = a_locker;
            m_empty = m_locker.NewCondition("Queue Empty");
            m_full = m_locker.NewCondition("Queue Full");
            m_operationTimeout = a_operationTimeout;
        }

        #endregion

        public virtual void Enqueue(T a_element)
        {
            m_locker.Lock();
            try
            {
                bool rise = true;
                // Loops because a wakeup does not guarantee room: another producer may have taken
                // the slot first. A false from Await ends the loop with the queue still full.
                while ((m_queue.Count >= m_maxCount) & rise)
                {
                    m_isFull = true;
                    rise = m_full.Await(m_operationTimeout);
                }
                if (rise == false)
                {
                    throw new TimeoutException("Czas przeznaczony na dodanie elementu do kolejki upłynął");
                }
                m_queue.Enqueue(a_element);
                // Signals only after a consumer has marked the queue empty, so producers skip
                // SignalAll when no consumer is waiting on m_empty.
                if (m_isEmpty)
                {
                    m_isEmpty = false;
                    m_empty.SignalAll();
                }
            }
            finally
            {
                m_locker.Unlock();
            }
        }

        public virtual T Dequeue()
        {
          return Dequeue(m_operationTimeout);
        }

        public virtual T Dequeue(int a_millisecondsTimeout)
        {
            T zToDequeue;
            zToDequeue = default(T);
            m_locker.Lock();
            try
            {
                bool rise = true;
                while ((m_queue.Count == 0) & rise)
                {
                    m_isEmpty = true;
                    rise = m_empty.Await(a_millisecondsTimeout);
                }
                // On timeout nothing is removed and the caller gets default(T).
                if (rise)
                {
                    zToDequeue = m_queue.Dequeue();
                }
                // Runs even after a timeout, waking producers that set m_isFull while waiting for
                // room.
                if (m_isFull)
                {
                    m_isFull = false;
                    m_full.SignalAll();
                }
            }
            finally
            {
                m_locker.Unlock();
            }
            return zToDequeue;
        }

        public T Peek()
        {
            m_locker.Lock();
            try
            {
                // Does not wait: Queue<T>.Peek throws InvalidOperationException when the queue is
                // empty.
                return m_queue.Peek();
            }
            finally
            {
                m_locker.Unlock();
            }
        }
    }
}
