/*
 * Reads menu definitions from XML supplied by a derived class and turns them into WebMenuItem
 * trees plus a redirect table. LoadMenuItems first validates the XML against the Menu.xsd schema
 * embedded in the assembly. It then parses each top-level WebMenuItem with ParseWebMenuItem, which
 * recurses into ChildItems. Finally it walks each tree and registers every item that has a URL
 * under its Id. Derived classes supply only the XML text and the separator for role lists.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Linq;
using System.Xml.Linq;
using RentaRel.Identity.Provider.WebControls.Impl.Caches;
using RentaRel.Identity.Provider.WebControls.Impl.Exceptions;
using System.Xml;
using System.IO;
using System.Xml.Schema;
using System.Reflection;

namespace RentaRel.Identity.Provider.WebControls.Impl.Configuration.Providers.XMLProvider {
    public abstract class MenuXmlProviderBase : ProviderBase, IMenuProvider {
        #region Abstract members
        /// <summary>
        /// Validation, parsing and the failure message each call this getter separately.
        /// </summary>
        public abstract string XmlContent { get; }

        public abstract char[] XmlSeparator { get; }
        #endregion

        public bool ValidateXmlContent() {
            // Starts true and is cleared by the validation handler or by either caught exception,
            // so any validation error reported during the read marks the content invalid.
            var bValid = true;
            XmlTextReader lXmlSchema;
            XmlReader lValidator = null;

            try {
                var xsdStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    "RentaRel.Identity.Provider.WebControls.Impl.Configuration.Providers.XMLProvider.Menu.xsd");

                // A missing embedded schema does not count as invalid content: this
                // NotSupportedException is not caught below and reaches the caller.
                if (xsdStream == null) {
                    throw new NotSupportedException("Nie odnaleziono schemy Menu.xsd");
                }
                lXmlSchema = new XmlTextReader(xsdStream);

                var lXmlValidationSettings = new XmlReaderSettings {
                    ValidationType = ValidationType.Schema
                };
                // With a handler attached, content errors are reported here instead of being
                // thrown, so reading continues to the end and bValid ends up false.
                lXmlValidationSettings.ValidationEventHandler += delegate { bValid = false; };
                lXmlValidationSettings.Schemas.Add(XmlSchema.Read(lXmlSchema, ValidationError));

                lValidator = XmlReader.Create(new StringReader(XmlContent), lXmlValidationSettings);

                // Reading every node drives the validation; the nodes themselves are discarded.
                while (lValidator.Read()) { }

            }
            catch (XmlSchemaValidationException) {
                bValid = false;
            }
            catch (XmlException) {
                // Malformed XML, such as an unclosed tag, ends validation here instead of reaching
                // the caller.
                bValid = false;
            }
            finally {
                // lValidator stays null if an earlier step threw, hence the check.
                if (lValidator != null) {
                    lValidator.Close();
                }
            }
            return bValid;
        }

        /// <summary>
        /// Builds one WebMenuItem from its element and recurses for nested items. A missing Text,
        /// ToolTip, Url, HandlerAddress or Roles element leaves that field null.
        /// </summary>
        public WebMenuItem ParseWebMenuItem(XElement WebMenuItemContent) {
            string lText = WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.Text) != null ? WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.Text).Value : null;
            string lTooltip = WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.ToolTip) != null ? WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.ToolTip).Value : null;


            string lHandlerAddress = null;

            if (WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.HandlerAddress) != null) {
                // A relative handler address is joined to the GUI base address by string
                // concatenation with no separator added, e.g. base "B/" plus "x.ashx" gives
                // "B/x.ashx"; absolute addresses are kept as written.
                var xmlAddress = new Uri(WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.HandlerAddress).Value, UriKind.RelativeOrAbsolute);
                lHandlerAddress = xmlAddress.IsAbsoluteUri ? xmlAddress.ToString() : SiteConfiguration.SiteSettings.Instance.GuiBaseAddress.ToString() + xmlAddress.ToString();
            }


            Uri lUrl = null;
            if (WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.Url) != null) {
                // Unlike the handler address, a relative Url is resolved with the Uri(base,
                // relative) constructor, which follows URI resolution rules, so a base without a
                // trailing slash loses its last path segment.
                lUrl = new Uri(WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.Url).Value,
                               UriKind.RelativeOrAbsolute);
                lUrl = lUrl.IsAbsoluteUri ? lUrl : new Uri(SiteConfiguration.SiteSettings.Instance.GuiBaseAddress, lUrl);
            }

            // An item with no Roles element gets null Roles, which IsInRole treats as visible to
            // everyone. An empty Roles element gives one empty role name.
            var lRolesColl = WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.Roles) != null
                ? new System.Collections.ObjectModel.Collection<string>(
                      WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.Roles)
                          .Value
                          .Split(XmlSeparator)
                          .Select(role => role.Trim())
                          .ToArray())
                : null;

            WebMenuItem lWebMenuItem;
            // The branch depends on whether ChildItems exists, not on its content: an empty
            // ChildItems element gives an empty, non-null child collection.
            if (WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.ChildItems) == null) {

                // Leaf items also take their text as application name; nested ones get the
                // top-level name later when redirect keys are populated.
                lWebMenuItem = new WebMenuItem(lText, null, lTooltip, lUrl, lHandlerAddress, lRolesColl);
                lWebMenuItem.ApplicationName = lText;
            }
            else {

                var lChildMenuItems = new System.Collections.ObjectModel.Collection<WebMenuItem>();

                // Only direct WebMenuItem children are taken; other elements inside ChildItems are
                // skipped.
                foreach (var lItem in WebMenuItemContent.Element(MenuXMLConsts.WebMenuItem.ChildItems)
                        .Elements(MenuXMLConsts.WebMenuItem.RootName)
                        .Select(p => p)) {
                    lChildMenuItems.Add(ParseWebMenuItem(lItem));
                }

                lWebMenuItem = new WebMenuItem(lText, lChildMenuItems, lTooltip, lUrl, lHandlerAddress, lRolesColl);
                // Items with a ChildItems element also take their text as application name.
                lWebMenuItem.ApplicationName = lText;
            }
            return lWebMenuItem;
        }

        /// <summary>
        /// Handler for XmlSchema.Read. Because it does nothing, problems in the embedded schema
        /// itself neither throw nor mark the content invalid.
        /// </summary>
        private void ValidationError(object a_sender, ValidationEventArgs a_args) { }

        /// <summary>
        /// Fills the caller's dictionaries in place: one menu entry per top-level WebMenuItem keyed
        /// by its text, and one redirect entry per item with a URL anywhere in its tree. Invalid
        /// XML throws MenuItemsValidationException with the XML text as its message.
        /// </summary>
        public void LoadMenuItems(ref Dictionary<string, System.Collections.ObjectModel.Collection<WebMenuItem>> aWebMenuItems, ref Dictionary<Guid, PageRedirectElement> aRedirectAddresses) {
            if (!ValidateXmlContent()) {
                throw new MenuItemsValidationException(XmlContent);
            }
            // Only direct children of the root are read as top-level items; a root with no
            // WebMenuItem children leaves both dictionaries empty.
            var lWebMenuItems = XElement.Load(new StringReader(XmlContent))
                .Elements(MenuXMLConsts.WebMenuItem.RootName)
                .Select(p => p);
            if (lWebMenuItems != null) {
                System.Collections.ObjectModel.Collection<WebMenuItem> lBaseMenuItems = null;
                foreach (var lItem in lWebMenuItems) {
                    // Each top-level item gets its own one-element collection as its dictionary
                    // value.
                    lBaseMenuItems = new System.Collections.ObjectModel.Collection<WebMenuItem>();
                    var lFirstWebMenuItem = ParseWebMenuItem(lItem);
                    lBaseMenuItems.Add(lFirstWebMenuItem);
                    // Add throws ArgumentException when two top-level items share the same text,
                    // and ArgumentNullException when the text is null. Entries added before the
                    // throw stay in the caller's dictionaries.
                    aWebMenuItems.Add(lFirstWebMenuItem.ApplicationName, lBaseMenuItems);

                    // This loop covers only the item just added; the recursive walk reaches its
                    // whole subtree.
                    foreach (var itemChild in lBaseMenuItems) {
                        PopulateRedirectAddresses(aRedirectAddresses, itemChild, lFirstWebMenuItem.ApplicationName);
                    }
                }
            }
            else
                throw new MenuItemsValidationException(XmlContent);
        }

        /// <summary>
        /// Depth-first walk that sets every item's ApplicationName to the top-level name and
        /// registers each item that has a URL under its Id. Items without a URL get no entry, but
        /// their children are still visited.
        /// </summary>
        private void PopulateRedirectAddresses(Dictionary<Guid, PageRedirectElement> a_Addresses, WebMenuItem a_Item, string a_strAppName) {
            a_Item.ApplicationName = a_strAppName;
            // Ids come from Guid.NewGuid per item, so keys within one load do not repeat in
            // practice.
            if (a_Item.Url != null) {
                // The handler address stored is the item's own HandlerAddress; null when the
                // item gives none.
                a_Addresses.Add(a_Item.Id, new PageRedirectElement(a_Item.Url, a_Item.ApplicationName, a_Item.HandlerAddress));
            }

            if (a_Item.ChildItems != null && a_Item.ChildItems.Count > 0) {
                foreach (var itemChild in a_Item.ChildItems.Select(item => item)) {
                    PopulateRedirectAddresses(a_Addresses, itemChild, a_strAppName);
                }
            }
        }
    }
}
