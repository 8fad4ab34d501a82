/*
 * Wraps an XmlWriter and forwards every write to it, while keeping a stack of the qualified names
 * of currently open elements that callers can inspect through ElementsStack. Only
 * WriteStartElement, WriteEndElement and WriteFullEndElement touch the stack. The generic subclass
 * adds a caller-set Context value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

namespace RentaRel.Framework.IO
{
public class XmlWriterWrapper : XmlWriter
{
private readonly XmlWriter m_xwUnderlying;
private readonly List<XmlQualifiedName> m_ElementsStack;

public XmlWriterWrapper(XmlWriter a_xwUnderlying)
{
m_xwUnderlying = a_xwUnderlying;

m_ElementsStack = new List<XmlQualifiedName>();
// ElementsStack is a read-only view over the same list, not a copy, so it always reflects the
// current nesting; its last item is the innermost open element.
ElementsStack = new ReadOnlyCollection<XmlQualifiedName>(m_ElementsStack);
}

public ReadOnlyCollection<XmlQualifiedName> ElementsStack { get; private set; }

public override void Close()
{
m_xwUnderlying.Close();
}

public override void Flush()
{
m_xwUnderlying.Flush();
}

public override string LookupPrefix(string ns)
{
return m_xwUnderlying.LookupPrefix(ns);
}

public override void WriteBase64(byte[] buffer, int index, int count)
{
m_xwUnderlying.WriteBase64(buffer, index, count);
}

public override void WriteCData(string text)
{
m_xwUnderlying.WriteCData(text);
}

public override void WriteCharEntity(char ch)
{
m_xwUnderlying.WriteCharEntity(ch);
}

public override void WriteChars(char[] buffer, int index, int count)
{
m_xwUnderlying.WriteChars(buffer, index, count);
}

public override void WriteComment(string text)
{
m_xwUnderlying.WriteComment(text);
}

public override void WriteDocType(string name, string pubid, string sysid, string subset)
{
m_xwUnderlying.WriteDocType(name, pubid, sysid, subset);
}

public override void WriteEndAttribute()
{
m_xwUnderlying.WriteEndAttribute();
}

public override void WriteEndDocument()
{
m_xwUnderlying.WriteEndDocument();
}

public override void WriteEntityRef(string name)
{
m_xwUnderlying.WriteEntityRef(name);
}

public override void WriteProcessingInstruction(string name, string text)
{
m_xwUnderlying.WriteProcessingInstruction(name, text);
}

public override void WriteRaw(string data)
{
m_xwUnderlying.WriteRaw(data);
}

public override void WriteRaw(char[] buffer, int index, int count)
{
m_xwUnderlying.WriteRaw(buffer, index, count);
}

public override void WriteStartAttribute(string prefix, string localName, string ns)
{
m_xwUnderlying.WriteStartAttribute(prefix, localName, ns);
}

public override WriteState WriteState => m_xwUnderlying.WriteState;

public override void WriteString(string text)
{
m_xwUnderlying.WriteString(text);
}

public override void WriteSurrogateCharEntity(char lowChar, char highChar)
{
m_xwUnderlying.WriteSurrogateCharEntity(lowChar, highChar);
}

public override void WriteWhitespace(string ws)
{
m_xwUnderlying.WriteWhitespace(ws);
}

public override XmlWriterSettings Settings => m_xwUnderlying.Settings;

public override void WriteStartDocument(bool standalone)
{
m_xwUnderlying.WriteStartDocument(standalone);
}

public override void WriteStartDocument()
{
m_xwUnderlying.WriteStartDocument();
}

public override void WriteStartElement(string prefix, string localName, string ns)
{
// The name is pushed only after the underlying writer accepts the start tag, so a write that
// throws leaves the stack unchanged. The prefix is not kept, only the local name and namespace.
m_xwUnderlying.WriteStartElement(prefix, localName, ns);
m_ElementsStack.Add(new XmlQualifiedName(localName, ns));
}

public override void WriteEndElement()
{
m_xwUnderlying.WriteEndElement();
// Pops the innermost name after the end tag is written: after starting a and then b the stack is
// [a, b], and one end call leaves [a]. With nothing open, RemoveAt throws here if the underlying
// writer did not already.
m_ElementsStack.RemoveAt(ElementsStack.Count - 1);
}

public override void WriteFullEndElement()
{
m_xwUnderlying.WriteFullEndElement();
// Same pop as WriteEndElement; the two differ only in whether the underlying writer may self-close
// an empty element.
m_ElementsStack.RemoveAt(ElementsStack.Count - 1);
}
}

public class XmlWriterWrapper<TContext> : XmlWriterWrapper
{
public TContext Context;

public XmlWriterWrapper(XmlWriter a_xwUnderlying)
: base(a_xwUnderlying)
{
}

public XmlWriterWrapper(XmlWriter a_xwUnderlying, TContext a_context)
: base(a_xwUnderlying)
{
Context = a_context;
}
}
}
