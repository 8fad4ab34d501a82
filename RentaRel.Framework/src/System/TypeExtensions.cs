/*
 * Reflection helpers for types: walking the base-type chain, reading display name, description and
 * category through TypeDescriptor, and a typed wrapper over GetCustomAttributes. The three text
 * readers share one chain: the localized attribute, then the plain attribute, then a recursive
 * call on the class named by MetadataTypeAttribute, then a fixed fallback.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using RentaRel.Framework.ComponentModel.LocalizedAttributes;

namespace System
{
    public static class TypeExtensions
    {
        public static IEnumerable<Type> GetBaseTypes(this Type a_type)
        {
            var type = a_type;
            while (type != null)
            {
                // Yields the type itself first, then each base type up to object, whose BaseType
                // is null: string gives String, then Object. An interface yields only itself.
                yield return type;
                type = type.BaseType;
            }
        }

        public static string GetDisplayName(this Type a_type)
        {
            var attributes = TypeDescriptor.GetAttributes(a_type);
            var displayNameAttribute = (DisplayNameAttribute)
                                         (attributes[typeof(LocalizedDisplayNameAttribute)] ??
                                            attributes[typeof(DisplayNameAttribute)]);
            // An attribute whose text is empty counts as missing, so the chain continues.
            if (displayNameAttribute == null || string.IsNullOrEmpty(displayNameAttribute.DisplayName))
            {
                var metadataAttribute = (MetadataTypeAttribute)attributes[typeof(MetadataTypeAttribute)];
                if (metadataAttribute != null)
                {
                    var displayName = GetDisplayName(metadataAttribute.MetadataClassType);
                    // When the recursive call finds nothing, it returns the metadata class's own
                    // name, so that name means no result. For example, Customer marked with
                    // MetadataType of CustomerMeta, where CustomerMeta has no display name, gets
                    // "CustomerMeta" back and then returns "Customer".
                    if (displayName != metadataAttribute.MetadataClassType.Name)
                    {
                        return displayName;
                    }
                }

                return a_type.Name;
            }

            return displayNameAttribute.DisplayName;
        }

        public static string GetDescription(this Type a_type)
        {
            var attributes = TypeDescriptor.GetAttributes(a_type);
            var displayNameAttribute = (DescriptionAttribute)
                                         (attributes[typeof(LocalizedDescriptionAttribute)] ??
                                            attributes[typeof(DescriptionAttribute)]);
            if (displayNameAttribute == null || string.IsNullOrEmpty(displayNameAttribute.Description))
            {
                var metadataAttribute = (MetadataTypeAttribute)attributes[typeof(MetadataTypeAttribute)];
                if (metadataAttribute != null)
                {
                    var displayName = GetDescription(metadataAttribute.MetadataClassType);
                    if (displayName != metadataAttribute.MetadataClassType.Name)
                    {
                        return displayName;
                    }
                }

                return a_type.Name;
            }

            return displayNameAttribute.Description;
        }

        public static string GetCategory(this Type a_type)
        {
            var attributes = TypeDescriptor.GetAttributes(a_type);
            var categoryAttribute = (CategoryAttribute)
                                         (attributes[typeof(LocalizedCategoryAttribute)] ??
                                            attributes[typeof(CategoryAttribute)]);
            if (categoryAttribute == null || string.IsNullOrEmpty(categoryAttribute.Category))
            {
                var metadataAttribute = (MetadataTypeAttribute)attributes[typeof(MetadataTypeAttribute)];
                if (metadataAttribute != null)
                {
                    var categoryName = GetCategory(metadataAttribute.MetadataClassType);
                    if (categoryName != metadataAttribute.MetadataClassType.Name)
                    {
                        return categoryName;
                    }
                }

                // The category fallback is an empty string, so the recursive call above also
                // yields an empty string when it finds nothing, and the result is empty either
                // way.
                return string.Empty;
            }

            return categoryAttribute.Category;
        }

        /// <summary>
        /// Gets an IEnumerable of all attributes on a_type, including derived attributes.
        /// 
        /// For eample:
        /// 
        /// [Foo]
        /// class Bar { ... }
        /// 
        /// class Baz : Bar { ... }
        /// 
        /// Calling Baz.GetCustomAttributes(typeof(FooAttribute), true) will return an enumerable containing FooAttribute as it 
        /// is on Bar, which Baz derives from.
        /// </summary>
        /// <returns>all attributes of TAttribute</returns>
        public static IEnumerable<TAttribute> GetCustomAttributes<TAttribute>(this ICustomAttributeProvider a_type, bool a_inherit) where TAttribute : Attribute
        {
            // OfType casts each element and drops any that is not a TAttribute; a_inherit decides
            // whether attributes on base types are included.
            return a_type.GetCustomAttributes(typeof(TAttribute), a_inherit).OfType<TAttribute>();
        }
    }
}
