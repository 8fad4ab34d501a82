using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Serialization;

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces
{
  /// <summary>
  /// A control of a form, as its definition and as the live control built from it.
  /// </summary>
  public interface IBaseControl
  {
    string Name { get; }
  }

  /// <summary>
  /// A control holding other controls.
  /// </summary>
  public interface IBaseContainer : IBaseControl
  {
  }

  /// <summary>
  /// A control placed in a cell of its container's grid.
  /// </summary>
  public interface ICell
  {
    int Column { get; }
    int Row { get; }
    int ColumnSpan { get; }
    int RowSpan { get; }
  }

  /// <summary>
  /// A container laying its controls out in a table of rows and columns.
  /// </summary>
  public interface ITableLayoutContainer
  {
    int ColumnCount { get; }
    int RowCount { get; }
  }

  /// <summary>
  /// The live main form, as its controls reach it at run time.
  /// </summary>
  public interface IMainFormRt : IMainForm
  {
  }

  /// <summary>
  /// A live form control, reaching its form at run time.
  /// </summary>
  public interface IWebBaseControlRt : IBaseControl
  {
    IMainFormRt Form { get; }
  }
}

namespace RentaRel.BusinessPlatform.Forms
{
  using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

  /// <summary>
  /// A control bound to a field of the form's record by its data source path.
  /// </summary>
  public interface IDataBoundControl : IBaseControl
  {
    VtsPathWrapper DataSource { get; }
  }
}
