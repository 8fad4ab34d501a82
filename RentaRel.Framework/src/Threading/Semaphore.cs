/*
 * Implements a counting semaphore on a single monitor: Acquire waits until enough permits are free
 * and takes them, and Release returns permits and wakes every waiter so each one rechecks its own
 * need. The count starts at the maximum given to the constructor, which is one by default.
 */
namespace RentaRel.Framework.Threading
{
    using System;
    using System.Threading;

    public class Semaphore
    {
        private readonly int m_maxPermits;
        private int m_permits;
        private readonly object m_monitor = new object();

        public Semaphore()
            : this(1)
        {
        }

        public Semaphore(int a_maxPermits)
        {
            Exceptions.Throw.IfOutOfRange(a_maxPermits, 0, Int32.MaxValue);

            m_maxPermits = a_maxPermits;
            m_permits = a_maxPermits;
        }

        public void Acquire()
        {
            Acquire(1);
        }

        public void Release()
        {
            Release(1);
        }

        public void Acquire(int a_permits)
        {
            // Make sure number of requested permissions is reasonable.
            Exceptions.Throw.IfOutOfRange( a_permits, 0, m_maxPermits );

            lock (m_monitor)
            {
                // Waits in a loop because PulseAll wakes every waiter and another one may take the
                // permits first; Acquire(0) returns at once.
                while (m_permits < a_permits)
                {
                    Monitor.Wait(m_monitor);
                }
                m_permits -= a_permits;
            }
        }

        public void Release(int a_permits)
        {
            // Rejects releases that would push the count over the maximum; with a maximum of 1 and
            // that permit free, Release(1) throws.
            if ((m_permits + a_permits) > m_maxPermits ||
                a_permits < 1)
            {
                throw new ArgumentOutOfRangeException("a_permits");
            }

            lock (m_monitor)
            {
                m_permits += a_permits;

                Monitor.PulseAll(m_monitor);
            }
        }

        public int AvailablePermits
        {
            get
            {
                lock (m_monitor)
                {
                    return m_permits;
                }
            }
        }
    }
}
