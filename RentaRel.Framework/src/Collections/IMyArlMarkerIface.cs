namespace RentaRel.Framework.Collections
{
  /// <summary>
  /// Marks the list of values kept under one key by <see cref="SortedMultimap"/> and <see cref="SortedSet"/>,
  /// so that it can be told apart from a single value that is itself a list.
  /// </summary>
  internal interface IMyArlMarkerIface
  {
  }
}
