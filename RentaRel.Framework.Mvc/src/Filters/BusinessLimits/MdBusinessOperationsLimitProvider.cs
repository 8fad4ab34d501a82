using System.Collections.Specialized;
using System.Configuration;

namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// Limits read from a configuration section of name/value pairs (NameValueSectionHandler): the key
    /// is an operation name, the value the attempts allowed per user; the key "*" gives the limit of
    /// operations not listed. Without a section or an entry an operation has no limit.
    /// </summary>
    public class MdBusinessOperationsLimitProvider : IBusinessOperationsLimitProvider
    {
        public const string DefaultOperationKey = "*";

        private readonly NameValueCollection m_limits;

        /// <param name="a_sectionName">Name of the configuration section holding the limits.</param>
        public MdBusinessOperationsLimitProvider(string a_sectionName)
        {
            SectionName = a_sectionName;
            m_limits = ConfigurationManager.GetSection(a_sectionName) as NameValueCollection ?? new NameValueCollection();
        }

        public string SectionName { get; }

        public int GetLimitFor(BusinessOperationContext operation)
        {
            var value = m_limits[operation.OperationName] ?? m_limits[DefaultOperationKey];
            return int.TryParse(value, out var limit) && limit >= 0 ? limit : int.MaxValue;
        }
    }
}
