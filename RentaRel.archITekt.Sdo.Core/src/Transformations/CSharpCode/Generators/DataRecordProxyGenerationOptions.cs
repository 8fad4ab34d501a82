/*
 * Option objects for the two proxy generators. DesignTimeRecordGeneratorOptions feeds
 * CreateDesignTimeSource, and RecordGeneratorOptions feeds CreateSource with a start path, naming,
 * schemas, a member writer and an access context.
 */
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
  internal class DesignTimeRecordGeneratorOptions
  {
    public string ProxyClassName { get; set; }

    public string TargetNamespace { get; set; }
    public System.Collections.Generic.IReadOnlyCollection<CSharpAggregateInfo> Aggregates { get; set; }
  }

  internal class RecordGeneratorOptions
  {
    public SchemaPath StartRecord { get; set; }
    public string TargetNamespace { get; set; }

    public System.Func<RecordSpec, string> ClassNaming { get; set; } = Naming.DefaultNaming;


    public RecordGenerationRoot SchemaRoot { get; set; }

    public IProxyWriter DataWriter { get; set; }
    /// <summary>
    /// Defaults to PathAccessContext.Empty rather than null, because the generator calls
    /// AccessedFields and FindAccessors on it without checking for null.
    /// </summary>
    public PathAccessContext AccessContext { get; set; } = PathAccessContext.Empty;
  }

  /// <summary>
  /// CreateSource resolves the start record in both of these schemas and walks them side by side.
  /// </summary>
  internal class RecordGenerationRoot
  {
    public RecordSpec DataSpaceSchema { get; set; }

    public RecordSpec UserSchema { get; set; }
  }
}
