using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;

namespace RentaRel.BusinessPlatform.Forms.Web
{
  /// <summary>
  /// Static helpers that set, append and strip CSS classes on page controls; every method does
  /// nothing when the control is null.
  /// </summary>
  public static class Utils
  {
    /// <summary>
    /// Both the normal and the read-only style get the same class, so the combo box looks the same
    /// in either state.
    /// </summary>
    public static void SetCssClass( DictionaryComboBoxControl a_oWebControl, string a_strCssClass )
    {
      if( a_oWebControl != null )
      {
        a_oWebControl.CSSStyle = a_strCssClass;
        a_oWebControl.CssReadOnly = a_strCssClass;
      }
    }

    /// <summary>Metoda ustawia klasę css podanej kontrolki. Zawsze kiedy to jest możliwe preferowane jest by wszystkie kontrolki dziedziczyły po <see cref="BaseControl"/></summary>
    /// <param name="a_oWebControl">a WebControl. If the WebControl is null, then the method does nothing</param>
    /// <param name="a_strCssClass">new class, which is to be set</param>
    public static void SetCssClass( this WebControl a_oWebControl, string a_strCssClass )
    {
      if( a_oWebControl != null )
      {
        // A control that manages its own classes gets the class through AddClass, so here "set"
        // adds rather than replaces; other controls have CssClass overwritten.
        if( a_oWebControl is IStylableControl stylableie )
          stylableie.AddClass(a_strCssClass);
        else
          a_oWebControl.CssClass = a_strCssClass;
      }
    }

    /// <summary>Adds given class name to <see cref="WebControl.CssClass"/></summary>
    /// <param name="a_oWebControl">a WebControl. If the WebControl is null, then the method does nothing</param>
    /// <param name="a_strCssClass">class name which is to be added</param>
    /// <remarks>Be aware that {className} should never be null nor start with whitespace before using this method</remarks>
    public static void AppendCssClass( WebControl a_oWebControl, string a_strCssClass )
    {
      if( a_oWebControl != null )
      {
        if( a_oWebControl is IStylableControl stylableie )
          stylableie.AddClass(a_strCssClass);
        else
          a_oWebControl.CssClass = a_oWebControl.CssClass + " " + a_strCssClass;
      }
    }

    /// <summary>Adds given class name to the <c>class</c> attribute in <see cref="HtmlControl.Attributes"/></summary>
    /// <param name="a_oWebControl">a HtmlControl. If the HtmlControl is null, then the method does nothing</param>
    /// <param name="a_strCssClass">class name which is to be added</param>
    /// <remarks>There is no check if <see cref="HtmlControl.Attributes"/> has been set. Make sure it is not null before calling this method</remarks>
    public static void AppendCssClass( HtmlControl a_oWebControl, string a_strCssClass )
    {
      if( a_oWebControl != null )
      {
        AttributeCollection basAttributes = a_oWebControl.Attributes;
        // A missing "class" attribute reads as null and concatenates as empty, giving " name" with
        // a leading space.
        basAttributes[ "class" ] = basAttributes[ "class" ] + " " + a_strCssClass;
      }
    }

    /// <summary>
    /// Strips the text after the last space, which undoes one AppendCssClass call on a control that
    /// does not manage its own classes.
    /// </summary>
    public static void RemoveLastCssClass( WebControl a_oWebControl )
    {
      if( a_oWebControl != null )
        a_oWebControl.CssClass = GetCssClassAfterRemoved(a_oWebControl.CssClass);
    }

    public static void RemoveLastCssClass( HtmlControl a_oWebControl )
    {
      if( a_oWebControl != null )
        a_oWebControl.Attributes[ "class" ] = GetCssClassAfterRemoved(a_oWebControl.Attributes[ "class" ]);
    }

    /// <summary>
    /// Cuts the string at its last space; "a b c" gives "a b", and " x" gives "". A string with no
    /// space, null or empty is returned unchanged.
    /// </summary>
    public static string GetCssClassAfterRemoved( string a_strCssClass )
    {
      if( !string.IsNullOrEmpty(a_strCssClass) )
      {
        int lastSpace = a_strCssClass.LastIndexOf(' ');
        if( lastSpace != -1 )
        {
          a_strCssClass = a_strCssClass.Remove(lastSpace);
        }
      }
      return a_strCssClass;
    }
  }
}
