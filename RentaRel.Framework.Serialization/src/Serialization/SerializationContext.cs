/*
 * Builds the runtime contexts that generated serializer code receives, along with the IL helpers
 * that emit that code. SerializationContextFactory.Builder collects the callback, plug-in
 * repository, extensions and method-level objects, and CreateFactory passes the provider ids on as
 * a ReadOnlyCollection. Each CreateContext call wraps a writer and class descriptor in a
 * SerializationContext, whose Serialize hands nested values back to the callback with that same
 * writer. SerializationGenerationContext emits loads against a fixed layout: argument 0 is the
 * subject, argument 1 the context, local 0 the attribute provider, and a caller-chosen local holds
 * the value being serialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.Deserialization;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.PlugIns.Repository;

namespace RentaRel.Framework.Serialization.Serialization
{
  /// <summary>
  /// The parameter order fixes the argument slots that the emit helpers below rely on: Ldarg_0
  /// loads the subject and Ldarg_1 loads the context.
  /// </summary>
  public delegate void SerializeDelegate(Object a_subject, SerializationContext a_serializationContext, ICustomAttributeProvider a_attributeProvider);


  public sealed class SerializationContextFactory : BaseContextFactory<SerializationContext>
  {
    private readonly Action<Object, Object, ICustomAttributeProvider> m_serializationCallback;

    private SerializationContextFactory(Action<Object, Object, ICustomAttributeProvider> a_serializationCallback, IRunTimePlugInRepository a_runTimePlugInRepository, ReadOnlyCollection<Int32> a_serializationProviderIds, IExtensionContainer a_extensionContainer, IDictionary<string, object> a_methodLevelObjects) : base(a_runTimePlugInRepository, a_serializationProviderIds, a_extensionContainer, a_methodLevelObjects)
    {
      m_serializationCallback = a_serializationCallback;
    }

    public override SerializationContext CreateContext(object a_writer, ClassDescriptor a_classDescriptor)
    {
      // Asks the repository for one provider per id on every call, in id order, so ids 3 and 7
      // give a two-element array.
      ISerializationProviderRT[] serializationProviderRTs = SerializationProviderIds.Select(a_sp => RunTimePlugInRepository.CreateSerializationProvider(a_sp)).ToArray();

      return new SerializationContext(m_serializationCallback, serializationProviderRTs, a_classDescriptor, a_writer, ExtensionContainer, MethodLevelObjects);
    }

    public class Builder : BaseBuilder<SerializationContextFactory>
    {
      private readonly Action<Object, Object, ICustomAttributeProvider> m_serializationCallback;

      public Builder(Action<Object, Object, ICustomAttributeProvider> a_serializationCallback, IRunTimePlugInRepository a_runTimePlugInRepository, IExtensionContainer a_extensionContainer, IDictionary<string, object> a_methodLevelObjects) : base(a_runTimePlugInRepository, a_extensionContainer, a_methodLevelObjects)
      {
        m_serializationCallback = a_serializationCallback;
      }

      public override SerializationContextFactory CreateFactory()
      {
        return new SerializationContextFactory(m_serializationCallback, RunTimePlugInRepository, new ReadOnlyCollection<Int32>(SerializationProviderIds), ExtensionContainer, MethodLevelObjects);
      }
    }
  }


  public sealed class SerializationContext : BaseContext
  {
    private readonly Object m_writer;
    private readonly Action<Object, Object, ICustomAttributeProvider> m_serializationCallback;

    internal SerializationContext(Action<Object, Object, ICustomAttributeProvider> a_serializationCallback, ISerializationProviderRT[] a_serializationProviders, ClassDescriptor a_classDescriptor, Object a_writer, IExtensionContainer a_extensionContainer, IDictionary<string, object> a_methodLevelObjects) : base(a_serializationProviders, a_classDescriptor, a_extensionContainer, a_methodLevelObjects)
    {
      m_writer = a_writer;
      m_serializationCallback = a_serializationCallback;
    }

    public void Serialize(Object a_value, ICustomAttributeProvider a_attributeProvider)
    {
      // Nested values go through the callback with this context's writer, so they are written to
      // the same output as the enclosing object.
      m_serializationCallback(a_value, m_writer, a_attributeProvider);
    }

    public Object Writer
    {
      get { return m_writer; }
    }
  }


  public sealed class SerializationGenerationContext : GenerationContext, IEmitSerializeContext, IEmitGetDataContext
  {
    private Int32 m_serializedValueVariableIndex;
    private readonly SerializationContextFactory.Builder m_serializationContextFactoryBuilder;
    private readonly SerializationGeneratorCallbackDelegate m_serializationGeneratorCallback;

    public SerializationContextFactory.Builder SerializationContextFactoryBuilder
    {
      get { return m_serializationContextFactoryBuilder; }
    }

    /// <summary>
    /// Must be called before EmitLoadValue or EmitLoadValueA; otherwise the field stays 0, which is
    /// the attribute provider's local.
    /// </summary>
    public void SetSerializedValueVariableIndex(int a_index)
    {
      m_serializedValueVariableIndex = a_index;
    }

    public SerializationGenerationContext(ILGenerator a_ilGenerator, Type a_type, IRunTimePlugInRepository a_runTimePlugInRepository, IExtensionContainer a_extensionContainer, Action<Object, Object, ICustomAttributeProvider> a_nestedSerializationCallback, SerializationGeneratorCallbackDelegate a_serializationGeneratorCallback) : base(a_ilGenerator, a_type)
    {
      m_serializationGeneratorCallback = a_serializationGeneratorCallback;
      // The builder receives this generation context's MethodLevelObjects, and the nested
      // callback, not the generator callback, becomes the callback that every created
      // SerializationContext forwards to.
      m_serializationContextFactoryBuilder = new SerializationContextFactory.Builder(a_nestedSerializationCallback, a_runTimePlugInRepository, a_extensionContainer, MethodLevelObjects);
    }

    public void EmitSerialize()
    {
      m_serializationGeneratorCallback(this);
    }

    /// <summary>
    /// The subject arrives as Object; value types are unboxed with Unbox_Any, while reference types
    /// stay typed as Object with no cast. The generator is returned so callers can chain further
    /// emits.
    /// </summary>
    public FluentILGenerator EmitLoadObject(Type a_type)
    {
      ILGenerator.Emit (OpCodes.Ldarg_0);
      EmitUnboxIfNeeded (a_type);
      return ILGenerator;
    }

    public MemberInfoWrapper SerializedMember
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return MemberInfoWrapper; }
    }

    public Type SerializedType
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return Type; }
    }

    public ITypeMenager TypeMenager
    {
      get { return base.TypeMenager; }
    }

    public FluentILGenerator ILGenerator
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return FluentIlGenerator; }
    }

    public void EmitLoadContext()
    {
      ILGenerator.Emit(OpCodes.Ldarg_1);
    }

    /// <summary>
    /// Boxing lets a value-type value be passed where Object is expected, such as to
    /// SerializationContext.Serialize.
    /// </summary>
    public void EmitBoxIfNeeded(Type a_type)
    {
      if (a_type.IsValueType)
        ILGenerator.Emit (OpCodes.Box, a_type);
    }

    public void EmitUnboxIfNeeded(Type a_type)
    {
      if (a_type != null && a_type.IsValueType)
        ILGenerator.Emit(OpCodes.Unbox_Any, a_type);
    }

    public void EmitLoadAttributeProvider()
    {
      // Reads local 0, not argument 2, so the generated method must first store the attribute
      // provider in local 0.
      ILGenerator.Emit(OpCodes.Ldloc_0);
    }

    public void EmitLoadWriter()
    {
      EmitLoadContext ();
      // A non-virtual Call matches the sealed SerializationContext; the writer is left on the
      // stack typed as Object.
      ILGenerator.Emit (OpCodes.Call, CommonMethods.SerializationContext_WriterGetter);
    }

    public void EmitLoadValue()
    {
      // The index is passed as a short, so it must fit in Int16.
      ILGenerator.Emit (OpCodes.Ldloc, (short)m_serializedValueVariableIndex);
    }

    public void EmitLoadValueA()
    {
      // Loads the local's address, which is needed to call instance members on a value-type local,
      // e.g. the Nullable<T>.HasValue getter.
      ILGenerator.Emit (OpCodes.Ldloca, (short)m_serializedValueVariableIndex);
    }
  }
}
