using System;
using System.Collections;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;

namespace RentaRel.BusinessPlatform.Lists.Filters.Interfaces {
  /// <summary>
  /// What filters work in (the filter controller of a list).
  /// </summary>
  public interface IContext {
  }

  /// <summary>
  /// An object placed in a filter context.
  /// </summary>
  public interface IFilterObject {
    IContext FilterContext { get; set; }
  }

  /// <summary>
  /// Tells whether a filter takes part in the query.
  /// </summary>
  public interface IExpressionController {
    bool ShouldBeExpressed(IFilterField a_field);
  }

  /// <summary>
  /// A filter made of other filters.
  /// </summary>
  public interface IComplexFilter {
  }

  /// <summary>
  /// What the filter view renders a field's label and input cells with.
  /// </summary>
  public interface IFieldRenderDataProvider {
    DynamicValue<string> Title { get; }
    string LabelCellCssClass { get; }
    string InputCellCssClass { get; }
  }

  /// <summary>
  /// A filter of a list: it validates what was typed and adds its conditions to the list's query.
  /// </summary>
  public interface IFilterField : IFilterObject, IFormulaValueContext {
    bool AutoRun { get; set; }
    bool IsVisible { get; set; }
    IExpressionController ExpressionController { get; set; }
    BySubclassFlavour Flavour { get; }
    void InitializeFilter(IFormulaValueContext a_formulaValueContext);
    void Reset();
    bool Validate(List<string> a_errors, List<string> a_warnings);
    void SetKeywordValue(IDictionary a_params);
    void ModifyQuery(List<Restrict> a_restricts, List<IColumn> a_columns);
    void ModifyColumns(FlavouredObjectCollection<ColumnDefinition, ColumnDefinition> a_columns);
    void SetValue(Filter a_filter);
    List<string> GetTabOrderSortedControlIds();
  }

  /// <summary>
  /// The width a filter takes in the filter view, in columns of a row.
  /// </summary>
  [Serializable]
  public class Size {
    public static readonly Size HalfRow = new Size(1);

    public Size(int a_value) {
      Value = a_value;
    }

    /// <summary>
    /// Gets the number of columns.
    /// </summary>
    public int Value { get; }
  }
}

namespace RentaRel.BusinessPlatform.Lists.Filters.Interfaces {
  public static class FilterFieldChecks {
    /// <summary>
    /// Tells whether the filter is there with its definition.
    /// </summary>
    public static bool NotStandardFieldAndNotNull(this IFilterField a_field) {
      return a_field?.Flavour != null;
    }
  }
}
