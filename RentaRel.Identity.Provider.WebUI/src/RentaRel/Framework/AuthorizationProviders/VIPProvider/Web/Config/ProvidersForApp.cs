/*
 * Reads the ProvidersForApp configuration section into application elements keyed by id. It
 * answers two lookups per id: the list of claim provider type names and the change-unit page
 * theme. When the section is missing, SoleInstance supplies an empty section, so the lookups
 * return their defaults: no providers and theme "Default".
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Config;

/// <summary>
/// Section ProvidersForApp: per application id, the claim provider type names (comma separated)
/// and the theme of its change-unit page.
/// &lt;ProvidersForApp&gt;&lt;application id="1" providers="A,B" theme="Default"/&gt;&lt;/ProvidersForApp&gt;
/// </summary>
public class ProvidersForApp : ConfigurationSection
{
	/// <summary>
	/// The section is looked up again on each access. When it is missing, a new empty instance is
	/// returned rather than null.
	/// </summary>
	public static ProvidersForApp SoleInstance =>
		(ProvidersForApp)ConfigurationManager.GetSection("ProvidersForApp") ?? new ProvidersForApp();

	/// <summary>
	/// The empty name together with IsDefaultCollection lets application elements sit directly
	/// under ProvidersForApp, with no wrapping element.
	/// </summary>
	[ConfigurationProperty("", IsDefaultCollection = true)]
	public ProvidersForAppCollection Applications => (ProvidersForAppCollection)this[""];

	public IEnumerable<string> GetProviderList(string a_appId)
	{
		// Ids are compared with ==, which is exact and case-sensitive. The first matching element
		// wins.
		var app = Applications.Cast<ProvidersForAppElement>().FirstOrDefault(a_x => a_x.Id == a_appId);
		if (app == null || string.IsNullOrEmpty(app.Providers))
			return Enumerable.Empty<string>();
		// Example: providers=" A, ,B " gives ["A","B"], because parts are trimmed and empty ones
		// dropped. An unknown id or an empty attribute gives an empty list.
		return app.Providers.Split(',').Select(a_x => a_x.Trim()).Where(a_x => a_x.Length > 0).ToList();
	}

	public string GetTheme(string a_appId)
	{
		var app = Applications.Cast<ProvidersForAppElement>().FirstOrDefault(a_x => a_x.Id == a_appId);
		// An unknown id (app is null) and an empty theme attribute both give "Default".
		return string.IsNullOrEmpty(app?.Theme) ? "Default" : app.Theme;
	}
}

[ConfigurationCollection(typeof(ProvidersForAppElement), AddItemName = "application")]
public class ProvidersForAppCollection : ConfigurationElementCollection
{
	protected override ConfigurationElement CreateNewElement() => new ProvidersForAppElement();

	protected override object GetElementKey(ConfigurationElement element) => ((ProvidersForAppElement)element).Id;
}

public class ProvidersForAppElement : ConfigurationElement
{
	/// <summary>
	/// IsRequired makes reading the section fail for an application element without an id.
	/// </summary>
	[ConfigurationProperty("id", IsRequired = true)]
	public string Id => (string)this["id"];

	[ConfigurationProperty("providers")]
	public string Providers => (string)this["providers"];

	[ConfigurationProperty("theme")]
	public string Theme => (string)this["theme"];
}
