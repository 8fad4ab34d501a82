/*
 * Looks up an extension by generic type parameter or by Type object.
 */
using System;

namespace RentaRel.Framework.Serialization.PlugIns
{
    public interface IExtensionContainer
    {
        T Resolve<T>();

        object Resolve(Type a_extensionType);
    }
}
