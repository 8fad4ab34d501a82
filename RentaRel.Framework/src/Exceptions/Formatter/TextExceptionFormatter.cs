/*
 * Writes an indented plain-text report of an exception to a TextWriter, either a StringWriter made
 * here or one passed in. The base ExceptionFormatter calls the Write overrides. Each override lays
 * out a line and takes its text from a virtual Format method, so subclasses such as the HTML
 * formatter can change markup without touching layout. m_innerDepth is the shared indent: inner
 * exceptions, collection values and the assembly list raise it while they write and lower it
 * afterwards, and Indent and FormatMultiLine read it. Dispose closes the writer only when it was
 * made here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonServiceLocator;

namespace RentaRel.Framework.Exceptions.Formatter
{
  /// <summary>
  /// Formats exception data into a textual notation.
  /// </summary>
  /// <remarks>
  /// Formats all detailed information of the exception, and the inner exception for formatting.
  /// </remarks>
  public class TextExceptionFormatter
    : ExceptionFormatter, IDisposable
  {
    /// <summary>
    /// The text-writer used for writing formatted text.
    /// </summary>
    private readonly TextWriter m_writer;

    /// <summary>
    /// The depth of the recursion to write inner exceptions.
    /// </summary>
    private int m_innerDepth;

    /// <summary>
    /// Was the writer created here?
    /// </summary>
    private readonly bool m_ownWriter;

    /// <summary>
    /// Owns its StringWriter, which Dispose closes.
    /// </summary>
    public TextExceptionFormatter(Exception a_exception) : base( a_exception )
    {
      m_writer = new StringWriter();
      m_ownWriter = true;
    }

    /// <summary>
    /// A caller-supplied writer is left open by Dispose, since m_ownWriter stays false.
    /// </summary>
    public TextExceptionFormatter(TextWriter a_writer, Exception a_exception)
      : base( a_exception )
    {
      if (a_writer is null)
      {
        throw new ArgumentNullException("a_writer");
      }
      m_writer = a_writer;
    }

    /// <summary>
    /// Exposes the writer used when formatting the exception data.
    /// </summary>
    public TextWriter Writer
    {
      get { return m_writer; }
    }

    protected  override void WriteDescription()
    {
    }

    /// <summary>
    /// The top-level exception gets a title with a summary of its inner chain. An exception reached
    /// as an inner one gets an "InnerException :" header and one more tab of indent instead.
    /// </summary>
    protected  override void WriteException(Exception a_exceptionToFormat, Exception a_outerException)
    {
      if (a_outerException != null)
      {
        WriteOuterException(a_exceptionToFormat, a_outerException);
      }
      else
      {
        WriteTitle(a_exceptionToFormat, a_outerException);
        base.WriteException(a_exceptionToFormat, a_outerException);
      }
    }

    private void WriteOuterException(Exception a_exceptionToFormat, Exception a_outerException)
    {
      IndentAndWriteLine("InnerException :");
      // The raise and lower bracket the whole inner section, so every line of it, including its
      // title and separator, is tabbed one level deeper.
      m_innerDepth += 1;
      WriteTitle(a_exceptionToFormat, a_outerException);
      base.WriteException(a_exceptionToFormat, a_outerException);
      m_innerDepth -= 1;
    }

    /// <summary>
    /// Writes the inner-summary: [Type: Message].
    /// </summary>
    /// <param name="a_exceptionToFormat"></param>
    /// <param name="a_indent"></param>
    protected virtual void WriteInnerSummary(Exception a_exceptionToFormat, int a_indent)
    {
      // Walks the inner chain until it reaches null, adding two spaces per level. Starting at 1
      // puts a child at one space and a grandchild at three.
      if ( a_exceptionToFormat is null)
      {
        return;
      }
      var l_strText = FormatInnerSummary(a_exceptionToFormat, a_indent);
      IndentAndWriteLine(l_strText);
      WriteInnerSummary(a_exceptionToFormat.InnerException, a_indent + 2);
    }

    protected virtual void WriteTitle(Exception a_exceptionToFormat, Exception a_outerException)
    {
      var l_strTitle = FormatTitle(a_exceptionToFormat);
      IndentAndWriteLine(l_strTitle);
      // Only the top-level title lists the chain, since each inner exception later gets its own
      // section.
      if (a_outerException is null)
      {
        WriteInnerSummary(a_exceptionToFormat.InnerException, 1);
      }
      // The rule follows the title's length, capped at 80: "[IOException: Disk full]", which is 24
      // characters, gets 24 hyphens.
      var l_strSeparator = FormatSeparator(l_strTitle);
      IndentAndWriteLine(l_strSeparator);
    }

    protected virtual string FormatSeparator(string a_line)
    {
      var l_iCount = Math.Min(a_line.Length, 80);
      var l_sbHorizontalRule = new string( '-', l_iCount );
      return l_sbHorizontalRule;
    }

    protected  override void WriteDateTime(DateTime a_utcNow)
    {
    }

    protected  override void WriteExceptionType(Type a_exceptionType)
    {
      IndentAndWriteLine("Type : {0}", FormatExceptionType(a_exceptionType));
    }

    protected  override void WriteMessage(string a_message)
    {
      IndentAndWriteLine("Message : {0}", FormatMessage(a_message));
    }

    protected  override void WriteSource(string a_source)
    {
      IndentAndWriteLine("Source : {0}", a_source);
    }

    protected  override void WriteHelpLink(string a_helpLink)
    {
      IndentAndWriteLine("HelpLink : {0}", FormatLink(a_helpLink));
    }

    protected  override void WritePropertyInfo(PropertyInfo a_propertyInfo, object a_value)
    {
      WriteMemberInfo(a_propertyInfo.Name, a_propertyInfo.PropertyType, a_value);
    }

    protected  override void WriteFieldInfo(FieldInfo a_fieldInfo, object a_value)
    {
      WriteMemberInfo(a_fieldInfo.Name, a_fieldInfo.FieldType, a_value);
    }

    protected virtual void WriteMemberInfo(string a_name, Type a_type, object a_value)
    {
      if (a_value is null)
      {
        return;
      }
      // Dictionaries are checked first because they are also IEnumerable. An empty dictionary
      // writes nothing at all.
      var l_dictionary = a_value as IDictionary;
      if (l_dictionary != null)
      {
        if (l_dictionary.Count == 0)
        {
          return;
        }
        WriteKeyedCollectionLine( a_name, l_dictionary );
        return;
      }
      // Strings are enumerable too and would otherwise be written one character per line.
      if (a_type != typeof( string ) && !(a_value is string))
      {
        var l_enumerable = a_value as IEnumerable;
        if (l_enumerable != null)
        {
          WriteEnumerableLine( a_name, l_enumerable );
          return;
        }
      }
      Indent();
      Writer.Write( a_name );
      Writer.Write( " : " );
      Writer.WriteLine( FormatMultiLine( a_value ) );
    }

    /// <summary>
    /// The first entry goes on the name's line and later entries go on their own lines, one tab
    /// deeper. At depth 0, entries a and b give "Tags : a" followed by a tab and "b". An empty
    /// sequence writes nothing, not even the name, so the depth is raised only once an entry exists
    /// and lowered only in that case.
    /// </summary>
    private void WriteEnumerableLine(string a_name, IEnumerable a_enumerable )
    {
      var l_iCount = 0;
      foreach (var l_entry in a_enumerable)
      {
        if (l_iCount++ > 0)
        {
          Indent();
        }
        else
        {
          Indent();
          Writer.Write( a_name );
          Writer.Write( " : " );
          m_innerDepth += 1;
        }
        Writer.WriteLine( FormatMultiLine( l_entry ) );
      }
      if (l_iCount > 0)
      {
        m_innerDepth -= 1;
      }
    }

    /// <summary>
    /// Same layout as WriteEnumerableLine but with key: value entries, for example "Data : k1: v1"
    /// followed by a tab and "k2: v2".
    /// </summary>
    private void WriteKeyedCollectionLine(string a_name, IDictionary a_collection )
    {
      Indent();
      Writer.Write( a_name );
      Writer.Write( " : " );
      m_innerDepth += 1;
      int l_iCount = 0;
      foreach (DictionaryEntry l_entry in a_collection)
      {
        if (l_iCount++ > 0)
        {
          Indent();
        }
        Writer.WriteLine( "{0}: {1}", l_entry.Key, FormatMultiLine( l_entry.Value ) );
      }
      m_innerDepth -= 1;
      // With no entries, the line after the name is still open; this ends it.
      if (l_iCount == 0)
      {
        Writer.WriteLine();
      }
    }

    /// <summary>
    /// A null or empty trace becomes an N/A line.
    /// </summary>
    protected  override void WriteStackTrace(string a_stackTrace)
    {
      if (string.IsNullOrEmpty( a_stackTrace ))
      {
        IndentAndWriteLine("StackTrace : N/A");
      }
      else
      {
        IndentAndWriteLine("StackTrace :");
        IndentAndWriteLine(FormatStackTrace(a_stackTrace));
      }
    }

    /// <summary>
    /// These lines carry no indent, and keys whose value is null or empty are skipped.
    /// </summary>
    protected  override void WriteAdditionalInfo(System.Collections.Specialized.NameValueCollection a_additionalInformation)
    {
      var l_strKeys = a_additionalInformation.AllKeys;
      foreach (var l_strKey in l_strKeys)
      {
        var l_strValue = a_additionalInformation[l_strKey];
        if (string.IsNullOrEmpty(l_strValue) )
        {
          continue;
        }
        Writer.Write(l_strKey);
        Writer.Write(" : ");
        Writer.WriteLine(l_strValue);
      }
    }

    /// <summary>
    /// The assemblies are enumerated only here, through the delegate. The header line has no indent
    /// and the list under it is one tab deeper.
    /// </summary>
    protected  override void WriteAssemblies(Func<IEnumerable<Assembly>> a_assemblies)
    {
      Writer.WriteLine( "Assemblies :" );
      m_innerDepth += 1;
      WriteAssemblies(a_assemblies());
      m_innerDepth -= 1;
    }

    protected virtual void WriteAssemblies(IEnumerable<Assembly> a_assemblies)
    {
      // The base directory and cache path, with trailing backslashes trimmed, are used to shorten
      // assembly locations.
      var l_strBaseDirectory = TryGetValue(() => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\'));
      var l_strCachePath = TryGetValue(() => AppDomain.CurrentDomain.SetupInformation.CachePath?.TrimEnd('\\'));

      // Each assembly gives one line: its name, " (Debug)" when the JIT optimizer is disabled, V=
      // with the assembly version, F= and I= when those attributes exist, and then GAC or the
      // location. A location under base directory C:\app, such as C:\app\bin\X.dll, becomes
      // ~\bin\X.dll. The cache path is swapped for (CacheDir) only when that first replacement
      // changed nothing.
      foreach (var l_assembly in a_assemblies)
      {
        // Any exception while describing one assembly is dropped, and the line keeps what was
        // already written. The finally block still ends the line, so the next assembly starts
        // fresh.
        try
        {
          Indent();
          var l_name = l_assembly.GetName();
          Writer.Write(l_name.Name);
          foreach (var l_attr in l_assembly.GetCustomAttributes<DebuggableAttribute>().Where(a => a.IsJITOptimizerDisabled))
          {
            Writer.Write(" (Debug)");
            break;
          }
          Writer.Write(", V=");
          Writer.Write(l_name.Version);
          foreach (var l_attr in l_assembly.GetCustomAttributes<AssemblyFileVersionAttribute>())
          {
            Writer.Write(", F=");
            Writer.Write(l_attr.Version);
            break;
          }
          foreach (var l_attr in l_assembly.GetCustomAttributes<AssemblyInformationalVersionAttribute>())
          {
            Writer.Write(", I=");
            Writer.Write(l_attr.InformationalVersion);
            break;
          }
          if (l_assembly.GlobalAssemblyCache)
          {
            Writer.Write(", GAC");
          }
          else
          {
            Writer.Write(", ");
            var l_strLocation = l_assembly.Location.Replace(l_strBaseDirectory, "~");
            if (!string.IsNullOrEmpty(l_strCachePath) && l_strLocation == l_assembly.Location)
            {
              l_strLocation = l_assembly.Location.Replace(l_strCachePath, "(CacheDir)");
              Writer.Write(l_strLocation);
            }
            else
            {
              Writer.Write(l_strLocation);
            }
          }
        }
        catch
        {
        }
        finally
        {
          Writer.WriteLine();
        }
      }
    }

    /// <summary>
    /// Formats only once; later calls return the same text.
    /// </summary>
    public override string ToString()
    {
      if (!Formatted)
      {
        Format();
      }
      return m_writer.ToString();
    }

    protected virtual void Dispose(bool a_disposing)
    {
      if (!a_disposing)
      {
        return;
      }
      if (m_writer != null && m_ownWriter)
      {
        m_writer.Dispose();
      }

    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    protected virtual void Indent()
    {
      Writer.Write( new string('\t', m_innerDepth ) );
    }

    private void IndentAndWriteLine(string a_text)
    {
      Indent();
      Writer.WriteLine(a_text);
    }

    private void IndentAndWriteLine(string a_format, params object[] a_arg)
    {
      Indent();
      Writer.WriteLine(a_format, a_arg);
    }

    /// <summary>
    /// Continuation lines of a value get the current depth in tabs, so they line up under the
    /// indented block. A null value passes through as null.
    /// </summary>
    protected virtual string FormatMultiLine(object a_value)
    {
      if(a_value is null)
      {
        return null;
      }

      var l_strIndent = new string( '\t', m_innerDepth );
      return a_value.ToString().Replace("\n", "\n" + l_strIndent);
    }

    protected virtual string FormatTitle(Exception a_exceptionToFormat)
    {
      return "[" + a_exceptionToFormat.GetType().Name + ": " + FormatMessageShort(a_exceptionToFormat.Message) + "]";
    }

    /// <summary>
    /// Keeps only the first line, so "Bad input\r\ndetails" becomes "Bad input".
    /// </summary>
    protected virtual string FormatMessageShort( string a_message)
    {
      var iIndex = a_message.IndexOfAny( new char[]{ '\r', '\n' } );
      if(iIndex != -1)
      {
        return a_message.Substring( 0, iIndex );
      }
      return a_message;
    }

    protected virtual string FormatInnerSummary( Exception a_exceptionToFormat, int a_level)
    {
      // Writes a spaces, a corner glyph, then the type name and the first message line.
      return new string( ' ', a_level ) + "└ " + a_exceptionToFormat.GetType().Name + ": " + FormatMessageShort( a_exceptionToFormat.Message );
    }

    protected virtual string FormatExceptionType(Type a_exceptionType)
    {
      // Gives the namespace, type name and full assembly name.
      return a_exceptionType.AssemblyQualifiedName;
    }

    protected virtual string FormatMessage(string a_message)
    {
      return FormatMultiLine( a_message );
    }

    protected virtual string FormatLink(string a_link)
    {
      return a_link;
    }

    protected virtual string FormatStackTrace(string a_stackTrace)
    {
      // After depth tabs are added to continuation lines, each run of three spaces becomes a tab.
      return FormatMultiLine( a_stackTrace ).Replace("   ", "\t");
    }

  }
}
