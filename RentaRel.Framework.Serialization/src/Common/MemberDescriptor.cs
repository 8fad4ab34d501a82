/*
 * Pairs a wrapped member with the type its value is serialized as. Equality and hash come from the
 * wrapper alone, so two descriptors for the same member are equal even when their Type differs.
 */
using System;

namespace RentaRel.Framework.Serialization.Common
{
    public sealed class MemberDescriptor
    {
        public MemberInfoWrapper MemberInfoWrapper { get; private set; }
        public Type Type { get; private set; }

        public MemberDescriptor(MemberInfoWrapper a_memberInfoWrapper, Type a_type)
        {
            this.MemberInfoWrapper = a_memberInfoWrapper;
            this.Type = a_type;
        }

        public override int GetHashCode()
        {
            return this.MemberInfoWrapper.GetHashCode();
        }

        public override bool Equals(Object a_object)
        {
            MemberDescriptor l_memberDescriptor = a_object as MemberDescriptor;

            return l_memberDescriptor != null &&
                   this.MemberInfoWrapper.Equals(l_memberDescriptor.MemberInfoWrapper);
        }
    }
}
