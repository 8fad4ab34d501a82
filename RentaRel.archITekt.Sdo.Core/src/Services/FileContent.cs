/*
 * Mutable description of one file: directory, name, extension, text and storage handles, with
 * FullName joined from them, e.g. FilePath "/a", FileNameWithoutExt "b" and Extension "xml" give
 * "/a/b.xml".
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Services
{
    // ReSharper disable once ArrangeTypeModifiers
    public class FileContent
    {
        // ReSharper disable InconsistentNaming
        private static string TypeSeparator = ".";
        private static string PathSeparator = "/";
        // ReSharper restore InconsistentNaming

        public string FullName => FilePath + PathSeparator + FileNameWithoutExt + TypeSeparator + Extension;


        public string FileNameWithoutExt { get; set; }
        public string FilePath { get; set; }
        public string Content { get; set; }
        public object StorageId { get; set; }
        public string Extension { get; set; }
        public SdoVersionStorageInfo VersionStorageInfo { get; set; }
    }
}
