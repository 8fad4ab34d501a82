/*
 * Derives aggregate names from a description: the file name without its extension becomes the
 * local name, combined with the output path or used to find a group.
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core
{
    public static class SdoDescriptionExtensions
    {
        public static string AsSingleAggregate(this SdoDescription description)
        {
            // Example: output path \Agregaty and file C:\models\Rates.sdo give
            // AggregatePath.Combine("\Agregaty", "Rates").
            return AggregatePath.Combine(description.OutputPath.ToString(), description.LocalNameFromFile());
        }

        public static string AsSingleAggregateOutput(this SdoDescription description)
        {
            // Same computation as AsSingleAggregate, so both return equal strings.
            return AggregatePath.Combine(description.OutputPath.ToString(), description.LocalNameFromFile());
        }

        public static string LocalNameFromFile(this SdoDescription description)
        {
            return LocalNameFromFile(description.FullFilePath);
        }

        public static string LocalNameFromFile(this string filePath)
        {
            // A description whose FullFilePath was never set ends here with ArgumentNullException.
            if (filePath == null) throw new System.ArgumentNullException(nameof(filePath));
            return System.IO.Path.GetFileNameWithoutExtension(filePath);
        }

        public static string GroupName(this SdoDescription description)
        {
            return AggregatePath.GetGroupName(description.FullFilePath);
        }
    }
}
