/*
 * Extension methods that render an exception as user-friendly text, full text, HTML or XML. Each
 * one builds the matching formatter, takes its output and disposes the formatter.
 */
using System.Text;
using System.Xml;

namespace RentaRel.Framework.Exceptions.Formatter
{
  public static class ExceptionFormattersExtensions
  {
    public static string UserFriendlyFormat( this System.Exception a_exception )
    {
      using( var l_formatter = new UserFriendlyExceptionFormatter( a_exception ) )
      {
        return l_formatter.ToString();
      }
    }

    public static string Format( this System.Exception a_exception )
    {
      using( var l_formatter = new TextExceptionFormatter( a_exception ) )
      {
        return l_formatter.ToString();
      }
    }

    public static string HtmlFormat( this System.Exception a_exception )
    {
      using( var l_formatter = new HtmlExceptionFormatter( a_exception ) )
      {
        return l_formatter.ToString();
      }
    }

    /// <summary>
    /// The XmlWriter is disposed, and so flushed, before the builder is read. Reading inside the
    /// using block could return truncated XML.
    /// </summary>
    public static string XmlFormat( this System.Exception a_exception )
    {
      var l_stringBuilder = new StringBuilder();
      using( var l_xmlWriter = XmlWriter.Create( l_stringBuilder ) )
      {
        var l_formatter = new XmlExceptionFormatter( l_xmlWriter, a_exception );
        l_formatter.Format();
      }
      return l_stringBuilder.ToString();
    }
  }
}
