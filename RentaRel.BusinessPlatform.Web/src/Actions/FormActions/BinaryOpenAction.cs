/*
 * Starts a browser download of a binary field shown on the form. If the binary value is absent, it
 * shows an info message and stops. Otherwise it resolves data sources for the file name, the
 * binary and the gzip flag, and determines a structure id and element id. With the new data
 * structures these come from the parent record, or from the download blob cache when the parent
 * record has no structure id or has modified fields. With the old structures they come from the
 * form's data source and the element id. The values are formatted into a download URL, which is
 * encrypted and opened by a DOM-ready script.
 */
using System.Web;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Forms.Web.Handlers;
using RentaRel.Framework.Mvc.Security;
using RentaRel.Framework.UserMessages;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Data.Types;
using VTS2.Profiles.VBP.Base;
using VTS2.Profiles.VBP.Base.Data;
using VTS2.Profiles.VBP.Data;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{

    public class BinaryOpenAction : FormAction<BinaryOpenActionData>
    {

        protected override void ExecuteAction()
        {
            if (Context.CallingControl.DataAccess.GetDescendant<object>(Context.CallingControl, Data.MappedPathBin, Context.CallingControl.ParentContainer) == null)
            {
                UserMessage.ShowInfo(Resources.Lang.Web.BrakPlikuDoPobrania);
                return;
            }

            var fileNameSource = Context.CallingControl.DataAccess.GetDataSourceRelativeToContext(Context.CallingControl, Data.MappedPathNameFromDatabase, Context.CallingControl.ParentContainer);
            var dataSource = Context.CallingControl.DataAccess.GetDataSourceRelativeToContext(Context.CallingControl, Data.MappedPathBin, Context.CallingControl.ParentContainer);
            // UnPackGzipFiles is converted to a string and resolved like a path. The resolved
            // object is later placed in the URL in its string form.
            var unPackGZip = Context.CallingControl.DataAccess.GetDataSourceRelativeToContext(Context.CallingControl, Data.UnPackGzipFiles.ToString(), Context.CallingControl.ParentContainer);

            object idStructure, id;

            if(Context.Form.UseNewDataStructures)
            {
                var elementDr = (DataRecord)Context.CallingControl.DataAccess.Element;
                PathResolver parentResolver;
                // The parent resolver is chosen by a shared prototype with the element's record.
                // The initial resolver is tried first, then the plain parent resolver, and a
                // record matching neither throws NotImplementedException.
                if(elementDr.TargetRecord.HasCommonProto(Data.ParentInitialResolver.OriginRec.TargetRecord))
                {
                    parentResolver = Data.ParentInitialResolver;
                }
                else if (elementDr.TargetRecord.HasCommonProto(Data.ParentResolver.OriginRec.TargetRecord))
                {
                    parentResolver = Data.ParentResolver;
                }
                else
                {
                    throw new System.NotImplementedException();
                }
                var parentDr = parentResolver.ResolveRecord(elementDr);
                var edmxRec = parentDr.RecordSpec.GetAnnotation<AEdmxRec>();
                idStructure = edmxRec?.StructureId;
                // Example: a parent record without an EDMX structure id, or one with any modified
                // field, takes the cached path. In that case the structure id becomes the cache
                // key and the id is returned by storing the blob. Otherwise the parent's "Id"
                // field is used.
                if(idStructure == null || parentDr.IsSomeFieldModified)
                {
                    idStructure = Download.CachedBlobKey;
                    // The cast throws for a value of another type, while a null field yields a
                    // null blob value.
                    var blobInstance = (Vts2BinaryInstance)elementDr.ResolveField(dataSource.InitialResolver);
                    var fileName = GetFileName(elementDr, fileNameSource);
                    id = Download.CachedBlobs.SetData(blobInstance?.Value, fileName, false);
                }
                else
                {
                    id = parentDr["Id"];
                }
            }
            else
            {
                idStructure = Context.Form.DataSource.GetValue(this).Id;
                id = GetId(Context.ElementId);
            }

            // The element and structure ids are inserted unencoded. Both data source paths are
            // URL-encoded and become null when their wrapper is null. The name from
            // GetFileNameFromUser and the gzip value are inserted as they are.
            var fileStreamUrl = string.Format("{0}?ElementID={1}&StructureID={2}&BlobDataSource={3}&DataSource={4}&DataSourceFromUser={5}&UnpackGZip={6}",
                Context.Form.DDMConfiguration.DownloadPageUrl, //coujemy na stronę śącą pliki
                id, //identyfikator elementu
                idStructure, //identyfikator struktury
                HttpUtility.UrlEncode(dataSource?.DataSource), //źródło danych
                HttpUtility.UrlEncode(fileNameSource?.DataSource), //źródło danych
                GetFileNameFromUser(),
                unPackGZip);
            // The whole URL is encrypted before it is embedded in the script, so its parameters
            // never appear in plain text on the page.
            PageHelper.AddDomReady(Context.CurrentPage, "BeginDownloadBinaryFile", $"VBP.DownloadFile('{UrlEncryptor.EncryptUrl(fileStreamUrl)}')");
        }

        /// <summary>
        /// A FileNameDv of any kind other than a data-structure path constant is evaluated and its
        /// value is the file name. For a path constant, the name field is read from the element
        /// record and converted to a string.
        /// </summary>
        private string GetFileName(DataRecord elementDr, VtsPathWrapper fileNameSource)
        {
            if(!(Data.FileNameDv is Forms.DynamicValues.DataStructurePathConstantValue))
            {
                return Data.FileNameDv.GetValue(this);
            }
            return System.Convert.ToString(elementDr.ResolveField(fileNameSource.InitialResolver));
        }

        /// <summary>
        /// Uses the same test as GetFileName but returns an empty string for a path constant.
        /// DataSourceFromUser therefore carries a value only when the name is not a path.
        /// </summary>
        private string GetFileNameFromUser()
        {
            if(!(Data.FileNameDv is Forms.DynamicValues.DataStructurePathConstantValue))
            {
                return Data.FileNameDv.GetValue(this);
            }
            return string.Empty;
        }

    }
}
