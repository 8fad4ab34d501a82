namespace RentaRel.BusinessPlatform.Workflow.Activation
{
  /// <summary>
  /// The priority of work sent to the workers.
  /// </summary>
  public enum Priority
  {
    Low = 0,
    Normal = 1,
    High = 2,
    Background = Low,
    Default = Normal,
    Standard = Normal,
    Immediate = High
  }
}
