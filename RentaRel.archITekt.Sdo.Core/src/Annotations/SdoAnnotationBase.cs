/*
 * Annotation types that mark schema items as SDO outputs, indirect outputs, inputs or elements.
 * Each Describe returns a localized text, and the types derived from SdoAnnotationBase also append
 * the file note built by WhereCalc.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using VTS2.Base.Data;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Annotations
{
    public abstract class SdoAnnotationBase : AnnotationBase
    {
        public string FileName { get; set; }

        /// <summary>
        /// XmlSerializer skips this property, so only FileName is written out.
        /// </summary>
        [XmlIgnore]
        public SdoVersionStorageInfo File { get; set; }

        /// <summary>
        /// Returns null when FileName is null or empty. Adding null to a string adds nothing, so
        /// Describe then returns just the bare text.
        /// </summary>
        protected string WhereCalc
        {
            get
            {
                if (!string.IsNullOrEmpty(FileName))
                    return Lang.SdoAnnotationFileInfo.Replace("%file%", FileName);
                return null;
            }
        }
    }

    public class SdoOutputAnnotation : SdoAnnotationBase
    {
        public override string Describe(VTS2.Base.Data.SchemaRT.BaseSchemaObjectF parentSchemaObj)
        {
            return Lang.SdoAnnotationOutput + WhereCalc;
        }
    }

    /// <summary>
    /// Derives from AnnotationBase directly, so it has no file name and its text never gets a file
    /// note. It is also hidden from property browsers.
    /// </summary>
    [Browsable(false)]
    public class SdoInputAnnotation : AnnotationBase
    {
        [XmlIgnore]
		public string[] RequiredFor;

        public override string Describe(VTS2.Base.Data.SchemaRT.BaseSchemaObjectF parentSchemaObj)
        {
            return Lang.SdoAnnotationInput;
        }
    }

    public class SdoIndirectOutputAnnotation : SdoAnnotationBase
    {
        public override string Describe(VTS2.Base.Data.SchemaRT.BaseSchemaObjectF parentSchemaObj)
        {
            return Lang.SdoAnnotationIndirectOutput + WhereCalc;
        }
    }

	public class SdoFileAnnotation : SdoAnnotationBase
	{
		public override string Describe(VTS2.Base.Data.SchemaRT.BaseSchemaObjectF parentSchemaObj)
		{
			return Lang.SdoAnnotationElement + WhereCalc;
		}
	}
}
