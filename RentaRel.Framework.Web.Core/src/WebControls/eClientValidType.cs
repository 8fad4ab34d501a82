/*
 * Client validation rule kinds, implicitly numbered from isNotNull 0 to customFunction 10.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum eClientValidType
	{
		isNotNull,
		isInteger,
		isDecimal,
		isDate,
		isSelected,
		isChecked,
		rangeLength,
		rangeValue,
		rangeChecked,
		rangeSelected,
		customFunction
	}
}
