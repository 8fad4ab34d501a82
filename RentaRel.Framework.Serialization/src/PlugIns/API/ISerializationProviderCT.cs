/*
 * Compile-time serialization plug-in. CanHandle tests a member, its serialized type and its
 * attributes, and the two Emit methods generate serialization and deserialization code through
 * their contexts.
 */
using System;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    /// <summary>
    /// a base ISerializationProviderCT interface
    /// </summary>
    public interface ISerializationProviderCT: IPlugIn
    {
        void EmitSerialize(IEmitSerializeContext a_ctx);
        void EmitDeserialize(IEmitDeserializeContext a_ctx);

        bool CanHandle(MemberInfoWrapper a_serializedMember, Type a_serializedType, ICustomAttributeProvider a_attributeProvider);
    }
}
