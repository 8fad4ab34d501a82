/*
 * Converts menu definitions between XML text and MenuDefinition objects. Deserialize first passes
 * the text through CorrectDefinition to rewrite older type names and the nested UrlOpenMode shape,
 * then positions an XmlReader and hands it to XmlSerializers.Default. Serialize wraps the object
 * in a tab-indented Menu root, the shape the first branch of Deserialize reads back.
 */
using System.IO;
using System.Text;
using System.Xml;
using RentaRel.BusinessPlatform.Menu.Definitions;
using RentaRel.Framework.Serialization;

namespace RentaRel.BusinessPlatform.Menu
{
    public static class MenuSerializer
    {
        public static MenuDefinition Deserialize(string content)
        {
            content = CorrectDefinition(content);

            using (TextReader textReader = new StringReader(content))
            using (XmlReader xmlDefinitionReader = XmlReader.Create(textReader, new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                // Both reads assume the text opens with an XML declaration; without one the reader
                // ends up one node further in.
                xmlDefinitionReader.Read(); // <?xml
                xmlDefinitionReader.Read(); // <[bieżący element]

                if (xmlDefinitionReader.Name == "Menu") // Jeżeli mamy [bieżący element] = "Menu"
                {
                    return XmlSerializers.Default.Deserialize<MenuDefinition>(xmlDefinitionReader);
                }
                else
                {
                    // For any other root, step onto its first child so DeserializeWithType starts
                    // at the inner element, not the wrapper.
                    xmlDefinitionReader.Read();
                    return (MenuDefinition)XmlSerializers.Default.DeserializeWithType(xmlDefinitionReader);
                }
            }
        }

        /// <summary>
        /// Adjustments to adapt VBP 8 and VBP 6.8 xml definitions to .NET4/archITekt types.
        /// </summary>
        private static string CorrectDefinition(string originalDefinition)
        {
            string menuDefinitionTypeName = GetType<MenuDefinition>();
            if (originalDefinition.Contains("<UrlOpenMode"))
            {
                // Flattens the nested form, e.g.
                // <UrlOpenMode><OpenMode>NewWindow</OpenMode></UrlOpenMode> becomes
                // <UrlOpenMode>NewWindow</UrlOpenMode>.
                originalDefinition = System.Text.RegularExpressions.Regex.Replace(originalDefinition,
"<UrlOpenMode[^<]+<OpenMode>([^<]+)</OpenMode>\\s*</UrlOpenMode>",
"<UrlOpenMode>$1</UrlOpenMode>",
System.Text.RegularExpressions.RegexOptions.Compiled);
            }
            // Each pattern ends with its assembly name, so the VBPWebMenu entry leaves
            // VBPWebMenuItem alone; IMenuItem and VBPWebMenuItem both become MenuItemDefinition.
            return originalDefinition
                .Replace("RentaRel.Framework.Menu.Web.RoleStartPageMapping, RentaRel.Framework.Menu.Web", GetType<RoleStartPageMapping>())
                .Replace("RentaRel.BusinessPlatform.Menu.Impl.VBPWebMenu, RentaRel.BusinessPlatform.Menu", menuDefinitionTypeName)
                .Replace("RentaRel.Framework.Menu.IMenuItem, RentaRel.Framework.Menu", GetType<MenuItemDefinition>())
                .Replace("RentaRel.BusinessPlatform.Menu.Impl.VBPWebMenuItem, RentaRel.BusinessPlatform.Menu", GetType<MenuItemDefinition>())
                .Replace("RentaRel.Framework.Menu.Logic.WebMenuItemOpenMode, RentaRel.Framework.Menu", GetType<Logic.MenuOpenMode>());
        }

        private static string GetType<T>()
        {
            return XmlSerializersConfiguration.GetTypeName(typeof(T));
        }

        public static string Serialize(MenuDefinition menuDefinition)
        {
            var sb = new StringBuilder();
            using (var xmlWriter = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, IndentChars = "\t" }))
            {
                xmlWriter.WriteStartElement("Menu");
                XmlSerializers.Default.Serialize(menuDefinition, xmlWriter);
                xmlWriter.WriteEndElement();
                // Closing flushes the writer into the StringBuilder before ToString reads it.
                xmlWriter.Close();
            }
            return sb.ToString();
        }
    }
}
