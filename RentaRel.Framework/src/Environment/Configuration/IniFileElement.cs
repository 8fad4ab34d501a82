/*
 * Reads INI-style text into a flat list of key/value entries, each tagged with its section and the
 * comment that preceded it. Parse walks the text line by line, keeping the current section and the
 * pending comment as state between lines.
 */
namespace RentaRel.Framework.Environment.Configuration {

using System;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class IniFileElement {
    [NotNull] public readonly string Section;
    [NotNull] public readonly string Comment;
    [NotNull] public readonly string Key;
    [NotNull] public readonly string Value;

    /// <summary>
    /// Nulls become empty strings, so none of the four fields is ever null.
    /// </summary>
    public IniFileElement(string a_section, string a_comment, string a_key, string a_value) {
        Section = a_section ?? string.Empty;
        Comment = a_comment ?? string.Empty;
        Key = a_key ?? string.Empty;
        Value = a_value ?? string.Empty;
    }
    
    public static List<IniFileElement> Parse(TextReader a_textReader) {
        if (a_textReader == null)
            throw new ArgumentNullException("a_textReader");
        var elements = new List<IniFileElement>();

        string comment = null, section = null;
        string line;
        while ((line = a_textReader.ReadLine()) != null) {
            line = line.Trim();
            if (line.StartsWith(";")) {
                // Only the last comment line before a key is kept, so ";a", ";b", "k=v" gives the
                // comment "b".
                comment = line.TrimStart(';').Trim();
            } else if (line.StartsWith("[")) {
                var indexClosingBracket = line.IndexOf(']');
                // A '[' line without ']' is ignored and leaves the section unchanged. A new
                // section clears any pending comment.
                if (indexClosingBracket >= 0) {
                    comment = null;
                    // Extra brackets are stripped: "[[Main]]" gives "[Main" from Substring, then
                    // "Main" after TrimStart.
                    section = line.Substring(1, indexClosingBracket - 1).TrimStart('[').TrimEnd(']').Trim();
                }
            } else {
                // Splits at the first '=', so values may contain '=': "url = a=b" gives key "url"
                // and value "a=b". Lines without '=', blanks included, are skipped and keep the
                // pending comment.
                var indexFirstEqual = line.IndexOf('=');
                if (indexFirstEqual >= 0) {
                    elements.Add(new IniFileElement(section, comment, line.Substring(0, indexFirstEqual).Trim(), line.Substring(indexFirstEqual + 1).Trim()));

                    comment = null;
                }
            }
        }
        return elements;
    }
}

}
