/*
 * Result of a time zone comparison, visible only inside this assembly: Success is 0, Mismatch is 1
 * and DifferentRules is 2.
 */
using System;
using RentaRel.Framework.ComponentModel.DataAnnotations;
using RentaRel.Framework.Environment.Diagnostics;
using RentaRel.Framework.Composition;
using RentaRel.Framework.ComponentModel.DynamicAttributes;
using System.ComponentModel.DataAnnotations;

namespace RentaRel.Framework.Environment {
	internal enum TimeZoneComparisonResult {
		Success = 0,
		Mismatch = 1,
		DifferentRules = 2
	}
}
