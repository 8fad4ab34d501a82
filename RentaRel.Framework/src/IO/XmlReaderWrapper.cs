/*
 * Wraps an XmlReader and forwards each abstract member to it unchanged, giving subclasses one
 * place to override individual members to alter or observe reading. The generic subclass adds a
 * caller-set Context value carried along with the reader.
 */
using System.Xml;

namespace RentaRel.Framework.IO
{
public class XmlReaderWrapper : XmlReader
{
private readonly XmlReader m_innerReader;

/// <summary>
/// Every member below dereferences the inner reader, so it must be non-null, and closing the
/// wrapper closes the inner reader too.
/// </summary>
public XmlReaderWrapper(XmlReader a_innerReader)
{
m_innerReader = a_innerReader;
}

/// <summary>
/// Virtual XmlReader members not overridden here, such as Skip or ReadElementContentAsString, keep
/// the base class implementations, which work through these forwarded members so the wrapper's
/// position stays in step.
/// </summary>
public override XmlNodeType NodeType => m_innerReader.NodeType;

public override string LocalName => m_innerReader.LocalName;

public override string NamespaceURI => m_innerReader.NamespaceURI;

public override string Prefix => m_innerReader.Prefix;

public override bool HasValue => m_innerReader.HasValue;

public override string Value => m_innerReader.Value;

public override int Depth => m_innerReader.Depth;

public override string BaseURI => m_innerReader.BaseURI;

public override bool IsEmptyElement => m_innerReader.IsEmptyElement;

public override int AttributeCount => m_innerReader.AttributeCount;

public override bool EOF => m_innerReader.EOF;

public override ReadState ReadState => m_innerReader.ReadState;

public override XmlNameTable NameTable => m_innerReader.NameTable;

public override void Close()
{
m_innerReader.Close();
}

public override string GetAttribute(string name)
{
return m_innerReader.GetAttribute(name);
}

public override string GetAttribute(string name, string namespaceURI)
{
return m_innerReader.GetAttribute(name, namespaceURI);
}

public override string GetAttribute(int i)
{
return m_innerReader.GetAttribute(i);
}

public override bool MoveToAttribute(string name)
{
return m_innerReader.MoveToAttribute(name);
}

public override bool MoveToAttribute(string name, string ns)
{
return m_innerReader.MoveToAttribute(name, ns);
}

public override bool MoveToFirstAttribute()
{
return m_innerReader.MoveToFirstAttribute();
}

public override bool MoveToNextAttribute()
{
return m_innerReader.MoveToNextAttribute();
}

public override bool MoveToElement()
{
return m_innerReader.MoveToElement();
}

public override bool ReadAttributeValue()
{
return m_innerReader.ReadAttributeValue();
}

public override bool Read()
{
return m_innerReader.Read();
}

public override string LookupNamespace(string prefix)
{
return m_innerReader.LookupNamespace(prefix);
}

public override void ResolveEntity()
{
m_innerReader.ResolveEntity();
}
}

public class XmlReaderWrapper<TContext> : XmlReaderWrapper
{
/// <summary>
/// A public field rather than a property, so callers can set or replace it at any time. It is
/// default(TContext) when the one-argument constructor is used.
/// </summary>
public TContext Context;

public XmlReaderWrapper(XmlReader a_innerReader)
: base(a_innerReader)
{
}

public XmlReaderWrapper(XmlReader a_innerReader, TContext a_context)
: base(a_innerReader)
{
Context = a_context;
}
}
}
