/*
 * Displays a single image inside a centered container. Its URL is chosen at pre-render time from
 * one of three sources: server-generated base64 content, a direct path, or an attachment id. The
 * constructor copies the image settings from the definition. FillControlCollection then applies
 * CSS, size and centering and adds the inner Image as the only child. OnPreRender sets the image
 * URL before the base pre-render runs, and the settings are also reported in the control-tree
 * record.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.Framework.Mvc.Security;
using VTS2.Base.Data;
using RentaRel.BusinessPlatform.Common.Serialization;
using System;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(ImageDefinition))]
    public class WebImageControl : WebBinaryBaseControl, IImageControl
    {
        public VtsPathWrapper ImagePath { get; set; }
        public VtsPathWrapper ImageName { get; set; }        
        public DynamicValue<string> ImageWidth { get; set; }
        public DynamicValue<string> ImageHeight { get; set; }
        public Guid? ImageId { get; set; }
        public ImageSource ImageSource { get; set; }

        /// <summary>
        /// The inner image that actually renders; its client id, visibility and URL are all driven
        /// through this field.
        /// </summary>
        private readonly Image m_iImageToDisplay = new Image();
        public WebImageControl(ImageDefinition boFieldImage) : base(boFieldImage, boFieldImage.ImagePath, boFieldImage.ImageName, boFieldImage.ParentResolver, boFieldImage.ParentInitialResolver)
        {
            // The path is rewrapped from its DataSource instead of reusing the definition's
            // wrapper, and a missing path stays null.
            ImagePath = boFieldImage.ImagePath != null ? new VtsPathWrapper(boFieldImage.ImagePath.DataSource) : null;
            ImageName = boFieldImage.ImageName;
            ImageWidth = boFieldImage.ImageWidth;
            ImageHeight = boFieldImage.ImageHeight;
            ImageSource = boFieldImage.ImageSource;
            ImageId = boFieldImage.ImageId;
        }

        /// <summary>
        /// Validation and client code target the inner image rather than the container.
        /// </summary>
        public override string ValidClientId => m_iImageToDisplay.ClientID;

        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, m_iImageToDisplay);
        }

        protected override void FillControlCollection()
        {
            // The class is reset to CSS_DD first and configured Styles are appended after a space,
            // so Styles "wide" gives "CSS_DD wide".
            CssClass = "CSS_DD";
            if (!DynamicValue.IsNullOrEmpty(Styles))
            {
                CssClass = (CssClass ?? "") + " " + Styles.GetValue(this);
            }

            // Width and height accept any string Unit.Parse understands, such as "120px" or "50%".
            // An empty value leaves that dimension of the image unset.
            string widthToSet = DynamicValue.GetValueOrDefault(ImageWidth, this);
            string heightToSet = DynamicValue.GetValueOrDefault(ImageHeight, this);
            if (!string.IsNullOrEmpty(widthToSet))
            {
                m_iImageToDisplay.Width = Unit.Parse(widthToSet);
            }
            if (!string.IsNullOrEmpty(heightToSet))
            {
                m_iImageToDisplay.Height = Unit.Parse(heightToSet);
            }
            // Auto side margins plus centered text place the image in the middle of the container.
            Style.Add("margin-left", "auto");
            Style.Add("margin-right", "auto");
            Style.Add("text-align", "center");
            Controls.Add(m_iImageToDisplay);
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            // The branches are tried in order, so Base64 wins over a path and a path wins over an
            // attachment id. If none applies, the URL is left as it was.
            if (ImageSource == ImageSource.Base64)
            {
                // Obraz został wygenerowany z base64 na serwerze
                m_iImageToDisplay.ImageUrl = UrlEncryptor.EncryptUrl(GenerateSrc());
            }
            else if (!string.IsNullOrEmpty(ImagePath?.DataSource))
            {
                // Obraz jest wpisany bezpośrednio w ścieżce
                m_iImageToDisplay.ImageUrl = Page.ResolveClientUrl(ImagePath?.DataSource);
            }
            else if (ImageId.HasValue)
            {
                // Obraz należy do załączników
                m_iImageToDisplay.ImageUrl = WebUtility.GetVirtualPathForImageId(ImageId.Value);
            }
            // The base pre-render runs only after the URL has been chosen.
            base.OnPreRender(e);
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> referencedPaths)
        {
            DataRecord res = base.GetCtlTreeRecord(referencedPaths);

            // Values are supplied as delegates that read the current settings when invoked.
            FillCtlTree(res, referencedPaths, new Dictionary<string, System.Func<object>>
            {
                {"ImagePath", () => ImagePath?.DataSource},
                {"ImageName", () => ImageName?.DataSource},
                {"ImageWidth", () => ImageWidth?.GetValue(this)},
                {"ImageHeight", () => ImageHeight?.GetValue(this)},
                {"ImageSource", () => ImageSource.ToString()},
            });

            return res;
        }
    }
}
