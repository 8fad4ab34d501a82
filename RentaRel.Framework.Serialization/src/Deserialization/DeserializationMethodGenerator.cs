/*
 * Builds, for one type, a dynamic IL method that reads an instance from a DeserializationContext,
 * asking the plug-in repositories for providers that emit each piece of IL. GenerateMethod sets up
 * the DynamicMethod and a DeserializationGenerationContext, and EmitMainDeserialization fills the
 * method body. The finished delegate is bundled with the context factory and type descriptor
 * gathered during emission. When a data provider covers the whole type, the value is handled as a
 * single member; otherwise each accepted field, property and method is read, the instance is
 * created, values are assigned and an OnDeserialized method may be called. Local 1 holds the
 * result returned at the end, and local 2 holds the current attribute provider.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.PlugIns.Repository;
using RentaRel.Framework.Serialization.Serialization;
using Enumerable = System.Linq.Enumerable;

namespace RentaRel.Framework.Serialization.Deserialization
{
    public sealed class DeserializationMethodGenerator : IMethodGenerator<IDeserializationMethod>
    {
        private readonly ICompileTimePlugInRepository m_compileTimePlugInRepository;
        private readonly IRunTimePlugInRepository m_runTimePlugInRepository;
        private readonly IExtensionContainer m_extensionContainer;
        /// <summary>
        /// Handed to every generation context; the Deserializer passes its DeserializeInner here,
        /// whose (reader, type, attribute provider) signature matches this delegate.
        /// </summary>
        private readonly Func<object, Type, ICustomAttributeProvider, object> m_deserializationCallback;
        /// <summary>
        /// Non-public is included so private fields, properties and methods are also offered to the
        /// type manager and the ordering provider.
        /// </summary>
        private const BindingFlags INSTANCE_MEMBER = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public DeserializationMethodGenerator(ICompileTimePlugInRepository a_compileTimePlugInRepository,
            IRunTimePlugInRepository a_runTimePlugInRepository, IExtensionContainer a_extensionContainer,
            Func<object, Type, ICustomAttributeProvider, object> a_deserializationCallback)
        {
            m_compileTimePlugInRepository = a_compileTimePlugInRepository;
            m_runTimePlugInRepository = a_runTimePlugInRepository;
            m_extensionContainer = a_extensionContainer;
            m_deserializationCallback = a_deserializationCallback;
        }

        public IDeserializationMethod GenerateMethod(Type a_type, ICustomAttributeProvider a_attributeProvider)
        {
            // The signature is (DeserializationContext, ICustomAttributeProvider) returning
            // object, so argument 1 is the caller's attribute provider. Owning the method by the
            // type's module with skipVisibility true lets the emitted IL reach non-public members.
            var dynamicMethod = new DynamicMethod($"{TypeSpec.GetCodeName(a_type)}.<Dynamic>Deserialize", typeof(object),
                    new[] {typeof(DeserializationContext), typeof(ICustomAttributeProvider)}, a_type.Module, true);
            var ilGenerator = dynamicMethod.GetILGenerator();

            var ctx = new DeserializationGenerationContext(ilGenerator, a_type, m_runTimePlugInRepository,
                    m_extensionContainer, m_deserializationCallback);

            EmitMainDeserialization(new TypeWrapper(a_type), a_attributeProvider, ctx);

            // Returns the value that EmitMainDeserialization leaves on the stack with its final
            // Ldloc_1.
            ilGenerator.Emit(OpCodes.Ret);

            var dynamicDeserializationMethod = (DeserializeDelegate)dynamicMethod.CreateDelegate(typeof(DeserializeDelegate));

            // The factory is created only after emission because EmitInvokeDeserialize registers
            // run-time providers with the builder while IL is being emitted.
            return new DeserializationMethod(dynamicDeserializationMethod, ctx.DeserializationContextFactoryBuilder.CreateFactory(), ctx.TypeDescriptor);
        }

        private void EmitMainDeserialization(TypeWrapper a_typeWrapper, ICustomAttributeProvider a_attributeProvider,
            DeserializationGenerationContext a_ctx)
        {
            var typeMenager = m_compileTimePlugInRepository.GetTypeMenagerProvider;
            // The type manager must be in the context before any provider emits code, since both
            // branches below depend on it.
            a_ctx.SetTypeMenager(typeMenager);

            // Declared before any other IL so that local indices 0, 1 and 2 match the Stloc_1,
            // Stloc_2 and Ldloc_1 opcodes used throughout.
            EmitLocalsDeclarations(a_ctx);

            var dataProvider = m_compileTimePlugInRepository.GetDataProvider(a_typeWrapper, a_attributeProvider,
                ActivityKind.Deserialization);

            if (dataProvider != null)
            {
                bool methodGenerated = false;

                var serializedType = typeMenager.GetSerializedType(a_typeWrapper, a_attributeProvider);
                a_ctx.SetSerializedType(serializedType);

                // The whole value becomes a single descriptor entry, and the id returned by
                // AddMember is the one SetMember records for later descriptor lookups.
                var memberId = a_ctx.DescriptorBuilder.AddMember(new MemberDescriptor(a_typeWrapper, a_ctx.SerializedType));

                a_ctx.SetMember(a_typeWrapper, memberId);
                // True marks the provider as coming from the caller, so EmitLoadAttributeProvider
                // emits Ldarg_1 instead of reading the member descriptor.
                a_ctx.SetAttributeProvider(a_attributeProvider, true);
                a_ctx.BuildTypeDescriptor();

                // Copies the caller's attribute provider into local 2 before any serialization
                // provider emits code.
                a_ctx.ILGenerator.Emit(OpCodes.Ldarg_1);
                a_ctx.ILGenerator.Emit(OpCodes.Stloc_2);

                //serializacja elementu (obiektu)
                var serializationProvider = m_compileTimePlugInRepository.GetSerializationProvider(a_typeWrapper,
                    serializedType, a_attributeProvider, ActivityKind.Deserialization);
                // A compile-time provider, which emits IL inline, takes precedence; the run-time
                // repository is only asked when none is found.
                if (serializationProvider != null)
                {
                    methodGenerated = true;

                    serializationProvider.EmitDeserialize(a_ctx);
                }
                else
                {
                    var runTimeSerializationProvider = m_runTimePlugInRepository.GetSerializationProvider(a_typeWrapper,
                        serializedType, a_attributeProvider, ActivityKind.Deserialization);
                    if (runTimeSerializationProvider != null)
                    {
                        methodGenerated = true;

                        EmitInvokeDeserialize(a_ctx, runTimeSerializationProvider);
                    }
                }

                // If neither provider was found, no instance is created and the method returns
                // local 1 as initialised, which is null.
                if (methodGenerated)
                {
                    //tworzenie instancji serializowanej klasy
                    a_ctx.SetSerializedType((Type)a_typeWrapper);
                    EmitCreateInstance(a_ctx);

                    //przypisanie wartości właściwości
                    a_ctx.SetSerializedType(serializedType);
                    dataProvider.EmitSetData(a_ctx);
                }
            }
            else
            {
                //Pobieranie członków typu - kolejno, pola, właściwości i metody.
                IEnumerable<MemberInfoWrapper> fields = a_typeWrapper.GetFields(INSTANCE_MEMBER).Select(a_fi => a_fi);
                IEnumerable<MemberInfoWrapper> properties =
                    a_typeWrapper.GetProperties(INSTANCE_MEMBER).Select(a_pi => a_pi);
                IEnumerable<MemberInfoWrapper> methods = a_typeWrapper.GetMethods(INSTANCE_MEMBER).Select(a_mi => a_mi);
                var allMembers = fields.Concat(properties).Concat(methods);

                var membersInOrder = m_compileTimePlugInRepository.GetSerializationOrderProvider.GetMembersInOrder(allMembers);

                //Tworzenie deskryptora serializacji.
                foreach (var memberInfoWrapper in membersInOrder)
                {
                    // A member enters the descriptor only if the type manager accepts it and a
                    // data provider exists for it.
                    if (typeMenager.CanSerializeMember(memberInfoWrapper) &&
                        m_compileTimePlugInRepository.GetDataProvider(memberInfoWrapper, a_attributeProvider,
                            ActivityKind.Deserialization) != null)
                    {
                        var memberType = typeMenager.GetSerializedType(memberInfoWrapper, memberInfoWrapper);
                        // Nullable types are unwrapped to their argument, so an int? member is
                        // described with type int.
                        if (memberType != null && memberType.IsGenericType && !memberType.IsGenericTypeDefinition &&
                            memberType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            memberType = Enumerable.First(memberType.GetGenericArguments());
                        }

                        a_ctx.DescriptorBuilder.AddMember(new MemberDescriptor(memberInfoWrapper, memberType));
                    }
                }

                a_ctx.BuildTypeDescriptor();

                //Generowanie deserializacji dla wszystkich istotnych członków

                int memberIndex = 0;
                // memberIndex is the member's position in the TypeDescriptor and serves as its id.
                // The assignment loop below restarts it at 0, so reading and assigning use the
                // same ids.
                foreach (var member in a_ctx.TypeDescriptor)
                {
                    a_ctx.SetSerializedType(member.Type);
                    a_ctx.SetMember(member.MemberInfoWrapper, memberIndex);
                    a_ctx.SetAttributeProvider(member.MemberInfoWrapper, false);
                    EmitDeserialize(a_ctx);

                    memberIndex++;
                }

                //Tworzenie instancji serializowanej klasy
                a_ctx.SetSerializedType((Type)a_typeWrapper);
                // The instance is created only after the deserialization IL for every member has
                // been emitted.
                EmitCreateInstance(a_ctx);

                //Przypisanie wartości właściwościom
                memberIndex = 0;
                foreach (var member in a_ctx.TypeDescriptor)
                {
                    var memberInfo = member.MemberInfoWrapper;
                    var propertyDataProvider = m_compileTimePlugInRepository.GetDataProvider(memberInfo, a_attributeProvider, ActivityKind.Deserialization);
                    // Members without a data provider get no assignment, but memberIndex still
                    // advances so the ids of later members stay aligned with the descriptor.
                    if (propertyDataProvider != null)
                    {
                        a_ctx.SetSerializedType(member.Type);
                        a_ctx.SetMember(memberInfo, memberIndex);
                        a_ctx.SetAttributeProvider(memberInfo, false);
                        propertyDataProvider.EmitSetData(a_ctx);
                    }

                    memberIndex++;
                }

                //Zapisanie informacji o odebranych zawartościach
                a_ctx.EmitLoadReader();
                // The reader's buffered content is kept in the data bag so EmitRunOnDeserialized
                // can hand it to the OnDeserialized method.
                a_ctx.ILGenerator.Emit(OpCodes.Callvirt, CommonMethods.XmlReader_GetBufferedContent);
                a_ctx.EmitSaveToDataBag(DataBag.OnDeserializedCollectionName);

                //Uruchomienie OnDeserialized
                EmitRunOnDeserialized(a_typeWrapper, a_ctx);
            }

            // Both branches end here, leaving local 1 (the created instance) on the stack for the
            // Ret in GenerateMethod.
            a_ctx.ILGenerator.Emit(OpCodes.Ldloc_1);
        }

        private static void EmitLocalsDeclarations(DeserializationGenerationContext a_ctx)
        {
            // Declaration order fixes the indices: locals 0 and 1 are object slots, with 1
            // receiving the created instance, and local 2 holds the ICustomAttributeProvider.
            a_ctx.ILGenerator.DeclareLocal(typeof(object));
            a_ctx.ILGenerator.DeclareLocal(typeof(object));
            a_ctx.ILGenerator.DeclareLocal(typeof(ICustomAttributeProvider));
        }

        private void EmitDeserialize(DeserializationGenerationContext a_ctx)
        {
            // The compile-time provider emits inline after the attribute provider has been stored
            // in local 2. The run-time provider is instead invoked through the context, and if
            // neither provider exists no IL is emitted for the member.
            var serializationProvider = m_compileTimePlugInRepository.GetSerializationProvider(a_ctx.SerializedMember,
                a_ctx.SerializedType, a_ctx.AttributeProvider, ActivityKind.Deserialization);
            if (serializationProvider != null)
            {
                EmitLoadAttributeProvider(a_ctx, true);
                serializationProvider.EmitDeserialize(a_ctx);
                return;
            }

            var runTimeSerializationProvider = m_runTimePlugInRepository.GetSerializationProvider(a_ctx.SerializedMember,
                a_ctx.SerializedType, a_ctx.AttributeProvider, ActivityKind.Deserialization);
            if (runTimeSerializationProvider != null)
            {
                EmitInvokeDeserialize(a_ctx, runTimeSerializationProvider);
            }
        }

        private static void EmitInvokeDeserialize(DeserializationGenerationContext a_ctx,
            RuntimePlugInId a_runtimePlugInId)
        {
            // Registers the plug-in's unique id with the context factory builder and gets back an
            // index, which the generated IL uses to fetch the provider from the context at run
            // time.
            int registeredId = a_ctx.DeserializationContextFactoryBuilder.RegisterRequiresSerializationProvider(a_runtimePlugInId.UniqueId);

            // Stack order matters: the provider instance goes first as the callvirt receiver, then
            // the member descriptor, the context and the attribute provider as the three
            // DeserializeContext constructor arguments.
            a_ctx.EmitLoadContext();
            a_ctx.ILGenerator.Emit(OpCodes.Ldc_I4, registeredId);
            a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.BaseContext_GetSerializationProvider);

            a_ctx.EmitLoadContext();
            a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.BaseContext_DescriptorGetter);
            a_ctx.ILGenerator.Emit(OpCodes.Ldc_I4, a_ctx.MemberUniqueId);
            a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.SerializationDescriptor_IndexerGetter);

            a_ctx.EmitLoadContext();
            EmitLoadAttributeProvider(a_ctx, false);

            a_ctx.ILGenerator.Emit(OpCodes.Newobj, CommonMethods.DeserializeContext_Ctor);
            a_ctx.ILGenerator.Emit(OpCodes.Callvirt, CommonMethods.ISerializationProviderRT_DeserializeData);
        }

        private static void EmitLoadAttributeProvider(DeserializationGenerationContext a_ctx, bool a_store)
        {
            // With a caller-supplied provider, argument 1 is used; otherwise the MemberInfoEx of
            // descriptor entry MemberUniqueId serves as the attribute provider.
            if (a_ctx.AttributeProviderFromCaller)
            {
                a_ctx.ILGenerator.Emit(OpCodes.Ldarg_1);
            }
            else
            {
                a_ctx.EmitLoadContext();
                a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.BaseContext_DescriptorGetter);
                a_ctx.ILGenerator.Emit(OpCodes.Ldc_I4, a_ctx.MemberUniqueId);
                a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.SerializationDescriptor_IndexerGetter);
                a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.MemberDescriptor_MemberInfoExGetter);
            }

            // The compile-time path stores the value into local 2 for the provider's IL, while
            // EmitInvokeDeserialize leaves it on the stack as a constructor argument.
            if (a_store)
                a_ctx.ILGenerator.Emit(OpCodes.Stloc_2);
        }

        private void EmitCreateInstance(DeserializationGenerationContext a_ctx)
        {
            // The constructor provider's IL is expected to leave the new instance on the stack,
            // and the Stloc_1 below stores it as the method's result.
            var conctructorProvider = m_compileTimePlugInRepository.GetConstructorProvider(a_ctx.SerializedType);
            if (conctructorProvider != null)
            {
                conctructorProvider.EmitCreateInstance(a_ctx);
            }

            // Zapisuje tworzony element do tego co zwraca.
            a_ctx.ILGenerator.Emit(OpCodes.Stloc_1);
        }

        private static void EmitRunOnDeserialized(TypeWrapper a_typeWrapper, DeserializationGenerationContext a_ctx)
        {
            // Only attributes declared directly on each method are checked (inherit false); the
            // first candidate matching the OnDeserialized signature is called.
            var allMethods = a_typeWrapper.GetMethods(INSTANCE_MEMBER);
            var methodInfos = new List<MethodInfo>();
            foreach (var methodInfoWrapper in allMethods)
            {
                var attribute = methodInfoWrapper.GetCustomAttributes<OnDeserializedAttribute>(false).FirstOrDefault();
                if (attribute != null) methodInfos.Add((MethodInfo)methodInfoWrapper);
            }

            var methodInfo =
                methodInfos.Where(m => Utility.IsMethodMatchOnDeserializedFunctionSignature(m)).FirstOrDefault();

            if (methodInfo != null)
            {
                // Pushes the instance as the call target. The argument is the buffered content
                // from the data bag converted to a string collection, or an empty List<string>
                // when the bag has no such entry. Call is emitted, so the method is invoked
                // non-virtually.
                a_ctx.ILGenerator.Emit(OpCodes.Ldloc_1);
                a_ctx.ILGenerator.EmitIf(() =>
                {
                    a_ctx.EmitDataBagContains(DataBag.OnDeserializedCollectionName);
                }, () =>
                {
                    a_ctx.EmitLoadFromDataBag(DataBag.OnDeserializedCollectionName);
                    a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.Utility_ConvertCollection.Invoke(typeof(string)));
                }, () =>
                {
                    var constructor = typeof(List<string>).GetConstructor(Type.EmptyTypes);
                    a_ctx.ILGenerator.Emit(OpCodes.Newobj, constructor);
                });
                a_ctx.ILGenerator.Emit(OpCodes.Call, methodInfo);
            }
        }
    }
}
