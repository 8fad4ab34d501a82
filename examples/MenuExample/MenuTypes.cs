/*
 * Turns XML menu text into nested MenuItem objects and filters them by user roles.
 * XmlMenuSerializer builds the item tree with each item's Rights. FileMenuStrategy decides which
 * menu id to request from the menu cache. RoleRenderConstraint prunes the item collections against
 * the roles of its Context.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RentaRel.Framework.Menu;
using RentaRel.Framework.Menu.Integration;

namespace MenuExample
{
    /// <summary>
    /// Menu wczytane z pliku XML.
    /// </summary>
    public class XmlMenu : Menu
    {
    }

    public class MenuItem : IMenuItem
    {
        /// <summary>
        /// The serializer fills only Parent, Text, Tooltip and Rights. Id, Width and the image
        /// properties keep their defaults.
        /// </summary>
        public object Id { get; set; }
        public IMenuItem Parent { get; set; }
        public Collection<IMenuItem> Items { get; } = new Collection<IMenuItem>();
        public string Text { get; set; }
        public string Tooltip { get; set; }
        public int Width { get; set; }
        public Collection<string> Rights { get; } = new Collection<string>();
        public string LeftImage { get; set; }
        public string RightImage { get; set; }
    }

    /// <summary>
    /// Reads the text of a menu file: nested &lt;Item Text Tooltip Rights="role,role"/&gt; elements.
    /// </summary>
    public class XmlMenuSerializer : IMenuSerializer
    {
        public object Serialize(Menu a_items)
        {
            // Writing a menu is not supported; every call throws.
            throw new NotSupportedException();
        }

        public Menu Deserialize(object a_data)
        {
            var oMenu = new XmlMenu();
            // a_data must be a string holding XML, and a non-string argument fails the cast. The
            // root element's name is not checked; only its Item children are read.
            AddItems(XElement.Parse((string)a_data), null, oMenu.Items);
            return oMenu;
        }

        private static void AddItems(XElement a_element, IMenuItem a_parent, Collection<IMenuItem> a_items)
        {
            foreach (XElement oElement in a_element.Elements("Item"))
            {
                var oItem = new MenuItem { Parent = a_parent, Text = (string)oElement.Attribute("Text"), Tooltip = (string)oElement.Attribute("Tooltip") };
                // Example: Rights="Admin, User" gives Admin and User. Empty parts are dropped
                // before trimming, so a part of only spaces becomes an empty right. A missing
                // attribute gives no rights.
                foreach (string strRight in ((string)oElement.Attribute("Rights") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    oItem.Rights.Add(strRight.Trim());
                // The recursive call runs before the item is added, so each item enters its list
                // with its whole subtree already built. Top-level items have a null Parent.
                AddItems(oElement, oItem, oItem.Items);
                a_items.Add(oItem);
            }
        }
    }

    /// <summary>
    /// The context names a menu file; without one the Menu.xml beside the program is loaded.
    /// </summary>
    public class FileMenuStrategy : BaseLoadingStrategy<string, string>
    {
        protected override bool IsSpecificMenuSet(string a_context, out string a_id)
        {
            a_id = a_context;
            // Returns false only for a null context. Any other context is used unchanged as the
            // menu id.
            return a_context != null;
        }

        protected override Menu GetDefaultMenu(IMenuCache a_cache, string a_context)
        {
            // The default id is the full path of Menu.xml in the application base directory.
            return a_cache.GetMenu(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Menu.xml"));
        }
    }

    /// <summary>
    /// Removes, in place, items whose Rights name none of the user's roles (items without Rights stay).
    /// </summary>
    public class RoleRenderConstraint : IMenuRenderConstraint
    {
        public Collection<IMenuItem> FilterData(Collection<IMenuItem> a_data)
        {
            // FilterData calls itself for child lists, so the roles are fetched again at every
            // nesting level.
            var lstRoles = AppInfoIntegration.GetUserRoles(Context).Cast<string>().ToList();
            // The loop runs over a copy because items are removed from a_data inside it. Removing
            // from the collection being enumerated would throw.
            foreach (IMenuItem oItem in a_data.ToList())
            {
                // Example: with roles {User}, an item with Rights {Admin} is removed along with
                // its children. An item with {Admin, User} or with no Rights stays, and its
                // children are filtered the same way. Names compare case-sensitively.
                if (oItem.Rights.Count > 0 && !oItem.Rights.Intersect(lstRoles).Any())
                    a_data.Remove(oItem);
                else
                    FilterData(oItem.Items);
            }
            return a_data;
        }

        public object Context { get; set; }
    }
}
