/*
 * Validation outcome levels, numbered from None (0) to Exception (4).
 */
namespace RentaRel.Framework.ComponentModel.DataAnnotations {
	public enum ValidationStatus {
		None = 0,
		Pass = 1,
		Warning = 2,
		Fail = 3,
		Exception = 4
	}
}
