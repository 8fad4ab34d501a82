/*
 * Bit flags for type and member modifiers that combine, so Public | Static is 4 + 32 = 36.
 */
using System;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
	[Flags]
	public enum TypeFlags
	{
		None       = 0,
		Partial    = 1,
		Private    = 1 << 1,
		Public     = 1 << 2,
		Readonly   = 1 << 3,
		Override   = 1 << 4,
		Static     = 1 << 5,
	}
}
