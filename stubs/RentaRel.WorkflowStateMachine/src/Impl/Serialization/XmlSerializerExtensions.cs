// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System.IO;
using System.Text;
using System.Xml;
using RentaRel.Framework.Serialization.PlugIns.Xml;

namespace RentaRel.WorkflowStateMachine.Impl.Serialization
{
  /// <summary>
  /// Writes objects to XML text and reads them back with a framework XML serializer.
  /// </summary>
  public static class XmlSerializerExtensions
  {
    public static string Serialize(IXmlSerializer a_serializer, object a_object, XmlWriterSettings a_settings)
    {
      var builder = new StringBuilder();
      using (var writer = XmlWriter.Create(builder, a_settings))
        a_serializer.Serialize(a_object, writer);
      return builder.ToString();
    }

    public static T Deserialize<T>(IXmlSerializer a_serializer, string a_xml)
    {
      using (var reader = XmlReader.Create(new StringReader(a_xml)))
        return a_serializer.Deserialize<T>(reader);
    }
  }
}
