/*
 * Adds web-only settings to the forms and application configuration: a download page URL, a
 * preview handler URL and an animation duration.
 */
using RentaRel.BusinessPlatform.Forms.Configuration;
using RentaRel.Framework.Composition.Configuration;


namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.Configuration {
    public interface IFormsWebConfiguration : IFormsConfiguration, IApplicationConfiguration {

        string DownloadPageUrl { get; }

        string PreviewHandlerUrl { get; }

        int AnimationDuration { get; }
    }
}
