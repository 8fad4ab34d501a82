/*
 * Cloneable plug-in that works from a member and its attributes. It resolves the member's
 * serialized type and sealed collection type, and decides whether the member can be serialized.
 */
using System;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface ITypeMenager: IPlugIn, ICloneable
    {
        Type GetSerializedType(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider);

        bool CanSerializeMember(MemberInfoWrapper a_memberInfoWrapper);

        Type GetSealedCollectionType(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider);
    }
}
