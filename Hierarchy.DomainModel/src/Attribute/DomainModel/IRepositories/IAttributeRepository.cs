/*
 * Loads one object's attribute items by object type and id, with optional filters and ordering,
 * and stores single items.
 */
using System;
using System.Collections.Generic;
using Attribute.DomainModel;

namespace Attribute.DomainModel.IRepositories
{
    public interface IAttributeRepository
    {
        IList<AttributeItem> GetAttributesItem(Guid a_objectType, string a_objectId, bool? a_active = null, string a_name = null,
            object a_value = null, string a_order = null, bool? a_orderBy = null);

        void Store(AttributeItem a_newObject);
    }
}
