/*
 * Emits the IL helpers that deserialization plug-ins call while a method for one type is
 * generated, using the base GenerationContext's IL generator, type and member. The generated
 * method receives a DeserializationContext as argument 0. The DataBag and reader helpers push that
 * argument and call its getters, and the DataBag helpers then push a name string before calling a
 * DataBag method. The constructor builds a DeserializationContextFactory.Builder from the plug-in
 * repository, the extension container, the nested-deserialization callback and the base's
 * MethodLevelObjects. The object and attribute-provider helpers assume fixed local slots, so those
 * locals must exist before the helpers are used.
 */
using System;
using System.Diagnostics;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.PlugIns.Repository;
using System.Reflection;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.Deserialization
{
    /// <summary>
    /// Generation context, used to emit IL code during method generation.
    /// </summary>
    internal sealed class DeserializationGenerationContext : GenerationContext, IEmitSetDataContext, IEmitContext, IEmitDeserializeContext, IEmitCreateInstanceContext
    {
        private DeserializationContextFactory.Builder m_deserializationContextFactoryBuilder;

        public DeserializationContextFactory.Builder DeserializationContextFactoryBuilder
        {
            get { return m_deserializationContextFactoryBuilder; }
        }

        #region Constructors

        public DeserializationGenerationContext(ILGenerator a_ilGenerator, Type a_type, IRunTimePlugInRepository a_runTimePlugInRepository, 
            IExtensionContainer a_extensionContainer, Func<Object, Type, ICustomAttributeProvider, Object> a_nestedDeserializationCallback) : base(a_ilGenerator, a_type)
        {
            m_deserializationContextFactoryBuilder = new DeserializationContextFactory.Builder(a_nestedDeserializationCallback, a_runTimePlugInRepository, a_extensionContainer, MethodLevelObjects); 
        }
        #endregion

        #region IEmitContext Members

        public MemberInfoWrapper SerializedMember
        {
            [DebuggerStepThrough]
            get { return MemberInfoWrapper; }
        }

        public Type SerializedType
        {
            [DebuggerStepThrough]
            get { return Type; }
        }

        public ITypeMenager TypeMenager
        {
            get { return base.TypeMenager; }
        }

        public FluentILGenerator ILGenerator
        {
            get { return FluentIlGenerator; }
        }

        #endregion

        #region IEmitDeserializeContext Members

        /// <summary>
        /// The generated method takes the DeserializationContext as argument 0.
        /// </summary>
        public void EmitLoadContext()
        {
            // Every context-based helper here depends on this. In a method with another first
            // argument, the DataBag and reader getters would be called on the wrong object.
            ILGenerator.Emit(OpCodes.Ldarg_0);
        }

        public void EmitBoxIfNeeded(Type a_type)
        {
            // Reference types are already objects, so nothing is emitted for them. For example,
            // int gets a box instruction and string gets none.
            if (a_type.IsValueType)
            {
                ILGenerator.Emit(OpCodes.Box, a_type);
            }
        }

        public void EmitUnboxIfNeeded(Type a_type)
        {
            if (a_type.IsValueType)
            {
                // Unbox_Any leaves the value itself on the stack, not an address. No cast is
                // emitted for reference types, so the object passes through unchecked.
                ILGenerator.Emit(OpCodes.Unbox_Any, a_type);
            }
        }

        public void EmitLoadFromDataBag(String a_name)
        {
            EmitLoadContext();
            // The stack now holds the DataBag, then the name, and the call consumes both.
            ILGenerator.Emit(OpCodes.Call, CommonMethods.DeserializationContext_DataBagGetter);
            ILGenerator.Emit(OpCodes.Ldstr, a_name);
            ILGenerator.Emit(OpCodes.Call, CommonMethods.DataBag_Load);
        }

        public void EmitLoadFirstFromDataBag(String a_name)
		{
		    EmitLoadContext();
            ILGenerator.Emit(OpCodes.Call, CommonMethods.DeserializationContext_DataBagGetter);
			ILGenerator.Emit(OpCodes.Ldstr, a_name);
            // This is the same sequence as EmitLoadFromDataBag but ends in DataBag_LoadFirst
            // instead of DataBag_Load.
            ILGenerator.Emit(OpCodes.Call, CommonMethods.DataBag_LoadFirst);
		}

        public void EmitDataBagContains(String a_name)
        {
            // This emits Ldarg_0 directly, the same instruction EmitLoadContext emits.
            ILGenerator.Emit(OpCodes.Ldarg_0);
            ILGenerator.Emit(OpCodes.Call, CommonMethods.DeserializationContext_DataBagGetter);
            ILGenerator.Emit(OpCodes.Ldstr, a_name);
            ILGenerator.Emit(OpCodes.Call, CommonMethods.DataBag_Contains);
        }

        public void EmitLoadObject()
        {
            // The generated method has a fixed local layout: local 0 is scratch for the DataBag
            // store, local 1 holds the object being built and local 2 the attribute provider.
            ILGenerator.Emit(OpCodes.Ldloc_1);
        }

        /// <summary>
        /// Emits the CIL code to load reader from context.
        /// </summary>
        public void EmitLoadReader()
        {
            EmitLoadContext();
            ILGenerator.Emit(OpCodes.Call, CommonMethods.DeserializationContext_ReaderGetter);
        }

        public void EmitSaveToDataBag(String a_name)
        {
            // The value is parked in local 0 because DataBag.Store needs the bag and the name on
            // the stack beneath it; this overwrites local 0.
            ILGenerator.Emit(OpCodes.Stloc_0);
            ILGenerator.Emit(OpCodes.Ldarg_0);
            ILGenerator.Emit(OpCodes.Call, CommonMethods.DeserializationContext_DataBagGetter);
            ILGenerator.Emit(OpCodes.Ldstr, a_name);
            ILGenerator.Emit(OpCodes.Ldloc_0);
            ILGenerator.Emit(OpCodes.Call, CommonMethods.DataBag_Store);
        }

        public void EmitLoadAttributeProvider()
        {
            // Local 2 is loaded as it is, with no cast, so it must already hold a value of the
            // expected provider type.
            ILGenerator.Emit(OpCodes.Ldloc_2);
        }

        #endregion
    }
}
