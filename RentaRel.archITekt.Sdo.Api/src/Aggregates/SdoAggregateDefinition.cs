using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// The file-level settings of a stored transformation: its data space, where it reads and
  /// writes, and where it is stored.
  /// </summary>
  public class SdoGeneralDefinition {
    /// <summary>
    /// Creates the definition.
    /// </summary>
    public SdoGeneralDefinition(string a_dataSpace, object a_storageId, SdoVersionStorageInfo a_versionStorageInfo,
      string a_outputPath, string a_inputDataPath) {
      DataSpace = a_dataSpace;
      StorageId = a_storageId;
      VersionStorageInfo = a_versionStorageInfo;
      OutputPath = a_outputPath;
      InputDataPath = a_inputDataPath;
    }

    /// <summary>
    /// Gets the data space name.
    /// </summary>
    public string DataSpace { get; }

    /// <summary>
    /// Gets the id the file has in its storage.
    /// </summary>
    public object StorageId { get; }

    /// <summary>
    /// Gets where and in which version the file is stored.
    /// </summary>
    public SdoVersionStorageInfo VersionStorageInfo { get; }

    /// <summary>
    /// Gets the record path the outputs are written under.
    /// </summary>
    public string OutputPath { get; }

    /// <summary>
    /// Gets the record path inputs are read from.
    /// </summary>
    public string InputDataPath { get; }

    /// <summary>
    /// Gets the file name in its storage.
    /// </summary>
    public string FileName => VersionStorageInfo?.FileName ?? StorageId?.ToString();

    public override string ToString() => FileName;
  }

  /// <summary>
  /// A stored transformation file with the aggregates it defines.
  /// </summary>
  public class SdoAggregateDefinition : SdoGeneralDefinition {
    /// <summary>
    /// Creates the definition; <paramref name="a_aggregates"/> builds the aggregates, which get
    /// this definition as their owner.
    /// </summary>
    public SdoAggregateDefinition(string a_dataSpace, object a_storageId, SdoVersionStorageInfo a_versionStorageInfo,
      string a_outputPath, string a_inputDataPath, Func<SdoAggregateDefinition, IEnumerable<AggregateDescription>> a_aggregates)
      : base(a_dataSpace, a_storageId, a_versionStorageInfo, a_outputPath, a_inputDataPath) {
      Aggregates = a_aggregates(this).ToList();
    }

    /// <summary>
    /// Gets the aggregates the file defines.
    /// </summary>
    public IReadOnlyCollection<AggregateDescription> Aggregates { get; }
  }
}
