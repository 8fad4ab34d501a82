#region

using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Reflection.Emit;

#endregion

namespace RentaRel.Framework.Reflection
{
    #region Handlery

    public delegate object InstantiateObjectHandler();

    /// <summary>
    /// The arguments array must match the constructor's parameters in count and order.
    /// </summary>
    public delegate object ParametrizedInstantiateObjectHandler(params object[] parameters);

    /// <summary>
    /// source is the instance to call on. It is ignored for static methods.
    /// </summary>
    public delegate object MethodHandler(object source, params object[] parameters);

    public delegate object GetHandler(object source);

    public delegate void SetHandler(object source, object value);

    #endregion

    /// <summary>
    /// Klasa służąca do konstruktowania obiektów, operowania na nim i wykonywania metod
    /// </summary>
    /// <remarks>
    /// <para>
    /// Ta klasa musi znajdować się w tym assembly,
    /// żeby dostać ustawione uprawnienia <see cref="ReflectionPermission"/>.<see cref="ReflectionPermissionFlag.MemberAccess"/>.
    /// </para>
    /// <para>
    /// Założenia:
    /// - powoływanie instancji obiektów przez pargametryczne konstruktory
    ///   przyjmuje requesty w postaci typu obiektu oraz tablicy objektów (lista obiektów przekazywanych do konstruktora);
    /// - pobieranie danych z obiektów (pobieranie atrybutów obiektu) przez nazwe atrybutu;
    /// - ustawianie danych na obiekcie (ustawianie atrybutu obiektu) przez nawę atrybutu;
    /// - wywoływanie metod obiektu,  przez nazwe metody;
    /// </para>
    /// </remarks>
    public static class ObjectBuilderHelper
    {
        #region Cache

        /// <summary>
        /// Cache pomiedzy typem i jego nazwa property (pobieranie wartosci property)
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, String>, Delegate> Sm_delegateStringGetterCache = new ConcurrentDictionary<Tuple<Type, String>, Delegate>();
        /// <summary>
        /// Cache pomiedzy typem i jego nazwa property (ustawienie wartosci property)
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, String>, Delegate> Sm_delegateStringSetterCache = new ConcurrentDictionary<Tuple<Type, String>, Delegate>();

        /// <summary>
        /// Cache pomiedzy typem obiektu i jego konstruktorem
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, ConstructorInfo>, Delegate> Sm_delegateConstructorInfoCache = new ConcurrentDictionary<Tuple<Type, ConstructorInfo>, Delegate>();

        /// <summary>
        /// Cache pomiedzy typem obiektu i jego konstruktorem (wywołanie z parametrami)
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, ConstructorInfo>, Delegate> Sm_delegateParametrizedConstructorInfoCache = new ConcurrentDictionary<Tuple<Type, ConstructorInfo>, Delegate>();

        /// <summary>
        /// Cache pomiedzy wywoływanym typem i property tego typu - pobieranie wartosci property
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, PropertyInfo>, Delegate> Sm_delegatePropertyInfoCache = new ConcurrentDictionary<Tuple<Type, PropertyInfo>, Delegate>();

        /// <summary>
        /// Cache pomiedzy wywoływanym typem i pola tego typu - pobieranie wartosci 
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, FieldInfo>, Delegate> Sm_delegateFieldInfoCache = new ConcurrentDictionary<Tuple<Type, FieldInfo>, Delegate>();

        /// <summary>
        /// Cache pomiedzy wywoływanym typem i pola tego typu - ustawianie wartosci
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, FieldInfo>, Delegate> Sm_delegateFieldInfoSetterCache = new ConcurrentDictionary<Tuple<Type, FieldInfo>, Delegate>();

        /// <summary>
        /// Cache pomiedzy wywoływanym typem i metodą tego typu
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, MethodInfo>, Delegate> Sm_delegateMethodInfoCache = new ConcurrentDictionary<Tuple<Type, MethodInfo>, Delegate>();
        #endregion

        /// <summary>
        /// This only drops the cached delegates. Handlers that callers already hold keep working,
        /// and later requests build new dynamic methods.
        /// </summary>
        public static void ClearDelegatesCache()
        {
            Sm_delegateStringGetterCache.Clear();
            Sm_delegateStringSetterCache.Clear();
            Sm_delegateConstructorInfoCache.Clear();
            Sm_delegateParametrizedConstructorInfoCache.Clear();
            Sm_delegatePropertyInfoCache.Clear();
            Sm_delegateFieldInfoCache.Clear();
            Sm_delegateFieldInfoSetterCache.Clear();
            Sm_delegateMethodInfoCache.Clear();
        }

        #region Konstruktory

        /// <summary>
        /// Utworzenie wywołania delegaty Instance
        /// </summary>
        /// <remarks>
        /// Dla wysokiej wydajności należy przechować referencje do tej delegaty
        /// </remarks>
        /// <param name="a_type">Typ klasy która ma być utworzona</param>
        /// <returns>Handler wywołanie instancji klasy</returns>
        public static InstantiateObjectHandler CreateInstantiateObjectHandler(Type a_type)
        {
            if (a_type == null)
            {
                throw new ArgumentNullException("a_type", "No podano lub niewłaściwy typ obiektu do utworzenia.");
            }

            // An empty type array matches only a parameterless instance constructor. The binding
            // flags include non-public ones, so a private default constructor is accepted as well.
            ConstructorInfo constructorInfo = a_type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[] { }, null);
            if (constructorInfo == null)
            {
                throw new ApplicationException(string.Format("Typ {0} musi zawierać pusty konstruktor (konstruktor może być private, internal,  protected, protected internal, lub public).",
                                                             a_type));
            }

            // GetOrAdd may run this factory more than once when several threads ask for the same
            // key at the same time. Only one of the resulting delegates is stored and returned to
            // every caller, so the factory must have no side effects beyond building the method.
            return (InstantiateObjectHandler)Sm_delegateConstructorInfoCache.GetOrAdd(
                Tuple.Create(a_type, constructorInfo),
                key =>
                {
                    DynamicMethod dynamicMethod = new DynamicMethod(
                        "InstantiateObject",
                        MethodAttributes.Static | MethodAttributes.Public,
                        CallingConventions.Standard,
                        typeof(object),
                        null,
                        a_type,
                        true);

                    ILGenerator il = dynamicMethod.GetILGenerator();
                    il.Emit(OpCodes.Newobj, constructorInfo);
                    il.Emit(OpCodes.Ret);
                    return dynamicMethod.CreateDelegate(typeof(InstantiateObjectHandler));
                });
        }

        /// <summary>
        /// Utworzenie wywołania delegaty z parametrem Instance
        /// </summary>
        /// <remarks>
        /// Dla wysokiej wydajności należy przechować referencje do tej delegaty.
        /// Sprawdzana jest ilość przekazanych parametrów konstruktora.
        /// Wyrzucany wyjątek <see cref="TargetParameterCountException"/> jeżeli znajdzie się niezgodność ilościowa
        /// </remarks>
        /// <param name="a_type">Typ klasy która ma być utworzona</param>
        /// <param name="a_constructorParamTypes">Typy parametrow pasujące do konstruktora</param>
        /// <returns>Handler wywołanie instancji klasy</returns>
        public static ParametrizedInstantiateObjectHandler CreateInstantiateObjectHandler(Type a_type, Type[] a_constructorParamTypes)
        {
            if (a_type == null)
            {
                throw new ArgumentNullException("a_type", "No podano lub niewłaściwy typ obiektu do utworzenia.");
            }

            ConstructorInfo constructorInfo = a_type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, a_constructorParamTypes, null);
            if (constructorInfo == null)
            {
                throw new ApplicationException(
                    string.Format("Typ {0} musi zawierać konstruktor z podaną ilością parametrów {1} (konstruktor może być private, internal,  protected, protected internal, lub public).",
                                  a_type, a_constructorParamTypes.Length));
            }

            // The cache key is the resolved ConstructorInfo, so different argument lists that
            // resolve to the same constructor share one handler.
            return (ParametrizedInstantiateObjectHandler)Sm_delegateParametrizedConstructorInfoCache.GetOrAdd(
                Tuple.Create(a_type, constructorInfo),
                key =>
                    {
                        DynamicMethod dynamicMethod = new DynamicMethod(
                            "ParametrizedInstantiateObject",
                            MethodAttributes.Static | MethodAttributes.Public,
                            CallingConventions.Standard,
                            typeof(object),
                            new Type[] { typeof(object[]) },
                            a_type,
                            true);

                        ILGenerator il = dynamicMethod.GetILGenerator();

                        int iloscParametrow = a_constructorParamTypes.Length;

                        Label lblIloscParam = il.DefineLabel();
                        il.Emit(OpCodes.Ldarg_0);
                        il.Emit(OpCodes.Ldlen);
                        il.Emit(OpCodes.Ldc_I4, iloscParametrow);
                        // The array length is checked before any element is read. A call with the
                        // wrong number of arguments ends in TargetParameterCountException rather
                        // than IndexOutOfRangeException. For example, a constructor (int, string)
                        // expects 2, so passing 3 items throws.
                        il.Emit(OpCodes.Beq, lblIloscParam);
                        il.Emit(OpCodes.Newobj, typeof(TargetParameterCountException).GetConstructor(Type.EmptyTypes));
                        il.Emit(OpCodes.Throw);

                        il.MarkLabel(lblIloscParam);

                        // Arguments are pushed in declaration order, which is the order newobj
                        // takes them from the stack. The array must list values in the same order
                        // as a_constructorParamTypes.
                        for (int indexParam = 0; indexParam < iloscParametrow; indexParam++)
                        {
                            il.Emit(OpCodes.Ldarg_0);

                            il.Emit(OpCodes.Ldc_I4, indexParam);
                            il.Emit(OpCodes.Ldelem_Ref);

                            Type typObiektu = a_constructorParamTypes[indexParam];

                            if (typObiektu.IsValueType)
                            {
                                // A boxed value is turned into the raw value the constructor
                                // expects. A null element for a value-type parameter throws
                                // NullReferenceException, and a box of a different type throws
                                // InvalidCastException. Reference-type elements are passed on as
                                // they are.
                                il.Emit(OpCodes.Unbox_Any, typObiektu);
                            }
                        }

                        il.Emit(OpCodes.Newobj, constructorInfo);
                        il.Emit(OpCodes.Ret);
                        return dynamicMethod.CreateDelegate(typeof(ParametrizedInstantiateObjectHandler));
                    });
        }

        #endregion


        #region GetterHandlery

        /// <summary>
        /// Utwórz wywołanie delegaty pobierania wartości z właściwości obiektu.
        /// </summary>
        /// <remarks>
        /// Dla wysokiej wydajności należy przechować referencje do tej delegaty.
        /// Handler pobiera parametr typu object a zwraca object.
        /// </remarks>
        /// <param name="a_type">Typ obiektu, dla którego ma zostać wywołanie utworzony.</param>
        /// <param name="a_propertyInfo">Dane na temat propercie którego wartość będzie pobierana.</param>
        /// <returns>Handler pobierania wartości z właściwości</returns>
        public static GetHandler CreateGetHandler(Type a_type, PropertyInfo a_propertyInfo)
        {
            // Passing true to GetGetMethod also returns non-public accessors. A property without a
            // getter yields null here.
            MethodInfo metodaInfo = a_propertyInfo.GetGetMethod(true);

            return (GetHandler)Sm_delegatePropertyInfoCache.GetOrAdd(
                Tuple.Create(a_type, a_propertyInfo),
                key =>
                {
                    DynamicMethod dynamicMethod = CreateGetDynamicMethod(a_type);

                    ILGenerator ilGenerator = dynamicMethod.GetILGenerator();

                    // Struct getters need a managed pointer to the instance rather than a boxed
                    // object. The value is unboxed into a local and its address is passed, so the
                    // getter runs on a copy. Anything it changes does not reach the caller's boxed
                    // value.
                    if (a_propertyInfo.DeclaringType.IsValueType)
                    {
                        LocalBuilder lb = ilGenerator.DeclareLocal(a_propertyInfo.DeclaringType);

                        ilGenerator.Emit(OpCodes.Ldarg_0);
                        ilGenerator.Emit(OpCodes.Unbox_Any, a_propertyInfo.DeclaringType);
                        // Stloc_0 relies on lb being the first and only local declared in this
                        // method.
                        ilGenerator.Emit(OpCodes.Stloc_0);

                        ilGenerator.Emit(OpCodes.Ldloca_S, lb);
                    }
                    else if (!metodaInfo.IsStatic)
                    {
                        ilGenerator.Emit(OpCodes.Ldarg_0);
                        // Castclass makes a source of the wrong type fail with
                        // InvalidCastException before the getter is called.
                        ilGenerator.Emit(OpCodes.Castclass, a_propertyInfo.DeclaringType);
                    }

                    ilGenerator.Emit(metodaInfo.IsVirtual && !a_propertyInfo.DeclaringType.IsValueType ? OpCodes.Callvirt : OpCodes.Call, metodaInfo);
                    BoxIfNeeded(metodaInfo.ReturnType, ilGenerator);
                    ilGenerator.Emit(OpCodes.Ret);

                    return dynamicMethod.CreateDelegate(typeof(GetHandler));
                });
        }

        /// <summary>
        /// Utwórz wywołanie delegaty ustawiania wartości w właściwości obiektu.
        /// </summary>
        /// <remarks>
        /// Dla wysokiej wydajności należy przechować referencje do tej delegaty.
        /// Handler pobiera 2 parametry typu object a nie zwraca żadnej wartości.
        /// </remarks>
        /// <param name="a_type">Typ obiektu dla którego ma zostać wywołanie utworzone</param>
        /// <param name="a_propertyName">Nazwa właściwości klasy, której wartość ma zostać ustawiona.</param>
        /// <returns>Handler ustawienia wartości we właściwości</returns>
        public static SetHandler CreateSetHandler(Type a_type, String a_propertyName)
        {
            return (SetHandler)Sm_delegateStringSetterCache.GetOrAdd(
                Tuple.Create(a_type, a_propertyName),
                key =>
                {
                    // A missing property or setter makes this throw inside the factory. GetOrAdd
                    // then stores nothing, so the next call retries.
                    MethodInfo setMethod = a_type.GetProperty(a_propertyName).GetSetMethod(true);

                    DynamicMethod dynamicMethod = CreateSetDynamicMethod(a_type);

                    ILGenerator ilGenerator = dynamicMethod.GetILGenerator();
                    ilGenerator.Emit(OpCodes.Ldarg_0);
                    ilGenerator.Emit(OpCodes.Ldarg_1);
                    // The setter's single parameter decides whether the incoming value is unboxed.
                    // A null value for a value-type property throws NullReferenceException.
                    UnboxIfNeeded(setMethod.GetParameters()[0].ParameterType, ilGenerator);
                    ilGenerator.Emit(setMethod.IsVirtual ? OpCodes.Callvirt : OpCodes.Call, setMethod);
                    ilGenerator.Emit(OpCodes.Ret);

                    return dynamicMethod.CreateDelegate(typeof(SetHandler));
                });
        }

        /// <summary>
        /// Utwórz wywołanie delegaty pobierania wartości z właściwości obiektu.
        /// </summary>
        /// <remarks>
        /// Dla wysokiej wydajności należy przechować referencje do tej delegaty.
        /// Handler pobiera parametr typu object a zwraca object.
        /// </remarks>
        /// <param name="a_type">Typ obiektu, dla którego ma zostać wywołanie utworzony.</param>
        /// <param name="a_propertyName">Nazwa właściwości klasy, której wartość będzie pobierana.</param>
        /// <returns>Handler pobierania wartości z właściwości</returns>
        public static GetHandler CreateGetHandler(Type a_type, String a_propertyName)
        {
            return (GetHandler)Sm_delegateStringGetterCache.GetOrAdd(
                Tuple.Create(a_type, a_propertyName),
                key =>
                {
                    // GetProperty by name alone searches public members only. If no property is
                    // found, the exception is thrown inside the factory, and nothing is cached for
                    // that key.
                    PropertyInfo property = a_type.GetProperty(a_propertyName);

                    MethodInfo method = property.GetGetMethod(true);

                    DynamicMethod dynamicMethod = CreateGetDynamicMethod(a_type);

                    ILGenerator ilGenerator = dynamicMethod.GetILGenerator();

                    // This is the same struct handling as in the PropertyInfo overload. The local
                    // must stay the only one declared, because Stloc_0 depends on that.
                    if (property.DeclaringType.IsValueType)
                    {
                        LocalBuilder lb = ilGenerator.DeclareLocal(property.DeclaringType);

                        ilGenerator.Emit(OpCodes.Ldarg_0);
                        ilGenerator.Emit(OpCodes.Unbox_Any, property.DeclaringType);
                        ilGenerator.Emit(OpCodes.Stloc_0);

                        ilGenerator.Emit(OpCodes.Ldloca_S, lb);
                    }
                    else if (!method.IsStatic)
                    {
                        ilGenerator.Emit(OpCodes.Ldarg_0);
                        ilGenerator.Emit(OpCodes.Castclass, property.DeclaringType);
                    }

                    ilGenerator.Emit(method.IsVirtual && !property.DeclaringType.IsValueType ? OpCodes.Callvirt : OpCodes.Call, method);
                    BoxIfNeeded(method.ReturnType, ilGenerator);
                    ilGenerator.Emit(OpCodes.Ret);

                    return dynamicMethod.CreateDelegate(typeof(GetHandler));
                });
        }

        /// <summary>
        /// Utwórz wywołanie delegaty pobierania wartości z pola obiektu.
        /// </summary>
        /// <remarks>
        /// Dla wysokiej wydajności należy przechować referencje do tej delegaty.
        /// Handler pobiera parametr typu object a zwraca object.
        /// </remarks>
        /// <param name="a_type">Typ obiektu, dla którego ma zostać wywołanie utworzony.</param>
        /// <param name="a_fieldInfo">Dane na temat polu obiektu którego wartość będzie pobierana.</param>
        /// <returns>Handler pobierania wartości z pola obiektu</returns>
        public static GetHandler CreateGetHandler(Type a_type, FieldInfo a_fieldInfo)
        {
            return (GetHandler)Sm_delegateFieldInfoCache.GetOrAdd(
                Tuple.Create(a_type, a_fieldInfo),
                key =>
                {
                    DynamicMethod dynamicMethod = CreateGetDynamicMethod(a_type);

                    ILGenerator ilGenerator = dynamicMethod.GetILGenerator();

                    // A static field is read with ldsfld and needs no instance, so the source
                    // argument is unused for it.
                    if (!a_fieldInfo.IsStatic)
                    {
                        ilGenerator.Emit(OpCodes.Ldarg_0);
                    }

                    ilGenerator.Emit(a_fieldInfo.IsStatic ? OpCodes.Ldsfld : OpCodes.Ldfld, a_fieldInfo);
                    BoxIfNeeded(a_fieldInfo.FieldType, ilGenerator);
                    ilGenerator.Emit(OpCodes.Ret);

                    return dynamicMethod.CreateDelegate(typeof(GetHandler));
                });
        }

        /// <summary>
        /// Utwórz wywołanie delegaty ustawiania wartości w propercie obiektu.
        /// </summary>
        /// <remarks>
        /// Dla wysokiej wydajności należy przechować referencje do tej delegaty.
        /// Handler pobiera 2 parametry typu object a nie zwraca żadnej wartości .
        /// </remarks>
        /// <param name="a_type">Typ obiektu dla którego ma zostać wywołanie utworzone</param>
        /// <param name="a_propertyInfo">Dane na temat propercie którego wartość będzie ustawiana.</param>
        /// <returns>Handler ustawienia wartości w propertie obiektu</returns>
        public static SetHandler CreateSetHandler(Type a_type, PropertyInfo a_propertyInfo)
        {
            MethodInfo metodaInfo = a_propertyInfo.GetSetMethod(true);

            return (SetHandler)Sm_delegateMethodInfoCache.GetOrAdd(
                Tuple.Create(a_type, metodaInfo),
                key =>
                {
                    DynamicMethod dynamicMethod = CreateSetDynamicMethod(a_type);

                    ILGenerator ilGenerator = dynamicMethod.GetILGenerator();
                    ilGenerator.Emit(OpCodes.Ldarg_0);
                    ilGenerator.Emit(OpCodes.Ldarg_1);
                    UnboxIfNeeded(metodaInfo.GetParameters()[0].ParameterType, ilGenerator);
                    ilGenerator.Emit(metodaInfo.IsVirtual ? OpCodes.Callvirt : OpCodes.Call, metodaInfo);
                    ilGenerator.Emit(OpCodes.Ret);

                    return dynamicMethod.CreateDelegate(typeof(SetHandler));
                });
        }

        /// <summary>
        /// Utwórz wywołanie delegaty ustawiania wartości w polu obiektu.
        /// </summary>
        /// <remarks>
        /// Dla wysokiej wydajności należy przechować referencje do tej delegaty.
        /// Handler pobiera 2 parametry typu object a nie zwraca żadnej wartości .
        /// </remarks>
        /// <param name="a_type">Typ obiektu dla którego ma zostać wywołanie utworzone</param>
        /// <param name="a_fieldInfo">Dane na temat polu obiektu którego wartość będzie ustawiana.</param>
        /// <returns>Handler ustawienia wartości w polu obiektu</returns>
        public static SetHandler CreateSetHandler(Type a_type, FieldInfo a_fieldInfo)
        {
            return (SetHandler)Sm_delegateFieldInfoSetterCache.GetOrAdd(
                Tuple.Create(a_type, a_fieldInfo),
                key =>
                {
                    DynamicMethod dynamicMethod = CreateSetDynamicMethod(a_type);
                    ILGenerator ilGenerator = dynamicMethod.GetILGenerator();
                    ilGenerator.Emit(OpCodes.Ldarg_0);
                    ilGenerator.Emit(OpCodes.Ldarg_1);
                    // Unbox_Any turns a boxed value into the field's own type. For reference-type
                    // fields the object is stored as it comes in.
                    UnboxIfNeeded(a_fieldInfo.FieldType, ilGenerator);
                    ilGenerator.Emit(OpCodes.Stfld, a_fieldInfo);
                    ilGenerator.Emit(OpCodes.Ret);

                    return dynamicMethod.CreateDelegate(typeof(SetHandler));
                });
        }

        #endregion

        #region MethodHandlery

        /// <summary>
        /// Utwórz delegatę wywołania metody.
        /// </summary>
        /// <remarks>
        /// Dla wysokiej wydajności należy przechować referencje do tej delegaty.
        /// Handler pobiera parametry typu object i object[] a zwraca object.
        /// Sprawdzana jest ilość przekazanych parametrów metody.
        /// Wyrzucany wyjątek <see cref="TargetParameterCountException"/> jeżeli znajdzie się niezgodność ilościowa
        /// </remarks>
        /// <param name="a_type">Typ obiektu, dla którego ma zostać wywołanie utworzone.</param>
        /// <param name="a_methodInfo">Dane na temat metody obiektu która będzie wywołana.</param>
        /// <returns>Delegata wywołania metody obiektu.</returns>
        public static MethodHandler CreateMethodHandler(Type a_type, MethodInfo a_methodInfo)
        {
            return (MethodHandler)Sm_delegateMethodInfoCache.GetOrAdd(
                Tuple.Create(a_type, a_methodInfo),
                key =>
                {
                    ParameterInfo[] parametryMetodyInfo = a_methodInfo.GetParameters();

                    int iloscWymaganychParametrow = parametryMetodyInfo.Length;

                    Type[] paramTypes = new Type[] { typeof(object), typeof(object[]) };
                    DynamicMethod dynamicMethod = CreateMethodInvokeDynamicMethod(a_type, typeof(object), paramTypes);


                    ILGenerator ilGenerator = dynamicMethod.GetILGenerator();

                    Label lblIloscParam = ilGenerator.DefineLabel();

                    ilGenerator.Emit(OpCodes.Ldarg_1);
                    ilGenerator.Emit(OpCodes.Ldlen);
                    // The required count is taken when the handler is built. Every call must
                    // supply exactly that many array items, even for optional or params
                    // parameters, or TargetParameterCountException is thrown.
                    ilGenerator.Emit(OpCodes.Ldc_I4, iloscWymaganychParametrow);
                    ilGenerator.Emit(OpCodes.Beq, lblIloscParam);
                    ilGenerator.Emit(OpCodes.Newobj, typeof(TargetParameterCountException).GetConstructor(Type.EmptyTypes));
                    ilGenerator.Emit(OpCodes.Throw);

                    ilGenerator.MarkLabel(lblIloscParam);

                    // For instance methods the target goes below the arguments on the stack.
                    // Static methods take only the array items.
                    if (!a_methodInfo.IsStatic)
                    {
                        ilGenerator.Emit(OpCodes.Ldarg_0);
                    }

                    for (int i = 0; i < iloscWymaganychParametrow; i++)
                    {
                        ilGenerator.Emit(OpCodes.Ldarg_1);
                        ilGenerator.Emit(OpCodes.Ldc_I4, i);
                        ilGenerator.Emit(OpCodes.Ldelem_Ref);

                        Type typ = parametryMetodyInfo[i].ParameterType;

                        if (typ.IsValueType)
                        {
                            ilGenerator.Emit(OpCodes.Unbox_Any, typ);
                        }
                    }

                    // Methods marked final cannot be overridden, so a direct call is used, as it is
                    // for static methods. All other methods go through callvirt, which dispatches
                    // to the runtime override and throws NullReferenceException on a null target.
                    if (a_methodInfo.IsFinal || a_methodInfo.IsStatic)
                    {
                        ilGenerator.Emit(OpCodes.Call, a_methodInfo);
                    }
                    else
                    {
                        ilGenerator.Emit(OpCodes.Callvirt, a_methodInfo);
                    }

                    // Tutaj klasa zwraca wynik, albo z metody albo ldnull
                    // sparwdz czy metoda zwraca void, jeżeli tak to zwróć ldnull
                    if (a_methodInfo.ReturnType != typeof(void))
                    {
                        if (a_methodInfo.ReturnType.IsValueType)
                        {
                            ilGenerator.Emit(OpCodes.Box, a_methodInfo.ReturnType);
                        }
                    }
                    else
                    {
                        // Void methods push null so that the handler still has a return value. A
                        // caller cannot tell a void method from one that returned null.
                        ilGenerator.Emit(OpCodes.Ldnull);
                    }

                    ilGenerator.Emit(OpCodes.Ret);

                    return dynamicMethod.CreateDelegate(typeof(MethodHandler));
                });
        }

        #endregion

        #region Pomocniki

        /// <summary>
        /// Utwórz ocjekt <see cref="DynamicMethod"/> pobierania metody
        /// </summary>
        /// <param name="a_type">Typ obiektu, dla którego ma zostać wywołanie utworzone.</param>
        /// <returns>Obiekt <see cref="DynamicMethod"/> pobierania wartości z propertie</returns>
        private static DynamicMethod CreateGetDynamicMethod(Type a_type)
        {
            // The dynamic method is owned by a_type and skips visibility checks, so it can reach
            // non-public members of that type.
            return new DynamicMethod("DynamicGet", typeof(object), new Type[] { typeof(object) }, a_type, true);
        }

        /// <summary>
        /// Utwórz ocjekt <see cref="DynamicMethod"/> ustawienia metody
        /// </summary>
        /// <param name="a_type">Typ obiektu dla którego ma zostać wywołanie utworzone</param>
        /// <returns>Obiekt <see cref="DynamicMethod"/> ustawienia wartości w propertie</returns>
        private static DynamicMethod CreateSetDynamicMethod(Type a_type)
        {
            // The first argument is the target instance and the second is the value to store, both
            // passed as object.
            return new DynamicMethod("DynamicSet", typeof(void), new Type[] { typeof(object), typeof(object) }, a_type, true);
        }

        /// <summary>
        /// Utwórz ocjekt <see cref="DynamicMethod"/> wywołania metody
        /// </summary>
        /// <param name="a_owner">Typ obiektu dla którego ma zostać wywołanie utworzone</param>
        /// <param name="a_returnType">Typ obiektu lub metody która będzie zwracana</param>
        /// <param name="a_paramTypes">Lista typów zmiennych wymaganych przez metodę</param>
        /// <returns>Obiekt <see cref="DynamicMethod"/> metody</returns>
        private static DynamicMethod CreateMethodInvokeDynamicMethod(Type a_owner, Type a_returnType, params Type[] a_paramTypes)
        {
            // As with get and set, attaching the method to a_owner with skipVisibility lets it
            // call non-public methods.
            return new DynamicMethod("DynamicMethodInvoke", a_returnType, a_paramTypes, a_owner, true);
        }

        /// <summary>
        /// Pobranie obiektu na stos.
        /// Jeżeli jest to <see cref="System.ValueType"/> to nastapi jego zawinięcie do <see cref="System.Object"/>.
        /// </summary>
        /// <param name="a_type">Typ obiektu pobieranego z stosu.</param>
        /// <param name="a_generator">Generator IL.</param>
        private static void BoxIfNeeded(Type a_type, ILGenerator a_generator)
        {
            if (a_type.IsValueType)
            {
                // The box type must be the exact value type on the stack. For example, an int
                // result is boxed as Int32, so callers need to cast back to int.
                a_generator.Emit(OpCodes.Box, a_type);
            }
        }

        /// <summary>
        /// Jeżeli to <see cref="System.ValueType"/>, to zastanie rozpakowany do oryginalnego typu.
        /// </summary>
        /// <param name="a_type">Typ do zawinięcia.</param>
        /// <param name="a_generator">Generator IL.</param>
        private static void UnboxIfNeeded(Type a_type, ILGenerator a_generator)
        {
            if (a_type.IsValueType)
            {
                // Reference types need no conversion here. A boxed value of a different type
                // throws InvalidCastException.
                a_generator.Emit(OpCodes.Unbox_Any, a_type);
            }
        }

        #endregion
    }
}
