// Stands in for VTS2.Base.Data.CalcLang, the VTS2 formula language: the parsed formula tree, its type checking and its evaluation over data records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using VTS2.Base.Data.Types;

namespace VTS2.Base.Data.CalcLang {
  /// <summary>
  /// What a formula is checked against: the start record of each data tree and the functions.
  /// </summary>
  public class CalcBindContext {
    /// <summary>
    /// Gets the start record of each data tree ("" is the default tree).
    /// </summary>
    public IDictionary<string, RecordSpec> Trees { get; } = new Dictionary<string, RecordSpec>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Gets the functions, by prefix ("" for plain names).
    /// </summary>
    public IList<CalcFunctionSource> Functions { get; } = new List<CalcFunctionSource>();

    /// <summary>
    /// Gets the problems found.
    /// </summary>
    public IList<string> Errors { get; } = new List<string>();

    /// <summary>
    /// Gets the references found.
    /// </summary>
    public IList<PathNode> References { get; } = new List<PathNode>();
  }

  /// <summary>
  /// Functions offered under a prefix: the public methods of a type.
  /// </summary>
  public class CalcFunctionSource {
    public CalcFunctionSource(string a_prefix, Type a_type, Func<object> a_instance) {
      Prefix = a_prefix ?? string.Empty;
      Type = a_type;
      Instance = a_instance;
    }

    public string Prefix { get; }

    public Type Type { get; }

    public Func<object> Instance { get; }

    public MethodInfo Find(string a_name, int a_argumentCount) {
      return Type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
        .Where(m => m.DeclaringType != typeof(object))
        .FirstOrDefault(m => string.Equals(m.Name, a_name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == a_argumentCount);
    }
  }

  /// <summary>
  /// The data a formula is evaluated on: the record of each data tree.
  /// </summary>
  public class CalcEvalContext {
    public IDictionary<string, DataRecord> Trees { get; } = new Dictionary<string, DataRecord>(StringComparer.OrdinalIgnoreCase);
  }

  /// <summary>
  /// A node of a parsed formula.
  /// </summary>
  public abstract class CalcNode {
    /// <summary>
    /// Gets the type found by <see cref="Bind"/>.
    /// </summary>
    public Vts2TypeInfo Type { get; protected set; }

    /// <summary>
    /// Checks the node and works out its type; problems go to the context.
    /// </summary>
    public abstract Vts2TypeInfo Bind(CalcBindContext a_context);

    /// <summary>
    /// The value of the node.
    /// </summary>
    public abstract object Eval(CalcEvalContext a_context);

    /// <summary>
    /// The nodes under this one.
    /// </summary>
    public virtual IEnumerable<CalcNode> Children => Enumerable.Empty<CalcNode>();

    internal static Vts2Type TypeOf(Type a_type) {
      var type = Nullable.GetUnderlyingType(a_type) ?? a_type;
      if (type == typeof(decimal)) return new Vts2Decimal();
      if (type == typeof(long) || type == typeof(int)) return new Vts2Long();
      if (type == typeof(double) || type == typeof(float)) return new Vts2Double();
      if (type == typeof(bool)) return new Vts2Boolean();
      if (type == typeof(DateTime)) return new Vts2DateTime();
      if (type == typeof(Guid)) return new Vts2Guid();
      return new Vts2String();
    }
  }

  /// <summary>
  /// A number, text, true/false or null.
  /// </summary>
  public class LiteralNode : CalcNode {
    public LiteralNode(object a_value) {
      Value = a_value;
    }

    public object Value { get; }

    public override Vts2TypeInfo Bind(CalcBindContext a_context) {
      Type = Value == null ? new Vts2TypeInfo(new Vts2String(), false) : new Vts2TypeInfo(TypeOf(Value.GetType()), true);
      return Type;
    }

    public override object Eval(CalcEvalContext a_context) => Value;
  }

  /// <summary>
  /// A reference to a field, in the default data tree or a named one ("tree:path").
  /// </summary>
  public class PathNode : CalcNode {
    private readonly List<int> m_steps = new List<int>();
    private int m_fieldIdx = -1;

    public PathNode(string a_treeName, SchemaPath a_path) {
      TreeName = a_treeName ?? string.Empty;
      Path = a_path;
    }

    /// <summary>
    /// Gets the data tree name ("" for the default one).
    /// </summary>
    public string TreeName { get; }

    /// <summary>
    /// Gets the path as written.
    /// </summary>
    public SchemaPath Path { get; }

    /// <summary>
    /// Gets the field or record referred to, once bound.
    /// </summary>
    public BaseSchemaObject Target { get; private set; }

    /// <summary>
    /// Gets whether the reference passes a repeating record, so it may stand for many values.
    /// </summary>
    public bool Multiple { get; private set; }

    public override Vts2TypeInfo Bind(CalcBindContext a_context) {
      RecordSpec start;
      if (!a_context.Trees.TryGetValue(TreeName, out start) || start == null) {
        a_context.Errors.Add("Unknown data tree '" + TreeName + "'.");
        Type = new Vts2TypeInfo(new Vts2String(), false);
        return Type;
      }
      a_context.References.Add(this);
      BaseSchemaObject current = start;
      m_steps.Clear();
      if (Path.IsAbsolute) {
        m_steps.Add(StepTop);
        current = start.TreeRoot;
      }
      var mandatory = true;
      foreach (var name in Path.NamesPath) {
        var record = current as RecordSpec;
        if (name == SchemaPath.ParentName) {
          current = current?.ParentRecord;
          m_steps.Add(StepUp);
        } else if (record?.ChildRecords[name] is RecordSpec child) {
          current = child;
          m_steps.Add(child.Idx);
          mandatory &= child.Mandatory;
          Multiple |= child.Multiple;
        } else if (record?.Fields[name] is FieldSpec field) {
          current = field;
          m_fieldIdx = field.Idx;
          mandatory &= field.Mandatory;
        } else {
          current = null;
        }
        if (current == null) {
          a_context.Errors.Add("Field '" + (TreeName.Length > 0 ? TreeName + ":" : string.Empty) + Path + "' was not found.");
          Type = new Vts2TypeInfo(new Vts2String(), false);
          return Type;
        }
      }
      Target = current;
      var targetField = current as FieldSpec;
      Type = targetField == null ? new Vts2TypeInfo(new Vts2String(), false) : new Vts2TypeInfo(targetField.Type, mandatory);
      return Type;
    }

    public override object Eval(CalcEvalContext a_context) {
      return EvalAll(a_context).FirstOrDefault();
    }

    /// <summary>
    /// Every value the reference stands for (many when it passes repeating records).
    /// </summary>
    public IEnumerable<object> EvalAll(CalcEvalContext a_context) {
      DataRecord start;
      if (!a_context.Trees.TryGetValue(TreeName, out start) || start == null) {
        return new object[] { null };
      }
      IEnumerable<DataRecord> current = new[] { start };
      foreach (var step in m_steps) {
        if (step == StepTop) {
          current = current.Select(Top);
        } else if (step == StepUp) {
          current = current.Select(i => i.Parent).Where(i => i != null);
        } else {
          var idx = step;
          current = current.SelectMany(i => i.ChildrenAt(idx));
        }
      }
      return m_fieldIdx < 0 ? current.Cast<object>() : current.Select(i => i[m_fieldIdx]);
    }

    private static DataRecord Top(DataRecord a_record) {
      while (a_record.Parent != null) {
        a_record = a_record.Parent;
      }
      return a_record;
    }

    private const int StepTop = -2;
    private const int StepUp = -1;
  }

  /// <summary>
  /// An operator with one operand (-, not).
  /// </summary>
  public class UnaryNode : CalcNode {
    public UnaryNode(string a_operator, CalcNode a_operand) {
      Operator = a_operator;
      Operand = a_operand;
    }

    public string Operator { get; }

    public CalcNode Operand { get; }

    public override IEnumerable<CalcNode> Children => new[] { Operand };

    public override Vts2TypeInfo Bind(CalcBindContext a_context) {
      var operand = Operand.Bind(a_context);
      Type = Operator == "-" ? operand : new Vts2TypeInfo(new Vts2Boolean(), operand.Mandatory);
      return Type;
    }

    public override object Eval(CalcEvalContext a_context) {
      var value = Operand.Eval(a_context);
      if (value == null) {
        return null;
      }
      if (Operator != "-") {
        return !Convert.ToBoolean(value, CultureInfo.InvariantCulture);
      }
      switch (value) {
        case long l: return -l;
        case double d: return -d;
        default: return -Convert.ToDecimal(value, CultureInfo.InvariantCulture);
      }
    }
  }

  /// <summary>
  /// An operator with two operands.
  /// </summary>
  public class BinaryNode : CalcNode {
    public BinaryNode(string a_operator, CalcNode a_left, CalcNode a_right) {
      Operator = a_operator;
      Left = a_left;
      Right = a_right;
    }

    public string Operator { get; }

    public CalcNode Left { get; }

    public CalcNode Right { get; }

    public override IEnumerable<CalcNode> Children => new[] { Left, Right };

    private bool IsLogical => Operator == "and" || Operator == "or";

    private bool IsComparison => Operator == "=" || Operator == "<>" || Operator == "<" || Operator == ">" || Operator == "<=" || Operator == ">=";

    public override Vts2TypeInfo Bind(CalcBindContext a_context) {
      var left = Left.Bind(a_context);
      var right = Right.Bind(a_context);
      var mandatory = left.Mandatory && right.Mandatory;
      if (IsLogical || IsComparison) {
        Type = new Vts2TypeInfo(new Vts2Boolean(), mandatory);
      } else if (Operator == "+" && (left.VtsType is Vts2String || right.VtsType is Vts2String)) {
        Type = new Vts2TypeInfo(new Vts2String(), mandatory);
      } else if (left.VtsType is Vts2Double || right.VtsType is Vts2Double) {
        Type = new Vts2TypeInfo(new Vts2Double(), mandatory);
      } else if (left.VtsType is Vts2Long && right.VtsType is Vts2Long && Operator != "/") {
        Type = new Vts2TypeInfo(new Vts2Long(), mandatory);
      } else if (IsNumber(left.VtsType) && IsNumber(right.VtsType)) {
        Type = new Vts2TypeInfo(new Vts2Decimal(), mandatory);
      } else {
        a_context.Errors.Add("Operator '" + Operator + "' cannot be applied to " + left.VtsType + " and " + right.VtsType + ".");
        Type = new Vts2TypeInfo(new Vts2String(), false);
      }
      return Type;
    }

    private static bool IsNumber(Vts2Type a_type) => a_type is Vts2Decimal || a_type is Vts2Long || a_type is Vts2Double;

    public override object Eval(CalcEvalContext a_context) {
      if (Operator == "and") {
        var l = Left.Eval(a_context);
        if (l is bool lb && !lb) return false;
        var r = Right.Eval(a_context);
        if (l == null || r == null) return null;
        return Convert.ToBoolean(r, CultureInfo.InvariantCulture);
      }
      if (Operator == "or") {
        var l = Left.Eval(a_context);
        if (l is bool lb && lb) return true;
        var r = Right.Eval(a_context);
        if (l == null || r == null) return null;
        return Convert.ToBoolean(r, CultureInfo.InvariantCulture);
      }
      var left = Left.Eval(a_context);
      var right = Right.Eval(a_context);
      if (IsComparison) {
        return Compare(left, right);
      }
      if (left == null || right == null) {
        return null;
      }
      if (Type.VtsType is Vts2String) {
        return Text(left) + Text(right);
      }
      if (Type.VtsType is Vts2Long) {
        var a = Convert.ToInt64(left, CultureInfo.InvariantCulture);
        var b = Convert.ToInt64(right, CultureInfo.InvariantCulture);
        switch (Operator) {
          case "+": return a + b;
          case "-": return a - b;
          case "*": return a * b;
          case "%": return a % b;
        }
      }
      if (Type.VtsType is Vts2Double) {
        var a = Convert.ToDouble(left, CultureInfo.InvariantCulture);
        var b = Convert.ToDouble(right, CultureInfo.InvariantCulture);
        switch (Operator) {
          case "+": return a + b;
          case "-": return a - b;
          case "*": return a * b;
          case "/": return a / b;
          case "%": return a % b;
        }
      }
      var x = Convert.ToDecimal(left, CultureInfo.InvariantCulture);
      var y = Convert.ToDecimal(right, CultureInfo.InvariantCulture);
      switch (Operator) {
        case "+": return x + y;
        case "-": return x - y;
        case "*": return x * y;
        case "/": return x / y;
        case "%": return x % y;
      }
      throw new InvalidOperationException("Unknown operator '" + Operator + "'.");
    }

    private object Compare(object a_left, object a_right) {
      if (a_left == null || a_right == null) {
        if (Operator == "=") return a_left == null && a_right == null;
        if (Operator == "<>") return !(a_left == null && a_right == null);
        return null;
      }
      int result;
      if (IsNumeric(a_left) && IsNumeric(a_right)) {
        result = Convert.ToDecimal(a_left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(a_right, CultureInfo.InvariantCulture));
      } else if (a_left is IComparable comparable && a_left.GetType() == a_right.GetType()) {
        result = comparable.CompareTo(a_right);
      } else {
        result = string.CompareOrdinal(Text(a_left), Text(a_right));
      }
      switch (Operator) {
        case "=": return result == 0;
        case "<>": return result != 0;
        case "<": return result < 0;
        case ">": return result > 0;
        case "<=": return result <= 0;
        default: return result >= 0;
      }
    }

    private static bool IsNumeric(object a_value) => a_value is decimal || a_value is long || a_value is int || a_value is double;

    private static string Text(object a_value) => a_value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : a_value?.ToString();
  }

  /// <summary>
  /// A function call: a built-in one (IF, ISNULL) or one of the registered functions.
  /// </summary>
  public class CallNode : CalcNode {
    private MethodInfo m_method;
    private CalcFunctionSource m_source;

    public CallNode(string a_prefix, string a_name, IReadOnlyList<CalcNode> a_arguments) {
      Prefix = a_prefix ?? string.Empty;
      Name = a_name;
      Arguments = a_arguments;
    }

    public string Prefix { get; }

    public string Name { get; }

    public IReadOnlyList<CalcNode> Arguments { get; }

    public override IEnumerable<CalcNode> Children => Arguments;

    private bool IsIf => Prefix.Length == 0 && (Name.Equals("IF", StringComparison.OrdinalIgnoreCase) || Name.Equals("IIF", StringComparison.OrdinalIgnoreCase));

    private bool IsCoalesce => Prefix.Length == 0 && (Name.Equals("ISNULL", StringComparison.OrdinalIgnoreCase) || Name.Equals("COALESCE", StringComparison.OrdinalIgnoreCase) || Name.Equals("NVL", StringComparison.OrdinalIgnoreCase));

    public override Vts2TypeInfo Bind(CalcBindContext a_context) {
      var arguments = Arguments.Select(i => i.Bind(a_context)).ToList();
      if (IsIf) {
        if (arguments.Count != 3) {
          a_context.Errors.Add(Name + " needs 3 arguments.");
          return Type = new Vts2TypeInfo(new Vts2String(), false);
        }
        var valueType = Arguments[1] is LiteralNode l && l.Value == null ? arguments[2] : arguments[1];
        return Type = new Vts2TypeInfo(valueType.VtsType, arguments[1].Mandatory && arguments[2].Mandatory);
      }
      if (IsCoalesce) {
        if (arguments.Count < 2) {
          a_context.Errors.Add(Name + " needs at least 2 arguments.");
          return Type = new Vts2TypeInfo(new Vts2String(), false);
        }
        return Type = new Vts2TypeInfo(arguments[0].VtsType, arguments.Any(i => i.Mandatory));
      }
      foreach (var source in a_context.Functions.Where(i => string.Equals(i.Prefix, Prefix, StringComparison.OrdinalIgnoreCase))) {
        var method = source.Find(Name, Arguments.Count);
        if (method != null) {
          m_method = method;
          m_source = source;
          var returnType = method.ReturnType;
          var nullable = !returnType.IsValueType || Nullable.GetUnderlyingType(returnType) != null;
          return Type = new Vts2TypeInfo(TypeOf(returnType), !nullable);
        }
      }
      a_context.Errors.Add("Function '" + (Prefix.Length > 0 ? Prefix + "." : string.Empty) + Name + "' with " + Arguments.Count + " arguments is not known.");
      return Type = new Vts2TypeInfo(new Vts2String(), false);
    }

    public override object Eval(CalcEvalContext a_context) {
      if (IsIf) {
        var condition = Arguments[0].Eval(a_context);
        return condition is bool b && b ? Arguments[1].Eval(a_context) : Arguments[2].Eval(a_context);
      }
      if (IsCoalesce) {
        foreach (var argument in Arguments) {
          var value = argument.Eval(a_context);
          if (value != null) {
            return value;
          }
        }
        return null;
      }
      var parameters = m_method.GetParameters();
      var values = new object[parameters.Length];
      for (var i = 0; i < parameters.Length; i++) {
        var type = parameters[i].ParameterType;
        if (typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string)) {
          values[i] = Arguments[i] is PathNode path ? path.EvalAll(a_context).ToList() : new List<object> { Arguments[i].Eval(a_context) };
          continue;
        }
        var value = Arguments[i].Eval(a_context);
        var target = Nullable.GetUnderlyingType(type) ?? type;
        values[i] = value == null || target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
      }
      var instance = m_method.IsStatic ? null : m_source.Instance();
      return m_method.Invoke(instance, values);
    }
  }
}
