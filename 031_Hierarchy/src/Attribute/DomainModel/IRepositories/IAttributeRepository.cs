using System;
using System.Collections.Generic;
using Attribute.DomainModel;

namespace Attribute.DomainModel.IRepositories
{
    public interface IAttributeRepository
    {
        /// <summary>
        /// Filters are nullable, so null presumably means no filter on that field.
        /// </summary>
        IList<AttributeItem> GetAttributesItem(Guid a_objectType, string a_objectId, bool? a_active, string a_name,
            object a_value, string a_order, bool? a_orderBy);

        void Store(AttributeItem a_newObject);
    }
}
