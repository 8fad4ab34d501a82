/*
 * Returns the styles configuration XML with its display names localized. Each call reloads the
 * file that the "StylesConfig" section was read from and replaces display-name attribute values
 * with localized strings. It returns the root element as text, or null when the document has no
 * root.
 */
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Xml.Linq;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;

namespace RentaRel.BusinessPlatform.Web.Navigation
{
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
	[ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
	public class StylesConfigService : IStylesConfigService
	{
		public string GetConfigContent()
		{
			var doc = XDocument.Load(((ConfigurationElement)ConfigurationManager.GetSection("StylesConfig")).ElementInformation.Source);
			foreach (var column in doc.Descendants())
			{
				// When an element has both attributes, only DisplayName is localized.
				var attribute = column.Attribute("DisplayName") ?? column.Attribute("GroupDisplayName");
				attribute?.SetValue(CultureTools.GetLocalizedString(attribute.Value));
			}
			return doc.Root?.ToString();
		}
	}
}
