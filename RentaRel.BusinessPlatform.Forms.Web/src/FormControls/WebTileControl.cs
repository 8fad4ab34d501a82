/*
 * Renders a clickable tile. The control is written as an anchor element, and its content panel
 * holds an optional icon image followed by main and info text panels. FillControlCollection builds
 * that content from the tile definition and sets the href last through GenerateAddress.
 * GenerateAddress either returns a plain link or asks AddressBuilder to turn a version server id
 * into a list or form navigation link. GetCtlTreeRecord exposes the same definition values for the
 * control tree.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.Framework.Mvc.Security;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(TileControlDefinition))]
    public class WebTileControl : WebBinaryBaseControl
    {
        /// <summary>
        /// Single container for the icon and the texts. FillControlCollection adds it to the tile
        /// first and then fills it, so the icon comes before the main text, which comes before the
        /// info text.
        /// </summary>
        private readonly Panel _contentPanel = new Panel()
        {
            CssClass = "a-box-content"
        };

        private readonly ITileControlDefinition _definition;

        public WebTileControl(TileControlDefinition definition)
            : base(definition, definition.Icon, definition.IconName, definition.ParentResolver, definition.ParentInitialResolver)
        {
            _definition = definition;
        }

        /// <summary>
        /// The client id is the anchor's own ClientID, since the tile has no inner input control.
        /// </summary>
        public override string ValidClientId 
        { 
            get { return this.ClientID; }
        }

        /// <summary>
        /// Rendering as an anchor lets the href attribute set in FillControlCollection turn the
        /// whole tile into a link.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.A; }
        }

        protected override void FillControlCollection()
        {
            string styles = _definition.Styles.GetValueOrDefault(this);
            // Custom styles are appended to the base class. For example, styles "wide red" yield
            // "a-box wide red", and an empty value leaves just "a-box".
            this.CssClass = string.IsNullOrEmpty(styles) ? "a-box" : "a-box " + styles;

            Controls.Add(_contentPanel);

            string iconUrl = null;

            // Icon sources are tried in a fixed order: a database image through the generated,
            // encrypted source URL, then an explicit data source path resolved relative to the
            // page, then a stored image id mapped to its virtual path. If none applies, no image
            // is added.
            if (_definition.IconSource == ImageSource.Database)
            {
                iconUrl = GenerateSrc().EncryptUrl();
            }
            else if (!string.IsNullOrEmpty(_definition.Icon?.DataSource))
            {
                iconUrl = Page.ResolveClientUrl(_definition.Icon?.DataSource);
            }
            else if (_definition.IconId != null)
            {
                iconUrl = WebUtility.GetVirtualPathForImageId(_definition.IconId.Value);
            }

            if (!string.IsNullOrEmpty(iconUrl))
            {
                Image img = new Image()
                {
                    ImageUrl = iconUrl
                };

                // Width and height are optional strings parsed as ASP.NET units, such as "48px" or
                // "50%"; an empty value leaves the image's own size.
                string imgWidth = _definition.IconWidth.GetValueOrDefault(this);
                if (!string.IsNullOrEmpty(imgWidth))
                {
                    img.Width = Unit.Parse(imgWidth);
                }

                string imgHeight = _definition.IconHeight.GetValueOrDefault(this);
                if (!string.IsNullOrEmpty(imgHeight))
                {
                    img.Height = Unit.Parse(imgHeight);
                }

                _contentPanel.Controls.Add(img);
            }

            AddControl(_definition.MainText, "a-main-text");
            AddControl(_definition.InfoText, "a-info-text");

            // The href is set after the content. GenerateAddress falls back to "javascript:", so
            // the anchor keeps an href but does not navigate.
            this.Attributes["href"] = GenerateAddress();
        }

        private string GenerateAddress()
        {
            // A link is produced only when the chosen LinkKind has a matching non-empty value. A
            // Simple kind with an empty link falls through to the "javascript:" placeholder.
            if (_definition.LinkKind == LinkKind.Simple && !_definition.SimpleLink.IsNullOrEmpty())
            {
                return _definition.SimpleLink.GetValue(this);
            }

            if (_definition.LinkKind == LinkKind.VersionServer && !_definition.VersionServerLink.IsNullOrEmpty())
            {
                RentaRel.VersionServer.VersionId versionId = _definition.VersionServerLink.GetValue(this);
                // AddressBuilder returns null for version types other than list or form, which
                // also ends in the placeholder.
                return AddressBuilder.GenerateAddress(Form, versionId) ?? "javascript:";
            }

            return "javascript:";
        }

        /// <summary>
        /// Text is added as a literal HTML-encoded, so markup in the value shows as text.
        /// </summary>
        private void AddControl(DynamicValue<string> dynamicValue, string style = null)
        {
            if (!dynamicValue.IsNullOrEmpty())
            {
                string controlText = dynamicValue.GetValue(this);
                _contentPanel.Controls.Add(new Panel()
                {
                    Controls = { new LiteralControl(HttpUtility.HtmlEncode(controlText)) },
                    CssClass =  style
                });
            }
        }

        /// <summary>
        /// Each entry is a delegate, so a value such as the resolved SimpleLink is computed only
        /// when FillCtlTree invokes it. The null-conditional calls turn an unset dynamic value into
        /// null.
        /// </summary>
        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            DataRecord record = base.GetCtlTreeRecord(a_referencedPaths);

            FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>()
            {
                { nameof(_definition.LinkKind), () => _definition.LinkKind.ToString() },
                { nameof(_definition.SimpleLink), () => _definition.SimpleLink?.GetValue(this) },
                { nameof(_definition.VersionServerLink), () => _definition.VersionServerLink?.GetValue(this)?.Id },
                { nameof(_definition.MainText), () => _definition.MainText?.GetValue(this) },
                { nameof(_definition.InfoText), () => _definition.InfoText?.GetValue(this) },
                { nameof(_definition.Icon), () => _definition.Icon?.DataSource },
                { nameof(_definition.IconId), () => _definition.IconId },
                { nameof(_definition.IconName), () => _definition.IconName.DataSource },
                { nameof(_definition.IconWidth), () => _definition.IconWidth?.GetValue(this) },
                { nameof(_definition.IconHeight), () => _definition.IconHeight?.GetValue(this) },
                { nameof(_definition.IconSource), () => _definition.IconSource.ToString() }
            });

            return record;
        }
    }

    internal static class AddressBuilder
    {
        /// <summary>
        /// The version's Type string picks the navigation kind. A list link carries only the list
        /// id, while a form link also carries the element id of the current form's data access.
        /// </summary>
        public static string GenerateAddress(WebMainForm form, RentaRel.VersionServer.VersionId versionId)
        {
            var vSVersion = RentaRel.Framework.ObjectBuilder.GetInstance<RentaRel.VersionServer.IVersionServerService>().GetVersion(versionId.Id);

            switch (vSVersion.Type)
            {
                case "list":
                    return BuildAddress(new ListNavigationData()
                    {
                        ListId = versionId
                    });
                case "form":
                    return BuildAddress(new FormNavigationData()
                    {
                        FormId = versionId,
                        ElementId = form.DataAccess.Element.Id
                    });
                default:
                    return null;
            }
        }

        /// <summary>
        /// The builder is resolved per navigation data type, so list and form links each use their
        /// own registered IAddressBuilder implementation.
        /// </summary>
        private static string BuildAddress<T>(T navigationData) where T : EventArgNavigation
        {
            var addressBuilder = RentaRel.Framework.ObjectBuilder.GetInstance<IAddressBuilder<T>>();
            return addressBuilder.GenerateLink(navigationData);
        }
    }
}
