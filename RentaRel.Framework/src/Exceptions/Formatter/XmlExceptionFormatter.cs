/*
 * Writes exception data to a supplied XmlWriter. The base ExceptionFormatter drives the output by
 * calling the Write overrides, and each override emits elements or attributes. Format wraps
 * everything in one Exception element. WriteException adds an InnerException wrapper for any
 * exception that has an outer one. The writer is not owned here, and nothing in this class flushes
 * or closes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace RentaRel.Framework.Exceptions.Formatter
{
  /// <summary>
  /// Formats exception data as XML: an <c>Exception</c> element per exception, the inner one nested in
  /// an <c>InnerException</c> element.
  /// </summary>
  public class XmlExceptionFormatter : ExceptionFormatter
  {
    private readonly XmlWriter m_writer;

    public XmlExceptionFormatter(XmlWriter a_writer, Exception a_exception)
      : base(a_exception)
    {
      // A null writer is rejected here, so every override can use m_writer without a check.
      m_writer = a_writer ?? throw new ArgumentNullException(nameof(a_writer));
    }

    public XmlWriter Writer => m_writer;

    public override void Format()
    {
      m_writer.WriteStartElement("Exception");
      // The start and end calls must stay balanced around the base output, or the XML will not be
      // well formed.
      base.Format();
      m_writer.WriteEndElement();
    }

    protected override void WriteDescription()
    {
    }

    protected override void WriteDateTime(DateTime a_utcNow)
    {
      // The UTC time is converted to local time and written in the round-trip "o" format, which
      // keeps the fractional seconds and the local offset.
      m_writer.WriteElementString("DateTime", a_utcNow.ToLocalTime().ToString("o", CultureInfo.InvariantCulture));
    }

    protected override void WriteException(Exception a_exceptionToFormat, Exception a_outerException)
    {
      // Only an exception with no outer one is written directly inside Exception. Every other
      // exception gets its own InnerException element around the base output.
      if (a_outerException is null)
      {
        base.WriteException(a_exceptionToFormat, null);
        return;
      }

      m_writer.WriteStartElement("InnerException");
      base.WriteException(a_exceptionToFormat, a_outerException);
      m_writer.WriteEndElement();
    }

    protected override void WriteExceptionType(Type a_exceptionType)
    {
      // The assembly-qualified name separates this type from a same-named type in another
      // assembly.
      m_writer.WriteElementString("ExceptionType", a_exceptionType.AssemblyQualifiedName);
    }

    protected override void WriteMessage(string a_message)
    {
      // A null message still produces an empty Message element.
      m_writer.WriteElementString("Message", a_message);
    }

    protected override void WriteSource(string a_source)
    {
      m_writer.WriteElementString("Source", a_source);
    }

    protected override void WriteHelpLink(string a_helpLink)
    {
      m_writer.WriteElementString("HelpLink", a_helpLink);
    }

    protected override void WritePropertyInfo(PropertyInfo a_propertyInfo, object a_value)
    {
      m_writer.WriteStartElement("Property");
      m_writer.WriteAttributeString("name", a_propertyInfo.Name);
      // A null value writes nothing between the tags, and the writer escapes the ToString text.
      m_writer.WriteString(a_value?.ToString());
      m_writer.WriteEndElement();
    }

    protected override void WriteFieldInfo(FieldInfo a_fieldInfo, object a_value)
    {
      m_writer.WriteStartElement("Field");
      m_writer.WriteAttributeString("name", a_fieldInfo.Name);
      m_writer.WriteString(a_value?.ToString());
      m_writer.WriteEndElement();
    }

    protected override void WriteStackTrace(string a_stackTrace)
    {
      m_writer.WriteElementString("StackTrace", a_stackTrace);
    }

    protected override void WriteAdditionalInfo(NameValueCollection a_additionalInformation)
    {
      m_writer.WriteStartElement("additionalInfo");
      // Each key becomes an info element with name and value attributes. For a key holding several
      // values, the NameValueCollection indexer returns them comma-joined.
      foreach (var key in a_additionalInformation.AllKeys)
      {
        m_writer.WriteStartElement("info");
        m_writer.WriteAttributeString("name", key);
        m_writer.WriteAttributeString("value", a_additionalInformation[key]);
        m_writer.WriteEndElement();
      }
      m_writer.WriteEndElement();
    }

    /// <summary>
    /// This is left empty, so the delegate is never invoked and no assemblies are enumerated or
    /// written.
    /// </summary>
    protected override void WriteAssemblies(Func<IEnumerable<Assembly>> a_assemblies)
    {
    }
  }
}
