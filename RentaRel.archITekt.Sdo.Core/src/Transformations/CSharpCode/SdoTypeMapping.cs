using System;
using VTS2.Base.Data;
using VTS2.Base.Data.Types;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode;

/// <summary>
///     Maps a SDO <see cref="FieldSpec" /> to the corresponding C# type name.
/// </summary>
internal static class SdoTypeMapping
{
    /// <summary>
    ///     Returns the C# type name for a SDO field spec.
    ///     Value types get a ? suffix when not mandatory (e.g. long? when nullable).
    /// </summary>
    public static string ClrTypeName(FieldSpec field)
    {
        var name = field.Type switch
        {
            Vts2String => "string",
            Vts2Decimal => "decimal",
            Vts2DateTime => "DateTime",
            Vts2Guid => "Guid",
            Vts2Boolean => "bool",
            Vts2Double => "double",
            Vts2Long => "long",
            _ => throw new InvalidOperationException($"Cannot generate type for member: {field.Type.GetType().Name}")
        };
        // Reference types such as string never get a ? suffix; e.g. optional long gives "long?",
        // optional string gives "string".
        if (field.Mandatory || field.Type.DotNetType.IsClass) return name;
        return name + "?";
    }
}
