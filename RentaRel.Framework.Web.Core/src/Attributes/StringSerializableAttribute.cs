/*
 * Marker attribute with static helpers that report whether an object or type carries
 * StringSerializableAttribute. A null object yields false, and the generic form accepts only
 * EventArgNavigation types.
 */
using System;
using System.Linq;
using System.Reflection;
using RentaRel.Framework.Web.Core.Navigation;

namespace RentaRel.Framework.Web.Core.Attributes
{
    public class StringSerializableAttribute: Attribute
    {
        public static bool IsStringSerializable(object obj)
        {
            return obj != null && IsStringSerializable(obj.GetType());
        }

        public static bool IsStringSerializable(Type type)
        {
            return type.GetCustomAttributes<StringSerializableAttribute>().Any();
        }

        public static bool IsStringSerializable<T>() where T : EventArgNavigation
        {
            return IsStringSerializable(typeof(T));
        }
    }
}
