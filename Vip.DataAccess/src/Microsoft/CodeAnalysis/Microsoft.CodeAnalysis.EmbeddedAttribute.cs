/*
 * Declares an empty sealed attribute type with no members.
 */
namespace Microsoft.CodeAnalysis
{
	using System;

	sealed class EmbeddedAttribute : Attribute { }
}
