using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable C0103

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  /// <summary>
  /// Represents a tree of search results where each <see cref="TMatchContainer"/> in search tree contains a matched element defined by its <see cref="SearchEntry{TMatchValue}.Value"/> and address within the tree.
  /// <example>
  /// Container with value of "elementOld" has its address defined as "Record1/element/elementOld", as such "elementOld" is part of container corresponding to search entry
  /// <code>
  /// { 
  ///     Address : [ { Id: "Record1", Value: "Record1"}, { Id: "element", Value : "element"}, { Id : "element", Value : "elementOld"} ]
  ///     Value : [ 
  ///         { Address : [ Value: "Record1", Value: "element", Value : "elementOld" ], Value : "elementOld" }
  ///     ] 
  /// }
  /// </code></example>
  /// </summary>
  /// <typeparam name="TSearchContext">Type of search context, the instances of <see cref="AddressNode"/> are producing a value that can be used as object key when matching a value in the tree.
  /// defined by different instances of <typeparamref name="TSearchContext"/></typeparam>
  /// <typeparam name="TMatchValue">Type of match input.</typeparam>
  /// <typeparam name="TMatchContainer">Type of match output</typeparam>
  internal class SearchTree<TSearchContext, TMatchValue, TMatchContainer> : IEnumerable<TMatchContainer>
  {
    readonly IReadOnlyCollection<SearchNode> _nodes;

    /// <summary>
    /// Initializes new instance of <see cref="SearchTree{TSearchNode,TMatchValue,TMatchContainer}"/>
    /// </summary>
    /// <param name="address">Address used to defined how to search for <paramref name="paths"/></param>
    /// <param name="paths">Paths where each path is a match of <paramref name="address"/></param>
    /// <param name="matchBuilder">Match data selector, consumes a path value and produces match container value.</param>
    public SearchTree(
      IReadOnlyList<AddressNodeDefinition<TSearchContext>> address,
      IReadOnlyCollection<SearchEntry<TMatchValue>> paths,
      Func<IEnumerable<TMatchValue>, TMatchContainer> matchBuilder)
    {
      // Every problem is collected and reported in a single exception, instead of failing on the
      // first one.
      List<string> errors = FindInvalid(address, paths).ToList();

      if (errors.Count > 0)
      {
        throw new Exception(string.Join(Environment.NewLine, errors));
      }

      // The last address level (Count - 1) holds the match data. An empty address gives -1, and
      // any path then fails at Address[0].
      this._nodes = BuildNode(0, address.Count - 1, paths)
        .ToList();

      // Entries are grouped by their value at the current depth. For example, paths A/x/1 and
      // A/y/2 give one node A with children x and y.
      IEnumerable<SearchNode> BuildNode(int depth, int maxDepth, IEnumerable<SearchEntry<TMatchValue>> entries) =>
        entries
          .GroupBy(i => i.Address[depth]
                          .Value)
          .Select(i =>
          {
            // At the deepest level, all entries that share the full path go to matchBuilder
            // together, so duplicate paths are merged into one container.
            if (depth >= maxDepth)
            {
              return new SearchNode(i.Key, matchBuilder(i.Select(j => j.Value)), address[depth]);
            }

            List<SearchNode> children =
              BuildNode(depth + 1, maxDepth, i)
                .ToList();

            return new SearchNode(i.Key, children, address[depth]);
          });
    }

    static IEnumerable<string> FindInvalid(IReadOnlyCollection<AddressNodeDefinition<TSearchContext>> address, IReadOnlyCollection<SearchEntry<TMatchValue>> paths)
    {
      // Each path must have exactly as many nodes as the address definition.
      IEnumerable<string> lengthError = paths
        .Where(i => !(i.Address.Count == address.Count))
        .Select(i => $"Invalid path length {PathHelper(i)}. Expected length {address.Count}.");

      IEnumerable<string> pathError = paths
        .Where(path => path.Address.Count == address.Count)
        .Where(path => path.Address.Zip(address, (pNode, aNode) => pNode.Id == aNode.Id).Any(i => !i))
        .Select(path => $"Path {PathHelper(path)} has invalid format. Expected {string.Join(", ", address.Select(i => i.Id))}.");

      // Repeated Ids in the address are rejected.
      IEnumerable<string> collisionError = address
        .GroupBy(i => i.Id)
        .Where(i => i.Count() > 1)
        .Select(i => $"The element {i.Key} occurs multiple times in searched path.");

      return lengthError.Concat(pathError).Concat(collisionError);
    }
    internal static string PathHelper(SearchEntry<TMatchValue> entry) =>
      string.Join(", ", entry.Address.Select(i => i.Id));

    /// <summary>
    /// Attempt to match <paramref name="searchContext"/> with a value in tree.
    /// </summary>
    /// <param name="searchContext">Search key to attempt a match.</param>
    /// <param name="result">Result container.</param>
    /// <returns>if match was succesfull </returns>
    public bool TryGetValue(TSearchContext searchContext, out TMatchContainer result)
    {
      result = default;

      // Descends one level per loop. At each level the first child whose key equals the context's
      // selected value is taken, and there is no backtracking to other children.
      IReadOnlyCollection<SearchNode> nodes = _nodes;
      while (true)
      {
        SearchNode node =
          nodes
            .FirstOrDefault(i =>
            {
              object nodeValue = i.Address.ValueSelector(searchContext);
              // A null key matches only a null selected value.
              return i.NodeKey?.Equals(nodeValue) ?? nodeValue == null;
            });

        if (node == null)
        {
          return false;
        }

        if (node.HasMatchData)
        {
          result = node.MatchData;
          return true;
        }

        nodes = node.Children;
      }
    }

    public IEnumerator<TMatchContainer> GetEnumerator()
    {
      // Depth-first walk, so containers are yielded in stack order rather than in insertion order.
      Stack<SearchNode> stack = this._nodes.ToStack();
      while (stack.Count > 0)
      {
        SearchNode i = stack.Pop();
        stack.PushRange(i.Children);
        if (i.HasMatchData)
        {
          yield return i.MatchData;
        }
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    class SearchNode
    {
      /// <summary>
      /// Leaf node: it holds the match data and has no children.
      /// </summary>
      public SearchNode(object nodeKey, TMatchContainer matchData, AddressNodeDefinition<TSearchContext> address)
      {
        this.HasMatchData = true;
        this.NodeKey = nodeKey;
        this.MatchData = matchData;
        this.Address = address;
        this.Children = Array.Empty<SearchNode>();
      }

      /// <summary>
      /// Inner node: it has no match data, and HasMatchData stays false.
      /// </summary>
      public SearchNode(object nodeKey, IEnumerable<SearchNode> children, AddressNodeDefinition<TSearchContext> address)
      {
        this.NodeKey = nodeKey;
        this.Address = address;
        this.Children = children.ToList();
      }

      public AddressNodeDefinition<TSearchContext> Address { get; }

      public object NodeKey { get; }

      public TMatchContainer MatchData { get; }

      public bool HasMatchData { get; }

      public IReadOnlyCollection<SearchNode> Children { get; }
    }
  }

  /// <summary>
  /// Factory for <see cref="SearchTree{TSearchContext,TMatchValue,TMatchContainer}"/> when <c>TMatchContainer</c> is <c>IReadOnlyCollection{TMatchValue}</c>
  /// </summary>
  internal static class SearchTree
  {
    public static SearchTree<TSearchContext, TMatchValue, IReadOnlyCollection<TMatchValue>> Create<TSearchContext, TMatchValue>(
      IEnumerable<AddressNodeDefinition<TSearchContext>> address,
      IEnumerable<SearchEntry<TMatchValue>> paths)
    {
      return new SearchTree<TSearchContext, TMatchValue, IReadOnlyCollection<TMatchValue>>(address.ToList(), paths.ToList(),
        i => i.ToList());
    }


    /// <inheritdoc cref="SearchTree{TSearchContext,TMatchValue,TMatchContainer}.SearchTree"/>
    public static SearchTree<TSearchContext, TMatchValue, TMatchContainer> Create<TSearchContext, TMatchValue, TMatchContainer>(
      IEnumerable<AddressNodeDefinition<TSearchContext>> address,
      IEnumerable<SearchEntry<TMatchValue>> paths,
      Func<IEnumerable<TMatchValue>, TMatchContainer> matchBuilder)
    {
      return new SearchTree<TSearchContext, TMatchValue, TMatchContainer>(address.ToList(), paths.ToList(), matchBuilder);
    }
  }

  internal class SearchEntry<TMatchValue>
  {
    public TMatchValue Value { get; set; }

    public IReadOnlyList<AddressNode> Address { get; set; }
  }

  internal class AddressNodeDefinition<TSearchContext>
  {
    public string Id { get; set; }

    public Func<TSearchContext, object> ValueSelector { get; set; }
  }


  internal class AddressNode
  {
    public string Id { get; set; }

    public object Value { get; set; }
  }
}
