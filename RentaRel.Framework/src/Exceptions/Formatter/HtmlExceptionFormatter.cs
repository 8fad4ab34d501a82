/*
 * Renders the text formatter's report as HTML. Each formatting hook wraps the piece from the base
 * class in marker tags built by Tag instead of real tags. ToString then HTML-encodes the whole
 * report, which escapes any markup in exception messages or data, and swaps only the encoded
 * markers for real tags. The order matters: markers are added while formatting and become HTML
 * only after encoding.
 */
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
    // Per-instance token that marker tags carry, so text inside the exception cannot form one.
    private readonly string m_marker = Guid.NewGuid().ToString( "N" );

    /// <summary>
    /// Builds, for example, "&lt;" + the 32 hex digits of m_marker + "b&gt;". The closing form
    /// passes "/b", so the slash follows the marker.
    /// </summary>
    private string Tag( string a_name )
    {
      return "<" + m_marker + a_name + ">";
    }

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
      return Tag( "b" ) + base.FormatTitle( a_exceptionToFormat ) + Tag( "/b" );
    }
    protected  override string FormatMessage( string a_message )
    {
      return Tag( "u" ) + base.FormatMessage( a_message ) + Tag( "/u" );
    }
    protected  override string FormatExceptionType(Type a_exceptionType )
    {
      return Tag( "u" ) + base.FormatExceptionType( a_exceptionType ) + Tag( "/u" );
    }
    protected  override string FormatInnerSummary( Exception a_exceptionToFormat, int a_level )
    {
      return Tag( "b" ) + base.FormatInnerSummary( a_exceptionToFormat, a_level ) + Tag( "/b" );
    }
    protected  override string FormatStackTrace( string a_stackTrace )
    {
      return Tag( "i" ) + Tag( "small" ) + base.FormatStackTrace( a_stackTrace ) + Tag( "/small" ) + Tag( "/i" );
    }
    protected  override string FormatLink( string a_link )
    {
      // Marker form a, href, link, /href, link, /a (see Tag); ToString rewrites it to <a target='_blank'
      // href='link'>link</a>.
      return Tag( "a" ) + Tag( "href" ) + base.FormatLink( a_link ) + Tag( "/href" ) + base.FormatLink( a_link ) + Tag( "/a" );
    }

    /// <summary>
    /// Emits one dash entity per title character, at most 80, in place of the base class's hyphens.
    /// A 24-character title gives 24 entities.
    /// </summary>
    protected  override string FormatSeparator( string a_line )
    {
      var l_iCount = Math.Min(a_line.Length, 80);
      var l_sbHorizontalRule = string.Concat( Enumerable.Range( 0, l_iCount ).Select( i => "&mdash;" ) );
      return l_sbHorizontalRule;
    }

    /// <summary>
    /// Wraps the whole assembly list, written by the base loop, in small markers.
    /// </summary>
    protected  override void WriteAssemblies(IEnumerable<Assembly> a_assemblies )
    {
      Writer.Write( Tag( "small" ) );
      base.WriteAssemblies( a_assemblies );
      Writer.Write( Tag( "/small" ) );
    }

    /// <summary>
    /// base.ToString formats on the first call and returns the writer's text. Each marker is looked
    /// up in its encoded form, because encoding turned its angle brackets into &amp;lt; and
    /// &amp;gt;. Together the a and href markers become &lt;a target='_blank' href=' and the
    /// closing href marker becomes '&gt;.
    /// </summary>
    public override string ToString()
    {
      var l_text = new StringBuilder(HttpUtility.HtmlEncode(base.ToString()));
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "b" ) ), "<b>" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "/b" ) ), "</b>" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "i" ) ), "<i>" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "/i" ) ), "</i>" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "u" ) ), "<u>" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "/u" ) ), "</u>" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "small" ) ), "<small>" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "/small" ) ), "</small>" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "a" ) ), "<a target='_blank' " );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "/a" ) ), "</a>" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "href" ) ), "href='" );
      l_text.Replace( HttpUtility.HtmlEncode( Tag( "/href" ) ), "'>" );
      // Separators emit "&mdash;", which encoding turns into "&amp;mdash;". This replacement
      // restores the entity.
      l_text.Replace( "&amp;mdash;", "&mdash;" );
      return l_text.ToString();
    }
  }
}
