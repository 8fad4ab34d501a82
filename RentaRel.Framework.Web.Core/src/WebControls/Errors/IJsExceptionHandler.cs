/*
 * Same single read-only ClientExceptionHandler string property, declared as a separate interface
 * type.
 */
namespace RentaRel.Framework.Web.Core.WebControls.Errors
{
	public interface IJsExceptionHandler
	{
		string ClientExceptionHandler { get; }
	}
}
