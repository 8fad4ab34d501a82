// Stands in for VTS2.Base.Data.CalcLang, the VTS2 formula language: its tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MetaParser.Parser;

namespace VTS2.Base.Data.CalcLang {
  /// <summary>
  /// The kind of a formula token.
  /// </summary>
  public enum CalcTokenKind {
    Number,
    Text,
    Name,
    Path,
    Operator,
    OpenParen,
    CloseParen,
    Comma,
    Dot,
    Colon,
    End
  }

  /// <summary>
  /// One token of a formula.
  /// </summary>
  public class CalcToken {
    public CalcTokenKind Kind;
    public string Text;
    public object Value;
    public int Position;
    public bool SpaceBefore;

    public override string ToString() => Text;
  }

  /// <summary>
  /// Splits a formula into tokens. Paths are names joined by backslashes ("\a\b", "..\b", "a\b");
  /// a name with spaces is written in brackets ("[Order lines]"); text stands in double or single
  /// quotes.
  /// </summary>
  public static class CalcLexer {
    private static readonly string[] Operators = { "<=", ">=", "<>", "!=", "==", "&&", "||", "=", "<", ">", "+", "-", "*", "/", "%", "!" };

    public static List<CalcToken> Tokenize(string a_text) {
      var result = new List<CalcToken>();
      var i = 0;
      var text = a_text ?? string.Empty;
      while (true) {
        var space = false;
        while (i < text.Length && char.IsWhiteSpace(text[i])) {
          i++;
          space = true;
        }
        if (i >= text.Length) {
          result.Add(new CalcToken { Kind = CalcTokenKind.End, Text = string.Empty, Position = i, SpaceBefore = space });
          return result;
        }
        var start = i;
        var c = text[i];
        CalcToken token;
        if (char.IsDigit(c)) {
          while (i < text.Length && (char.IsDigit(text[i]) || (text[i] == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))) {
            i++;
          }
          var number = text.Substring(start, i - start);
          token = new CalcToken {
            Kind = CalcTokenKind.Number,
            Text = number,
            Value = number.Contains(".") ? (object)decimal.Parse(number, CultureInfo.InvariantCulture) : long.Parse(number, CultureInfo.InvariantCulture)
          };
        } else if (c == '"' || c == '\'') {
          var sb = new StringBuilder();
          i++;
          while (true) {
            if (i >= text.Length) {
              throw new CalcSyntaxException("Unterminated text.", start);
            }
            if (text[i] == c) {
              if (i + 1 < text.Length && text[i + 1] == c) {
                sb.Append(c);
                i += 2;
                continue;
              }
              i++;
              break;
            }
            sb.Append(text[i++]);
          }
          token = new CalcToken { Kind = CalcTokenKind.Text, Text = text.Substring(start, i - start), Value = sb.ToString() };
        } else if (c == '\\' || c == '[' || IsNameStart(c) || (c == '.' && i + 1 < text.Length && text[i + 1] == '.')) {
          var names = new List<string>();
          var absolute = false;
          if (c == '\\') {
            absolute = true;
            i++;
          }
          while (true) {
            if (i < text.Length && text[i] == '[') {
              var close = text.IndexOf(']', i);
              if (close < 0) {
                throw new CalcSyntaxException("Unterminated name.", i);
              }
              names.Add(text.Substring(i + 1, close - i - 1));
              i = close + 1;
            } else if (i + 1 < text.Length && text[i] == '.' && text[i + 1] == '.') {
              names.Add("..");
              i += 2;
            } else if (i < text.Length && IsNameStart(text[i])) {
              var nameStart = i;
              while (i < text.Length && IsNamePart(text[i])) {
                i++;
              }
              names.Add(text.Substring(nameStart, i - nameStart));
            } else {
              break;
            }
            if (i < text.Length && text[i] == '\\') {
              i++;
              continue;
            }
            break;
          }
          var raw = text.Substring(start, i - start);
          if (!absolute && names.Count == 1 && names[0] != "..") {
            token = new CalcToken { Kind = CalcTokenKind.Name, Text = raw, Value = names[0] };
          } else {
            token = new CalcToken { Kind = CalcTokenKind.Path, Text = raw, Value = new SchemaPath(names.ToArray(), null, absolute, false) };
          }
        } else if (c == '(') {
          i++;
          token = new CalcToken { Kind = CalcTokenKind.OpenParen, Text = "(" };
        } else if (c == ')') {
          i++;
          token = new CalcToken { Kind = CalcTokenKind.CloseParen, Text = ")" };
        } else if (c == ',') {
          i++;
          token = new CalcToken { Kind = CalcTokenKind.Comma, Text = "," };
        } else if (c == '.') {
          i++;
          token = new CalcToken { Kind = CalcTokenKind.Dot, Text = "." };
        } else if (c == ':') {
          i++;
          token = new CalcToken { Kind = CalcTokenKind.Colon, Text = ":" };
        } else {
          string op = null;
          foreach (var candidate in Operators) {
            if (string.CompareOrdinal(text, i, candidate, 0, candidate.Length) == 0) {
              op = candidate;
              break;
            }
          }
          if (op == null) {
            throw new CalcSyntaxException("Unexpected character '" + c + "'.", i);
          }
          i += op.Length;
          token = new CalcToken { Kind = CalcTokenKind.Operator, Text = op };
        }
        token.Position = start;
        token.SpaceBefore = space;
        result.Add(token);
      }
    }

    /// <summary>
    /// The tokens as a parser tree for writing.
    /// </summary>
    public static SyntaxTree ToSyntaxTree(IEnumerable<CalcToken> a_tokens) {
      var tokens = new List<Token>();
      foreach (var token in a_tokens) {
        if (token.Kind == CalcTokenKind.End) {
          continue;
        }
        TokenClass tokenClass;
        switch (token.Kind) {
          case CalcTokenKind.Number: tokenClass = TokenClass.Number; break;
          case CalcTokenKind.Text: tokenClass = TokenClass.Text; break;
          case CalcTokenKind.Name:
          case CalcTokenKind.Path: tokenClass = TokenClass.Name; break;
          case CalcTokenKind.Operator: tokenClass = TokenClass.Operator; break;
          default: tokenClass = TokenClass.Punctuation; break;
        }
        tokens.Add(new Token(tokenClass, token.Text, token.SpaceBefore));
      }
      return new SyntaxTree(tokens);
    }

    private static bool IsNameStart(char a_c) => char.IsLetter(a_c) || a_c == '_' || a_c == '$' || a_c == '#';

    private static bool IsNamePart(char a_c) => char.IsLetterOrDigit(a_c) || a_c == '_' || a_c == '$' || a_c == '#';
  }

  /// <summary>
  /// A formula could not be read.
  /// </summary>
  [Serializable]
  public class CalcSyntaxException : Exception {
    public CalcSyntaxException(string a_message, int a_position) : base(a_message + " (at " + a_position + ")") {
      Position = a_position;
    }

    public int Position { get; }
  }
}
