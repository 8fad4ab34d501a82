/*
 * Lets controllers redirect by naming an action through a typed lambda such as x => x.Index(1)
 * instead of strings. Each lambda overload passes the expression to
 * RouteValueDictionaryBuilder.GetRouteValues. That call returns the action name, a controller
 * route string built from the controller's namespace, and the argument values. All three then go
 * to the standard MVC redirect methods. The Permanent variants differ only in the kind of redirect
 * issued. The Type overloads skip the lambda and turn a controller type into the same
 * namespace-based route string.
 */
using System;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web.Routing;
using RentaRel.Framework.Mvc.Features.Account;

namespace RentaRel.Framework.Mvc.Routing
{
    /// <summary>
    /// Klasa kontrolera z metodami redirektu, zmieniony routingów w RentaRel.Framework.Mvc
    /// </summary>
    public class RedirectController : BaseIdentityController
    {
        /// <summary>
        ///     Przekierowanie do metody kontrolera:
        ///     ex: RedirectToAction(x => x.Index(1));
        ///     Jeżeli metoda posiada atrybut RouteAttribute: RedirectToAction(x => x.Index(BasicMvcRouteValues.Index.IdRouteValueName, 1));
        /// </summary>
        /// <typeparam name="TController">Klasa kontrolera</typeparam>
        /// <param name="expression">Akcja</param>
        /// <returns>Wynik przekierowania</returns>
        protected ActionResult RedirectToAction<TController>(Expression<Func<TController, ActionResult>> expression)
        {
            // GetRouteValues fills action and controller. A lambda that is not a direct call on a
            // TController instance throws ArgumentException there, before any redirect is built.
            string action, controller;
            var values = RouteValueDictionaryBuilder.GetRouteValues(expression, out action, out controller);
            return RedirectToAction(action, controller, values);
        }

        /// <summary>
        ///     Przekierowanie do metody kontrolera:
        ///     ex: RedirectToAction(x => x.Index(1));
        ///     Jeżeli metoda posiada atrybut RoutedAttribute: RedirectToAction(x => x.Index(BasicMvcRouteValues.Index.IdRouteValueName, 1), routeValues);
        ///     Indeksowane routeValues po nazwie parametr w metodzie kontrolera
        /// </summary>
        /// <typeparam name="TController">Klasa kontrolera</typeparam>
        /// <param name="expression">Akcja</param>
        /// <param name="routeValues">Dodatkowe wartości RouteTable</param>
        /// <returns>Wynik przekierowania</returns>
        protected ActionResult RedirectToAction<TController>(Expression<Func<TController, ActionResult>> expression, RouteValueDictionary routeValues)
        {
            // Names already present in routeValues are kept, and lambda arguments with the same
            // name are ignored, so explicit values win. The same dictionary is filled in and
            // returned, so the caller's instance ends up holding the merged values.
            string action, controller;
            routeValues = RouteValueDictionaryBuilder.GetRouteValues(routeValues, expression, out action, out controller);
            return RedirectToAction(action, controller, routeValues);
        }

        /// <summary>
        /// Permanentne przekierowanie do metody kontrolera:
        /// ex: RedirectToActionPermanent(x => x.Index(1));
        /// Jeżeli metoda posiada atrybut RouteAttribute: RedirectToActionPermanent(x => x.Index(BasicMvcRouteValues.Index.IdRouteValueName, 1));
        /// </summary>
        /// <typeparam name="TController">Klasa kontrolera</typeparam>
        /// <param name="expression">Akcja</param>
        /// <returns>Wynik przekierowania</returns>
        protected ActionResult RedirectToActionPermanent<TController>(Expression<Func<TController, ActionResult>> expression)
        {
            string action, controller;
            var values = RouteValueDictionaryBuilder.GetRouteValues(expression, out action, out controller);
            // Builds the same route values as the non-permanent overload; only the result differs,
            // with MVC answering with a permanent redirect.
            return RedirectToActionPermanent(action, controller, values);
        }

        /// <summary>
        /// Permanentne przekierowanie do metody kontrolera:
        /// ex: RedirectToAction(x => x.Index(1));
        /// Jeżeli metoda posiada atrybut RoutedAttribute: RedirectToAction(x => x.Index(BasicMvcRouteValues.Index.IdRouteValueName, 1), routeValues);
        /// Indeksowane routeValues po nazwie parametr w metodzie kontrolera
        /// </summary>
        /// <typeparam name="TController">Klasa kontrolera</typeparam>
        /// <param name="expression">Akcja</param>
        /// <param name="routeValues">Dodatkowe wartości RouteTable</param>
        /// <returns>Wynik przekierowania</returns>
        protected ActionResult RedirectToActionPermanent<TController>(Expression<Func<TController, ActionResult>> expression, RouteValueDictionary routeValues)
        {
            string action, controller;
            // Merges the same way as the temporary overload: entries the caller already put in
            // routeValues take precedence over lambda arguments of the same name.
            routeValues = RouteValueDictionaryBuilder.GetRouteValues(routeValues, expression, out action, out controller);
            return RedirectToActionPermanent(action, controller, routeValues);
        }

        /// <summary>
        ///     Przekierowanie do metody.
        /// </summary>
        /// <param name="actionName">Nazwa metody w kontrolerze</param>
        /// <param name="controllerType">Kontroler</param>
        /// <param name="routeValues">Dodatkowe wartości tabeli routingu</param>
        /// <returns>Wynik przekierowania</returns>
        protected ActionResult RedirectToAction(string actionName, Type controllerType, object routeValues)
        {
            // The controller segment comes from GetRoute, so it is the namespace-based string
            // starting with ~~, not the class name. A null controllerType makes GetRoute throw.
            return base.RedirectToAction(actionName, controllerType.GetRoute(), routeValues);
        }

        /// <summary>
        ///     Przekierowanie do metody.
        /// </summary>
        /// <param name="actionName">Nazwa metody w kontrolerze</param>
        /// <param name="controllerType">Kontroler</param>
        /// <param name="routeValues">Dodatkowe wartości tabeli routingu</param>
        /// <returns>Wynik przekierowania</returns>
        protected ActionResult RedirectToAction(string actionName, Type controllerType, RouteValueDictionary routeValues)
        {
            // Resolves to the MVC overload that takes a string controller and a
            // RouteValueDictionary, so the dictionary is used as route values directly rather than
            // read as an object's properties.
            return RedirectToAction(actionName, controllerType.GetRoute(), routeValues);
        }
    }
}
