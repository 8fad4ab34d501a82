/*
 * Shows stored binary data inside an iframe. The iframe's source is the preview URL built by the
 * base class, with an EmptyText parameter appended, and it is encrypted before rendering. The base
 * class's image list is replaced with common image extensions, so those files get the image flag.
 * EmptyText falls back to the localized "empty" text when the definition supplies none.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Formatters;
using System.Web.UI;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.Framework.Mvc.Security;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(BinaryDataViewerDefinition))]
    public class WebBinaryControl : WebBinaryBaseControl, IBinaryControl
    {
        public override string ValidClientId => content.ClientID;

        public BinaryDataViewerDefinition Definition => (BinaryDataViewerDefinition)base.Definition;

        private readonly System.Web.UI.WebControls.Literal content = new System.Web.UI.WebControls.Literal();


        /// <summary>
        /// A new list is built on each access. Entries are upper case with a leading dot because
        /// the base class compares them against the upper-cased extension from Path.GetExtension.
        /// </summary>
        protected override List<string> CheckBinaryImageExtension => new List<string>()
        {
            ".JPG",
            ".JPEG",
            ".JPE",
            ".BMP",
            ".GIF",
            ".PNG"
        };

        public WebBinaryControl(BinaryDataViewerDefinition a_definition) : base(a_definition, a_definition.BlobDataSource,
            a_definition.NameDataSource, a_definition.ParentResolver, a_definition.ParentInitialResolver)
        {
            ViewStateMode = ViewStateMode.Disabled;

            EmptyText = a_definition.EmptyText;

            // A missing or empty EmptyText is replaced here, so GenerateSrc and GetCtlTreeRecord
            // can call GetValue on it without a null check.
            if(EmptyText == null || EmptyText.IsNullOrEmpty())
            {
                EmptyText = new ConstantValue<string>(Localization.Empty);
            }
        }

        protected override void FillControlCollection()
        {
            Controls.Add(content);
        }

        public DynamicValue<string> EmptyText { get; set; }

        protected override string GenerateSrc()
        {
            string url = base.GenerateSrc();
            // This is appended after the base class's optional "&img=true", so EmptyText is always
            // the last query parameter, added without encoding.
            url += "&EmptyText=" + EmptyText.GetValue(Form);
            return url;
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);

            // The URL is generated at pre-render, so it reflects the bound record's state at that
            // point rather than at construction.
            var src = GenerateSrc();
            
            var height = Definition.PreviewHeight.GetValueOrDefault(this);

            // The iframe id reuses the literal's ClientID, which is also what ValidClientId
            // returns. The height attribute is written only when the definition gives a non-null
            // preview height.
            content.Text = "<iframe id=" + content.ClientID +
                           " src=\"" + UrlEncryptor.EncryptUrl(src) +
                           "\" width=\"100%\" " + (height != null ? "height=\"" + height +"\"" : "") +
                           "></iframe>";
        }

        protected override DataRecord GetCtlTreeRecord(System.Collections.Generic.HashSet<string> a_referencedPaths)
        {
            var ctlRec = base.GetCtlTreeRecord(a_referencedPaths);
            // The lambdas are passed to FillCtlTree instead of values, so a value is read only if
            // that helper invokes it.
            FillCtlTree(ctlRec, a_referencedPaths, new Dictionary<string, Func<object>>
                {
                    {"BlobDataSource", () => BlobDataSource},
                    {"NameDataSource", () => NameDataSource},
                    {"EmptyText", () => EmptyText.GetValue(this)}
                });
            return ctlRec;
        }
    }
}
