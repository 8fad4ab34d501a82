/*
 * Compiles one serialize method per type through plug-ins. GenerateMethod creates a dynamic method
 * that takes the value, a SerializationContext and an attribute provider, and
 * EmitMainSerialization fills in its body. A data provider for the whole type is tried first.
 * Without one, the type's instance fields, properties and methods are ordered, and each member the
 * type manager accepts and a data provider claims gets its own descriptor entry and emitted code.
 * EmitSerialize is handed to the generation context as a callback. GenerateMethod returns the
 * delegate, the context factory and the built descriptor together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.PlugIns.Repository;

namespace RentaRel.Framework.Serialization.Serialization
{
    public sealed class SerializationMethodGenerator : IMethodGenerator<ISerializationMethod>
    {
        #region pola prywatne

        private readonly ICompileTimePlugInRepository m_compileTimePlugInRepository;
        private readonly IRunTimePlugInRepository m_runTimePlugInRepository;
        private readonly IExtensionContainer m_extensionContainer;
        private readonly Action<object, object, ICustomAttributeProvider> m_serializationCallback;

        #endregion

        #region bindingi

        /// <summary>
        /// Public and non-public instance members only; static members are never collected here.
        /// </summary>
        private const BindingFlags INSTANCE_MEMBER = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        #endregion

        #region ctor-y

        public SerializationMethodGenerator(
            ICompileTimePlugInRepository              a_compileTimePlugInRepository,
            IRunTimePlugInRepository                  a_runTimePlugInRepository,
            IExtensionContainer                       a_extensionContainer,
            Action<object, object, ICustomAttributeProvider> a_serializationCallback
        )
        {
            m_compileTimePlugInRepository   = a_compileTimePlugInRepository;
            m_runTimePlugInRepository       = a_runTimePlugInRepository;
            this.m_extensionContainer         = a_extensionContainer;
            this.m_serializationCallback      = a_serializationCallback;
        }

        #endregion
        
        #region implementacja interfejsu 'IMethodGenerator<ISerializationMethod>'

        public ISerializationMethod GenerateMethod(
            Type                a_type,
            ICustomAttributeProvider a_attributeProvider
        )
        {
            // The name joins the type's code name with a fixed suffix, and a null return type
            // means void. The final true skips JIT visibility checks, so the IL can reach
            // non-public members of a_type, whose module hosts the method.
            DynamicMethod dm = new DynamicMethod(
                TypeSpec.GetCodeName(a_type) + ".<Dynamic>Serialize",
                null,
                new Type[]
                {
                    typeof(Object),
                    typeof(SerializationContext),
                    typeof(ICustomAttributeProvider)
                },
                a_type.Module,
                true
            );

            ILGenerator ilGenerator = dm.GetILGenerator();

            SerializationGenerationContext ctx = new SerializationGenerationContext(
                ilGenerator,
                a_type,
                m_runTimePlugInRepository,
                m_extensionContainer,
                m_serializationCallback,
                EmitSerialize
            );

            // The body must end with Ret before CreateDelegate runs, and BuildTypeDescriptor must
            // come after every AddMember made while emitting, so this order is fixed.
            EmitMainSerialization(new TypeWrapper(a_type), a_attributeProvider, ctx);
            ilGenerator.Emit(OpCodes.Ret);

            ctx.BuildTypeDescriptor();

            return new SerializationMethod(
                (SerializeDelegate)dm.CreateDelegate(typeof(SerializeDelegate)),
                ctx.SerializationContextFactoryBuilder.CreateFactory(),
                ctx.TypeDescriptor
            );
        }

        #endregion
        
        #region metody prywatne

        private void EmitMainSerialization(
            TypeWrapper                  a_typeWrapper,
            ICustomAttributeProvider    a_attributeProvider,
            SerializationGenerationContext a_ctx
        )
        {
            // The type manager is set before any member is examined, because it decides which
            // members are serialized and which type each one is serialized as.
            ITypeMenager typePlugIn = m_compileTimePlugInRepository.GetTypeMenagerProvider;
            
            a_ctx.SetTypeMenager(typePlugIn);

            // Declared first so that the attribute-provider local is local 0, which
            // EmitLoadAttributeProvider writes with Stloc_0. Any local declared before it would
            // shift that slot.
            EmitLocalsDeclarations(a_ctx);

            IDataProviderCT dataProvider = m_compileTimePlugInRepository.GetDataProvider(
                a_typeWrapper,
                a_attributeProvider,
                ActivityKind.Serialization
            );

            // Whole-type case: the type itself becomes the only descriptor member, and its
            // attribute provider is the caller's, read from argument 2 at run time.
            if (dataProvider != null)
            {
                a_ctx.SetSerializedType(typePlugIn.GetSerializedType(a_typeWrapper, a_attributeProvider));
                
                int descriptorIndex = a_ctx.DescriptorBuilder.AddMember(
                    new MemberDescriptor(a_typeWrapper, a_ctx.SerializedType)
                );
                
                a_ctx.SetMember(a_typeWrapper, descriptorIndex);

                a_ctx.SetAttributeProvider(a_attributeProvider, a_fromCaller: true);
                    
                dataProvider.EmitGetData(a_ctx);
            }

            else
            {
                // Per-member case: fields, properties and methods are joined in that order and
                // passed to the order provider, which decides the order in which members are
                // emitted and added to the descriptor.
                IEnumerable<MemberInfoWrapper> l_fields = 
                    a_typeWrapper.GetFields(INSTANCE_MEMBER).Select(a_fi => (MemberInfoWrapper)a_fi);

                IEnumerable<MemberInfoWrapper> l_properties =
                    a_typeWrapper.GetProperties(INSTANCE_MEMBER).Select(a_pi => (MemberInfoWrapper)a_pi);

                IEnumerable<MemberInfoWrapper> l_methods =
                    a_typeWrapper.GetMethods(INSTANCE_MEMBER).Select(a_mi => (MemberInfoWrapper)a_mi);

                foreach (MemberInfoWrapper l_member in m_compileTimePlugInRepository.GetSerializationOrderProvider.GetMembersInOrder(
                    l_fields.Concat(l_properties.Concat(l_methods))
                ))
                {
                    // A member that the type manager rejects, or that no data provider claims,
                    // gets no descriptor entry and no code.
                    if (typePlugIn.CanSerializeMember(l_member))
                    {
                        IDataProviderCT l_provider = m_compileTimePlugInRepository.GetDataProvider(
                            l_member,
                            a_attributeProvider,
                            ActivityKind.Serialization
                        );

                        if (l_provider != null)
                        {
                            // The member acts as both the member and its own attribute provider.
                            // Passing a_fromCaller as false makes the generated code fetch it from
                            // the descriptor instead of from argument 2.
                            a_ctx.SetSerializedType(typePlugIn.GetSerializedType(l_member, l_member));
                            
                            // The returned index becomes MemberUniqueId, which generated code
                            // loads to find this same descriptor entry at run time.
                            int descriptorIndex = a_ctx.DescriptorBuilder.AddMember(
                                new MemberDescriptor(l_member, a_ctx.SerializedType)
                            );
                            
                            a_ctx.SetMember(l_member, descriptorIndex);

                            a_ctx.SetAttributeProvider(l_member, a_fromCaller: false);

                            l_provider.EmitGetData(a_ctx);
                        }
                    }
                }
            }
        }

        private static void EmitLocalsDeclarations(SerializationGenerationContext a_ctx)
        {
            a_ctx.ILGenerator.DeclareLocal(typeof(ICustomAttributeProvider));
        }

        /// <summary>
        /// Expects the value to serialize on top of the evaluation stack. It stores the value in a
        /// new local, typed as SerializedType for value types and as Object otherwise (including
        /// when SerializedType is null), and records the slot. It then prefers a compile-time
        /// provider that emits inline code and falls back to a call to a runtime provider. When
        /// neither exists, the value is only stored.
        /// </summary>
        private void EmitSerialize(SerializationGenerationContext a_ctx)
        {
            LocalBuilder valueVarResolver;
            
            if (a_ctx.SerializedType != null && a_ctx.SerializedType.IsValueType)
            {
                valueVarResolver = a_ctx.ILGenerator.DeclareLocal(a_ctx.SerializedType);
                
                a_ctx.SetSerializedValueVariableIndex(valueVarResolver.LocalIndex);
                
                a_ctx.ILGenerator.Emit(OpCodes.Stloc, valueVarResolver);
            }
            
            else
            {
                valueVarResolver = a_ctx.ILGenerator.DeclareLocal<Object>();
                
                a_ctx.SetSerializedValueVariableIndex(valueVarResolver.LocalIndex);
                
                a_ctx.ILGenerator.Emit(OpCodes.Stloc, valueVarResolver);
            }

            ISerializationProviderCT provider = m_compileTimePlugInRepository.GetSerializationProvider(
                a_ctx.SerializedMember,
                a_ctx.SerializedType,
                a_ctx.AttributeProvider,
                ActivityKind.Serialization
            );

            if (provider != null)
            {
                EmitLoadAttributeProvider(a_ctx, a_store: true);
                
                provider.EmitSerialize(a_ctx);
            }

            else
            {
                RuntimePlugInId l_runtimePlugInId = m_runTimePlugInRepository.GetSerializationProvider(
                    a_ctx.SerializedMember,
                    a_ctx.SerializedType,
                    a_ctx.AttributeProvider,
                    ActivityKind.Serialization
                );

                if (l_runtimePlugInId != null)
                    EmitInvokeSerialize(a_ctx, l_runtimePlugInId);
            }
        }

        /// <summary>
        /// Pushes the current member's attribute provider. When it came from the caller, that is
        /// argument 2; otherwise it is the member read from the context's descriptor entry at
        /// MemberUniqueId. With a_store, the value is popped into local 0 instead of being left on
        /// the stack.
        /// </summary>
        private static void EmitLoadAttributeProvider(SerializationGenerationContext a_ctx, bool a_store)
        {
            if (a_ctx.AttributeProviderFromCaller)
            {
                a_ctx.ILGenerator.Emit(OpCodes.Ldarg_2);
            }

            else
            {
                a_ctx.EmitLoadContext();
                
                a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.BaseContext_DescriptorGetter);
                
                a_ctx.ILGenerator.Emit(OpCodes.Ldc_I4, a_ctx.MemberUniqueId);
                
                a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.SerializationDescriptor_IndexerGetter);
                
                a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.MemberDescriptor_MemberInfoExGetter);
            }
            
            if (a_store)
                a_ctx.ILGenerator.Emit(OpCodes.Stloc_0);
        }

        /// <summary>
        /// Registers the runtime provider id to get its slot. It then pushes, in order, the
        /// provider fetched from the context by that slot, the value (boxed for value types), the
        /// descriptor entry at MemberUniqueId, the context and the attribute provider. The values
        /// after the provider are the arguments of the constructor called by Newobj, so their order
        /// must match its parameters.
        /// </summary>
        private static void EmitInvokeSerializeMain(
            SerializationGenerationContext a_ctx, 
            RuntimePlugInId                a_runtimePlugInId
        )
        {
            int serializationProviderIndex = a_ctx.SerializationContextFactoryBuilder.RegisterRequiresSerializationProvider(a_runtimePlugInId.UniqueId);
            
            a_ctx.EmitLoadContext();

            a_ctx.ILGenerator.Emit(OpCodes.Ldc_I4, serializationProviderIndex);
            a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.BaseContext_GetSerializationProvider);

            if (a_ctx.SerializedType != null && a_ctx.SerializedType.IsValueType)
            {
                a_ctx.EmitLoadValue();
                a_ctx.EmitBoxIfNeeded(a_ctx.SerializedType);
            }

            else
            {
                a_ctx.EmitLoadValue();
            }

            a_ctx.EmitLoadContext();
            a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.BaseContext_DescriptorGetter);
            a_ctx.ILGenerator.Emit(OpCodes.Ldc_I4, a_ctx.MemberUniqueId);
            a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.SerializationDescriptor_IndexerGetter);

            a_ctx.EmitLoadContext();
            EmitLoadAttributeProvider(a_ctx, a_store: false);

            a_ctx.ILGenerator.Emit(OpCodes.Newobj, CommonMethods.SerializeContext_Ctor);
        }

        private static void EmitInvokeSerialize(
            SerializationGenerationContext a_ctx, 
            RuntimePlugInId                a_runtimePlugInId
        )
        {
            EmitInvokeSerializeMain(a_ctx, a_runtimePlugInId);

            // The provider pushed first is still below the new object, so Callvirt invokes
            // SerializeData on that provider with what Newobj produced.
            a_ctx.ILGenerator.Emit(OpCodes.Callvirt, CommonMethods.ISerializationProviderRT_SerializeData);
        }

        #endregion
    }
}
