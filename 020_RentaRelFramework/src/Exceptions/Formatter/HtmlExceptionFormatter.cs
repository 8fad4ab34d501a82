using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;

namespace RentaRel.Framework.Exceptions.Formatter
{
  public class HtmlExceptionFormatter : TextExceptionFormatter
  {
    public HtmlExceptionFormatter( Exception a_exception )
      : base( a_exception )
    {
    }

    public HtmlExceptionFormatter( TextWriter a_writer, Exception a_exception )
      : base( a_writer, a_exception )
    {
    }

    protected  override string FormatTitle( Exception a_exceptionToFormat )
    {
      return "<b>" + base.FormatTitle( a_exceptionToFormat ) + "</b>";
    }
    protected  override string FormatMessage( string a_message )
    {
      return "<u>" + base.FormatMessage( a_message ) + "</u>";
    }
    protected  override string FormatExceptionType(Type a_exceptionType )
    {
      return "<u>" + base.FormatExceptionType( a_exceptionType ) + "</u>";
    }
    protected  override string FormatInnerSummary( Exception a_exceptionToFormat, int a_level )
    {
      return "<b>" + base.FormatInnerSummary( a_exceptionToFormat, a_level ) + "</b>";
    }
    protected  override string FormatStackTrace( string a_stackTrace )
    {
      return "<i><small>" + base.FormatStackTrace( a_stackTrace ) + "</small></i>";
    }
    protected  override string FormatLink( string a_link )
    {
      // Marker form <a><href>link</href>link</a>; ToString rewrites it to <a target='_blank'
      // href='link'>link</a>.
      return "<a><href>" + base.FormatLink( a_link ) + "</href>" + base.FormatLink( a_link ) + "</a>";
    }

    protected  override string FormatSeparator( string a_line )
    {
      var l_iCount = Math.Min(a_line.Length, 80);
      // Writes one dash entity per title character, capped at 80, the same length rule as the
      // plain-text separator.
      var l_sbHorizontalRule = string.Concat( Enumerable.Range( 0, l_iCount ).Select( i => "&mdash;" ) );
      return l_sbHorizontalRule;
    }

    protected  override void WriteAssemblies(IEnumerable<Assembly> a_assemblies )
    {
      // These tags are written straight to the writer, so they are encoded with everything else
      // and restored in ToString.
      Writer.Write( "<small>" );
      base.WriteAssemblies( a_assemblies );
      Writer.Write( "</small>" );
    }

    public override string ToString()
    {
      // The whole text is HTML-encoded first. After that, only the marker tags listed below are
      // turned back into markup.
      var l_text = new StringBuilder(HttpUtility.HtmlEncode(base.ToString()));
      l_text.Replace( "&lt;b&gt;", "<b>" );
      l_text.Replace( "&lt;/b&gt;", "</b>" );
      l_text.Replace( "&lt;i&gt;", "<i>" );
      l_text.Replace( "&lt;/i&gt;", "</i>" );
      l_text.Replace( "&lt;u&gt;", "<u>" );
      l_text.Replace( "&lt;/u&gt;", "</u>" );
      l_text.Replace( "&lt;small&gt;", "<small>" );
      l_text.Replace( "&lt;/small&gt;", "</small>" );
      l_text.Replace( "&lt;a&gt;", "<a target='_blank' " );
      l_text.Replace( "&lt;/a&gt;", "</a>" );
      l_text.Replace( "&lt;href&gt;", "href='" );
      l_text.Replace( "&lt;/href&gt;", "'>" );
      // Separators emit "&mdash;", which encoding turns into "&amp;mdash;". This replacement
      // restores the entity.
      l_text.Replace( "&amp;mdash;", "&mdash;" );
      return l_text.ToString();
    }
  }
}
