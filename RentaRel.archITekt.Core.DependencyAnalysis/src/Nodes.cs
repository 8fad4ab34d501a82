using System.Collections.Generic;

namespace RentaRel.archITekt.Core.DependencyAnalysis {
  /// <summary>
  /// Something with an id that is unique within its graph.
  /// </summary>
  public interface IIdentifiable {
    /// <summary>
    /// Gets the id.
    /// </summary>
    string Id { get; }
  }

  /// <summary>
  /// A node of a dependency graph: parents are what it depends on, children what depends on it.
  /// </summary>
  public interface INode : IIdentifiable {
    /// <summary>
    /// Gets the nodes this node depends on.
    /// </summary>
    IReadOnlyCollection<INode> Parents { get; }

    /// <summary>
    /// Gets the nodes that depend on this node.
    /// </summary>
    IReadOnlyCollection<INode> Children { get; }
  }

  /// <summary>
  /// A dependency graph node carrying a value.
  /// </summary>
  public interface INode<T> : INode {
    /// <summary>
    /// Gets the value.
    /// </summary>
    T Value { get; }

    /// <summary>
    /// Gets the nodes this node depends on.
    /// </summary>
    new IReadOnlyCollection<INode<T>> Parents { get; }

    /// <summary>
    /// Gets the nodes that depend on this node.
    /// </summary>
    new IReadOnlyCollection<INode<T>> Children { get; }
  }

  /// <summary>
  /// Which side of a relation a node stands on.
  /// </summary>
  public enum NodeRelationType {
    /// <summary>
    /// The node produces (a computation).
    /// </summary>
    Parent,
    /// <summary>
    /// The node is produced or read (a data reference).
    /// </summary>
    Child
  }

  /// <summary>
  /// The description of a computation: the names it reads and the names it writes.
  /// </summary>
  public interface INodeDescription {
    /// <summary>
    /// Gets the names read.
    /// </summary>
    IReadOnlyCollection<string> Input { get; }

    /// <summary>
    /// Gets the names written.
    /// </summary>
    IReadOnlyCollection<string> Output { get; }
  }

  /// <summary>
  /// Turns a description and the names in it into graph node values.
  /// </summary>
  public interface INodeDataExtractor<TNode, in TDescription> {
    /// <summary>
    /// The value for a name the computation reads.
    /// </summary>
    TNode Input(string a_value, TDescription a_description);

    /// <summary>
    /// The value for a name the computation writes.
    /// </summary>
    TNode Output(string a_value, TDescription a_description);

    /// <summary>
    /// The value for the computation itself.
    /// </summary>
    TNode Node(TDescription a_description);
  }

  /// <summary>
  /// A plain graph node with editable links.
  /// </summary>
  public class Node<T> : INode<T> where T : IIdentifiable {
    /// <summary>
    /// Creates the node for <paramref name="a_value"/>.
    /// </summary>
    public Node(T a_value) {
      Value = a_value;
    }

    public T Value { get; }

    public string Id => Value.Id;

    /// <summary>
    /// Gets the editable parent list.
    /// </summary>
    public List<Node<T>> ParentList { get; } = new List<Node<T>>();

    /// <summary>
    /// Gets the editable child list.
    /// </summary>
    public List<Node<T>> ChildList { get; } = new List<Node<T>>();

    IReadOnlyCollection<INode<T>> INode<T>.Parents => ParentList;

    IReadOnlyCollection<INode<T>> INode<T>.Children => ChildList;

    IReadOnlyCollection<INode> INode.Parents => ParentList;

    IReadOnlyCollection<INode> INode.Children => ChildList;

    /// <summary>
    /// Links <paramref name="a_child"/> under this node, once.
    /// </summary>
    public void AddChild(Node<T> a_child) {
      if (!ChildList.Contains(a_child)) {
        ChildList.Add(a_child);
      }
      if (!a_child.ParentList.Contains(this)) {
        a_child.ParentList.Add(this);
      }
    }

    public override string ToString() => Id;
  }
}
