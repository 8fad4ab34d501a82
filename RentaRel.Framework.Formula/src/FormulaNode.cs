using System.Collections.Generic;

namespace RentaRel.Framework.Formula {
  /// <summary>
  /// A formula node whose value is of the kind <typeparamref name="TReturnType"/> names; its
  /// arguments are its child nodes, in order.
  /// </summary>
  public abstract class FormulaNode<TReturnType> : INode {
    #region Fields

    private readonly List<INode> m_children = new List<INode>();

    #endregion

    #region Properties

    /// <summary>
    /// Gets the child nodes.
    /// </summary>
    public IList<INode> Children {
      get { return m_children; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Adds a child node as the next argument.
    /// </summary>
    public void AddChild(INode a_child) {
      m_children.Add(a_child);
    }

    /// <inheritdoc />
    public abstract NodeValue CalculateValue(FormulaConfiguration a_configuration);

    #endregion
  }
}
