/*
 * Starts a browser download of a file stored in a data element's binary field. OpenDocumentParams
 * carries the element, structure, field paths and page. The OpenDocument constructor does all the
 * work: it loads the element and checks that the binary field and the file name are present. It
 * then registers page scripts that redirect to an encrypted download-page URL one second after the
 * document is ready.
 */
using System;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.Configuration;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Mvc.Security;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.Utility
{
	using Web = RentaRel.BusinessPlatform.Web.Resources.Lang.Web;

	public class OpenDocumentParams: IOpenDocumentParams
	{
		public int? ElementID { get; set; }
		public Guid StructureID { get; set; }
		public Page Page { get; set; }
		public string PathBin { get; set; }
		public string PathNameFromDatabase { get; set; }
		public string PathNameFromUser { get; set; }
	}

	public class OpenDocument
    {
		public OpenDocument(IOpenDocumentParams a_oParams)
		{
			int? elementId = a_oParams.ElementID;
			Guid structureId = a_oParams.StructureID;
            string pathBin = a_oParams.PathBin;
			string pathNameFromDatabase = a_oParams.PathNameFromDatabase;

			string pathNameFromUser = a_oParams.PathNameFromUser;
            Page page = a_oParams.Page;

			var binFileDataSource = pathBin;
            var dataElement = DmHelper.GetDataElement(structureId, elementId);
            var blobData = dataElement.Get(binFileDataSource);

            // dataSource starts as a placeholder object, so when neither name path is given it
            // stays non-null and the name check below passes.
            var dataSource = new object();
            if (pathNameFromDatabase != null)
            {
                dataSource = dataElement.Get(pathNameFromDatabase);
            }
            else if (pathNameFromUser != null)
            {
                dataSource = pathNameFromUser;
            }
			if (blobData == null)
			{
				UserMessage.ShowWarning(Web.PoleBinarneZawierajaceTrescPlikuJestPuste, string.Empty);
				return;
			}
			if (dataSource == null)
			{
				UserMessage.ShowWarning(Web.PoleTekstoweZawierajaceTrescPlikuJestPuste, string.Empty);
				return;
			}
			// The query carries the element, the structure and the field paths as given, not the
			// values read above; those values serve only the empty checks.
			string url = string.Format("{0}?ElementID={1}&StructureID={2}&BlobDataSource={3}&DataSource={4}&DataSourceFromUser={5}",
                                       ObjectBuilder.GetInstance<IFormsWebConfiguration>().DownloadPageUrl, elementId, structureId, pathBin,
                                       pathNameFromDatabase, pathNameFromUser);

		    var encryptedUrl = UrlEncryptor.EncryptUrl(url);
		    // The script first defines beginDownloadBinaryFile and then schedules it; both scripts
		    // are registered under fixed keys on the page type.
		    string strmethod = string.Format(@"function beginDownloadBinaryFile() {{ location.href = '{0}'; }}", encryptedUrl);

            ClientScriptProxy.Current.RegisterClientScriptBlock(page, page.GetType(), "BeginDownloadBinaryFile", strmethod, true);
			string strCallOnload = @"$(document).ready(function(){ setTimeout(""beginDownloadBinaryFile()"", 1000); });";
			ClientScriptProxy.Current.RegisterStartupScript(page, page.GetType(), "ShowDownloadBinaryFile", strCallOnload, true);

		}
    }
}
