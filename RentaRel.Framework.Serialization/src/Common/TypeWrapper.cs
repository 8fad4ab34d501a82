/*
 * Wraps a Type and lists its fields, properties, methods and members across the whole inheritance
 * chain, returning each as its matching wrapper. Every listing queries the type and then each base
 * type in turn with DeclaredOnly, so results run from most derived up to the root and each level
 * adds only what it declares. The results are deferred LINQ queries, so wrappers are created anew
 * on each enumeration and errors surface while enumerating, not at the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RentaRel.Framework.Serialization.Common
{
    /// <summary>
    /// Represents a type member
    /// </summary>
    public class TypeWrapper : MemberInfoWrapper
    {
        /// <summary>
        /// The only constructor passes a Type to the base, so this cast holds.
        /// </summary>
        protected Type InternalType
        {
            get
            {
                return (Type)InternalMemberInfo;
            }
        }

        public TypeWrapper(Type a_type)
            : base(a_type)
        {
        }

        public static explicit operator Type(TypeWrapper a_typeWrapper)
        {
            return a_typeWrapper.InternalType;
        }

        public override string UniqueName
        {
            get
            {
                // assembly qualified name is unique
                return this.InternalType.AssemblyQualifiedName;
            }
        }

        public IEnumerable<FieldInfoWrapper> GetFields()
        {
            return this.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
        }

        public IEnumerable<FieldInfoWrapper> GetFields(BindingFlags a_binding)
        {
            List<FieldInfo> fields = new List<FieldInfo>();

            // With DeclaredOnly on each level, the walk also reaches private fields of base
            // classes when NonPublic is passed, which one GetFields call on the derived type does
            // not return.
            fields.AddRange(this.InternalType.GetFields(a_binding | BindingFlags.DeclaredOnly));
            for (var t = this.InternalType.BaseType; t != null; t = t.BaseType)
            {
                fields.AddRange(t.GetFields(a_binding | BindingFlags.DeclaredOnly));
            }
            return from fi in fields
                   select new FieldInfoWrapper(fi);
        }

        /// <summary>
        /// Treats properties with the same name as equal, so an override and the base declaration
        /// it overrides count as one.
        /// </summary>
        private class PropertyInfoComparer : IEqualityComparer<PropertyInfo>
        {
            public bool Equals(PropertyInfo x, PropertyInfo y)
            {
                return x.Name == y.Name;
            }

            public int GetHashCode(PropertyInfo obj)
            {
                return obj.Name.GetHashCode();
            }
        }

        public IEnumerable<PropertyInfoWrapper> GetProperties()
        {
            return this.GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
        }

        /// <summary>
        /// Not sorted against "NotConstructible" attribute
        /// </summary>
        public IEnumerable<PropertyInfoWrapper> GetProperties(BindingFlags a_binding)
        {
            List<PropertyInfo> fullProperties = new List<PropertyInfo>();

            fullProperties.AddRange(this.InternalType.GetProperties(a_binding | BindingFlags.DeclaredOnly));
            for (var t = this.InternalType.BaseType; t != null; t = t.BaseType)
            {
                fullProperties.AddRange(t.GetProperties(a_binding | BindingFlags.DeclaredOnly));
            }

            var all = new List<PropertyInfo>();
            var virtuals = new List<PropertyInfo>();
            foreach (var item in fullProperties)
            {
                // The getter lookup includes non-public getters; properties without any getter are
                // left out.
                var method = item.GetGetMethod(true);
                if (method != null)
                {
                    // An overridden virtual property appears once per declaring level in the walk.
                    // These are set aside for deduplication, while non-virtual properties are all
                    // kept, even ones hidden under a repeated name.
                    if (method.IsVirtual)
                    {
                        virtuals.Add(item);
                    }
                    else
                    {
                        all.Add(item);
                    }
                }
            }
            // Distinct keeps the first of equal names, which is the most derived one because that
            // level was added first. For B overriding A.P the list holds B.P then A.P, and B.P
            // stays. Virtual properties end up after all non-virtual ones.
            all.AddRange(virtuals.Distinct(new PropertyInfoComparer()));

            return from pi in all
                   select new PropertyInfoWrapper(pi);
        }

        public IEnumerable<MethodInfoWrapper> GetMethods()
        {
            return this.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
        }

        public IEnumerable<MethodInfoWrapper> GetMethods(BindingFlags a_binding)
        {
            var methods = new List<MethodInfo>();
            // Methods are not deduplicated, so an overridden method is listed once per level that
            // declares it.
            methods.AddRange(this.InternalType.GetMethods(a_binding | BindingFlags.DeclaredOnly));
            for (var t = this.InternalType.BaseType; t != null; t = t.BaseType)
            {
                methods.AddRange(t.GetMethods(a_binding | BindingFlags.DeclaredOnly));
            }
            return from mi in methods
                   select new MethodInfoWrapper(mi);
        }

        public IEnumerable<MemberInfoWrapper> GetMembers()
        {
            return this.GetMembers(BindingFlags.Default);
        }

        private IEnumerable<MemberInfoWrapper> GetMembers(BindingFlags a_bindingFlags)
        {
            List<MemberInfo> members = new List<MemberInfo>();

            members.AddRange(this.InternalType.GetMembers(a_bindingFlags | BindingFlags.DeclaredOnly));
            for (var t = this.InternalType.BaseType; t != null; t = t.BaseType)
            {
                members.AddRange(t.GetMembers(a_bindingFlags | BindingFlags.DeclaredOnly));
            }
            // Only fields, properties, methods and types are mapped. Any other member kind, such
            // as a constructor or event, throws ArgumentException once enumeration reaches it.
            return from mi in members
                   select mi.MemberType == MemberTypes.Field ? (MemberInfoWrapper)new FieldInfoWrapper((FieldInfo)mi) :
                           mi.MemberType == MemberTypes.Property ? (MemberInfoWrapper)new PropertyInfoWrapper((PropertyInfo)mi) :
                           mi.MemberType == MemberTypes.Method ? (MemberInfoWrapper)new MethodInfoWrapper((MethodInfo)mi) :
                           mi.MemberType == MemberTypes.TypeInfo || mi.MemberType == MemberTypes.NestedType ? (MemberInfoWrapper)new TypeWrapper((Type)mi) :
                           throw new ArgumentException("Nie obsługiwany typ membera " + mi.Name);
        }
    }
}
