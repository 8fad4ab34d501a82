using System;
using System.Xml;
using RentaRel.Framework.Base.Extensions;

namespace RentaRel.Framework.Utilities.Xml
{
	/// <summary>
	/// Extension methods for XmlNode.
	/// </summary>
	public static class XmlNodeExtensions
	{
		#region Attributes

		/// <summary>
		/// Creates an element with the specified name and appends it to the node.
		/// </summary>
		public static XmlNode CreateChildNode(this XmlNode a_parentNode, string a_name)
		{
			return a_parentNode.CreateChildNode(a_name, null);
		}

		/// <summary>
		/// Creates an element with the specified name and namespace and appends it to the node.
		/// </summary>
		public static XmlNode CreateChildNode(this XmlNode a_parentNode, string a_name, string a_namespaceUri)
		{
			// An XmlDocument has no OwnerDocument, so when the parent is the document itself it is
			// used to create the element.
			XmlDocument document = a_parentNode as XmlDocument;
			if(document == null)
				document = a_parentNode.OwnerDocument;

			// A null and an empty namespace both give an element without a namespace.
			XmlNode node = String.IsNullOrEmpty(a_namespaceUri) ? document.CreateElement(a_name) : document.CreateElement(a_name, a_namespaceUri);

			a_parentNode.AppendChild(node);

			return node;
		}


		/// <summary>
		/// Gets the value of the attribute with the specified name, or null if the attribute doesn't exist.
		/// </summary>
		public static string GetAttribute(this XmlNode a_node, string a_attributeName)
		{
			return a_node.GetAttribute(a_attributeName, null);
		}

		/// <summary>
		/// Gets the value of the attribute with the specified name, or the specified default value if the attribute doesn't exist.
		/// </summary>
		public static string GetAttribute(this XmlNode a_node, string a_attributeName, string a_defaultValue)
		{
			// The attribute is found by qualified name regardless of namespace; the node must have
			// an attribute collection, as an element does.
			XmlAttribute attribute = a_node.Attributes[a_attributeName];

			if (attribute == null)
				return a_defaultValue;

			return attribute.InnerText;
		}

		public static T GetAttribute<T>(this XmlNode a_node, string a_attributeName)
		{
			return GetAttribute(a_node, a_attributeName, default(T));
		}
		public static T GetAttribute<T>(this XmlNode a_node, string a_attributeName, T a_defaultValue)
		{
			var rawValue = GetAttribute(a_node, a_attributeName);

			// A missing and an empty attribute both return the default, without conversion.
			if (string.IsNullOrEmpty(rawValue))
				return a_defaultValue;

			return rawValue.ConvertTo(a_defaultValue);
		}
		
		/// <summary>
		/// Sets the value of the specified attribute.
		/// </summary>
		public static void SetAttribute(this XmlNode a_node, string a_name, object a_value)
		{
			// A null value still goes through, so the attribute is created or set even when there
			// is nothing to store.
			a_node.SetAttribute(a_name, (a_value != null) ? a_value.ToString() : null);
		}

		/// <summary>
		/// Sets the value of the specified attribute.
		/// </summary>
		public static void SetAttribute(this XmlNode a_node, string a_name, string a_value)
		{
			// A null node is ignored without an error.
			if(a_node != null)
			{
				XmlAttribute attribute = a_node.Attributes[a_name, a_node.NamespaceURI];

				if(attribute == null)
				{
					attribute = a_node.OwnerDocument.CreateAttribute(a_name, a_node.OwnerDocument.NamespaceURI);
					a_node.Attributes.Append(attribute);
				}

				attribute.InnerText = a_value;
			}
		}


		#endregion
	}
}
