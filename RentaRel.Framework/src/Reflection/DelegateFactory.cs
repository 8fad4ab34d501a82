/*
 * Builds late-bound delegates for constructors, methods, properties and fields, so callers can
 * invoke members through object-typed arguments without a reflection Invoke on each call.
 * Constructors, methods and getters become expression trees that are compiled once, while field
 * and property setters are emitted as IL in a DynamicMethod. The constructor and method builders
 * share CreateParameterExpressions, which maps slot i of an object[] to parameter i with a cast.
 * Each builder call compiles new code, so the cost is paid when the delegate is created, not when
 * it is invoked.
 */
namespace RentaRel.Framework.Reflection
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Reflection.Emit;

    public class DelegateFactory
    {
        /// <summary>
        /// The delegate takes the constructor arguments in parameter order, and a value-type
        /// instance is boxed by the Convert to object. The array must have an element for every
        /// parameter, or ArrayIndex throws at call time.
        /// </summary>
        public static Func<object[], object> Create(ConstructorInfo a_constructorInfo)
        {
            var argumentsParameter = Expression.Parameter(typeof(object[]), "arguments");

            var expression = Expression.Lambda<Func<object[], object>>(
                Expression.Convert(
                    Expression.New(
                        a_constructorInfo,
                        CreateParameterExpressions(a_constructorInfo, argumentsParameter)),
                    typeof(object)),
                argumentsParameter);

            return expression.Compile();
        }

        /// <summary>
        /// For a static method the target argument is ignored and may be null; for an instance
        /// method it is cast to the declaring type. The call is converted to object, which a void
        /// return type cannot pass; CreateVoid builds the same call without that conversion.
        /// </summary>
        public static Func<object, object[], object> Create(MethodInfo method)
        {
            var targetExpression = Expression.Parameter(typeof(object), "target");
            var argumentsExpression = Expression.Parameter(typeof(object[]), "arguments");

            var callExpression = method.IsStatic
                ? Expression.Call(null, method, CreateParameterExpressions(method, argumentsExpression))
                : Expression.Call(
                    Expression.Convert(targetExpression, method.DeclaringType),
                    method,
                    CreateParameterExpressions(method, argumentsExpression));

            return Expression.Lambda<Func<object, object[], object>>(Expression.Convert(callExpression, typeof(object)), targetExpression, argumentsExpression).Compile();
        }

        public static Action<object, object[]> CreateVoid(MethodInfo method)
        {
            var targetExpression = Expression.Parameter(typeof(object), "target");
            var argumentsExpression = Expression.Parameter(typeof(object[]), "arguments");

            var callExpression = method.IsStatic
                ? Expression.Call(null, method, CreateParameterExpressions(method, argumentsExpression))
                : Expression.Call(
                    Expression.Convert(targetExpression, method.DeclaringType),
                    method,
                    CreateParameterExpressions(method, argumentsExpression));

            // There is no Convert wrapper here, so the lambda body keeps the call's own type and
            // any non-void result is discarded by the Action.
            return Expression.Lambda<Action<object, object[]>>(callExpression, targetExpression, argumentsExpression).Compile();
        }

        public static Func<object, object> Create(PropertyInfo property)
        {
            var targetExpression = Expression.Parameter(typeof (object), "target");

            // The accessor is fetched only to learn whether the property is static; non-public
            // accessors are found too.
            var getMethod = property.GetGetMethod(true) ?? property.GetSetMethod(true);

            return Expression.Lambda<Func<object, object>>(
                Expression.Convert(
                    getMethod.IsStatic ?
                        Expression.Property(null, property)
                        : Expression.Property(Expression.Convert(targetExpression, property.DeclaringType), property),
                    typeof(object)),
                targetExpression).Compile();
        }

        /// <summary>
        /// This has the same shape as the property getter: a static field ignores the target, an
        /// instance field casts it to the declaring type, and the value is boxed to object.
        /// </summary>
        public static Func<object, object> Create(FieldInfo field)
        {
            var targetExpression = Expression.Parameter(typeof(object), "target");

            return Expression.Lambda<Func<object, object>>(
                Expression.Convert(
                    field.IsStatic ?
                        Expression.Field(null, field)
                        : Expression.Field(Expression.Convert(targetExpression, field.DeclaringType), field),
                    typeof(object)),
                targetExpression
                ).Compile();
        }

        /// <summary>
        /// The emitted IL casts the target with castclass and the value with unbox.any before
        /// stfld. unbox.any unboxes a value type and acts as a cast for a reference type, so one
        /// path serves any field type; a null value passes only for reference-type fields.
        /// </summary>
        public static Action<object, object> CreateSet(FieldInfo field)
        {
            var targetExpression = field.DeclaringType;
            // The last argument skips JIT visibility checks, so non-public fields of other types
            // can be written.
            var dynamicMethod = new DynamicMethod("Set" + field.Name, null, new[] { typeof(object), typeof(object) }, true);
            var generator = dynamicMethod.GetILGenerator();
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Castclass, targetExpression);
            generator.Emit(OpCodes.Ldarg_1);
            generator.Emit(OpCodes.Unbox_Any, field.FieldType);
            generator.Emit(OpCodes.Stfld, field);
            generator.Emit(OpCodes.Ret);
            return (Action<object, object>)dynamicMethod.CreateDelegate(typeof(Action<object, object>));
        }

        /// <summary>
        /// The IL is the same as the field setter but ends with a call to the setter, which is
        /// found even when it is non-public; callvirt also throws on a null target.
        /// </summary>
        public static Action<object, object> CreateSet(PropertyInfo property)
        {
            var dynamicMethod = new DynamicMethod("Set" + property.Name, null, new[] { typeof(object), typeof(object) }, true);
            var generator = dynamicMethod.GetILGenerator();
            var type = property.DeclaringType;
            var setMethod = property.GetSetMethod(true);
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Castclass, type);
            generator.Emit(OpCodes.Ldarg_1);
            generator.Emit(OpCodes.Unbox_Any, property.PropertyType);
            generator.Emit(OpCodes.Callvirt, setMethod);
            generator.Emit(OpCodes.Ret);
            return (Action<object, object>)dynamicMethod.CreateDelegate(typeof(Action<object, object>));
        }

        /// <summary>
        /// Builds one cast per declared parameter; for (int a, string b) it yields
        /// (int)arguments[0] and (string)arguments[1]. Unboxing needs the exact boxed type, so a
        /// boxed long cannot feed an int parameter.
        /// </summary>
        private static Expression[] CreateParameterExpressions(MethodBase method, Expression argumentsParameter)
        {
            return method.GetParameters().Select((parameter, index) => Expression.Convert(Expression.ArrayIndex(argumentsParameter, Expression.Constant(index)), parameter.ParameterType)).ToArray();
        }
    }
}
