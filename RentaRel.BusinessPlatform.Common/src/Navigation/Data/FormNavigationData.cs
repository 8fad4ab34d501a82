using System;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to a form, on one element.
  /// </summary>
  [Serializable]
  public class FormNavigationData : EventArgNavigation, INavigationArgsWithInputParameters {
    /// <summary>
    /// Gets or sets the form to open.
    /// </summary>
    public VersionId FormId { get; set; }

    /// <summary>
    /// Gets or sets the id of the element to show.
    /// </summary>
    public object ElementId { get; set; }

    public DisplayMode FormMode { get; set; }

    public bool SimplePageMode { get; set; }

    public bool Async { get; set; }

    public bool Popup { get; set; }

    public int? PrecedentElementId { get; set; }

    public VersionId PrecedentElementStructureVersion { get; set; }

    public string PrecedentElementRelationPath { get; set; }

    /// <summary>
    /// Gets or sets how the form opens; in the documents view unless told otherwise, as links and their parsing take it.
    /// </summary>
    public FormOpenType FormOpenType { get; set; } = FormOpenType.DocumentView;

    public InputParameters Parameters { get; set; }

    /// <summary>
    /// Whether the form's data access drops what it read before the form is shown.
    /// </summary>
    public bool RefreshData { get; set; }
  }
}
