using System;
using System.Collections;
using System.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Lists.Sql;
using RentaRel.Framework.Formula;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Lists {
  /// <summary>
  /// Lists run outside a list control (to fill a combo box, a tree or a scheduler).
  /// </summary>
  public static class ListDefinitionExtensions {
    /// <summary>
    /// All rows of the list <paramref name="a_listId"/> (its definition in <paramref name="a_definition"/>), under the
    /// parent <paramref name="a_parent"/> names and in the list's default order. The list's formulas read a configuration
    /// of their own, holding <paramref name="a_parameters"/> as the list's parameters, which <paramref name="a_prepare"/>
    /// may fill further; <paramref name="a_context"/> is the caller's (the form's) formula context.
    /// </summary>
    public static DataTable ExecuteListQuery(this VersionId a_listId, out ListDefinition a_definition, IFilterParent a_parent,
      IFormulaValueContext a_context, Action<IFormulaValueContext, ListDefinition> a_prepare = null, IDictionary a_parameters = null) {
      a_definition = ListDefinition.LoadFromVersionServerCache(a_listId) ?? throw new InvalidOperationException("The list " + a_listId?.Id + " has no valid definition.");
      var listContext = new FormulaValueContext(new FormulaConfiguration());
      listContext.Configuration.SetData("ListDefinition", a_definition);
      listContext.Configuration.SetData("ListParameters", new InputParameters(a_parameters ?? new Hashtable()));
      a_prepare?.Invoke(listContext, a_definition);
      var loader = (SqlDataLoader)a_definition.DataLoaderDefinition.LoaderInstance;
      loader.ParentId = a_parent?.ParentId;
      loader.ParentVersionId = a_parent?.ParentVersionId;
      return loader.LoadData(1, 0, a_definition.DefaultSort, out _);
    }
  }
}
