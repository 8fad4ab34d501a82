// Stand-in for MvcCodeRouting's DefaultAction attribute (package MvcCodeRouting, not served): marks
// the action a controller's URL reaches when it names no action.
using System;

namespace MvcCodeRouting.Web.Mvc {
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
  public sealed class DefaultActionAttribute : Attribute {
  }
}
