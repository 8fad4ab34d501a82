/*
 * Registers constructor providers: a compile-time instance with a type filter, or a factory
 * creating run-time providers.
 */
using System;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Repository
{
    public interface IConstructorProviderRegistration
    {
        void Register(IConstructorProviderCT a_plugIn, Func<Type, bool> a_memberFilterCallback);
        void Register(Func<IConstructorProviderRT> a_plugInCreationMethod);
    }
}
