namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// What an aggregate description stands for.
  /// </summary>
  public enum AggregateClass {
    /// <summary>
    /// A placeholder for an aggregate that was not found.
    /// </summary>
    Empty,
    /// <summary>
    /// An aggregate defined in an SDO file.
    /// </summary>
    Aggregate,
    /// <summary>
    /// All aggregates of one SDO file taken together.
    /// </summary>
    File,
    /// <summary>
    /// A group of aggregates listed in an .sdogroup file.
    /// </summary>
    Virtual,
    /// <summary>
    /// An aggregate fed by incoming events.
    /// </summary>
    EventReceptor
  }

  /// <summary>
  /// Analysis flags of an aggregate description.
  /// </summary>
  [System.Flags]
  public enum AggregateStatus {
    None = 0,
    /// <summary>
    /// The aggregate is part of a dependency cycle.
    /// </summary>
    Cycle = 1,
    /// <summary>
    /// The dependencies of the aggregate are known.
    /// </summary>
    Dependencies = 2,
    /// <summary>
    /// Some aggregates it contains were not found.
    /// </summary>
    MissingDependants = 4,
    /// <summary>
    /// An aggregate it contains is part of a cycle.
    /// </summary>
    HasCyclePart = 8,
    /// <summary>
    /// The aggregate contains itself through its groups.
    /// </summary>
    Circular = 16
  }
}
