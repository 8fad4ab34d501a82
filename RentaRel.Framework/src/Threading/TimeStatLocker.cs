/*
 * Extends Locker so that each condition it creates has a name and times its waits with a
 * Stopwatch, and GetStats reports the wait milliseconds for each name. Unnamed conditions get
 * sequential names from an interlocked counter. The name dictionary is guarded by its own monitor,
 * separate from the lock itself.
 */
namespace RentaRel.Framework.Threading
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    public class TimeStatLocker : Locker
    {
        private int m_nConditionCount;

        private IDictionary<string, TimeStatCondition> m_dicConditions = new Dictionary<string, TimeStatCondition>();

        private readonly object m_oMonitor = new object();

        public override ICondition NewCondition()
        {
            // The first unnamed call yields Condition_1; if a caller has already chosen that name,
            // this call throws.
            return NewCondition( "Condition_" + Interlocked.Increment( ref m_nConditionCount ) );
        }

        public override ICondition NewCondition( string a_strConditionName )
        {
            // A duplicate name throws before any condition is built.
            lock (m_oMonitor)
            {
                if (m_dicConditions.ContainsKey( a_strConditionName ))
                    throw new System.InvalidOperationException( "Warunek o danej nazwie już istnieje." );
            }
            
            // The condition shares this locker, so its Await releases and retakes this lock.
            var oCondition = new TimeStatCondition( this );
            lock (m_oMonitor)
            {
                m_dicConditions.Add( a_strConditionName, oCondition );
            }

            return oCondition;
        }

        public IDictionary<string, long> GetStats()
        {
            Dictionary<string, long> stats = new Dictionary<string, long>();

            lock (m_oMonitor)
            {
                foreach (var element in m_dicConditions)
                {
                    stats.Add( element.Key, element.Value.AwaitTime );
                }
            }          

            return stats;
        }
        
        private class TimeStatCondition : Condition
        {
            private readonly Stopwatch m_stopWatch = new Stopwatch();

            public TimeStatCondition(Locker a_oParentLock)
                : base(a_oParentLock)
            {
            }

            public override void Await()
            {
                // The stopwatch is never reset, so AwaitTime adds up every wait on this condition.
                m_stopWatch.Start();

                base.Await();

                m_stopWatch.Stop();
            }

            public override bool Await(int a_nMilliseconds)
            {
                m_stopWatch.Start();

                var bRet = base.Await( a_nMilliseconds );

                m_stopWatch.Stop();

                return bRet;
            }

            /// <summary>
            /// Elapsed milliseconds of all finished waits, plus any wait still running.
            /// </summary>
            public long AwaitTime
            {
                get { return m_stopWatch.ElapsedMilliseconds; }
            }
        }
    }
}
