/*
 * Bit flags for schema differences that combine, so TypeMismatch | MandatoryMismatch is 4 + 8 =
 * 12, while None (0) sets no bit.
 */
using System;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	[Flags]
	public enum SchemaDiffType
	{
		None = 0,
		MandatoryMissing        = 1,
		MultiplicityDifferent   = 1 << 1,
		TypeMismatch            = 1 << 2,
		MandatoryMismatch       = 1 << 3,
	}

}
