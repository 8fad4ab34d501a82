/*
 * Reads a property's display name, description and category, each through the same chain: the
 * localized attribute first, then the plain attribute, then a property of the same name on the
 * class named by MetadataTypeAttribute, and finally the property's own name. Attributes are read
 * through TypeDescriptor rather than plain reflection.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using RentaRel.Framework.ComponentModel.LocalizedAttributes;

namespace System.Reflection
{
    public static class PropertyInfoExtensions
    {
        public static string GetDisplayName(this PropertyInfo a_property)
        {
            // Looks the property up by name on its declaring type and reads the localized
            // attribute in preference to the plain one. An attribute whose text is empty counts as
            // absent.
            var attributes = TypeDescriptor.GetProperties(a_property.DeclaringType)[a_property.Name].Attributes;
            var displayNameAttribute = (DisplayNameAttribute)
                                         (attributes[typeof(LocalizedDisplayNameAttribute)] ??
                                            attributes[typeof(DisplayNameAttribute)]);
            if (displayNameAttribute == null || string.IsNullOrEmpty(displayNameAttribute.DisplayName))
            {
                // The metadata attribute is read from ReflectedType, the type the property was
                // obtained from, which can differ from DeclaringType for an inherited property.
                var metadataAttribute = (MetadataTypeAttribute)TypeDescriptor.GetAttributes(a_property.ReflectedType)[typeof(MetadataTypeAttribute)];
                if (metadataAttribute != null)
                {
                    // The lookup matches on both name and property type, so a buddy property of
                    // another type is not used. The recursive call then runs the whole chain on
                    // that property.
                    var metadataProperty = metadataAttribute.MetadataClassType.GetProperty(a_property.Name, a_property.PropertyType);
                    if (metadataProperty != null)
                    {
                        return metadataProperty.GetDisplayName();
                    }
                }

                // As a last resort this returns the raw property name, such as FirstName, when
                // nothing else is found.
                return a_property.Name;
            }

            return displayNameAttribute.DisplayName;
        }

        public static string GetDescription(this PropertyInfo a_property)
        {
            var attributes = TypeDescriptor.GetProperties(a_property.DeclaringType)[a_property.Name].Attributes;
            var descriptionAttribute = (DescriptionAttribute)
                                         (attributes[typeof(LocalizedDescriptionAttribute)] ??
                                            attributes[typeof(DescriptionAttribute)]);
            if (descriptionAttribute == null || string.IsNullOrEmpty(descriptionAttribute.Description))
            {
                var metadataAttribute = (MetadataTypeAttribute)TypeDescriptor.GetAttributes(a_property.ReflectedType)[typeof(MetadataTypeAttribute)];
                if (metadataAttribute != null)
                {
                    var metadataProperty = metadataAttribute.MetadataClassType.GetProperty(a_property.Name, a_property.PropertyType);
                    if (metadataProperty != null)
                    {
                        return metadataProperty.GetDescription();
                    }
                }

                // The description also falls back to the property name rather than to an empty
                // string.
                return a_property.Name;
            }

            return descriptionAttribute.Description;
        }

        public static string GetCategory(this PropertyInfo a_property)
        {
            var attributes = TypeDescriptor.GetProperties(a_property.DeclaringType)[a_property.Name].Attributes;
            var categoryAttribute = (CategoryAttribute)
                                         (attributes[typeof(LocalizedCategoryAttribute)] ??
                                            attributes[typeof(CategoryAttribute)]);
            if (categoryAttribute == null || string.IsNullOrEmpty(categoryAttribute.Category))
            {
                var metadataAttribute = (MetadataTypeAttribute)TypeDescriptor.GetAttributes(a_property.ReflectedType)[typeof(MetadataTypeAttribute)];
                if (metadataAttribute != null)
                {
                    var metadataProperty = metadataAttribute.MetadataClassType.GetProperty(a_property.Name, a_property.PropertyType);
                    if (metadataProperty != null)
                    {
                        return metadataProperty.GetCategory();
                    }
                }

                // The category falls back to the property name too, unlike the Type version, which
                // returns an empty string.
                return a_property.Name;
            }

            return categoryAttribute.Category;
        }
    }
}
