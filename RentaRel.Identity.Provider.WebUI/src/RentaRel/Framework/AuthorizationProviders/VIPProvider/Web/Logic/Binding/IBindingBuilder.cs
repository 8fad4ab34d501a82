using System.Web;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Binding;

/// <summary>
/// Sends a response to the relying application through the given context.
/// </summary>
public interface IBindingBuilder
{
	void Send(HttpContext a_context);
}
