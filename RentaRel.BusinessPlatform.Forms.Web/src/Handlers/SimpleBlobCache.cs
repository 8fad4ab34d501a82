/*
 * Keeps blobs in memory under random Guid keys, in a list guarded by a lock. Expired entries are
 * pruned by Tick on every SetData and GetData call. Short entries live 10 seconds and are removed
 * on their first read. Long entries live 15 minutes and can be read repeatedly until they expire.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Forms.Web.Handlers
{
    public class SimpleBlobCache
    {
        public class Entry
        {
            public readonly Guid Key = Guid.NewGuid();

            public DateTime Created = DateTime.UtcNow;

            public readonly byte[] Value;

            public readonly string FileName;

            public readonly TimeSpan ExpireAfter;
            public readonly bool LongExpireTime;

            public Entry(byte[] a_value, string a_fileName, bool a_longExpireTime)
            {
                Value = a_value;
                FileName = a_fileName;
                LongExpireTime = a_longExpireTime;
                ExpireAfter = a_longExpireTime ? TimeSpan.FromMinutes(15) : TimeSpan.FromSeconds(10);
            }
        }
        private readonly List<Entry> _data = new List<Entry>();


        public void Tick()
        {
            lock (_data)
            {
                // An entry created at time t is removed by the first Tick after t plus
                // ExpireAfter.
                _data.RemoveAll(e => e.Created < DateTime.UtcNow.Subtract(e.ExpireAfter));
            }
        }

        public Guid SetData(byte[] a_blobValueValue, string a_fileName, bool a_longExpireTime)
        {
            var entry = new Entry(a_blobValueValue, a_fileName, a_longExpireTime);
            lock (_data)
            {
                // Calling Tick while already holding the lock is allowed because Monitor locks are
                // reentrant for the same thread.
                Tick();
                _data.Add(entry);
            }
            return entry.Key;
        }

        public Entry GetData(Guid a_key)
        {
            lock (_data)
            {
                var entry = _data.FindLast(e=> e.Key == a_key);
                // A null result covers both an unknown key and an expired one, because the entry
                // found is returned even if Tick removes it just afterwards.
                if(entry != null && !entry.LongExpireTime)
                    _data.Remove(entry);

                Tick();
                return entry;
            }
        }
    }
}
