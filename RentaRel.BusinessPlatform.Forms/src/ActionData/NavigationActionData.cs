using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Forms.ActionData
{
  // An alias here, for Forms' own Parameters namespace would hide the type.
  using Parameters = RentaRel.BusinessPlatform.Common.Navigation.Parameters.Parameters;

  /// <summary>
  /// Which element a form action works on: the form's (None), the one under a data key of the form, the one a
  /// value gives, or none at all (All: a new element).
  /// </summary>
  public enum CustomIdMode
  {
    None,
    DataKey,
    AbstractValue,
    All
  }

  /// <summary>
  /// The data of a form action that names the element it works on.
  /// </summary>
  public interface ICustomIdActionData
  {
    CustomIdMode CustomIdMode { get; }

    VtsPathWrapper DataSource { get; }

    DynamicValue<int> ElementId { get; }
  }

  /// <summary>
  /// Opens a form in the mode given, on the element the form action names.
  /// </summary>
  [Serializable]
  public class NavigateToFormActionData : FormActionData, INavigationArgs, ICustomIdActionData
  {
    public DynamicValue<VersionId> Form { get; set; }

    public DynamicValue<DisplayMode> Mode { get; set; }

    public Parameters Parameters { get; set; }

    public DynamicValue<bool> ResetBreadcrumb { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }

    public CustomIdMode CustomIdMode { get; set; }

    public VtsPathWrapper DataSource { get; set; }

    public DynamicValue<int> ElementId { get; set; }
  }

  /// <summary>
  /// Opens a list, with the form's element as its parent.
  /// </summary>
  [Serializable]
  public class NavigateToListActionData : FormActionData, INavigationArgs
  {
    public DynamicValue<VersionId> List { get; set; }

    public DynamicValue<string> ActionFilter { get; set; }

    public Parameters Parameters { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }
  }
}
