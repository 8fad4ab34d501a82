using System.Collections.Generic;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters
{
  /// <summary>
  /// Element grupujący
  /// </summary>
  public class GroupView : UserControl
  {
    /// <summary>
    /// Liczba kolumn, w ilu kolumnach grupy mają wyświetlać się elementy grupy
    /// </summary>
    public int ColumnNumber
    {
      // The grid column count is set only through the constructor.
      get;
      private set;
    }

    /// <summary>
    /// Elementy grupy.
    /// </summary>
    public List<StandardField> Fields
    {
      get;
      private set;
    }

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="a_columnNumber">Liczba kolumn, w ilu kolumnach grupy mają wyświetlać się elementy grupy</param>
    /// <param name="a_standardFields">Elementy grupy</param>
    public GroupView( int a_columnNumber, List<StandardField> a_standardFields )
    {
      // The list is stored as given, so changes the caller makes later are visible through Fields.
      ColumnNumber = a_columnNumber;
      Fields = a_standardFields;
    }
  }
}
