using System.Web;
using System.Web.SessionState;
using JetBrains.Annotations;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Common.Web.Security
{
// ReSharper disable once InconsistentNaming
// ReSharper disable once VirtualMemberNeverOverriden.Global
[UsedImplicitly]
public class AuthenticatedHttpHandler : IHttpHandler, IRequiresSessionState
{
#region private static member functions

/// <summary>
/// A user counts as logged in whenever the user manager returns any current user info.
/// </summary>
private static bool IsUserLoggedIn()
{
	var userManager = ObjectBuilder.GetInstance<IUserManager>();

	return userManager.GetCurrentUserInfo() != null;
}

#endregion

#region public member functions

/// <summary>
/// Przetwarza żądanie.
/// </summary>
/// <param name="a_context">Request context.</param>
public void ProcessRequest(HttpContext a_context)
{		
	// An unauthenticated request gets an empty response with the default status, not a redirect or
	// an error code.
	if (!IsUserLoggedIn())
		return;

	ProcessUserRequest(a_context);
}

#endregion

#region virtual member functions

/// <summary>
/// Obsługa żądania po sprawdzeniu uprawnień.
/// </summary>
/// <param name="context">Request context.</param>
protected virtual void ProcessUserRequest(HttpContext context)
{
}

#endregion

#region public virtual member properties

/// <summary>
/// true, jeśli nie ma potrzeby tworzenia nowej instancji. Wymagane 
/// wszystkie dane muszą znajdować się w przekazanej instancji 
/// klasy <see cref="HttpContext">HttpContext</see>. 
/// </summary>
public virtual bool IsReusable
{
    get
    {
        // A new handler instance is created per request, so derived handlers may keep per-request
        // state in fields.
        return false;
    }
}

#endregion
}
}
