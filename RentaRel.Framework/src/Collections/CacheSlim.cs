/*
 * Dictionary with locked variants of its operations and a get-or-create that has a single thread
 * build a missing value. The *Safe methods share one reader-writer lock, m_readerWriterValues.
 * GetOrCreateItem also uses a per-key ReaderWriterLock held in m_dicLocks, which
 * m_readerWriterLocks guards. The thread that wins a key's writer lock builds and adds the value.
 * Other threads take a reader lock on the same per-key lock, wait until the builder releases it,
 * and then read the stored value. The inherited Dictionary members stay public and take none of
 * these locks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace RentaRel.Framework.Collections
{
    [Serializable]
    public class CacheSlim<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public delegate TValue BuildMethod();

        /// <summary>
        /// GetOrCreateItem removes a key's entry here in its finally, so a later call for that key
        /// creates a new lock.
        /// </summary>
        private Dictionary<TKey, ReaderWriterLock> m_dicLocks = new Dictionary<TKey, ReaderWriterLock>();
        private ReaderWriterLock m_readerWriterValues = new ReaderWriterLock();
        private ReaderWriterLock m_readerWriterLocks = new ReaderWriterLock();

        public CacheSlim()
        {
        }

        /// <summary>
        /// Field initializers still run for this constructor, so a deserialized cache starts with
        /// new, empty lock state.
        /// </summary>
        protected CacheSlim(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
        }

        private ReaderWriterLock GetOrAddLock(TKey a_key)
        {
            m_readerWriterLocks.AcquireReaderLock(-1);
            try
            {
                ReaderWriterLock lock_1;
                if (m_dicLocks.TryGetValue(a_key, out lock_1))
                    return lock_1;
                // UpgradeToWriterLock can let another writer in before it returns, so the key is
                // looked up again before adding.
                LockCookie lock_cookie = m_readerWriterLocks.UpgradeToWriterLock(-1);
                try
                {
                    if (m_dicLocks.TryGetValue(a_key, out lock_1))
                        return lock_1;
                    m_dicLocks.Add(a_key, lock_1 = new ReaderWriterLock());
                    return lock_1;
                }
                finally
                {
                    // Returns this thread to the reader lock taken above, which the outer finally
                    // then releases.
                    m_readerWriterLocks.DowngradeFromWriterLock(ref lock_cookie);
                }
            }
            finally
            {
                m_readerWriterLocks.ReleaseReaderLock();
            }
        }

        internal ReaderWriterLock TryToAcquireWriterLock(TKey a_key)
        {
            ReaderWriterLock readerWriterLock = GetOrAddLock(a_key);
            try
            {
                // A zero timeout makes the attempt fail at once when another thread holds the
                // key's lock. ReaderWriterLock reports that with ApplicationException, which is
                // turned into null.
                readerWriterLock.AcquireWriterLock(0);
            }
            catch (ApplicationException)
            {
                return null;
            }
            return readerWriterLock;
        }

        internal ReaderWriterLock AcquireReaderLock(TKey a_key)
        {
            ReaderWriterLock readerWriterLock = GetOrAddLock(a_key);
            readerWriterLock.AcquireReaderLock(-1);
            return readerWriterLock;
        }

        internal void RemoveLock(TKey a_key)
        {
            try
            {
                m_readerWriterLocks.AcquireWriterLock(-1);
                m_dicLocks.Remove(a_key);
            }
            finally
            {
                m_readerWriterLocks.ReleaseWriterLock();
            }
        }

        public void ClearCache()
        {
            try
            {
                m_readerWriterValues.AcquireWriterLock(-1);
                this.Clear();
            }
            finally
            {
                m_readerWriterValues.ReleaseWriterLock();
            }
        }

        public bool ContainsKeySafe(TKey a_key)
        {
            try
            {
                m_readerWriterValues.AcquireReaderLock(-1);
                return ContainsKey(a_key);
            }
            finally
            {
                m_readerWriterValues.ReleaseReaderLock();
            }
        }

        public bool TryGetValueSafe(TKey a_key, out TValue a_value)
        {
            try
            {
                m_readerWriterValues.AcquireReaderLock(-1);
                if (this.TryGetValue(a_key,out a_value))
                {
                    return true;
                }
            }
            finally
            {
                m_readerWriterValues.ReleaseReaderLock();
            }
            return false;
        }

        public TValue AddSafe(TKey a_key, TValue a_value)
        {
            try
            {
                m_readerWriterValues.AcquireWriterLock(-1);
                this.Add(a_key, a_value);
            }
            finally
            {
                m_readerWriterValues.ReleaseWriterLock();
            }
            // Dictionary.Add throws ArgumentException for a key already present, so this never
            // overwrites a value.
            return a_value;
        }

        public bool RemoveSafe(TKey a_key)
        {
            try
            {
                m_readerWriterValues.AcquireWriterLock(-1);
                return this.Remove(a_key);
            }
            finally
            {
                m_readerWriterValues.ReleaseWriterLock();
            }
        }

        public TValue ItemSafe(TKey a_key)
        {
            try
            {
                m_readerWriterValues.AcquireReaderLock(-1);
                // Throws KeyNotFoundException when the key is absent.
                return this[a_key];
            }
            finally
            {
                m_readerWriterValues.ReleaseReaderLock();
            }
        }

        public TValue GetOrCreateItem(TKey a_key, BuildMethod a_buildMethod)
        {
            TValue result;
            if (TryGetValueSafe(a_key, out result))
            {
                return result;
            }
            ReaderWriterLock lock_1 = null;
            try
            {
                // Example: threads A and B both miss above. A gets the writer lock and builds the
                // value. B gets null, waits in AcquireReaderLock until A's finally releases the
                // lock, and then reads A's value through ItemSafe.
                lock_1 = TryToAcquireWriterLock(a_key);
                if (lock_1 != null)
                {
                    // Checked again because another thread may have added the value between the
                    // first lookup and taking the key lock.
                    if (TryGetValueSafe(a_key, out result))
                    {
                        return result;
                    }
                    else
                    {
                        return AddSafe(a_key, a_buildMethod.Invoke());
                    }
                }
                lock_1 = AcquireReaderLock(a_key);
                return ItemSafe(a_key);
            }
            finally
            {
                if (lock_1 != null)
                {
                    // ReleaseLock drops whichever lock this thread holds on it, writer or reader,
                    // so one call serves both paths.
                    lock_1.ReleaseLock();
                    RemoveLock(a_key);
                }
            }
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
