/*
 * Tracks which child aggregates each parent is still missing. One map lists the parents waiting on
 * each child, and the other counts open children per parent. AddMissingChild updates both maps,
 * RemoveMissingChild undoes one pair, and HasMissingChildren reads the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.AggregateGroups;

internal class MissingChildrenLookup
{
  private readonly Dictionary<AggregateGlobalId, List<AggregateGlobalId>> _childrenToParents = [];
  private readonly Dictionary<AggregateGlobalId, int> _parentToChildrenCount = [];

  public void AddMissingChild(AggregateGlobalId parentId, AggregateGlobalId childId)
  {
    _childrenToParents.GetOrAddNew(childId).Add(parentId);

    if (_parentToChildrenCount.ContainsKey(parentId))
    {
      _parentToChildrenCount[parentId]++;
    }
    else
    {
      _parentToChildrenCount.Add(parentId, 1);
    }
  }

  public IEnumerable<AggregateGlobalId> ParentsForChild(AggregateGlobalId childId)
  {
    //prevent modification of the original list
    var l = _childrenToParents.GetIfPresent(childId)?.ToList();
    return l ?? [];
  }

  public void RemoveMissingChild(AggregateGlobalId parentId, AggregateGlobalId childId)
  {
    // childId must have been added before, or this indexer throws KeyNotFoundException. A pair
    // added twice is stored twice, and each call removes only one occurrence.
    if (!_childrenToParents[childId].Remove(parentId))
    {
      return;
    }

    // The count drops only when a pair was really removed, and it never goes below zero. For
    // example, two adds for parent P give 2, and one removal leaves 1.
    _parentToChildrenCount[parentId] = Math.Max(0, _parentToChildrenCount[parentId] - 1);
  }

  public bool HasMissingChildren(AggregateGlobalId parentId)
  {
    return _parentToChildrenCount.TryGetValue(parentId, out int count) && count > 0;
  }
}
