using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using VTS2.Base.Data;
using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces
{
  /// <summary>
  /// Where a container's controls read their data: a path put before theirs and the list elements chosen on the
  /// way down.
  /// </summary>
  public interface IDataAccessContext
  {
    string AdditionalDataSource { get; }

    List<DataSourceInitializationInfo> CompleteDataSourceInitializers { get; }
  }

  /// <summary>
  /// Gives formulas the CTL tree (the calling control's own settings).
  /// </summary>
  public interface ICtlTreeGetter
  {
    DataRecord GetCtlTreeData(ValueExpression a_ve);
  }

  /// <summary>
  /// Holds the parameters the form was opened with.
  /// </summary>
  public interface IFormParametersContainer
  {
    InputParameters Parameters { get; }
  }

  /// <summary>
  /// Gives the form's main data record.
  /// </summary>
  public interface IMainDataRecordProvider
  {
    DataRecord MainDataRecord { get; }
  }
}

namespace RentaRel.BusinessPlatform.Forms.DataAccess
{
  /// <summary>
  /// A list element chosen for a data source path: its number, written at the given index of the path's text.
  /// </summary>
  public class DataSourceInitializationInfo
  {
    public DataSourceInitializationInfo(int a_dataSourceStringIndex, int a_listElementNumber)
    {
      DataSourceStringIndex = a_dataSourceStringIndex;
      ListElementNumber = a_listElementNumber;
    }

    public int ListElementNumber { get; set; }

    public int DataSourceStringIndex { get; set; }
  }
}
