using System;

namespace RentaRel.Framework.Environment
{
#region ReSharper Annotations

/// <summary>
/// Indicates that the marked method builds string by format pattern and (optional) arguments.
/// Parameter, which contains format string, should be given in constructor. The format string
/// should be in <see cref="string.Format(IFormatProvider,string,object[])"/>-like form
/// </summary>
/// <example><code>
/// [StringFormatMethod("message")]
/// public void ShowError(string message, params object[] args) { /* do something */ }
/// 
/// public void Test() {
///   ShowError("Error: {0}"); // Warning: Non-existing argument in format string
/// }
/// </code></example>
[AttributeUsage(
  AttributeTargets.Constructor | AttributeTargets.Method,
  AllowMultiple = false, Inherited = true)]
public sealed class StringFormatMethodAttribute : Attribute
{
  /// <param name="formatParameterName">
  /// Specifies which parameter of an annotated method should be treated as format-string
  /// </param>
  public StringFormatMethodAttribute(string formatParameterName)
  {
    // Must name a parameter of the annotated method or constructor. That argument is checked as a
    // format string against the remaining arguments.
    FormatParameterName = formatParameterName;
  }

  public string FormatParameterName { get; private set; }
}

/// <summary>
/// Marks a string parameter that takes the name of a parameter of the calling method, so the
/// analyzer can check the name.
/// </summary>
[AttributeUsage(
  AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
public sealed class InvokerParameterNameAttribute : Attribute { }
  
/// <summary>
/// Indicates that the function argument should do or return string localized
/// according to formatting rules of a current user interface language
/// </summary>
/// <example><code>
/// [LocalizationRequired(false)]
/// public void LogTrace([LocalizationRequired(true)] LocalizableString message, params object[] args) {
///   Trace.WriteLine(string.Format(message.ToString(), args));
/// }
/// 
/// public void Test() {
///   LogTrace("This is a test trace record");
///   LogTrace($("When args [{0}, {1}] are provided", 1, 2));
/// }
/// </code>
/// </example>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
public sealed class LocalizationRequiredAttribute : Attribute
{
  /// <summary>
  /// Without an argument, localization is required.
  /// </summary>
  public LocalizationRequiredAttribute() : this(true) {}

  public LocalizationRequiredAttribute(bool required)
  {
    Required = required;
  } 
    
  /// <summary>
  /// False turns the localization check off for the marked element.
  /// </summary>
  public bool Required { get; private set; }
}

/// <summary>
/// The attribute is applied to itself so that it can only be used on attribute classes.
/// AllowMultiple lets one class require several base types.
/// </summary>
[AttributeUsage(
  AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
[BaseTypeRequired(typeof(Attribute))]
public sealed class BaseTypeRequiredAttribute : Attribute
{
  /// <summary>
  /// Classes carrying the marked attribute are expected to derive from baseType.
  /// </summary>
  public BaseTypeRequiredAttribute([NotNull] Type baseType)
  {
    BaseType = baseType;
  }

  [NotNull] public Type BaseType { get; private set; }
}

/// <summary>
/// Implicit use keeps members marked as public API from being reported as unused.
/// </summary>
[MeansImplicitUse]
public sealed class PublicAPIAttribute : Attribute {
  public PublicAPIAttribute() {}

  /// <summary>
  /// The comment is free text for readers and has no effect on analysis.
  /// </summary>
  public PublicAPIAttribute([NotNull] string comment)
  {
    Comment = comment;
  }

  [NotNull] public string Comment { get; private set; }
}

/// <summary>
/// Indicates that the marked parameter is handled within the method call
/// and is not stored for later use
/// </summary>
[AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
public sealed class InstantHandleAttribute : Attribute { }

/// <summary>
/// Indicates that the marked method does not make any observable state changes
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public sealed class PureAttribute : Attribute { }

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is an MVC area.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Html.ChildActionExtensions.RenderAction(HtmlHelper, String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
public sealed class AspMvcAreaAttribute : PathReferenceAttribute {
  /// <summary>
  /// Use the parameterless form when the parameter itself holds the area name. Use the string form
  /// when a property of an anonymous-object argument holds it.
  /// </summary>
  public AspMvcAreaAttribute() { }

  public AspMvcAreaAttribute([NotNull] string anonymousProperty) { AnonymousProperty = anonymousProperty; }
        
  [NotNull] public string AnonymousProperty { get; private set; }
}

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is
/// an MVC controller.
///
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Html.ChildActionExtensions.RenderAction(HtmlHelper, String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method, Inherited = true)]
public sealed class AspMvcControllerAttribute : Attribute
{
  /// <summary>
  /// Use the parameterless form when the parameter holds the controller name. Use the string form
  /// to name the anonymous-object property that holds it.
  /// </summary>
  public AspMvcControllerAttribute() { }

  public AspMvcControllerAttribute([NotNull] string anonymousProperty) { AnonymousProperty = anonymousProperty; }

  [NotNull] public string AnonymousProperty { get; private set; }
}

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is
/// an Action return type.
///
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Html.ChildActionExtensions.RenderAction(HtmlHelper, String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method, Inherited = true)]
public sealed class AspMvcActionAttribute : Attribute
{
  /// <summary>
  /// Use the parameterless form when the parameter holds the action name. Use the string form to
  /// name the anonymous-object property that holds it.
  /// </summary>
  public AspMvcActionAttribute() { }

  public AspMvcActionAttribute([NotNull] string anonymousProperty) { AnonymousProperty = anonymousProperty; }

  [NotNull] public string AnonymousProperty { get; private set; }
}

/// <summary>
/// ASP.NET MVC attribute. Indicates that parameter is an MVC view.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Controller.View(String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method, Inherited = true)]
public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute { }

/// <summary>
/// ASP.NET MVC attribute. Allows disabling all inspections
/// for MVC views within a class or a method.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
public sealed class AspMvcSupressViewErrorAttribute : Attribute { }

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is an MVC display template.
/// Use this attribute for custom wrappers similar to
/// <c>System.ComponentModel.DataAnnotations.UIHintAttribute(System.String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AspMvcDisplayTemplateAttribute : Attribute { }

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is an MVC editor template.
/// Use this attribute for custom wrappers similar to
/// <c>System.ComponentModel.DataAnnotations.UIHintAttribute(System.String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AspMvcEditorTemplateAttribute : Attribute { }

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is an MVC template.
/// Use this attribute for custom wrappers similar to
/// <c>System.ComponentModel.DataAnnotations.UIHintAttribute(System.String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AspMvcTemplateAttribute : Attribute { }

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is an MVC partial view.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Html.RenderPartialExtensions.RenderPartial(HtmlHelper, String)</c>
/// </summary>
/// <example><code>
/// // C#
/// public ActionResult Foo() {
///   return PartialView("~/AFolder/ViewWithModelDeclaration.ascx");
/// }
/// </code>
/// <code lang="ASPX">
/// ASPX
/// &lt;%Html.RenderPartial("~/BFolder/SomeUserControl.ascx");%&gt;
/// </code></example>
[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method, Inherited = true)]
public sealed class AspMvcViewAttribute : PathReferenceAttribute { }

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is an MVC action name selector for (HTML) helpers
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
public sealed class AspMvcActionSelectorAttribute : Attribute { }

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is MVC master.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Controller.View(String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AspMvcMasterAttribute : Attribute { }
/// <summary>
/// ASP.NET MVC attribute. Indicates that an attribute is MVC master location format for Areas.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Controller.View(String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
{
  /// <summary>
  /// The format is not stored. Only the analyzer reads it from the assembly attribute.
  /// </summary>
  public AspMvcAreaMasterLocationFormatAttribute(string format) { }
}

/// <summary>
/// ASP.NET MVC attribute. Indicates that an attribute is MVC partial view location format for Areas.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Controller.View(String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
{
  /// <summary>
  /// The format is not stored. Only the analyzer reads it from the assembly attribute.
  /// </summary>
  public AspMvcAreaPartialViewLocationFormatAttribute(string format) { }
}

/// <summary>
/// ASP.NET MVC attribute. Indicates that an attribute is MVC view location format for Areas.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Controller.View(String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
{
  /// <summary>
  /// The format is not stored. Only the analyzer reads it from the assembly attribute.
  /// </summary>
  public AspMvcAreaViewLocationFormatAttribute(string format) { }
}

/// <summary>
/// ASP.NET MVC attribute. Indicates that an attribute is MVC master location format.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Controller.View(String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcMasterLocationFormatAttribute : Attribute
{
  /// <summary>
  /// The format is not stored. Only the analyzer reads it from the assembly attribute.
  /// </summary>
  public AspMvcMasterLocationFormatAttribute(string format) { }
}

/// <summary>
/// ASP.NET MVC attribute. Indicates that an attribute is MVC partial view location format.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Controller.View(String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
{
  /// <summary>
  /// The format is not stored. Only the analyzer reads it from the assembly attribute.
  /// </summary>
  public AspMvcPartialViewLocationFormatAttribute(string format) { }
}

/// <summary>
/// ASP.NET MVC attribute. Indicates that an attribute is MVC view location format.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Controller.View(String, String)</c>
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcViewLocationFormatAttribute : Attribute
{
  /// <summary>
  /// The format is not stored. Only the analyzer reads it from the assembly attribute.
  /// </summary>
  public AspMvcViewLocationFormatAttribute(string format) { }
}

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is an MVC model type.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AspMvcModelTypeAttribute : Attribute { }
/// <summary>
/// Indicates that the marked parameter, field or property holds the name of HTML element attributes.
/// </summary>
[AttributeUsage(
  AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter,
  Inherited = true)]
public sealed class HtmlElementAttributesAttribute : Attribute
{
  public HtmlElementAttributesAttribute() { }
  /// <summary>
  /// name restricts the check to the HTML element with that name.
  /// </summary>
  public HtmlElementAttributesAttribute([NotNull] string name) { Name = name; }

  [NotNull] public string Name { get; private set; }
}

/// <summary>
/// Indicates that the marked parameter, field or property holds a value of the named HTML attribute.
/// </summary>
[AttributeUsage(
  AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter,
  Inherited = true)]
public sealed class HtmlAttributeValueAttribute : Attribute
{
  /// <summary>
  /// name is the HTML attribute whose value the marked member holds.
  /// </summary>
  public HtmlAttributeValueAttribute([NotNull] string name) { Name = name; }

  [NotNull] public string Name { get; private set; }
}

/// <summary>
/// Marks a method or parameter that takes the name of a Razor section.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
public sealed class RazorSectionAttribute : Attribute { }

/// <summary>
/// Indicates that the value of the marked element could never be <c>null</c>
/// </summary>
[AttributeUsage(
  AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
  AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public sealed class NotNullAttribute : Attribute { }

/// <summary>
/// Indicates that the value of the marked element could be <c>null</c> sometimes,
/// so the check for <c>null</c> is necessary before its usage
/// </summary>
[AttributeUsage(
  AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
  AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public sealed class CanBeNullAttribute : Attribute { }

/// <summary>
/// Should be used on attributes and causes ReSharper to not mark symbols marked with such attributes
/// as unused (as well as by other usage inspections)
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public sealed class MeansImplicitUseAttribute : Attribute { }

/// <summary>
/// Indicates that a parameter is a path to a file or a folder within a web project.
/// Path can be relative or absolute, starting from web root (~)
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public class PathReferenceAttribute : Attribute
{
  public PathReferenceAttribute() { }

  public PathReferenceAttribute([PathReference] string basePath)
  {
    BasePath = basePath;
  }

  public string BasePath { get; private set; }
}
#endregion
}
