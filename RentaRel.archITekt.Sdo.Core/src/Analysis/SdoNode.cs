/*
 * A node of the SDO dependency graph, either a data reference or a computation, tagged with its
 * group, data space and aggregate description.
 */
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Dependencies;
using RentaRel.archITekt.Sdo.Core.Utils;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  [System.Diagnostics.DebuggerDisplay("{NodeType} {Name}")]
  public class SdoNode : IIdentifiable
  {
    public string Name { get; set; }
    public SdoNodeType NodeType { get; set; }
    public SdoNodeDataType? DataType { get; set; }
    public string Group { get; set; }
    public string DataSpace { get; set; }
    public AggregateDescription Aggregate { get; set; }
    /// <summary>
    /// Joins data space, a backslash, node type and name, with nothing between type and name. A
    /// computation and a data reference with one name in one data space therefore get different
    /// ids.
    /// </summary>
    public string Id => DataSpace + @"\" + NodeType + Name;
  }
}
