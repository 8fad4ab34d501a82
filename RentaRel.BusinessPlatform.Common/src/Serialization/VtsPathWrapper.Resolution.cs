using System;
using RentaRel.archITekt.Core.Data;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Common.Serialization
{
  public partial class VtsPathWrapper
  {
    /// <summary>
    /// The characters that separate the names of a data source path.
    /// </summary>
    public static readonly char[] Separators = { '.', SchemaPath.Separator };

    [NonSerialized] private PathResolver m_resolver;
    [NonSerialized] private PathResolver m_initialResolver;

    /// <summary>
    /// Gets the path as a VTS2 schema path.
    /// </summary>
    public SchemaPath Path => new SchemaPath((DataSource ?? string.Empty).Replace('.', SchemaPath.Separator));

    /// <summary>
    /// Gets or sets the path resolved in the form's record after its mappings, once the form knows it.
    /// </summary>
    public PathResolver Resolver
    {
      get { return m_resolver; }
      set { m_resolver = value; }
    }

    /// <summary>
    /// Gets or sets the path resolved in the record as first read, once the form knows it.
    /// </summary>
    public PathResolver InitialResolver
    {
      get { return m_initialResolver; }
      set { m_initialResolver = value; }
    }

    /// <summary>
    /// The field or record at the path from <paramref name="a_start"/>; throws when there is none.
    /// </summary>
    public BaseSchemaObject ResolveElement(IRecordSpec a_start) => ((RecordSpec)a_start).ResolveElement(Path);

    /// <summary>
    /// <paramref name="a_path"/> (a schema path) as a data source of the entity <paramref name="a_context"/>.
    /// </summary>
    public static string GetPathWithContext(string a_path, string a_context) =>
      a_context + "." + (a_path ?? string.Empty).Trim(Separators).Replace(SchemaPath.Separator, '.');
  }
}

namespace RentaRel.BusinessPlatform.Common.Serialization
{
  public partial class VtsPathWrapper
  {
    /// <summary>
    /// The path <paramref name="a_dataSource"/>, resolved in <paramref name="a_record"/> (after the mappings) and in
    /// <paramref name="a_initialRecord"/> (as first read) where it leads somewhere there.
    /// </summary>
    public VtsPathWrapper(string a_dataSource, RecordSpec a_record, RecordSpec a_initialRecord) : this(a_dataSource)
    {
      m_resolver = a_record?.TryResolveElement(Path) != null ? new PathResolver(a_record, Path) : null;
      m_initialResolver = a_initialRecord?.TryResolveElement(Path) != null ? new PathResolver(a_initialRecord, Path) : null;
    }
  }
}
