/*
 * Input for table analysis: the table's dimensions, its cell values, table name, input and output
 * paths, and an optional table data type. Each TableDimension pairs column headers, which carry
 * roles, with the root keys of one axis.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    public class TableAnalysisContext
    {
        public IReadOnlyList<TableDimension> Dimensions { get; set; }
        public IReadOnlyList<DecisionValue> Items { get; set; }
        public string TableName { get; set; }
        public string OutputPath { get; set; }
        public string InputPath { get; set; }

        public AggregateDataTypeInfo? TableDataType { get; set; }
    }

    /// <summary>
    /// One table axis: its column headers with their roles, and the root keys along that axis.
    /// </summary>
    public class TableDimension
    {
        public IReadOnlyList<DecisionKeyHeader> Header { get; }
        public IReadOnlyList<DecisionKey> KeyValues { get; }
        public int Id { get; set; }

        public TableDimension(int id, IEnumerable<DecisionKeyHeader> header, IEnumerable<DecisionKey> keys)
        {
            this.Id = id;
            this.Header = header.AsReadOnly();
            this.KeyValues = keys.AsReadOnly();
        }

        /// <summary>
        /// True when any header has the given role; an empty header list gives false.
        /// </summary>
        public bool HasRole(KeyRole role)
        {
            return this.Header.Any(i => i.Role == role);
        }
    }
}
