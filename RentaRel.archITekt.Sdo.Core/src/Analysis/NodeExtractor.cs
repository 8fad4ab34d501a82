/*
 * Wraps data items in INode graph nodes, built either from a children function or from ids that
 * link each item to the items producing it. Both builders create one WrappingNode per item, then
 * fill the parent and child lists in both directions, so any node can be walked up or down. Unwrap
 * turns nodes back into their values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RentaRel.archITekt.Core.DependencyAnalysis;
using VTS2.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public static class NodeExtractor
  {
    public static IReadOnlyCollection<INode<TData>> FromChildRelation<TData>(IEnumerable<TData> data, Func<TData, string> idSelector, Func<TData, IEnumerable<TData>> childrenSelector, Func<TData, bool> filterPredicate = null)
    {
      // The filter applies to the top-level items and to every child list, so an item that fails
      // it never becomes a node or an edge.
      var children = filterPredicate == null ? childrenSelector : i => childrenSelector(i).Where(filterPredicate);
      var topLevel = filterPredicate == null ? data : data.Where(filterPredicate);

      // Keys use the items' own equality. Each child of a yielded item is yielded too, so the
      // child lookup below never misses.
      var allItems = Flatten(topLevel, children, new HashSet<TData>()).ToDictionary(i => i, i => new WrappingNode<TData>(i, idSelector));

      foreach (var item in allItems.Values)
      {
        // childrenSelector runs a second time here, so it must return the same items it gave
        // Flatten. Parent lists fill up as each item adds itself to its children.
        var childWrappings = children(item.Value).Select(i => allItems[i]).ToList();

        foreach (var child in childWrappings)
        {
          child.InternalParents.Add(item);
        }

        item.InternalChildren = childWrappings;
      }

      return allItems.Values;
    }

    public static IReadOnlyCollection<INode<TData>> FromParentRelationWithManyOutputs<TData>(this IReadOnlyCollection<TData> data, Func<TData, string> idSelector, Func<TData, IEnumerable<string>> outputIdSelector, Func<TData, IEnumerable<string>> parentIdSelector)
    {
      var nodes  = data.Select(i => new WrappingNode<TData>(i, idSelector)).ToList();
      // Each output id maps to its node, and two items that share an output id make ToDictionary
      // throw.
      var lookup = nodes.SelectMany(i => outputIdSelector(i.Value).Select(j => new { Node = i, Key = j })).ToDictionary(i => i.Key, i => i.Node);

      foreach (var node in nodes)
      {
        // Parent ids with no producing item are dropped, and a parent id listed twice gives a
        // duplicate edge.
        node.InternalParents = parentIdSelector(node.Value).Select(i => lookup.GetIfPresent(i)).Where(i => i != null).ToList();

        foreach (var parent in node.InternalParents)
        {
          parent.InternalChildren.Add(node);
        }
      }

      return nodes;
    }

    private static IEnumerable<TData> Flatten<TData>(IEnumerable<TData> topLevel, Func<TData, IEnumerable<TData>> childrenSelector, HashSet<TData> lookup)
    {
      foreach (var item in topLevel)
      {
        if (!lookup.Contains(item))
        {
          lookup.Add(item);

          yield return item;

          // The shared lookup set lets cycles and shared children end, visiting depth-first in
          // first-seen order.
          foreach (var child in Flatten(childrenSelector(item), childrenSelector, lookup))
          {
            yield return child;
          }
        }
      }
    }
    public static IEnumerable<TData> Unwrap<TData>(this IEnumerable<INode<TData>> nodes)
    {
      return nodes.Select(i => i.Value);
    }

    [DebuggerDisplay("{Id}")]
    private class WrappingNode<TData> : INode<TData>
    {
      private readonly Func<TData, string> _idSelector;

      public List<WrappingNode<TData>> InternalParents { get; set; } = new List<WrappingNode<TData>>();

      public List<WrappingNode<TData>> InternalChildren { get; set; } = new List<WrappingNode<TData>>();

      public WrappingNode(TData value, Func<TData, string> idSelector)
      {
        Value         = value;
        _idSelector   = idSelector;
      }

      public TData Value { get; }

      /// <summary>
      /// Computed from the wrapped value on each read, not stored.
      /// </summary>
      public string Id => _idSelector(Value);

      IReadOnlyCollection<INode> INode.Parents  => InternalParents;
      IReadOnlyCollection<INode> INode.Children => InternalChildren;

      IReadOnlyCollection<INode<TData>> INode<TData>.Parents  => InternalParents;
      IReadOnlyCollection<INode<TData>> INode<TData>.Children => InternalChildren;
    }
  }
}
