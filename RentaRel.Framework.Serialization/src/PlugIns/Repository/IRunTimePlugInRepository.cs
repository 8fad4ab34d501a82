/*
 * Run-time plug-in lookup. The Get members return a RuntimePlugInId instead of a plug-in, while
 * the Create methods build a constructor or serialization provider from an integer unique id.
 */
using System;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Repository
{
    public interface IRunTimePlugInRepository
    {
        IConstructorProviderRT CreateConstructorProvider(int a_uniqueId);
        ISerializationProviderRT CreateSerializationProvider(int a_uniqueId);

        RuntimePlugInId GetConstructorProvider
        {
            get;
        }

        RuntimePlugInId GetSerializationProvider(MemberInfoWrapper a_member, Type a_serializedType, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity);
    }
}
