using System;
using System.Collections.Generic;

namespace Attribute.DomainModel.Versions.Repositories
{
    /// <summary>
    /// Placeholder half: like the account mock repositories, every member throws NotImplementedException,
    /// so it only satisfies the interface type.
    /// </summary>
    public partial class AttributeMockRepository
    {
        public IList<AttributeItem> GetAttributesItem(Guid a_objectType, string a_objectId, bool? a_active, string a_name,
            object a_value, string a_order, bool? a_orderBy)
        {
            throw new NotImplementedException();
        }

        public void Store(AttributeItem a_newObject)
        {
            throw new NotImplementedException();
        }
    }
}
