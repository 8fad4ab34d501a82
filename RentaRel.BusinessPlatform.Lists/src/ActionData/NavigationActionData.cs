using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.VersionServer;
using MappingsMechanismBLL.Mappings;

namespace RentaRel.BusinessPlatform.Lists.ActionData
{
  /// <summary>
  /// Opens a form in the mode given, on the element a value gives (the selected one with
  /// <see cref="ListSelectedDynamicValue"/>).
  /// </summary>
  [Serializable]
  public class NavigateToFormActionData : BaseListActionData, INavigationArgs
  {
    public DynamicValue<VersionId> Form { get; set; }

    public DynamicValue<DisplayMode> Mode { get; set; }

    public DynamicValue<int> DestinationElementId { get; set; }

    public Parameters Parameters { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }
  }

  /// <summary>
  /// Opens a list, with the selected element as its parent when a selection is needed.
  /// </summary>
  [Serializable]
  public class NavigateToListActionData : BaseListActionData, INavigationArgs
  {
    public DynamicValue<VersionId> List { get; set; }

    public DynamicValue<string> ActionFilter { get; set; }

    public bool SelectionNeeded { get; set; }

    public Parameters Parameters { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }
  }

  /// <summary>
  /// Opens a form on a new element of the list (created at once and filled by mappings when
  /// <see cref="CreateElement"/> is set), linked to the list's parent element over the relation path given.
  /// </summary>
  [Serializable]
  public class AddElementActionData : BaseListActionData, INavigationArgs
  {
    public DynamicValue<VersionId> Form { get; set; }

    public Parameters Parameters { get; set; }

    public bool ForceElementSelection { get; set; }

    /// <summary>
    /// The data structure of the list's parent element.
    /// </summary>
    public DynamicValue<VersionId> DsVersion { get; set; }

    public string PrecedentElementRelationPath { get; set; }

    public bool CreateElement { get; set; }

    public DynamicValue<VersionId> CreateElementStructure { get; set; }

    public MappingsCollectionList Mappings { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }

    /// <summary>
    /// The mappings fill the element created.
    /// </summary>
    public DynamicValue<VersionId> GetMappingStructure() => CreateElementStructure;
  }

  /// <summary>
  /// The id of the list's selected element, as the list action publishes it to formulas ("SelectedId").
  /// </summary>
  [Serializable]
  public class ListSelectedDynamicValue : DynamicValue<int>
  {
    protected override int GetValueInternal(IDynamicValueContext a_context)
    {
      return Convert.ToInt32((a_context as IFormulaValueContext)?.Configuration.GetData("SelectedId"));
    }
  }

  /// <summary>
  /// A popup with a list to choose an element from.
  /// </summary>
  [Serializable]
  public class RelationBoxPopupArgs : IPopupArgs
  {
    public string WindowHeight { get; set; }

    public string WindowWidth { get; set; }

    public PopupType PopupType { get; set; }

    public string OpenFunction { get; set; }

    public string CloseFunction { get; set; }

    public string NameOfContainerToRefresh { get; set; }

    public ObjectsToRefresh ObjectToRefresh { get; set; }

    public DynamicValue<string> Title { get; set; }
  }
}
