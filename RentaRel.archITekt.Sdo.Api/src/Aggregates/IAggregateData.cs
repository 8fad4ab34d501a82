using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// What an aggregate is: its id, outputs, the paths it reads and where it writes.
  /// </summary>
  public interface IAggregateData {
    /// <summary>
    /// Gets the id of the aggregate.
    /// </summary>
    AggregateGlobalId GlobalUniqueId { get; }

    /// <summary>
    /// Gets the outputs.
    /// </summary>
    IReadOnlyCollection<AggregateOutputDescription> Outputs { get; }

    /// <summary>
    /// Gets the schema paths read.
    /// </summary>
    IReadOnlyList<AggregateDependency> Dependencies { get; }

    /// <summary>
    /// Gets the record path the outputs are written under.
    /// </summary>
    string OutputPath { get; }

    /// <summary>
    /// Gets the description text.
    /// </summary>
    string Description { get; }
  }

  /// <summary>
  /// One output of an aggregate.
  /// </summary>
  public class AggregateOutputDescription {
    /// <summary>
    /// Creates the output <paramref name="a_name"/> of type <paramref name="a_type"/>.
    /// </summary>
    public AggregateOutputDescription(string a_name, AggregateDataTypeInfo a_type) {
      Name = a_name;
      OutputDataType = a_type;
    }

    /// <summary>
    /// Gets the output name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the output type.
    /// </summary>
    public AggregateDataTypeInfo OutputDataType { get; }

    /// <summary>
    /// Gets or sets the description text.
    /// </summary>
    public string Description { get; set; }

    public override string ToString() => Name + ": " + OutputDataType;
  }

  /// <summary>
  /// Aggregate data as a loader found it in a transformation.
  /// </summary>
  public class AggregateSimpleDescription : IAggregateData {
    /// <summary>
    /// Creates the data.
    /// </summary>
    public AggregateSimpleDescription(AggregateGlobalId a_id, IEnumerable<AggregateOutputDescription> a_outputs,
      IEnumerable<AggregateDependency> a_dependencies, string a_outputPath, string a_description) {
      GlobalUniqueId = a_id;
      Outputs = new List<AggregateOutputDescription>(a_outputs);
      Dependencies = new List<AggregateDependency>(a_dependencies);
      OutputPath = a_outputPath;
      Description = a_description;
    }

    public AggregateGlobalId GlobalUniqueId { get; }

    public IReadOnlyCollection<AggregateOutputDescription> Outputs { get; }

    public IReadOnlyList<AggregateDependency> Dependencies { get; }

    public string OutputPath { get; }

    public string Description { get; }

    public override string ToString() => GlobalUniqueId.ToString();
  }
}
