using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// An aggregate as the catalogue knows it: its definition file, outputs, dependencies and, for
  /// groups, the aggregates it contains.
  /// </summary>
  public class AggregateDescription : IAggregateData {
    /// <summary>
    /// Creates the description of <paramref name="a_name"/> defined in <paramref name="a_file"/>.
    /// </summary>
    public AggregateDescription(string a_name, SdoAggregateDefinition a_file, AggregateClass a_class) {
      Name = a_name;
      File = a_file;
      Class = a_class;
    }

    /// <summary>
    /// Gets the aggregate name (relative to the output path).
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the definition file.
    /// </summary>
    public SdoAggregateDefinition File { get; }

    /// <summary>
    /// Gets what the description stands for.
    /// </summary>
    public AggregateClass Class { get; }

    /// <summary>
    /// Gets or sets the analysis flags.
    /// </summary>
    public AggregateStatus Status { get; set; }

    /// <summary>
    /// Gets or sets the kind of transformation that defines the aggregate.
    /// </summary>
    public string AggregateType { get; set; }

    /// <summary>
    /// Gets or sets the schema paths read.
    /// </summary>
    public IReadOnlyList<AggregateDependency> Dependencies { get; set; } = new AggregateDependency[0];

    /// <summary>
    /// Gets or sets the outputs.
    /// </summary>
    public IReadOnlyCollection<AggregateOutputDescription> Outputs { get; set; } = new AggregateOutputDescription[0];

    /// <summary>
    /// Gets or sets the aggregates a group contains; empty for a plain aggregate.
    /// </summary>
    public IReadOnlyCollection<AggregateDescription> DependantAggregates { get; set; } = new AggregateDescription[0];

    /// <summary>
    /// Gets or sets a preview text.
    /// </summary>
    public string Preview { get; set; }

    /// <summary>
    /// Gets or sets the content hash.
    /// </summary>
    public string Hash { get; set; }

    /// <summary>
    /// Gets or sets the description text.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets the data space of the definition file.
    /// </summary>
    public string DataSpace => File.DataSpace;

    /// <summary>
    /// Gets the record path the outputs are written under.
    /// </summary>
    public string OutputPath => File.OutputPath;

    /// <summary>
    /// Gets the record path inputs are read from.
    /// </summary>
    public string InputDataPath => File.InputDataPath;

    /// <summary>
    /// Gets the definition file name.
    /// </summary>
    public string FileName => File.FileName;

    /// <summary>
    /// Gets the storage id of the definition file.
    /// </summary>
    public object StorageId => File.StorageId;

    /// <summary>
    /// Gets the group (folder) of the definition file.
    /// </summary>
    public string GroupName => AggregatePath.GetGroupName(FileName);

    /// <summary>
    /// Gets the id: the data space and the full path of the aggregate.
    /// </summary>
    public AggregateGlobalId GlobalUniqueId => new AggregateGlobalId(DataSpace, AggregatePath.GetFullPath(Name, OutputPath));

    /// <summary>
    /// Gets the full path of the aggregate in its data space.
    /// </summary>
    public string FullPath => GlobalUniqueId.FullPath;

    /// <summary>
    /// Gets whether the aggregate has one output named as itself.
    /// </summary>
    public bool IsSimple => Outputs.Count == 1 && Outputs.First().Name == Name;

    /// <summary>
    /// Gets the full paths of the outputs.
    /// </summary>
    public IEnumerable<string> AbsoluteOutputPaths => Outputs.Select(i => AggregatePath.GetFullPath(i.Name, OutputPath));

    public override string ToString() => GlobalUniqueId.ToString();
  }
}
