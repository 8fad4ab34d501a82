/*
 * Declares one read-only string property, ClientExceptionHandler, for implementers to supply.
 */
namespace RentaRel.Framework.Web.Core.WebControls.Errors
{
	public interface IAjaxExceptionHandler
	{
		string ClientExceptionHandler { get; }
	}
}
