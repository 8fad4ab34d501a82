using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// A value computed by a VTS2 expression over the data its context fills in (an <see cref="IExpressionValueContext"/>).
  /// </summary>
  [Serializable]
  public class ExpressionValue<T> : DynamicValue<T> {
    [NonSerialized] private ValueExpression m_expression;

    /// <summary>
    /// Gets or sets the expression, parsed in its group.
    /// </summary>
    public ValueExpression Expression {
      get { return m_expression; }
      set { m_expression = value; }
    }

    /// <summary>
    /// The paths (from the tree's root) the expression reads in the data tree <paramref name="a_treeName"/>.
    /// </summary>
    public HashSet<string> GetReferencedPaths(string a_treeName) =>
      new HashSet<string>((Expression?.ReferencedPaths ?? Enumerable.Empty<IReferencedPath>())
        .Where(p => string.Equals(p.TreeName, a_treeName, StringComparison.OrdinalIgnoreCase))
        .Select(p => p.PathRes.PathRooted.ToString()));

    protected override T GetValueInternal(IDynamicValueContext a_context) {
      var context = a_context as IExpressionValueContext ?? throw new InvalidOperationException("An expression value needs an expression context.");
      var runner = context.FillExpressionGroupRunnerData(Expression, context.FillValueExpressionData(Expression));
      var value = runner.EvalData(null);
      return value == null ? default(T) : value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
    }
  }

  /// <summary>
  /// A handler set to do nothing.
  /// </summary>
  public class EmptyDynamicHandler : DynamicHandler {
    public override void Invoke(DynamicContext a_context) {
    }
  }

  /// <summary>
  /// A dictionary view chosen from another dictionary: the view's id, with the dictionary's structure and category.
  /// </summary>
  [Serializable]
  public class DictionaryExternalViewConstantValue : ConstantValue<Guid> {
    public RentaRel.VersionServer.VersionId DictionaryStructure { get; set; }

    public Guid DictionaryCategory { get; set; }
  }
}
