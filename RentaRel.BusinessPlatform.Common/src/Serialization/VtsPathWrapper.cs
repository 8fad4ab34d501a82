using System;

namespace RentaRel.BusinessPlatform.Common.Serialization
{
  /// <summary>
  /// A data source path of a form control (e.g. "DOC.NAME"), as stored in its definition.
  /// </summary>
  [Serializable]
  public partial class VtsPathWrapper
  {
    public VtsPathWrapper(string a_dataSource)
    {
      DataSource = a_dataSource;
    }

    public string DataSource { get; }

    public override string ToString() => DataSource;
  }
}
