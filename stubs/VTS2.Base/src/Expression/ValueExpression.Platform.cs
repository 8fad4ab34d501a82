// Stands in for VTS2.Base.Expression: what the form controls read of expressions and their data trees.
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data;
using VTS2.Base.Data.CalcLang;

namespace VTS2.Base.Expression {
  public partial class ValueExpression {
    /// <summary>
    /// Gets the names of the data trees the expression reads ("" for the default one).
    /// </summary>
    public HashSet<string> DataContextNames =>
      new HashSet<string>(m_root == null ? Enumerable.Empty<string>() : Flatten(m_root).OfType<PathNode>().Select(i => i.TreeName ?? string.Empty));
  }

  public partial class ValueExpressionRunner {
    /// <summary>
    /// Gives the data tree of <paramref name="a_registration"/> the record <paramref name="a_data"/> for the next evaluations.
    /// </summary>
    public void ReloadTreeData(ExprGroupDataProviderRegistration a_registration, DataRecord a_data) => m_groupRunner.ReLoadTreeData(a_registration, a_data);
  }

  public partial class ExprGroupDataProviderRegistration {
    internal ExpressionGroup Group { get; set; }

    /// <summary>
    /// Gets whether an expression of the group reads the data tree.
    /// </summary>
    public bool IsUsed => Group != null && Group.Expressions.Any(e => e.DataContextNames.Contains(Name));
  }
}
