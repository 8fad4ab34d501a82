/*
 * Helpers that classify members by XML attributes. One decides whether an XmlElement-marked
 * collection member has a fixed element type, through a sealed type or one XmlSealedType
 * attribute; the other reports whether an XmlCommaArray attribute is present.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	public static class XmlUtility
	{
		public static bool IsXmlElementCollection(MemberInfoWrapper a_memberInfoWrapper)
		{
            // All three must hold: the wrapper is a member, is a collection, and carries
            // XmlElement.
            if (a_memberInfoWrapper.IsMember() && a_memberInfoWrapper.IsCollection() && a_memberInfoWrapper.IsDefined(typeof(XmlElementAttribute), false))
            {
                if (a_memberInfoWrapper.GetSerializedType.IsSealed)
                {
                    return true;
                }
                // With a type that is not sealed, the count of XmlSealedType attributes decides:
                // none gives false, one gives true, and more than one is a SerializationException.
                switch (a_memberInfoWrapper.GetCustomAttributes<XmlSealedTypeAttribute>(false).Count<XmlSealedTypeAttribute>())
                {
                    case 0:
                        return false;
                    case 1:
                        return true;
                    default:
                        throw new RentaRel.Framework.Serialization.Common.SerializationException(a_memberInfoWrapper.GetSerializedType, a_memberInfoWrapper.Name, "Nie można być więcej niż jeden atrybut XmlSealedTypeAttribute na memberze.");
                }
            }
            return false;
        }

		public static bool IsXmlCommaArrayCollection(ICustomAttributeProvider a_attributeProvider)
		{
			// True when at least one XmlCommaArrayAttribute is declared directly on the provider,
			// since inherited ones are not searched.
			return a_attributeProvider.GetCustomAttributes<XmlCommaArrayAttribute>(false).FirstOrDefault<XmlCommaArrayAttribute>() != null;
		}
	}
}
