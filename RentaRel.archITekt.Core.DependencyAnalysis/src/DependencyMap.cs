using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Core.DependencyAnalysis {
  /// <summary>
  /// Builds dependency graphs from computation descriptions: every read name becomes a parent of
  /// its computation and every written name a child of it. Nodes with the same id are one node.
  /// </summary>
  public class DependencyMap<TNode, TDescription>
    where TNode : IIdentifiable
    where TDescription : INodeDescription {
    private readonly INodeDataExtractor<TNode, TDescription> m_extractor;

    /// <summary>
    /// Creates the map using <paramref name="a_extractor"/> to make node values.
    /// </summary>
    public DependencyMap(INodeDataExtractor<TNode, TDescription> a_extractor) {
      m_extractor = a_extractor;
    }

    /// <summary>
    /// The graph of the given descriptions only.
    /// </summary>
    public IEnumerable<INode<TNode>> LocalMap(IEnumerable<TDescription> a_descriptions) {
      var nodes = new Dictionary<string, Node<TNode>>();
      var order = new List<Node<TNode>>();

      Node<TNode> GetOrAdd(TNode a_value) {
        Node<TNode> node;
        if (!nodes.TryGetValue(a_value.Id, out node)) {
          node = new Node<TNode>(a_value);
          nodes.Add(a_value.Id, node);
          order.Add(node);
        }
        return node;
      }

      foreach (var description in a_descriptions) {
        var computation = GetOrAdd(m_extractor.Node(description));
        foreach (var input in description.Input ?? Enumerable.Empty<string>()) {
          GetOrAdd(m_extractor.Input(input, description)).AddChild(computation);
        }
        foreach (var output in description.Output ?? Enumerable.Empty<string>()) {
          computation.AddChild(GetOrAdd(m_extractor.Output(output, description)));
        }
      }
      return order;
    }
  }
}
