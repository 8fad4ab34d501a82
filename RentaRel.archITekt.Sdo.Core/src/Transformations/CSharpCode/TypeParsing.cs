/*
 * Converts between type-name strings and System.Type for a fixed set of scalar types: string,
 * decimal, Guid, DateTime, double, bool and long. FromStringOrNull accepts keywords or
 * System-qualified names, optionally written as T? or Nullable<T>. ToCompilableString writes a
 * type back as its short name, with a trailing ? when it is nullable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode;

/// <summary>
///     Contains utilities for type transformation.
/// </summary>
internal static class TypeParsing
{
    /// <summary>
    /// Matches Nullable&lt;T&gt;, System.Nullable&lt;T&gt; and the reflection form
    /// Nullable`1&lt;T&gt;, and captures T.
    /// </summary>
    private static readonly Regex NullableRegex = new("^(System\\.)?Nullable(`1)?\\<(?<typeName>.*?)\\>$",
        RegexOptions.Compiled);

    private static readonly Type GenericNullable = typeof(Nullable<>);

    /// <summary>
    /// Lookups are case-sensitive, and only the listed spellings resolve; for example, "Int64"
    /// without the System prefix is not found.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, Type> CommonTypes =
        new Dictionary<string, Type>
        {
            ["string"] = typeof(string),
            ["System.String"] = typeof(string),
            ["System.Decimal"] = typeof(decimal),
            ["decimal"] = typeof(decimal),
            ["System.Guid"] = typeof(Guid),
            ["Guid"] = typeof(Guid),
            ["System.DateTime"] = typeof(DateTime),
            ["DateTime"] = typeof(DateTime),
            ["System.Double"] = typeof(double),
            ["double"] = typeof(double),
            ["System.Boolean"] = typeof(bool),
            ["bool"] = typeof(bool),
            ["System.Int64"] = typeof(long),
            ["long"] = typeof(long)
        };

    private static readonly IReadOnlyDictionary<Type, string> NiceNames = new Dictionary<Type, string>
    {
        [typeof(string)] = "string",
        [typeof(decimal)] = "decimal",
        [typeof(Guid)] = "Guid",
        [typeof(DateTime)] = "DateTime",
        [typeof(double)] = "double",
        [typeof(bool)] = "bool",
        [typeof(long)] = "long"
    };

    /// <summary>
    ///     Converts a string representing a type to an actual type or null.
    /// </summary>
    public static Type FromStringOrNull(string text)
    {
        if (string.IsNullOrEmpty(text))
            return null;

        var trimmed = UnwrapNullable(text);
        // For "long?" the trimmed text is "long", which differs from the input, so unwrapped is
        // true; for "long" it is false.
        var unwrapped = trimmed != text;
        if (!CommonTypes.TryGetValue(trimmed, out var type))
            return null;
        // For "string?" or Nullable<string>, null is returned because Nullable<T> requires a value
        // type.
        if (unwrapped && !type.IsValueType) return null;

        return unwrapped ? GenericNullable.MakeGenericType(type) : type;
    }

    /// <summary>
    ///     Converts type to a compileable string.
    /// </summary>
    public static string ToCompilableString(this Type type)
    {
        // For Nullable<long>, the underlying type is long, the name is "long" and the result is
        // "long?"; any type not in NiceNames throws ArgumentException.
        var withoutNullable = Nullable.GetUnderlyingType(type) ?? type;
        if (!NiceNames.TryGetValue(withoutNullable, out var name))
            throw new ArgumentException(nameof(type));

        var isNullable = withoutNullable != type;
        if (isNullable)
            return $"{name}?";
        return name;
    }

    private static string UnwrapNullable(string text)
    {
        // new shorthand
        if (text.Last() == '?') return text[..^1];

        // old nullable type
        var match = NullableRegex.Match(text);
        // Text that is neither T? nor a Nullable form is returned unchanged.
        if (!match.Success) return text;

        return match.Groups["typeName"].Value;
    }
}
