using System;
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.DataSpaces;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Api.Runtime {
  /// <summary>
  /// The file-level settings a transformation is loaded and run with.
  /// </summary>
  public interface ISdoMetaContext {
    /// <summary>
    /// Gets the data space name.
    /// </summary>
    string DataSpace { get; }

    /// <summary>
    /// Gets the record path the outputs are written under.
    /// </summary>
    string OutputPath { get; }

    /// <summary>
    /// Gets the record path inputs are read from.
    /// </summary>
    string InputDataPath { get; }
  }

  /// <summary>
  /// A stored transformation as loaded for running: its content object and its settings.
  /// </summary>
  public class RuntimeTransformationDescription {
    /// <summary>
    /// Gets or sets the transformation content (the stored DTO).
    /// </summary>
    public object Value { get; set; }

    /// <summary>
    /// Gets or sets the settings.
    /// </summary>
    public ISdoMetaContext Meta { get; set; }
  }

  /// <summary>
  /// Loads stored transformations by storage id.
  /// </summary>
  public interface ITransformationLoader {
    /// <summary>
    /// Loads the transformation; null when this loader does not handle the entry.
    /// </summary>
    RuntimeTransformationDescription LoadOrNull(object a_storageId);
  }

  /// <summary>
  /// A transformation type supplied by a plug-in: it tells which aggregates a stored content
  /// defines and makes runners for it.
  /// </summary>
  public interface IExternalSdoRunnerFactory {
    /// <summary>
    /// Gets the type of the stored content the factory handles.
    /// </summary>
    Type ComponentType { get; }

    /// <summary>
    /// Lists the valid aggregates of <paramref name="a_dto"/> read against <paramref name="a_schema"/>.
    /// </summary>
    InfoData<IEnumerable<IAggregateData>> LoadValid(object a_dto, ISdoMetaContext a_meta, ISdoSchemaRecord a_schema, string a_fileName);

    /// <summary>
    /// Makes a runner.
    /// </summary>
    IExternalSdoRunner CreateRunner(RunnerCreateContext a_context);
  }

  /// <summary>
  /// Runs a plug-in transformation on one input and output record.
  /// </summary>
  public interface IExternalSdoRunner {
    /// <summary>
    /// Reads <paramref name="a_input"/> and writes the results into <paramref name="a_output"/>.
    /// </summary>
    void Execute(DataRecord a_input, DataRecord a_output);

    /// <summary>
    /// Collects state (errors) after the runs.
    /// </summary>
    void GatherStatePostExec();
  }

  /// <summary>
  /// What a plug-in needs to make a runner.
  /// </summary>
  public class RunnerCreateContext {
    /// <summary>
    /// Creates the context.
    /// </summary>
    public RunnerCreateContext(object a_dto, ISdoSchemaRecord a_inputSchema, ISdoSchemaRecord a_outputSchema, SdoGeneralDefinition a_definition) {
      Dto = a_dto;
      InputSchema = a_inputSchema;
      OutputSchema = a_outputSchema;
      Definition = a_definition;
    }

    /// <summary>
    /// Gets the stored content.
    /// </summary>
    public object Dto { get; }

    /// <summary>
    /// Gets the schema of the input record.
    /// </summary>
    public ISdoSchemaRecord InputSchema { get; }

    /// <summary>
    /// Gets the schema of the output record.
    /// </summary>
    public ISdoSchemaRecord OutputSchema { get; }

    /// <summary>
    /// Gets the file-level settings.
    /// </summary>
    public SdoGeneralDefinition Definition { get; }
  }
}
