/*
 * Mutable state shared by the code that emits one serialization method. It holds the IL generator
 * wrapper, a class-descriptor builder for the type being generated, the current member and its
 * descriptor index, the type its value is serialized as, the attribute provider to use, and
 * objects that plug-ins store under string ids. The member-related setters are called again before
 * each member's code is emitted, so they describe the member currently being emitted. After all
 * members are added, BuildTypeDescriptor turns the builder into the descriptor; TypeDescriptor
 * stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;

using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.Common
{
    public class GenerationContext
    {
        #region pola prywatne

        private Dictionary<String, Object>
            m_methodLevelObjects = new Dictionary<String, Object>();
        
        private ICustomAttributeProvider
            m_attributeProvider;

        /// <summary>
        /// True when the attribute provider came from the caller of the generated method rather
        /// than from the member itself. EmitLoadAttributeProvider uses it to choose between the
        /// method argument and a descriptor lookup.
        /// </summary>
        private bool
            m_attributeProviderFromCaller;

        private int
            m_memberUniqueId;

        private ClassDescriptor
            m_classDescriptor;

        private ClassDescriptor.Builder
            m_classDescriptorBuilder;

        #endregion

        #region właściwości wewnętrzne
        
        protected MemberInfoWrapper MemberInfoWrapper { get; private set; }
        protected Type Type { get; private set; }
        protected FluentILGenerator FluentIlGenerator { get; private set; }
        /// <summary>
        /// Właściwość zwraca lokalne obiekty skojarzone z metodami z wtyczek.
        /// </summary>
        protected IDictionary<String, Object> MethodLevelObjects { get { return m_methodLevelObjects; } }

        #endregion
        
        #region metody publiczne

        public void SetMember(MemberInfoWrapper a_memberInfoWrapper, int a_uniqueId)
        {
            this.MemberInfoWrapper = a_memberInfoWrapper;
            m_memberUniqueId = a_uniqueId;
        }

        /// <summary>
        /// Uses indexer assignment, so storing under an existing id replaces the earlier object
        /// instead of throwing.
        /// </summary>
        public void StoreMethodLevelObject(String a_uniqueId, Object a_value)
        {
            m_methodLevelObjects[a_uniqueId] = a_value;
        }

        public void SetSerializedType(Type a_serializedType)
        {
            Type = a_serializedType;
        }

        public void SetAttributeProvider(ICustomAttributeProvider a_attributeProvider, Boolean a_fromCaller)
        {
            m_attributeProvider = a_attributeProvider;
            m_attributeProviderFromCaller = a_fromCaller;
        }

        public ICustomAttributeProvider AttributeProvider { [DebuggerStepThrough] get { return m_attributeProvider; } }
        public bool AttributeProviderFromCaller { [DebuggerStepThrough] get { return m_attributeProviderFromCaller; } }
        public ClassDescriptor.Builder DescriptorBuilder { [DebuggerStepThrough] get { return m_classDescriptorBuilder; } }
        /// <summary>
        /// Must follow the last AddMember call, as SerializationMethodGenerator does after emitting
        /// Ret.
        /// </summary>
        public void BuildTypeDescriptor() { m_classDescriptor = m_classDescriptorBuilder.CreateDescriptor(); }
        public ClassDescriptor TypeDescriptor { [DebuggerStepThrough] get { return m_classDescriptor; } }
        public int MemberUniqueId { [DebuggerStepThrough] get { return m_memberUniqueId; } }

        #endregion

        internal GenerationContext(ILGenerator a_ilGenerator, Type a_type)
        {
            m_classDescriptorBuilder = new ClassDescriptor.Builder(a_type);

            FluentIlGenerator = new FluentILGenerator(a_ilGenerator);
        }

        /// <summary>
        /// Stays null until SetTypeMenager is called, which the generator does before examining any
        /// member.
        /// </summary>
        protected ITypeMenager TypeMenager { get; private set; }

        public void SetTypeMenager(ITypeMenager a_typeMenager)
        {
            TypeMenager = a_typeMenager;
        }
    }
}
