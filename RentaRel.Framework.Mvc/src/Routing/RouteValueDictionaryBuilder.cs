/*
 * Turns controller calls written as lambdas into the pieces MVC routing needs, and derives
 * controller names from types. GetRouteValues takes the called method's name as the action and
 * builds the controller string from the type's namespace through GetRoute. It evaluates each
 * argument into a route value keyed by the matching parameter name. NameFor produces the
 * conventional name based on the class name and remembers it per type in a shared dictionary
 * guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Web.Mvc;
using System.Web.Routing;
using RentaRel.Framework.Mvc.Exceptions;

namespace RentaRel.Framework.Mvc.Routing
{
    /// <summary>
    /// Klasa, która wykorzystywana jest do generowania tabeli routingu
    /// </summary>
    public static class RouteValueDictionaryBuilder
    {
        private static readonly int RootNamespaceLenght = MvcNamespaces.RootControllerNamespace.Length + 1;
        /// <summary>
        /// Cache for NameFor, shared by all threads. Every read and write happens inside a lock on
        /// this instance.
        /// </summary>
        private static readonly Dictionary<Type, string> ControllerNames = new Dictionary<Type, string>();


        public static RouteValueDictionary GetRouteValues<TController>(RouteValueDictionary routeValues, Expression<Func<TController, ActionResult>> expression, out string action, out string controller)
        {
            var controllerType = typeof(TController);
            var body = expression.Body as MethodCallExpression;
            if (body == null)
            {
                throw new ArgumentException("Należy podać metodę kontrolera " + controllerType.Name, "expression");
            }

            // A static call has no target object, and a call on an expression typed as a base
            // class or interface has a different Type. Both are rejected, so only methods invoked
            // on exactly TController pass.
            if (body.Object == null || body.Object.Type != controllerType)
            {
                throw new ArgumentException("Należy podać metodę kontrolera " + controllerType.Name, "expression");
            }
            //kontroler:
            controller = controllerType.GetRoute();

            //wybrana metoda kontrolera:
            action = body.Method.Name;

            //parametry metody
            var parameters = body.Method.GetParameters();
            //parametry @ expression
            IEnumerable<(Expression Argument, string ParamName)> funcParameters = body.Arguments.Select((a, i) => (a, parameters[i].Name));
            // Arguments are paired with parameters by position. Example: x => x.Details(5, null)
            // against Details(int id, string filter) yields (5, id) and (null, filter).
            foreach (var tupleParameter in funcParameters)
            {
                var paramName = tupleParameter.ParamName;
                // An entry the caller already supplied under this name wins, and the argument is
                // never evaluated.
                if (!routeValues.ContainsKey(paramName))
                {
                    // Constants are read directly. Any other argument, such as a captured local or
                    // a method call, is wrapped in a parameterless lambda, compiled and run now,
                    // so it must not refer to the lambda's own controller parameter.
                    var ex = tupleParameter.Argument.NodeType == ExpressionType.Constant ?
                        ((ConstantExpression)tupleParameter.Argument).Value :
                        Expression.Lambda(tupleParameter.Argument).Compile().DynamicInvoke();
                    // Null arguments are left out, so in the example above the result holds only
                    // id = 5.
                    if (ex != null)
                    {
                        routeValues.Add(paramName, ex);
                    }
                }
            }
            return routeValues;
        }

        /// <summary>
        //     Zwraca tablicę wartości dla routingu.
        /// </summary>
        /// <typeparam name="TController">Klasa kontrolera</typeparam>
        /// <param name="expression">Wyrażenie dla metody wczytującej</param>
        /// <param name="action">Nazwa akcji</param>
        /// <param name="controller">Nazwa kontrolera</param>
        /// <returns>Tablica wartości dla wyrażenia przekazanego</returns>
        public static RouteValueDictionary GetRouteValues<TController>(
            Expression<Func<TController, ActionResult>> expression, out string action, out string controller)
        {
            // A fresh dictionary, so nothing is merged and every non-null argument becomes a route
            // value.
            RouteValueDictionary routeValues = new RouteValueDictionary();
            return GetRouteValues<TController>(routeValues, expression, out action, out controller);
        }

        /// <summary>
        /// Generuje parametry routingu dla kontrolera i akcji wyszukiwania
        /// </summary>
        /// <param name="controllerType">Kontroler wyszukiwania</param>
        /// <param name="lineNumber">Numer linii, automatycznie</param>
        /// <param name="callerFilePath">Nazwa pliku, w którym znajduje się wywołanie</param>
        /// <returns>Parametry routingu dla kontrolera i akcji wyszukiwania</returns>
        /// rozwiązanie inne: Podatne na błędy literowe
        /// (string) this.RouteData.Values["controller"];
        /// ale stosować w razie potrzeby konwertowania nazwy ścieżki MVC.NET na SPR
        public static string GetRoute(this Type controllerType, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string callerFilePath = null)
        {
            // Reports the caller's file and line, since a null type gives nothing else to name.
            if (controllerType == null)
            {
                throw new InvalidRootContrllerException(callerFilePath, lineNumber);
            }

            // Picks the first configured root that prefixes the controller's namespace, so the
            // order of RootNamespaces decides the result when one root is itself a prefix of
            // another.
            var rootNamespace = MvcNamespaces.RootNamespaces.FirstOrDefault(x => controllerType.Namespace.StartsWith(x));

            if (rootNamespace == null)
            {
                throw new InvalidRootContrllerException(controllerType);
            }

            // Drops the root and its trailing dot and marks the rest with ~~. Example: root A.Web
            // and namespace A.Web.Orders.Admin remove six characters and give ~~Orders.Admin.
            return "~~" + controllerType.Namespace.Remove(0, rootNamespace.Length + 1);
        }

        /// <summary>
        /// Odpowiednik ASP.NET Core 6.0
        /// </summary>
        /// <param name="controllerType">Klasa kontrolera</param>
        /// <returns></returns>
        public static string NameFor(Type controllerType)
        {
            if (controllerType == null)
            {
                // A null type yields null rather than an exception, unlike GetRoute.
                return null;
            }
            string controllerName;
            lock (ControllerNames)
            {
                if (ControllerNames.TryGetValue(controllerType, out controllerName))
                {
                    return controllerName;
                }
                // Strips the ten-character Controller suffix, so HomeController becomes Home; a
                // class not ending in Controller keeps its full name.
                controllerName = controllerType.Name.EndsWith("Controller")
                    ? controllerType.Name.Substring(0, controllerType.Name.Length - 10)
                    : controllerType.Name;
                ControllerNames[controllerType] = controllerName;
            }
            return controllerName;
        }

        /// <summary>
        /// Odpowiednik ASP.NET Core z wykorzystaniem typu ogólnego
        /// </summary>
        /// <typeparam name="TController">Klasa kontrolera</typeparam>
        /// <returns></returns>
        public static string NameFor<TController>()
        {
            return RouteValueDictionaryBuilder.NameFor(typeof(TController));
        }
    }
}
