/*
 * Holds serialization plug-ins and picks the one that fits a given type, member or activity. A
 * Builder collects definitions through five registration facades. Build copies them into a new
 * repository and calls Init, which hands the extension container to each compile-time instance and
 * wraps each run-time factory so that every object it creates is initialized too. Compile-time
 * lookups return the first matching instance in registration order, or null. Run-time lookups
 * return a RuntimePlugInId holding a list index, which CreateConstructorProvider or
 * CreateSerializationProvider later turns into a fresh object.
 */
using System;
using System.Collections.Generic;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.PlugIns.Repository;

namespace RentaRel.Framework.Serialization.PlugIns
{
  public sealed class PlugInRepository : ICompileTimePlugInRepository, IRunTimePlugInRepository
  {
    /// <summary>
    /// Passed to Init on every compile-time instance and on every object a wrapped run-time factory
    /// creates.
    /// </summary>
    private readonly IExtensionContainer m_extensionContainer;

    /// <summary>
    /// Each list keeps registration order, and that order is also the search order, so an earlier
    /// registration shadows a later one that would match too.
    /// </summary>
    private List<CompileTimeConstructorPlugInDef> m_compileTimeConstructorProviderDefs;
    private List<RunTimeConstructorPlugInDef> m_runTimeConstructorProviderDefs;

    private List<CompileTimePlugInDef<IDataProviderCT>> m_compileTimeDataProviderDefs;

    private List<CompileTimePlugInDef<ISerializationProviderCT>> m_compileTimeSerializationProviderDefs;
    /// <summary>
    /// Positions in this list are the ids that GetSerializationProvider hands out and
    /// CreateSerializationProvider takes back.
    /// </summary>
    private List<RunTimePlugInDef<ISerializationProviderRT>> m_runTimeSerializationProviderDefs;

    /// <summary>
    /// Null when no provider of this kind was registered; Init skips it then.
    /// </summary>
    private SerializationOrderPlugInDef m_serializationOrderProviderDef;
    private TypeMenagerPlugInDef m_typeMenagerPlugInDef;

    #region Builder
    /// <summary>
    /// Collects registrations and can build any number of repositories, each taking a snapshot of
    /// what is registered at the moment Build runs.
    /// </summary>
    public sealed class Builder
    {
      private SerializationOrderPlugInDef m_serializationOrderProviderDef;
      private TypeMenagerPlugInDef m_typeMenagerPlugInDef;
      private readonly List<CompileTimeConstructorPlugInDef> m_compileTimeConstructorProviderDefs = new List<CompileTimeConstructorPlugInDef>();
      private readonly List<RunTimeConstructorPlugInDef> m_runTimeConstructorProviderDefs = new List<RunTimeConstructorPlugInDef>();

      private readonly List<CompileTimePlugInDef<IDataProviderCT>> m_compileTimeDataProviderDefs = new List<CompileTimePlugInDef<IDataProviderCT>>();

      private readonly List<CompileTimePlugInDef<ISerializationProviderCT>> m_compileTimeSerializationProviderDefs = new List<CompileTimePlugInDef<ISerializationProviderCT>>();
      private readonly List<RunTimePlugInDef<ISerializationProviderRT>> m_runTimeSerializationProviderDefs = new List<RunTimePlugInDef<ISerializationProviderRT>>();


      /// <summary>
      /// Each facade keeps a reference back to this builder and writes into its private lists,
      /// which a nested class is allowed to reach.
      /// </summary>
      public Builder()
      {
        ConstructorProviders = new ConstructorProviderRegistration(this);
        DataProviders = new DataProviderRegistration(this);
        SerializationProviders = new SerializationProviderRegistration(this);
        SerializationOrderProvider = new SerializationOrderProviderRegistration(this);
        TypeMenagerProvider = new TypeMenagerRegistration(this);
      }

      public IConstructorProviderRegistration ConstructorProviders { get; private set; }
      public IDataProviderRegistration DataProviders { get; private set; }
      public ISerializationProviderRegistration SerializationProviders { get; private set; }
      public ISerializationOrderProviderRegistration SerializationOrderProvider { get; private set; }
      public ITypeMenagerRegistration TypeMenagerProvider { get; private set; }

      #region ConstructorProviderRegistration
      private sealed class ConstructorProviderRegistration : IConstructorProviderRegistration
      {
        private readonly Builder m_builder;
        public ConstructorProviderRegistration(Builder a_builder)
        {
          m_builder = a_builder;
        }

        public void Register(IConstructorProviderCT a_plugIn, Func<Type, bool> a_memberFilterCallback)
        {
          // The plug-in's own CanHandle is wrapped as a delegate so the lookup can treat it like
          // the filter; GetConstructorProvider asks it before the filter.
          m_builder.m_compileTimeConstructorProviderDefs.Add(new CompileTimeConstructorPlugInDef(a_plugIn, a_memberFilterCallback, a_t => a_plugIn.CanHandle(a_t)));
        }

        /// <summary>
        /// Only the factory is stored, with no activity or filter, so any registered factory can
        /// back the id that GetConstructorProvider returns.
        /// </summary>
        public void Register(Func<IConstructorProviderRT> a_plugInCreationMethod)
        {
          m_builder.m_runTimeConstructorProviderDefs.Add(new RunTimeConstructorPlugInDef(a_plugInCreationMethod));
        }
      }
      #endregion

      #region DataProviderRegistration
      private sealed class DataProviderRegistration : IDataProviderRegistration
      {
        private readonly Builder m_builder;
        public DataProviderRegistration(Builder a_builder)
        {
          m_builder = a_builder;
        }

        public void Register(IDataProviderCT a_plugIn, ActivityKind a_activity, Func<MemberInfoWrapper, System.Reflection.ICustomAttributeProvider, bool> a_memberFilterCallback)
        {
          // The caller's filter takes no serialized type, so it is adapted to the three-argument
          // form that the shared lookup expects; a null filter stays null, which
          // IsMemberConfigured treats as accepting every member.
          Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, bool> memberFilter = null;
          if (a_memberFilterCallback != null)
          {
            memberFilter = (a_m, a_t, a_ap) => a_memberFilterCallback(a_m, a_ap);
          }
          // This CanHandle wrapper drops the serialized type, which GetDataProvider passes as null
          // anyway.
          m_builder.m_compileTimeDataProviderDefs.Add(new CompileTimePlugInDef<IDataProviderCT>(a_plugIn, a_activity, memberFilter, (a_m, a_t, a_ap, a_a) => a_plugIn.CanHandle(a_m, a_ap, a_a)));
        }
      }
      #endregion

      #region SerializationProviderRegistration
      private sealed class SerializationProviderRegistration : ISerializationProviderRegistration
      {
        private readonly Builder m_builder;
        public SerializationProviderRegistration(Builder a_builder)
        {
          m_builder = a_builder;
        }

        public void Register(ISerializationProviderCT a_plugIn, ActivityKind a_activity, Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, bool> a_memberFilterCallback)
        {
          // Here CanHandle receives the serialized type but not the activity; the activity is
          // checked on its own by IsActivityConfigured before CanHandle is asked.
          m_builder.m_compileTimeSerializationProviderDefs.Add(new CompileTimePlugInDef<ISerializationProviderCT>(a_plugIn, a_activity, a_memberFilterCallback, (a_m, a_t, a_ap, a_a) => a_plugIn.CanHandle(a_m, a_t, a_ap)));
        }

        /// <summary>
        /// With Singleton the factory runs once, here at registration, and every lookup gets
        /// that same object.
        /// </summary>
        public void Register(Func<ISerializationProviderRT> a_plugInCreationMethod, RunTimePlugInInstantiationMode a_instantationMode, ActivityKind a_activity, Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, bool> a_memberFilterCallback)
        {
          // Run-time definitions carry no CanHandle delegate, so their lookup rests on activity
          // and filter alone.
          m_builder.m_runTimeSerializationProviderDefs.Add(new RunTimePlugInDef<ISerializationProviderRT>(a_plugInCreationMethod, a_instantationMode, a_activity, a_memberFilterCallback));
        }
      }
      #endregion

      #region SerializationOrderProviderRegistration
      private sealed class SerializationOrderProviderRegistration : ISerializationOrderProviderRegistration
      {
        private readonly Builder m_builder;
        public SerializationOrderProviderRegistration(Builder a_builder)
        {
          m_builder = a_builder;
        }

        public void Register(ISerializationOrderProvider a_plugIn)
        {
          // Assigning replaces any earlier registration, so the last call wins.
          m_builder.m_serializationOrderProviderDef = new SerializationOrderPlugInDef(a_plugIn);
        }
      }
      #endregion

      #region TypeMenagerRegistration
      private sealed class TypeMenagerRegistration : ITypeMenagerRegistration
      {
        private readonly Builder m_builder;
        public TypeMenagerRegistration(Builder a_builder)
        {
          m_builder = a_builder;
        }

        public void Register(ITypeMenager a_plugIn)
        {
          // Only one type manager is kept; a repeated call overwrites the previous one.
          m_builder.m_typeMenagerPlugInDef = new TypeMenagerPlugInDef(a_plugIn);
        }
      }
      #endregion


      /// <summary>
      /// Copies the lists so that registrations made after this call do not reach the returned
      /// repository. Run-time definitions are copied per build; the compile-time definition objects
      /// and the compile-time plug-in instances are shared between builds, not copied.
      /// </summary>
      public PlugInRepository Build(IExtensionContainer a_extensionContainer)
      {
        PlugInRepository plugInRepository = new PlugInRepository(a_extensionContainer);

        plugInRepository.m_compileTimeConstructorProviderDefs = new List<CompileTimeConstructorPlugInDef>(m_compileTimeConstructorProviderDefs);
        // Run-time definitions must be new objects because Init replaces their CreationMethod. If
        // they were shared, a second Build would wrap the already wrapped factory again, and
        // objects would be initialized against the first build's container as well.
        plugInRepository.m_runTimeConstructorProviderDefs = m_runTimeConstructorProviderDefs.ConvertAll(a_d => new RunTimeConstructorPlugInDef(a_d.CreationMethod));

        plugInRepository.m_compileTimeDataProviderDefs = new List<CompileTimePlugInDef<IDataProviderCT>>(m_compileTimeDataProviderDefs);

        plugInRepository.m_compileTimeSerializationProviderDefs = new List<CompileTimePlugInDef<ISerializationProviderCT>>(m_compileTimeSerializationProviderDefs);
        // The copy constructor takes over the CreationMethod chosen at registration, so a
        // Singleton's one object is shared by every repository built from this builder.
        plugInRepository.m_runTimeSerializationProviderDefs = m_runTimeSerializationProviderDefs.ConvertAll(a_d => new RunTimePlugInDef<ISerializationProviderRT>(a_d));

        if (m_serializationOrderProviderDef != null)
        {
          // The copy constructor clones the instance, so each repository initializes and uses its
          // own order provider rather than the registered object.
          plugInRepository.m_serializationOrderProviderDef = new SerializationOrderPlugInDef(m_serializationOrderProviderDef);
        }

        if (m_typeMenagerPlugInDef != null)
        {
          plugInRepository.m_typeMenagerPlugInDef = new TypeMenagerPlugInDef(m_typeMenagerPlugInDef);
        }

        // Init has to follow the copies, since it wraps the copied run-time definitions and
        // initializes the instances this repository now holds.
        plugInRepository.Init();
        return plugInRepository;
      }
    }
    #endregion


    #region PlugInInfoClasses
    /// <summary>
    /// A null MemberFilter counts as a match in the lookup helpers; PlugInCanHandle is always set
    /// by the registration facade.
    /// </summary>
    private sealed class CompileTimeConstructorPlugInDef
    {
      public IConstructorProviderCT Instance { get; private set; }
      public Func<Type, bool> PlugInCanHandle { get; private set; }
      public Func<Type, bool> MemberFilter { get; private set; }

      public CompileTimeConstructorPlugInDef(IConstructorProviderCT a_plugIn, Func<Type, bool> a_memberFilterCallback, Func<Type, bool> a_plugInCanHandleMethod)
      {
        Instance = a_plugIn;
        MemberFilter = a_memberFilterCallback;
        PlugInCanHandle = a_plugInCanHandleMethod;
      }
    }

    private sealed class RunTimeConstructorPlugInDef
    {
      /// <summary>
      /// Settable because Init replaces it with a wrapper that also initializes each created
      /// object.
      /// </summary>
      public Func<IConstructorProviderRT> CreationMethod { get; set; }

      public RunTimeConstructorPlugInDef(Func<IConstructorProviderRT> a_plugInCreationMethod)
      {
        CreationMethod = a_plugInCreationMethod;
      }
    }

    private sealed class CompileTimePlugInDef<T>
    {
      public T Instance { get; private set; }
      public ActivityKind SupportedActivity { get; private set; }
      /// <summary>
      /// Receives the current activity as its fourth argument; the registration wrappers pass on
      /// only the parts their plug-in's CanHandle takes.
      /// </summary>
      public Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, ActivityKind, bool> PlugInCanHandle { get; private set; }
      public Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, bool> MemberFilter { get; private set; }

      public CompileTimePlugInDef(T a_plugIn, ActivityKind a_activity, Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, bool> a_memberFilterCallback, Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, ActivityKind, bool> a_plugInCanHandleMethod)
      {
        Instance = a_plugIn;
        SupportedActivity = a_activity;
        MemberFilter = a_memberFilterCallback;
        PlugInCanHandle = a_plugInCanHandleMethod;
      }
    }

    private sealed class RunTimePlugInDef<T>
    {
      public Func<T> CreationMethod { get; set; }
      public ActivityKind SupportedActivity { get; private set; }
      public Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, bool> MemberFilter { get; private set; }

      /// <summary>
      /// Filled only in Singleton mode; the copy constructor leaves it at its default and carries
      /// over just the delegate that returns the original object.
      /// </summary>
      private readonly T m_singleInstance;

      public RunTimePlugInDef(Func<T> a_plugInCreationMethod, RunTimePlugInInstantiationMode a_instantationMode, ActivityKind a_activity, Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, bool> a_memberFilterCallback)
      {
        // Every mode other than Singleton creates a new object on each call to
        // CreationMethod.
        if (a_instantationMode != RunTimePlugInInstantiationMode.Singleton)
        {
          CreationMethod = a_plugInCreationMethod;
        }
        else
        {
          // The factory runs here, during Register, so any exception it throws surfaces at
          // registration time rather than at lookup.
          m_singleInstance = a_plugInCreationMethod();
          CreationMethod = () => m_singleInstance;
        }
        SupportedActivity = a_activity;
        MemberFilter = a_memberFilterCallback;
      }

      public RunTimePlugInDef(RunTimePlugInDef<T> a_ref)
      {
        CreationMethod = a_ref.CreationMethod;
        SupportedActivity = a_ref.SupportedActivity;
        MemberFilter = a_ref.MemberFilter;
      }
    }
    private sealed class SerializationOrderPlugInDef
    {
      public ISerializationOrderProvider Instance { get; private set; }

      public SerializationOrderPlugInDef(ISerializationOrderProvider a_plugIn)
      {
        Instance = a_plugIn;
      }

      public SerializationOrderPlugInDef(SerializationOrderPlugInDef a_ref)
      {
        // The clone is cast back, so the instance's Clone has to return an object implementing
        // this interface, or the cast throws InvalidCastException.
        Instance = (ISerializationOrderProvider)a_ref.Instance.Clone();
      }
    }

    private sealed class TypeMenagerPlugInDef
    {
      public ITypeMenager Instance { get; private set; }

      public TypeMenagerPlugInDef(ITypeMenager a_plugIn)
      {
        Instance = a_plugIn;
      }

      public TypeMenagerPlugInDef(TypeMenagerPlugInDef a_ref)
      {
        Instance = (ITypeMenager)a_ref.Instance.Clone();
      }
    }
    #endregion


    private PlugInRepository(IExtensionContainer a_extensionContainer)
    {
      m_extensionContainer = a_extensionContainer;
    }

    /// <summary>
    /// Compile-time instances are initialized once, here; run-time ones are initialized later, each
    /// time their factory runs.
    /// </summary>
    private void Init()
    {
      foreach (var con in m_compileTimeConstructorProviderDefs)
      {
        con.Instance.Init(m_extensionContainer);
      }
      foreach (var con in m_runTimeConstructorProviderDefs)
      {
        // The original factory is read into a local before CreationMethod is replaced; reading
        // i.CreationMethod inside the lambda would call the wrapper itself and recurse without
        // end.
        var i = con;
        var creationMethod = i.CreationMethod;
        i.CreationMethod = () =>
        {
          IConstructorProviderRT c = creationMethod();
          c.Init(m_extensionContainer);
          return c;
        };
      }

      foreach (var def in m_compileTimeDataProviderDefs)
      {
        def.Instance.Init(m_extensionContainer);
      }

      foreach (var def in m_compileTimeSerializationProviderDefs)
      {
        def.Instance.Init(m_extensionContainer);
      }
      foreach (var def in m_runTimeSerializationProviderDefs)
      {
        var i = def;
        var creationMethod = i.CreationMethod;
        // Same wrapping as for constructor providers; for a Singleton definition the same object
        // comes back on each call and receives Init each time.
        i.CreationMethod = () =>
        {
          ISerializationProviderRT c = creationMethod();
          c.Init(m_extensionContainer);
          return c;
        };
      }

      if (m_serializationOrderProviderDef != null)
      {
        m_serializationOrderProviderDef.Instance.Init(m_extensionContainer);
      }
      if (m_typeMenagerPlugInDef != null)
      {
        m_typeMenagerPlugInDef.Instance.Init(m_extensionContainer);
      }
    }

    #region ICompileTimePlugInRepository
    /// <summary>
    /// Returns the first definition whose CanHandle and filter both accept the type, or null when
    /// none does.
    /// </summary>
    public IConstructorProviderCT GetConstructorProvider(Type a_type)
    {
      foreach (var def in m_compileTimeConstructorProviderDefs)
      {
        if (PlugInCanHandle(def.PlugInCanHandle, a_type) && IsMemberConfigured(def.MemberFilter, a_type))
        {
          return def.Instance;
        }
      }
      return null;
    }

    IDataProviderCT ICompileTimePlugInRepository.GetDataProvider(MemberInfoWrapper a_member, System.Reflection.ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity)
    {
      // Data providers take no serialized type, so null is passed through; their filter and
      // CanHandle wrappers ignore that argument.
      return GetProvider(a_member, null, a_attributeProvider, a_activity, m_compileTimeDataProviderDefs);
    }

    ISerializationProviderCT ICompileTimePlugInRepository.GetSerializationProvider(MemberInfoWrapper a_member, Type a_serializedType, System.Reflection.ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity)
    {
      return GetProvider(a_member, a_serializedType, a_attributeProvider, a_activity, m_compileTimeSerializationProviderDefs);
    }

    ISerializationOrderProvider ICompileTimePlugInRepository.GetSerializationOrderProvider
    {
      // Needs an order provider to have been registered; with none the definition is null and this
      // getter throws NullReferenceException.
      get { return m_serializationOrderProviderDef.Instance; }
    }

    ITypeMenager ICompileTimePlugInRepository.GetTypeMenagerProvider
    {
      get { return m_typeMenagerPlugInDef.Instance; }
    }
    #endregion


    #region IRunTimePlugInRepository
    /// <summary>
    /// The id is a list index; an index outside the list makes the List indexer throw
    /// ArgumentOutOfRangeException. Each call runs the wrapped factory, so the result comes back
    /// already initialized.
    /// </summary>
    public IConstructorProviderRT CreateConstructorProvider(int a_uniqueId)
    {
      return m_runTimeConstructorProviderDefs[a_uniqueId].CreationMethod();
    }

    ISerializationProviderRT IRunTimePlugInRepository.CreateSerializationProvider(int a_uniqueId)
    {
      return m_runTimeSerializationProviderDefs[a_uniqueId].CreationMethod();
    }

    RuntimePlugInId IRunTimePlugInRepository.GetConstructorProvider
    {
      // This getter only ever yields index 0, so of several registered run-time constructor
      // providers the first one is the one chosen.
      get { return m_runTimeConstructorProviderDefs.Count > 0 ? new RuntimePlugInId(0) : null; }
    }

    RuntimePlugInId IRunTimePlugInRepository.GetSerializationProvider(MemberInfoWrapper a_member, Type a_serializedType, System.Reflection.ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity)
    {
      return GetProviderId(a_member, a_serializedType, a_attributeProvider, a_activity, m_runTimeSerializationProviderDefs);
    }
    #endregion

    /// <summary>
    /// The checks short-circuit in order, so a plug-in's CanHandle runs only for definitions whose
    /// activity and filter already match.
    /// </summary>
    private static T GetProvider<T>(MemberInfoWrapper a_member, Type a_serializedType, System.Reflection.ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity, IEnumerable<CompileTimePlugInDef<T>> a_providers) where T : class
    {
      foreach (var provider in a_providers)
      {
        if (IsActivityConfigured(provider.SupportedActivity, a_activity)
          && IsMemberConfigured(provider.MemberFilter, a_member, a_serializedType, a_attributeProvider)
          && PlugInCanHandle(provider.PlugInCanHandle, a_member, a_serializedType, a_attributeProvider, a_activity))
        {
          return provider.Instance;
        }
      }

      return null;
    }

    /// <summary>
    /// Unlike GetProvider, this never asks the plug-in itself, since a run-time definition holds
    /// only a factory; the id returned is the position i in the list.
    /// </summary>
    private static RuntimePlugInId GetProviderId<T>(MemberInfoWrapper a_member, Type a_serializedType, System.Reflection.ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity, IList<RunTimePlugInDef<T>> a_providers)
    {
      for (int i = 0; i < a_providers.Count; i++)
      {
        RunTimePlugInDef<T> plugInDef = a_providers[i];

        if (IsActivityConfigured(plugInDef.SupportedActivity, a_activity) 
          && IsMemberConfigured(plugInDef.MemberFilter, a_member, a_serializedType, a_attributeProvider))
        {
          return new RuntimePlugInId(i);
        }

      }

      return null;
    }

    private static bool IsActivityConfigured(ActivityKind a_supportedKind, ActivityKind a_currentActivity)
    {
      // The current activity's bits must all lie within the supported bits. For example, supported
      // 0b011 and current 0b001 give 0b001 & 0b011 = 0b001, a match; current 0b101 gives 0b001,
      // which is not 0b101, so no match. A current value of zero matches every definition.
      return (a_currentActivity & a_supportedKind) == a_currentActivity;
    }

    private static bool IsMemberConfigured(Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, bool> a_memberFilter, MemberInfoWrapper a_currentMember, Type a_seriaizedType, System.Reflection.ICustomAttributeProvider a_attributeProvider)
    {
      // A null filter accepts every member and type.
      return a_memberFilter == null || a_memberFilter(a_currentMember, a_seriaizedType, a_attributeProvider);
    }

    private static bool IsMemberConfigured(Func<Type, bool> a_memberFilter, Type a_seriaizedType)
    {
      return a_memberFilter == null || a_memberFilter(a_seriaizedType);
    }

    private static bool PlugInCanHandle(Func<MemberInfoWrapper, Type, System.Reflection.ICustomAttributeProvider, ActivityKind, bool> a_memberFilter, MemberInfoWrapper a_currentMember, Type a_seriaizedType, System.Reflection.ICustomAttributeProvider a_attributeProvider, ActivityKind a_currentActivity)
    {
      return a_memberFilter == null || a_memberFilter(a_currentMember, a_seriaizedType, a_attributeProvider, a_currentActivity);
    }

    private static bool PlugInCanHandle(Func<Type, bool> a_memberFilter, Type a_seriaizedType)
    {
      return a_memberFilter == null || a_memberFilter(a_seriaizedType);
    }

  }
}
