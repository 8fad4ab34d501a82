using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to a help topic.
  /// </summary>
  [Serializable]
  public class HelpNavigationData : EventArgNavigation {
    /// <summary>
    /// The address the help topics are under.
    /// </summary>
    public string BaseAddress { get; set; }

    public string TopicId { get; set; }
  }
}
