/*
 * Works out, from XML serialization attributes, which concrete type the IL generators may assume
 * for a member or for its collection elements; null means the type is not fixed at compile time.
 * GetSerializedType checks sources in a set order, and the first source that gives a type wins.
 * CanSerializeMember lets XmlIgnore veto and otherwise admits members by the general rule or by
 * any of several XML attributes. GetSealedCollectionType chooses the collection type to construct
 * during deserialization.
 */
using System;
using System.Linq;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using SerializationException = RentaRel.Framework.Serialization.Common.SerializationException;
using System.Xml.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
    public class XmlTypeMenagerDefault : ITypeMenager
    {
        public Type GetSerializedType(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider)
        {
            Type serializedType = a_memberInfoWrapper.GetSerializedType;
            bool isCollection = Utility.IsCollection(a_memberInfoWrapper);
            bool isTypedCollection = isCollection && Utility.IsType(a_memberInfoWrapper);
            bool isXmlElementCollection = XmlUtility.IsXmlElementCollection(a_memberInfoWrapper);

            // For typed or XmlElement collections the order is: a single typed XmlElement, then a
            // single typed XmlArrayItem, then XmlSealedType's element type, then the declared
            // element type if it is sealed.
            if (isTypedCollection || isXmlElementCollection)
            {
                Type xmlElementType;
                if (isXmlElementCollection && GetElementTypeFromXmlElementAttribute(a_attributeProvider, out xmlElementType))
                {
                    return xmlElementType;
                }

                Type arrayItemType;
                if (isTypedCollection && GetElementTypeFromXmlArrayItemAttribute(a_attributeProvider, out arrayItemType))
                {
                    return arrayItemType;
                }

                Type sealedElementType;
                if (GetElementTypeFromXmlSealedTypeAttribute(a_attributeProvider, out sealedElementType))
                {
                    return sealedElementType;
                }

                Type elementTypeExt = serializedType.GetElementTypeExt();
                if (elementTypeExt != null)
                {
                    // An element type that is not sealed returns null rather than falling through
                    // to the non-collection checks below.
                    if (elementTypeExt.IsSealed)
                    {
                        return elementTypeExt;
                    }
                    return null;
                }

                // A collection type with no element type is treated as an error here.
                throw new SerializationException(serializedType, a_memberInfoWrapper.Name, "Błąd krytyczny! Nastąpił błąd podczas wyznaczania typu kolekcji");
            }

            // Non-collection members reach this point, and so do collections that are neither
            // typed nor XmlElement collections. XmlSealedType here gives the whole type, not an
            // element type.
            Type sealedType;
            if (GetTypeFromXmlSealedTypeAttribute(a_attributeProvider, out sealedType))
            {
                return sealedType;
            }

            Type elementType;
            // The XmlElement type is applied only when the member is not a collection.
            if (!isCollection && GetElementTypeFromXmlElementAttribute(a_attributeProvider, out elementType))
            {
                return elementType;
            }

            if (serializedType.IsSealed)
            {
                return serializedType;
            }

            return null;
        }

        public bool CanSerializeMember(MemberInfoWrapper a_memberInfoWrapper)
        {
            // XmlIgnore wins even when other XML attributes are present.
            if (a_memberInfoWrapper.IsDefined(typeof(XmlIgnoreAttribute), false))
            {
                return false;
            }
            // A member the general rule rejects is still serialized if it carries XmlElement,
            // XmlSealedType, XmlArray, XmlArrayItem or XmlAttribute.
            return Utility.CanSerializeMember(a_memberInfoWrapper) || a_memberInfoWrapper.IsDefined(typeof(XmlElementAttribute), false) || a_memberInfoWrapper.IsDefined(typeof(XmlSealedTypeAttribute), false) || a_memberInfoWrapper.IsDefined(typeof(XmlArrayAttribute), false) || a_memberInfoWrapper.IsDefined(typeof(XmlArrayItemAttribute), false) || a_memberInfoWrapper.IsDefined(typeof(XmlAttributeAttribute), false);
        }

        public Type GetSealedCollectionType(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider)
        {
            Type serializedType = a_memberInfoWrapper.GetSerializedType;
            // If the declared type is accepted by Utility.IsType or is sealed, it can be
            // constructed as is. Otherwise XmlSealedType must name the type, or the result is
            // null.
            if (Utility.IsType(a_memberInfoWrapper) || serializedType.IsSealed)
            {
                return serializedType;
            }
            if (a_attributeProvider != null)
            {
                XmlSealedTypeAttribute xmlSealedTypeAttribute = a_attributeProvider.GetCustomAttributes<XmlSealedTypeAttribute>(false).FirstOrDefault();
                if (xmlSealedTypeAttribute != null)
                {
                    return xmlSealedTypeAttribute.Type;
                }
            }
            return null;
        }

        public void Init(IExtensionContainer a_extensionContainer)
        {
        }

        public object Clone()
        {
            // The class has no state, so a new instance is an equivalent copy.
            return new XmlTypeMenagerDefault();
        }

        /// <summary>
        /// Succeeds only when exactly one XmlElement is present and it names a Type. Several
        /// XmlElement attributes, meaning a choice of element types, leave the type unresolved.
        /// </summary>
        private static bool GetElementTypeFromXmlElementAttribute(ICustomAttributeProvider a_attributeProvider, out Type a_type)
        {
            a_type = null;
            if (a_attributeProvider != null)
            {
                var customAttributes = a_attributeProvider.GetCustomAttributes<XmlElementAttribute>(false);
                if (customAttributes.Count<XmlElementAttribute>() == 1)
                {
                    XmlElementAttribute xmlElementAttribute = customAttributes.First<XmlElementAttribute>();
                    if (xmlElementAttribute.Type != null)
                    {
                        a_type = xmlElementAttribute.Type;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as the XmlElement lookup: one XmlArrayItem with a non-null Type, otherwise
        /// false.
        /// </summary>
        private static bool GetElementTypeFromXmlArrayItemAttribute(ICustomAttributeProvider a_attributeProvider, out Type a_type)
        {
            a_type = null;
            if (a_attributeProvider != null)
            {
                var customAttributes = a_attributeProvider.GetCustomAttributes<XmlArrayItemAttribute>(false);
                if (customAttributes.Count<XmlArrayItemAttribute>() == 1)
                {
                    XmlArrayItemAttribute xmlArrayItemAttribute = customAttributes.First<XmlArrayItemAttribute>();
                    if (xmlArrayItemAttribute.Type != null)
                    {
                        a_type = xmlArrayItemAttribute.Type;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// SingleOrDefault throws if more than one XmlSealedType is present. The attribute's Type
        /// is reduced to its element type, which counts only if sealed.
        /// </summary>
        private static bool GetElementTypeFromXmlSealedTypeAttribute(ICustomAttributeProvider a_attributeProvider, out Type a_type)
        {
            a_type = null;
            if (a_attributeProvider != null)
            {
                XmlSealedTypeAttribute xmlSealedTypeAttribute = a_attributeProvider.GetCustomAttributes<XmlSealedTypeAttribute>(false).SingleOrDefault();
                if (xmlSealedTypeAttribute != null)
                {
                    Type elementTypeExt = xmlSealedTypeAttribute.Type.GetElementTypeExt();
                    if (elementTypeExt.IsSealed)
                    {
                        a_type = elementTypeExt;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the element lookup above, this returns the attribute's Type unchanged, with no
        /// sealed check.
        /// </summary>
        private static bool GetTypeFromXmlSealedTypeAttribute(ICustomAttributeProvider a_attributeProvider, out Type a_type)
        {
            a_type = null;
            if (a_attributeProvider != null)
            {
                XmlSealedTypeAttribute xmlSealedTypeAttribute = a_attributeProvider.GetCustomAttributes<XmlSealedTypeAttribute>(false).SingleOrDefault();
                if (xmlSealedTypeAttribute != null)
                {
                    a_type = xmlSealedTypeAttribute.Type;
                    return true;
                }
            }
            return false;
        }
    }
}
