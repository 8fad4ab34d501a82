/*
 * Rewrites type names in a serialized object's XML: the namespace spelling is normalized and the
 * List type is renamed to AggregateList, touching only the root object's type attribute and its
 * Value child's type attribute.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace RentaRel.archITekt.Sdo.Core;

public static class XmlUpgrade
{
    public static string Upgrade(string content)
    {
        // Null or empty input is returned unchanged; other malformed input makes LoadXml throw
        // XmlException.
        if (string.IsNullOrEmpty(content))
        {
            return content;
        }

        var doc = new XmlDocument();
        doc.LoadXml(content);
        var typeAttribute = doc.SelectSingleNode("/object")?.Attributes?["type"];
        if (typeAttribute != null)
        {
            // FixNamespace must run first, since FixTypes only matches the corrected spelling; the
            // Value attribute gets only the namespace fix.
            typeAttribute.Value = FixTypes(FixNamespace(typeAttribute.Value));
        }

        var valueAttribute = doc.SelectSingleNode("/object/Value")?.Attributes?["type"];
        if (valueAttribute != null)
        {
            valueAttribute.Value = FixNamespace(valueAttribute.Value);
        }

        StringBuilder sb = new StringBuilder();
        StringWriter sw = new StringWriter(sb);
        doc.Save(sw);
        sw.Flush();
        return sb.ToString();
    }

    private static string FixTypes(string value)
    {
        return value.Replace("RentaRel.archITekt.Sdo.Core.List", "RentaRel.archITekt.Sdo.Core.AggregateList");
    }

    private static string FixNamespace(string value)
    {
        return value.Replace("RentaRel.architekt.Sdo", "RentaRel.archITekt.Sdo");
    }
}
