/*
 * Exposes a get-only SessionDuplicated flag and a settable IOnDuplicateActionProvider.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public interface ISessionDuplicateCheck
		:ISessionDuplicateCheckMethod
	{
		bool SessionDuplicated { get;}
		IOnDuplicateActionProvider ActionProvider { get; set;}
	}
}
