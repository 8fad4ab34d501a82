using System;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;

namespace RentaRel.BusinessPlatform.Lists.ControlDefinition {
  /// <summary>
  /// How many rows of a list can be selected, and how.
  /// </summary>
  public enum SelectionType {
    Single,
    Multiple,
    CheckBox
  }

  /// <summary>
  /// Where the panels beside a list's action panel go.
  /// </summary>
  public enum ListActionPanelPositions {
    None,
    Left,
    Right,
    Both
  }

  /// <summary>
  /// What loads a list's records.
  /// </summary>
  [Serializable]
  public class DataLoaderDefinition {
    public IDataLoader LoaderInstance { get; set; }
  }
}
