/*
 * Writes a member's value as an XML attribute at run time. The name and namespace come from
 * XmlAttributeAttribute when set and not empty, else the member name and no namespace. The value
 * is turned into text by a formatter chosen from its runtime type, then written through the shared
 * configuration helper.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	public class XmlAttributeSerializationProviderRT: XmlSerializationProviderRT
	{
		public override void Serialize(SerializeContext a_ctx)
		{
			// The context's Writer must be an XmlWriter; any other writer makes this cast throw.
			XmlWriter writer = (XmlWriter)a_ctx.Writer;

			XmlAttributeAttribute attr =
				a_ctx.SerializedMember.GetCustomAttributes<XmlAttributeAttribute>(false).FirstOrDefault();
			string name = attr != null && !String.IsNullOrEmpty(attr.AttributeName) ? attr.AttributeName :
				a_ctx.SerializedMember.Name;
			string ns = attr != null && !String.IsNullOrEmpty(attr.Namespace) ? attr.Namespace : null;

			// A null value writes no attribute at all, so on reading it comes back as absent.
			if(a_ctx.SerializedValue != null)
			{
				// The lookup uses the value's runtime type rather than the declared type; if no
				// formatter is found, serialization fails with InvalidOperationException.
				Func<object, string> formatter = GetFormatter(a_ctx.SerializedValue.GetType());
				if(formatter != null)
				{
					XmlSerializersConfiguration.WriteAttributeString(writer, name, ns, formatter(a_ctx.SerializedValue));
				}
				else
					throw new InvalidOperationException();
			}
		}

		public override void Deserialize(DeserializeContext a_ctx)
		{
			throw new NotImplementedException();
		}

		public static bool CanHandle(RentaRel.Framework.Serialization.Common.MemberInfoWrapper a_serializedMember, Type a_serializedType,
		ICustomAttributeProvider a_attributeProvider)
		{
			// Checks only that the attribute is present; convertibility is not tested here.
			return a_serializedMember.IsDefined(typeof(XmlAttributeAttribute), false);
		}
	}
}
