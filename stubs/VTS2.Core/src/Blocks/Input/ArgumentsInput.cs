// Stands in for the VTS2 data source block that sends the record a package is called with (its call arguments), so the package's blocks work on the caller's record.
using System.Collections.Generic;
using System.Xml.Serialization;
using VTS2.Base.Data;
using VTS2.Base.Data.Query;
using VTS2.Core.Links;

namespace VTS2.Core.Blocks.Input {
  /// <summary>
  /// Sends the package's <see cref="PackageContext.Arguments"/> record, once per run, through its output port; blocks
  /// after it change that very record.
  /// </summary>
  public class ArgumentsInput : BaseBlock {
    private readonly HashSet<RuntimeThreadContext> m_sent = new HashSet<RuntimeThreadContext>();

    [XmlIgnore]
    [PortInfo(PortInfoAttribute.IO.Outport)]
    public LinkPort Output;

    protected internal override bool IsInputBlock() => true;

    protected internal override bool IsOutputBlock() => false;

    /// <summary>
    /// The schema of the package's call arguments.
    /// </summary>
    public RecordSpec Output_GetRecordSchema() => Package?.CallArgumentsSchema?.RootRecord;

    protected internal override void InitProcessing() {
      m_sent.Clear();
    }

    protected internal override bool ProcessData(LinkPort a_caller, QueryRecord a_what, RuntimeThreadContext a_context) {
      if (Package?.Arguments == null || !m_sent.Add(a_context)) {
        return false;
      }
      Output.Link?.PutData(Package.Arguments, a_context);
      return true;
    }
  }
}
