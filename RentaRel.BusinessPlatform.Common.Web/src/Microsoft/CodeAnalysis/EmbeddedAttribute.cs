/*
 * Empty marker attribute in the Microsoft.CodeAnalysis namespace; it is internal and sealed, so it
 * is visible only inside this assembly.
 */
using System;

namespace Microsoft.CodeAnalysis
{
	internal sealed class EmbeddedAttribute : Attribute
	{
	}
}
