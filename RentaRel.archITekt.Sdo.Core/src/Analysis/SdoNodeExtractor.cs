/*
 * Builds SdoNode values for dependency analysis. Input and output paths become data-reference
 * nodes described through DataSpaceAnalyzer, and named computations become aggregate nodes. Each
 * node also gets the aggregate description read from the source, which may be null. Input and
 * Output build identical nodes.
 */
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Dependencies;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public class SdoNodeExtractor : INodeDataExtractor<SdoNode, SdoNodeDescription>
  {
    private readonly IAggregateDescriptionSource _source;
    private readonly DataSpaceAnalyzer _analyzer;

    public SdoNodeExtractor(IAggregateDescriptionSource source, DataSpaceAnalyzer analyzer)
    {
      _source = source;
      _analyzer = analyzer;
    }

    public SdoNode Input(string value, SdoNodeDescription description)
    {
      var info = _analyzer.DescribePathOrNull(description.DataSpace, value);
      // A described path uses its defining aggregate. An unknown path, or one without a defining
      // aggregate, uses an id built from the data space and the raw value.
      var id = info?.DefiningAggregate ?? new AggregateGlobalId(description.DataSpace, value);

      return new SdoNode
      {
        Name = value,
        NodeType =  SdoNodeType.DataReference,
        Aggregate = _source.ReadOrNull(id),
        DataType = FindDataType(info),
        Group = description.GroupName,
        DataSpace = description.DataSpace
      };
    }

    /// <summary>
    /// Unknown paths count as scalars. The aggregate flag is checked before the record flag, so an
    /// item marked as both is an Aggregate.
    /// </summary>
    private static SdoNodeDataType FindDataType(DataSpaceItemInfo description)
    {
      if (description == null)
        return SdoNodeDataType.Scalar;

      if(description.IsAggregate)
        return SdoNodeDataType.Aggregate;
      
      if(description.IsRecord)
        return SdoNodeDataType.Record;

      return SdoNodeDataType.Scalar;
    }

    public SdoNode Output(string value, SdoNodeDescription description)
    {
      var info = _analyzer.DescribePathOrNull(description.DataSpace, value);
      var id = info?.DefiningAggregate ?? new AggregateGlobalId(description.DataSpace, value);

      return new SdoNode
      {
        Name = value,
        NodeType = SdoNodeType.DataReference,
        Aggregate = _source.ReadOrNull(id),
        DataType = FindDataType(info),
        Group = description.GroupName,
        DataSpace = description.DataSpace
      };
    }

    /// <summary>
    /// The aggregate id comes straight from the computation's name in its data space, and the data
    /// type is always Aggregate.
    /// </summary>
    public SdoNode Node(SdoNodeDescription description)
    {
      return new SdoNode
      {
        Name = description.Name,
        NodeType = SdoNodeType.Computation,
        Aggregate = _source.ReadOrNull(new AggregateGlobalId(description.DataSpace, description.Name)),
        DataType = SdoNodeDataType.Aggregate,
        Group = description.GroupName,
        DataSpace = description.DataSpace
      };
    }
  }
}
