// Stands in for VTS2.Base.Expression.ValueExpression, one expression of the VTS2 engine: parsed, type-checked against the group's data trees and evaluated over data records.
using System;
using System.Collections.Generic;
using System.Linq;
using MetaParser.Parser;
using VTS2.Base.Data;
using VTS2.Base.Data.CalcLang;
using VTS2.Base.Data.Types;

namespace VTS2.Base.Expression {
  /// <summary>
  /// An expression that computes one value within its group.
  /// </summary>
  public partial class ValueExpression {
    private readonly List<ExpressionError> m_errors = new List<ExpressionError>();
    private CalcNode m_root;
    private List<CalcToken> m_tokens = new List<CalcToken>();
    private CalcBindContext m_bound;

    internal ValueExpression(ExpressionGroup a_group) {
      ExprGroup = a_group;
    }

    /// <summary>
    /// Gets the group the expression belongs to.
    /// </summary>
    public ExpressionGroup ExprGroup { get; }

    /// <summary>
    /// Gets the expression text.
    /// </summary>
    public string Text { get; private set; }

    /// <summary>
    /// Gets the schema object the expression computes (its "this"), if set.
    /// </summary>
    public object ThisContext { get; private set; }

    /// <summary>
    /// Gets the problems found.
    /// </summary>
    public IReadOnlyList<ExpressionError> Errors => m_errors;

    /// <summary>
    /// Gets whether a problem keeps the expression from running.
    /// </summary>
    public bool CriticalError => m_errors.Any(i => i.Severity == ExpressionError.SeverityEnum.Error);

    /// <summary>
    /// Gets the parsed form of the expression.
    /// </summary>
    public SyntaxTree SemanticTree => CalcLexer.ToSyntaxTree(m_tokens);

    /// <summary>
    /// Sets the schema object the expression computes.
    /// </summary>
    public void SetThis(object a_this) {
      ThisContext = a_this;
    }

    /// <summary>
    /// Reads <paramref name="a_text"/>; false (with an error) when it is not a valid expression.
    /// </summary>
    public bool Parse(string a_text) {
      Text = a_text;
      m_errors.Clear();
      m_bound = null;
      try {
        m_tokens = CalcLexer.Tokenize(a_text);
        m_root = CalcParser.Parse(m_tokens);
        return true;
      } catch (CalcSyntaxException ex) {
        m_root = null;
        m_errors.Add(new ExpressionError(ExpressionError.SeverityEnum.Error, ex.Message));
        return false;
      }
    }

    /// <summary>
    /// Checks the expression against the group's trees and returns its type; null when it was
    /// not parsed.
    /// </summary>
    public Vts2TypeInfo EvalSchema() {
      return EvalSchema(false, false);
    }

    /// <summary>
    /// Checks the expression against the group's trees and returns its type.
    /// </summary>
    public Vts2TypeInfo EvalSchema(bool a_runtime, bool a_strict) {
      if (m_root == null) {
        return null;
      }
      m_errors.RemoveAll(i => i.FromBinding);
      m_bound = ExprGroup.CreateBindContext();
      var type = m_root.Bind(m_bound);
      foreach (var error in m_bound.Errors) {
        m_errors.Add(new ExpressionError(ExpressionError.SeverityEnum.Error, error) { FromBinding = true });
      }
      return type;
    }

    /// <summary>
    /// Gets the fields the checked expression reads.
    /// </summary>
    public IEnumerable<IReferencedPath> ReferencedPaths {
      get {
        if (m_bound == null) {
          return Enumerable.Empty<IReferencedPath>();
        }
        return m_bound.References.Where(i => i.Target != null).Select(i => (IReferencedPath)new ReferencedPath(i)).ToList();
      }
    }

    /// <summary>
    /// The paths named in the expression text, as written.
    /// </summary>
    public IEnumerable<SchemaPath> GetPlainReferencedSchemaPaths() {
      return m_root == null ? Enumerable.Empty<SchemaPath>() : Flatten(m_root).OfType<PathNode>().Select(i => i.Path).ToList();
    }

    /// <summary>
    /// Prepares the checked expression to run; throws when it has critical errors.
    /// </summary>
    public void Compile() {
      if (m_root == null || m_bound == null || CriticalError) {
        throw new InvalidOperationException("Expression '" + Text + "' cannot be compiled: " + string.Join("; ", m_errors.Select(i => i.Message)));
      }
    }

    /// <summary>
    /// A runner of the expression within <paramref name="a_groupRunner"/>.
    /// </summary>
    public ValueExpressionRunner CreateRunner(ExpressionGroupRunner a_groupRunner) {
      if (m_bound == null) {
        EvalSchema();
      }
      Compile();
      var functions = new CalcBindContext();
      foreach (var tree in m_bound.Trees) {
        functions.Trees[tree.Key] = tree.Value;
      }
      foreach (var function in a_groupRunner.Functions) {
        functions.Functions.Add(function);
      }
      var root = CalcParser.Parse(m_tokens);
      root.Bind(functions);
      return new ValueExpressionRunner(root, a_groupRunner);
    }

    private static IEnumerable<CalcNode> Flatten(CalcNode a_node) {
      yield return a_node;
      foreach (var child in a_node.Children.SelectMany(Flatten)) {
        yield return child;
      }
    }

    public override string ToString() => Text;
  }

  /// <summary>
  /// Runs an expression on data records.
  /// </summary>
  public partial class ValueExpressionRunner {
    private readonly CalcNode m_root;
    private readonly ExpressionGroupRunner m_groupRunner;

    internal ValueExpressionRunner(CalcNode a_root, ExpressionGroupRunner a_groupRunner) {
      m_root = a_root;
      m_groupRunner = a_groupRunner;
    }

    /// <summary>
    /// The value for <paramref name="a_record"/>, the record of the default tree, converted to
    /// the expression's type.
    /// </summary>
    public object EvalData(DataRecord a_record) {
      var value = m_root.Eval(m_groupRunner.CreateEvalContext(a_record));
      return m_root.Type?.VtsType == null ? value : m_root.Type.VtsType.Convert(value);
    }
  }

  /// <summary>
  /// A problem found in an expression.
  /// </summary>
  public class ExpressionError {
    /// <summary>
    /// How serious a problem is.
    /// </summary>
    public enum SeverityEnum {
      Warning,
      Error
    }

    public ExpressionError(SeverityEnum a_severity, string a_message) {
      Severity = a_severity;
      Message = a_message;
    }

    public SeverityEnum Severity { get; }

    public string Message { get; }

    internal bool FromBinding { get; set; }

    public override string ToString() => Severity + ": " + Message;
  }

  /// <summary>
  /// A field an expression reads.
  /// </summary>
  public interface IReferencedPath {
    /// <summary>
    /// Gets the data tree name ("" for the default one).
    /// </summary>
    string TreeName { get; }

    /// <summary>
    /// Gets what the path resolved to.
    /// </summary>
    ResolvedPath PathRes { get; }
  }

  /// <summary>
  /// What a path of an expression resolved to.
  /// </summary>
  public class ResolvedPath {
    public ResolvedPath(BaseSchemaObject a_target) {
      Target = a_target;
    }

    /// <summary>
    /// Gets the field or record.
    /// </summary>
    public BaseSchemaObject Target { get; }

    /// <summary>
    /// Gets the field; null when the path leads to a record.
    /// </summary>
    public FieldSpec TargetField => Target as FieldSpec;

    /// <summary>
    /// Gets the absolute path of the target.
    /// </summary>
    public SchemaPath PathRooted => Target.PathFromRoot();
  }

  internal class ReferencedPath : IReferencedPath {
    public ReferencedPath(PathNode a_node) {
      TreeName = a_node.TreeName;
      PathRes = new ResolvedPath(a_node.Target);
    }

    public string TreeName { get; }

    public ResolvedPath PathRes { get; }
  }
}
