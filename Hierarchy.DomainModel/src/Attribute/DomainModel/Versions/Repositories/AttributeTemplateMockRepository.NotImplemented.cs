using System;
using System.Collections.Generic;

namespace Attribute.DomainModel.Versions.Repositories
{
    /// <summary>
    /// Placeholder half: like the account mock repositories, every member throws NotImplementedException,
    /// so it only satisfies the interface type.
    /// </summary>
    public partial class AttributeTemplateMockRepository
    {
        public IEnumerable<AttributeTemplate> GetAttributes(Guid a_objectType, int? a_attributeId, string a_attributeName,
            bool? a_visible, int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_total)
        {
            throw new NotImplementedException();
        }
    }
}
