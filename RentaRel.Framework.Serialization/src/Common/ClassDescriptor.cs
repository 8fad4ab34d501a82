/*
 * Keeps the member descriptors of one type in insertion order, built through the nested Builder.
 * AddMember appends a descriptor and returns its zero-based position, which is the id the indexer
 * later takes. CreateDescriptor hands the list to the descriptor as a read-only view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Serialization.Common
{   
    public class ClassDescriptor : IEnumerable<MemberDescriptor>
    {
        private readonly ReadOnlyCollection<MemberDescriptor> m_membersCollection;
        private Type m_type;
        
        private ClassDescriptor (Type a_type, ReadOnlyCollection<MemberDescriptor> a_membersCollection)
        {
            m_type = a_type;
            m_membersCollection = a_membersCollection;
        }

        /// <summary>
        /// Ids are positions returned by Builder.AddMember; an id outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public MemberDescriptor this[int a_uniqueId]
        {
            get
            {
                return m_membersCollection[a_uniqueId];
            }
        }

        public Type ClassType
        {
            get
            {
                return m_type;
            }
        }

        public IEnumerator<MemberDescriptor> GetEnumerator()
        {
            return m_membersCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_membersCollection.GetEnumerator();
        }

        public sealed class Builder
        {
            private Type m_type;
            private readonly List<MemberDescriptor> m_membersCollection = new List<MemberDescriptor>();

            public Builder(Type a_type)
            {
                m_type = a_type;
            }
            
            /// <summary>
            /// Ids follow insertion order: the first call returns 0, the second 1. Adding the same
            /// descriptor twice gives it two ids.
            /// </summary>
            public int AddMember(MemberDescriptor a_memberDescriptor)
            {
                int id = m_membersCollection.Count;
                m_membersCollection.Add(a_memberDescriptor);
                return id;
            }

            public ClassDescriptor CreateDescriptor()
            {
                // AsReadOnly wraps the list without copying it, so members added to this builder
                // later also appear in descriptors already created.
                return new ClassDescriptor(m_type, m_membersCollection.AsReadOnly());
            }
        }
    }
}
