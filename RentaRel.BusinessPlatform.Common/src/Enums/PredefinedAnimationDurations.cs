namespace RentaRel.BusinessPlatform.Common.Enums
{
  /// <summary>
  /// The animation speeds a site may name in its control behaviours configuration.
  /// </summary>
  public enum PredefinedAnimationDurations
  {
    Fast,
    Normal,
    Slow
  }

  public static class PredefinedAnimationDurationsExtensions
  {
    /// <summary>
    /// The duration in milliseconds (the client's usual fast, normal and slow speeds).
    /// </summary>
    public static int GetDuration(this PredefinedAnimationDurations a_duration)
    {
      switch (a_duration)
      {
        case PredefinedAnimationDurations.Fast: return 200;
        case PredefinedAnimationDurations.Slow: return 600;
        default: return 400;
      }
    }
  }
}
