/*
 * Registers a compile-time data provider for an activity kind, with a callback filtering members
 * by wrapper and attribute provider.
 */
using System;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Repository
{
    public interface IDataProviderRegistration
    {
        void Register(IDataProviderCT a_plugIn,
                      ActivityKind a_activity,
                      Func<MemberInfoWrapper, ICustomAttributeProvider, bool> a_memberFilterCallback);
    }
}
