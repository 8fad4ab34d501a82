/*
 * Provides a lock with condition variables on top of a one-permit Semaphore: Lock takes the permit
 * and records the owning thread, and Unlock checks ownership and returns the permit. Each
 * Condition keeps a FIFO queue of private monitor objects. Await enqueues one, releases the parent
 * lock while holding that monitor, waits on it, then takes the lock back. Signal and SignalAll
 * dequeue monitors and pulse them, and they need the lock held. The lock is not reentrant: a
 * second Lock from the owner blocks on the semaphore.
 */
namespace RentaRel.Framework.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class Locker
    {
        private Thread m_LockerHolder;

        private readonly Semaphore m_s = new Semaphore();

        public virtual void Lock()
        {
            m_s.Acquire();

            // The owner is set only after the permit is taken.
            m_LockerHolder = Thread.CurrentThread;
        }

        public virtual void Unlock()
        {
            if (!IsLockHeld(Thread.CurrentThread))
                throw new InvalidOperationException();

            // The owner is cleared before Release; in the other order, a thread that enters Lock
            // in between would have its ownership wiped by this null.
            m_LockerHolder = null;
            m_s.Release();
        }

        public virtual ICondition NewCondition()
        {
            return new Condition( this );
        }

        /// <summary>
        /// The name is ignored here; TimeStatLocker overrides this overload to use it.
        /// </summary>
        public virtual ICondition NewCondition( string a_strConditionName )
        {
            return new Condition( this );
        }

        /// <summary>
        /// Needs both a matching owner and no free permit, so a stale owner field after Release
        /// does not count as holding the lock.
        /// </summary>
        private bool IsLockHeld(Thread a_oThread)
        {
                return m_LockerHolder != null
                    && m_LockerHolder.Equals(a_oThread)
                    && m_s.AvailablePermits == 0;
        }

        protected class Condition : ICondition
        {
            private readonly Locker m_oParentLock;

            private readonly Queue<object> m_qWaitingMonitors = new Queue<object>();

            public Condition(Locker a_oParentLock)
            {
                m_oParentLock = a_oParentLock;
            }

            public virtual void Await()
            {
                object oMonitor = new object();

                if (!m_oParentLock.IsLockHeld( Thread.CurrentThread ))
                    throw new InvalidOperationException();
               
                // The monitor is enqueued while the lock is still held, so a Signal issued after
                // this thread unlocks always finds it.
                m_qWaitingMonitors.Enqueue( oMonitor );

                try
                {
                    // oMonitor is locked before Unlock, and a signaller must lock oMonitor to
                    // pulse it, so no pulse can land before Monitor.Wait starts and be lost.
                    lock (oMonitor)
                    {
                        m_oParentLock.Unlock();
                        Monitor.Wait( oMonitor );
                    }
                }
                finally
                {
                    // The lock is taken back even if the wait throws, so the caller always leaves
                    // holding it.
                    m_oParentLock.Lock();
                }
            }

            public virtual bool Await(int a_nMilliseconds)
            {
                object oMonitor = new object();

                if (!m_oParentLock.IsLockHeld( Thread.CurrentThread ))
                    throw new InvalidOperationException();

                m_qWaitingMonitors.Enqueue( oMonitor );

                bool bSignalled = false;

                try
                {
                    lock (oMonitor)
                    {
                        m_oParentLock.Unlock();
                        // Returns false when the time runs out before a Signal reaches this
                        // waiter. The parent lock is taken back in both cases.
                        bSignalled = Monitor.Wait( oMonitor, a_nMilliseconds );
                    }
                }
                finally
                {
                    m_oParentLock.Lock();

                    // A monitor still queued was never signalled; a dequeued one was.
                    if (!RemoveWaitingMonitor( oMonitor ))
                        bSignalled = true;
                }

                return bSignalled;
            }

            /// <summary>
            /// Rotates the whole queue once, dropping the given monitor and keeping the others in
            /// order; returns whether the monitor was present.
            /// </summary>
            private bool RemoveWaitingMonitor(object a_oMonitor)
            {
                int nCount = m_qWaitingMonitors.Count;
                bool bFound = false;

                for (int i = 0; i < nCount; i++)
                {
                    var oObject = m_qWaitingMonitors.Dequeue();

                    if (ReferenceEquals( oObject, a_oMonitor ))
                        bFound = true;
                    else
                        m_qWaitingMonitors.Enqueue( oObject );
                }

                return bFound;
            }

            public virtual void Signal()
            {
                if (!m_oParentLock.IsLockHeld( Thread.CurrentThread ))
                    throw new InvalidOperationException();

                // With no waiter the signal does nothing and is not remembered for a later Await.
                if (m_qWaitingMonitors.Count == 0)
                    return;

                var oObject = m_qWaitingMonitors.Dequeue();

                lock (oObject)
                {
                    Monitor.Pulse(oObject);
                }
            }

            /// <summary>
            /// Wakes every current waiter in FIFO order; waiters that enqueue afterwards are not
            /// affected.
            /// </summary>
            public virtual void SignalAll()
            {
                if (!m_oParentLock.IsLockHeld( Thread.CurrentThread ))
                    throw new InvalidOperationException();

                while (m_qWaitingMonitors.Count > 0)
                {
                    var oObject = m_qWaitingMonitors.Dequeue();

                    lock (oObject)
                    {
                        Monitor.Pulse( oObject );
                    }
                }
            }
        }
    }
}
