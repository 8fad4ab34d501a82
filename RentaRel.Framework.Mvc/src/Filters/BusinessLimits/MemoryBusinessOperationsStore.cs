using System.Collections.Concurrent;

namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// Attempt counts held in this process's memory: they start again from zero when the
    /// application restarts and are not shared between servers. A limit is breached once the count
    /// exceeds the limit of the operation.
    /// </summary>
    public class MemoryBusinessOperationsStore : IBusinessOperationsStore
    {
        private readonly IBusinessOperationsLimitProvider m_limitProvider;
        private readonly ConcurrentDictionary<BusinessOperationContext, int> m_attempts = new ConcurrentDictionary<BusinessOperationContext, int>();
        private readonly ConcurrentDictionary<BusinessOperationContext, bool> m_audited = new ConcurrentDictionary<BusinessOperationContext, bool>();

        public MemoryBusinessOperationsStore(IBusinessOperationsLimitProvider a_limitProvider)
        {
            m_limitProvider = a_limitProvider;
        }

        public void Increment(BusinessOperationContext operationContext)
        {
            m_attempts.AddOrUpdate(operationContext, 1, (a_context, a_count) => a_count + 1);
        }

        public bool IsLimitBreached(BusinessOperationContext operationContext)
        {
            return m_attempts.TryGetValue(operationContext, out var count) && count > m_limitProvider.GetLimitFor(operationContext);
        }

        public bool IsLimitBreachAudited(BusinessOperationContext operationContext)
        {
            return m_audited.ContainsKey(operationContext);
        }

        public void RegisterLimitBreachAudited(BusinessOperationContext operationContext)
        {
            m_audited[operationContext] = true;
        }
    }
}
