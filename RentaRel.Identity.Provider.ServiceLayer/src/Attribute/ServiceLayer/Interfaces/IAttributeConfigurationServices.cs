/*
 * Contract for configuring attribute templates per object type, keyed by Guid. It covers paged
 * listings of object types and their attributes, adding and updating templates, toggling the
 * visible and required flags, removal, reordering, and DataTable export.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Attribute.ServiceLayer.Utils;
using Attribute.ServiceLayer.DataTransfer;

namespace Attribute.ServiceLayer.Interfaces
{
public interface IAttributeConfigurationServices
{
IEnumerable<AttributeObjectTypeDT> GetAttributeObjects(Guid? a_objectType, string a_description,
int a_start, int a_records, string a_order, bool? a_orderBy, out int a_total);

IEnumerable<AttributeTemplateDT> GetAttributes(Guid a_objectType, int? a_attributeId,
int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_total);

/// <summary>
/// Maximum and minimum values are untyped objects, while a_type picks the attribute kind from
/// AttributeTypeFactory.Type.
/// </summary>
AttributeTemplateDT AddAttribute(Guid a_objectType, string a_name, string a_description, bool a_visible, bool a_required,
AttributeTypeFactory.Type a_type, string a_typeName, string a_typeDescription, object a_maxValue, object a_minValue, string a_pattern);

void UpdateAttribute(int a_id, string a_name, string a_description, string a_typeName, string a_typeDescription, object a_maxValue,
object a_minValue, string a_pattern);

void ShowAttribute(int a_id);

void HideAttribute(int a_id);

void SetRequiredAttribute(int a_id);

void SetNotRequiredAttribute(int a_id);

void RemoveAttribute(Guid a_objectType, int a_id);
/// <summary>
/// As its name indicates, the int-to-int dictionary pairs templates with their new index positions.
/// </summary>
void SetAttributeIndexOrder(Guid a_objectType, Dictionary<int, int> a_mappingTemplateIndex);

DataTable GetDataTableAttributes<T>(IEnumerable<T> a_attributeObjectTypeDts);
}
}
