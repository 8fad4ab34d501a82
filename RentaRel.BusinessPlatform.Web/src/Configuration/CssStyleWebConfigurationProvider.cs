/*
 * Supplies CSS style settings for the web element by pointing the inherited
 * CssStyleConfigurationProvider at the StylesConfig section, and the attribute registers it as the
 * web-side ICssStyleConfiguration.
 */
using RentaRel.BusinessPlatform.Common.Configuration;
using RentaRel.BusinessPlatform.Common.Configuration.CssStyle;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(ICssStyleConfiguration))]
    internal sealed class CssStyleWebConfigurationProvider : CssStyleConfigurationProvider
    {
        /// <summary>
        /// The Section getter below looks up this exact name, so changing it changes which required
        /// configuration section must be present.
        /// </summary>
        public const string CSS_STYLE_SECTION = "StylesConfig";

        protected override CssStyleConfigurationSection Section
        {
            get
            {
                // Loaded on every read and required, so a missing StylesConfig section fails at
                // first use.
                return ConfigurationLoader.GetSection<CssStyleConfigurationSection>(CSS_STYLE_SECTION, true);
            }
        }
    }
}
