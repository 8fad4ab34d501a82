namespace RentaRel.archITekt.Core.Composition
{
  /// <summary>
  /// The modes the archITekt tools run in.
  /// </summary>
  public enum ArchitektMode
  {
    /// <summary>The designer studio.</summary>
    Studio
  }
}
