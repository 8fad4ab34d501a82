using System;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Repository
{
    /// <summary>
    /// Looks up compile-time plug-ins for a type or member. The serialization and data lookups also
    /// depend on the activity, so reading and writing can use different plug-ins.
    /// </summary>
    public interface ICompileTimePlugInRepository
    {
        //constructor providers
        /// <summary>
        /// Returns constructor provider that can handle given type
        /// </summary>
        /// <param name="a_type">Type for which the provider will be returned</param>
        /// <returns>Constructor provider that can handle given type</returns>
        IConstructorProviderCT GetConstructorProvider(Type a_type);

        /// <summary>
        /// Chooses among providers registered through IDataProviderRegistration, whose filters take
        /// the member and its attribute provider.
        /// </summary>
        IDataProviderCT GetDataProvider(MemberInfoWrapper a_member, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity);
        
        //serialization provider
        /// <summary>
        /// Return single serialization provider that can serialize given member and serialized type
        /// </summary>
        ISerializationProviderCT GetSerializationProvider(MemberInfoWrapper a_member, Type a_serializedType, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity);
        
        /// <summary>
        /// These are properties despite the Get prefix. The single registered instance is returned.
        /// </summary>
        ISerializationOrderProvider GetSerializationOrderProvider { get; }

        ITypeMenager GetTypeMenagerProvider { get; }
    }
}
