/*
 * Builds the preview-handler URL for a form control that shows stored binary data. In the new data
 * structures it takes the structure id, element id and blob source from whichever resolver shares
 * a prototype with the bound record. Otherwise it reads them from the form's data source. The file
 * name and extension come from the name data source, and an image flag is added when the
 * upper-cased extension is in the subclass's list. File names are cleaned by a shared regex that
 * turns each run of whitespace, invalid file-name characters and dots into a single underscore.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using VTS2.Base.Data;
using VTS2.Profiles.VBP.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    public abstract class WebBinaryBaseControl : WebBaseControl
    {
        /// <summary>
        /// The character class holds whitespace, every character from Path.GetInvalidFileNameChars
        /// and the dot, repeated one or more times, so a whole run becomes one "_"; for example "my
        /// report.v2" gives "my_report_v2".
        /// </summary>
        protected static readonly  Regex m_filteringPattern = new Regex($"[\\s{new string(Path.GetInvalidFileNameChars().ToArray())}\\.]{{1,}}", RegexOptions.None);


        /// <summary>
        /// Empty unless a subclass overrides it, so by default no extension marks the file as an
        /// image; entries must be upper case with the leading dot to match the check in
        /// GenerateSrc.
        /// </summary>
        protected virtual List<string> CheckBinaryImageExtension { get; private set; } = new List<string>();

        public WebBinaryBaseControl(ControlDefinition a_definition, VtsPathWrapper a_blobDataSource,
            VtsPathWrapper a_nameDataSource, PathResolver a_parentResolver, PathResolver a_parentInitialResolver) : base(
            a_definition)
        {
            BlobDataSource = a_blobDataSource;
            NameDataSource = a_nameDataSource;
            ParentResolver = a_parentResolver;
            ParentInitialResolver = a_parentInitialResolver;
        }
        public VtsPathWrapper BlobDataSource { get; set; }

        public VtsPathWrapper NameDataSource { get; set; }

        public PathResolver ParentResolver { get; set; }

        public PathResolver ParentInitialResolver { get; set; }

        protected virtual string GenerateSrc()
        {
            object dataModuleVersionId;
            object elementId;
            string blobDataSource;

            if (Form.UseNewDataStructures)
            {
                var rec = (DataRecord)DataAccess.Element;
                PathResolver pathResolver;
                // The initial resolver is tried first; the parent resolver is used only when the
                // record shares no prototype with the initial resolver's origin, and a record
                // matching neither throws NotSupportedException.
                if (rec.TargetRecord.HasCommonProto(ParentInitialResolver.OriginRec.TargetRecord))
                {
                    pathResolver = ParentInitialResolver;
                }
                else
                if (rec.TargetRecord.HasCommonProto(ParentResolver.OriginRec.TargetRecord))
                {
                    pathResolver = ParentResolver;
                }
                else
                {
                    throw new NotSupportedException();
                }
                var resolved =pathResolver.ResolveRecord(rec);
                // When the record cannot be resolved, the URL gets Guid.Empty as structure id and
                // -1 as element id instead of failing.
                dataModuleVersionId = resolved?.RecordSpec.GetAnnotation<AEdmxRec>()?.StructureId ?? Guid.Empty;
                elementId = resolved != null ? resolved["Id"] : (object)(-1);
                // Only the last element of the blob path goes into the URL.
                blobDataSource = BlobDataSource.Path.LastElement;
            }
            else
            {
                //old form structure
                dataModuleVersionId = Form.DataSource.GetValue(Form).Id;
                elementId = Form.DataAccess.Element.Id;

                // The null-conditional leaves the blob source null when no data source is found
                // relative to this control's context.
                blobDataSource = DataAccess.GetDataSourceRelativeToContext(this, BlobDataSource, ParentContainer)?.DataSource;
            }
            var appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');

            string extension = String.Empty;
            string fileName = String.Empty;

            var nameVts = DataAccess.GetDataSourceRelativeToContext(this, NameDataSource, ParentContainer);
            string blobName = DataAccess.GetDescendant<string>(this, nameVts, ParentContainer);

            // With no name, extension and fileName stay empty, so the URL has no file-name segment
            // and the image check runs against an empty extension.
            if (!string.IsNullOrEmpty(blobName))
            {
                extension = Path.GetExtension(blobName);
                fileName = FilterFileName(Path.GetFileNameWithoutExtension(blobName));
            }

            // Path.GetExtension keeps the dot, so "photo.png" gives ".PNG" for the lookup.
            var isImage = CheckBinaryImageExtension.Contains(extension.ToUpper());
            // appPath has its trailing slash trimmed, so a root path "/" adds nothing; with
            // appPath "/app", handler "/Preview/" and name "a b.png" the URL starts
            // "~/app/Preview/a_b.png?StructureId=". Values are inserted as they are.
            var url = String.Format("~{0}{4}{1}{2}?StructureId={3}&BlobDataSource={5}&ElementId={6}", appPath, fileName, extension,
                dataModuleVersionId, Form.DDMConfiguration.PreviewHandlerUrl, blobDataSource,  elementId);
            if (isImage)
            {
                url += "&img=true";
            }

            return url;
        }


        protected static string FilterFileName(string a_filename)
        {
            return m_filteringPattern.Replace(a_filename, "_");
        }
    }
}
