using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	internal static class ICustomAttributeProviderExtensions
	{
		internal static XmlElementAttribute GetXmlElementAttributeByType(
		this
		ICustomAttributeProvider a_attributeProvider,
		Type a_serializedType)
		{
			// Only attributes declared directly on the provider are searched (inherit is false);
			// when several match, the first returned wins. A null type finds the attribute
			// declared without a Type.
			return a_attributeProvider.GetCustomAttributes<XmlElementAttribute>(false).FirstOrDefault(a_attr => a_attr.Type == a_serializedType);
		}
		internal static XmlElementAttribute GetXmlElementAttributeByName(
		this
		ICustomAttributeProvider a_attributeProvider,
		string a_elelementName)
		{
			// Matches the element name exactly as written, so the comparison is case-sensitive.
			return a_attributeProvider.GetCustomAttributes<XmlElementAttribute>(false).FirstOrDefault(a_attr => a_attr.ElementName == a_elelementName);
		}
		internal static XmlElementAttribute GetXmlElementsAttributeFirstWithOrder(
		this
		ICustomAttributeProvider a_attributeProvider)
		{
			// Order defaults to -1 in System.Xml, so only attributes with an explicit non-negative
			// Order are returned.
			return a_attributeProvider.GetCustomAttributes<XmlElementAttribute>(false).FirstOrDefault(a_attr => a_attr.Order >= 0);
		}
		internal static XmlArrayAttribute GetXmlArrayAttributeWithOrder(
		this
		ICustomAttributeProvider a_attributeProvider)
		{
			// Order defaults to -1 here as well, so an explicit Order of zero is returned.
			return a_attributeProvider.GetCustomAttributes<XmlArrayAttribute>(false).FirstOrDefault(a_attr => a_attr.Order >= 0);
		}
		/// <summary>
		/// Order must be positive here, because this attribute's Order defaults to zero;
		/// attributes that leave Order unset are ignored.
		/// </summary>
		internal static XmlCommaArrayAttribute GetXmlComaArrayAttributeWithOrder(
		this
		ICustomAttributeProvider a_attributeProvider)
		{
			return a_attributeProvider.GetCustomAttributes<XmlCommaArrayAttribute>(false).FirstOrDefault(a_attr => a_attr.Order > 0);
		}
		/// <summary>
		/// Passing null returns the item attribute declared without a Type, which acts as the
		/// default for all item types.
		/// </summary>
		internal static XmlArrayItemAttribute GetXmlArrayItemAttributeByType(
		this
		ICustomAttributeProvider a_serializedMember,
		Type a_serializedType)
		{
			return a_serializedMember.GetCustomAttributes<XmlArrayItemAttribute>(false).FirstOrDefault(a_attr => a_attr.Type == a_serializedType);
		}
		internal static XmlArrayItemAttribute GetXmlArrayItemAttributeByName(
		this
		ICustomAttributeProvider a_serializedMember,
		string a_elementName)
		{
			return a_serializedMember.GetCustomAttributes<XmlArrayItemAttribute>(false).FirstOrDefault(a_attr => a_attr.ElementName == a_elementName);
		}
	}
}
