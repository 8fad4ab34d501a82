/*
 * Provides the Web element's list configuration: a catalogue of templates that maps configuration
 * names to list column and filter-field types, plus the shared animation duration.
 */
using System.Linq;
using RentaRel.BusinessPlatform.Lists.Configuration;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Sql;
using RentaRel.BusinessPlatform.Lists.UserColumn;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;
using RentaRel.BusinessPlatform.Guts.ModularFilter;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    /// <summary>
    /// Implements IListsConfiguration directly rather than deriving from a shared provider base, so
    /// every member is defined in this class.
    /// </summary>
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(IListsConfiguration))]
    internal sealed class ListsWebConfigurationProvider : IListsConfiguration
    {
        /// <summary>
        /// Null until TypeReferenceTemplates is first read, after which it holds the collection
        /// returned on every later read.
        /// </summary>
        private TypeReferenceCollection m_typeReferenceCollection;

        public TypeReferenceCollection TypeReferenceTemplates
        {
            get
            {
                // Four column templates come first, each naming one type: SqlColumn is read as an
                // SQL configuration section and the other three as configuration elements. The
                // remaining eleven entries are filter fields, and each is read as a configuration
                // section. Each field entry pairs a flavour type with the field type it
                // configures; for example, the entry named DateField pairs
                // DateFieldSpecificFlavour with DateField.
                return m_typeReferenceCollection ?? (m_typeReferenceCollection = new TypeReferenceCollection(
                    string.Empty,
                    new TypeReference[] { new TypeReference("SqlColumn", typeof(SqlColumn), TypeReference.ReferencedTypeKind.SqlConfigurationSection),
                    new TypeReference("Column", typeof(WebColumnDefinition), TypeReference.ReferencedTypeKind.ConfigurationElement),
                    new TypeReference("ColumnValue", typeof(ValueColumnDefinition), TypeReference.ReferencedTypeKind.ConfigurationElement),
                    new TypeReference("UserNameColumn", typeof(UserNameColumnDefinition), TypeReference.ReferencedTypeKind.ConfigurationElement),

                    new TypeReference("BoolField", typeof(BoolFieldSpecificFlavour), typeof(BoolField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("PeselField", typeof(PeselFieldSpecificFlavour), typeof(PeselField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("ZipCodeField", typeof(ZipCodeFieldSpecificFlavour), typeof(ZipCodeField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("TextField", typeof(TextFieldSpecificFlavour), typeof(TextField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("DateField", typeof(DateFieldSpecificFlavour), typeof(DateField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("NipField", typeof(NipFieldSpecificFlavour), typeof(NipField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("RegonField", typeof(RegonFieldSpecificFlavour), typeof(RegonField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("SqlSelectableListField", typeof(SqlSelectableListFieldSpecificFlavour), typeof(SqlSelectableListField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("SubQueryFieldSpecificFlavour", typeof(SubQueryFieldSpecificFlavour), typeof(SubQueryListField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("SdmDicListField", typeof(SdmDicListFieldSpecificFlavour), typeof(SdmDicListField), TypeReference.ReferencedTypeKind.ConfigurationSection),
                    new TypeReference("WrapperField", typeof(WrapperFieldSpecificFlavour), typeof(WrapperField), TypeReference.ReferencedTypeKind.ConfigurationSection)}.ToList()

                    ));
            }

        }

        /// <summary>
        /// Same value the forms provider reports, taken from
        /// WebControlBehavioursConfigurationProvider on every read rather than cached here.
        /// </summary>
        public int AnimationDuration
        {
            get
            {
                return WebControlBehavioursConfigurationProvider.GetAnimationDuration();
            }
        }
    }
}
