/*
 * Base of every emit context. It exposes the member, type and attributes being handled, the type
 * manager and the IL generator. It also has helpers that emit context loads, boxing and unboxing,
 * and that store objects under a unique id.
 */
using System;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IEmitContext
    {
        MemberInfoWrapper SerializedMember { get; }

        Type SerializedType { get; }

        ICustomAttributeProvider AttributeProvider { get; }

        ITypeMenager TypeMenager { get; }

        FluentILGenerator ILGenerator { get; }

        void EmitLoadContext();

        void EmitBoxIfNeeded(Type a_type);
        void EmitUnboxIfNeeded(Type a_type);

        void StoreMethodLevelObject(string a_uniqueId, object a_value);
    }
}
