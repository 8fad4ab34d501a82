/*
 * Plug-in that decides whether a wrapped member is serialized and reports its serialized type at
 * compile time.
 */
using System;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IDataProvider: IPlugIn
    {
        bool ShouldSerialize(MemberInfoWrapper a_memberInfoWrapper);
        Type CompileTimeGetSerializedType(MemberInfoWrapper a_serializedMember);
    }
}
