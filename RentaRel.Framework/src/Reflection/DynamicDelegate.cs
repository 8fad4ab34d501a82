/*
 * Delegate shapes for calling members through object-typed arguments: getters, setters, methods
 * with parameter arrays, and constructors with or without parameters.
 */
namespace RentaRel.Framework.Reflection {
    public delegate object GetHandler( object a_source );

    public delegate void SetHandler( object a_source, object a_value );

    public delegate object MethodHandler( object a_source, params object[] a_methodParams );

    public delegate object InstantiateObjectHandler();

    public delegate object ParametrizedInstantiateObjectHandler( params object[] a_params );
}
