/*
 * Settings and the list of loaded files for a multiple-file upload; each loaded file pairs an
 * element id with a file id. Both classes carry [Serializable], so the whole object graph,
 * including LoadedFiles, can be serialized.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader
{
    [Serializable]
    public class MultipleFileUploaderSessionData
    {
        public Guid StructureId { get; set; }

        public string FileNamePath { get; set; }

        public string FilePath { get; set; }

        public string ListDataSource { get; set; }

        public List<MultipleFileItem> LoadedFiles { get; set; }

        public string FileExtensions { get; set; }

        public long MaxFileSize { get; set; }

        public Guid FormEntryId { get; set; }
    }

    [Serializable]
    public class MultipleFileItem
    {
        public int ElementId { get; set; }
        public Guid FileId { get; set; }
    }
}
