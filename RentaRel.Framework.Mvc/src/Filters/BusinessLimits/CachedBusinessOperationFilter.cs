/*
 * Wraps another business-operation filter and keeps its answer for each action, keyed by the
 * descriptor's UniqueId. Repeat calls for the same action are served from the dictionary.
 */
using System.Collections.Concurrent;
using System.Web.Mvc;

namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// Asks the inner filter once per action and keeps its answer.
    /// </summary>
    public class CachedBusinessOperationFilter : IBusinessOperationFilter
    {
        private readonly IBusinessOperationFilter m_inner;
        private readonly ConcurrentDictionary<string, bool> m_answers = new ConcurrentDictionary<string, bool>();

        public CachedBusinessOperationFilter(IBusinessOperationFilter a_inner)
        {
            m_inner = a_inner;
        }

        public bool IsBusinessOperation(ActionDescriptor actionDescriptor)
        {
            // If two threads miss the same key at once, ConcurrentDictionary can run the factory
            // twice, but only one answer is stored. The lambda uses the captured descriptor rather
            // than the key.
            return m_answers.GetOrAdd(actionDescriptor.UniqueId, a_key => m_inner.IsBusinessOperation(actionDescriptor));
        }
    }
}
