// Stands in for MetaParser.Parser, the parser library behind the VTS2 formula language: parsed token trees and how they are written back as text.
using System.Collections.Generic;
using System.Text;

namespace MetaParser.Parser {
  /// <summary>
  /// How a parsed formula is written back as text.
  /// </summary>
  public class WriterSettings {
    /// <summary>
    /// Gets or sets whether a space is put wherever the kind of character changes (between a name
    /// and an operator, say) even where the source had none.
    /// </summary>
    public bool SpaceOnCharClassChange { get; set; } = true;
  }

  /// <summary>
  /// The kind of a token.
  /// </summary>
  public enum TokenClass {
    Name,
    Number,
    Text,
    Operator,
    Punctuation
  }

  /// <summary>
  /// One token of a parsed formula.
  /// </summary>
  public class Token {
    public Token(TokenClass a_class, string a_text, bool a_spaceBefore) {
      Class = a_class;
      Text = a_text;
      SpaceBefore = a_spaceBefore;
    }

    /// <summary>
    /// Gets the kind of the token.
    /// </summary>
    public TokenClass Class { get; }

    /// <summary>
    /// Gets the token as written.
    /// </summary>
    public string Text { get; }

    /// <summary>
    /// Gets whether white space stood before the token in the source.
    /// </summary>
    public bool SpaceBefore { get; }
  }

  /// <summary>
  /// A parsed formula as its sequence of tokens.
  /// </summary>
  public class SyntaxTree {
    private readonly List<Token> m_tokens;

    public SyntaxTree(IEnumerable<Token> a_tokens) {
      m_tokens = new List<Token>(a_tokens);
    }

    /// <summary>
    /// Gets the tokens.
    /// </summary>
    public IReadOnlyList<Token> Tokens => m_tokens;

    /// <summary>
    /// Writes the formula: source white space becomes one space, and with
    /// <see cref="WriterSettings.SpaceOnCharClassChange"/> a space also separates tokens of
    /// different kinds.
    /// </summary>
    public string Write(WriterSettings a_settings) {
      var sb = new StringBuilder();
      Token previous = null;
      foreach (var token in m_tokens) {
        if (previous != null && (token.SpaceBefore || (a_settings.SpaceOnCharClassChange && previous.Class != token.Class))) {
          sb.Append(' ');
        }
        sb.Append(token.Text);
        previous = token;
      }
      return sb.ToString();
    }

    public override string ToString() => Write(new WriterSettings { SpaceOnCharClassChange = false });
  }
}
