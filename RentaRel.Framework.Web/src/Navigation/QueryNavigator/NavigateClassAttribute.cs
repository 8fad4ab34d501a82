using System;

namespace RentaRel.Framework.Web.Navigation.QueryNavigator
{
  /// <summary>
  /// Declares, at assembly level, a control class that may be opened as a navigation step.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class NavigateClassAttribute : Attribute
  {
    public NavigateClassAttribute(Type a_type)
    {
      Type = a_type;
    }

    public Type Type { get; }
  }
}
