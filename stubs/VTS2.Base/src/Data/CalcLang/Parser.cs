// Stands in for VTS2.Base.Data.CalcLang, the VTS2 formula language: reading a formula into its tree.
using System;
using System.Collections.Generic;

namespace VTS2.Base.Data.CalcLang {
  /// <summary>
  /// Reads a formula. Precedence, lowest first: or (||), and (&amp;&amp;), not (!), comparisons
  /// (= == &lt;&gt; != &lt; &gt; &lt;= &gt;=), + -, * / %, unary minus. A data tree other than the
  /// default one is named before a colon ("template:Rate").
  /// </summary>
  public class CalcParser {
    private readonly List<CalcToken> m_tokens;
    private int m_position;

    private CalcParser(List<CalcToken> a_tokens) {
      m_tokens = a_tokens;
    }

    /// <summary>
    /// The tree of <paramref name="a_tokens"/>; throws <see cref="CalcSyntaxException"/>.
    /// </summary>
    public static CalcNode Parse(List<CalcToken> a_tokens) {
      var parser = new CalcParser(a_tokens);
      var node = parser.ParseOr();
      if (parser.Current.Kind != CalcTokenKind.End) {
        throw new CalcSyntaxException("Unexpected '" + parser.Current.Text + "'.", parser.Current.Position);
      }
      return node;
    }

    private CalcToken Current => m_tokens[m_position];

    private CalcToken Next(int a_offset = 1) => m_tokens[Math.Min(m_position + a_offset, m_tokens.Count - 1)];

    private bool IsOperator(params string[] a_texts) {
      if (Current.Kind == CalcTokenKind.Operator) {
        return Array.IndexOf(a_texts, Current.Text) >= 0;
      }
      if (Current.Kind == CalcTokenKind.Name) {
        foreach (var text in a_texts) {
          if (string.Equals(text, Current.Text, StringComparison.OrdinalIgnoreCase) && char.IsLetter(text[0])) {
            return true;
          }
        }
      }
      return false;
    }

    private CalcNode ParseOr() {
      var left = ParseAnd();
      while (IsOperator("or", "||")) {
        m_position++;
        left = new BinaryNode("or", left, ParseAnd());
      }
      return left;
    }

    private CalcNode ParseAnd() {
      var left = ParseNot();
      while (IsOperator("and", "&&")) {
        m_position++;
        left = new BinaryNode("and", left, ParseNot());
      }
      return left;
    }

    private CalcNode ParseNot() {
      if (IsOperator("not", "!")) {
        m_position++;
        return new UnaryNode("not", ParseNot());
      }
      return ParseComparison();
    }

    private CalcNode ParseComparison() {
      var left = ParseAdditive();
      if (IsOperator("=", "==", "<>", "!=", "<", ">", "<=", ">=")) {
        var op = Current.Text;
        m_position++;
        op = op == "==" ? "=" : op == "!=" ? "<>" : op;
        return new BinaryNode(op, left, ParseAdditive());
      }
      return left;
    }

    private CalcNode ParseAdditive() {
      var left = ParseMultiplicative();
      while (IsOperator("+", "-")) {
        var op = Current.Text;
        m_position++;
        left = new BinaryNode(op, left, ParseMultiplicative());
      }
      return left;
    }

    private CalcNode ParseMultiplicative() {
      var left = ParseUnary();
      while (IsOperator("*", "/", "%")) {
        var op = Current.Text;
        m_position++;
        left = new BinaryNode(op, left, ParseUnary());
      }
      return left;
    }

    private CalcNode ParseUnary() {
      if (IsOperator("-")) {
        m_position++;
        return new UnaryNode("-", ParseUnary());
      }
      return ParsePrimary();
    }

    private CalcNode ParsePrimary() {
      var token = Current;
      switch (token.Kind) {
        case CalcTokenKind.Number:
        case CalcTokenKind.Text:
          m_position++;
          return new LiteralNode(token.Value);
        case CalcTokenKind.OpenParen: {
          m_position++;
          var inner = ParseOr();
          Expect(CalcTokenKind.CloseParen);
          return inner;
        }
        case CalcTokenKind.Path:
          m_position++;
          return new PathNode(null, (SchemaPath)token.Value);
        case CalcTokenKind.Name:
          return ParseName();
      }
      throw new CalcSyntaxException("Unexpected '" + token.Text + "'.", token.Position);
    }

    private CalcNode ParseName() {
      var name = (string)Current.Value;
      if (Next().Kind == CalcTokenKind.Colon && (Next(2).Kind == CalcTokenKind.Name || Next(2).Kind == CalcTokenKind.Path)) {
        var target = Next(2);
        m_position += 3;
        var path = target.Kind == CalcTokenKind.Path ? (SchemaPath)target.Value : new SchemaPath(new[] { (string)target.Value }, null, false, false);
        return new PathNode(name, path);
      }
      var prefix = string.Empty;
      if (Next().Kind == CalcTokenKind.Dot && Next(2).Kind == CalcTokenKind.Name && Next(3).Kind == CalcTokenKind.OpenParen) {
        prefix = name;
        m_position += 2;
        name = (string)Current.Value;
      }
      if (Next().Kind == CalcTokenKind.OpenParen) {
        m_position += 2;
        var arguments = new List<CalcNode>();
        if (Current.Kind != CalcTokenKind.CloseParen) {
          arguments.Add(ParseOr());
          while (Current.Kind == CalcTokenKind.Comma) {
            m_position++;
            arguments.Add(ParseOr());
          }
        }
        Expect(CalcTokenKind.CloseParen);
        return new CallNode(prefix, name, arguments);
      }
      m_position++;
      if (name.Equals("true", StringComparison.OrdinalIgnoreCase)) {
        return new LiteralNode(true);
      }
      if (name.Equals("false", StringComparison.OrdinalIgnoreCase)) {
        return new LiteralNode(false);
      }
      if (name.Equals("null", StringComparison.OrdinalIgnoreCase)) {
        return new LiteralNode(null);
      }
      return new PathNode(null, new SchemaPath(new[] { name }, null, false, false));
    }

    private void Expect(CalcTokenKind a_kind) {
      if (Current.Kind != a_kind) {
        throw new CalcSyntaxException("Expected " + a_kind + " but found '" + Current.Text + "'.", Current.Position);
      }
      m_position++;
    }
  }
}
