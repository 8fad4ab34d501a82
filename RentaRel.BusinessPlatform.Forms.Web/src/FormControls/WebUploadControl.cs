/*
 * Provides a single-file upload form control that binds a file's bytes to one data field and its
 * name to another. A posted file is put into the form's temporary cache once per request
 * (SaveOnPostback) and written straight into both fields. ValidateControl then checks the file's
 * name length, size, name, extension list and content signature, and stores the verdict in
 * m_isValid. Form events then write or clear the fields and drop the cache entry during save, or
 * after a failed validation. At PreRenderComplete the inner control is set up from the bound or
 * cached data, either as an empty upload panel or as a named file with a download link.
 */
using FileSignatures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services.Description;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Securiy;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Data;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.Cache;
using RentaRel.BusinessPlatform.Forms.Web.Controls;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.Handlers;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.Framework.Base;
using RentaRel.Framework.Mvc.Security;
using VTS2.Base.Data;
using VTS2.Base.Data.Types;



namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	/// <summary>
	/// Upload control built from a FileUploaderDefinition. State lives in the ViewState InstanceId,
	/// the form cache and per-request flags.
	/// </summary>
	[ControlDefinition(typeof(FileUploaderDefinition))]
	public class WebUploadControl : DataBoundControl<FileUploaderControl>, IUploadControl, IStyleProvider
	{
		/// <summary>
		/// Dynamic visibility of the change button; GetButtonVisibility turns null or EmptyValue
		/// into null.
		/// </summary>
		public DynamicValue<bool> IsChangeButtonVisible { get; set; }

		public DynamicValue<bool> IsDeleteButtonVisible { get; set; }

		public List<AdditionalFieldValidator> AddValidations { get; set; }

		/// <summary>
		/// Path of the field that receives the file bytes; DataSource receives the file name.
		/// </summary>
		public VtsPathWrapper BlobDataSource { get; set; }

		/// <summary>
		/// Allowed extensions separated by ';', ',' or space, with or without dots; empty disables
		/// every extension and content check.
		/// </summary>
		public string FileExtensions { get; set; }

		/// <summary>
		/// Limit in bytes; zero or less disables the server size check and the client script.
		/// </summary>
		public long MaxFileSize { get; set; }

		public bool ShowFileName { get; set; }

		public int TabOrder { get; set; }

		/// <summary>
		/// Keyed by every distinct extension FileSignatures reports; ValidateControl uses only the
		/// keys, to decide which extensions get a content signature check.
		/// </summary>
		private static readonly Dictionary<string, string[]> CorrectExtensions;

		/// <summary>
		/// Verdict of the last ValidateControl; OnFormDataValidationCompleted clears the fields and
		/// cache when it is false.
		/// </summary>
		private bool m_isValid;

		/// <summary>
		/// Set once the posted file has been written to the bound fields, so SaveToCache and
		/// OnFormDataSaving don't write it again.
		/// </summary>
		private bool m_isSaved;

		private string m_uploaderUniqueId;

		/// <summary>
		/// UniqueID of the inner file input, fetched on first use; it is the key into
		/// Request.Files.
		/// </summary>
		private string UploaderUniqueId
		{
			get
			{
				if (string.IsNullOrEmpty(this.m_uploaderUniqueId))
				{
					this.m_uploaderUniqueId = this.InnerCtl.GetInnerControl().UniqueID;
				}
				return this.m_uploaderUniqueId;
			}
		}

		public new FileUploaderDefinition Definition
		{
			get
			{
				return (FileUploaderDefinition)base.Definition;
			}
		}

		/// <summary>
		/// Builds CorrectExtensions: "jpg" maps to {jpg, jpe, jpeg, jfif}, "tif" to {tif, tiff},
		/// and any other extension X to {X}. Distinct is needed because ToDictionary throws on a
		/// duplicate key and several formats may share an extension.
		/// </summary>
		static WebUploadControl()
		{
			Dictionary<string, string[]> predefinedExtensions = new Dictionary<string, string[]>
			{
				{
					"jpg",
					new string[]
					{
						"jpg",
						"jpe",
						"jpeg",
						"jfif"
					}
				},
				{
					"tif",
					new string[]
					{
						"tif",
						"tiff"
					}
				}
			};
			WebUploadControl.CorrectExtensions = FileFormatLocator.GetFormats().Select((FileFormat format) => format.Extension).Distinct().ToDictionary((string extension) => extension, delegate(string extension)
			{
				string[] result;
				if (!predefinedExtensions.TryGetValue(extension, out result))
				{
					return new string[]
					{
						extension
					};
				}
				return result;
			});
		}

		public WebUploadControl(FileUploaderDefinition a_boFileUploader) : base(a_boFileUploader)
		{
            BlobDataSource = a_boFileUploader.BlobDataSource;
            FileExtensions = a_boFileUploader.FileExtensions;
            MaxFileSize = a_boFileUploader.MaxFileSize;
            ShowFileName = a_boFileUploader.ShowFileName;
            TabOrder = a_boFileUploader.TabOrder;
            AddValidations = a_boFileUploader.AddValidations;
            IsDeleteButtonVisible = a_boFileUploader.IsDeleteButtonVisible;
            IsChangeButtonVisible = a_boFileUploader.IsChangeButtonVisible;
		}

        /// <summary>
        /// Created on first read and kept in ViewState, so the same id keys the form cache across
        /// postbacks.
        /// </summary>
        public Guid InstanceId
		{
			get
			{
				return (Guid)(this.ViewState["InstanceId"] ?? (this.ViewState["InstanceId"] = Guid.NewGuid()));
			}
		}

		/// <summary>
		/// True when the request carries a file part for this input with content, or, once cached,
		/// a zero-length part that still has a name.
		/// </summary>
		private bool ActualFileInRequest
		{
			get
			{
				HttpPostedFile file = this.Page.Request.Files[this.UploaderUniqueId];
				return file != null && (file.ContentLength > 0 || (this.m_alreadySavedToCache && !string.IsNullOrEmpty(file.FileName)));
			}
		}

		/// <summary>
		/// Uses the cached file name when the posted part has no name; Path.GetFileName strips any
		/// client-side directory. Null when there is no file part.
		/// </summary>
		private string ActualFileName
		{
			get
			{
				HttpPostedFile file = this.Page.Request.Files[this.UploaderUniqueId];
				if (file != null)
				{
					return Path.GetFileName(string.IsNullOrEmpty(file.FileName) ? this.LoadFromCache().FileName : file.FileName);
				}
				return null;
			}
		}

		/// <summary>
		/// Name recorded by PrepareFileUploaderControl; OnFormDataValidationCompleted compares it
		/// with the bound name.
		/// </summary>
		private string SavedOrCachedFileName { get; set; }

		/// <summary>
		/// Builds the download page URL. With new data structures, the structure id comes from the
		/// parent record's annotation. If there is none, or the parent has modified fields, the
		/// blob is placed in the download handler's cache and its key stands in for both ids.
		/// Otherwise the ids come from the form data source and element.
		/// </summary>
		private string GetLink()
		{
			object structureId, elementId;
			string dataSource, blobDataSource;
			if (Form.UseNewDataStructures)
			{
				DataRecord thisRecord = (DataRecord)DataAccess.Element;
				DataRecord parentRecord = ((DataBoundControlDefinition)this.Definition).ParentResolver.ResolveRecord(thisRecord, null);

				structureId = parentRecord?.RecordSpec.GetAnnotation<VTS2.Profiles.VBP.Data.AEdmxRec>()?.StructureId;
				dataSource = DataSource.Path.LastElement;
				blobDataSource = this.BlobDataSource.Path.LastElement;

				if (structureId == null || parentRecord.IsSomeFieldModified)
				{
					structureId = Web.Handlers.Download.CachedBlobKey;
					Vts2BinaryInstance fileContent = (Vts2BinaryInstance)thisRecord.ResolveField(this.BlobDataSource.Resolver);
					string fileName = thisRecord.ResolveField(DataSource.Resolver) as string;
					elementId = Web.Handlers.Download.CachedBlobs.SetData(fileContent?.Value, fileName, true);
				}
				else elementId = parentRecord["Id"];
			}
			else
			{
				structureId = Form.DataSource.GetValue(this).Id;
				elementId = Form.DataAccess.Element.Id;
				dataSource = this.DataAccess.GetDataSourceRelativeToContext(this, this.DataSource.DataSource, this.ParentContainer);
				blobDataSource = this.DataAccess.GetDataSourceRelativeToContext(this, this.BlobDataSource, this.ParentContainer).DataSource;
			}

			string link = string.Format("{0}?StructureId={1}&ElementId={2}&DataSource={3}&BlobDataSource={4}", Form.DDMConfiguration.DownloadPageUrl, structureId, elementId, dataSource, blobDataSource);

			return link;
		}

		protected override void RegisterCustomEvents()
		{
			CustomEventsUtility.RegisterCustomEvents(this.InnerCtl.GetInnerControl(), this.CustomEvents);
		}

		protected override bool AddCustomAttributeCondition()
		{
			return this.InnerCtl.GetInnerControl() != null;
		}

		public override void InnerAddCustomAttributes(string a_key, string a_value)
		{
			this.InnerCtl.GetInnerControl().Attributes.Add(a_key, a_value);
		}

		public override string ValidClientId
		{
			get
			{
				return this.InnerCtl.InputId;
			}
		}

		protected internal override object FieldCurrentValue
		{
			get
			{
				return null;
			}
		}

		protected override void SetControlsReadOnly()
		{
			base.SetControlsReadOnly();
			this.InnerCtl.SetControlsReadOnly();
		}

		protected override void InitializeInnerControl()
		{
		}

		/// <summary>
		/// The input and link are always tab stops; each button is added only when it has a client
		/// id and its visibility evaluates true (true by default).
		/// </summary>
		public override List<string> GetTabOrderSortedControlIds()
		{
			var tabIndexableControldIds = new List<string>
			{
				InnerCtl.InputId,
                InnerCtl.LinkClientId
			};

            if (!string.IsNullOrEmpty(InnerCtl.ChangeButton.ClientID) && IsChangeButtonVisible.GetValueOrDefault(this, true))
            {
                tabIndexableControldIds.Add(InnerCtl.ChangeButton.ClientID);
            }

            if (!string.IsNullOrEmpty(InnerCtl.DeleteButton.ClientID) && IsDeleteButtonVisible.GetValueOrDefault(this, true))
            {
                tabIndexableControldIds.Add(InnerCtl.DeleteButton.ClientID);
            }

			return tabIndexableControldIds;
		}

		/// <summary>
		/// Empty: the value is shown by PrepareFileUploaderControl and written by the two-argument
		/// Save.
		/// </summary>
		protected override void DisplayValue(object a_oValue)
		{
		}

		protected internal override void Save()
		{
		}

		/// <summary>
		/// Refuses asynchronous containers by throwing, then registers with the form and hooks the
		/// saving, validation and saved events.
		/// </summary>
		protected override void OnInit(EventArgs a_e)
		{
			base.OnInit(a_e);
            if (ParentContainer.IsAsynchronous)
            {
                throw new FormControlException(string.Format(Resources.Lang.FormsWeb.KontrolkaWyboru0PlikuNieMozeBycOsadzonaWKontenerzeAsynchronicznym, this.Name), this);
            }

            Form.ConnectFileUploader(this);
			Form.DataSaving += this.OnFormDataSaving;
			Form.DataValidationCompleted += this.OnFormDataValidationCompleted;
			Form.DataSaved += this.FormOnDataSaved;
            this.InnerCtl.ToolTip = GetTooltipText();
		}

		/// <summary>
		/// Unhooks the saving and validation handlers after a save, so they don't act on later form
		/// events.
		/// </summary>
		private void FormOnDataSaved(object a_sender, DataSavedEventArgs a_dataSavedEventArgs)
		{
			Form.DataSaving -= this.OnFormDataSaving;
			Form.DataValidationCompleted -= this.OnFormDataValidationCompleted;
		}

		/// <summary>
		/// Acts only when validation produced errors. A null bound name with a displayed name
		/// reports the file as not deleted; a bound name that differs from it reports a failed
		/// save. If this control itself failed, the cache entry is dropped and both fields are
		/// cleared.
		/// </summary>
		private void OnFormDataValidationCompleted(object a_sender, DataValidatedEventArgs a_e)
		{
			if (a_e.ErrorList.Count == 0)
			{
				return;
			}
			object savedData = this.DataAccess.GetDescendant<object>(this, this.DataAccess.GetDataSourceRelativeToContext(this, this.DataSource, this.ParentContainer), null);
			string errorMessage = string.Empty;
			if (savedData == null && !string.IsNullOrEmpty(SavedOrCachedFileName))
			{
				errorMessage = string.Format(RentaRel.BusinessPlatform.Application.Contracts.Localization.File0IsNotDeleted, SavedOrCachedFileName);
			}
			if (savedData != null && !string.Equals((string)savedData, SavedOrCachedFileName))
			{
				errorMessage = string.Format(RentaRel.BusinessPlatform.Application.Contracts.Localization.FailedToSaveFile0, savedData);
			}
			if (!string.IsNullOrEmpty(errorMessage))
			{
				a_e.InfoList.Add(new ControlInfo(errorMessage, this.ClientID));
			}
			if (!m_isValid)
			{
				Form.Cache.DeleteFile(this.InstanceId);
				Save(null, null);
			}
		}

		/// <summary>
		/// A cached file is written (unless already written) and its cache entry removed. Without
		/// one, an active upload ("true") clears both fields.
		/// </summary>
		private void OnFormDataSaving(object a_sender, DataSavingEventArgs a_e)
		{
			TempFileInfo tempFileInfo = LoadFromCache();
			if (tempFileInfo != null)
			{
				if (!m_isSaved)
				{
					Save(tempFileInfo.FileData, tempFileInfo.FileName);
				}
				Form.Cache.DeleteFile(tempFileInfo.ControlInstanceId);
				return;
			}
			if (this.InnerCtl.IsUploadActive == "true")
			{
				Save(null, null);
			}
		}

		/// <summary>
		/// Client-side size check on change; the script key includes ClientID, so each control
		/// registers its own. The message is JS-encoded because it sits in a single-quoted literal.
		/// </summary>
		private void AddJavascriptValidation()
		{
			string docOnReadyScript = string.Format("$(document).ready(function(){{$('#{0}').change(function(){{ValidateFileSize(this,{1},'{2}','{3}');}});}});", new object[]
			{
				this.InnerCtl.GetInnerControl().ClientID,
				this.MaxFileSize,
				HttpUtility.JavaScriptStringEncode(string.Format(RentaRel.BusinessPlatform.Application.Contracts.Localization.FileSizeLimit0Bytes, this.MaxFileSize)),
				this.InnerCtl.UploadControlClientId
			});

			ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "fileuploader" + ClientID, docOnReadyScript, true);
		}

		public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
		{
			base.Page_PreRenderComplete(a_sender, a_e);
			PrepareFileUploaderControl();

			if (MaxFileSize > 0)
			{
				AddJavascriptValidation();
			}
		}

		/// <summary>
		/// m_alreadySavedToCache stays false only when SaveToCache cleared an emptied upload, so
		/// caching is retried on the next call.
		/// </summary>
		protected internal override void SaveOnPostback()
		{
			if (!m_alreadySavedToCache)
			{
				m_alreadySavedToCache = SaveToCache();
			}
		}

		protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
		{
            // Length of the bound text field; 0 when the field is unbound or not text, which
            // disables the name length check.
            long nameMaxLength = (Definition.BoundField?.Type as IFieldTypeText)?.Length ?? 0;

			// The condition reduces to: no file in the request and the inner control not reporting
			// "false".
			bool result = this.TryValidateControl(a_controlValidationCtx, () => !ActualFileInRequest && (this.InnerCtl.IsUploadActive != "false" || ActualFileInRequest));

			bool correctFile = true;
			TempFileInfo file = null;

            // E.g. a limit of 50 with a 60-character file name adds an error.
            if (ActualFileInRequest && nameMaxLength > 0 && ActualFileName.Length > nameMaxLength)
			{
				correctFile = false;
				a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, string.Format(RentaRel.BusinessPlatform.Application.Contracts.Localization.TheFileNameExceedsTheMaximumLength0, nameMaxLength), true));
			}
			if (MaxFileSize > 0)
			{
				var fileSizeInRequest = Page?.Request.Files[this.UploaderUniqueId]?.ContentLength;
				var cachedFileSize = default(long?);

				if (fileSizeInRequest > MaxFileSize || (m_alreadySavedToCache && (file = LoadFromCache()) != null && ((cachedFileSize = file.FileData?.Length) > MaxFileSize)))
				{
					correctFile = false;
					a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, string.Format(RentaRel.BusinessPlatform.Application.Contracts.Localization.FileIsTooBigMaximumFileSizeIs0Bytes, MaxFileSize), true));
				}
			}
			// An invalid file name reports the extension-not-allowed message.
			if (ActualFileInRequest && !MultipleFileUploadHandler.IsFileNameValid(ActualFileName))
			{
				correctFile = false;
				a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, string.Format(RentaRel.BusinessPlatform.Application.Contracts.Localization.FileExtensionIsNotAllowed, FileExtensions), true));
			}
			if (ActualFileInRequest && !string.IsNullOrEmpty(FileExtensions) && !ValidateFileExtensions())
			{
				correctFile = false;
                a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, string.Format(RentaRel.BusinessPlatform.Application.Contracts.Localization.InvalidFileExtensionCorrectExtensionsAre0, FileExtensions), true));
            }

            // Lowercased extension without its dot, e.g. "Photo.JPG" gives "jpg". It is null when
            // there is no posted file and no cached file was loaded, which skips the content
            // check.
            string extension = Path.GetExtension(ActualFileInRequest ? ActualFileName : file?.FileName)?.TrimStart('.').ToLower();
			// The content check runs only when every earlier check passed and an extension list is
			// configured.
			if (correctFile && extension != null && !string.IsNullOrEmpty(FileExtensions))
			{
				TempFileInfo tempFileInfo;
				if ((tempFileInfo = (file = LoadFromCache())) != null && file.HasData)
				{
					using (MemoryStream stream = new MemoryStream(file.FileData))
					{
						FileSignatures.FileFormat format = default(FileSignatures.FileFormat);

						try
						{
							// The extension is passed as a hint. A throw reports corruption and
							// leaves format null.
							format = new FileFormatInspector().DetermineFileFormat(stream, extension);
						}
						catch
                        {
							correctFile = false;
							a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, RentaRel.BusinessPlatform.Application.Contracts.Localization.FileIsCorrupted, true));
						}

						// Only extensions that are keys are enforced. For such an extension X,
						// content detected as another format, or not detected, is a mismatch.
						if (CorrectExtensions.ContainsKey(extension))
						{
							if (format == null || format.Extension != extension)
							{
								correctFile = false;
								a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, RentaRel.BusinessPlatform.Application.Contracts.Localization.FileContentAndExtensionDoesNotMatch, true));
							}
						}
					}
				}
			}

			// Any failed file check makes the control invalid. Otherwise it is valid if
			// TryValidateControl succeeded or no failing errors were recorded.
			return m_isValid = correctFile && (result || !(a_controlValidationCtx.LValidationErrors.FailingErrorsCount > 0));
		}

		/// <summary>
		/// On the first request (FirstTime true) there is nothing cached; a null FirstTime counts
		/// as a postback.
		/// </summary>
		private TempFileInfo LoadFromCache()
		{
			if (!this.Form.FirstTime.GetValueOrDefault())
			{
				return Form.Cache.GetFile(this.InstanceId);
			}
			return null;
		}

		/// <summary>
		/// Caches and writes a new posted file once and returns true. On a postback with an active
		/// upload and an empty file part, it clears both fields and returns false. Any other case
		/// returns true without change.
		/// </summary>
		private bool SaveToCache()
		{
			if (this.ActualFileInRequest && !m_isSaved)
			{
				TempFileInfo info = Form.Cache.AddFile(this.InstanceId, this.Page.Request.Files[this.UploaderUniqueId]);
				this.Save(info.FileData, info.FileName);
				m_isSaved = true;
			}
			else if (!this.Form.FirstTime.GetValueOrDefault() && this.InnerCtl.IsUploadActive == "true" && this.Page.Request.Files[UploaderUniqueId] != null && this.Page.Request.Files[UploaderUniqueId].ContentLength == 0)
			{
				Save(null, null);
				return false;
			}
			return true;
		}

		private bool m_alreadySavedToCache;

		/// <summary>
		/// Writes the bytes first, then the name, only when ShouldBeSaved allows it; (null, null)
		/// clears both.
		/// </summary>
		private void Save(byte[] a_arrData, string a_fileName)
		{
			if (this.ShouldBeSaved())
			{
				this.DataAccess.SetValue(this, this.BlobDataSource, a_arrData, this.ParentContainer);
				this.DataAccess.SetValue(this, this.DataSource, a_fileName, this.ParentContainer);
			}
		}

		/// <summary>
		/// Content comes from the bound blob, or from the cache when the blob is empty. With no
		/// content, only the download panel is prepared. Otherwise the name comes from the bound
		/// field or the cache. A link is built and encrypted only for data not coming from the
		/// cache.
		/// </summary>
		private void PrepareFileUploaderControl()
		{
			TempFileInfo file = LoadFromCache();
			bool isCachedFile = file != null;
			object blobFileContent = this.DataAccess.GetDescendant<object>(this, this.DataAccess.GetDataSourceRelativeToContext(this, this.BlobDataSource, this.ParentContainer), null);

			if (blobFileContent == null)
			{
				if (!isCachedFile)
				{
					blobFileContent = null;
				}
				else
				{
					blobFileContent = file.FileData;
				}
			}
			this.InnerCtl.SetAcceptedExtensions(GetAllowedExtensions());
			this.InnerCtl.ShowFileName = ShowFileName;
			this.InnerCtl.SetButtonVisibility(GetButtonVisibility(this.IsChangeButtonVisible), GetButtonVisibility(this.IsDeleteButtonVisible), GetButtonVisibility(this.Definition.IsUploadButtonVisible));

			if (blobFileContent == null)
			{
				this.InnerCtl.PrepareDownloadPanel();
				return;
			}

			string fileName = (this.DataAccess.GetDescendant<string>(this, this.DataAccess.GetDataSourceRelativeToContext(this, this.DataSource, this.ParentContainer), null) ?? (isCachedFile ? file.FileName : null));
			this.SavedOrCachedFileName = fileName;
			this.InnerCtl.PrepareUpload(this.SavedOrCachedFileName, isCachedFile ? null : UrlEncryptor.EncryptUrl(GetLink()), this.ShowFileName);
		}

		/// <summary>
		/// Null when no visibility is configured; otherwise the value evaluated against this
		/// control.
		/// </summary>
		private bool? GetButtonVisibility(DynamicValue<bool> a_visibility)
		{
			if (a_visibility == null || a_visibility is EmptyValue<bool>)
			{
				return null;
			}
			return a_visibility.GetValue(this);
		}

		/// <summary>
		/// Compares the uppercased extension without dots with the allowed list, e.g. "Report.Pdf"
		/// against ".pdf; .docx" gives "PDF" in {PDF, DOCX}, so true.
		/// </summary>
		private bool ValidateFileExtensions()
		{
			TempFileInfo file = LoadFromCache();
			IEnumerable<string> allowedExtensions = GetAllowedExtensions();
			string extension = Path.GetExtension(ActualFileName ?? file.FileName).Replace(".", string.Empty).ToUpper();
            foreach (string allowedExtension in allowedExtensions)
            {
                if (extension.Equals(allowedExtension))
                {
                    return true;
                }
            }
			return false;
		}

		/// <summary>
		/// E.g. "jpg, .png;gif" becomes {JPG, PNG, GIF}; empty entries from repeated separators are
		/// dropped.
		/// </summary>
		private IEnumerable<string> GetAllowedExtensions()
		{
			if (string.IsNullOrEmpty(this.FileExtensions))
			{
				return Enumerable.Empty<string>();
			}
			string extensions = this.FileExtensions.Replace(".", string.Empty);
			return extensions.ToUpper().Split(new char[]
			{
				';',
				',',
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Description, size limit and allowed extensions, each on its own line and each left out
		/// when empty or zero.
		/// </summary>
		private string GetTooltipText()
		{
			StringBuilder tooltipBuilder = new StringBuilder();
			string definitionDescription = Description.GetValueOrDefault(this);
			if (!string.IsNullOrEmpty(definitionDescription))
			{
				tooltipBuilder.Append(definitionDescription);
				tooltipBuilder.AppendLine();
			}
			if (this.MaxFileSize > 0L)
			{
				tooltipBuilder.AppendFormat(RentaRel.BusinessPlatform.Application.Contracts.Localization.FileSizeLimit0Bytes, this.MaxFileSize);
				tooltipBuilder.AppendLine();
			}
			if (!string.IsNullOrEmpty(this.FileExtensions))
			{
				tooltipBuilder.AppendFormat(RentaRel.BusinessPlatform.Application.Contracts.Localization.AllowedExtensions0, this.FileExtensions);
			}
			return tooltipBuilder.ToString();
		}

		public void SetStyle(string a_style)
		{
			Utils.SetCssClass(this, a_style);
		}

		/// <summary>
		/// INCORRECT and READONLY_ICONRRECT mark the inner control incorrect; READONLY leaves it
		/// unchanged; every other state marks it correct.
		/// </summary>
		public void SetStateDependentStyle(ControlState a_state)
		{
			switch (a_state)
			{
			case ControlState.INCORRECT:
			case ControlState.READONLY_ICONRRECT:
				InnerCtl.SetAsIncorect();
				break;
			case ControlState.READONLY:
				break;
			default:
				InnerCtl.SetAsCorect();
				break;
			}
		}


		/// <summary>
		/// Adds this control's settings as getters evaluated on demand; visibility values are
		/// resolved against this control.
		/// </summary>
		protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
		{
			DataRecord thisRecord = base.GetCtlTreeRecord(a_referencedPaths);

			FillCtlTree(thisRecord, a_referencedPaths, new Dictionary<string, Func<object>>() {
				{ nameof(ShowFileName), () => ShowFileName },
				{ nameof(MaxFileSize), () => MaxFileSize },
				{ nameof(BlobDataSource), () => BlobDataSource },
				{ nameof(FileExtensions), () => FileExtensions },
				{ nameof(TabOrder), () => TabOrder },
				{ nameof(IsChangeButtonVisible), () => IsChangeButtonVisible?.GetValue(this) },
				{ nameof(IsDeleteButtonVisible), () => IsDeleteButtonVisible?.GetValue(this) },
				{ nameof(WebUploadControl.Definition.IsUploadButtonVisible), () => Definition.IsUploadButtonVisible?.GetValue(this) }
			});

			return thisRecord;
		}
	}
}
