/*
 * Builds multi-line log text from a title followed by "name: value" lines and nested messages,
 * each indented two spaces per level of nesting. Both Add overloads return the same instance, so
 * calls can be chained, and CreateMessage renders nested items recursively when it is called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RentaRel.Framework.Log.MessageExtensions.Internal
{
  /// <summary>
  /// A structured log message kept as a list of lines.
  /// </summary>
  internal sealed class LogMessage : ILogMessageCreatable
  {
    private readonly List<object> m_items = new List<object>();

    public LogMessage(string a_title)
    {
      Title = a_title;
    }

    public string Title { get; }

    public ILogMessageCreatable Add(string a_name, string a_value)
    {
      m_items.Add(a_name + ": " + a_value);
      return this;
    }

    public ILogMessageCreatable Add(ILogMessageCreatable a_message)
    {
      m_items.Add(a_message);
      return this;
    }

    public string CreateMessage()
    {
      var builder = new StringBuilder(Title);
      foreach (var item in m_items)
      {
        var text = item is ILogMessageCreatable message ? message.CreateMessage() : (string)item;
        // Each line of an item gets the "\n  " prefix, which indents nested messages as a whole.
        // For example, a child "Db" holding "host: x" renders as "Db\n  host: x", so the parent
        // "Root" produces "Root\n  Db\n    host: x".
        foreach (var line in text.Split('\n'))
          builder.Append("\n  ").Append(line);
      }
      return builder.ToString();
    }
  }
}
