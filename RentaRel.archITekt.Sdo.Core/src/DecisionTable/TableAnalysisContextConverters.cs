/*
 * Builds a TableAnalysisContext from one of two sources. The first is a DecisionTableModel, whose
 * keys are already resolved. The second is stored TableFormData, whose integer key ids are
 * resolved here through Converters. Both produce two dimensions and a list of DecisionValue items.
 * The overloads that take fewer arguments fill in items or paths and call the full version.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.Transformations;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    public static class TableAnalysisContextConverters
    {
        /// <summary>
        /// Converts decision table model to an analysis context.
        /// </summary>
        public static TableAnalysisContext ToTableAnalysisContext(this DecisionTableModel model, IEnumerable<DecisionValue> values, string tableName)
        {
            // Dimension ids come from DimensionIds.Top and DimensionIds.Left. The description
            // paths are converted to strings.
            return new TableAnalysisContext
            {
                Dimensions = new[]
                {
                    new TableDimension(DimensionIds.Top, model.TopKeyNames, model.TopKeys),
                    new TableDimension(DimensionIds.Left, model.LeftKeyNames, model.LeftKeys),
                },
                Items = values.ToList(),
                TableName = tableName,
                InputPath = model.Description.InputDataPath.ToString(),
                OutputPath = model.Description.OutputPath.ToString(),
                TableDataType = model.TableDataType,
            };
        }
        /// <summary>
        /// Converts decision table model to an analysis context.
        /// </summary>
        public static TableAnalysisContext ToTableAnalysisContext(this DecisionTableModel model, string tableName)
        {
            // Uses the model's own items as the cell values.
            return model.ToTableAnalysisContext(model.Items, tableName);
        }

        /// <summary>
        /// Converts table definition to analysis context.
        /// </summary>
        public static TableAnalysisContext ToAnalysisContext(this TableFormData table, ISdoMetaContext meta, string fileName)
        {
            // Takes the input and output paths from the meta context.
            return table.ToAnalysisContext(meta.InputDataPath, meta.OutputPath, fileName);
        }
        /// <summary>
        /// Converts table definition to analysis context.
        /// </summary>
        public static TableAnalysisContext ToAnalysisContext(this TableFormData table, string inputPath, string outputPath, string fileName)
        {
            // Duplicate key ids throw here in ToDictionary.
            var mapping = table.Keys.ToDictionary(k => k.Id);
            // VerticalTree becomes the top keys and HorizontalTree the left keys. The dimensions
            // below pair them the same way: HorizontalKeys with the left keys, VerticalKeys with
            // the top keys.
            var topKeys = table.VerticalTree.Select(k => k.ToDecisionKey(mapping)).ToList();
            var leftKeys = table.HorizontalTree.Select(k => k.ToDecisionKey(mapping)).ToList();
            // An id lookup over the keys from both trees as expanded by All(); the same id
            // appearing twice throws.
            var idToKey = topKeys.Concat(leftKeys)
                .SelectMany(i => i.All())
                .ToDictionary(k => k.Id);
            // The table name is derived from the file name by LocalNameFromFile.
            return new TableAnalysisContext
            {
                TableName = SdoDescriptionExtensions.LocalNameFromFile(fileName),
                OutputPath = outputPath,
                InputPath = inputPath,
                Dimensions = new[]
                {
                    new TableDimension(
                        0,
                        table.HorizontalKeys.Select(v => v.ToDecisionKeyHeader()),
                        leftKeys),
                    new TableDimension(
                        1,
                        table.VerticalKeys.Select(v => v.ToDecisionKeyHeader()),
                        topKeys),
                },
                Items = table.Elements
                    .Select(e => e.ToDecisionValue(idToKey))
                    .ToList(),
                TableDataType = table.TableDataType,
            };
        }
    }
}
