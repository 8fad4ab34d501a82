/*
 * Plug-in contract whose CanHandle reports whether it handles a given deserialized type.
 */
using System;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IConstructorProvider: IPlugIn
    {
        bool CanHandle(Type a_deserializedType);
    }
}
