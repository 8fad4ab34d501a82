/*
 * Three methods, each taking a variable name and returning a string.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public interface ITabMethod
	{
		string ClientShow(string a_strVariable);

		string ClientHide(string a_strVariable);

		string ClientSelect(string a_strVariable);
	}
}
