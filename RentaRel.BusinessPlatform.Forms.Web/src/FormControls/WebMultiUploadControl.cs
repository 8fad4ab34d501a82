/*
 * Connects a form's data list of file records to a browser-side multi-file uploader and writes
 * uploads and deletions back into that list when the form saves. During initialization the control
 * hooks form events and opens a temporary file cache keyed by an instance GUID that is kept in
 * view state. At pre-render it sends the list's files and the cached uploads to the client script
 * and stores path and structure details in session under the same GUID. Two hidden fields return
 * the client's current and removed file ids. Validation and the DataSaving handler read these ids,
 * and the handler adds cached files to the list and deletes records the client dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Core.VersionServer.Predefined;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Cache;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using VTS2.Base.Data;
using VTS2.Base.Data.Types;
using VTS2.Profiles.VBP.Data;
using Loc = RentaRel.BusinessPlatform.Core.VersionServer.Predefined.System.Loc;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
   /// <summary>
   /// Maps the MultipleFileUploaderDefinition to this control; the constructor copies the
   /// definition's settings into properties.
   /// </summary>
   [ControlDefinition(typeof(MultipleFileUploaderDefinition))]
   public class WebMultiUploadControl : DataBoundControl, IMultiUploadControl, IStyleProvider
   {
      public new MultipleFileUploaderDefinition Definition { get { return (MultipleFileUploaderDefinition) base.Definition; } }

      /// <summary>
      /// View-state key for the instance GUID. It is derived from ClientID, so it stays stable only
      /// while the control's position in the page tree does.
      /// </summary>
      private string InstanceKey { get { return ClientID + "_instance"; } }

      /// <summary>
      /// View-state key for the list of MultipleFileItem pairs that link data-list element ids to
      /// the file ids the client script uses.
      /// </summary>
      private string MappingsKey { get { return ClientID + "_mappings"; } }

      /// <summary>
      /// Passed to the client script as cssFolder.
      /// </summary>
      private const string Sm_cssFolder = "/Content/themes/controls/MultipleFileUploader/";

      public VtsPathWrapper BlobDataSource { get; set; }

      public string FileExtensions { get; set; }

      public VtsPathWrapper ListDataSource { get; set; }

      /// <summary>
      /// A value of zero or less turns off the total-size check in ValidateControl.
      /// </summary>
      public long MaxAggregatedFilesSize { get; set; }

      /// <summary>
      /// A value of zero or less turns off the per-file check and leaves sizeLimit out of the
      /// client configuration.
      /// </summary>
      public long MaxFileSize { get; set; }

      public bool ShowFileName { get; set; }

      public int TabOrder { get; set; }

      /// <summary>
      /// Identifies this control across postbacks. It keys the temporary cache, the session entry
      /// and the upload URL, so all three must use the same value.
      /// </summary>
      public Guid InstanceId
      {
         get
         {
            object instanceIdObject = Form.FormContainer.GetFromViewState(InstanceKey);
            if (instanceIdObject != null)
            {
               return (Guid)instanceIdObject;
            }
            // On first access a new GUID is created and stored, so later reads in this and later
            // requests return it.
            Guid id = Guid.NewGuid();
            Form.FormContainer.AddToViewState(InstanceKey, id);
            return id;
         }
      }

      /// <summary>
      /// Element-to-file id mappings. A missing view-state entry is replaced by a new empty list,
      /// which the setter stores, so callers never get null.
      /// </summary>
      public List<MultipleFileItem> LoadedFiles 
      {
         get
         {
            List<MultipleFileItem> multipleFile = (List<MultipleFileItem>)Form.FormContainer.GetFromViewState(MappingsKey);
            return multipleFile != null ? 
               multipleFile : 
               (LoadedFiles = new List<MultipleFileItem>());
         }
         set { Form.FormContainer.AddToViewState(MappingsKey, value); }
      }

      public override string ValidClientId
      {
         get { return ClientID; }
      }

      /// <summary>
      /// Returns null because the files are stored in the data list by OnFormDataSaving, not
      /// through the single field value.
      /// </summary>
      protected internal override object FieldCurrentValue
      {
         get { return null; }
      }


      /// <summary>
      /// Holds the semicolon-separated GUIDs of the files the client currently shows. View state is
      /// off, so the value comes from the posted form and is cleared after saving.
      /// </summary>
      private readonly HiddenField m_hfFiles = new HiddenField { EnableViewState = false };

      /// <summary>
      /// Holds the semicolon-separated GUIDs of files the user removed on the client.
      /// </summary>
      private readonly HiddenField m_hfRemoved = new HiddenField();
      /// <summary>
      /// Per-request cache of blob data, keyed by data-list element id, so GetFileData reads each
      /// element's blob only once.
      /// </summary>
      private readonly Dictionary<int, FileData> m_filesData = new Dictionary<int, FileData>();

      /// <summary>
      /// Temporary store for uploads that are not yet saved. It is assigned in OnInit, and
      /// validation, saving and script registration all read it.
      /// </summary>
      private TempFileCache m_cache;
      private readonly Panel m_uploadPanel = new Panel();
      private bool m_isReadOnly;
      /// <summary>
      /// Localized, JavaScript-encoded column headers. They are computed once in the constructor
      /// and inserted into the client localization object.
      /// </summary>
      private readonly string m_lp;
      private readonly string m_name;
      private readonly string m_size;
      private readonly string m_format;
      /// <summary>
      /// Client ids of validation controls that reference this control. They are filled in when the
      /// form's controls are initialized and sent to the client script.
      /// </summary>
      private List<string> validationFieldsId = new List<string>();

      public List<AdditionalFieldValidator> AddValidations { get; set; }

      public DynamicValue<bool> IsChangeButtonVisible { get; set; }

      public DynamicValue<bool> IsDeleteButtonVisible { get; set; }

      /// <summary>
      /// Each access takes a fresh snapshot of the data list, so elements added or removed
      /// afterwards do not appear in an earlier snapshot.
      /// </summary>
      private List<IDataElement> List { get { return DataList.ToList(); } }

      private IDataList DataList
      {
         get
         {
            // Resolves the list relative to the parent container. If it cannot be resolved, a
            // ListEmptyException is thrown, so every caller that reads the list fails in that
            // case.
            IDataList list = DataAccess.GetDescendant<IDataList>(this, ListDataSource, ParentContainer);
            return list ?? 
               throw new ListEmptyException(string.Format(FormsWeb.GetListNieUdaloSiePobracListyZrodloDanych0, ListDataSource?.DataSource), 
                  ListDataSource?.DataSource, this);
         }
      }

      public WebMultiUploadControl(MultipleFileUploaderDefinition a_multipleFileUploaderDefinition)
         : base(a_multipleFileUploaderDefinition)
      {
         AddValidations = a_multipleFileUploaderDefinition.AddValidations;
         BlobDataSource = a_multipleFileUploaderDefinition.BlobDataSource;
         FileExtensions = a_multipleFileUploaderDefinition.FileExtensions;
         IsDeleteButtonVisible = a_multipleFileUploaderDefinition.IsDeleteButtonVisible;
         ShowFileName = a_multipleFileUploaderDefinition.ShowFileName;
         TabOrder = a_multipleFileUploaderDefinition.TabOrder;
         ListDataSource = a_multipleFileUploaderDefinition.ListDataSource;
         MaxFileSize = a_multipleFileUploaderDefinition.MaxFileSize;
         MaxAggregatedFilesSize = a_multipleFileUploaderDefinition.MaxAggregatedFilesSize;
         // These four strings are encoded once here. The other labels are encoded each time the
         // script is registered.
         m_lp = GetEncodedLocalizedString(Loc.NoDot);
         m_name = GetEncodedLocalizedString(Loc.Name);
         m_size = GetEncodedLocalizedString(Loc.Size);
         m_format = GetEncodedLocalizedString(Loc.Format);
      }

      /// <summary>
      /// Returns the byte length of a blob value. Vts2BinaryInstance and byte[] are supported, and
      /// any other value, including null, counts as 0.
      /// </summary>
      private int GetFileLength(object data)
      {
         switch (data)
         {
            case Vts2BinaryInstance instance: return instance.Length;
            case byte[] bytes: return bytes.Length;
            default: return 0;
         }
      }

      /// <summary>
      /// Validates the size limits against the files that would remain after the save, then runs
      /// the common validation with an emptiness test. Both sets of errors are added to the
      /// context.
      /// </summary>
      protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
      {
         bool isValid = true;
         List<Guid> idsToRemove = GetGuidsFromHiddenField(m_hfRemoved);
         var loadedFiles = LoadedFiles;
         var list = List;
         // The file list is lazy, so it is built only when a size limit is active. It takes loaded
         // files that are not marked removed and whose element still exists, reading name and size
         // from the list, and adds cached uploads that are not marked removed. Union compares
         // these FileInfo objects by reference, so entries with equal name and size are both kept.
         var filesInfo = new Lazy<List<FileInfo>>(() => loadedFiles
                        .Where(a_file => !idsToRemove.Contains(a_file.FileId))
                        .Select(a_file => list.SingleOrDefault(a_item => a_item.Id == a_file.ElementId))
                        .Where(a_file => a_file != null)
                        .Select(a_file => new FileInfo((string)a_file.Get(GetPath(DataSource?.DataSource)), GetFileLength(a_file.Get(GetPath(BlobDataSource?.DataSource)))))
                        .Union(m_cache
                        .GetFiles()
                        .Where(a_file => !idsToRemove.Contains(a_file.ControlInstanceId))
                        .Select(a_file => new FileInfo(a_file.FileName, a_file.FileData.Length)))
                        .ToList());
         if (MaxFileSize > 0)
         {
            // Replaces the placeholders in the localized template. For example, a limit of 1536 is
            // shown as "1.50 kB" by FormatSize.
            string message = Localization.TheAllowedFileSizeHasBeenExceeded.Replace("#maxSize#", FormatSize(MaxFileSize));
            List<ControlError> errors = filesInfo.Value
               .Where(a_fi => a_fi.Size > MaxFileSize)
               .Select(a_fi => new ControlError(ValidClientId, message.Replace("#file#", a_fi.FileName).Replace("#fileSize#", FormatSize(a_fi.Size)), true))
               .ToList();
            if (errors.Any())
            {
               errors.ForEach(a_controlValidationCtx.LValidationErrors.Add);
               isValid = false;
            }
         }

         if (MaxAggregatedFilesSize > 0)
         {
            // Sums all remaining sizes. For example, files of 600 and 500 with a limit of 1000 add
            // up to 1100, which produces one error for the whole control, not one per file.
            long filesSize = filesInfo.Value.Sum(a_file => a_file.Size);
            if (filesSize > MaxAggregatedFilesSize)
            {
               string message = Localization.TheTotaFileSizeHasBeenExceeded
                  .Replace("#filesSize#", FormatSize(filesSize))
                  .Replace("#maxFilesSize#", FormatSize(MaxAggregatedFilesSize));
               a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, message, true));
               isValid = false;
            }
         }

         // The short-circuit skips the common validation when a size check has already failed. The
         // predicate reports the control as empty when the cache holds no files and every loaded
         // file is in the removed list.
         return isValid && this.TryValidateControl(a_controlValidationCtx, () => m_cache.GetFiles().Length == 0 && 
                                                                                 loadedFiles.All(a_file => idsToRemove.Any(a_toRemove => a_toRemove == a_file.FileId)));
      }

      /// <summary>
      /// Only records the flag. RegisterJavaScript sends it to the client as readOnly 1.
      /// </summary>
      protected override void SetControlsReadOnly()
      {
         m_isReadOnly = true;
      }

      /// <summary>
      /// The inner panel must exist before base.OnInit runs. The cache lookup uses InstanceId,
      /// which needs view state through Form.FormContainer.
      /// </summary>
      protected override void OnInit(EventArgs a_e)
      {
         m_wcInnerControl = new Panel();
         base.OnInit(a_e);
         Form.DataSaving += OnFormDataSaving;
         Form.DataSaved += FormOnDataSaved;
         Form.ControlsInitialized += Form_ControlsInitialized;
         m_cache = FormCache.GetCache(InstanceId);
      }

      private void Form_ControlsInitialized(object sender, EventArgs e)
      {
         // Matches the exact type WebValidationControl, so subclasses are not included. A
         // validator is kept when its ControlList contains this control's Name.
         this.validationFieldsId = this.Form.FormControls.Where(x=> x.GetType() == typeof(WebValidationControl) && (x as WebValidationControl).ControlList.Contains(Name)).Select(x=> x.ClientID).ToList();
      }

      protected override void OnUnload(EventArgs a_e)
      {
         base.OnUnload(a_e);
         // Drops the temporary cache entry for this instance when the control unloads.
         FormCache.RemoveCache(InstanceId);
      }

      private void FormOnDataSaved(object a_sender, DataSavedEventArgs a_dataSavedEventArgs)
      {
         // After a successful save the cached uploads are no longer needed, so the cache entry for
         // this instance is removed.
         FormCache.RemoveCache(InstanceId);
      }

      protected override void InitializeInnerControl()
      {
         // The noscript element tells users without JavaScript that this control needs it. The
         // upload panel is also the element the client script attaches to.
         m_uploadPanel.Controls.Add(new HtmlGenericControl("noscript") { InnerText = string.Format(Localization.Control0RequiresJavascriptToBeEnabled, Name) });
         m_wcInnerControl.Controls.Add(m_hfFiles);
         m_wcInnerControl.Controls.Add(m_hfRemoved);
         m_wcInnerControl.Controls.Add(m_uploadPanel);
      }

      protected override void SetControlVisibility()
      {
         FormControlUtility.SetControlVisibility(ControlHidingMode, this, m_wcInnerControl);
      }

      /// <summary>
      /// Left empty because saving happens in OnFormDataSaving, which runs on the form's DataSaving
      /// event.
      /// </summary>
      protected internal override void Save()
      {
      }

      protected override void DisplayValue(object a_oValue)
      {
      }

      protected override void DisplayValue()
      {
      }

      public override List<string> GetTabOrderSortedControlIds()
      {
         return new List<string>();
      }

      /// <summary>
      /// Script registration depends on ShoudlRender, but the session data is written on every
      /// call. Writing it every time keeps the upload handler's view of the paths and loaded files
      /// current.
      /// </summary>
      public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
      {
         base.Page_PreRenderComplete(a_sender, a_e);
         if (ShoudlRender)
         {
            RegisterJavaScript();
         }
         SetSessionData();
         if (!DynamicValue.IsNullOrEmptyOrDefault(Description))
         {
            m_wcInnerControl.ToolTip = Description.GetValue(this);
         }
      }

      /// <summary>
      /// Compares the posted ids with the stored mappings. Example: loaded files A and B, hfFiles
      /// "B;C" where C is a cached upload, and hfRemoved empty. C is saved as a new list element
      /// and removed from the cache, and A's element is deleted from the list.
      /// </summary>
      private void OnFormDataSaving(object a_sender, DataSavingEventArgs a_e)
      {
         if (!ShouldBeSaved())
         {
            return;
         }
         List<MultipleFileItem> loadedFiles = LoadedFiles;
         List<Guid> removedFileIds = GetGuidsFromHiddenField(m_hfRemoved);
         List<Guid> ids = GetGuidsFromHiddenField(m_hfFiles);
         // New files are ids the client still shows that are not loaded from the list and not
         // marked removed. Ids with no cache entry are skipped.
         List<TempFileInfo> filesToSave = ids
                  .Where(id => loadedFiles.All(a_loadedFile => a_loadedFile.FileId != id) && !removedFileIds.Contains(id))
                  .Select(id => new {id, file = m_cache.GetFile(id)})
                  .Where(a => a.file != null)
                  .Select(a => a.file)
                  .ToList();
         // A loaded file counts as removed when its id is missing from hfFiles, whether or not it
         // also appears in hfRemoved.
         List<MultipleFileItem> removedLoadedFiles = loadedFiles.Where(a_loadedFile => ids.All(a_id => a_id != a_loadedFile.FileId)).ToList();
         filesToSave.ForEach(a_file =>
         {
            Save(a_file.FileData, a_file.FileName);
            m_cache.DeleteFile(a_file.ControlInstanceId);
         });
         if (removedLoadedFiles.Any())
         {
            removedLoadedFiles.ForEach(a_id =>
            {
               // Single throws unless exactly one element has the mapped id. The element is
               // removed from the list and deleted through DataAccess, and its mapping is dropped
               // from the view-state list.
               IDataElement element = List.Single(e => e.Id == a_id.ElementId);
               DataList.Remove(element);
               DataAccess.DeleteElement(element);
               loadedFiles.Remove(a_id);
            });
         }
         else if (removedFileIds.Any())
         {
            // Cache entries named in the removed field are deleted only in this branch, which runs
            // when no loaded file was dropped.
            removedFileIds.ForEach(m_cache.DeleteFile);
         }
         // Clears both fields so a later postback does not apply the same additions or removals
         // again.
         m_hfFiles.Value = string.Empty;
         m_hfRemoved.Value = string.Empty;
      }

      /// <summary>
      /// Stores what the upload endpoint needs in session under the InstanceId string. The field
      /// paths are made relative to the list's parent by cutting the prefix up to the list path's
      /// last dot.
      /// </summary>
      private void SetSessionData()
      {
         var listDataSource = this.DataAccess.GetDataSourceRelativeToContext(this, ListDataSource?.DataSource, this.ParentContainer);
         // Example: for list path "Order.Attachments" this is 6, so "Order.Attachments.Name"
         // becomes "Attachments.Name". When there is no dot it is 0 and the paths are kept whole.
         var listLength = listDataSource.LastIndexOf('.') + 1;

         Guid structureId;
         // The old data structures take the id of the form's data source record. The new ones read
         // StructureId from the target record's annotation and fall back to the origin record's
         // target when that is missing.
         if (!Form.UseNewDataStructures)
            structureId = Form.DataSource.GetValue(this.Form).Id;
         else
         {
            var targetrec = Definition.ParentResolver.TargetRec;
            structureId = targetrec?.GetAnnotation<AEdmxRec>()?.StructureId ?? Definition.ParentResolver.OriginRec.TargetRecord.GetAnnotation<AEdmxRec>().StructureId;
         }

         Page.Session[InstanceId.ToString()] =
            new MultipleFileUploaderSessionData()
            {
               FileNamePath = this.DataAccess.GetDataSourceRelativeToContext(this, DataSource?.DataSource, this.ParentContainer).Substring(listLength),
               FilePath = this.DataAccess.GetDataSourceRelativeToContext(this, BlobDataSource?.DataSource, this.ParentContainer).Substring(listLength),
               ListDataSource = listDataSource,
               StructureId = structureId,
               LoadedFiles = LoadedFiles,
               FileExtensions = FileExtensions
            };
      }

      /// <summary>
      /// Divides by 1024 until the value is 1023 or less and counts the steps to choose the unit.
      /// For example, 1023 gives "1023 b", 1536 gives "1.50 kB" and 0 gives "0 b". Decimals are
      /// shown only when the value was scaled.
      /// </summary>
      private static string FormatSize(long a_size)
      {
         int c = 0;
         double sz = a_size;
         while (sz > 1023)
         {
            sz = (sz / 1024);
            c++;
         }

         return sz.ToString(c > 0 ? "0.00" : "0") + " " + new[] { "b", "kB", "MB", "GB", "TB", "PB", "EB" }[c];
      }

      private static List<Guid> GetGuidsFromHiddenField(HiddenField a_hiddenField)
      {
         // An empty field gives an empty list. Otherwise every segment between semicolons must
         // parse as a Guid, or Guid.Parse throws.
         return string.IsNullOrEmpty(a_hiddenField.Value) ?
            new List<Guid>() :
            a_hiddenField.Value.Split(';').Select(Guid.Parse).ToList();
      }

      /// <summary>
      /// Appends a new element to the data list and writes the bytes and the file name to the
      /// relative field paths taken from the two data sources.
      /// </summary>
      private void Save(byte[] a_arrData, string a_fileName)
      {
         if (!ShouldBeSaved())
         {
            return;
         }
         var addedElement = DataList.AddNew();
         addedElement.Set(GetPath(BlobDataSource?.DataSource), a_arrData);
         addedElement.Set(GetPath(DataSource.DataSource), a_fileName);
      }

      /// <summary>
      /// Keeps the part after the last list marker "(#)" and trims leading dots. For example,
      /// "Docs(#).Name" becomes "Docs\.Name", then ".Name", then "Name". A path without the marker
      /// only has its leading dots trimmed.
      /// </summary>
      private static string GetPath(string a_path)
      {
         string placeHolder = '\\'.ToString();
         a_path = a_path.Replace("(#)", placeHolder);
         int index = a_path.LastIndexOf(placeHolder, StringComparison.Ordinal) + placeHolder.Length;
         return a_path.Substring(index).TrimStart('.');
      }

      /// <summary>
      /// Builds the client uploader setup. Each list element and each cached upload becomes a JSON
      /// item passed to AddItems, followed by the validator ids and the localization object.
      /// </summary>
      private void RegisterJavaScript()
      {
         var ids = LoadedFiles;
         var items = List;
         // This query is lazy. It runs at the ToArray below, and CreateJavaScriptFunction adds
         // missing mappings to ids as it runs, so it must run before LoadedFiles is rewritten.
         var filesFromList = items
            .Select(a_element => CreateJavaScriptFunction(a_element, ids))
            .Where(a_func => !string.IsNullOrEmpty(a_func));
         var filesFromCache = m_cache.GetFiles().Select(CreateJavaScriptFunction);
         string[] allFilesJsCode = filesFromList.Union(filesFromCache).ToArray();
         // With no files this is null and string.Format inserts nothing. Otherwise
         // ".AddItems(...)" is chained onto the constructor call.
         string jsAdd = allFilesJsCode.Any() ? ".AddItems(" + string.Join(",", allFilesJsCode) + ")" : null;

       // Doubled braces are literal braces in string.Format. The result is a JavaScript object
       // whose id array holds the quoted client ids of the related validators.
       var validCtlid = string.Format(@"var validationClientsId = {{
            id: [{0}]
         }};", string.Join(",", this.validationFieldsId.Select(x => "'" + x + "'")));

         // Optional settings such as sizeLimit and aExt bring their own leading comma, so they can
         // be left out. For example, two extensions give aExt:['pdf','jpg'] in lower case.
         // showDeleteButton is 0 only when the dynamic value is set and evaluates to false.
         string js = string.Format(@"new qq.FileUploader({{element:document.getElementById('{0}'),
               action:'{1}',
               hfFiles:'{2}',
               hfRemove:'{5}',
               readOnly: {6},
               cssFolder: '{7}',
               cssPostfix: '{8}',
               instanceId: '{10}'
               {4}{9},
               showDeleteButton: {11}
               }}){3};",
               m_uploadPanel.ClientID,
               PrepareUrl(),
               m_hfFiles.ClientID,
               jsAdd,
               MaxFileSize > 0 ? ",sizeLimit:" + MaxFileSize.ToString() : "",
               m_hfRemoved.ClientID,
               m_isReadOnly ? "1" : "0",
               Sm_cssFolder,
               string.Empty,
               !string.IsNullOrEmpty(FileExtensions) ? ",aExt:['" + string.Join("','", FileExtensions.ToLower().Split(FormsPredefined.ExtensionsSeperator)) + "']" : "",
               InstanceId,
               IsDeleteButtonVisible != null && !IsDeleteButtonVisible.GetValueOrDefault(this, true) ? 0 : 1
            );

         // Stores only the mappings whose element is still in the list, which drops entries for
         // deleted elements and keeps the ones just added.
         LoadedFiles = ids.Where(a_mfi => items.Any(a_item => a_item.Id == a_mfi.ElementId)).ToList();
         // Placeholders such as {file} stay as literal tokens in the encoded strings for the
         // client script to fill in. Every value is JavaScript-encoded for use inside single
         // quotes.
         string mfuLocalization =
               string.Format(@"var mfuLoc = {{
               typeError: '{0}',
               sizeError: '{1}',
               minSizeError: '{2}',
               emptyError: '{3}',
               onLeave: '{4}',
               dodajPlik: '{5}',
               zamknij: '{6}',
               lp: '{7}',
               status: '{8}',
               nazwa: '{9}',
               rozmiar: '{10}',
               format: '{11}',
               akcja: '{12}',
               wysylanie: '{13}',
               sukces: '{14}',
               niepowodzenie: '{15}',
               usun: '{16}',
               pobierz: '{17}',
               podglad: '{18}',
               anuluj: '{19}',
               blad: '{20}',
               nieZapisany: '{21}',
               dropFile: '{22}',
               uploadError: '{23}'
            }};",
                     GetEncodedLocalizedString(Loc.File0HasInvalidExtensionOnly1AreAllowed, "{file}", "{extensions}"),
                     GetEncodedLocalizedString(Loc.File0IsTooLargeMaximumFileSizeIs1, "{file}", "{sizeLimit}"),
                     GetEncodedLocalizedString(Loc.File0IsTooSmallMinimumFileSizeIs1, "{file}", "{minSizeLimit}"),
                     GetEncodedLocalizedString(Loc.File0IsEmptyPleaseSelectDifferentFile, "{file}"),
                     GetEncodedLocalizedString(Loc.FilesAreBeingUploadedIfYouLeaveNowTheUploadWillBeCancelled),
                     GetEncodedLocalizedString(Loc.AddFile),
                     GetEncodedLocalizedString(Loc.ClickBeyondFrameToCloseThisPreview),
                     m_lp,
                     GetEncodedLocalizedString(Loc.Status),
                     m_name,
                     m_size,
                     m_format,
                     GetEncodedLocalizedString(Loc.Action),
                     GetEncodedLocalizedString(Loc.Sending),
                     GetEncodedLocalizedString(Loc.Success),
                     GetEncodedLocalizedString(Loc.Failure),
                     GetEncodedLocalizedString(Loc.Delete),
                     GetEncodedLocalizedString(Loc.Download),
                     GetEncodedLocalizedString(Loc.Preview),
                     GetEncodedLocalizedString(Loc.Cancel),
                     GetEncodedLocalizedString(Loc.Error),
                     GetEncodedLocalizedString(Loc.NotSaved),
                     GetEncodedLocalizedString(Loc.DropFilesHereToUpload),
                     HttpUtility.JavaScriptStringEncode(FormsWeb.WystapilBladPodczasPrzesylaniaPlikuPrawdopodobnieJegoRozmiarPrzekraczaMozliwosciTwojejPrzegladarki));
      JsArgumentsHelper.AddSimpleJs(Page, "MultipleFileUploaderValidationClientIds", validCtlid);
      JsArgumentsHelper.AddSimpleJs(Page, "MultipleFileUploaderLocalizations", mfuLocalization);
         PageHelper.AddDomReady(Page, "MultipleFileUploader_" + m_uploadPanel.ClientID, js);
      }

      /// <summary>
      /// When parameters are given, string.Format puts them in place of {0}, {1} and so on. For
      /// example, passing "{file}" leaves a literal {file} token. The result is then escaped for a
      /// JavaScript string.
      /// </summary>
      private static string GetEncodedLocalizedString(Guid a_key, params object[] a_params)
      {
         string str = Localization.Get(a_key);
         return HttpUtility.JavaScriptStringEncode(a_params.Any() ? string.Format(str, a_params) : str);
      }

      /// <summary>
      /// Describes one list element as JSON for the client. An element that already has a mapping
      /// reuses its FileId, so the client id stays the same across postbacks. An element without
      /// one gets a new mapping with the id from the info object.
      /// </summary>
      private string CreateJavaScriptFunction(IDataElement a_element, ICollection<MultipleFileItem> a_ids)
      {
         MultipleFileUploaderInfo files = GetFilesFromList(a_element);
         if (files == null)
         {
            return null;
         }
         MultipleFileItem element = a_ids.SingleOrDefault(a_item => a_item.ElementId == a_element.Id);
         if (element == null)
         {
            a_ids.Add(new MultipleFileItem { ElementId = a_element.Id, FileId = files.Id });
         }
         else
         {
            files.Id = element.FileId;
         }
         files.SetLinks(InstanceId);
         return JsonConvert.SerializeObject(files);
      }

      /// <summary>
      /// Cached uploads use their cache id as the client id and are flagged IsFromCache, so the
      /// client can tell them apart from saved list items.
      /// </summary>
      private string CreateJavaScriptFunction(TempFileInfo a_tempFileInfo)
      {
         MultipleFileUploaderInfo file = GetFilesFromCache(a_tempFileInfo);
         file.Id = a_tempFileInfo.ControlInstanceId;
         file.IsFromCache = true;
         file.SetLinks(InstanceId);
         return JsonConvert.SerializeObject(file);
      }

      private FileData GetFileData(IDataElement a_element)
      {
         if (m_filesData.TryGetValue(a_element.Id, out FileData fileData))
         {
            return fileData;
         }

         // Keeps only the part of the blob path after its last dot or backslash. For example,
         // "Docs.Blob" becomes "Blob".
         string filePath = BlobDataSource.DataSource.Remove(0, BlobDataSource.DataSource.Replace('\\', '.').LastIndexOf('.') + 1);
         fileData = new FileData(a_element.Get(filePath));
         m_filesData.Add(a_element.Id, fileData);

         return fileData;
      }

      private MultipleFileUploaderInfo GetFilesFromList(IDataElement a_element)
      {
         FileData fileData = GetFileData(a_element);
         // The MIME type is detected from the blob bytes, and the name comes from the element's
         // DataSource field.
         return GetResult((string)a_element.Get(GetPath(DataSource.DataSource)), MultipleFileUploaderHelper.GetMimeType(fileData.Data), fileData.Size);
      }

      private MultipleFileUploaderInfo GetFilesFromCache(TempFileInfo a_tempFileInfo)
      {
         string mimeType = MultipleFileUploaderHelper.GetMimeType(a_tempFileInfo.FileData);
         return GetResult(a_tempFileInfo.FileName, mimeType, a_tempFileInfo.FileData.Length);
      }

      private MultipleFileUploaderInfo GetResult(string a_fileName, string a_mimeType, long a_fileSize)
      {
         // Invalid file-name characters are replaced, and a null name falls back to a fixed
         // placeholder. When a name had to be changed, the original goes into an HTML-encoded
         // message.
         string fileName = GetCorrectFileName(a_fileName, out string incorrectFileName) ?? MultipleFileUploadConstants.Common.NoName;
         return new MultipleFileUploaderInfo
         {
            FileName = fileName,
            FileSize = a_fileSize,
            InstanceId = InstanceId,
            MimeType = a_mimeType,
            Picture = MultipleFileUploaderHelper.GetPicture(fileName),
            PreviewTag = MultipleFileUploaderHelper.GetPreviewTag(a_mimeType),
            Message = incorrectFileName != null ? HttpUtility.HtmlEncode(string.Format(FormsWeb.OryginalnaNazwaPlikuZawieraNieprawidloweZnaki0, incorrectFileName)) : null
         };
      }

      private string PrepareUrl()
      {
         return MultipleFileUploaderHelper.EncodeUrl(InstanceId);
      }

      /// <summary>
      /// Replaces every invalid file-name or path character with '_'. For example, "a:b.txt"
      /// becomes "a_b.txt" and the out value becomes "a:b.txt". An unchanged name gives a null out
      /// value, and a null input gives null for both.
      /// </summary>
      private static string GetCorrectFileName(string a_fileName, out string a_incorrectFileName)
      {
         if (a_fileName == null)
         {
            a_incorrectFileName = null;
            return null;
         }
         string correct = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).Aggregate(a_fileName, (a_current, a_invalidChar) => a_current.Replace(a_invalidChar, '_'));
         a_incorrectFileName = correct != a_fileName ? a_fileName : null;
         return correct;
      }

      public void SetStyle(string a_style)
      {
         m_wcInnerControl.SetCssClass(a_style);
      }

      /// <summary>
      /// READONLY leaves the current CSS class unchanged. INCORRECT and READONLY_ICONRRECT both
      /// apply the incorrect-value class.
      /// </summary>
      public void SetStateDependentStyle(ControlState a_state)
      {
         switch (a_state)
         {
            case ControlState.NORMAL:
               m_wcInnerControl.SetCssClass(string.Empty);
               break;
            case ControlState.INCORRECT:
               m_wcInnerControl.SetCssClass("CSS_TextBoxIncorrect");
               break;
            case ControlState.READONLY:
               break;
            case ControlState.READONLY_ICONRRECT:
               m_wcInnerControl.SetCssClass("CSS_TextBoxIncorrect");
               break;
         }
      }

      protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
      {
         var rec = base.GetCtlTreeRecord(a_referencedPaths);
         // Adds this control's list source and total-size limit to the control-tree record. The
         // values are read through lambdas, so they are current when they are read.
         this.FillCtlTree(rec, a_referencedPaths,
            new Dictionary<string, Func<object>>
            {
               { nameof(ListDataSource), () => ListDataSource?.DataSource },
               { nameof(MaxAggregatedFilesSize), () => MaxAggregatedFilesSize },
            });
         return rec;
      }

      /// <summary>
      /// Turns a blob value into bytes and a size. Unsupported or null values become an empty array
      /// and size 0.
      /// </summary>
      private class FileData
      {
         public byte[] Data { get; }
         public long Size { get; }

         public FileData() 
         {
            Data = Array.Empty<byte>();
         }

         public FileData(object a_data)
         {
            object size = null;
            object data = null;

            switch (a_data)
            {
               case Vts2BinaryInstance instance:
                  size = instance.Length;
                  data = instance.Value;
                  break;
               case byte[] bytes:
                  size = bytes.Length;
                  data = bytes;
                  break;
            }

            Data = (byte[])(data ?? Array.Empty<byte>());
            Size = (int)(size ?? 0);
         }
      }

      /// <summary>
      /// The name and size pair that ValidateControl checks against the limits.
      /// </summary>
      private class FileInfo
      {
         public string FileName { get; private set; }
         public long Size { get; private set; }

         public FileInfo(string a_fileName, long a_size)
         {
            FileName = a_fileName;
            Size = a_size;
         }
      }
   }
}
