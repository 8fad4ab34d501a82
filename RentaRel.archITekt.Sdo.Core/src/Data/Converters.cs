/*
 * Extension methods that convert between the stored table form and the decision table model. The
 * stored side is KeyHierarchy with KeyValue, ElementData with ElementKey, and KeyBinding; the
 * model side is DecisionKey, DecisionValue and DecisionKeyHeader. The stored form refers to keys
 * only by integer id, which the converters resolve through dictionaries keyed by id.
 * ToKeyHierarchy and ToKeyValue split a DecisionKey back into structure and values, the reverse of
 * ToDecisionKey.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Data
{
    internal static class Converters
    {
        /// <summary>
        /// Builds the key tree recursively, taking each node's data from keyValues by its id. Any
        /// id in the hierarchy that is missing from keyValues throws KeyNotFoundException, and null
        /// Children gives a key with no children.
        /// </summary>
        public static DecisionKey ToDecisionKey(this KeyHierarchy item, IReadOnlyDictionary<int, KeyValue> keyValues)
        {
            return new DecisionKey(
                item.Id,
                keyValues[item.Id].Value,
                keyValues[item.Id].Description,
                keyValues[item.Id].DataType,
                keyValues[item.Id].TemplatedName,
                item.Children?.Select(i => i.ToDecisionKey(keyValues)) ?? Enumerable.Empty<DecisionKey>());
        }

        /// <summary>
        /// Each ElementKey yields one top path and one left path at the same index, with ids
        /// resolved through keyValues. For example, Horizontal [3, 7] becomes the top path [key 3,
        /// key 7]. An unknown id throws.
        /// </summary>
        public static DecisionValue ToDecisionValue(this ElementData item, IReadOnlyDictionary<int, DecisionKey> keyValues)
        {
            return new DecisionValue
            {
                TypedValue = item.Value,
                TopPaths = item.Keys.Select(i => new List<DecisionKey>(i.Horizontal.Select(j => keyValues[j]).ToIList())).ToList(),
                LeftPaths = item.Keys.Select(i => new List<DecisionKey>(i.Vertical.Select(j => keyValues[j]).ToIList())).ToList(),
            };
        }

        /// <summary>
        /// A binding without a template data type falls back to
        /// TableAnalysis.DefaultTemplateFieldType.
        /// </summary>
        public static DecisionKeyHeader ToDecisionKeyHeader(this KeyBinding item)
        {
            return new DecisionKeyHeader
            {
                Name = item.Name,
                Role = item.Direction.ToRole(),
                TemplateDataType = item.TemplateDataType ?? TableAnalysis.DefaultTemplateFieldType,
            };
        }

        /// <summary>
        /// Hints list the path's key values joined by ", ", with null shown as "null". For example,
        /// top path values 2020 and null give HintH "2020, null".
        /// </summary>
        public static ElementData ToElementData(this DecisionValue item)
        {
            return new ElementData
            {
                Value = item.TypedValue,
                Keys = item.Paths.Select(x => new ElementKey
                {
                    Horizontal = x.TopPath.Select(i => i.Id).ToList(),
                    Vertical = x.LeftPath.Select(i => i.Id).ToList(),
                    HintH = string.Join(", ", x.TopPath.Select(i => i.Value?.ToString() ?? "null")),
                    HintV = string.Join(", ", x.LeftPath.Select(i => i.Value?.ToString() ?? "null")),
                }).ToList(),
            };
        }

        public static KeyValue ToKeyValue(this DecisionKey item)
        {
            return new KeyValue
            {
                Id = item.Id,
                Value = item.Value,
                DataType = item.DataType,
                TemplatedName = item.TemplatedName,
                Description = item.Description,
            };
        }

        /// <summary>
        /// Keeps only the ids and the tree shape; key data is stored separately through ToKeyValue.
        /// </summary>
        public static KeyHierarchy ToKeyHierarchy(this DecisionKey item)
        {
            return new KeyHierarchy
            {
                Id = item.Id,
                Children = item.Children.Select(i => i.ToKeyHierarchy()).ToList(),
            };
        }

        /// <summary>
        /// Walks depth-first in pre-order. A with children B (which has child C) and D yields A, B,
        /// C, D.
        /// </summary>
        public static IEnumerable<DecisionKey> YieldAll(this DecisionKey item)
        {
            yield return item;
            foreach (var i in item.Children.SelectMany(i => i.YieldAll()))
            {
                yield return i;
            }
        }
    }
}
