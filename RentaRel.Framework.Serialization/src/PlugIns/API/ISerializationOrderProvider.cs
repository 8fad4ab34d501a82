/*
 * Cloneable plug-in that takes members in any order and returns them in the order to serialize.
 */
using System;
using System.Collections.Generic;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface ISerializationOrderProvider: IPlugIn, ICloneable
    {
        IEnumerable<MemberInfoWrapper> GetMembersInOrder(IEnumerable<MemberInfoWrapper> a_unorderedMembers);
    }
}
