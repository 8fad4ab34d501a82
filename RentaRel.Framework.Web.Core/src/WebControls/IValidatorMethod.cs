/*
 * One get-only string, ClientCheckIfValid, which IValidator inherits from this interface.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public interface IValidatorMethod
	{
		string ClientCheckIfValid { get; }
	}
}
