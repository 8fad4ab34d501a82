/*
 * Declares the lookup of attribute templates for one object type, with optional id, name and
 * visibility filters, ordering and paging, plus a total.
 */
using System;
using System.Collections.Generic;

namespace Attribute.DomainModel.IRepositories
{
    public interface IAttributeTemplateRepository
    {
        IEnumerable<AttributeTemplate> GetAttributes(
            Guid a_objectType,
            int? a_attributeId,
            string a_attributeName,
            bool? a_visible,
            int? a_start,
            int? a_records,
            string a_order,
            bool? a_orderBy,
            out int a_total);
    }
}
