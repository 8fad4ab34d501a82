/*
 * Finds the controllers by reflection: every non-abstract type in this assembly deriving, directly
 * or further down, from MvcController, scanned afresh on each call.
 */
using System.Reflection;
using RentaRel.Framework.Mvc;

namespace RentaRel.Scheduler.Web.Diagnostics.Helpers
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  public static class SolutionHelper
  {
    public static IEnumerable<Type> Controllers()
    {
      var controllers = new System.Collections.Generic.List<Type>();

      controllers.AddRange(Assembly.GetExecutingAssembly().GetTypes().Where(x => !x.IsAbstract && x.IsSubclassOf(typeof(MvcController))));

      return controllers;
    }
  }
}
