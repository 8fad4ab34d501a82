/*
 * Declares an empty, sealed, internal attribute type with no members.
 */
#nullable enable

namespace Microsoft.CodeAnalysis
{
    using System;

    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
