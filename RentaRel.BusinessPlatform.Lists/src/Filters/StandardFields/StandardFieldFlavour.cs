using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;

namespace RentaRel.BusinessPlatform.Lists.Filters.StandardFields {
  /// <summary>
  /// The definition of a standard filter field of a list.
  /// </summary>
  [Serializable]
  public class StandardFieldFlavour : BySubclassFlavour {
    public string FilterName { get; set; }
    public IColumn Column { get; set; }
    public List<IColumn> ColumnList { get; set; }
    public string LabelCellCssClass { get; set; }
    public string InputCellCssClass { get; set; }
    public string InputFieldCssClass { get; set; }
    public DynamicValue<string> Title { get; set; }
    public Size PrefferedSize { get; set; }
    public DynamicValue<FilterAutoRunStates> AutoRun { get; set; }
    public DynamicValue<bool> IsVisible { get; set; }
    public DynamicValue<FilterDefaultValue> DefaultInputText { get; set; }
  }

  [Serializable]
  public class PeselFieldSpecificFlavour : StandardFieldFlavour {
    public string InputType { get; set; }
    public Restrict.OP CompareOperator { get; set; }
  }

  [Serializable]
  public class NipFieldSpecificFlavour : StandardFieldFlavour {
    public string InputType { get; set; }
    public bool ConvertToInputType { get; set; }
    public bool AddColumnWhenNotEmpty { get; set; }
    public NipFieldType NipTypeSelected { get; set; }
    public bool WithoutDashes { get; set; }
    public WildcardSearchMode WildcardSearch { get; set; }
  }

  [Serializable]
  public class RegonFieldSpecificFlavour : StandardFieldFlavour {
    public string InputType { get; set; }
    public Restrict.OP CompareOperator { get; set; }
    public RegonFieldType RegonType { get; set; }
  }

  [Serializable]
  public class ZipCodeFieldSpecificFlavour : StandardFieldFlavour {
    public string InputType { get; set; }
    public Restrict.OP CompareOperator { get; set; }
  }
}
