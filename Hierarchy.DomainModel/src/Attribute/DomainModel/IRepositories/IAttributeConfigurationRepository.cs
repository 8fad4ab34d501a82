/*
 * Looks up attribute object types by optional Guid, attribute id and description, with paging and
 * ordering, returning a total count through a_total.
 */
using System;
using System.Collections.Generic;
using Attribute.DomainModel;

namespace Attribute.DomainModel.IRepositories
{
    public interface IAttributeConfigurationRepository
    {
        IEnumerable<AttributeObjectType> GetAttributesObjects(
            Guid? a_guid, int? a_attributeId, string a_description
            , int? a_start, int? a_records, string a_order, bool? a_orderBy,
            out int a_total);
    }
}
