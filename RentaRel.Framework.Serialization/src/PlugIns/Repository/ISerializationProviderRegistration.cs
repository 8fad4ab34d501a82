/*
 * Registers serialization providers for an activity kind, with a filter on member, serialized type
 * and attributes. A provider is either a compile-time instance, or a factory for run-time
 * providers paired with a RunTimePlugInInstantiationMode.
 */
using System;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Repository
{
    public interface ISerializationProviderRegistration
    {
        void Register(ISerializationProviderCT a_plugIn, ActivityKind a_activity, Func<MemberInfoWrapper, Type, ICustomAttributeProvider, bool> a_memberFilterCallback);

        void Register(Func<ISerializationProviderRT> a_plugInCreationMethod, RunTimePlugInInstantiationMode a_instantationMode, ActivityKind a_activity, Func<MemberInfoWrapper, Type, ICustomAttributeProvider, bool> a_memberFilterCallback);
    }
}
