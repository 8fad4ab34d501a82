/*
 * Converts between stored table-form data and the editable decision-table model, and builds the
 * runtime factory for that model. Loading an empty model goes through the same path as loading
 * saved data. Saving flattens the model's non-default cells, both key trees, the flat key list,
 * the header bindings and the layout sizes into a new TableFormData.
 */
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable;

namespace RentaRel.archITekt.Sdo.Core.Transformations
{
    public class DecisionTableSdo : SdoTypeDefinition<Data.TableFormData, DecisionTableModel, DecisionTableRuntimeFactory>
    {
        public override DecisionTableModel LoadEmptyModel(ISdoResolver resolver)
        {
            // An empty model is an empty table form passed through LoadModelFromDto, so new and
            // loaded models are built the same way.
            return LoadModelFromDto(Data.TableForms.Empty(), resolver);
        }

        /// <summary>
        /// New instances of this type start out invalid.
        /// </summary>
        public override bool ValidByDefault => false;

        public override DecisionTableModel LoadModelFromDto(TableFormData dto, ISdoResolver resolver)
        {
            // The model takes its data interaction and schema table analysis from the resolver.
            return new DecisionTableModel(dto, resolver.DataInteraction, resolver.SchemaTableAnalysis);
        }

        public override TableFormData SaveToDto(DecisionTableModel model)
        {
            return ToDto(model);
        }

        public static TableFormData ToDto(DecisionTableModel model)
        {
            return new TableFormData
            {
                Elements = model.Items.Where(i => i.TopPaths.Count > 1
                                                  || i.LeftPaths.Count > 1
                                                  || !string.IsNullOrEmpty(i.TypedValue)
                                   )
                    .Select(i => i.ToElementData())
                    .ToList(),
                HorizontalTree = model.TopKeys.Select(i => i.ToKeyHierarchy()).ToList(),
                VerticalTree = model.LeftKeys.Select(i => i.ToKeyHierarchy()).ToList(),
                Keys = model.LeftKeys.Concat(model.TopKeys)
                    .SelectMany(i => i.YieldAll())
                    .OrderBy(i => i.Id)
                    .Select(i => i.ToKeyValue())
                    .ToList(),
                HorizontalKeys = model.TopKeyNames.Select(ToKeyBinding).ToList(),
                VerticalKeys = model.LeftKeyNames.Select(ToKeyBinding).ToList(),
                CellWidth = model.CellWidth,
                CellHeight = model.CellHeight,
                HeaderHeight = model.HeaderHeight,
                VerticalHeaderWidth = model.VerticalHeaderWidth,
                HorizontalHeaderWidth = model.HorizontalHeaderWidth,
                TableDataType = model.TableDataType,
                Description = model.AggregateDescription
            };
        }

        /// <summary>
        /// Maps a key header to a binding, turning its Role into a Direction.
        /// </summary>
        private static KeyBinding ToKeyBinding(DecisionKeyHeader item)
        {
            return new KeyBinding
            {
                Name = item.Name,
                Direction = item.Role.ToDirection(),
                TemplateDataType = item.TemplateDataType
            };
        }

        public override DecisionTableRuntimeFactory BuildRuntimeFactory(ISdoRuntimeResolver resolver)
        {
            // The runtime factory needs only the resolver's table analysis.
            return new DecisionTableRuntimeFactory(resolver.TableAnalysis);
        }
    }
}
