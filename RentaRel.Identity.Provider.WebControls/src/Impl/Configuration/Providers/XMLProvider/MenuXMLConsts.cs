/*
 * Element names of the menu XML. MenuXmlProviderBase reads WebMenuItem elements and their child
 * elements by these names.
 */
namespace RentaRel.Identity.Provider.WebControls.Impl.Configuration.Providers.XMLProvider {
    public class MenuXMLConsts {
        public static class WebMenuItem
        {
            public const string RootName = "WebMenuItem";
            public const string Text = "Text";
            /// <summary>
            /// The presence of a ChildItems element makes the parsed item a branch; it holds nested
            /// WebMenuItem elements.
            /// </summary>
            public const string ChildItems = "ChildItems";
            public const string ToolTip = "ToolTip";
            public const string Url = "Url";
            public const string HandlerAddress = "HandlerAddress";
            /// <summary>
            /// Roles text is split on the provider's XmlSeparator and each part is trimmed, e.g.
            /// "a, b" with a comma separator gives a and b.
            /// </summary>
            public const string Roles = "Roles";
        }
        public static class WebMenuItems
        {
            public const string RootName = "WebMenuItems";
        }
    }
}
