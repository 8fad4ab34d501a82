using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.BusinessPlatform.Lists.Strategies;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Lists.Filters {
  /// <summary>
  /// The base of a custom filter control a list's wrapper filter hosts: it adds its own conditions to the query
  /// and, when it needs to, validates, changes the columns or the loaded records.
  /// </summary>
  public abstract class VbpCustomFilterBase : UserControl {
    public FormulaConfiguration Configuration { get; set; }

    /// <summary>
    /// Gets the filter hosting the control.
    /// </summary>
    protected IFilterField Field { get; private set; }

    /// <summary>
    /// Gets the configuration of the list the filter is in.
    /// </summary>
    protected Config ListConfig { get; private set; }

    public virtual bool AutoRun => false;

    /// <summary>
    /// Gets the client id of the input the filter's value is read from, if any.
    /// </summary>
    public virtual string FilterControlId => null;

    public virtual void Initialize(IFilterField a_field, Config a_config) {
      Field = a_field;
      ListConfig = a_config;
    }

    public abstract void ModifyRestrictions(List<Restrict> a_restricts, List<IColumn> a_columns);

    public virtual bool Validate(List<string> a_errors, List<string> a_warnings) => true;

    /// <summary>
    /// Changes the list's final conditions, after the parent and version keywords are filled.
    /// </summary>
    public virtual void ModifyGeneratedRestrictions(List<Restrict> a_restricts) { }

    public virtual void ModifyResult(DataTable a_results) { }

    public virtual void ModifyVisibleColumns(FlavouredObjectCollection<ColumnDefinition, ColumnDefinition> a_columns) { }

    public virtual void SetKeywordValues(IDictionary a_params) { }

    public virtual void SetValue(Filter a_filter) { }

    public virtual List<string> GetTabOrderSortedControlIds() => new List<string>();
  }
}
