using System;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web;

/// <summary>
/// What the log-on page hands on to AfterLogOn through PreviousPage.
/// </summary>
public interface ILogOnPage
{
	int AppId { get; }

	Uri AppUrl { get; }

	string RelayState { get; }

	string AccountName { get; }
}
